/*
 * Serves the side-by-side UI surrogate process by loading DTM user interface functions,
 * registering them in the managed object table and showing them in host windows. The constructor
 * hooks an assembly resolver, Setup supplies the remote invocation and object table, and
 * Initialize builds the interaction manager; both must run before LoadDtmUi. LoadDtmUi loads the
 * UI function and returns its ObjectReference. CreateHostWindow embeds that reference in a Form
 * through SxSActiveX and files the form under a new Guid, which ShowHostWindow and
 * CloseDtmUserInterface look up. Incoming calls go to the object table's local invocation.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using MethodInfo = System.Reflection.MethodInfo;
using Version = System.Version;
using Application = System.Windows.Forms.Application;

using Fdt;
using Fdt.ClrExtension.Common.ObjectManagement.Interfaces;
using Fdt.ClrExtension.Common.ObjectManagement;
using Fdt.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Fdt.ClrExtension.Common.Common;
using Fdt.ClrExtension.Common.Messages;
using Fdt.ClrExtension.Exceptions;
using Fdt.InteractionManagement;
using Fdt.InteractionManagement.Configuration;
using Fdt.Dtm;
using Fdt.Dtm.Ui;
using Fdt.Deployment;
using Fdt.Communication;
#endregion

namespace Fdt.ClrExtension.Common.SxSUiControl
{
   /// <summary>
   /// Instances of this class represent ISurrogateManager implementations in the HostSxSUiSurrogate.
   /// </summary>
   class SxSSurrogateManager : ISurrogateManager
   {
      /// <summary>
      /// Only this file is served by HandleAssemblyResolve, whose check compares the requested
      /// simple name with this name minus its extension.
      /// </summary>
      private const string FdtClrExtensionClr2MessagesDll = "Fdt.ClrExtension.Clr2Messages.dll";

      /// <summary>
      /// Created by Initialize and used by LoadDtmUi, so Initialize must come first.
      /// </summary>
      private IInteractionManager            _interactionManager;
      /// <summary>
      /// Both this field and _remoteInvocation are set by Setup, which must run before
      /// InvokeMethod, InvokeDispose, LoadDtmUi or a user close of a host window.
      /// </summary>
      private IManagedObjectTable            _managedObjectTable;
      private IGenericInvocation             _remoteInvocation;

      public SxSSurrogateManager()
      {
         // Register extra handler to resolve the assembly which does not exist in main domain in side-by-side process.
         AppDomain.CurrentDomain.AssemblyResolve += HandleAssemblyResolve;
      }


      #region IGenericInvocation

      public void Setup(IGenericInvocation remoteInvocation, IManagedObjectTable managedObjectTable)
      {
         _managedObjectTable = managedObjectTable;
         _remoteInvocation = remoteInvocation;
      }


      /// <summary>
      /// Calls arriving from the other side run on local objects through the table's
      /// LocalInvocation, and the result is returned unchanged.
      /// </summary>
      public InvokeResult InvokeMethod(ObjectReference target, Fdt.ClrExtension.Common.Messages.MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
      {
         return _managedObjectTable.LocalInvocation.InvokeMethod(target, method, parameterCarriers);
      }


      public void InvokeDispose(ObjectReference target)
      {
         _managedObjectTable.LocalInvocation.InvokeDispose(target);
      }

      #endregion


      #region IUiHostManager

      public void Dispose()
      {
         AppDomain.CurrentDomain.AssemblyResolve -= HandleAssemblyResolve;
      }


      public void Initialize(string serializedInteractionManagerConfiguration)
      {
         InitializeInteractionManager(serializedInteractionManagerConfiguration);
      }


      /// <summary>
      /// A null or empty string gives a default InteractionManager; otherwise the XML is read with
      /// DataContractSerializer, and malformed XML throws here.
      /// </summary>
      private void InitializeInteractionManager(string serializedInteractionManagerConfiguration)
      {
         InteractionManagerConfiguration interactionManagerConfiguration = null;

         if (!String.IsNullOrEmpty(serializedInteractionManagerConfiguration))
         {
            StringReader stringReader = new StringReader(serializedInteractionManagerConfiguration);
            using (XmlReader reader = XmlReader.Create(stringReader))
            {
               DataContractSerializer serializer = new DataContractSerializer(typeof(InteractionManagerConfiguration));
               interactionManagerConfiguration = (InteractionManagerConfiguration)serializer.ReadObject(reader);
            }
         }

         // Create InteractionManager
         if (interactionManagerConfiguration != null)
         {
            _interactionManager = new InteractionManager(interactionManagerConfiguration);
         }
         else
         {
            _interactionManager = new InteractionManager();
         }

         _interactionManager.Initialize(true);

         // We need a message loop only if the e.g. modal messages boxes are should be displayed
         Application.RegisterMessageLoop(HandleMessageLoopCallback);
      }


      /// <summary>
      /// Answers true on every query made through Application.RegisterMessageLoop, so Windows Forms
      /// treats the message loop as running.
      /// </summary>
      private bool HandleMessageLoopCallback()
      {
         return true;
      }

      #endregion


      #region IDtmHostManager

      /// <summary>
      /// dtmRootPath comes back as the absolute root path resolved by the interaction manager.
      /// </summary>
      public ObjectReference LoadDtmUi(ref string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo)
      {
         return DoLoadDtmUi(ref dtmRootPath, assemblyInfo, uiFunctionInfo);
      }

      #endregion


      #region IHostWindowManager

      /// <summary>
      /// Keyed by the Guid handed out in each HostWindowReference; entries leave only through
      /// CloseDtmUserInterface.
      /// </summary>
      private readonly Dictionary<Guid, Form> _hostWindows = new Dictionary<Guid, Form>();

      /// <summary>
      /// The window embeds the DTM user interface through an SxSActiveX and takes its size. When
      /// the user closes it, the frame's close request handler is called instead.
      /// </summary>
      public HostWindowReference CreateHostWindow(HostWindowConfiguration windowConfiguration, ObjectReference closeRequestHandler, ObjectReference dtmUiFunction, ObjectReference uiStatus)
      {
         var reference = new HostWindowReference { Reference = Guid.NewGuid() };
         var activeX = new SxSActiveX();
         // The reference is serialized to XML here and deserialized again by SxSActiveX, whose
         // LoadUiControl throws if the object is missing or of an unsupported kind.
         activeX.LoadUiControl(DataContractHelper.Serialize(dtmUiFunction));
         // LoadUiControl has set activeX.Size to the embedded control's size, so the form's client
         // area fits the DTM UI.
         var window = new Form { ClientSize = activeX.Size };
         activeX.Dock = DockStyle.Fill;
         window.Controls.Add(activeX);
         window.FormClosing += (sender, e) =>
         {
            // Only a user close becomes a request: the close is cancelled and the remote handler
            // is called as a delegate with the window reference, so the window stays open until
            // CloseDtmUserInterface. Without a handler, or for other close reasons, the form
            // closes normally.
            if (closeRequestHandler != null && e.CloseReason == CloseReason.UserClosing)
            {
               e.Cancel = true;
               var method = new Fdt.ClrExtension.Common.Messages.MethodReference(MethodType.Delegate, null, new[] { typeof(HostWindowReference).AssemblyQualifiedName });
               _remoteInvocation.InvokeMethod(closeRequestHandler, method, new[] { ParameterCarrier.Create(reference) });
            }
         };
         // The window is registered only after the ActiveX has loaded, so a failed load leaves no
         // entry.
         _hostWindows.Add(reference.Reference, window);
         return reference;
      }


      public IntPtr ShowHostWindow(HostWindowReference windowReference)
      {
         // An unknown or already closed reference throws KeyNotFoundException from the indexer.
         Form window = _hostWindows[windowReference.Reference];
         window.Show();
         return window.Handle;
      }


      public void CloseDtmUserInterface(HostWindowReference windowReference)
      {
         // The lookup throws for an unknown reference before anything is removed, so a second call
         // with the same reference also throws.
         Form window = _hostWindows[windowReference.Reference];
         _hostWindows.Remove(windowReference.Reference);
         window.Dispose();
      }

      #endregion



      /// <summary>
      /// Given a DTM UI function return the remote reference
      /// </summary>
      private ObjectReference DoLoadDtmUi(ref string dtmRootPath, AssemblyInfo assemblyInfo, Fdt.Deployment.UiFunctionInfo uiFunctionInfo)
      {
         // Attempt to load the UI function:
         IDtmUiFunction dtmUiFunction;
         // The resolved root path is assigned to the ref parameter before the UI function loads,
         // so the caller sees it even when loading fails. Any exception from either step is
         // wrapped in a ClrExtensionException that names the assembly and class and keeps the
         // original as its inner exception.
         try
         {
            // Make an absolute path
            dtmRootPath = _interactionManager.ResolveRootPath(dtmRootPath, assemblyInfo);

            // Get DTM UI function
            dtmUiFunction = _interactionManager.LoadDtmUiFunction(dtmRootPath, assemblyInfo, uiFunctionInfo);
         }
         catch (Exception e)
         {
            // Exceptions from the LoadDtmUiFunction are currently not visible because the ElementHost
            // is currently not embedded in a form. Therefore add these exceptions to the exception chain.
            string message = FormatLoadErrorMessage(assemblyInfo, uiFunctionInfo);
            throw new ClrExtensionException(message, e);
         }

         // Check if we got a DTM UI function
         if (dtmUiFunction == null)
         {
            // A null result is reported with the same message but without an inner exception.
            string message = FormatLoadErrorMessage(assemblyInfo, uiFunctionInfo);
            throw new ClrExtensionException(message);
         }

         // Checked in the order modal, non-modal, plain, so an object implementing both the modal
         // and non-modal interfaces is registered as modal.
         IDtmUiFunctionModal modal = dtmUiFunction as IDtmUiFunctionModal;
         if (modal != null)
         {
            return _managedObjectTable.AddLocalObject(modal);
         }

         IDtmUiFunctionNonModal nonModal = dtmUiFunction as IDtmUiFunctionNonModal;
         if (nonModal != null)
         {
            return _managedObjectTable.AddLocalObject(nonModal);
         }

         return _managedObjectTable.AddLocalObject(dtmUiFunction);
      }


      /// <summary>
      /// Produces a header and then path, name and class lines, with any missing part shown as
      /// (null). For example, a null assemblyInfo with a UiControlFunctionInfo of class Foo gives
      /// Assembly Path: (null), Assembly Name: (null), Class Name: Foo.
      /// </summary>
      private static string FormatLoadErrorMessage(AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo)
      {
         StringBuilder builder = new StringBuilder();
         builder.AppendLine("Failed to load a DTM object in the surrogate process.");
         builder.Append("Assembly Path: ");
         if (assemblyInfo != null && assemblyInfo.Path != null)
         {
            builder.AppendLine(assemblyInfo.Path.ToString());
         }
         else
         {
            builder.AppendLine("(null)");
         }
         builder.Append("Assembly Name: ");
         if (assemblyInfo != null && assemblyInfo.Name != null)
         {
            builder.AppendLine(assemblyInfo.Name);
         }
         else
         {
            builder.AppendLine("(null)");
         }
         string className = GetClassName(uiFunctionInfo);
         builder.Append("Class Name: ");
         builder.AppendLine(className ?? "(null)");
         return builder.ToString();
      }


      /// <summary>
      /// Uses the same layout as the overload above, with the class name taken from the class
      /// reference; classReference itself must not be null.
      /// </summary>
      private static string FormatLoadErrorMessage(DynamicClassReference classReference)
      {
         StringBuilder builder = new StringBuilder();
         builder.AppendLine("Failed to load a DTM object in the surrogate process.");
         builder.Append("Assembly Path: ");
         if (classReference.AssemblyInfo != null && classReference.AssemblyInfo.Path != null)
         {
            builder.AppendLine(classReference.AssemblyInfo.Path.ToString());
         }
         else
         {
            builder.AppendLine("(null)");
         }
         builder.Append("Assembly Name: ");
         if (classReference.AssemblyInfo != null && classReference.AssemblyInfo.Name != null)
         {
            builder.AppendLine(classReference.AssemblyInfo.Name);
         }
         else
         {
            builder.AppendLine("(null)");
         }
         builder.Append("Class Name: ");
         builder.AppendLine(classReference.ClassName ?? "(null)");
         return builder.ToString();
      }


      /// <summary>
      /// Returns the class name only for control, application and command function infos; any other
      /// kind, or null, gives null.
      /// </summary>
      private static string GetClassName(UiFunctionInfo uiFunctionInfo)
      {
         if (uiFunctionInfo is UiControlFunctionInfo)
         {
            return uiFunctionInfo.ClassName;
         }
         if (uiFunctionInfo is UiAppFunctionInfo)
         {
            return uiFunctionInfo.ClassName;
         }
         if (uiFunctionInfo is UiCommandFunctionInfo)
         {
            return uiFunctionInfo.ClassName;
         }
         return null;
      }


      /// <summary>
      /// This method is an event handler for resolving the assemblies which the DTM depends on failed.
      /// We need this handler for loading Clr2Messages.dll when the assembly resolution in main domain failed
      /// (e.g. the DTM which depends on Clr2Messages.dll not existed in main domain).
      /// </summary>
      private Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args)
      {
         // Any failure, such as a malformed name or a missing file, returns null, just as when no
         // match is found.
         try
         {
            AssemblyName assemblyName = new AssemblyName(args.Name);

            // Matching is by simple name only, so any version or culture of the requested assembly
            // is served by the file in this assembly's directory.
            if (assemblyName.Name == Path.GetFileNameWithoutExtension(FdtClrExtensionClr2MessagesDll))
            {
               string hostLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

               string clr2MessagesLocation = Path.Combine(hostLocation, FdtClrExtensionClr2MessagesDll);

               return Assembly.LoadFrom(clr2MessagesLocation);
            }

            return null;
         }
         catch
         {
            return null;
         }
      }

   }
}
