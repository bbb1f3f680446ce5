using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;

using Fdt.ClrExtension.Common.Common;
using Fdt.Deployment;
using Fdt.Dtm;

namespace Fdt.ClrExtension.Common.Messages
{
   /// <summary>
   /// A request that travels between the two sides as data-contract XML, with its type name beside
   /// it; each request has a response of its own.
   /// </summary>
   [DataContract]
   public abstract class TransporterRequest
   {
   }

   [DataContract]
   public abstract class TransporterResponse
   {
   }

   [DataContract]
   public class InvokeMethodRequest : TransporterRequest
   {
      /// <summary>
      /// Target names the object in the receiver's table on which the method is called.
      /// </summary>
      public InvokeMethodRequest(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
      {
         Target = target;
         Method = method;
         // The carriers are copied into a new list. A null sequence stays null.
         ParameterCarriers = (parameterCarriers == null) ? null : new List<ParameterCarrier>(parameterCarriers);
      }

      [DataMember] public ObjectReference Target { get; set; }
      [DataMember] public MethodReference Method { get; set; }
      [DataMember] public List<ParameterCarrier> ParameterCarriers { get; set; }
   }

   [DataContract]
   public class InvokeMethodResponse : TransporterResponse
   {
      [DataMember] public InvokeResult InvokeResult { get; set; }
   }

   [DataContract]
   public class DisposeRequest : TransporterRequest
   {
      [DataMember] public ObjectReference Target { get; set; }
   }

   [DataContract]
   public class DisposeResponse : TransporterResponse
   {
   }

   [DataContract]
   public class InitializeRequest : TransporterRequest
   {
      [DataMember] public String InteractionManagerConfiguration { get; set; }
   }

   [DataContract]
   public class InitializeResponse : TransporterResponse
   {
   }

   [DataContract]
   public class LoadDtmRequest : TransporterRequest
   {
      [DataMember] public String DtmRootPath { get; set; }
      [DataMember] public DynamicClassReference DtmRef { get; set; }
      /// <summary>
      /// UiCulture is a culture name, so the other side can set the same UI culture before loading.
      /// </summary>
      [DataMember] public String UiCulture { get; set; }
   }

   [DataContract]
   public class LoadDtmResponse : TransporterResponse
   {
      [DataMember] public ObjectReference DtmReference { get; set; }
   }

   [DataContract]
   public class LoadDtmInfoBuilderRequest : TransporterRequest
   {
      [DataMember] public String DtmRootPath { get; set; }
      [DataMember] public DynamicClassReference DtmInfoRef { get; set; }
   }

   [DataContract]
   public class LoadDtmInfoBuilderResponse : TransporterResponse
   {
      [DataMember] public ObjectReference DtmInfoReference { get; set; }
   }

   /// <summary>
   /// The UI function information is one of several derived classes, so it travels serialized
   /// together with its type name; Resolve gives it back.
   /// </summary>
   [DataContract]
   public class LoadDtmUiRequest : TransporterRequest
   {
      [DataMember] public String DtmRootPath { get; set; }
      [DataMember] public AssemblyInfo AssemblyInfo { get; set; }
      [DataMember] public String UiCulture { get; set; }
      [DataMember] public String UiFunctionInfoType { get; set; }
      [DataMember] public String UiFunctionInfo { get; set; }

      public static LoadDtmUiRequest Create(String dtmRootPath, UiFunctionInfo uiFunctionInfo, AssemblyInfo assemblyInfo)
      {
         // The UI culture is taken from the calling thread when Create runs, not when the request
         // is sent. uiFunctionInfo must not be null. It is serialized under its runtime type, and
         // the type name is stored so that Resolve can read it back as that derived type.
         return new LoadDtmUiRequest
         {
            DtmRootPath = dtmRootPath,
            AssemblyInfo = assemblyInfo,
            UiCulture = Thread.CurrentThread.CurrentUICulture.Name,
            UiFunctionInfoType = uiFunctionInfo.GetType().AssemblyQualifiedName,
            UiFunctionInfo = DataContractHelper.Serialize(uiFunctionInfo)
         };
      }

      public static UiFunctionInfo Resolve(LoadDtmUiRequest request)
      {
         // TypeParser throws for a type name that will not load. A null or empty name gives a null
         // type, which the serializer rejects.
         return DataContractHelper.Deserialize<UiFunctionInfo>(TypeParser.GetType(request.UiFunctionInfoType), request.UiFunctionInfo);
      }
   }

   [DataContract]
   public class LoadDtmUiResponse : TransporterResponse
   {
      [DataMember] public ObjectReference DtmUiReference { get; set; }
      /// <summary>
      /// This is the root path that the loading side settled on, handed back beside the reference.
      /// </summary>
      [DataMember] public String ResolvedDtmRootPath { get; set; }
   }

   [DataContract]
   public class CreateHostWindowRequest : TransporterRequest
   {
      [DataMember] public HostWindowConfiguration WindowConfiguration { get; set; }
      /// <summary>
      /// These are references into the sender's object table. CloseRequestHandler and UiStatus are
      /// null when none was given.
      /// </summary>
      [DataMember] public ObjectReference CloseRequestHandler { get; set; }
      [DataMember] public ObjectReference DtmUiFunction { get; set; }
      [DataMember] public ObjectReference UiStatus { get; set; }
   }

   [DataContract]
   public class CreateHostWindowResponse : TransporterResponse
   {
      [DataMember] public HostWindowReference WindowReference { get; set; }
   }

   [DataContract]
   public class ShowHostWindowRequest : TransporterRequest
   {
      [DataMember] public HostWindowReference WindowReference { get; set; }
   }

   [DataContract]
   public class ShowHostWindowResponse : TransporterResponse
   {
      /// <summary>
      /// A long can hold a window handle of either pointer width. Being nullable, it can also carry
      /// no handle.
      /// </summary>
      [DataMember] public long? WindowHandle { get; set; }
   }

   [DataContract]
   public class CloseDtmUserInterfaceRequest : TransporterRequest
   {
      [DataMember] public HostWindowReference WindowReference { get; set; }
   }

   [DataContract]
   public class CloseDtmUserInterfaceResponse : TransporterResponse
   {
   }

   /// <summary>
   /// Names one host window of a DTM user interface.
   /// </summary>
   [DataContract]
   public class HostWindowReference
   {
      /// <summary>
      /// Each host window is identified by this Guid alone.
      /// </summary>
      [DataMember] public Guid Reference { get; set; }
   }

   /// <summary>
   /// How a host window is to look; it takes the size of the user interface it shows.
   /// </summary>
   [DataContract]
   public class HostWindowConfiguration
   {
   }
}
