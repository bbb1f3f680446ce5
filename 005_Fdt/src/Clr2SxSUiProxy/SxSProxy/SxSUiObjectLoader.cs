/*
 * Implements IObjectLoader for the UI side. UI function proxies are created through a
 * SxSUiAppDomain, and host windows are kept locally. CreateHostWindow wraps a UI function in a
 * SxSUiFunction, stores it and returns its Id. ShowHostWindow and CloseDtmUserInterface find that
 * entry again by Id.Reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Threading;

using Fdt.ClrExtension;
using Fdt.ClrExtension.Common.Common;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.Messages;

using Fdt.Dtm;
using Fdt.Dtm.Ui;
using Fdt.Dtm.Functions;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Fdt.Deployment;
using Fdt.Frame.Ui;

namespace Clr2SxSUiProxy.SxSProxy
{
    /// <summary>
    /// This class executes in the SxS UI context and creates the remote UI Functions.
    /// </summary>
    internal class SxSUiObjectLoader : IObjectLoader
    {
        /// <summary>
        /// Filled by CreateHostWindow and searched by reference; if two entries share a Reference,
        /// the first one wins.
        /// </summary>
        readonly List<SxSUiFunction> _localUiFunctions;
        /// <summary>
        /// Handed to every SxSUiFunction this loader creates.
        /// </summary>
        readonly IUiHost _localUiHost;

        /// <summary>
        /// Null after Dispose, so any later proxy request would fail with NullReferenceException.
        /// </summary>
        SxSUiAppDomain _appDomain;

        /// <summary>
        /// Initializes a new instance of the SxSUiObjectLoader class.
        /// </summary>
        public SxSUiObjectLoader(string serverProgId, string interactionManagerConfiguration, IUiHost uiHost)
        {
            // Constructing the app domain does not contact the server; that happens on the first
            // CreateDtmUiFunctionProxy.
            _appDomain = new SxSUiAppDomain(serverProgId, interactionManagerConfiguration);
            _localUiFunctions = new List<SxSUiFunction>();
            _localUiHost = uiHost;
        }

        /// <summary>
        /// Only the app domain is released; the SxSUiFunction entries in the list are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            if (_appDomain != null)
            {
                _appDomain.Dispose();
                _appDomain = null;
            }
        }

        public IDtm CreateDtmProxy(ref string dtmRootPath, DynamicClassReference dtmRef)
        {
            throw new NotImplementedException();
        }

        public IDtmInfoBuilder CreateDtmInfoBuilderProxy(ref string dtmRootPath, DynamicClassReference dtmInfoRef)
        {
            throw new NotImplementedException();
        }

        public IDtmUiFunction CreateDtmUiFunctionProxy(ref string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo)
        {
            // The first call here starts the COM server through CheckStartAppDomain.
            return _appDomain.LoadDtmUi(ref dtmRootPath, assemblyInfo, uiFunctionInfo);
        }

        public IStaticFunction CreateStaticFunctionProxy(ref string dtmRootPath, DynamicClassReference staticFunctionRef)
        {
            throw new NotImplementedException();
        }

        public HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration, HostWindowCloseRequest closeRequestHandler, IDtmUiFunction dtmUiFunction, IUiStatusFacade uiStatus)
        {
            var f = new SxSUiFunction(_localUiHost, dtmUiFunction, uiStatus);
            // Added to the list only after Create returns, so a Create that throws leaves nothing
            // registered.
            f.Create(hostWindowConfiguration, closeRequestHandler);
            _localUiFunctions.Add(f);
            return f.Id;
        }

        public void ShowHostWindow(HostWindowReference hostWindowReference)
        {
            // Matches on the Reference value, not on object identity. An unknown reference throws
            // ArgumentOutOfRangeException.
            var f = _localUiFunctions.FirstOrDefault(it => it.Id.Reference == hostWindowReference.Reference);
            if (f == null)
            {
                throw new ArgumentOutOfRangeException("hostWindowReference");
            }

            f.Show();
        }

        public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
        {
            // Same lookup as ShowHostWindow, with the same exception for an unknown reference.
            var f = _localUiFunctions.FirstOrDefault(it => it.Id.Reference == hostWindowReference.Reference);
            if (f == null)
            {
                throw new ArgumentOutOfRangeException("hostWindowReference");
            }

            f.Close();
        }

        public void ChangeCulture(CultureInfo culture)
        {
            // Affects only the calling thread's UI culture; other threads and the current culture
            // are unchanged.
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
