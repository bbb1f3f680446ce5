using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Clr2SxSUiProxy.SxSProxy;
using Fdt;
using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Exceptions;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Network;
using Fdt.Dtm.Ui;
using Fdt.Frame.Storage;
using Fdt.Frame.Ui;
using Xunit;

namespace FdtClrExtension.Tests
{
    /// <summary>
    /// Two object tables joined back to back through the frame side's channel (CallbackImpl), so
    /// every call travels as data-contract XML to the other table's HandleRequest.
    /// </summary>
    public class ObjectTableJoinTests : IDisposable
    {
        /// <summary>
        /// Every joined table, disposed after each test.
        /// </summary>
        readonly List<ManagedObjectTable> _tables = new List<ManagedObjectTable>();
        /// <summary>
        /// The one DTM object behind every proxy in a test. A fresh one is made per test.
        /// </summary>
        readonly Device _device = new Device();

        /// <summary>
        /// The local end of a channel. Table is set after construction, because the table needs the
        /// channel and the channel needs this object.
        /// </summary>
        class Side : IGenericInvocation
        {
            public ManagedObjectTable Table;
            public void InvokeDispose(ObjectReference target) => Table.LocalInvocation.InvokeDispose(target);
            public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> carriers) => Table.LocalInvocation.InvokeMethod(target, method, carriers);
        }

        /// <summary>
        /// Lets each channel be built before the channel it sends to exists. Target is filled in
        /// afterwards.
        /// </summary>
        class Relay : ISxSTransporter
        {
            public ISxSTransporter Target;
            public string HandleRequest(string requestXml, string requestType) => Target.HandleRequest(requestXml, requestType);
        }

        (ManagedObjectTable frame, ManagedObjectTable dtm) Join()
        {
            Side frameSide = new Side(), dtmSide = new Side();
            Relay toDtm = new Relay(), toFrame = new Relay();
            // Each channel invokes locally through its own Side and sends outward through the
            // relay to the other channel.
            var frameChannel = new CallbackImpl(frameSide, toDtm);
            var dtmChannel = new CallbackImpl(dtmSide, toFrame);
            toDtm.Target = dtmChannel;
            toFrame.Target = frameChannel;
            // Tables are made last, once both channels and relays are wired.
            frameSide.Table = new ManagedObjectTable(frameChannel);
            dtmSide.Table = new ManagedObjectTable(dtmChannel);
            _tables.Add(frameSide.Table);
            _tables.Add(dtmSide.Table);
            return (frameSide.Table, dtmSide.Table);
        }

        T ProxyOf<T>()
        {
            var (frame, dtm) = Join();
            // The DTM table registers the device under interface T. The frame table turns the
            // returned reference into a proxy. The cast goes through object because T has no
            // constraint.
            return (T)frame.GetOrAddRemoteObject(dtm.AddLocalObject<T>((T)(object)_device));
        }

        public void Dispose() => _tables.ForEach(t => t.Dispose());

        [Fact]
        public void SynchronousCallReturnsByRefResults()
        {
            var dictionary = ProxyOf<IDataSubsetDictionary>();

            Assert.True(dictionary.TryGetValue("a", out IDataSubset subset));
            Assert.NotNull(subset);
            // The out value is a proxy on the frame side, not the device's own object.
            Assert.NotSame(_device.Subsets["a"], subset);
            Assert.False(dictionary.TryGetValue("x", out subset));
            Assert.Null(subset);
        }

        [Fact]
        public void PropertyIsSetAndRead()
        {
            var networkData = ProxyOf<INetworkData>();

            networkData.ActiveProtocols = new FdtList<BusCategory> { new BusCategory { Id = Guid.NewGuid() } };

            // Compared by Id, because the list read back comes through the channel.
            Assert.Equal(_device.Protocols[0].Id, networkData.ActiveProtocols.Single().Id);
            // a setter that throws on the DTM throws on the proxy too
            Assert.Throws<ArgumentNullException>(() => networkData.ActiveProtocols = null);
        }

        [Fact]
        public void EventOnTheDtmReachesTheProxysHandler()
        {
            var networkData = ProxyOf<INetworkData>();
            AddressInfo received = null;
            networkData.AddressInfoChanged += info => received = info;

            // Raised directly on the DTM object. The handler sits on the frame's proxy.
            _device.RaiseAddressInfoChanged(new AddressInfo { Address = "7" });

            Assert.Equal("7", received.Address);
        }

