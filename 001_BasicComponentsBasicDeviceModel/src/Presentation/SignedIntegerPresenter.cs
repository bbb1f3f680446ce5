using System;
using System.Globalization;

using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// This presenter provides services in order to present a SignedInteger parameter.
    /// </summary>
    /// 
    /// \ingroup Doc_ConcretePresentationModel
    public class SignedIntegerPresenter
        : IntegerPresenter,
            IPrimitiveItemReporter
    {
        /// <summary>
        /// Kept as the concrete type so value, limits and constraint lists can be read without
        /// casting the base parameter.
        /// </summary>
        private readonly SignedIntegerParameter _parameter;

        /// <summary>
        /// Creates a Presenter for a SignedIntegerParameter modelling the device.
        /// </summary>
        /// <param name="parameter">
        /// ModelItem that handles the Presenter.
        /// </param>
        public SignedIntegerPresenter(SignedIntegerParameter parameter)
            : base(parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Returns the editor type to use for this parameter.
        /// </summary>
        /// <value>
        /// The editor type of the parameter.
        /// </value>
        public override EditorType EditorType
        {
            get
            {
                EditorType type = EditorType.Edit;

                // Discrete values only give a fixed drop-down, ranges only give free text, and
                // both together give a drop-down that also takes typed input. With neither list
                // the default Edit stays.
                if ((_parameter.ValueConstraints.Count > 0) &&
                    (_parameter.ValueRangeConstraints.Count == 0))
                {
                    type = EditorType.Combobox;
                }
                else if ((_parameter.ValueConstraints.Count == 0) &&
                    (_parameter.ValueRangeConstraints.Count > 0))
                {
                    type = EditorType.Edit;
                }
                else if ((_parameter.ValueConstraints.Count > 0) &&
                    (_parameter.ValueRangeConstraints.Count > 0))
                {
                    type = EditorType.ComboboxEditable;
                }

                return type;
            }
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        public SignedIntegerParameter Parameter
        {
            get
            {
                return _parameter;
            }
        }

        /// <summary>
        /// Gets an Item-specific object called Reporter of specified Type.
        /// </summary>
        /// <value>
        /// A reporter object for a primitive item.
        /// </value>
        public override IPrimitiveItemReporter Reporter
        {
            get
            {
                return this;
            }
        }

        /// <overloads>
        /// Uses "Get" + typeof(T).Name.
        /// Be sure to create a get-method for each type T,
        /// which is specified in the IRDescription of the device.
        /// </overloads>
        /// <summary>
        /// Gets the value of an Item for reporting purpose.
        /// </summary>
        /// <value>
        /// Current value of the underlying parameter as String.
        /// </value>
        public string ReportValue
        {
            get
            {
                return FormatValue();
            }
        }

        /// <summary>
        /// Tests the specified string is valid.
        /// </summary>
        /// <param name="testValue">
        /// String to test.
        /// </param>
        /// <returns>
        /// <see cref="BasicComponents.BasicDeviceModel.Presentation.ItemState"/>
        /// of the specified string after testing it with the underlying parameter.
        /// </returns>
        /// 
        /// \ingroup Doc_ConcretePresentationModel
        protected internal override ItemState TestEngineeringValue(string testValue)
        {
            long value;
            ItemState result;

            // With a transformer the user types an engineering value as a double in the current
            // culture, so it has to go back to the raw value before the parameter can test it.
            if (HasValueTransformer())
            {
                try
                {
                    // Parse the displayed engineering value
                    var displayedValue = double.Parse(testValue, NumberStyles.Float, CultureInfo.CurrentCulture);
                    // Convert the value with ValueTransformer to transform the engineering-value into the raw value
                    var valueForTest = ValueTransformer.ToRawValue(displayedValue);
                    // Convert the Value to set to Int64
                    // Convert.ToInt64 rounds the transformed double to the nearest integer, with
                    // midpoints to even. A double beyond the Int64 range throws and is reported as
                    // OutOfRange.
                    value = Convert.ToInt64(valueForTest);

                    result = TestItemState(_parameter.Active, _parameter.TestValue(value));
                }
                catch (Exception)
                {
                    result = TestItemState(_parameter.Active, ParameterState.OutOfRange);
                }
            }
            else
            {
                try
                {
                    // Every parse or conversion failure, including unsupported number systems,
                    // ends up in the catch below and is reported as OutOfRange.
                    value = ConvertNumberFormatSpecificStringToValue(testValue);
                    result = TestItemState(_parameter.Active, _parameter.TestValue(value));
                }
                catch (Exception)
                {
                    result = TestItemState(_parameter.Active, ParameterState.OutOfRange);
                }
            }

            return result;
        }

        /// <summary>
        /// Convert the string with Presentation specific number-system specifics (e.g. Hex = 0x fefe, Binary = 0b1010) to value.
        /// </summary>
        /// <param name="valueToConvert">String to convert to integer.</param>
        /// <returns>Converted value.</returns>
        protected long ConvertNumberFormatSpecificStringToValue(string valueToConvert)
        {
            long value;

            // The text is read in the presenter's current number system, so the same string can
            // stand for different values when the system changes.
            switch (NumberSystem)
            {
                case NumberSystem.Binary:
                    {
                        value = ConvertBinaryStringToInt64(valueToConvert);
                        break;
                    }
                case NumberSystem.Octal:
                    {
                        // Octal and Custom throw here. TestEngineeringValue turns that into
                        // OutOfRange, while SetEngineeringValue lets it propagate.
                        throw new NotImplementedException();
                    }
                case NumberSystem.Hexadecimal:
                    {
                        value = ConvertHexStringToInt64(valueToConvert);
                        break;
                    }
                case NumberSystem.Custom:
                    {
                        throw new NotImplementedException();
                    }
                case NumberSystem.Decimal:
                default:
                    {
                        // Decimal and any number system not listed above fall back to a plain
                        // signed parse in the current culture.
                        value = Convert.ToInt64(valueToConvert, CultureInfo.CurrentCulture);
                        break;
                    }
            }

            return value;
        }

        /// <summary>
        /// Returns a string array with all allowed value restrictions.
        /// If the array is not empty but includes only empty strings, then all values are allowed as inputs.
        /// </summary>
        /// <returns>Empty string array if there are no value restrictions. Each array element contains string presentation of restriction.</returns>
        protected override string[] FormatAllValueRestrictions()
        {
            int amountValueConstraints = _parameter.ValueConstraints.Count;
            int amountValueRanges = _parameter.ValueRangeConstraints.Count;
            int amountTotal = amountValueConstraints + amountValueRanges;

            // Without any constraints the array still holds one element, the overall Min/Max range
            // text, so callers never receive an empty array.
            string[] items = amountTotal > 0 ? new string[amountTotal] : new string[1];

            if (amountTotal > 0)
            {
                if (amountValueConstraints > 0)
                {
                    for (int index = 0; index < amountValueConstraints; index++)
                    {
                        // Discrete values come first and range texts follow them at offset
                        // amountValueConstraints. With 2 values and 1 range, the range lands at
                        // index 2.
                        items[index] = GetDisplayValue(_parameter.ValueConstraints[index].Value, true);
                    }
                }

                if (amountValueRanges > 0)
                {
                    for (int index = 0; index < amountValueRanges; index++)
                    {
                        items[amountValueConstraints + index] = GetDisplayValueRange(index);
                    }
                }
            }
            else
            {
                string labelKey = typeof(NumericPresenter).FullName + ".ValueRangeFormat";
                string textFormat = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey);
                // InvariantCulture only affects the layout of the format string itself. MinValue
                // and MaxValue are inserted as they are.
                items[0] = string.Format(
                    CultureInfo.InvariantCulture,
                    textFormat,
                    MinValue,
                    MaxValue);
            }

            return items;
        }

        /// <summary>
        /// Returns the formatted string for DefaultValue.
        /// </summary>
        /// <returns>String presentation of the default value of the underlying parameter.</returns>
        protected override string FormatDefaultValue()
        {
            long defaultValue = _parameter.DefaultValue;

            return GetDisplayValue(defaultValue, false);
        }

        /// <summary>
        /// Returns the String-representation of the Item's DeviceReplicationValue.
        /// </summary>
        /// <returns>Device replication value of Item.</returns>
        protected override string FormatDeviceReplicationValue()
        {
            // A write-only presenter or a missing replication value gives an empty string, so the
            // parameter is never read.
            if (IsWriteOnlyPresenter() ||
                !IsDeviceReplicationValueAvailable())
            {
                return string.Empty;
            }

            long value = _parameter.DeviceReplicationValue;

            return GetDisplayValue(value, false);
        }

        /// <summary>
        /// Returns a string that represents the highest possible value.
        /// </summary>
        /// <param name="ignoreConstraintsCheck">
        /// Ignore constraints check in order to always return a valid result. This is necessary for String.Format Method.
        /// </param> 
        /// <returns>String representation of value.</returns>
        protected override string FormatMaximumValue(bool ignoreConstraintsCheck)
        {
            // A pure discrete-value list has no meaningful maximum. The empty string is skipped
            // only when the caller needs a value for string.Format.
            if ((_parameter.ValueConstraints.Count != 0) &&
                (_parameter.ValueRangeConstraints.Count == 0) &&
                !ignoreConstraintsCheck)
            {
                return string.Empty;
            }

            long value = _parameter.AbsoluteMaximum;
            string result = GetDisplayValue(value, false);

            // With several ranges the absolute maximum spans gaps between them, so a marker is
            // added to show it is not one continuous bound.
            if (_parameter.ValueRangeConstraints.Count > 1)
            {
                result = AddMaximumPrefix(result);
            }

            return result;
        }

        /// <summary>
        /// Returns a string that represents the lowest possible value.
        /// </summary>
        /// <param name="ignoreConstraintsCheck">
        /// Ignore constraints check in order to always return a valid result. This is necessary for String.Format Method.
        /// </param>
        /// <returns>String representation of value.</returns>
        protected override string FormatMinimumValue(bool ignoreConstraintsCheck)
        {
            if ((_parameter.ValueConstraints.Count != 0) &&
                (_parameter.ValueRangeConstraints.Count == 0) &&
                !ignoreConstraintsCheck)
            {
                return string.Empty;
            }

            long value = _parameter.AbsoluteMinimum;
            string result = GetDisplayValue(value, false);

            // Same reasoning as the maximum: with more than one range the absolute minimum gets a
            // marker.
            if (_parameter.ValueRangeConstraints.Count > 1)
            {
                result = AddMinimumPostfix(result);
            }

            return result;
        }

        /// <summary>
        /// Returns the formatted string for Value.
        /// </summary>
        /// <returns>String presentation of the value of the underlying parameter.</returns>
        protected override string FormatValue()
        {
            if (IsWriteOnlyPresenter() ||
                !IsValueAvailable())
            {
                return string.Empty;
            }

            long value = _parameter.Value;

            // Editable form, so the number is always included even when the value has a name.
            return GetDisplayValue(value, true);
        }

        /// <summary>
        /// Returns value to display.
        /// </summary>
        /// <returns>String presentation of the display value of the underlying parameter.</returns>
        protected override string FormatDisplayValue()
        {
            if (IsWriteOnlyPresenter() ||
                !IsValueAvailable())
            {
                return string.Empty;
            }

            long value = _parameter.Value;

            // Display form, so a named value shows only its name and no number.
            return GetDisplayValue(value, false);
        }

        /// <summary>
        /// Formats the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="ignoreTransformer">if set to <c>true</c> [ignore transformer].</param>
        /// <returns>Formatted value.</returns>
        protected string FormatValue(long value, bool ignoreTransformer = false)
        {
            string result;

            // Binary and hex take priority over the transformer and always show raw bits, even
            // when a transformer exists.
            if (NumberSystem == NumberSystem.Binary)
            {
                result = ConvertInt64ToBinaryString(value, true);
                result = AppendBinPostfix(result);
            }
            else if (NumberSystem == NumberSystem.Octal)
            {
                throw new NotImplementedException();
            }
            else if (NumberSystem == NumberSystem.Hexadecimal)
            {
                // Taking the bits from the bit-length-limited binary string makes negative values
                // appear as two's complement of that width, not of 64 bits.
                string numberAsBits = ConvertInt64ToBinaryString(value, false);
                ulong valueReadyToFormatAsUnsigned = Convert.ToUInt64(numberAsBits, 2);
                // Pads with leading zeros to one digit per 4 bits. A 16-bit length gives "{0:X4}",
                // so -1 shows as FFFF.
                int amountOfHexSigns = (CalculateBitLength()/4);
                string hexFormattingCode = "{0:X" + amountOfHexSigns + "}";
                result = string.Format(CultureInfo.CurrentCulture, hexFormattingCode, valueReadyToFormatAsUnsigned);
                result = AppendHexPostfix(result);
            }
            else if (HasValueTransformer() && !ignoreTransformer)
            {
                double convertedValue = ValueTransformer.ToEngineeringValue(value);
                result = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), convertedValue);
                result = NumericPresenter.NormalizeFloat(result);
            }
            else if (NumberSystemHelper.IsDecimalWithPrecision(NumberSystem))
            {
                // A decimal-with-precision system still formats the raw integer through the
                // precision format code and then normalises it like a float.
                result = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), value);
                result = NumericPresenter.NormalizeFloat(result);
            }
            else
            {
                result = string.Format(CultureInfo.CurrentCulture, "{0}", value);
            }

            return result;
        }

        /// <summary>
        /// Returns a brief information as hint about the item.
        /// </summary>
        /// <returns>String representation of help value.</returns>
        protected override string FormatValueHelpText()
        {
            string result;

            if (HasValueTransformer())
            {
                // The help text uses the engineering value with the float help format and then
                // adds the unit. It does not look at constraint names.
                double displayedValue = ValueTransformer.ToEngineeringValue(_parameter.Value);
                string labelKey = typeof(NumericPresenter).FullName + ".FloatHelpFormat";
                string textFormat = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey);
                result = string.Format(CultureInfo.CurrentCulture, textFormat, displayedValue) + GetUnitName();
                result = NumericPresenter.NormalizeFloat(result);
            }
            else
            {
                result = GetDisplayValue(_parameter.Value, true);
            }

            return result;
        }

        /// <summary>
        /// Returns a Handle to the value restrictions.
        /// The Handle specifies whether value can only chosen between allowed values
        /// or manually typed into an editable item. If value restrictions are existing, but empty
        /// or Item is readonly, then ValueRestrictionsHandle is DropDownList.
        /// </summary>
        /// <returns>
        /// Array of all displayed and values to set.
        /// </returns>
        protected override IDiscreteValue[] FormatValueRestrictions()
        {
            int amountValueConstraints = _parameter.ValueConstraints.Count;
            // Only discrete values become selectable entries. Ranges are left out of this list.
            IDiscreteValue[] values = new IDiscreteValue[amountValueConstraints];

            if (amountValueConstraints > 0)
            {
                for (int index = 0; index < amountValueConstraints; index++)
                {
                    // Each entry holds the editable text (number plus name) and the display text
                    // (name only), both built from the same raw value.
                    values[index] = new DiscreteValue(
                        GetDisplayValue(_parameter.ValueConstraints[index].Value, true),
                        GetDisplayValue(_parameter.ValueConstraints[index].Value, false));
                }
            }

            return values;
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="editable">Set to true to get value to set it in editable item.</param>
        /// <returns>A string presentation of the parameter's value.</returns>
        protected string GetDisplayValue(long value, bool editable)
        {
            string result = string.Empty;

            bool valueStored = false;

            // The first discrete value that matches exactly wins and the range check is skipped. A
            // value that appears twice takes the first name.
            if (_parameter.ValueConstraints.Count > 0)
            {
                for (int index = 0; index < _parameter.ValueConstraints.Count; index++)
                {
                    NamedSignedIntegerDiscreteValue item = _parameter.ValueConstraints[index];

                    if (item.Value == value)
                    {
                        valueStored = true;

                        result += FormatName(item.Name, !editable);
                        break;
                    }
                }
            }

            // Ranges are only checked when no discrete value matched. When ranges overlap, the
            // first matching range names the value.
            if ((_parameter.ValueRangeConstraints.Count > 0) && !valueStored)
            {
                for (int index = 0; index < _parameter.ValueRangeConstraints.Count; index++)
                {
                    NamedSignedIntegerValueRange item = _parameter.ValueRangeConstraints[index];

                    if ((item.Min <= value) && (item.Max >= value))
                    {
                        result += FormatName(item.Name, !editable);
                        break;
                    }
                }
            }

            // Always show value if item to use for editing.
            if (string.IsNullOrEmpty(result) | editable)
            {
                // Units are only shown for decimal systems, so binary and hex strings carry no
                // unit.
                if (NumberSystemHelper.IsAnyDecimal(NumberSystem))
                {
                    result = GetUnitName() + result;
                }

                // Final layout is number, unit, then name. The name part is empty when nothing
                // matched.
                result = FormatValue(value) + result;
            }

            return result;
        }

        /// <summary>
        /// Sets the engineering value.
        /// </summary>
        /// <param name="engineeringValue">String of value in engineering format (e.g. 0x1234 for hex editor or a text from the discrete-value lists).</param>
        protected override void SetEngineeringValue(string engineeringValue)
        {
            // The transformer path bypasses the number system, so hex or binary input is not
            // accepted here. A parse or overflow failure throws to the caller.
            if (HasValueTransformer())
            {
                // Parse the displayed engineering value
                var displayedValue = double.Parse(engineeringValue, NumberStyles.Float, CultureInfo.CurrentCulture);
                // Convert the value with ValueTransformer to transform the engineering-value into the raw value
                var valueToSet = Convert.ToInt64(ValueTransformer.ToRawValue(displayedValue));
                // Set desired value
                _parameter.Value = valueToSet;
                return;
            }

            long value = ConvertNumberFormatSpecificStringToValue(engineeringValue);
            _parameter.Value = value; // set value
        }

        #region Other methods

        /// <summary>
        /// Converts the binary string to int64.
        /// </summary>
        /// <param name="binaryString">
        /// The binary formatted string (e.g. with space after each 4 chars; ex.: 1111 0000).
        /// </param>
        /// <returns>
        /// Value of the binary string.
        /// </returns>
        private long ConvertBinaryStringToInt64(string binaryString)
        {
            // Spaces are removed first so that the grouped output of ConvertInt64ToBinaryString
            // can be parsed back.
            binaryString = binaryString.Replace(" ", string.Empty);

            VerifyBinaryBitLength(binaryString);

            // After padding to the bit length, the first character is that width's sign bit, which
            // NormalizeBinaryInt64String extends to 64 bits.
            binaryString = FillBinaryStringWithZeroUpToBitLength(binaryString);

            return Convert.ToInt64(NormalizeBinaryInt64String(binaryString), 2);
        }

        /// <summary>
        /// Converts the hexadecimal string to int64.
        /// </summary>
        /// <param name="hexString">
        /// The hexadecimal formatted string (ex.: FFFFF0).
        /// </param>
        /// <returns>
        /// Value of the hexadecimal string.
        /// </returns>
        private long ConvertHexStringToInt64(string hexString)
        {
            VerifyHexadecimalBitlength(hexString);

            // The hex text is parsed as 64 bits, then reread as binary so that values at the
            // parameter width are sign-extended.
            string binaryString = Convert.ToString(Convert.ToInt64(hexString, 16), 2);
            return ConvertBinaryStringToInt64(binaryString);
        }

        /// <summary>
        /// Converts the value to binary string.
        /// </summary>
        /// <param name="valueToConvert">
        /// The value to convert.
        /// </param>
        /// <param name="formatWithSpaces">
        /// Set to <c>true</c> to format string with spaces after each 4 chars (ex.: 1111 0000).
        /// </param>
        /// <returns>
        /// Binary string of the value.
        /// </returns>
        private string ConvertInt64ToBinaryString(long valueToConvert, bool formatWithSpaces)
        {
            string result = null;

            // Convert value to binary and remove unused bits
            for (int index = CalculateBitLength() - 1; index >= 0; index--)
            {
                // The arithmetic shift keeps the sign, so only the lowest CalculateBitLength bits
                // are emitted, from the most significant down.
                string bit = (((valueToConvert >> index) & 1) == 1) ? "1" : "0";

                // A space goes after every group of four bits except the last one. With 8 bits, -1
                // becomes "1111 1111".
                if (((index % 4) == 0) && (index != 0) && formatWithSpaces)
                {
                    bit += " ";
                }

                result = result + bit;
            }

            return result;
        }

        /// <summary>
        /// Gets the display name for value range constraint item.
        /// </summary>
        /// <param name="index">
        /// The index of the item in the list.
        /// </param>
        /// <returns>
        /// A string presentation of the value range constraint.
        /// </returns>
        private string GetDisplayValueRange(int index)
        {
            string result = string.Empty;

            // An index out of range gives an empty string instead of throwing.
            if (index < _parameter.ValueRangeConstraints.Count)
            {
                long min = _parameter.ValueRangeConstraints[index].Min;
                long max = _parameter.ValueRangeConstraints[index].Max;
                string name = _parameter.ValueRangeConstraints[index].Name;

                // Range bounds go through FormatValue, so they appear in engineering units when
                // there is a transformer, and the unit is added to each bound.
                string minValue = FormatValue(min) + GetUnitName();
                string maxValue = FormatValue(max) + GetUnitName();

                string labelKey = typeof(NumericPresenter).FullName + ".ValueRangeFormat";
                string textFormat = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey);
                result += string.Format(
                    CultureInfo.InvariantCulture,
                    textFormat,
                    minValue,
                    maxValue);

                result += FormatName(name, false);
            }

            return result;
        }

        /// <summary>
        /// Normalizes the binary int64 string.
        /// </summary>
        /// <param name="integerToNormalize">
        /// String containing the value of a signed integer to normalize.
        /// </param>
        /// <returns>
        /// Normalizes the sign of the <paramref name="integerToNormalize"/>.
        /// </returns>
        private static string NormalizeBinaryInt64String(string integerToNormalize)
        {
            // Sign extension: the leftmost bit is repeated until there are 64 characters. So
            // "1110" at width 4 becomes a long of -2.
            string signBit = integerToNormalize.Substring(0, 1);

            while (integerToNormalize.Length < 64)
            {
                integerToNormalize = integerToNormalize.Insert(0, signBit);
            }

            return integerToNormalize;
        }

        #endregion
    }
}
