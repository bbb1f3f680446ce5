using System;
using System.Globalization;
using BasicComponents.BasicDeviceModel.Communication;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Parameter holding binary data of a fixed maximum length.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Only values not longer than <see cref="BinaryDataParameter.Length"/> may be set
    /// to <see cref="BinaryDataParameter.Value"/>.
    /// </para>
    /// </remarks>
    public class BinaryDataParameter : PrimitiveParameter
    {
        #region MemberVariables

        private IPrimitiveValue<byte[]> _value;

        #endregion

        #region Properties

        /// <summary>
        /// The default value.
        /// </summary>
        public byte[] DefaultValue { get; set; }

        /// <summary>
        /// Flag indicating whether the parameter has a default value.
        /// </summary>
        public bool HasDefaultValue { get; protected set; }
        
        /// <summary>
        /// Returns the data package item associated with this parameter.
        /// </summary>
        public override IDataPackageItem DataPackageItem
        {
            get { return _value; }
        }

        /// <summary>
        /// Is the length of the binary data.
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// Sets/gets the value of the parameter.
        /// </summary>
        public byte[] Value
        {
            get
            {
                // Throws NullReferenceException until ConnectValue has been called.
                return _value.Value;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!WritingValueAllowed)
                {
                    throw new UnauthorizedAccessException(
                        BasicComponents.BasicDeviceModel.Resources.ParameterWriteProtected);
                }
                if (!IsAllowedValue(value))
                {
                    throw new ArgumentOutOfRangeException("value",
                                                          value,
                                                          Resources.RangeInvalidCheckSettings);
                }

                /* Values must be represented the the correct size to be able to transform 
                 * and represent them correctly.*/
                byte[] valueWithCorrectSize = new byte[Length];
                for (int index = 0; index < value.Length; ++index)
                {
                    valueWithCorrectSize[index] = value[index];
                }

                _value.Value = valueWithCorrectSize;
            }
        }

        /// <summary>
        /// The value as set in the last <see cref="Transmitter"/>.
        /// </summary>
        public byte[] DeviceReplicationValue
        {
            get
            {
                return _value.DeviceReplicationValue;
            }
            set
            {
                _value.DeviceReplicationValue = value;
            }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="BinaryDataParameter"/>.
        /// </summary>
        public BinaryDataParameter()
        {
            // A one-byte default is available even before ConnectValue, and HasDefaultValue is set
            // to match.
            DefaultValue = new byte[1];
            HasDefaultValue = true;
        }

        /// <summary>
        /// Validates if the given test value is allowed for <see cref="Value"/>, considering the 
        /// restrictions <see cref="BinaryDataParameter.Length"/>.
        /// </summary>
        /// <param name="testValue">Value to test.</param>
        /// <returns><c>true</c> if the value is allowed.</returns>
        /// <exception cref="ArgumentNullException">Thrown when no value is set.</exception>
        public bool IsAllowedValue(byte[] testValue)
        {
            if (testValue == null)
            {
                throw new ArgumentNullException("testValue");
            }

            // Only an upper limit is checked; an empty array is allowed.
            return testValue.Length <= Length;
        }

        /// <summary>
        /// Verifies if the given value is an allowed value for <see cref="Value"/>.
        /// </summary>
        /// <param name="valueToTest">Value to test.</param>
        /// <returns>
        /// <see cref="ParameterState.Ok"/> if the value is allowed and identical to
        /// <see cref="Value"/>, <see cref="ParameterState.AbsoluteOutOfRange"/> if the 
        /// value is not allowed and 
        /// <see cref="ParameterState.Modified"/> if the value is allowed but is different to
        /// <see cref="Value"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown when no value is set.</exception>
        /// <exception cref="InvalidOperationException">Thrown when the parameter is inactive or has no data package item.</exception>
        public ParameterState TestValue(byte[] valueToTest)
        {
            // Inactive parameters throw here even though the message mentions only the missing
            // data package item.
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

            if (_value.TestHasChanged(valueToTest))
            {
                return ParameterState.Modified;
            }

            return ParameterState.Ok; ;
        }

        /// <summary>
        /// Associates a data package item with the parameter to set its value and read its status.
        /// </summary>
        /// <param name="value">Container for the real value to set/read.</param>
        public void ConnectValue(IPrimitiveValue<byte[]> value)
        {
            _value = value;
            HasDefaultValue = true;
            // Connecting a value activates the parameter, which also raises StateChanged.
            Active = true;
            // Events from the value are forwarded so parameter listeners and State follow value
            // and device changes.
            _value.ValueChanged += OnValueChanged;
            _value.DeviceReplicationValueChanged += OnDeviceReplicationValueChanged;
        }

        /// <summary>
        /// Method used to validate the current value. 
        /// </summary>
        /// <returns>
        /// Flag indicating whether the value is valid a the moment.
        /// </returns>
        protected override bool IsCurrentValueAllowed()
        {
            return IsAllowedValue(Value);
        }
        
    }
}
