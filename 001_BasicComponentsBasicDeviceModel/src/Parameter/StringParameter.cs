using System;
using System.Globalization;
using System.Text;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Parameter holding a string of at most <see cref="Length"/> bytes in
    /// <see cref="StringEncoding"/>.
    /// </summary>
    public class StringParameter : PrimitiveParameter
    {
        private IPrimitiveValue<string> _value;

        /// <summary>
        /// Creates a new instance of <see cref="StringParameter"/>.
        /// </summary>
        public StringParameter()
        {
            DefaultValue = string.Empty;
        }

        /// <summary>
        /// The default value.
        /// </summary>
        public string DefaultValue { get; set; }

        public override IDataPackageItem DataPackageItem
        {
            get { return _value; }
        }

        /// <summary>
        /// The maximum length of the encoded string in bytes.
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// The encoding of the string on the device.
        /// </summary>
        public ParameterStringEncoding StringEncoding { get; set; }

        /// <summary>
        /// Sets/gets the value of the parameter.
        /// </summary>
        public string Value
        {
            get { return _value.Value; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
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
        public string DeviceReplicationValue
        {
            get { return _value.DeviceReplicationValue; }
            set { _value.DeviceReplicationValue = value; }
        }

        /// <summary>
        /// Returns <c>true</c> if every character can be encoded in <see cref="StringEncoding"/>
        /// and the encoded string is not longer than <see cref="Length"/> bytes.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when no value is set.</exception>
        public bool IsAllowedValue(string testValue)
        {
            if (testValue == null)
            {
                throw new ArgumentNullException("testValue");
            }
            int byteCount;
            switch (StringEncoding)
            {
                case ParameterStringEncoding.ASCII:
                case ParameterStringEncoding.ExtendedASCII:
                    char highest = StringEncoding == ParameterStringEncoding.ASCII ? '\x7F' : '\xFF';
                    foreach (char character in testValue)
                    {
                        if (character > highest)
                        {
                            return false;
                        }
                    }
                    byteCount = testValue.Length;
                    break;
                case ParameterStringEncoding.UTF16:
                    byteCount = Encoding.Unicode.GetByteCount(testValue);
                    break;
                case ParameterStringEncoding.UTF32:
                    byteCount = Encoding.UTF32.GetByteCount(testValue);
                    break;
                default:
                    byteCount = Encoding.UTF8.GetByteCount(testValue);
                    break;
            }
            return byteCount <= Length;
        }

        /// <summary>
        /// Tests a value: AbsoluteOutOfRange when it is not allowed, Modified when it differs
        /// from <see cref="Value"/>, else Ok.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when the parameter is inactive or has no data package item.</exception>
        public ParameterState TestValue(string valueToTest)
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
            return _value.TestHasChanged(valueToTest) ? ParameterState.Modified : ParameterState.Ok;
        }

        /// <summary>
        /// Associates a data package item with the parameter to set its value and read its status.
        /// </summary>
        public void ConnectValue(IPrimitiveValue<string> value)
        {
            _value = value;
            Active = true;
            _value.ValueChanged += OnValueChanged;
            _value.DeviceReplicationValueChanged += OnDeviceReplicationValueChanged;
        }

        protected override bool IsCurrentValueAllowed()
        {
            return IsAllowedValue(Value);
        }
    }
}
