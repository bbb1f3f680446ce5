/*
 * Keeps a table of object references for one side of a cross-boundary call channel. Each entry is
 * either a local object exposed to the other side or a proxy standing in for an object on the
 * other side, and incoming calls on local entries are dispatched by reflection. InvokeMethod finds
 * the target under the lock, turns object-reference arguments into proxies (or delegates for
 * callback proxies), and routes by MethodType to the method, property, event, async-begin or
 * delegate handlers. Results, including ref and out values, are packed into carriers, and
 * interface and UI-control values are themselves registered as local entries. Local entries are
 * reference counted through AddLocalObject and RemoveObject, while a foreground thread started by
 * the constructor drops dead remote proxies about once a second until Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Fdt.ClrExtension.Common.Exceptions;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Messages.PassThroughInvocation;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.PassThroughInvocation;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Fdt.ClrExtension.Common.ObjectManagement
{
	internal class ManagedObjectTable : IGenericInvocation, IManagedObjectTable, IDisposable
	{
		/// <summary>
		/// Milliseconds the collector thread waits between scans; it is the WaitOne timeout, so a
		/// stop signal ends the wait early instead of after the full span.
		/// </summary>
		private const int ProxyCollectionSpan = 1000;

		/// <summary>
		/// Eight hex characters taken from a fresh GUID, used only to tag this table's trace text.
		/// </summary>
		private readonly string _id;
		/// <summary>
		/// Holds ManagedLocalObject and ManagedRemoteObject entries side by side; keys are compared
		/// with ObjectReferenceEqualityComparer, not by reference identity.
		/// </summary>
		private readonly Dictionary<ObjectReference, ManagedObject> _managedObjects;
		/// <summary>
		/// Guards both _managedObjects and _keepAliveObjects; RemoveObject and the collector
		/// release it before calling _remoteInvocation.
		/// </summary>
		private readonly object _managedObjectsLock;
		/// <summary>
		/// Outgoing channel to the other side, handed to every proxy this table creates and used to
		/// dispose remote objects.
		/// </summary>
		private readonly IGenericInvocation _remoteInvocation;
		/// <summary>
		/// Strong references that only keep objects from being garbage collected; KeepAlive adds
		/// without duplicates and AllowCollection removes.
		/// </summary>
		private readonly List<object> _keepAliveObjects;
		/// <summary>
		/// Signalled by Dispose to end the collector loop; it must stay open until the thread has
		/// been joined.
		/// </summary>
		private readonly AutoResetEvent _stopCollectEvent;
		/// <summary>
		/// Not a background thread, so it keeps the process alive until Dispose signals and joins
		/// it.
		/// </summary>
		private readonly Thread _collectorThread;

		public bool HasObjects
		{
			// Counts local and remote entries alike.
			get { return _managedObjects.Count > 0; }
		}

		public IGenericInvocation LocalInvocation
		{
			// The table serves incoming calls itself, so this is the local invocation target.
			get { return this; }
		}

		public ManagedObjectTable(IGenericInvocation remoteInvocation)
		{
			_id = GetShortId(Guid.NewGuid());
			string debug = string.Format(CultureInfo.InvariantCulture, "New instance created in {0} CLR{1} with type defined in {2}.", 
				AppDomain.CurrentDomain.FriendlyName, Environment.Version.Major, GetType().Assembly.GetName().Name);
			TraceMot(debug);

			_remoteInvocation = remoteInvocation;
			_managedObjects = new Dictionary<ObjectReference, ManagedObject>(new ObjectReferenceEqualityComparer());
			_keepAliveObjects = new List<object>();
			_managedObjectsLock = new object();

			_stopCollectEvent = new AutoResetEvent(false);
			// The thread starts with the constructor, so every table must be disposed for the
			// thread to end.
			_collectorThread = new Thread(CollectUnreferencedProxies)
			                   	{
			                   		IsBackground = false,
			                   		Priority = ThreadPriority.BelowNormal,
			                   		Name = "Proxy Garbage Collector"
			                   	};
			_collectorThread.Start();
		}

		#region IGenericInvocation Members
		/// <summary>
		/// Pass-through dispose runs first because ShortCutInvokeDispose finds the object through
		/// the table, which RemoveObject may then empty of this entry.
		/// </summary>
		void IGenericInvocation.InvokeDispose(ObjectReference target)
		{
			ShortCutInvokeDispose(target);
			RemoveObject(target);
		}

		/// <summary>
		/// Looks up the target under the lock. A pass-through invoker receives the carriers
		/// unresolved. Any other target has each carrier resolved to a value in order, so that
		/// index i still matches parameter i, and the call is then dispatched on MethodType.
		/// </summary>
		InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
		{
			ManagedObject managedObject;
			lock (_managedObjectsLock)
			{
				// A missing target is tolerated only for events, which report an empty result; any
				// other missing target is traced and raises RemoteCallException.
				if (_managedObjects.ContainsKey(target))
				{
					managedObject = _managedObjects[target];
				}
				else if (method.MethodType == MethodType.Event)
				{
					// Raising an event on an object we already released.
					// Just silently pass it through because it is not required anymore.
					return new InvokeResult();
				}
				else
				{
					Type interfaceType = TypeParser.GetType(target.ImplementedInterface);
					string callName = string.IsNullOrEmpty(method.Interface) ? method.Name : method.Interface + "." + method.Name;
					string log = string.Format(CultureInfo.InvariantCulture, "{0} {1} [MOT={2}, Thread={3}] Invoke method {4} lost target.",
						interfaceType.Name, GetShortId(target.Id), _id, Thread.CurrentThread.ManagedThreadId, callName);
					Trace.WriteLine(log);
					string exceptionLog = string.Format(CultureInfo.InvariantCulture,
						"Invoke method {0} lost target {1}[{2}].", callName, interfaceType.FullName, target.Id);
					Trace.WriteLine(exceptionLog);
					throw new RemoteCallException(exceptionLog);
				}
			}

			// Runs outside the lock; the pass-through invoker handles the raw carriers and the
			// reverse reference itself.
			IPassThroughInvoker directInvoker = managedObject.GetObject() as IPassThroughInvoker;
			if (directInvoker != null)
			{
				return ShortCutInvokeMethod(directInvoker, method, parameterCarriers);
			}

			List<object> parameterValues = new List<object>();
			if (parameterCarriers != null)
			{
				// A null carrier becomes a null argument. An object-reference carrier becomes the
				// table's object for that reference, or a delegate when it is a callback proxy.
				// Any other carrier is resolved by value.
				foreach (ParameterCarrier carrier in parameterCarriers)
				{
					if (carrier == null)
					{
						parameterValues.Add(null);
					}
					else if (carrier.IsObjectReference)
					{
						object rv = GetOrAddRemoteObject(carrier.ResolveObjectReference());
						CallbackProxyBase proxy = rv as CallbackProxyBase;
						if (proxy != null)
						{
							parameterValues.Add(proxy.CreateDelegate());
						}
						else
						{
							parameterValues.Add(rv);
						}
					}
					else
					{
						object value = ParameterCarrier.Resolve(carrier);
						parameterValues.Add(value);
					}
				}
			}

			InvokeResult result = null;
			// A MethodType not listed here leaves result null, and that null is what is returned.
			switch (method.MethodType)
			{
				case MethodType.SynchroneousMethod:
					result = InvokeSynchroneousMethod(managedObject, method, parameterValues.ToArray());
					break;
				case MethodType.PropertyGet:
					result = InvokePropertyGet(managedObject, method);
					break;
				case MethodType.PropertySet:
					// A property set must carry exactly one value; for example, two carriers raise
					// ArgumentException before any reflection is done.
					if (parameterValues.Count != 1)
					{
						throw new ArgumentException("For MethodReferences of type PropertySet exactly 1 parameter must be passed in.", "parameterCarriers");
					}
					result = InvokePropertySet(managedObject, method, parameterValues[0]);
					break;
				case MethodType.Event:
					result = InvokeEvent(managedObject, method, parameterValues.ToArray());
					break;
				case MethodType.AsyncBeginMethod:
					result = InvokeAsyncBeginMethod(managedObject, method, parameterValues.ToArray());
					break;
				case MethodType.Delegate:
					result = InvokeDelegate(managedObject, parameterValues.ToArray());
					break;
			}
			return result;
		}
		#endregion

		#region IManagedObjectTable Members
		/// <summary>
		/// Registers the object under TInterface as its interface type. Null is rejected only for
		/// reference types, since value types cannot be null. If the same object is already
		/// registered under the same interface, its count rises and its existing reference is
		/// returned.
		/// </summary>
		public ObjectReference AddLocalObject<TInterface>(TInterface localObject)
		{
			if (!typeof(TInterface).IsValueType && localObject == null)
			{
				throw new ArgumentNullException("localObject");
			}

			ManagedObject managedObject = AddLocalObject(localObject, typeof(TInterface));
			return managedObject.Reference;
		}

		/// <summary>
		/// Registers an object under a reference chosen by the caller. Adding the same object again
		/// under that reference only raises its count. A different object, or a remote entry, at
		/// that reference raises ArgumentException. The async-begin path uses this for the
		/// IAsyncResult it returns.
		/// </summary>
		public void AddLocalObject(object localObject, ObjectReference objectReference)
		{
			lock (_managedObjectsLock)
			{
				if (_managedObjects.ContainsKey(objectReference))
				{
					ManagedLocalObject managedLocalObject = _managedObjects[objectReference] as ManagedLocalObject;
					if (managedLocalObject != null)
					{
						object oldLocalObject = managedLocalObject.GetObject();
						// The operands are typed object, so == compares references, not values.
						if (oldLocalObject == localObject)
						{
							managedLocalObject.IncreaseReferenceCount();
							return;
						}
					}
					throw new ArgumentException("Object reference exists already.", "objectReference");
				}
				ManagedLocalObject newManagedObject = new ManagedLocalObject(localObject, objectReference);
				_managedObjects.Add(newManagedObject.Reference, newManagedObject);
			}
		}

		/// <summary>
		/// A missing key or an object of another type yields default(TInterface) instead of an
		/// exception; a remote entry whose GetObject gives null also yields default, since null is
		/// never TInterface.
		/// </summary>
		public TInterface GetObject<TInterface>(ObjectReference objectReference)
		{
			lock (_managedObjectsLock)
			{
				if (!_managedObjects.ContainsKey(objectReference))
				{
					return default(TInterface);
				}
				object local = _managedObjects[objectReference].GetObject();
				if (!(local is TInterface))
				{
					return default(TInterface);
				}
				return (TInterface)local;
			}
		}
	
		public ReadOnlyCollection<ManagedObject> GetAllObjects()
		{
			ReadOnlyCollection<ManagedObject> allObjects;
			lock (_managedObjectsLock)
			{
				// The values are copied under the lock, so callers can enumerate the snapshot
				// while the table keeps changing.
				allObjects = new ReadOnlyCollection<ManagedObject>(_managedObjects.Values.ToList());
			}
			return allObjects;
		}

		public void KeepAlive(object o)
		{
			lock (_managedObjectsLock)
			{
				// List.Contains uses Equals, so an object that overrides Equals counts as present
				// when an equal one was added.
				if (!_keepAliveObjects.Contains(o))
				{
					_keepAliveObjects.Add(o);
				}
			}
		}

		public void AllowCollection(object o)
		{
			lock (_managedObjectsLock)
			{
				if (_keepAliveObjects.Contains(o))
				{
					_keepAliveObjects.Remove(o);
				}
			}
		}
		
		/// <summary>
		/// Returns the object of any entry at this reference, local or remote, as long as GetObject
		/// gives a non-null value. An entry whose object is gone is replaced by a fresh proxy under
		/// the same reference.
		/// </summary>
		public object GetOrAddRemoteObject(ObjectReference reference)
		{
			lock (_managedObjectsLock)
			{
				if (_managedObjects.ContainsKey(reference))
				{
					object existingObject = _managedObjects[reference].GetObject();
					if (existingObject != null)
					{
						return existingObject;
					}
					// Proxy will be collected, remove key from dictionary.
					_managedObjects.Remove(reference);
				}

				// The proxy gets this table and the remote channel; creating it happens under the
				// lock, so two callers cannot add two proxies for one reference.
				object remoteProxy = RemoteProxyFactory.CreateRemoteProxy(reference, this, _remoteInvocation);
				ManagedRemoteObject managedObject = new ManagedRemoteObject(reference, remoteProxy);
				_managedObjects.Add(managedObject.Reference, managedObject);
				return remoteProxy;
			}
		}

		/// <summary>
		/// A local entry loses one count and is removed only at zero, while a remote entry is
		/// removed at once. For a removed local entry, each of its reverse invoke proxies is then
		/// disposed remotely and removed through this same method. Release runs last, and a true
		/// result forces a full collection.
		/// </summary>
		public void RemoveObject(ObjectReference reference)
		{
			ManagedObject managedObject = null;
			ReadOnlyCollection<ReverseInvokeProxyRemoteProxy> existingReverseInvokeProxies = null;

			lock (_managedObjectsLock)
			{
				if (_managedObjects.ContainsKey(reference))
				{
					managedObject = _managedObjects[reference];
					ManagedLocalObject managedLocalObject = managedObject as ManagedLocalObject;
					if (managedLocalObject != null)
					{
						// For example, an object added three times survives the first two calls
						// (counts 2 and 1) and is removed on the third, when the count reaches 0.
						if (managedLocalObject.DecreaseReferenceCount() > 0)
						{
							return;
						}
						existingReverseInvokeProxies = managedLocalObject.ReverseInvokeProxies;
					}
                    _managedObjects.Remove(reference);
				}
			}

			// If the object is removed, all associated reverse invoke proxies should also be removed.
			if (existingReverseInvokeProxies != null)
			{
				// Runs after the lock is released so that the remote dispose calls do not hold the
				// table lock.
				foreach (ReverseInvokeProxyRemoteProxy reverseInvokeProxy in existingReverseInvokeProxies)
				{
					ObjectReference proxyRef = reverseInvokeProxy.ObjectReference;
					_remoteInvocation.InvokeDispose(proxyRef);
					RemoveObject(proxyRef);
				}
			}

			if (managedObject != null)
			{
				// The local variable is cleared before the forced collection so this frame no
				// longer holds the entry.
				if (managedObject.Release())
				{
					managedObject = null;
					GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
				}
			}
		}

		/// <summary>
		/// Decides by the static type TArgumentType, not the runtime type. A null reference gives a
		/// null carrier. Interface and delegate types are registered as counted local objects and
		/// sent as references. Anything else is serialized by value, so an interface implementation
		/// passed as a plain class type goes by value.
		/// </summary>
		public ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument)
		{
			ParameterCarrier carrier = null;

			if (!typeof(TArgumentType).IsValueType && argument == null)
			{
				return null;
			}

			if (typeof(TArgumentType).IsInterface || typeof(Delegate).IsAssignableFrom(typeof(TArgumentType)))
			{
				// Calls the generic overload with TArgumentType, which registers the argument
				// under that type.
				ObjectReference reference = this.AddLocalObject(argument);
				carrier = new ParameterCarrier(reference);
			}
			else
			{
				carrier = ParameterCarrier.Create(argument);
			}
			return carrier;
		}
		#endregion

		/// <summary>
		/// Order matters. Priority is raised so the collector finishes its current scan sooner,
		/// then it is signalled and joined, and only after the join is the event closed, since the
		/// thread waits on it. Entries are then cleared without Release or any remote dispose.
		/// </summary>
		public void Dispose()
		{
			_collectorThread.Priority = ThreadPriority.Normal;

			TraceMot("Siganl CollectUnreferencedProxies thread to stop.");
			_stopCollectEvent.Set();
			
			// Wait until collect thread has stopped.
			_collectorThread.Join();
			TraceMot("After CollectUnreferencedProxies thread stoped.");
			_stopCollectEvent.Close();

			lock (_managedObjectsLock)
			{
				_managedObjects.Clear();
			}
			TraceMot("Disposed.");
		}

		/// <summary>
		/// Matches a method by name and by parameter types in order, comparing element types of
		/// by-ref parameters so that ref or out parameters equal their base types. For example, a
		/// listed by-ref Int32 and a plain Int32 both match Foo(ref int). A null ParameterTypes
		/// list matches only parameterless methods, and any member that is not a MethodInfo never
		/// matches.
		/// </summary>
		private static bool MethodMemberFilter(MemberInfo memberInfo, object filterCriteria)
		{
			MethodReference method = filterCriteria as MethodReference;
			if (method == null)
			{
				throw new ArgumentException("Invalid filter criteria.", "filterCriteria");
			}
			if (memberInfo.Name == method.Name)
			{
				MethodInfo methodInfo = memberInfo as MethodInfo;
				if (methodInfo != null)
				{
					ParameterInfo[] parameterInfos = methodInfo.GetParameters();
					if (method.ParameterTypes == null)
					{
						if (parameterInfos.Length == 0)
						{
							return true;
						}
					}
					else if (parameterInfos.Length == method.ParameterTypes.Count)
					{
						// Any interface has not two methods with same name and same parameters.
						// That means both lists' order are always the same.
						for (int i = 0; i < parameterInfos.Length; i++)
						{
							// Parameter type names are parsed with TypeParser, so a name it cannot
							// resolve fails here instead of comparing false.
							Type paramTypeFromMethod = TypeParser.GetType(method.ParameterTypes[i]);
							if (paramTypeFromMethod.HasElementType && paramTypeFromMethod.IsByRef)
							{
								paramTypeFromMethod = paramTypeFromMethod.GetElementType();
							}
							Type paramTypeFromMethodInfo = parameterInfos[i].ParameterType;
							if (paramTypeFromMethodInfo.HasElementType && paramTypeFromMethodInfo.IsByRef)
							{
								paramTypeFromMethodInfo = paramTypeFromMethodInfo.GetElementType();
							}
							if (paramTypeFromMethodInfo != paramTypeFromMethod)
							{
								return false;
							}
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matches properties by name alone, so same-named indexers give several matches, which
		/// callers treat as not found because they require exactly one.
		/// </summary>
		private static bool PropertyMemberFilter(MemberInfo memberInfo, object filterCriteria)
		{
			MethodReference method = filterCriteria as MethodReference;
			if (method == null)
			{
				throw new ArgumentException("Invalid filter criteria.", "filterCriteria");
			}
			if (memberInfo.Name == method.Name)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Turns an exception into a result, so the failure travels back to the caller as data
		/// instead of being thrown here.
		/// </summary>
		private static InvokeResult CreateInvokeResult(Exception exception)
		{
			ExceptionInfo exceptionInfo = ExceptionInfo.Create(exception);
			InvokeResult result = new InvokeResult(exceptionInfo);
			return result;
		}

		/// <summary>
		/// Only a target that is an IReverseInvokeProxy handles the event; any other target still
		/// reports an empty, successful result.
		/// </summary>
		private static InvokeResult InvokeEvent(ManagedObject target, MethodReference method, object[] parameters)
		{
			IReverseInvokeProxy proxy = target.GetObject() as IReverseInvokeProxy;
			if (proxy != null)
			{
				proxy.OnEventRaised(method.Name, parameters);
			}
			return new InvokeResult();
		}

		/// <summary>
		/// Searches the type itself first, then each interface from GetInterfaces recursively,
		/// returning the first non-empty match. This is needed because reflection on an interface
		/// type does not list members of the interfaces it inherits. Returns an empty array when
		/// nothing matches.
		/// </summary>
		private static MemberInfo[] FindInterfaceMembers(Type interfaceType, MemberTypes memberType, BindingFlags bindingAttr, MemberFilter filter, object filterCriteria)
		{
			MemberInfo[] memberInfos = interfaceType.FindMembers(memberType, bindingAttr, filter, filterCriteria);
			if (memberInfos.Length != 0)
			{
				return memberInfos;
			}
			Type[] baseInterfaces = interfaceType.GetInterfaces();
			foreach (Type baseInterface in baseInterfaces)
			{
				memberInfos = FindInterfaceMembers(baseInterface, memberType, bindingAttr, filter, filterCriteria);
				if (memberInfos.Length != 0)
				{
					return memberInfos;
				}
			}
			return new MemberInfo[0];
		}

		/// <summary>
		/// Any failure while connecting events is returned as a result instead of thrown.
		/// </summary>
		private static InvokeResult ConnectRemoteEvents(ManagedLocalObject target, Guid reverseInvokeProxyId)
		{
			try
			{
				target.ConnectEvents(reverseInvokeProxyId);
				return new InvokeResult();
			}
			catch (Exception exception)
			{
				return CreateInvokeResult(exception);
			}
		}

		/// <summary>
		/// The "D" format starts with eight hex digits before the first hyphen, so this yields that
		/// first group.
		/// </summary>
		private static string GetShortId(Guid id)
		{
			return id.ToString("D").Substring(0, 8);
		}

		private void TraceMot(string log)
		{
			string debug = string.Format(CultureInfo.InvariantCulture, "[ClrExt|MOT={0} Thread={1:D2}] {2}",
			                             _id, Thread.CurrentThread.ManagedThreadId, log);
		}

		/// <summary>
		/// A remote proxy already in the table is returned as its existing entry without a count
		/// change, so a proxy passed back refers to the original remote object. Otherwise a linear
		/// scan looks for the same object under the same interface and raises that entry's count.
		/// If none is found, a new entry with its own reference is added.
		/// </summary>
		private ManagedObject AddLocalObject(object localObject, Type interfaceType)
		{
			lock (_managedObjectsLock)
			{
				ManagedObject managedObject;

				RemoteProxyBase proxy = localObject as RemoteProxyBase;
				if (proxy != null)
				{
					if (_managedObjects.TryGetValue(proxy.ObjectReference, out managedObject))
					{
						return managedObject;
					}
				}
				
				foreach (KeyValuePair<ObjectReference, ManagedObject> pair in _managedObjects)
				{
					ManagedLocalObject lo = pair.Value as ManagedLocalObject;

					if (lo != null && lo.LocalObject == localObject)
					{
						bool interfaceEquals = true;
						if (interfaceType != null && lo.Reference.ImplementedInterface != null)
						{
							// Type.GetType returns null for a name it cannot resolve, in which
							// case the comparison fails and a separate entry is created.
							Type serializedInterfaceType = Type.GetType(lo.Reference.ImplementedInterface);
							interfaceEquals = serializedInterfaceType == interfaceType;
						}
						if (interfaceEquals)
						{
							lo.IncreaseReferenceCount();
							return lo;
						}
					}
				}
				managedObject = new ManagedLocalObject(localObject, interfaceType);
				_managedObjects.Add(managedObject.Reference, managedObject);
				return managedObject;
			}
		}

		/// <summary>
		/// Builds the return carrier, then one carrier per by-ref parameter, in parameter order,
		/// from the values left in parameterValues after the call. For example, Foo(int a, out
		/// string b, ref int c) yields changed carriers for b and c. The list stays null when no
		/// by-ref parameter exists.
		/// </summary>
		private InvokeResult CreateInvokeResult(object returnValue, Type returnType, ParameterInfo[] parameterInfos, object[] parameterValues)
		{
			ParameterCarrier returnValueCarrier = CreateParameterCarrier(returnValue, returnType);

			List<ParameterCarrier> changedParameters = null;
			if (parameterInfos != null && parameterValues != null)
			{
				for (int i = 0; i < parameterInfos.Length; i++)
				{
					if (parameterInfos[i].ParameterType.IsByRef && parameterInfos[i].ParameterType.HasElementType)
					{
						if (changedParameters == null)
						{
							changedParameters = new List<ParameterCarrier>();
						}
						// MethodInfo.Invoke writes ref and out results back into the argument
						// array, which is why parameterValues holds the new values here.
						changedParameters.Add(CreateParameterCarrier(parameterValues[i], parameterInfos[i].ParameterType.GetElementType()));
					}
				}
			}

			InvokeResult result = new InvokeResult(returnValueCarrier, changedParameters);
			return result;
		}

		/// <summary>
		/// Checks in order. Null gives a null carrier. A declared interface type registers the
		/// value as a local object. A KeyValuePair is split and its parts are wrapped recursively.
		/// A Windows Forms control or WPF element is registered under IUiControl. Anything else is
		/// carried by value. The interface test uses the declared type, while the UI test uses the
		/// runtime value.
		/// </summary>
		private ParameterCarrier CreateParameterCarrier(object parameterValue, Type parameterType)
		{
			ParameterCarrier carrier = null;
			if (parameterValue != null)
			{
				if (parameterType.IsInterface)
				{
					ManagedObject managedObject = AddLocalObject(parameterValue, parameterType);
					carrier = new ParameterCarrier(managedObject.Reference);
				}
				else if (parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
				{
					KeyValuePairCarrier kvpc = new KeyValuePairCarrier();

					// The assembly-qualified name lets the receiving side rebuild the exact
					// generic pair type.
					kvpc.KeyValuePairType = parameterType.AssemblyQualifiedName;

					PropertyInfo keyProperty = parameterType.GetProperty("Key");
					object keyObject = keyProperty.GetGetMethod().Invoke(parameterValue, null);
					// Key and Value are wrapped with their declared types, so an interface-typed
					// key is sent as a reference.
					kvpc.Key = CreateParameterCarrier(keyObject, keyProperty.PropertyType);

					PropertyInfo valueProperty = parameterType.GetProperty("Value");
					object valueObject = valueProperty.GetGetMethod().Invoke(parameterValue, null);
					kvpc.Value = CreateParameterCarrier(valueObject, valueProperty.PropertyType);

					carrier = ParameterCarrier.Create(kvpc);
				}
				else if (parameterValue is System.Windows.Forms.Control || IsWpfElement(parameterValue))
				{
					// Change the type of a UI control to the allowed types.
					ManagedObject managedObject = AddLocalObject(parameterValue, typeof(IUiControl));
					carrier = new ParameterCarrier(managedObject.Reference);
				}
				else // Value types, arrays
				{
					carrier = ParameterCarrier.Create(parameterValue);
				}
			}
			return carrier;
		}

		/// <summary>
		/// The target must be a local entry; the cast throws for anything else. Callback parameters
		/// are swapped for the interceptor's callbacks before the call. The returned IAsyncResult
		/// is registered under the caller-chosen AsyncResultReference, and success returns an empty
		/// result.
		/// </summary>
		private InvokeResult InvokeAsyncBeginMethod(ManagedObject target, MethodReference method, object[] parameters)
		{
			ManagedLocalObject managedObject = (ManagedLocalObject)target;

			// Replace the AsyncCallback instance passed in with the interceptor.
			AsyncCallbackInterceptor asyncCallbackInterceptor = new AsyncCallbackInterceptor(
				managedObject.GetReverseInvokeProxy(method.ReverseInvokeProxyId), this, method.AsyncResultReference);
			// ParameterTypes[i] is matched to parameters[i] by position; ProgressCallback<T> gets
			// a callback built for its T.
			for (int i = 0; i < method.ParameterTypes.Count; i++)
			{
				Type paramType = TypeParser.GetType(method.ParameterTypes[i]);
				if (paramType == typeof (AsyncCallback))
				{
					parameters[i] = asyncCallbackInterceptor.GetAsyncCallback();
				}
				if (paramType == typeof(ProgressCallback))
				{
					parameters[i] = asyncCallbackInterceptor.GetProgressCallback();
				}
				if (paramType.IsGenericType && paramType.GetGenericTypeDefinition() == typeof(ProgressCallback<>))
				{
					parameters[i] = asyncCallbackInterceptor.GetProgressCallback(paramType.GetGenericArguments()[0]);
				}
			}

			Type interfaceType = string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface);
			MemberInfo[] methodInfos = FindInterfaceMembers(interfaceType, MemberTypes.Method, 
				BindingFlags.Instance | BindingFlags.Public, MethodMemberFilter, method);

			if (methodInfos.Length == 1 && methodInfos[0] is MethodInfo)
			{
				MethodInfo methodInfo = (MethodInfo)methodInfos[0];
				object o = target.GetObject();
				try
				{
					IAsyncResult asyncResult = methodInfo.Invoke(o, parameters) as IAsyncResult;
					if (asyncResult == null)
					{
						string exMessage = string.Format(CultureInfo.InvariantCulture,
							"The call to the asynchronous begin method {0} returned NULL.", methodInfo.Name);
						return CreateInvokeResult(new InvalidOperationException(exMessage));
					}
					// Registering under the reference the caller already holds lets it address the
					// async result without waiting for a returned id.
					AddLocalObject(asyncResult, method.AsyncResultReference);
				}
				catch (Exception e)
				{
					// Any exception, including a TargetInvocationException wrapper, is reported as
					// a result instead of thrown.
					return CreateInvokeResult(e);
				}
			}
			else
			{
				throw new InvalidOperationException("The method to be invoked could not be found.");
			}

			return new InvokeResult();
		}

		private InvokeResult InvokePropertyGet(ManagedObject target, MethodReference method)
		{
			if (method.Name == "NetworkData")
			{
				Trace.WriteLine("NetworkData");
			}

			// The interface named in the method reference takes precedence over the target's own
			// interface.
			Type interfaceType = string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface);
			MemberInfo[] propInfos = FindInterfaceMembers(interfaceType, MemberTypes.Property, 
				BindingFlags.Instance | BindingFlags.Public, PropertyMemberFilter, method);
			if (propInfos.Length == 1 && propInfos[0] is PropertyInfo)
			{
				PropertyInfo propInfo = (PropertyInfo)propInfos[0];

				Type returnType = propInfo.PropertyType;
				MethodInfo miGetProp = propInfo.GetGetMethod();
				object o = target.GetObject();
				object rv = null;
				Exception ex = null;
				try
				{
					// A getter exception arrives wrapped in TargetInvocationException, so the
					// inner exception is unwrapped when present.
					rv = miGetProp.Invoke(o, null);
				}
				catch (TargetInvocationException invocationException)
				{
					ex = invocationException.InnerException ?? invocationException;
				}

				// Success goes through CreateInvokeResult, so an interface-typed property value is
				// sent back as a reference to a new local entry.
				InvokeResult result = ex == null ? CreateInvokeResult(rv, returnType, null, null) : CreateInvokeResult(ex);
				return result;
			}
			throw new InvalidOperationException("The property to be invoked could not be found.");
		}

		private InvokeResult InvokePropertySet(ManagedObject target, MethodReference method, object value)
		{
			// Unlike the getter path, the interface always comes from the target reference,
			// ignoring method.Interface.
			Type interfaceType = TypeParser.GetType(target.Reference.ImplementedInterface);
			MemberInfo[] propInfos = FindInterfaceMembers(interfaceType, MemberTypes.Property, 
				BindingFlags.Instance | BindingFlags.Public, PropertyMemberFilter, method);
			if (propInfos.Length == 1 && propInfos[0] is PropertyInfo)
			{
				PropertyInfo propInfo = (PropertyInfo)propInfos[0];
				Type returnType = propInfo.PropertyType;
				MethodInfo miGetProp = propInfo.GetSetMethod();
				object o = target.GetObject();
				
				object rv = null;
				Exception ex = null;
				try
				{
					// A setter returns void, so rv stays null and the success result carries a
					// null return carrier.
					rv = miGetProp.Invoke(o, new object[] { value });
				}
				catch (TargetInvocationException invocationException)
				{
					ex = invocationException.InnerException ?? invocationException;
				}
				InvokeResult result = ex == null ? CreateInvokeResult(rv, returnType, null, null) : CreateInvokeResult(ex);
				return result;
			}
			throw new InvalidOperationException("The method to be invoked could not be found.");
		}

		/// <summary>
		/// Names starting with "#" are control messages handled here before reflection. The cast to
		/// ManagedLocalObject runs first for every call.
		/// </summary>
		private InvokeResult InvokeSynchroneousMethod(ManagedObject target, MethodReference method, object[] parameters)
		{
			ManagedLocalObject managedObject = (ManagedLocalObject) target;
			switch (method.Name)
			{
				case "#GetControlSize":
					return InvokeGetControlSizeMethod(target);
				case "#RegistReverseInvokeProxy":
					return RegistReverseInvokeProxy(managedObject, method.ReverseObjectReference);
				case "#ConnectRemoteEvents":
					return ConnectRemoteEvents(managedObject, method.ReverseInvokeProxyId);
			}

			Type interfaceType = string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface);
			MemberInfo[] methodInfos = FindInterfaceMembers(interfaceType, MemberTypes.Method, 
				BindingFlags.Instance | BindingFlags.Public, MethodMemberFilter, method);

			if (methodInfos.Length == 1 && methodInfos[0] is MethodInfo)
			{
				MethodInfo methodInfo = (MethodInfo)methodInfos[0];
				Type returnType = methodInfo.ReturnType;
				object o = target.GetObject();
				object returnValue = null;
				Exception exception = null;
				try
				{
					// Ref and out values land in parameters, which CreateInvokeResult then reads
					// back.
					returnValue = methodInfo.Invoke(o, parameters);
				}
				catch (TargetInvocationException tgtEx)
				{
					exception = tgtEx.InnerException ?? tgtEx;
				}

				InvokeResult result = exception == null ? 
					CreateInvokeResult(returnValue, returnType, methodInfo.GetParameters(), parameters) : CreateInvokeResult(exception);
				return result;
			}
			throw new InvalidOperationException("The method to be invoked could not be found.");
		}

		/// <summary>
		/// For a Windows Forms control, PreferredSize is used when both sides are positive and Size
		/// otherwise. A WPF element is measured, and any other or null object yields Size.Empty.
		/// </summary>
		private InvokeResult InvokeGetControlSizeMethod(ManagedObject target)
		{
			System.Drawing.Size size = System.Drawing.Size.Empty;
			object o = target.GetObject();
			if (o != null)
			{
				System.Windows.Forms.Control c = o as System.Windows.Forms.Control;
				if (c != null)
				{
					if (c.PreferredSize.Height > 0 && c.PreferredSize.Width > 0)
					{
						size = c.PreferredSize;
					}
					else
					{
						size = c.Size;
					}
				}
				else if (IsWpfElement(o))
				{
					size = GetWpfElementSize(o);
				}
			}
			return CreateInvokeResult(size, typeof(System.Drawing.Size), null, null);
		}

		/// <summary>
		/// Names WPF types, so it is a method of its own: the other paths load where WPF is missing.
		/// </summary>
		private static System.Drawing.Size GetWpfElementSize(object o)
		{
			System.Drawing.Size size = System.Drawing.Size.Empty;
			UIElement uiElement = (UIElement)o;
			// Measuring with unbounded space makes DesiredSize the element's natural size; when
			// that is zero, an explicit Width and Height on a UserControl are used instead, which
			// stay NaN when unset.
			uiElement.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
			if (uiElement.DesiredSize.Height > 0 && uiElement.DesiredSize.Width > 0)
			{
				System.Windows.Size desiredSize = uiElement.DesiredSize;
				// The casts truncate, so a desired width of 120.7 becomes 120.
				size = new System.Drawing.Size((int)desiredSize.Width, (int)desiredSize.Height);
			}
			else if (uiElement is System.Windows.Controls.UserControl)
			{
				System.Windows.Controls.UserControl userControl = (System.Windows.Controls.UserControl)uiElement;
				if (!double.IsNaN(userControl.Width) && !double.IsNaN(userControl.Height) &&
					userControl.Width > 0 && userControl.Height > 0)
				{
					int width = (int)userControl.Width;
					int height = (int)userControl.Height;
					size = new System.Drawing.Size(width, height);
				}
			}
			return size;
		}

		/// <summary>
		/// Tells a WPF element by its type names, so that nothing here needs WPF to load.
		/// </summary>
		private static bool IsWpfElement(object o)
		{
			// Walks the base-type chain comparing full names; a Button, for example, passes
			// Control and FrameworkElement before reaching UIElement.
			for (Type type = o.GetType(); type != null; type = type.BaseType)
			{
				if (type.FullName == "System.Windows.UIElement")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Null arguments raise exceptions that the catch turns into results. The proxy comes from
		/// GetOrAddRemoteObject, so it becomes a remote entry in this table, and it is registered
		/// on the target under the reference's Id.
		/// </summary>
		private InvokeResult RegistReverseInvokeProxy(ManagedLocalObject target, ObjectReference reverseInvokeProxyRef)
		{
			try
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target", "Target should be a manged local object while create reverse invoke proxy.");
                }

                if (reverseInvokeProxyRef == null)
                {
                    throw new ArgumentNullException("reverseInvokeProxyRef", "Object reference of reverse invoke proxy should not be null.");
                }
                
				IReverseInvokeProxy proxy = GetOrAddRemoteObject(reverseInvokeProxyRef) as IReverseInvokeProxy;
                target.RegistReverseInvokeProxy(proxy, reverseInvokeProxyRef.Id);
				return new InvokeResult();
			}
			catch (Exception exception)
			{
				return CreateInvokeResult(exception);
			}
		}

		private InvokeResult ShortCutInvokeMethod(IPassThroughInvoker directProxy, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
		{
			object callbackProxy = null;
			// A reverse reference is resolved to its proxy in this table before the pass-through
			// call so the invoker can call back.
			if (method.ReverseObjectReference != null)
			{
				callbackProxy = GetOrAddRemoteObject(method.ReverseObjectReference);
			}

			PassThroughResult result = directProxy.PassThroughInvoke(method, parameterCarriers, callbackProxy);
			var consequencesHandler = new PassThroughResultHandler(this);
			// The handler applies the call's consequences to this table before the result is
			// returned.
			consequencesHandler.Hanlde(result);
			return result.Result;
		}

		private void ShortCutInvokeDispose(ObjectReference target)
		{
			ManagedObject managedobject;
			lock (_managedObjectsLock)
			{
				// Only the lookup needs the lock; PassThroughDispose runs after it is released.
				if (!_managedObjects.TryGetValue(target, out managedobject))
				{
					return;
				}
			}

		    IPassThroughInvoker directProxy = managedobject.GetObject() as IPassThroughInvoker;
			if (directProxy != null)
			{
				directProxy.PassThroughDispose();
			}
		}

		/// <summary>
		/// The target must hold a delegate. DynamicInvoke runs it, an inner exception is unwrapped
		/// like the reflection paths, and ref and out values are read from the delegate's method
		/// parameters.
		/// </summary>
		private InvokeResult InvokeDelegate(ManagedObject target, object[] parameters)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			object o = target.GetObject();
			Delegate d = o as Delegate;
			if (d == null)
			{
				throw new ArgumentException("Target must be a delegate.", "target");
			}

			object returnValue = null;
			Exception exception = null;
			try
			{
				returnValue = d.DynamicInvoke(parameters);
			}
			catch (TargetInvocationException tgtEx)
			{
				exception = tgtEx.InnerException ?? tgtEx;
			}

			InvokeResult result = 
				exception == null ? CreateInvokeResult(returnValue, d.Method.ReturnType, d.Method.GetParameters(), parameters) : CreateInvokeResult(exception);
			return result;
		}

		private void CollectUnreferencedProxies()
		{
			TraceMot("New CollectUnreferencedProxies thread started.");
			// WaitOne returns false on timeout, which triggers a scan, and true once Dispose
			// signals, which ends the loop.
			while (!_stopCollectEvent.WaitOne(ProxyCollectionSpan, true))
			{
				List<ManagedObject> managedProxis = new List<ManagedObject>();
				// Remote entries are copied under the lock and checked outside it, so the lock is
				// not held while proxies are examined or disposed remotely.
				lock (_managedObjectsLock)
				{
					var remoteObjects = _managedObjects.Values.Where(it => it is ManagedRemoteObject);
					managedProxis.AddRange(remoteObjects);
				}

				foreach (ManagedRemoteObject proxy in managedProxis)
				{
					CollectManagedRemoteObject(proxy);
				}
			}
			TraceMot("CollectUnreferencedProxies thread stopped.");
		}

		/// <summary>
		/// Checks IsAlive without and then with the lock. It removes the entry only if the table
		/// still holds this exact object, then calls Release and asks the remote side to dispose
		/// the reference.
		/// </summary>
		private void CollectManagedRemoteObject(ManagedRemoteObject proxy)
		{
			// Check again before get lock..
			if (proxy.IsAlive)
			{
				return;
			}

			lock (_managedObjectsLock)
			{
				if (proxy.IsAlive)
				{
					return;
				}
				ManagedObject currentEntry;
				// For example, once proxy A is gone, GetOrAddRemoteObject may have replaced it
				// with proxy B under the same reference; a scan still holding A must then leave B
				// in place.
				if (_managedObjects.TryGetValue(proxy.Reference, out currentEntry) && !ReferenceEquals(currentEntry, proxy))
				{
					return;
				}
				_managedObjects.Remove(proxy.Reference);
			}

			// A true result from Release raises NotSupportedException on the collector thread.
			if (proxy.Release())
			{
				throw new NotSupportedException("Rule of force GC changed, the implementation have to be updated.");
			}

			try
			{
				// Failures of the remote dispose are swallowed so the collector thread keeps
				// running.
				_remoteInvocation.InvokeDispose(proxy.Reference);
			}
			catch (Exception)
			{
			}
		}
	}
}
