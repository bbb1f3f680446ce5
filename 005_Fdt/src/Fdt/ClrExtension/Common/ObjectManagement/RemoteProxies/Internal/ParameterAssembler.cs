/*
 * Collects the arguments and parameter type names for one remote call and turns them into a
 * MethodReference. Ordinary arguments are wrapped by the managed object table. Progress and async
 * callbacks are recorded as null placeholders, and their delegates stay here in AsyncParameters.
 * The two lists grow together, so carrier i always matches type name i, and a delegate argument
 * becomes the call's reverse object reference.
 */
using System;
using System.Collections.Generic;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;


namespace Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal
{
    internal class ParameterAssembler
    {
        private readonly IManagedObjectTable _mot;
        private readonly MethodType _methodType;
        private readonly string _methodName;
        private readonly string _interfaceName;

        private readonly List<ParameterCarrier> _parameters;
        private readonly List<string> _parameterTypes;

        private readonly AsyncParameters _asyncParameters;

        private ObjectReference _reverseObjectRef = null;

        private MethodReference _methodReference = null;


        public ParameterAssembler(IManagedObjectTable mot, MethodType methodType, string methodName, Type targetInterface = null)
        {
            _mot = mot;
            _methodType = methodType;
            _methodName = methodName;
            _interfaceName = (targetInterface != null) ? targetInterface.AssemblyQualifiedName : null;

            _parameters = new List<ParameterCarrier>();
            _parameterTypes = new List<string>();
            _asyncParameters = new AsyncParameters();
        }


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
        /// Built on first read and then cached, so add every parameter before reading it; the
        /// reverse object reference is copied in only at that moment.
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
        /// Records typeof(T), the static argument type, not the runtime type of arg. A non-null
        /// wrapped delegate becomes the reverse object, and a second one throws
        /// NotSupportedException. Returns this so calls can be chained.
        /// </summary>
        public ParameterAssembler Add<T>(T arg)
        {
            var box = _mot.WrapArgument<T>(arg);
            _parameters.Add(box);

            var type = typeof(T);
            _parameterTypes.Add(type.AssemblyQualifiedName);

            if (box != null && typeof(Delegate).IsAssignableFrom(type))
            {
                if (_reverseObjectRef != null)
                {
                    throw new NotSupportedException("More than one reverse object in one CLR Extension invocation has not been supported yet.");
                }
                _reverseObjectRef = box.ResolveObjectReference();
            }

            return this;
        }


        /// <summary>
        /// Sends null in the parameter's place; the callback itself stays local in AsyncParameters,
        /// even when it is null.
        /// </summary>
        public ParameterAssembler AddProgress(ProgressCallback progress)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback).AssemblyQualifiedName);

            _asyncParameters.Progress = progress;
            return this;
        }


        public ParameterAssembler AddProgress<T>(ProgressCallback<T> progress)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback<T>).AssemblyQualifiedName);

            _asyncParameters.Progress = progress;
            return this;
        }


        /// <summary>
        /// Appends two placeholders, first for the callback and then for the state, so the
        /// parameter list ends with both slots.
        /// </summary>
        public void AddAsync(AsyncCallback callback, object asyncState)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(AsyncCallback).AssemblyQualifiedName);

            _parameters.Add(null);
            _parameterTypes.Add(typeof(object).AssemblyQualifiedName);

            _asyncParameters.Callback = callback;
            _asyncParameters.AsyncState = asyncState;
        }
    }
}
