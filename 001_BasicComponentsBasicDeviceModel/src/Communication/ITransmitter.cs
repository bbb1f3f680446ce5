using System;

namespace BasicComponents.BasicDeviceModel.Communication
{
    /// <summary>
    /// Transmits the values of parameters to and from the device.
    /// </summary>
    public interface ITransmitter
    {
        /// <summary>
        /// Raised when the transmission in progress flag has changed.
        /// </summary>
        event EventHandler TransmissionInProgressChanged;
    }
}
