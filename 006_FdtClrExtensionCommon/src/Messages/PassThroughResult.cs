using System.Collections.Generic;

using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.Messages.PassThroughInvocation
{
   /// <summary>
   /// The result of a call handed on through a proxy, with the proxies that its object references
   /// made on the way.
   /// </summary>
   public class PassThroughResult
   {
      public PassThroughResult(InvokeResult result, IEnumerable<IntermediateProxyInfo> intermediateProxies)
      {
         Result = result;
         IntermediateProxies = new List<IntermediateProxyInfo>(intermediateProxies);
      }

      public InvokeResult Result { get; private set; }

      public IList<IntermediateProxyInfo> IntermediateProxies { get; private set; }
   }

   public class IntermediateProxyInfo
   {
      public IntermediateProxyInfo(ObjectReference objectReference, object remoteProxy)
      {
         ObjectReference = objectReference;
         RemoteProxy = remoteProxy;
      }

      public ObjectReference ObjectReference { get; private set; }

      public object RemoteProxy { get; private set; }
   }
}
