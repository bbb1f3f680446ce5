using System;
using System.Collections.Generic;
using System.Globalization;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Parameter holding a signed integer of <see cref="IntegerParameter.BitLength"/> bits.
    /// </summary>
    /// <remarks>
    /// Without constraints the absolute limits are those of the bit length; with constraints they
    /// span all discrete values and ranges, and a value between them is out of range.
    /// </remarks>
    public class SignedIntegerParameter : IntegerParameter
    {
        private IPrimitiveValue<long> _value;

        private readonly List<NamedSignedIntegerDiscreteValue> _valueConstraints = new List<NamedSignedIntegerDiscreteValue>();

        private readonly List<NamedSignedIntegerValueRange> _valueRangeConstraints = new List<NamedSignedIntegerValueRange>();

        /// <summary>
        /// The default value.
        /// </summary>
        public long DefaultValue { get; set; }

        public override IDataPackageItem DataPackageItem
        {
            get { return _value; }
        }

        /// <summary>
        /// The allowed discrete values with their names.
        /// </summary>
        public List<NamedSignedIntegerDiscreteValue> ValueConstraints
        {
            get { return _valueConstraints; }
        }

        /// <summary>
        /// The allowed value ranges with their names.
        /// </summary>
        public List<NamedSignedIntegerValueRange> ValueRangeConstraints
        {
            get { return _valueRangeConstraints; }
        }

        /// <summary>
        /// The lowest value the parameter takes.
        /// </summary>
        public long AbsoluteMinimum
        {
            get
            {
                if (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0)
                {
                    return BitLength == 64 ? long.MinValue : -(1L << (BitLength - 1));
                }
                long minimum = long.MaxValue;
                _valueConstraints.ForEach(item => minimum = Math.Min(minimum, item.Value));
                _valueRangeConstraints.ForEach(item => minimum = Math.Min(minimum, item.Min));
                return minimum;
            }
        }

        /// <summary>
        /// The highest value the parameter takes.
        /// </summary>
        public long AbsoluteMaximum
        {
            get
            {
                if (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0)
                {
                    return BitLength == 64 ? long.MaxValue : (1L << (BitLength - 1)) - 1;
                }
                long maximum = long.MinValue;
                _valueConstraints.ForEach(item => maximum = Math.Max(maximum, item.Value));
                _valueRangeConstraints.ForEach(item => maximum = Math.Max(maximum, item.Max));
                return maximum;
            }
        }

        /// <summary>
        /// Sets/gets the value of the parameter.
        /// </summary>
        public long Value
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
        public long DeviceReplicationValue
        {
            get { return _value.DeviceReplicationValue; }
            set { _value.DeviceReplicationValue = value; }
        }

        /// <summary>
        /// Returns <c>true</c> if the value lies within the absolute limits.
        /// </summary>
        public bool IsAllowedValue(long testValue)
        {
            return testValue >= AbsoluteMinimum && testValue <= AbsoluteMaximum;
        }

        /// <summary>
        /// Tests a value: AbsoluteOutOfRange outside the absolute limits, OutOfRange when it
        /// matches no constraint, Modified when it differs from <see cref="Value"/>, else Ok.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when the parameter is inactive or has no data package item.</exception>
        public ParameterState TestValue(long valueToTest)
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
        public void ConnectValue(IPrimitiveValue<long> value)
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

        private bool MatchesConstraints(long testValue)
        {
            return (_valueConstraints.Count == 0 && _valueRangeConstraints.Count == 0) ||
                   _valueConstraints.Exists(item => item.Value == testValue) ||
                   _valueRangeConstraints.Exists(item => item.Min <= testValue && item.Max >= testValue);
        }
    }
}
