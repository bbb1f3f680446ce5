using System;
using System.Collections.Generic;
using System.Globalization;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Parameter holding an unsigned integer of <see cref="IntegerParameter.BitLength"/> bits.
    /// </summary>
    /// <remarks>
    /// Without constraints the absolute limits are those of the bit length; with constraints they
    /// span all discrete values and ranges, and a value between them is out of range.
    /// </remarks>
    public class UnsignedIntegerParameter : IntegerParameter
    {
        private IPrimitiveValue<ulong> _value;

        private readonly List<NamedUnsignedIntegerDiscreteValue> _valueConstraints = new List<NamedUnsignedIntegerDiscreteValue>();

        private readonly List<NamedUnsignedIntegerValueRange> _valueRangeConstraints = new List<NamedUnsignedIntegerValueRange>();

        /// <summary>
        /// The default value.
        /// </summary>
        public ulong DefaultValue { get; set; }

        public override IDataPackageItem DataPackageItem
        {
            get { return _value; }
        }

        /// <summary>
        /// The allowed discrete values with their names.
        /// </summary>
        public List<NamedUnsignedIntegerDiscreteValue> ValueConstraints
        {
            get { return _valueConstraints; }
        }

        /// <summary>
        /// The allowed value ranges with their names.
        /// </summary>
        public List<NamedUnsignedIntegerValueRange> ValueRangeConstraints
        {
            get { return _valueRangeConstraints; }
        }

        /// <summary>
        /// The lowest value the parameter takes.
        /// </summary>
        public ulong AbsoluteMinimum
        {
            get
            {
                if (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0)
                {
                    return 0;
                }
                ulong minimum = ulong.MaxValue;
                _valueConstraints.ForEach(item => minimum = Math.Min(minimum, item.Value));
                _valueRangeConstraints.ForEach(item => minimum = Math.Min(minimum, item.Min));
                return minimum;
            }
        }

        /// <summary>
        /// The highest value the parameter takes.
        /// </summary>
        public ulong AbsoluteMaximum
        {
            get
            {
                if (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0)
                {
                    return BitLength == 64 ? ulong.MaxValue : (1UL << BitLength) - 1;
                }
                ulong maximum = ulong.MinValue;
                _valueConstraints.ForEach(item => maximum = Math.Max(maximum, item.Value));
                _valueRangeConstraints.ForEach(item => maximum = Math.Max(maximum, item.Max));
                return maximum;
            }
        }

        /// <summary>
        /// Sets/gets the value of the parameter.
        /// </summary>
        public ulong Value
        {
            get { return _value.Value; }
            set
            {
                if (!WritingValueAllowed)
                {
                    throw new UnauthorizedAccessException(Resources.ParameterWriteProtected);
                }
                if (!IsAllowedValue(value))
                {
                    throw new ArgumentOutOfRangeException("value", value, Resources.RangeInvalidCheckSettings);
                }
                _value.Value = value;
            }
        }

        /// <summary>
        /// The value as set in the last <see cref="Transmitter"/>.
        /// </summary>
        public ulong DeviceReplicationValue
        {
            get { return _value.DeviceReplicationValue; }
            set { _value.DeviceReplicationValue = value; }
        }

        /// <summary>
        /// Returns <c>true</c> if the value lies within the absolute limits.
        /// </summary>
        public bool IsAllowedValue(ulong testValue)
        {
            return testValue >= AbsoluteMinimum && testValue <= AbsoluteMaximum;
        }

        /// <summary>
        /// Tests a value: AbsoluteOutOfRange outside the absolute limits, OutOfRange when it
        /// matches no constraint, Modified when it differs from <see cref="Value"/>, else Ok.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when the parameter is inactive or has no data package item.</exception>
        public ParameterState TestValue(ulong valueToTest)
        {
            if (Active == false || DataPackageItem == null)
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture,
                                  "Cannot test the value for a parameter without data package item. Parameter id = {0}",
                                  Id));
            }
            if (!IsAllowedValue(valueToTest))
            {
                return ParameterState.AbsoluteOutOfRange;
            }
            if (!MatchesConstraints(valueToTest))
            {
                return ParameterState.OutOfRange;
            }
            return _value.TestHasChanged(valueToTest) ? ParameterState.Modified : ParameterState.Ok;
        }

        /// <summary>
        /// Associates a data package item with the parameter to set its value and read its status.
        /// </summary>
        public void ConnectValue(IPrimitiveValue<ulong> value)
        {
            _value = value;
            Active = true;
            _value.ValueChanged += OnValueChanged;
            _value.DeviceReplicationValueChanged += OnDeviceReplicationValueChanged;
        }

        protected override bool IsCurrentValueAllowed()
        {
            return IsAllowedValue(Value) && MatchesConstraints(Value);
        }

        private bool MatchesConstraints(ulong testValue)
        {
            return (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0) ||
                   _valueConstraints.Exists(item => item.Value == testValue) ||
                   _valueRangeConstraints.Exists(item => item.Min <= testValue && item.Max >= testValue);
        }
    }
}
