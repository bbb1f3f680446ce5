using System;
using System.Runtime.Serialization;

using Fdt.ClrExtension.Common.Common;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// Carries one value across the join: either a reference to an object in the sender's table,
   /// or a value serialized as a data contract together with its type name.
   /// </summary>
   [DataContract]
   public class ParameterCarrier
   {
      public ParameterCarrier(ObjectReference reference)
      {
         Reference = reference;
      }

      [DataMember] public ObjectReference Reference { get; set; }
      [DataMember] public String TypeName { get; set; }
      [DataMember] public String Value { get; set; }

      public bool IsObjectReference
      {
         get { return Reference != null; }
      }

      public ObjectReference ResolveObjectReference()
      {
         return Reference;
      }

      /// <summary>
      /// A null value gives no carrier.
      /// </summary>
      public static ParameterCarrier Create(object value)
      {
         if (value == null)
         {
            return null;
         }
         return new ParameterCarrier(null)
         {
            TypeName = value.GetType().AssemblyQualifiedName,
            Value = DataContractHelper.Serialize(value)
         };
      }

      public static object Resolve(ParameterCarrier carrier)
      {
         if (carrier == null || carrier.TypeName == null)
         {
            return null;
         }
         return DataContractHelper.Deserialize<object>(TypeParser.GetType(carrier.TypeName), carrier.Value);
      }
   }


   /// <summary>
   /// A KeyValuePair taken apart, so that key and value can each travel as a carrier.
   /// </summary>
   [DataContract]
   public class KeyValuePairCarrier
   {
      [DataMember] public String KeyValuePairType { get; set; }
      [DataMember] public ParameterCarrier Key { get; set; }
      [DataMember] public ParameterCarrier Value { get; set; }
   }
}
