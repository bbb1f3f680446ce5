/*
 * Implements IProgressUi for a progress display on the other side of the remote invocation
 * channel. UpdateProgress forwards each ProgressInfo as a synchronous void remote call. Dispose
 * releases the proxy through the base class's DisposeRemoteProxy.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Frame.Ui;
using ProgressInfo = Fdt.ProgressInfo;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ProgressUiRemoteProxy : RemoteProxyBase, IProgressUi, IDisposable
    {
        public ProgressUiRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        void IProgressUi.UpdateProgress(ProgressInfo progressInfo)
        {
            InvokeSynchroneousMethodVoid("UpdateProgress", progressInfo);
        }

        void IDisposable.Dispose()
        {
            base.DisposeRemoteProxy();
        }
    }
}
