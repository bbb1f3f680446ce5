/*
 * Turns an unsigned 64-bit parameter into text for editing and display, and parses user text back
 * into it. Most display text goes through GetDisplayValue, which prefers the name of a matching
 * discrete constraint, then the name of a matching range constraint, and falls back to (or, for
 * editing, prefixes) the numeric text from FormatValue(ulong). FormatValue(ulong) picks binary,
 * hexadecimal, transformed engineering, decimal-with-precision or plain decimal output from
 * NumberSystem. Input runs the other way: with a value transformer the text is read as a double
 * and turned into a raw value, otherwise ConvertNumberFormatSpecificStringToValue parses it
 * according to NumberSystem. TestEngineeringValue runs that conversion without writing and reports
 * failures as AbsoluteOutOfRange, while SetEngineeringValue writes the result and lets exceptions
 * through.
 */
using System;
using System.Globalization;
using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// Presenter for <see cref="UnsignedIntegerParameter"/>.
    /// </summary>
    public class UnsignedIntegerPresenter : IntegerPresenter, IPrimitiveItemReporter
    {
        // --------------------------------------------------------------- Fields

        private readonly UnsignedIntegerParameter _parameter;

        // -------------------------------------------------------- Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameter">Parameter on which the presenter is based.</param>
        public UnsignedIntegerPresenter(UnsignedIntegerParameter parameter)
            : base(parameter)
        {
            // The base class receives the same object; this typed reference gives access to the
            // ulong-specific members such as ValueConstraints, AbsoluteMaximum and
            // DeviceReplicationValue.
            _parameter = parameter;
        }


        // ------------------------------------------------------------- Methods

        #region IPrimitiveItemPresenter Members

        /// <summary>
        /// Type of Editor Control to use.
        /// </summary>
        public override EditorType EditorType
        {
            get
            {
                // Only discrete constraints give Fixed, only range constraints give Auto, and both
                // give Combined; with neither, the initial Auto is kept.
                var editorType = EditorType.Auto;

                if (_parameter.ValueConstraints.Count > 0 && _parameter.ValueRangeConstraints.Count == 0)
                {
                    editorType = EditorType.Fixed;
                }
                else if (_parameter.ValueConstraints.Count == 0 && _parameter.ValueRangeConstraints.Count > 0)
                {
                    editorType = EditorType.Auto;
                }
                else if (_parameter.ValueConstraints.Count > 0 && _parameter.ValueRangeConstraints.Count > 0)
                {
                    editorType = EditorType.Combined;
                }

                return editorType;
            }
        }

        /// <summary>
        /// The Parameter wrapped by this Presenter.
        /// </summary>
        public UnsignedIntegerParameter Parameter
        {
            get { return _parameter; }
        }

        /// <summary>
        /// Reporter to report the value for primitive items.
        /// </summary>
        public override IPrimitiveItemReporter Reporter
        {
            // The presenter implements IPrimitiveItemReporter itself, so the reporter is this
            // instance and ReportValue supplies the text.
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Report the current value (for primitive items)
        /// </summary>
        public string ReportValue
        {
            // Uses the editable formatting, so the numeric text is included even when a constraint
            // name matches; it is empty for write-only presenters or when no value is available.
            get { return FormatValue(); }
        }

        protected internal override ItemState TestEngineeringValue(string testValue)
        {
            ulong parameterValue;
            ItemState result;

            if (HasValueTransformer())
            {
                try
                {
                    // Convert.ToUInt64 rounds the raw double to the nearest integer, with halves
                    // going to the even neighbour (2.5 gives 2, 3.5 gives 4), and throws
                    // OverflowException when the result does not fit in a ulong.
                    double engineeringValue = double.Parse(
                        testValue, NumberStyles.Float, CultureInfo.CurrentCulture);
                    double rawValue = ValueTransformer.ToRawValue(engineeringValue);
                    parameterValue = Convert.ToUInt64(rawValue);
                    result = TestItemState(_parameter.Active, _parameter.TestValue(parameterValue));
                }
                catch (Exception)
                {
                    // Any exception from parsing, the transformer or the conversion counts as
                    // AbsoluteOutOfRange, still combined with the Active flag by TestItemState.
                    result = TestItemState(_parameter.Active, ParameterState.AbsoluteOutOfRange);
                }
            }
            else
            {
                try
                {
                    // Without a transformer the text is read in the presenter's number system, so
                    // "1010" means 10 in binary and 4112 in hexadecimal.
                    parameterValue = ConvertNumberFormatSpecificStringToValue(testValue);
                    result = TestItemState(_parameter.Active, _parameter.TestValue(parameterValue));
                }
                catch (Exception)
                {
                    result = TestItemState(_parameter.Active, ParameterState.AbsoluteOutOfRange);
                }
            }

            return result;
        }

        protected ulong ConvertNumberFormatSpecificStringToValue(string valueToConvert)
        {
            ulong value;
            switch (NumberSystem)
            {
                case NumberSystem.Binary:
                    // Spaces are stripped inside, so the grouped form produced by FormatValue,
                    // such as "1010 0101", parses back.
                    value = ConvertBinaryStringToUInt64(valueToConvert);
                    break;
                case NumberSystem.Octal:
                    // Octal and Custom throw here; within TestEngineeringValue this surfaces as
                    // AbsoluteOutOfRange.
                    throw new NotImplementedException();
                case NumberSystem.Hexadecimal:
                    value = ConvertHexStringToUInt64(valueToConvert);
                    break;
                case NumberSystem.Custom:
                    throw new NotImplementedException();
                case NumberSystem.Decimal:
                    // Integer parsing in the current culture: fractional text such as "1.5" throws
                    // FormatException and negative text throws OverflowException.
                    value = Convert.ToUInt64(valueToConvert, CultureInfo.CurrentCulture);
                    break;
                default:
                    // Every number system not listed above, including decimal variants with
                    // precision, is parsed as a plain decimal integer.
                    value = Convert.ToUInt64(valueToConvert, CultureInfo.CurrentCulture);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Returns all possible values.
        /// </summary>
        /// <returns>List of all types.</returns>
        protected override string[] FormatAllValueRestrictions()
        {
            int valueConstraintsCount = _parameter.ValueConstraints.Count;
            int valueRangeConstraintsCount = _parameter.ValueRangeConstraints.Count;
            // The result holds the discrete constraints first and the ranges after them; with 2
            // discrete values and 1 range the array has 3 entries, index 2 being the range.
            int allowedValuesCount = valueConstraintsCount + valueRangeConstraintsCount;
            var allowedValueStrings = allowedValuesCount > 0 ? new string[allowedValuesCount] : new string[1];


            if (allowedValuesCount > 0)
            {
                if (valueConstraintsCount > 0)
                {
                    for (int index = 0; index < valueConstraintsCount; index++)
                    {
                        allowedValueStrings[index] = GetDisplayValue(_parameter.ValueConstraints[index].Value, true);
                    }
                }
                if (valueRangeConstraintsCount > 0)
                {
                    for (int index = 0; index < valueRangeConstraintsCount; index++)
                    {
                        // Range entries are offset by the discrete count so they follow the
                        // discrete names without overwriting them.
                        allowedValueStrings[valueConstraintsCount + index] = GetDisplayValueRange(index);
                    }
                }
            }
            else
            {
                // With no constraints a single entry describes the full range. The text key is
                // built from NumericPresenter's type name, so the format is shared with other
                // numeric presenters, and MinValue and MaxValue fill it in invariant culture.
                string valueRangeText = typeof(NumericPresenter).FullName + ".ValueRangeFormat"; //$NON-NLS-1$
                string valueRangeFormat = DeviceModelInfrastructure.LanguageService.GetText(valueRangeText);
                string rangeString;
                rangeString = string.Format(CultureInfo.InvariantCulture,
                                            valueRangeFormat,
                                            MinValue,
                                            MaxValue);
                allowedValueStrings[0] = rangeString;
            }

            return allowedValueStrings;
        }

        /// <summary>
        /// Formats the default value of the parameter.
        /// </summary>
        /// <returns>Default value of the Parameter.</returns>
        protected override string FormatDefaultValue()
        {
            // Formatted as non-editable, so a default that matches a constraint shows only that
            // constraint's name.
            ulong defaultValue = _parameter.DefaultValue;
            return GetDisplayValue(defaultValue, false);
        }

        /// <summary>
        /// Formats the current device replication value for display.
        /// </summary>
        /// <returns>The device replication value to display to the user.</returns>
        protected override string FormatDeviceReplicationValue()
        {
            // Empty for write-only presenters or when the device has not supplied a replication
            // value.
            if (IsWriteOnlyPresenter() || !IsDeviceReplicationValueAvailable())
            {
                return string.Empty;
            }

            ulong deviceReplicationValue = _parameter.DeviceReplicationValue;
            return GetDisplayValue(deviceReplicationValue, false);
        }

        /// <summary>
        /// Formats the maximum value for the user interface.
        /// </summary>
        /// <returns>A string containing the maximum value for display to the user.</returns>
        protected override string FormatMaximumValue(bool ignoreConstraintsCheck)
        {
            // When only discrete constraints exist no maximum is shown, unless the caller asks to
            // ignore that check.
            if (_parameter.ValueConstraints.Count != 0 &&
                _parameter.ValueRangeConstraints.Count == 0 && !ignoreConstraintsCheck)
            {
                return string.Empty;
            }

            // Shows the parameter's absolute maximum even when several ranges exist; only a prefix
            // marks that case.
            ulong parameterValue = _parameter.AbsoluteMaximum;
            string returnValue = GetDisplayValue(parameterValue, false);
            // If multiple min/max values for the user are defined, add an identifier
            if (_parameter.ValueRangeConstraints.Count > 1)
            {
                returnValue = AddMaximumPrefix(returnValue);
            }
            return returnValue;
        }

        /// <summary>
        /// Formats the minimum value for the user interface.
        /// </summary>
        /// <returns>A string containing the minimum value for display to the user.</returns>
        protected override string FormatMinimumValue(bool ignoreConstraintsCheck)
        {
            // Mirrors FormatMaximumValue, but reads AbsoluteMinimum and marks several ranges with
            // a postfix instead of a prefix.
            if (_parameter.ValueConstraints.Count != 0 &&
                _parameter.ValueRangeConstraints.Count == 0 && !ignoreConstraintsCheck)
            {
                return string.Empty;
            }

            ulong parameterValue = _parameter.AbsoluteMinimum;
            string returnValue = GetDisplayValue(parameterValue, false);
            // If multiple min/max values for the user are defined, add an identifier
            if (_parameter.ValueRangeConstraints.Count > 1)
            {
                returnValue = AddMinimumPostfix(returnValue);
            }
            return returnValue;
        }

        /// <summary>
        /// Formats the value of the parameter for editing purposes.
        /// </summary>
        /// <returns>Value of the parameter formatted as a string for the user to edit.</returns>
        protected override string FormatValue()
        {
            // Editable formatting: the number always appears, followed by any constraint name.
            if (IsWriteOnlyPresenter() || !IsValueAvailable())
            {
                return string.Empty;
            }

            ulong parameterValue = _parameter.Value;
            return GetDisplayValue(parameterValue, true);
        }

        /// <summary>
        /// Formats the value of the parameter for READ-ONLY purposes.
        /// </summary>
        /// <returns>Value of the parameter formatted as a string for display purposes.</returns>
        protected override string FormatDisplayValue()
        {
            // Read-only formatting: a value that matches a constraint shows just its name.
            if (IsWriteOnlyPresenter() || !IsValueAvailable())
            {
                return string.Empty;
            }

            ulong parameterValue = _parameter.Value;
            return GetDisplayValue(parameterValue, false);
        }

        protected string FormatValue(ulong value, bool ignoreTransformer = false)
        {
            string returnValue;
            // Binary and hexadecimal are checked before the transformer, so transformed
            // engineering values only appear in the decimal forms, and ignoreTransformer affects
            // only those forms.
            if (NumberSystem == NumberSystem.Binary)
            {
                // Emits exactly CalculateBitLength() bits grouped in fours from the low end; bit
                // length 8 and value 0xA5 give "1010 0101" before the binary postfix.
                returnValue = ConvertUInt64ToBinaryStringWithCorrectBitLength(value, true);
                returnValue = AppendBinPostfix(returnValue);
            }
            else if (NumberSystem == NumberSystem.Octal)
            {
                throw new NotImplementedException();
            }
            else if (NumberSystem == NumberSystem.Hexadecimal)
            {
                // Re-reading the unspaced bit string in base 2 drops any bits above the bit
                // length; with 8 bits, 0x1FF becomes 255.
                ulong intValue = Convert.ToUInt64(ConvertUInt64ToBinaryStringWithCorrectBitLength(value, false), 2);
                // Digit count is the bit length divided by four; 8 bits give "{0:X2}", so 10
                // prints as "0A". The X format pads to this width but never truncates.
                int nrDigits = CalculateBitLength() / 4;
                string formatString = "{0:X" + nrDigits + "}";
                returnValue = string.Format(CultureInfo.CurrentCulture, formatString, intValue);
                returnValue = AppendHexPostfix(returnValue);
            }
            else if (HasValueTransformer() && !ignoreTransformer)
            {
                // The raw value is converted to its engineering value and formatted with the
                // number system's format code, then NormalizeFloat post-processes the text.
                double engineeringValue = ValueTransformer.ToEngineeringValue(value);
                returnValue = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), engineeringValue);
                returnValue = NormalizeFloat(returnValue);
            }
            else if (NumberSystemHelper.IsDecimalWithPrecision(NumberSystem))
            {
                // Decimal with precision but no transformer formats the raw integer with the same
                // format code.
                returnValue = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), value);
                returnValue = NormalizeFloat(returnValue);
            }
            else
            {
                returnValue = string.Format(CultureInfo.CurrentCulture, "{0}", value);
            }
            return returnValue;
        }

        /// <summary>
        /// Format the value for display in the toolbar or an instrument.
        /// </summary>
        /// <returns>Value formatted as a string for those uses.</returns>
        protected override string FormatValueHelpText()
        {
            string valueString;

            if (HasValueTransformer())
            {
                // With a transformer, the engineering value is formatted with the localized help
                // format and the unit name is appended before NormalizeFloat runs over the whole
                // string.
                double displayValue = ValueTransformer.ToEngineeringValue(_parameter.Value);
                string floatFormat = typeof(NumericPresenter).FullName + ".FloatHelpFormat"; //$NON-NLS-1$ 
                string format =  DeviceModelInfrastructure.LanguageService.GetText(floatFormat);
                valueString = string.Format(CultureInfo.CurrentCulture, format, displayValue) + GetUnitName();
                valueString = NormalizeFloat(valueString);
            }
            else
            {
                // Without a transformer the help text is the editable value text.
                valueString = FormatValue();
            }
            return valueString;
        }

        /// <summary>
        /// Returns all possible values, as declared with a <see cref="ValueConstraintAttribute"/>.
        /// </summary>
        /// <returns>List of all types, as declared with a <see cref="ValueConstraintAttribute"/>.</returns>
        protected override IDiscreteValue[] FormatValueRestrictions()
        {
            // Only discrete constraints are listed; with none, an empty array is returned rather
            // than null.
            int allowedValuesCount = _parameter.ValueConstraints.Count;
            IDiscreteValue[] allowedValues = new IDiscreteValue[allowedValuesCount];

            if (allowedValuesCount > 0)
            {
                for (int index = 0; index < allowedValuesCount; index++)
                {
                    // Each entry pairs the editable text (number plus name) with the display text
                    // (name only).
                    allowedValues[index] = new DiscreteValue(GetDisplayValue(_parameter.ValueConstraints[index].Value, true),
                                                             GetDisplayValue(_parameter.ValueConstraints[index].Value, false));
                }
            }
            return allowedValues;
        }


        /// <summary>
        /// Example for value 5 with a discrete constraint named "Fast" in a decimal system:
        /// non-editable gives FormatName("Fast", true); editable gives FormatValue(5) +
        /// GetUnitName() + FormatName("Fast", false).
        /// </summary>
        protected string GetDisplayValue(ulong value, bool editable)
        {
            string returnValue = string.Empty;
            bool valueFound = false;
            // Check whether the value equals one of the discrete constraints
            if (_parameter.ValueConstraints.Count > 0)
            {
                for (int i = 0; i < _parameter.ValueConstraints.Count; i++)
                {
                    var constraint = _parameter.ValueConstraints[i];
                    if (constraint.Value == value)
                    {
                        valueFound = true;
                        returnValue += FormatName(constraint.Name, !editable);
                        // The first matching discrete constraint wins; later duplicates with the
                        // same value are never used.
                        break;
                    }
                }
            }
            // Ranges are searched only when no discrete constraint matched, and the first range
            // containing the value supplies the name.
            if (_parameter.ValueRangeConstraints.Count > 0 && !valueFound)
            {
                for (int i = 0; i < _parameter.ValueRangeConstraints.Count; i++)
                {
                    var constraint = _parameter.ValueRangeConstraints[i];
                    // Both bounds are inclusive, so a range of 1 to 10 matches 1 and 10.
                    if (constraint.Min <= value & constraint.Max >= value)
                    {
                        returnValue += FormatName(constraint.Name, !editable);
                        break;
                    }
                }
            }
            // Numeric text is added when no name was found or when the text is for editing; in
            // decimal systems the unit name sits between the number and the name.
            if (String.IsNullOrEmpty(returnValue) | editable)
            {
                if (NumberSystemHelper.IsAnyDecimal(NumberSystem))
                {
                    returnValue = GetUnitName() + returnValue;
                }
                // Uses FormatValue(ulong) with the transformer applied, so transformed parameters
                // display engineering values here.
                returnValue = FormatValue(value) + returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Exceptions from parsing or conversion are not caught and reach the caller;
        /// TestEngineeringValue runs the same conversion but reports such input as
        /// AbsoluteOutOfRange instead.
        /// </summary>
        protected override void SetEngineeringValue(string engineeringValue)
        {
            if (HasValueTransformer())
            {
                double doubleValue = double.Parse(engineeringValue, NumberStyles.Float,
                                                  CultureInfo.CurrentCulture);
                // As in TestEngineeringValue, the raw double is rounded to the nearest integer,
                // halves to even, before it is stored.
                ulong ulongValue = Convert.ToUInt64(ValueTransformer.ToRawValue(
                    (doubleValue)));
                _parameter.Value = ulongValue;
            }
            else
            {
                ulong ulongValue = ConvertNumberFormatSpecificStringToValue(engineeringValue);
                _parameter.Value = ulongValue;
            }
        }

        private ulong ConvertBinaryStringToUInt64(string binaryString)
        {
            binaryString = binaryString.Replace(" ", string.Empty); //$NON-NLS-1$
            VerifyBinaryBitLength(binaryString);
            // Base-2 conversion throws on any character other than 0 or 1, and on more than 64
            // digits.
            return Convert.ToUInt64(binaryString, 2);
        }

        private ulong ConvertHexStringToUInt64(string hexString)
        {
            VerifyHexadecimalBitlength(hexString);
            // The hex value is turned into a minimal binary string and sent through the binary
            // path, so the binary bit-length check also applies; "1F" becomes 31, then "11111",
            // then 31.
            string binaryString = ConvertUInt64ToBinaryString(Convert.ToUInt64(hexString, 16));
            return ConvertBinaryStringToUInt64(binaryString);
        }

        private static string ConvertUInt64ToBinaryString(ulong valueToConvert)
        {
            string returnValue = string.Empty;
            // All 64 bits are emitted from the most significant end, so the loop never depends on
            // the configured bit length.
            for (int bitIdx = 63; bitIdx >= 0; bitIdx--)
            {
                String bitValue = ((valueToConvert >> bitIdx) & 0x1UL) == 0x01 ? "1" : "0"; //$NON-NLS-1$//$NON-NLS-2$
                returnValue += bitValue;
            }
            // Leading zeros are stripped but one digit always remains, so 0 gives "0" and 5 gives
            // "101".
            while ((returnValue.Length > 1) & (returnValue.Substring(0, 1) == "0")) //$NON-NLS-1$
            {
                returnValue = returnValue.Remove(0, 1);
            }
            return returnValue;
        }

        private string ConvertUInt64ToBinaryStringWithCorrectBitLength(ulong valueToConvert,
                                                                       bool formatWithSpaces)
        {
            string returnValue = null;
            // Only the low CalculateBitLength() bits are emitted; higher bits of the value are
            // ignored.
            for (int bitIdx = CalculateBitLength() - 1; bitIdx >= 0; bitIdx--)
            {
                String bitValue = ((valueToConvert >> bitIdx) & 0x1UL) == 0x01 ? "1" : "0"; //$NON-NLS-1$//$NON-NLS-2$
                // A space follows each bit whose index is a nonzero multiple of four, so groups
                // are counted from the low end; 6 bits of value 5 give "00 0101".
                if ((bitIdx % 4 == 0) & (bitIdx != 0) & formatWithSpaces)
                {
                    bitValue += " "; //$NON-NLS-1$
                }
                returnValue += bitValue;
            }
            return returnValue;
        }

        private string GetDisplayValueRange(int index)
        {
            string returnValue = string.Empty;
            // An index outside the range list yields an empty string.
            if (index < _parameter.ValueRangeConstraints.Count)
            {
                ulong min = _parameter.ValueRangeConstraints[index].Min;
                ulong max = _parameter.ValueRangeConstraints[index].Max;
                string name = _parameter.ValueRangeConstraints[index].Name;
                // Both bounds are formatted in the presenter's number system with the unit
                // appended; the invariant culture below affects only the template, since these
                // strings are already built.
                string minString = FormatValue(min) + GetUnitName();
                string maxString = FormatValue(max) + GetUnitName();
                string valueRangeText = typeof(NumericPresenter).FullName + ".ValueRangeFormat"; //$NON-NLS-1$
                string valueRangeFormat = DeviceModelInfrastructure.LanguageService.GetText(valueRangeText);
                returnValue += string.Format(CultureInfo.InvariantCulture,
                                             valueRangeFormat,
                                             minString,
                                             maxString);
                // The range's name follows the formatted bounds, formatted with the editing form
                // of FormatName.
                returnValue += FormatName(name, false);
            }
            return returnValue;
        }

        
    }
}
