/*
 * Collects the arguments of one outgoing call in call order and builds the MethodReference that
 * describes that call. Add wraps a value through the managed object table. AddProgress and
 * AddAsync put null placeholders at the positions of progress, completion callback and state, and
 * keep the real values in AsyncParameters. The parameter list and the parameter type name list
 * grow by the same count on each add, so they stay the same length. MethodReference should be read
 * only after every argument is added, because it is built once and cached.
 */
using System;
using System.Collections.Generic;

using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal
{
   /// <summary>
   /// Instances of this class facilitate handling parameters of managed and async/progress methods.
   /// </summary>
   class ParameterAssembler
   {
       #region Constructors

      /// <summary>
      /// targetInterface is optional; when it is omitted, the reference carries a null interface
      /// name.
      /// </summary>
      public ParameterAssembler(IManagedObjectTable mot, MethodType methodType, String methodName, Type targetInterface = null)
      {
         _mot = mot;
         _methodType = methodType;
         _methodName = methodName;
         _interfaceName = (targetInterface == null) ? null : targetInterface.AssemblyQualifiedName;
         _parameters = new List<ParameterCarrier>();
         _parameterTypes = new List<String>();
         _asyncParameters = new AsyncParameters();
      }

       #endregion
      

       #region Fields

      // General info
      readonly IManagedObjectTable _mot;
      readonly MethodType _methodType;
      readonly String _methodName;
      readonly String _interfaceName;

      // Parameter types and values
      readonly List<ParameterCarrier> _parameters;
      readonly List<String> _parameterTypes;

      // hints and the optional reverse object
      readonly AsyncParameters _asyncParameters;
      /// <summary>
      /// Set by at most one delegate argument, since Add throws on a second one.
      /// </summary>
      ObjectReference _reverseObjectRef;

      MethodReference _methodReference;

       #endregion


       #region Public interface

      public IEnumerable<ParameterCarrier> Parameters
      {
         get
         {
            return _parameters;
         }
      }


      public AsyncParameters AsyncParameters
      {
         get
         {
            return _asyncParameters;
         }
      }


      /// <summary>
      /// Built lazily on first read and then cached; the reverse object reference is copied in only
      /// at that moment, so add every argument before reading this.
      /// </summary>
      public MethodReference MethodReference
      {
         get
         {
            if (_methodReference == null)
            {
               _methodReference = new MethodReference(_methodType, _methodName, _parameterTypes, _interfaceName);
               _methodReference.ReverseObjectReference = _reverseObjectRef;
            }
            return _methodReference;
         }
      }


      /// <summary>
      /// Records typeof(T), the static type at the call site, not the runtime type of arg, so a
      /// null string still records the String type. A non-null carrier for a delegate type makes
      /// that delegate the call's reverse object.
      /// </summary>
      public ParameterAssembler Add<T>(T arg)
      {
         ParameterCarrier carrier = _mot.WrapArgument<T>(arg);

         _parameters.Add(carrier);
         Type type = typeof(T);
         _parameterTypes.Add(type.AssemblyQualifiedName);

         if (carrier != null && typeof(Delegate).IsAssignableFrom(type))
         {
            if (_reverseObjectRef != null)
            {
               throw new NotSupportedException("More than one reverse object in one CLR Extension invocation has not been supported yet.");
            }
            _reverseObjectRef = carrier.ResolveObjectReference();
         }

         return this;
      }


      public ParameterAssembler AddProgress(ProgressCallback progress)
      {
         // NOTE: Null is used as a position holder for the progress handling
         _parameters.Add(null);
         _parameterTypes.Add(typeof(ProgressCallback).AssemblyQualifiedName);
         _asyncParameters.Progress = progress;

         return this;
      }


      public ParameterAssembler AddProgress<T>(ProgressCallback<T> progress)
      {
         // NOTE: Null is used as a position holder for the progress handling
         _parameters.Add(null);
         _parameterTypes.Add(typeof(ProgressCallback<T>).AssemblyQualifiedName);
         _asyncParameters.Progress = progress;

         return this;
      }


      /// <summary>
      /// Returns void, so it ends a fluent chain. For a Begin call, Add(request),
      /// AddProgress(progress) and AddAsync(callback, state) give parameters [carrier, null, null,
      /// null] and types [request type, ProgressCallback, AsyncCallback, Object].
      /// </summary>
      public void AddAsync(AsyncCallback callback, object asyncState)
      {
         // NOTE: Null is used as a position holder for the async handling
         _parameters.Add(null);
         _parameterTypes.Add(typeof(AsyncCallback).AssemblyQualifiedName);
         _parameters.Add(null);
         _parameterTypes.Add(typeof(object).AssemblyQualifiedName);
         _asyncParameters.Callback = callback;
         _asyncParameters.AsyncState = asyncState;
      }

       #endregion

   }
}
