namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// This parameter is a container for other parameters.
    /// </summary>
    public class ComplexParameter : ParameterBase
    {
        private readonly ParameterCollection _subParameters;

        /// <summary>
        /// Initializes a new instance of <see cref="ComplexParameter"/>.
        /// </summary>
        public ComplexParameter()
            : base()
        {
            _subParameters = new ParameterCollection();
        }

        /// <summary>
        /// Setting Active propagates to every sub parameter, overwriting any individual active
        /// flags they had.
        /// </summary>
        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                base.Active = value;
                // The null check matters because the base constructor may set Active before
                // _subParameters is assigned in this constructor.
                if (_subParameters != null)
                {
                    foreach (ParameterBase parameter in _subParameters)
                    {
                        parameter.Active = value;
                    }
                }
            }
        }

        public override IDataPackageItem DataPackageItem
        {
            // A complex parameter has no value of its own, so callers must handle a null item.
            get { return null; }
        }

        ///<summary>
        /// The infrastructure providing the services used by the parameter and its sub parameters.
        ///</summary>
        public override BasicComponents.BasicDeviceModel.IDeviceModelInfrastructure DeviceModelInfrastructure
        {
            get
            {
                return base.DeviceModelInfrastructure;
            }
            set
            {
                // Only sub parameters present at assignment time get the infrastructure; ones
                // added later must be set separately.
                base.DeviceModelInfrastructure = value;
                foreach(ParameterBase parameter in _subParameters)
                {
                    parameter.DeviceModelInfrastructure = value;
                }
            }
        }

        ///<summary>
        /// Collection of sub parameters.
        ///</summary>
        public ParameterCollection SubParameters
        {
            get { return _subParameters; }
        }

        ///<summary>
        /// Collection of sub parameters.
        ///</summary>
        protected ParameterCollection ParameterCollection
        {
            get { return _subParameters; }
        }
    }
}
