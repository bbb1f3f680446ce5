using System;
using System.Linq;
using System.Reflection;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// Turns an assembly-qualified type name from the other side back into a type, looking among
   /// the assemblies already loaded when the name does not load by itself.
   /// </summary>
   public static class TypeParser
   {
      public static Type GetType(String typeName)
      {
         if (String.IsNullOrEmpty(typeName))
         {
            return null;
         }
         return Type.GetType(typeName, FindAssembly, null, true);
      }

      static Assembly FindAssembly(AssemblyName name)
      {
         return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name)
                ?? Assembly.Load(name);
      }
   }
}
