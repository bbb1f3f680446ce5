// A stand-in for the deployment types of the FDT common components (Fdt.Deployment), written for
// this project because no registry serves them: where a DTM assembly lies and which UI class in
// it to load, and the runtime/platform a DTM targets.
using System.Runtime.Serialization;

namespace Fdt.Deployment
{
    [DataContract]
    public class AssemblyInfo
    {
        /// <summary>The assembly file, relative to the DTM root path.</summary>
        [DataMember] public string Path { get; set; }

        [DataMember] public string Name { get; set; }
    }

    [DataContract]
    [KnownType(typeof(UiControlFunctionInfo))]
    [KnownType(typeof(UiAppFunctionInfo))]
    [KnownType(typeof(UiCommandFunctionInfo))]
    public abstract class UiFunctionInfo
    {
        [DataMember] public string ClassName { get; set; }
    }

    [DataContract] public class UiControlFunctionInfo : UiFunctionInfo { }
    [DataContract] public class UiAppFunctionInfo : UiFunctionInfo { }
    [DataContract] public class UiCommandFunctionInfo : UiFunctionInfo { }

    public enum TargetCLR { Clr2, Clr4 }

    public enum TargetPlatform { AnyCpu, X86, X64 }
}
