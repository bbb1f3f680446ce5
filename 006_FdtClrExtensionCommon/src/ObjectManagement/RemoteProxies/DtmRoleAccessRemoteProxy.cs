/*
 * Implements IDtmRoleAccess for a role access object on the other side of the remote invocation
 * channel. Each property getter does a remote property get of the same name every time it is read.
 * Nothing is cached here, so a caller that reads DeviceData or Functions twice makes two remote
 * calls.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmRoleAccessRemoteProxy : RemoteProxyBase, IDtmRoleAccess, IDisposable
    {
        public DtmRoleAccessRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IDeviceData IDtmRoleAccess.DeviceData
        {
            get { return InvokePropertyGet<IDeviceData>("DeviceData"); }
        }

        IInstanceData IDtmRoleAccess.InstanceData
        {
            get { return InvokePropertyGet<IInstanceData>("InstanceData"); }
        }

        IFunction IDtmRoleAccess.Functions
        {
            get { return InvokePropertyGet<IFunction>("Functions"); }
        }

        ICommandFunction IDtmRoleAccess.CommandFunction
        {
            get { return InvokePropertyGet<ICommandFunction>("CommandFunction"); }
        }

        INetworkData IDtmRoleAccess.NetworkData
        {
            get { return InvokePropertyGet<INetworkData>("NetworkData"); }
        }

        IProcessData IDtmRoleAccess.ProcessData
        {
            get { return InvokePropertyGet<IProcessData>("ProcessData"); }
        }

        IComparison IDtmRoleAccess.Comparison
        {
            get { return InvokePropertyGet<IComparison>("Comparison"); }
        }

        IReporting IDtmRoleAccess.Reporting
        {
            get { return InvokePropertyGet<IReporting>("Reporting"); }
        }

        void IDisposable.Dispose()
        {
            // Disposal is sent as a synchronous remote call named Dispose on the target object.
            // The other disposable proxies here use the base class's DisposeRemoteProxy instead,
            // so this proxy's release depends on the remote object handling that call.
            InvokeSynchroneousMethodVoid("Dispose");
        }
    }
}
