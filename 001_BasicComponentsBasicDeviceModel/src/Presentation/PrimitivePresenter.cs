using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// Base class of the presenters: formats a primitive parameter for a user interface and takes
    /// the user's input back. Texts come from the parameter's device model infrastructure.
    /// </summary>
    public abstract class PrimitivePresenter
    {
        private readonly PrimitiveParameter _primitiveParameter;

        /// <summary>
        /// Creates a presenter for <paramref name="parameter"/>.
        /// </summary>
        protected PrimitivePresenter(PrimitiveParameter parameter)
        {
            _primitiveParameter = parameter;
        }

        /// <summary>
        /// The editor type to use for the parameter.
        /// </summary>
        public abstract EditorType EditorType { get; }

        /// <summary>
        /// A regular expression whose group "value" takes the value out of the input; empty when
        /// the presenter checks its input only with <see cref="TestEngineeringValue"/>.
        /// </summary>
        public virtual string GetInputValidationRegExp
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The reporter of the value.
        /// </summary>
        public abstract IPrimitiveItemReporter Reporter { get; }

        /// <summary>
        /// The value formatted for editing; setting it parses the engineering value and writes
        /// it to the parameter.
        /// </summary>
        public string Value
        {
            get { return FormatValue(); }
            set { SetEngineeringValue(value); }
        }

        /// <summary>
        /// The value formatted for display (a named value shows its name only).
        /// </summary>
        public string DisplayValue
        {
            get { return FormatDisplayValue(); }
        }

        public string DefaultValue
        {
            get { return FormatDefaultValue(); }
        }

        public string DeviceReplicationValue
        {
            get { return FormatDeviceReplicationValue(); }
        }

        /// <summary>
        /// The lowest value; empty when the parameter only takes discrete values.
        /// </summary>
        public string MinimumValue
        {
            get { return FormatMinimumValue(false); }
        }

        /// <summary>
        /// The highest value; empty when the parameter only takes discrete values.
        /// </summary>
        public string MaximumValue
        {
            get { return FormatMaximumValue(false); }
        }

        public string ValueHelpText
        {
            get { return FormatValueHelpText(); }
        }

        /// <summary>
        /// One text per discrete value and range, or one text with the whole range.
        /// </summary>
        public string[] AllValueRestrictions
        {
            get { return FormatAllValueRestrictions(); }
        }

        /// <summary>
        /// The discrete values to choose from.
        /// </summary>
        public IDiscreteValue[] ValueRestrictions
        {
            get { return FormatValueRestrictions(); }
        }

        /// <summary>
        /// The lowest value, also where only discrete values are allowed.
        /// </summary>
        protected string MinValue
        {
            get { return FormatMinimumValue(true); }
        }

        /// <summary>
        /// The highest value, also where only discrete values are allowed.
        /// </summary>
        protected string MaxValue
        {
            get { return FormatMaximumValue(true); }
        }

        /// <summary>
        /// The infrastructure of the parameter, whose language service gives the formats.
        /// </summary>
        protected IDeviceModelInfrastructure DeviceModelInfrastructure
        {
            get { return _primitiveParameter.DeviceModelInfrastructure; }
        }

        protected bool IsWriteOnlyPresenter()
        {
            return _primitiveParameter.AccessRights == ParameterAccessRights.WriteOnly;
        }

        protected bool IsValueAvailable()
        {
            return _primitiveParameter.DataPackageItem != null && _primitiveParameter.DataPackageItem.IsValueAvailable;
        }

        protected bool IsDeviceReplicationValueAvailable()
        {
            return _primitiveParameter.DataPackageItem != null &&
                   _primitiveParameter.DataPackageItem.IsDeviceReplicationValueAvailable;
        }

        /// <summary>
        /// The item state for a parameter state; Inactive when the parameter is not active.
        /// </summary>
        protected static ItemState TestItemState(bool active, ParameterState state)
        {
            if (!active)
            {
                return ItemState.Inactive;
            }
            switch (state)
            {
                case ParameterState.Modified:
                    return ItemState.Modified;
                case ParameterState.OutOfRange:
                    return ItemState.OutOfRange;
                case ParameterState.AbsoluteOutOfRange:
                    return ItemState.AbsoluteOutOfRange;
                default:
                    return ItemState.Ok;
            }
        }

        /// <summary>
        /// Tests the user's input against the parameter.
        /// </summary>
        protected internal abstract ItemState TestEngineeringValue(string testValue);

        protected abstract string[] FormatAllValueRestrictions();

        protected abstract string FormatDefaultValue();

        protected abstract string FormatDeviceReplicationValue();

        protected abstract string FormatMaximumValue(bool ignoreConstraintsCheck);

        protected abstract string FormatMinimumValue(bool ignoreConstraintsCheck);

        protected abstract string FormatValue();

        protected abstract string FormatDisplayValue();

        protected abstract string FormatValueHelpText();

        protected abstract IDiscreteValue[] FormatValueRestrictions();

        /// <summary>
        /// Parses the user's input and writes it to the parameter.
        /// </summary>
        protected abstract void SetEngineeringValue(string engineeringValue);
    }
}
