using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// The kind of a remote call. The proxies name the kinds by the call they make (Invoke, Get,
   /// Set, BeginInvoke, DelegateInvoke, InterfaceMethod), the object table by the member it runs
   /// (SynchroneousMethod, PropertyGet, ...); both names stand for the same value.
   /// </summary>
   [DataContract]
   public enum MethodType
   {
      [EnumMember] SynchroneousMethod,
      [EnumMember] PropertyGet,
      [EnumMember] PropertySet,
      [EnumMember] Event,
      [EnumMember] AsyncBeginMethod,
      [EnumMember] Delegate,
      Invoke = SynchroneousMethod,
      InterfaceMethod = SynchroneousMethod,
      Get = PropertyGet,
      Set = PropertySet,
      BeginInvoke = AsyncBeginMethod,
      DelegateInvoke = Delegate
   }


   /// <summary>
   /// Names the member to call: its kind, name, parameter type names (assembly-qualified) and the
   /// interface that declares it, plus the references an asynchronous call or a reverse object
   /// needs.
   /// </summary>
   [DataContract]
   public class MethodReference
   {
      public MethodReference(MethodType methodType, String name)
         : this(methodType, name, null, null)
      {
      }

      public MethodReference(MethodType methodType, String name, IEnumerable<String> parameterTypes)
         : this(methodType, name, parameterTypes, null)
      {
      }

      public MethodReference(MethodType methodType, String name, IEnumerable<String> parameterTypes, String interfaceName)
      {
         MethodType = methodType;
         Name = name;
         ParameterTypes = (parameterTypes == null) ? null : new List<String>(parameterTypes);
         Interface = interfaceName;
      }

      [DataMember] public MethodType MethodType { get; set; }
      [DataMember] public String Name { get; set; }
      [DataMember] public List<String> ParameterTypes { get; set; }
      [DataMember] public String Interface { get; set; }
      [DataMember] public ObjectReference ReverseObjectReference { get; set; }
      [DataMember] public Guid ReverseInvokeProxyId { get; set; }
      [DataMember] public ObjectReference AsyncResultReference { get; set; }
   }
}
