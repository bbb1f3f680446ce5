/*
 * Holds an in-process object together with the ObjectReference that identifies it, and relays that
 * object's events to registered reverse invoke proxies. Callers register proxies by id, then call
 * ConnectEvents for each one that wants events. The first such call reflects over the interface
 * and the interfaces it extends, emits a small dynamic handler per event, and attaches it to the
 * object. Each handler packs the event name and arguments and calls EventHandler, which passes
 * them to every event-connected proxy. A reference count starting at 1 is kept alongside, and
 * Release detaches the handlers, drops the proxies and disposes the object.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

using Fdt.Dtm;
using Fdt.Dtm.Ui;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;


namespace Fdt.ClrExtension.Common.ObjectManagement
{
    internal class ManagedLocalObject : ManagedObject
    {
        /// <summary>
        /// Creates a fresh ObjectReference for interfaceType through the base constructor; the same
        /// type later decides which events ConnectEvents hooks.
        /// </summary>
        public ManagedLocalObject(object localObject, Type interfaceType) : base(interfaceType)
        {
            LocalObject = localObject;
            _interfaceType = interfaceType;


        }

        /// <summary>
        /// Adopts an existing reference, and TypeParser resolves the interface type from the
        /// reference's ImplementedInterface.
        /// </summary>
        public ManagedLocalObject(object localObject, ObjectReference reference) : base(reference)
        {
            LocalObject = localObject;
            _interfaceType = TypeParser.GetType(reference.ImplementedInterface);
        }


        public object LocalObject { get; private set; }

        public ReadOnlyCollection<ReverseInvokeProxyRemoteProxy> ReverseInvokeProxies 
        { 
            get 
            {
                // Returns a read-only snapshot; every registered proxy must be a
                // ReverseInvokeProxyRemoteProxy, or the Cast throws when this property is read.
                return _reverseInvokeProxies.Values.Cast<ReverseInvokeProxyRemoteProxy>().ToList().AsReadOnly();
            } 
        }

        /// <summary>
        /// The counter starts at 1 for whoever created this object; each call adds one and returns
        /// the new count.
        /// </summary>
        public int IncreaseReferenceCount()
        {
            return ++_referenceCounter;
        }

        /// <summary>
        /// Never goes below zero: with the count at 1 the first call returns 0, and a second call
        /// throws InvalidOperationException.
        /// </summary>
        public int DecreaseReferenceCount()
        {
            if (_referenceCounter <= 0)
            {
                throw new InvalidOperationException("The reference counter could not be decreased to less than zero.");
            }
            return --_referenceCounter;
        }

        /// <summary>
        /// A null proxy or an id already in use throws. A registered proxy gets no events until
        /// ConnectEvents is called with its id.
        /// </summary>
        public void RegistReverseInvokeProxy(IReverseInvokeProxy reverseInvokeProxy, Guid id)
        {
            if (reverseInvokeProxy == null)
            {
                throw new ArgumentNullException("reverseInvokeProxy");
            }

            if (_reverseInvokeProxies.ContainsKey(id))
            {
                throw new InvalidOperationException("Reverse invoke proxy already initialized.");
            }
            _reverseInvokeProxies.Add(id, reverseInvokeProxy);
        }

        /// <summary>
        /// An id that was never registered throws ArgumentOutOfRangeException, and connecting the
        /// same id twice throws InvalidOperationException.
        /// </summary>
        public void ConnectEvents(Guid reverseInvokeProxyId)
        {
            if (!_reverseInvokeProxies.ContainsKey(reverseInvokeProxyId))
            {
                throw new ArgumentOutOfRangeException("reverseInvokeProxyId", "The reverse invoke proxy to connect events has not been registed.");
            }

            if (_eventConnectedProxyIds.Contains(reverseInvokeProxyId))
            {
                throw new InvalidOperationException("The reverse invoke proxy already connected events.");
            }

            // The handlers on the local object serve every receiver, so they are generated only
            // while none are attached; later ids are only added to this list, which EventHandler
            // reads at each event.
            _eventConnectedProxyIds.Add(reverseInvokeProxyId);

            // connect events
            if (_eventHandlers.Count == 0)
            {
                ConnectEvents(_interfaceType);
            }
        }

        public IReverseInvokeProxy GetReverseInvokeProxy(Guid reverseInvokeProxyId)
        {
            return _reverseInvokeProxies[reverseInvokeProxyId];
        }


        public override object GetObject()
        {
            return LocalObject;
        }

        public override string ToString()
        {
            if (LocalObject != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "Local Object of type {0}", LocalObject.GetType().FullName);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "Local Object (null)");
            }
        }

        public override bool Release()
        {
            // This is tested before DisposeLocalObject runs, because that call sets LocalObject to
            // null and both type tests would then be false.
            var specialLifeTimeObject = LocalObject is IDtm || LocalObject is IDtmUiFunction;

            // Handlers are removed while LocalObject is still set, since RemoveEventHandler needs
            // the object they were added to.
            DisconnectEvents();
            ReleaseReverseInvokeProxies();
            DisposeLocalObject();

            // ManagedObject.Release returns false, so only IDtm and IDtmUiFunction objects make
            // this method return true.
            var result = base.Release();
            if (specialLifeTimeObject)
            {
                result = true;
            }
            return result;
        }

        #region [Private]

        private readonly Type _interfaceType;

        /// <summary>
        /// Keyed by EventInfo, so DisconnectEvents can remove exactly what was added and
        /// ConnectEvents can tell which interfaces are already hooked.
        /// </summary>
        private readonly Dictionary<EventInfo, Delegate> _eventHandlers = new Dictionary<EventInfo, Delegate>();

        private readonly Dictionary<Guid, IReverseInvokeProxy> _reverseInvokeProxies = new Dictionary<Guid, IReverseInvokeProxy>();

        private readonly List<Guid> _eventConnectedProxyIds = new List<Guid>();

        int _referenceCounter = 1;

        /// <summary>
        /// Attaches one generated handler to each event that interfaceType declares, then recurses
        /// into the interfaces it extends. An interface whose events are already among the handlers
        /// is skipped, so a base reached by two paths is not hooked twice.
        /// </summary>
        private void ConnectEvents(Type interfaceType)
        {
            if (_eventHandlers.Keys.Any(e => e.DeclaringType == interfaceType))
            {
                return;
            }
            // On an interface, GetEvents returns only the events it declares itself, so base
            // interfaces are walked separately below.
            EventInfo[] events = interfaceType.GetEvents();

            foreach (EventInfo evt in events)
            {
                #region dynamic generate a method to handle event on the device

                //========================================Generate a dynamic method=================================================
                // send event
                Type handlerType = evt.EventHandlerType;
                MethodInfo invoke = handlerType.GetMethod("Invoke");

                List<Type> parameterType = new List<Type>();
                // The generated method takes this object as argument 0, followed by the delegate's
                // own parameters, so it can be bound to this instance as a closed delegate.
                parameterType.Add(GetType());

                foreach (ParameterInfo pm in invoke.GetParameters())
                {
                    parameterType.Add(pm.ParameterType);
                }

                // Because this class owns the method, its IL can call the private EventHandler.
                DynamicMethod eventHandler = new DynamicMethod(
                    string.Empty,
                    invoke.ReturnType,
                    parameterType.ToArray(),
                    GetType()
                    );
                parameterType.RemoveAt(0);

                ILGenerator evtHandler = eventHandler.GetILGenerator();

                evtHandler.DeclareLocal(typeof(string));
                evtHandler.DeclareLocal(typeof(object[]));
                evtHandler.DeclareLocal(typeof(object));


                // An event with no parameters passes null instead of an empty array.
                if (parameterType.Count > 0)
                {
                    evtHandler.Emit(OpCodes.Ldc_I4, parameterType.Count);
                    evtHandler.Emit(OpCodes.Newarr, typeof(object));
                    evtHandler.Emit(OpCodes.Stloc_1);
                }
                else
                {
                    evtHandler.Emit(OpCodes.Ldnull);
                    evtHandler.Emit(OpCodes.Stloc_1);
                }

                evtHandler.Emit(OpCodes.Ldstr, evt.Name);
                evtHandler.Emit(OpCodes.Stloc_0);


                for (int i = 0; i < parameterType.Count; i++)
                {
                    evtHandler.Emit(OpCodes.Ldloc_1);
                    evtHandler.Emit(OpCodes.Ldc_I4, i);
                    // Value types are boxed to fit the object array. For a delegate taking
                    // (object, int), args becomes a two-element array with the int boxed at index
                    // 1.
                    evtHandler.Emit(OpCodes.Ldarg, (short)i + 1);//the first parameter is the instance of those object.

                    if (parameterType[i].IsValueType)
                    {
                        evtHandler.Emit(OpCodes.Box, parameterType[i]);
                    }

                    evtHandler.Emit(OpCodes.Stelem_Ref);
                }

                evtHandler.Emit(OpCodes.Ldarg_0);//load "this"
                evtHandler.Emit(OpCodes.Ldloc_0);
                evtHandler.Emit(OpCodes.Ldloc_1);

                // This delegate is built only to obtain EventHandler's MethodInfo for the call
                // instruction.
                Action<string, object[]> eventProcessor = EventHandler;
                MethodInfo EventHandleMethod = eventProcessor.Method;

                evtHandler.Emit(OpCodes.Call, EventHandleMethod);
                evtHandler.Emit(OpCodes.Ret);

                // Binds the dynamic method to this instance, which yields a delegate of the
                // event's own handler type.
                Delegate l_evtProcessor = eventHandler.CreateDelegate(handlerType, this);

                #endregion

                // This needs LocalObject to be set when events are connected.
                evt.AddEventHandler(LocalObject, l_evtProcessor);

                // add event handler to collection
                _eventHandlers.Add(evt, l_evtProcessor);
            }

            // connect events from other local FDT interfaces which derived from parameter interfaceType
            Type[] allInterfaces = interfaceType.GetInterfaces();
            foreach (Type typeInterface in allInterfaces)
            {
                ConnectEvents(typeInterface);
            }
        }

        /// <summary>
        /// Clears the map after detaching, so a later ConnectEvents would attach the handlers
        /// again; with nothing attached it does nothing.
        /// </summary>
        private void DisconnectEvents()
        {
            if (_eventHandlers.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<EventInfo, Delegate> evtHandler in _eventHandlers)
            {
                evtHandler.Key.RemoveEventHandler(LocalObject, evtHandler.Value);
            }

            _eventHandlers.Clear();
        }

        private void ReleaseReverseInvokeProxies()
        {
            _reverseInvokeProxies.Clear();
        }

        /// <summary>
        /// Windows Forms controls are not disposed here; other IDisposable objects are. LocalObject
        /// is cleared in either case, so GetObject returns null afterwards.
        /// </summary>
        private void DisposeLocalObject()
        {
            // dispose local object unless it is a user control
            var userControl = LocalObject as System.Windows.Forms.Control;
            // A null LocalObject equals the null result of the cast, so it skips disposal too.
            if (!(LocalObject == userControl) && (LocalObject is IDisposable))
            {
                ((IDisposable)LocalObject).Dispose();
            }
      
            LocalObject = null;
        }

        /// <summary>
        /// Every generated handler calls this; each proxy with a connected id is raised in
        /// connection order.
        /// </summary>
        private void EventHandler(string eventName, object[] args)
        {
            var proxies = _eventConnectedProxyIds.Select(id => _reverseInvokeProxies[id]).ToList();
            proxies.ForEach(p => p.OnEventRaised(eventName, args));
        }

        #endregion
    }
}
