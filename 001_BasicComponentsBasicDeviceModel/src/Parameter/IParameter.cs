using System;
using BasicComponents.BasicDeviceModel.Communication;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Interface of a parameter of the device model.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// Raised from ParameterBase.UpdateState after State has been recomputed.
        /// </summary>
        event EventHandler StateChanged;

        event EventHandler ValueChanged;

        event EventHandler DeviceReplicationValueChanged;

        /// <summary>
        /// Null until ConnectValue has run; TestValue throws while it is null.
        /// </summary>
        IDataPackageItem DataPackageItem { get; }

        string DescriptionKey { get; set; }

        IDeviceModelInfrastructure DeviceModelInfrastructure { get; set; }

        string NameKey { get; set; }

        bool ValueChangeableByDevice { get; set; }

        ParameterAccessRights AccessRights { get; set; }

        /// <summary>
        /// Set to true by ConnectValue; while false, UpdateState leaves State as it was.
        /// </summary>
        bool Active { get; set; }

        void ClearAccessLock();

        string Description { get; }

        string Id { get; set; }

        bool IsAccessLocked { get; }

        bool IsCyclicReadRecommended { get; }

        bool ModifiesOtherParameters { get; set; }

        string Name { get; }

        void SetAccessLock();

        ParameterState State { get; }

        ITransmitter Transmitter { get; set; }
    }

    /// <summary>
    /// A collection of parameters.
    /// </summary>
    public interface IParameterCollection : System.Collections.Generic.IEnumerable<IParameter>
    {
        int Count { get; }
    }
}