        [Fact]
        public void AsyncCallReportsProgressAndEnds()
        {
            var deviceData = ProxyOf<IDeviceData>();
            var progress = new List<int>();
            IAsyncResult completed = null;

            IAsyncResult asyncResult = deviceData.BeginRead(new FdtList<ReadRequest> { new ReadRequest { Id = "p1" } },
                (info, state) => progress.Add(info.Percent), ar => completed = ar, "state");
            // Bounded wait, so a lost completion fails the test instead of hanging it.
            Assert.True(asyncResult.AsyncWaitHandle.WaitOne(5000));
            var responses = deviceData.EndRead(asyncResult);

            // Device reports progress exactly once, at 50.
            Assert.Equal(new[] { 50 }, progress);
            // The callback gets the IAsyncResult the proxy returned, not the Device's Done.
            Assert.Same(asyncResult, completed);
            Assert.Equal("state", completed.AsyncState);
            Assert.Equal("value of p1", responses.Single().Value);
        }

        [Fact]
        public void EnumeratorProxyWalksTheRemoteDictionary()
        {
            var dictionary = ProxyOf<IDataSubsetDictionary>();

            // Enumerating goes through an enumerator proxy over the channel.
            var pairs = dictionary.ToList();

            Assert.Equal(new[] { "a", "b" }, pairs.Select(p => p.Key));
            Assert.All(pairs, p => Assert.IsAssignableFrom<IDataSubset>(p.Value));
        }

        [Fact]
        public void PassThroughResultRegistersIntermediateProxies()
        {
            // frame <-> middle(1) and middle(2) <-> dtm: the middle hands the frame's calls on
            // through its own proxy of the DTM object.
            var (frame, middle1) = Join();
            var (middle2, dtm) = Join();
            ObjectReference reference = dtm.AddLocalObject<IDataSubsetDictionary>(_device);
            // middle1 registers middle2's proxy under the same reference. Frame calls then travel
            // frame → middle1 → middle2 → dtm.
            middle1.AddLocalObject(middle2.GetOrAddRemoteObject(reference), reference);
            var dictionary = (IDataSubsetDictionary)frame.GetOrAddRemoteObject(reference);

            // The returned IDataSubset must itself be passed on through the middle.
            IDataSubset subset = dictionary["b"];

            Assert.True(dictionary.ContainsKey("a"));
            // Exactly one IDataSubset is registered locally on middle1: the intermediate proxy
            // from the indexer call.
            var intermediate = middle1.GetAllObjects().OfType<ManagedLocalObject>().Select(o => o.LocalObject).OfType<IDataSubset>().Single();
            // middle2 holds that same object as its remote proxy.
            Assert.Same(middle2.GetAllObjects().Single(o => o.GetObject() == intermediate).GetObject(), intermediate);
            Assert.NotSame(_device.Subsets["b"], subset);
        }

        [Fact]
        public void ReleasingTheProxyReleasesTheObject()
        {
            var (frame, dtm) = Join();
            var ui = new DisposableUi();
            ObjectReference reference = dtm.AddLocalObject<IDtmUiFunctionNonModal>(ui);
            var proxy = frame.GetOrAddRemoteObject(reference);

            ((IDisposable)proxy).Dispose();

            Assert.True(ui.Disposed);
            // After the release, neither table keeps the reference.
            Assert.Null(dtm.GetObject<object>(reference));
            Assert.Null(frame.GetObject<object>(reference));
        }

        [Fact]
        public void RemoteExceptionComesBackAsTheProxysException()
        {
            var networkData = ProxyOf<INetworkData>();

            // Device throws for every id. Guid.Empty is just an argument.
            var e = Assert.Throws<InvalidOperationException>(() => networkData.GetAddressInfo(Guid.Empty));

            Assert.Equal("no address", e.Message);
            // The remote failure is kept as the inner exception.
            Assert.IsType<ClrExtensionException>(e.InnerException);
        }

        [Fact]
        public void DelegateArgumentCallsBackIntoTheCaller()
        {
            var frameUi = ProxyOf<IFrameUi>();
            bool cancelled = false;

            // Device calls the cancel callback at once, and the call comes back through the
            // channel to this delegate.
            frameUi.ShowProgress("busy", () => cancelled = true);

            Assert.True(cancelled);
        }

