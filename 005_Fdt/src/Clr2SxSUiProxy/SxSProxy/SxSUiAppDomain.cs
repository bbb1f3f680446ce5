/*
 * Connects to a COM server found by ProgID and hands out local proxies for the DTM UI functions it
 * loads. Nothing starts at construction. The first LoadDtmUi calls Start, which creates the server
 * object, wraps it in a CallbackImpl channel, builds a ManagedObjectTable on that channel, and
 * then starts the server. Arguments go across as DataContract strings, and the returned
 * ObjectReference is mapped to a proxy by the table. Calls coming back from the server arrive
 * through IGenericInvocation and are passed to the table's local invocation. Dispose releases the
 * table, then the server, then the channel.
 */
using System;
using System.Reflection;
using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Collections.Generic;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Common.Common;
using Fdt.Dtm.Ui;
using Fdt.Deployment;

namespace Clr2SxSUiProxy.SxSProxy
{
    public class SxSUiAppDomain : IGenericInvocation, IDisposable
    {
        /// <summary>
        /// Used twice: its name without ".dll" is matched against requested assembly names, and the
        /// full name is used to build the load path.
        /// </summary>
        const string FdtClrExtensionClr2MessagesDll = "Fdt.ClrExtension.Clr2Messages.dll";

        /// <summary>
        /// Kept until Start: the ProgID selects the server type, and the configuration string is
        /// passed to the server's Start.
        /// </summary>
        private readonly string _serverProgId;
        private readonly string _interactionManagerConfiguration;

        /// <summary>
        /// Null until Start and again after Dispose; InvokeMethod and InvokeDispose need it set.
        /// </summary>
        private ManagedObjectTable _managedObjectTable;

        /// <summary>
        /// Also acts as the started flag that CheckStartAppDomain tests.
        /// </summary>
        CallbackImpl _serviceChannel;
        ISxSComServer _remoteComServer;

        #region Constructor, Destructor and init

        public SxSUiAppDomain(string serverProgId, string interactionManagerConfiguration)
            : base()
        {
            // Registered before any DataContract work in LoadDtmUi, so the messages assembly can
            // already be resolved the first time it is needed.
            AppDomain.CurrentDomain.AssemblyResolve += HandleAssemblyResolve;

            _serverProgId = serverProgId;
            _interactionManagerConfiguration = interactionManagerConfiguration;
        }

        // Dynamically load the assembly containing Fdt.ClrExtension.Common.Messages.
        Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any exception, such as a malformed name or a missing file, gives null, as if the
            // handler did not know the assembly.
            try
            {
                AssemblyName name = new AssemblyName(args.Name);
                // Example: a request for "Fdt.ClrExtension.Clr2Messages, Version=…,
                // Culture=neutral" has the simple name "Fdt.ClrExtension.Clr2Messages", which
                // matches.
                if (name.Name == System.IO.Path.GetFileNameWithoutExtension(FdtClrExtensionClr2MessagesDll))
                {
                    // The DLL is expected in the same directory as the executing assembly.
                    string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    path = System.IO.Path.Combine(path, FdtClrExtensionClr2MessagesDll);
                    return Assembly.LoadFrom(path);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region Public Members used by SxSUiObjectLoader

        /// <summary>
        /// dtmRootPath is passed by ref to the server, so the caller sees any value the server
        /// writes back.
        /// </summary>
        public IDtmUiFunction LoadDtmUi(ref string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo)
        {
            CheckStartAppDomain();
            var assemblyInfoStr = DataContractHelper.Serialize(assemblyInfo);
            var uiFunctionInfoStr = DataContractHelper.Serialize(uiFunctionInfo);
            string objectReferenceStr = _remoteComServer.LoadUiControl(ref dtmRootPath, assemblyInfoStr, uiFunctionInfoStr);
            var objectReference = DataContractHelper.Deserialize<ObjectReference>(objectReferenceStr);
            // The table turns the reference into a proxy object; if it does not implement
            // IDtmUiFunction, the cast throws InvalidCastException.
            var obj = _managedObjectTable.GetOrAddRemoteObject(objectReference);
            return (IDtmUiFunction)obj;
        }
        #endregion

        #region IGenericInvocation Members


        /// <summary>
        /// Entry point for calls from the server side through the channel; valid only after Start
        /// has created the table.
        /// </summary>
        public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            return _managedObjectTable.LocalInvocation.InvokeMethod(target, method, parameterCarriers);
        }

        public void InvokeDispose(ObjectReference target)
        {
            _managedObjectTable.LocalInvocation.InvokeDispose(target);
        }

        #endregion

        /// <summary>
        /// Each field is set to null after release, so a second Dispose does nothing. The server is
        /// released only if it implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            if (_managedObjectTable != null)
            {
                _managedObjectTable.Dispose();
                _managedObjectTable = null;
            }

            if (_remoteComServer != null)
            {
                var disp = _remoteComServer as IDisposable;
                if (disp != null)
                {
                    disp.Dispose();
                }
                _remoteComServer = null;
            }

            if (_serviceChannel != null)
            {
                _serviceChannel.Dispose();
                _serviceChannel = null;
            }
        }

        /// <summary>
        /// The channel is assigned only after the server object passed its type checks. If Start
        /// throws before that point, the next call tries again. If the server's own Start throws,
        /// the next call does not retry.
        /// </summary>
        private void CheckStartAppDomain()
        {
            if (_serviceChannel == null)
            {
                this.Start();
            }
        }

        private void Start()
        {
            var t = GetTypeFromProgID(_serverProgId);
            if (t == null)
            {
                var msg = string.Format("Type of ProgID[{0}] could not be found.", _serverProgId);
                throw new ApplicationException(msg);
            }
            var o = Activator.CreateInstance(t);
            _remoteComServer = o as ISxSComServer;
            if (_remoteComServer == null)
            {
                var msg = string.Format("Create COM instance of ProgID[{0}] failed.", _serverProgId);
                throw new ApplicationException(msg);
            }
            // May be null if the object does not implement ISxSTransporter; it is handed to
            // CallbackImpl as is.
            var transporter = o as ISxSTransporter;
            _serviceChannel = new CallbackImpl(this, transporter);
            _managedObjectTable = new ManagedObjectTable(_serviceChannel);

            // The server is started last, after the channel and table exist, so callbacks during
            // its Start can reach InvokeMethod.
            _remoteComServer.Start(_interactionManagerConfiguration, _serviceChannel);
        }

        /// <summary>
        /// Without COM (under Mono GetTypeFromProgID is not implemented) the class that carries
        /// the ProgId among the loaded assemblies is created instead.
        /// </summary>
        static Type GetTypeFromProgID(string progId)
        {
            // A null result or NotImplementedException both fall through to the scan of loaded
            // assemblies.
            try
            {
                var t = Type.GetTypeFromProgID(progId);
                if (t != null)
                {
                    return t;
                }
            }
            catch (NotImplementedException)
            {
            }
            // Only assemblies already loaded are searched; the first type whose ProgIdAttribute
            // matches exactly, in load order, wins.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // When some types fail to load, e.Types holds null in their slots, which the
                    // null check below skips.
                    types = e.Types;
                }
                foreach (var type in types)
                {
                    var attribute = type == null ? null : (System.Runtime.InteropServices.ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(System.Runtime.InteropServices.ProgIdAttribute));
                    if (attribute != null && attribute.Value == progId)
                    {
                        return type;
                    }
                }
            }
            // Null here makes Start throw ApplicationException naming the ProgID.
            return null;
        }

    }
}
