// A stand-in for the interaction manager of the FDT common components (Fdt.InteractionManagement),
// written for this project because no registry serves it. It does what the CLR extension asks of
// it: it makes a DTM root path absolute and loads the DTM UI class named by the assembly
// information by reflection.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Fdt.Deployment;
using Fdt.Dtm.Ui;
using Fdt.InteractionManagement.Configuration;

namespace Fdt.InteractionManagement
{
    public interface IInteractionManager
    {
        void Initialize(bool isSurrogate);
        string ResolveRootPath(string dtmRootPath, AssemblyInfo assemblyInfo);
        IDtmUiFunction LoadDtmUiFunction(string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo);
    }

    public class InteractionManager : IInteractionManager
    {
        public InteractionManager() { }

        /// <summary>The stand-in has nothing to configure.</summary>
        public InteractionManager(InteractionManagerConfiguration configuration) { }

        /// <summary>The stand-in needs no set-up, in the surrogate or elsewhere.</summary>
        public void Initialize(bool isSurrogate) { }

        public string ResolveRootPath(string dtmRootPath, AssemblyInfo assemblyInfo)
        {
            return Path.GetFullPath(string.IsNullOrEmpty(dtmRootPath) ? "." : dtmRootPath);
        }

        public IDtmUiFunction LoadDtmUiFunction(string dtmRootPath, AssemblyInfo assemblyInfo, UiFunctionInfo uiFunctionInfo)
        {
            Assembly assembly = string.IsNullOrEmpty(assemblyInfo.Path)
                ? Assembly.Load(assemblyInfo.Name)
                : Assembly.LoadFrom(Path.Combine(dtmRootPath, assemblyInfo.Path));
            Type uiType = assembly.GetType(uiFunctionInfo.ClassName, true);
            return (IDtmUiFunction)Activator.CreateInstance(uiType);
        }
    }
}

namespace Fdt.InteractionManagement.Configuration
{
    [DataContract]
    public class InteractionManagerConfiguration
    {
    }
}
