using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Fdt.ClrExtension.Common.Common;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// The outcome of a remote call: the return value and the ref/out values in declaration order,
   /// or the exception the call threw.
   /// </summary>
   [DataContract]
   public class InvokeResult
   {
      public InvokeResult()
      {
      }

      public InvokeResult(ExceptionInfo exception)
      {
         Exception = exception;
      }

      public InvokeResult(ParameterCarrier returnValue, List<ParameterCarrier> byRefParameters)
      {
         ReturnValue = returnValue;
         ByRefParameters = byRefParameters;
      }

      [DataMember] public ParameterCarrier ReturnValue { get; set; }
      [DataMember] public List<ParameterCarrier> ByRefParameters { get; set; }
      [DataMember] public ExceptionInfo Exception { get; set; }
   }


   /// <summary>
   /// An exception thrown on the other side: its type name, message and, where it can be
   /// serialized, the exception itself.
   /// </summary>
   [DataContract]
   public class ExceptionInfo
   {
      [DataMember] public String ExceptionType { get; set; }
      [DataMember] public String Message { get; set; }
      [DataMember] public String SerializedException { get; set; }

      public static ExceptionInfo Create(System.Exception exception)
      {
         var info = new ExceptionInfo { ExceptionType = exception.GetType().AssemblyQualifiedName, Message = exception.Message };
         try
         {
            info.SerializedException = DataContractHelper.Serialize(exception);
         }
         catch (System.Exception)
         {
            // Not serializable: only type name and message travel.
         }
         return info;
      }

      /// <summary>
      /// Null when the exception cannot be rebuilt in this process.
      /// </summary>
      public static System.Exception Resolve(ExceptionInfo info)
      {
         try
         {
            Type type = TypeParser.GetType(info.ExceptionType);
            return DataContractHelper.Deserialize<System.Exception>(type, info.SerializedException);
         }
         catch (System.Exception)
         {
            return null;
         }
      }
   }
}
