using System;
using BasicComponents.BaseServices;
using BasicComponents.BasicDeviceModel.Communication;
using BasicComponents.BasicDeviceModel.Parameter.XSDPersistence;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Interface of generic data package item .
    /// </summary>
    public abstract class DataPackageItem : IDataPackageItem, IDataPackageItemAdministration, IPersistable, ITransmittable
    {
        #region Events

        /// <summary>
        /// Event to indicate that the value has been changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Event to indicate that the device replication value has been changed.
        /// </summary>
        public event EventHandler DeviceReplicationValueChanged;

        #endregion   

        #region Properties

        /// <summary>
        /// Identifies the data package item. The ID has to be unique within the data package
        /// (<see cref="IDataPackage"/>) and must stable over multiple releases.
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// Flag to indicate if a device replication value can be read from the data package item.
        /// </summary>
        public bool IsDeviceReplicationValueAvailable { get; protected set; }

        /// <summary>
        /// Flag to indicate if a value can be read from the data package item.
        /// </summary>
        public bool IsValueAvailable
        {
            // Always true for every item; only the device replication value can be unavailable.
            get { return true; }
        }

        #endregion Properties

        /// <summary>
        /// Compares the device replication value with the item value.
        /// </summary>
        /// <returns>Flag indicating that both values are different.</returns>
        public abstract bool IsDeviceReplicationValueDifferent { get; }

        /// <summary>
        /// Indicates whether the device replication value of the data package item is different from
        /// the last reset (rest is performed when persisting).
        /// </summary>
        public abstract bool IsDirty { get; }

        /// <summary>
        /// Check whether the compare item and the data package item are equal.
        /// </summary>
        /// <param name="compareItem">
        ///  Specifies the string to compare to the data package item.
        /// </param>
        /// <returns>
        /// <c>true</c> if compare item and the data package item are identical.
        /// Other wise <c>false</c>.
        /// </returns>
        public abstract bool IsEqual(IDataPackageItem compareItem);

        #region IPersistable Members

        /// <summary>
        /// Flag to indicate that something with the dataPackageItem was changed.
        /// </summary>
        public event EventHandler ContentDirty;

        /// <summary>
        /// Accessor for the dataPackageItemId.
        /// </summary>
        string IPersistable.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Indicates if something was changed since the flag was cleared.
        /// </summary>
        public abstract bool IsContentDirty { get; }

        /// <summary>
        /// Restores the saved state.
        /// </summary>
        /// <param name="data"><see cref="String"/></param>
        public abstract void LoadContentFromString(string data);

        /// <summary>
        /// Clears all changes in the data package item and sets the received device
        /// replication value as item value.
        /// </summary>
        public abstract void ResetDirty();

        /// <summary>
        /// Saves the persisted elements
        /// </summary>
        public abstract string SaveContentToString();

        /// <summary>
        /// Identifies the request to perform direct trnsmission to the device, if the <see cref="Active"/>
        /// property is set to <c>true</c>.
        /// </summary>
        public event EventHandler TriggerDirectTransmission;

        #endregion

        /// <summary>
        /// Signals that something has changed
        /// </summary>
        protected void SignalContentDirty()
        {
            // Events are raised with the item as sender and new empty arguments; nothing happens
            // without subscribers.
            if (null != ContentDirty)
                ContentDirty(this, new EventArgs());
        }

        /// <summary>
        /// Signals a call to trigger direct transmission to the device.
        /// </summary>
        protected void SignalTriggerDirectTransmission()
        {
            if (null != TriggerDirectTransmission)
                TriggerDirectTransmission(this, new EventArgs());
        }

        /// <summary>
        /// Signals to other the one of the data package item values was changed and update
        /// all user interfaces if necessary.
        /// </summary>
        protected void SignalValueChanged()
        {
            if (null != ValueChanged)
                ValueChanged(this, new EventArgs());
        }

        /// <summary>
        /// Signals to other objects that the device replication value was changed and update
        /// all user interfaces if necessary.
        /// </summary>
        protected void SignalDeviceReplicationValueChanged()
        {
            if (null != DeviceReplicationValueChanged)
                DeviceReplicationValueChanged(this, new EventArgs());
        }

    }
}
