using System;

namespace BasicComponents.BasicDeviceModel.Communication
{
    /// <summary>
    /// An item whose value can be transmitted to the device.
    /// </summary>
    public interface ITransmittable
    {
        /// <summary>
        /// Identifies the request to perform direct transmission to the device.
        /// </summary>
        event EventHandler TriggerDirectTransmission;
    }
}
