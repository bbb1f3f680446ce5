/*
 * Implements IDtmProxy for a DTM proxy on the other side of the remote invocation channel. Each
 * property getter does a remote property get of the same name every time it is read. Nothing is
 * cached here, so repeated reads of values such as DtmType or InstanceData each make a round trip.
 * GetDtmProxyRoleAccess is a synchronous remote call that takes the role id. Dispose does not send
 * a remote Dispose call. Instead it releases the proxy through the base class's
 * DisposeRemoteProxy.
 */
using System;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmProxyRemoteProxy : RemoteProxyBase, IDtmProxy, IDisposable
    {
        public DtmProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        Guid IDtmProxy.DtmSystemTag
        {
            get { return InvokePropertyGet<Guid>("DtmSystemTag"); }
        }

        String IDtmProxy.DtmSystemGuiLabel
        {
            get { return InvokePropertyGet<String>("DtmSystemGuiLabel"); }
        }

        TypeInfo IDtmProxy.DtmType
        {
            get { return InvokePropertyGet<TypeInfo>("DtmType"); }
        }

        IInstanceData IDtmProxy.InstanceData
        {
            get { return InvokePropertyGet<IInstanceData>("InstanceData"); }
        }

        IDeviceData IDtmProxy.DeviceData
        {
            get { return InvokePropertyGet<IDeviceData>("DeviceData"); }
        }
        INetworkData IDtmProxy.NetworkData
        {
            get { return InvokePropertyGet<INetworkData>("NetworkData"); }
        }

        IProcessData IDtmProxy.ProcessData
        {
            get { return InvokePropertyGet<IProcessData>("ProcessData"); }
        }
        
        IHardwareInformation IDtmProxy.HardwareInformation
        {
            get { return InvokePropertyGet<IHardwareInformation>("HardwareInformation"); }
        }
        IComparison IDtmProxy.Comparison
        {
            get { return InvokePropertyGet<IComparison>("Comparison"); }
        }

        IReporting IDtmProxy.Reporting
        {
            get { return InvokePropertyGet<IReporting>("Reporting"); }
        }

        IPorts IDtmProxy.Ports
        {
            get { return InvokePropertyGet<IPorts>("Ports"); }
        }

        IDtmMessaging IDtmProxy.DtmMessaging
        {
            get { return InvokePropertyGet<IDtmMessaging>("DtmMessaging"); }
        }

        void IDisposable.Dispose()
        {
            // Unlike DtmRoleAccessRemoteProxy, which sends a remote call named Dispose, this goes
            // through RemoteProxyBase.DisposeRemoteProxy. Keep this difference in mind when
            // changing how either proxy is released.
            base.DisposeRemoteProxy();
        }

        IDtmProxyRoleAccess IDtmProxy.GetDtmProxyRoleAccess(Guid roleId)
        {
            // The role id travels as the single argument, and the reply is converted to
            // IDtmProxyRoleAccess by the base class.
            return InvokeSynchroneousMethod<IDtmProxyRoleAccess, Guid>("GetDtmProxyRoleAccess", roleId);
        }
    }
}
