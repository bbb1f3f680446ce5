using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// Names one object across the join: a new id and the interface the object is seen through.
   /// </summary>
   [DataContract]
   public class ObjectReference
   {
      public ObjectReference(Type implementedInterface)
      {
         Id = Guid.NewGuid();
         ImplementedInterface = (implementedInterface == null) ? null : implementedInterface.AssemblyQualifiedName;
      }

      [DataMember]
      public Guid Id { get; set; }

      [DataMember]
      public String ImplementedInterface { get; set; }
   }


   /// <summary>
   /// Two references are equal when their ids are.
   /// </summary>
   public class ObjectReferenceEqualityComparer : IEqualityComparer<ObjectReference>
   {
      public bool Equals(ObjectReference x, ObjectReference y)
      {
         if (x == null || y == null)
         {
            return x == y;
         }
         return x.Id == y.Id;
      }

      public int GetHashCode(ObjectReference obj)
      {
         return obj.Id.GetHashCode();
      }
   }
}
