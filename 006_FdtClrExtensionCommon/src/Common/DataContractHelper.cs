using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace Fdt.ClrExtension.Common.Common
{
   /// <summary>
   /// Writes an object as data-contract XML under its own type, and reads it back.
   /// </summary>
   public static class DataContractHelper
   {
      public static String Serialize(object value)
      {
         var writer = new StringWriter();
         using (var xmlWriter = XmlWriter.Create(writer))
         {
            new DataContractSerializer(value.GetType()).WriteObject(xmlWriter, value);
         }
         return writer.ToString();
      }

      /// <summary>
      /// XML written for one of T's known types is read as that type.
      /// </summary>
      public static T Deserialize<T>(String xml)
      {
         using (var reader = XmlReader.Create(new StringReader(xml)))
         {
            var type = typeof(T).GetCustomAttributes(typeof(KnownTypeAttribute), true).Cast<KnownTypeAttribute>()
               .Select(k => k.Type).FirstOrDefault(t => new DataContractSerializer(t).IsStartObject(reader)) ?? typeof(T);
            return (T)new DataContractSerializer(type).ReadObject(reader);
         }
      }

      public static T Deserialize<T>(Type type, String xml)
      {
         using (var reader = XmlReader.Create(new StringReader(xml)))
         {
            return (T)new DataContractSerializer(type).ReadObject(reader);
         }
      }
   }
}
