using System;
using System.Collections.Generic;

using Fdt.ClrExtension.Common.Messages;
using Fdt.Deployment;

namespace Fdt.ClrExtension.Common.ObjectManagement.Interfaces
{
   /// <summary>
   /// Carries calls to the objects of one side, given by reference.
   /// </summary>
   public interface IGenericInvocation
   {
      void InvokeDispose(ObjectReference target);

      InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers);
   }

   /// <summary>
   /// Maps references to the local objects and remote proxies of one side.
   /// </summary>
   internal interface IManagedObjectTable
   {
      IGenericInvocation LocalInvocation { get; }

      ObjectReference AddLocalObject<TInterface>(TInterface localObject);

      object GetOrAddRemoteObject(ObjectReference reference);

      void RemoveObject(ObjectReference reference);

      ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument);
   }

   /// <summary>
   /// The interface a Windows Forms or WPF control is handed out under.
   /// </summary>
   public interface IUiControl
   {
   }

   /// <summary>
   /// The surrogate side's services: the DTM user interfaces and their host windows.
   /// </summary>
   internal interface ISurrogateManager : IGenericInvocation, IDisposable
   {
      void Initialize(string serializedInteractionManagerConfiguration);

      ObjectReference LoadDtmUi(ref string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo);

      HostWindowReference CreateHostWindow(HostWindowConfiguration windowConfiguration, ObjectReference closeRequestHandler, ObjectReference dtmUiFunction, ObjectReference uiStatus);

      IntPtr ShowHostWindow(HostWindowReference windowReference);

      void CloseDtmUserInterface(HostWindowReference windowReference);
   }
}

namespace Fdt.ClrExtension.Common.ObjectManagement
{
   /// <summary>
   /// The caller's side of asynchronous calls and events: the side that runs them calls back
   /// through it.
   /// </summary>
   public interface IReverseInvokeProxy
   {
      void InvokeAsyncCallback(Guid asyncInvokeId, Boolean isCompleted);

      void InvokeProgressCallback(Guid asyncInvokeId, ProgressInfo progressInfo);

      void OnEventRaised(string eventName, object[] parameters);
   }
}

namespace Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
   using Fdt.ClrExtension.Common.Messages.PassThroughInvocation;

   /// <summary>
   /// An object that hands calls on unresolved, as a proxy does.
   /// </summary>
   internal interface IPassThroughInvoker
   {
      PassThroughResult PassThroughInvoke(MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers, object reverseRemoteProxy);

      void PassThroughDispose();
   }
}

namespace Fdt.ClrExtension
{
   /// <summary>
   /// Carries a request, as data-contract XML with its type name, to the other side and brings
   /// back the response XML.
   /// </summary>
   public interface ISxSTransporter
   {
      string HandleRequest(string requestXml, string requestType);
   }
}
