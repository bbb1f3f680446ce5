using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Interop.SxSSupport;
using Xunit;

public class SxSNativeHostEventsTests
{
    // Stands in for the host's COM object: one connection point that records the calls.
    private class FakeHost : IConnectionPointContainer, IConnectionPoint
    {
        public Guid Asked;
        public List<int> Unadvised = new List<int>();

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Asked = riid; ppCP = this; }
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public void GetConnectionInterface(out Guid pIID) { pIID = Asked; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = 7; }
        public void Unadvise(int dwCookie) { Unadvised.Add(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
    }

    [Fact]
    public void ProviderFindsTheEventConnectionPointAndDisposeUnadvisesItsSinks()
    {
        // The provider type is found through ComEventInterfaceAttribute, the way the runtime finds
        // it.
        ComEventInterfaceAttribute events = (ComEventInterfaceAttribute)typeof(_ISxSNativeHostEvents_Event)
            .GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];

        FakeHost host = new FakeHost();
        Type providerType = events.EventProvider;
        object provider = Activator.CreateInstance(providerType, new object[] { host });
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        // Init is non-public, so it is invoked by reflection. It must ask for the event
        // interface's GUID.
        providerType.GetMethod("Init", flags).Invoke(provider, null);
        Assert.Equal(typeof(_ISxSNativeHostEvents).GUID, host.Asked);

        // A sink advised on the provider's connection point, as an event subscription does.
        _ISxSNativeHostEvents_SinkHelper sink = (_ISxSNativeHostEvents_SinkHelper)Activator.CreateInstance(typeof(_ISxSNativeHostEvents_SinkHelper), true);
        // The cookie is stored on the sink so Dispose can unadvise with it.
        host.Advise(sink, out sink.m_dwCookie);
        ((ArrayList)providerType.GetField("m_aEventSinkHelpers", flags).GetValue(provider)).Add(sink);

        ((IDisposable)provider).Dispose();
        // Dispose unadvises each sink once and clears m_ConnectionPoint.
        Assert.Equal(new[] { 7 }, host.Unadvised);
        Assert.Null(providerType.GetField("m_ConnectionPoint", flags).GetValue(provider));
        ((IDisposable)provider).Dispose();
        // A second Dispose does nothing, so 7 appears only once.
        Assert.Equal(new[] { 7 }, host.Unadvised);
    }

    [Fact]
    public void ProviderNeedsAConnectionPointContainer()
    {
        Type providerType = typeof(SxSNativeHost2Class).Assembly.GetType("Interop.SxSSupport._ISxSNativeHostEvents_EventProvider");
        // A plain object is no IConnectionPointContainer. The constructor's cast fails, and
        // Activator wraps the error in TargetInvocationException.
        TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(providerType, new object[] { new object() }));
        Assert.IsType<InvalidCastException>(e.InnerException);
    }
}