        class DisposableUi : IDtmUiFunctionNonModal, IDisposable
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        class Subset : IDataSubset { }

        /// <summary>
        /// Already complete, with its handle already signalled, so waits on it never block.
        /// </summary>
        class Done : IAsyncResult
        {
            public Done(object state) { AsyncState = state; }
            public object AsyncState { get; }
            public System.Threading.WaitHandle AsyncWaitHandle { get; } = new System.Threading.ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }

        /// <summary>A plain DTM object built on the stand-in interfaces.</summary>
        class Device : INetworkData, IDeviceData, IDataSubsetDictionary, IFrameUi
        {
            /// <summary>
            /// Calls the callback synchronously and returns no progress UI.
            /// </summary>
            public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback) { cancelCallback(); return null; }
            public MessageBoxResult ShowMessageBox(string messageBoxText) => throw new NotSupportedException();
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) => throw new NotSupportedException();
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) => throw new NotSupportedException();
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => throw new NotSupportedException();
            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) => throw new NotSupportedException();
            public IAsyncResult BeginOpenDtmUi(Fdt.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void EndOpenDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException();
            public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void EndCloseDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException();
            public IAsyncResult BeginOpenDtmUiModal(Fdt.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public Fdt.Dtm.Functions.FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) => throw new NotSupportedException();

            public readonly Dictionary<string, IDataSubset> Subsets = new Dictionary<string, IDataSubset> { { "a", new Subset() }, { "b", new Subset() } };
            public FdtList<BusCategory> Protocols;
            FdtList<ReadRequest> _reading;

            public event AddressInfoChangedEventHandler AddressInfoChanged;
            public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged { add { } remove { } }
            public void RaiseAddressInfoChanged(AddressInfo info) => AddressInfoChanged(info);
            /// <summary>
            /// Rejects null; the setter test relies on this.
            /// </summary>
            public FdtList<BusCategory> ActiveProtocols { get => Protocols; set => Protocols = value ?? throw new ArgumentNullException(nameof(value)); }
            /// <summary>
            /// Always throws; the remote-exception test relies on this.
            /// </summary>
            public AddressInfo GetAddressInfo(Guid protocolId) => throw new InvalidOperationException("no address");
            public void SetAddressInfo(AddressInfo deviceAddresses) => throw new NotSupportedException();
            public NetworkDataInfo GetNetworkDataInfo(Guid protocolId) => throw new NotSupportedException();
            public void SetNetworkData(NetworkData networkData) => throw new NotSupportedException();

            public event DataInfoChangedEventHandler DataInfoChanged { add { } remove { } }
            public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged { add { } remove { } }
            public ModificationInDevice ModifiedInDevice => ModificationInDevice.NotModified;
            public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void CancelGetDataInfo(IAsyncResult asyncResult) => throw new NotSupportedException();
            public DataInfo EndGetDataInfo(IAsyncResult asyncResult) => throw new NotSupportedException();
            /// <summary>
            /// Keeps the requests for EndRead, reports 50 once, then completes before returning.
            /// </summary>
            public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
            {
                _reading = readRequests;
                var result = new Done(asyncState);
                progress(new ProgressInfo<FdtList<ResponseInfo>> { Percent = 50 }, asyncState);
                callback(result);
                return result;
            }
            public void CancelRead(IAsyncResult asyncResult) => throw new NotSupportedException();
            /// <summary>
            /// Answers from the last BeginRead's requests, whatever result is passed in.
            /// </summary>
            public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult) => new FdtList<ResponseInfo>(_reading.Select(r => new ResponseInfo { Id = r.Id, Value = "value of " + r.Id }));
            public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public void CancelWrite(IAsyncResult asyncResult) => throw new NotSupportedException();
            public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult) => throw new NotSupportedException();

            public IDataSubset this[string key] => Subsets[key];
            public IDataSubset Add(string key, byte[] data) => throw new NotSupportedException();
            public IDataSubset Add(string key, byte[] data, string descriptor) => throw new NotSupportedException();
            public bool Remove(string key) => throw new NotSupportedException();
            public void Clear() => throw new NotSupportedException();
            public bool ContainsKey(string key) => Subsets.ContainsKey(key);
            public bool TryGetValue(string key, out IDataSubset dataSubset) => Subsets.TryGetValue(key, out dataSubset);
            public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator() => Subsets.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
