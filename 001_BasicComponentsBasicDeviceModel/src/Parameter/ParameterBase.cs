using System;
using BasicComponents.BaseServices;
using BasicComponents.BasicDeviceModel.Communication;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// This class defines a parameter.
    /// </summary>
    public abstract class ParameterBase : IParameter
    {
        // --------------------------------------------------------------- Fields

        private IDeviceModelInfrastructure _infrastructure;

        private ParameterState _state = ParameterState.Ok;

        private bool _isActive;

        private ITransmitter _transmitter;

        // -------------------------------------------------------- Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ParameterBase()
        {
            // Id starts empty rather than null so string comparisons and keys work before it is
            // assigned.
            Id = string.Empty;
            ValueChangeableByDevice = false;
            IsAccessLocked = false;
            ModifiesOtherParameters = false;
        }

        // ----------------------------------------------------------- Evens
        public event EventHandler StateChanged;

        /// <summary>
        /// Event to indicate that the value has been changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Event to indicate that the device replication value has been changed.
        /// </summary>
        public event EventHandler DeviceReplicationValueChanged; // Indicates that the device confirmed the value

        // ------------------------------------------------------------ Methods  
         

        #region IParameter Members

        /// <summary>
        /// The data package item associated with the parameter.
        /// </summary>
        public abstract IDataPackageItem DataPackageItem { get; }

        /// <summary>
        /// The key into a language resource used to retrieve the description.
        /// </summary>
        public string DescriptionKey { get; set; }

        /// <summary>
        /// The infrastructure providing the services used by the parameter.
        /// </summary>
        public virtual IDeviceModelInfrastructure DeviceModelInfrastructure
        {
            get
            {
                return _infrastructure;
            }
            set
            {
                _infrastructure = value;
            }
        }

        /// <summary>
        /// The key into a language resource used to retrieve the name.
        /// </summary>
        public string NameKey { get; set; }
        /// <summary>
        /// Flag to indicate that the device may never change the value of this parameter.
        /// The value should be read cyclically, however.
        /// </summary>
        /// <remarks>
        /// Non default value for this flag may have a huge impact on the effectiveness
        /// of operations performed during the Identification Phase!
        /// This flag does not imply that the device will change this parameter.
        /// </remarks>
        public bool ValueChangeableByDevice { get; set; }

        /// <summary>
        /// Determines the access rights to a parameter.
        /// </summary>
        public ParameterAccessRights AccessRights { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether work on the value of this item has been completed.
        /// </summary>
        /// <remarks>
        /// In case of a complex parameter, this flag will get additionally set and cleared automatically
        /// when the active state is set to <c>false</c> resp. to <c>true</c> for all items contained
        /// in the complex parameter.
        /// </remarks>
        public virtual bool Active
        {
            get { return _isActive; }
            
            set
            {
                // The flag is stored before UpdateState so StateChanged handlers see the new
                // value.
                _isActive = value;
                UpdateState();
            }
        }

        /// <summary>
        /// Clears the access lock. 
        /// This method can be called by an authorized user to modify a parameter at runtime
        /// after it was locked with <see cref="SetAccessLock"/>.
        /// </summary>
        public void ClearAccessLock()
        {
            // The state update is raised only on a real change, so repeated calls do not fire
            // StateChanged.
            if (IsAccessLocked)
            {
                IsAccessLocked = false;
                UpdateState();
            }
        }


        /// <summary>
        /// The description of the parameter for display purpose.
        /// </summary>
        public string Description
        {
            get
            {
                // Both Description and Name need DeviceModelInfrastructure assigned once a key is
                // set, otherwise the access throws NullReferenceException.
                return (string.IsNullOrEmpty(DescriptionKey)) ?
                    string.Empty :
                    _infrastructure.LanguageService.GetText(DescriptionKey);
            }
        }

        /// <summary>
        /// Gets the unique ID of the parameter.
        /// </summary>
        /// <remarks>
        /// The parameter Id is needed, to store and find parameters in a collection 
        /// (e.g. database) by ID.
        /// Since the ID has to be unique within the collection and must be stable over
        /// multiple releases we use the call chain and add the variable name 
        /// (e.g. "Lot.WaferSet.MountH00_Width").
        /// </remarks>
        public string Id { get; set; }

        /// <summary>
        /// Flag indicating whether the parameter is locked against changes of its value.
        /// </summary>
        public bool IsAccessLocked { get; private set; }

        /// <summary>
        /// Flag to indicate whether cyclic reading of the value from the device is
        /// recommended to the caller.
        /// </summary>
        /// <remarks>
        /// Cyclic reading could be recommended to the caller because the device may change
        /// the value at any moment or since it is a cheap operation which doesn't 
        /// influence the timing behavior of the device.
        /// </remarks>
        public bool IsCyclicReadRecommended
        {
            get
            {
                // Cyclic reading is recommended exactly when the device may change the value; no
                // other input affects it.
                return ValueChangeableByDevice;
            }
        }

        /// <summary>
        /// Flag to indicate whether the setting of this parameters has an impact on other parameters
        /// </summary>
        public bool ModifiesOtherParameters { get; set; }

        /// <summary>
        /// The name of the parameter for display purpose.
        /// </summary>
        public virtual String Name
        {
            get
            {
                return (string.IsNullOrEmpty(NameKey)) ?
                    string.Empty :
                    _infrastructure.LanguageService.GetText(NameKey);
            }
        }

        /// <summary>
        /// Sets the access lock.
        /// This method can be called by the software to protect a parameter against changes
        /// while control over the parameter is exercised by the device.
        /// </summary>
        /// <seealso cref="ClearAccessLock"/>
        public void SetAccessLock()
        {
            // As with ClearAccessLock, StateChanged fires only when the lock actually changes.
            if (IsAccessLocked == false)
            {
                IsAccessLocked = true;
                UpdateState();
            }
        }

        /// <summary>
        /// The current state of the parameter.
        /// </summary>
        public ParameterState State
        {
            get { return _state; }
            protected set{ _state = value; }
        }

        /// <summary>
        /// The <see cref="ITransmitter"/> assigned to the parameter.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when null is assigned.</exception>
        public ITransmitter Transmitter
        {
            get { return _transmitter; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _transmitter = value;
                // Each assignment adds a handler; reassigning the same or another transmitter does
                // not unsubscribe the old one, so the previous transmitter keeps raising
                // UpdateState.
                _transmitter.TransmissionInProgressChanged += OnTransmissionInProgressChanged;
            }
        }

        #endregion

        // ------------------------------------------------------------ Methods

        internal string AccessControlToken { get; set; }

        /// <summary>
        /// This internal method is used to determine whether the current user is
        /// allowed to change the value of the parameter.
        /// </summary>
        internal bool WritingValueAllowed
        {
            get
            {
                // A lock or inactive state blocks writing before access rights are checked;
                // ReadOnly and any other rights also block it.
                if (IsAccessLocked)
                {
                    return false;
                }

                if (!(Active))
                {
                    return false;
                }

                return AccessRights == ParameterAccessRights.ReadWrite ||
                       AccessRights == ParameterAccessRights.WriteOnly;
            }
        }


        /// <summary>
        /// Called when the transmission in progress flag of the associated <see cref="Transmitter"/> has changed.
        /// </summary>
        /// <param name="sender">Object causing the event.</param>
        /// <param name="args">Arguments of the event.</param>
        /// <remarks>
        /// Override the parameter to handle the <see cref="ITransmitter.TransmissionInProgressChanged"/>.
        /// </remarks>
        protected virtual void OnTransmissionInProgressChanged(object sender, EventArgs args)
        {
            UpdateState();
        }

        /// <summary>
        /// Called when the value of a parameter has changed.
        /// </summary>
        /// <param name="sender">Object causing the event.</param>
        /// <param name="args">Arguments of the event.</param>
        protected virtual void OnValueChanged(object sender, EventArgs args)
        {
            // ValueChanged is raised before the state is refreshed, so listeners may still see the
            // previous State.
            if (ValueChanged != null)
            {
                ValueChanged.Invoke(this, EventArgs.Empty);
            }
            UpdateState();
        }

        /// <summary>
        /// Called when the device replication value of a parameter has changed.
        /// </summary>
        /// <param name="sender">Object causing the event.</param>
        /// <param name="args">Arguments of the event.</param>
        protected void OnDeviceReplicationValueChanged(object sender, EventArgs args)
        {
            if (DeviceReplicationValueChanged != null)
            {
                DeviceReplicationValueChanged.Invoke(this, EventArgs.Empty);
            }
            UpdateState();
        }

        /// <summary>
        /// Update the <see cref="State"/> of the parameter.
        /// </summary>
        protected virtual void UpdateState()
        {
            // The base only raises StateChanged; derived classes that compute State must set it
            // before calling this.
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }
    }
}
