/*
 * Forwards every IFrameUi member to a remote object by method name, using the invocation helpers
 * of RemoteProxyBase. Each explicit interface method passes its name and arguments on and returns
 * the helper's result unchanged. Synchronous calls return their value directly. The Begin and End
 * pairs go through the asynchronous helpers.
 */
using System;
using System.Windows;
using Fdt.ClrExtension.Common.Messages;
using Fdt.Frame.Ui;
using Fdt.Dtm.Functions;
using Fdt;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Represents a remote proxy object - mandatory because RemoteProxyBase.remoteInvocation is internal and not visible here.
    /// </summary>
    internal class FrameUiRemoteProxy : RemoteProxyBase, IFrameUi
    {
        /// <summary>
        /// Initializes a new instance of the FrameUiRemoteProxy class.
        /// </summary>
        public FrameUiRemoteProxy(ObjectReference objectReference, Interfaces.IManagedObjectTable managedObjectTable, Interfaces.IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// The type arguments after MessageBoxResult list the parameter types. Since all five
        /// overloads share the name "ShowMessageBox", the argument list is what tells them apart.
        /// </summary>
        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, string>("ShowMessageBox", messageBoxText);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, string, string>("ShowMessageBox", messageBoxText, caption);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, string, string, MessageBoxButton>("ShowMessageBox", messageBoxText, caption, button);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, string, string, MessageBoxButton, MessageBoxImage>("ShowMessageBox", messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// The longest overload sends five arguments, ending with the default result.
        /// </summary>
        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult>("ShowMessageBox", messageBoxText, caption, button, icon, defaultResult);
        }

        /// <summary>
        /// The returned IProgressUi is whatever object the synchronous helper produces from the
        /// remote result.
        /// </summary>
        IProgressUi IFrameUi.ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            return InvokeSynchroneousMethod<IProgressUi, string, CancelEventHandler>("ShowProgress", message, cancelCallback);
        }

        /// <summary>
        /// Returns the IAsyncResult built by the helper; it must be passed to EndOpenDtmUi to
        /// finish this call.
        /// </summary>
        IAsyncResult IFrameUi.BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<UiFunction>("BeginOpenDtmUi", function, callback, asyncState);
        }

        /// <summary>
        /// Only the asyncResult and the method name go to the helper; no value comes back.
        /// </summary>
        void IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndOpenDtmUi", asyncResult);
        }

        /// <summary>
        /// Same pattern as BeginOpenDtmUi, with an InvokeId naming the UI to close.
        /// </summary>
        IAsyncResult IFrameUi.BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<InvokeId>("BeginCloseDtmUi", invokeId, callback, asyncState);
        }

        void IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndCloseDtmUi", asyncResult);
        }

        IAsyncResult IFrameUi.BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<UiFunction>("BeginOpenDtmUiModal", function, callback, asyncState);
        }

        /// <summary>
        /// The modal variant's End returns a FunctionResult, unlike the void End methods above.
        /// </summary>
        FunctionResult IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FunctionResult>("EndOpenDtmUiModal", asyncResult);
        }



    }
}
