using System;
using System.Runtime.InteropServices;

using Fdt.ClrExtension.Common.Common;
using Fdt.ClrExtension.Common.Messages;
using Fdt.Deployment;

namespace Fdt.ClrExtension.Common.SxSUiControl
{
   /// <summary>
   /// The side-by-side surrogate server that the frame side activates by ProgId. It starts the
   /// surrogate's RPC manager, loads DTM user interfaces into its object table and takes the
   /// frame side's requests.
   /// </summary>
   [ProgId("Clr4SxSUiSurrogate.SxSComServer2")]
   [ComVisible(true)]
   [Guid("5C0E4E1D-3A5B-4C57-9D3E-7F1B2A6C8D40")]
   public class SxSComServer2 : ISxSComServer, ISxSTransporter, IDisposable
   {
      SxSUiRpcManager _rpcManager;

      public void Start(string interactionManagerConfiguration, ISxSTransporter callback)
      {
         _rpcManager = new SxSUiRpcManager();
         _rpcManager.Start(interactionManagerConfiguration, callback);
      }

      /// <summary>
      /// Takes and gives back data-contract XML, as everything crossing the COM boundary.
      /// </summary>
      public string LoadUiControl(ref string dtmRootPath, string assemblyInfo, string uiFunctionInfo)
      {
         var reference = _rpcManager.SurrogateManager.LoadDtmUi(ref dtmRootPath,
            DataContractHelper.Deserialize<AssemblyInfo>(assemblyInfo), DataContractHelper.Deserialize<UiFunctionInfo>(uiFunctionInfo));
         return DataContractHelper.Serialize(reference);
      }

      public string HandleRequest(string requestXml, string requestType)
      {
         return _rpcManager.HandleRequest(requestXml, requestType);
      }

      public void Dispose()
      {
         _rpcManager.Stop();
      }
   }
}

namespace Fdt.Interfaces
{
   /// <summary>
   /// The ActiveX control that embeds a DTM user interface of the surrogate's object table.
   /// </summary>
   [ComVisible(true)]
   public interface ISxSActiveXHost
   {
      void LoadUiControl(String objectReferenceXml);
   }
}
