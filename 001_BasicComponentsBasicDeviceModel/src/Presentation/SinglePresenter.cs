using System;
using System.Globalization;

using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// This presenter provides services in order to present a Single parameter.
    /// </summary>
    /// 
    /// \ingroup Doc_ConcretePresentationModel
    public class SinglePresenter
        : FloatPresenter,
            IPrimitiveItemReporter
    {
        private readonly SingleParameter _parameter;

        /// <summary>
        /// Creates a Presenter for a SingleParameter modelling the device.
        /// </summary>
        /// <param name="parameter">
        /// ModelItem that handles the Presenter.
        /// </param>
        public SinglePresenter(SingleParameter parameter)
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
        /// Gets the get input validation reg exp.
        /// </summary>
        public override string GetInputValidationRegExp
        {
            get
            {
                var sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // The decimal separator from the current culture is placed straight into the
                // pattern with a backslash escape. Anything after a space, such as a unit or a
                // name, is allowed but kept out of the value group.
                return @"(?<value>^(\-?\d+(\" + sep + @"\d+)?([eE]\-?\d+)?))(([ ][\w\W]*)?)$";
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
            float value;
            ItemState result;

            if (HasValueTransformer())
            {
                try
                {
                    // Parse the displayed engineering value
                    var displayedValue = double.Parse(testValue, NumberStyles.Float, CultureInfo.CurrentCulture);
                    // Convert the value with ValueTransformer to transform the engineering-value into the raw value
                    var valueForTest = ValueTransformer.ToRawValue(displayedValue);
                    // Convert the Value to set to Single
                    // A double beyond the float range becomes infinity rather than an exception,
                    // so it is the parameter's TestValue that judges it.
                    value = Convert.ToSingle(valueForTest, CultureInfo.CurrentCulture);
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
                    // Any parse failure, including text that carries a unit or a name suffix, is
                    // reported as OutOfRange instead of throwing.
                    value = Convert.ToSingle(testValue, CultureInfo.CurrentCulture);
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
        /// Returns a string array with all allowed value restrictions.
        /// If the array is not empty but includes only empty strings, then all values are allowed as inputs.
        /// </summary>
        /// <returns>
        /// Empty string array if there are no value restrictions.
        /// Each array element contains string presentation of restriction.
        /// </returns>
        protected override string[] FormatAllValueRestrictions()
        {
            int amountValueConstraints = _parameter.ValueConstraints.Count;
            int amountValueRanges = _parameter.ValueRangeConstraints.Count;
            int amountTotal = amountValueConstraints + amountValueRanges;

            string[] items = amountTotal > 0 ? new string[amountTotal] : new string[1];

            if (amountTotal > 0)
            {
                if (amountValueConstraints > 0)
                {
                    for (int index = 0; index < amountValueConstraints; index++)
                    {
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
            float defaultValue = _parameter.DefaultValue;

            return GetDisplayValue(defaultValue, false);
        }

        /// <summary>
        /// Returns the String-representation of the Item's DeviceReplicationValue.
        /// </summary>
        /// <returns>Device replication value of Item.</returns>
        protected override string FormatDeviceReplicationValue()
        {
            if (IsWriteOnlyPresenter() ||
                !IsDeviceReplicationValueAvailable())
            {
                return string.Empty;
            }

            float value = _parameter.DeviceReplicationValue;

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
            if ((_parameter.ValueConstraints.Count != 0) &&
                (_parameter.ValueRangeConstraints.Count == 0) &&
                !ignoreConstraintsCheck)
            {
                return string.Empty;
            }

            float value = _parameter.AbsoluteMaximum;
            string result = GetDisplayValue(value, false);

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

            float value = _parameter.AbsoluteMinimum;
            string result = GetDisplayValue(value, false);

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

            float value = _parameter.Value;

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

            float value = _parameter.Value;

            return GetDisplayValue(value, false);
        }

        /// <summary>
        /// Formats the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="ignoreTransformer">if set to <c>true</c> the IRT value transformer gets completely ignored for the formatting of the value (= should stay in raw value).</param>
        /// <returns>Formatted value.</returns>
        protected string FormatValue(float value, bool ignoreTransformer = false)
        {
            string result;

            // IsValidConversion is checked so that the transformer is only applied when the
            // float-to-double conversion succeeds, and the raw format is used otherwise.
            if (HasValueTransformer() && IsValidConversion(value) && !ignoreTransformer)
            {
                double convertedValue = Convert.ToDouble(value);
                convertedValue = ValueTransformer.ToEngineeringValue(convertedValue);
                result = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), convertedValue);
                result = NumericPresenter.NormalizeFloat(result);
            }
            else
            {
                result = string.Format(CultureInfo.CurrentCulture, GetFormatCode(NumberSystem), value);
                result = NumericPresenter.NormalizeFloat(result);
            }

            return result;
        }

        /// <summary>
        /// Returns a brief information as hint about the item.
        /// </summary>
        /// <returns>String representation of help value.</returns>
        protected override string FormatValueHelpText()
        {
            // Unlike the integer presenter, an unavailable value gives empty help text before the
            // value is read.
            if (!IsValueAvailable())
            {
                return string.Empty;
            }

            string result;

            if (HasValueTransformer())
            {
                double val = ValueTransformer.ToEngineeringValue(_parameter.Value);
                string labelKey = typeof(NumericPresenter).FullName + ".FloatHelpFormat";
                string textFormat = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey);
                // The extra CultureInfo argument is only used if the localised format refers to
                // placeholder {1}.
                result = string.Format(
                    CultureInfo.CurrentCulture,
                    textFormat,
                    val,
                    CultureInfo.CurrentCulture) + GetUnitName();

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
            IDiscreteValue[] values = new IDiscreteValue[amountValueConstraints];

            if (amountValueConstraints > 0)
            {
                for (int index = 0; index < amountValueConstraints; index++)
                {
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
        protected string GetDisplayValue(float value, bool editable)
        {
            string result = string.Empty;

            bool valueStored = false;

            if (_parameter.ValueConstraints.Count > 0)
            {
                for (int index = 0; index < _parameter.ValueConstraints.Count; index++)
                {
                    NamedSingleDiscreteValue item = _parameter.ValueConstraints[index];

                    // Exact float equality, so a value that differs only by rounding will not
                    // match its discrete name.
                    if (item.Value == value)
                    {
                        valueStored = true;
                        result += FormatName(item.Name, !editable);
                        break;
                    }
                }
            }

            if ((_parameter.ValueRangeConstraints.Count > 0) && !valueStored)
            {
                for (int index = 0; index < _parameter.ValueRangeConstraints.Count; index++)
                {
                    NamedSingleValueRange item = _parameter.ValueRangeConstraints[index];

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
                // Unlike the integer presenter, the unit is always added here, whatever the number
                // system.
                result = GetUnitName() + result;
                result = FormatValue(value) + result;
            }

            return result;
        }

        /// <summary>
        /// Sets the engineering value.
        /// </summary>
        /// <param name="engineeringValue">String of value in engineering format (e.g. a text from the discrete-value lists).</param>
        protected override void SetEngineeringValue(string engineeringValue)
        {
            if (HasValueTransformer())
            {
                // Parse the displayed engineering value
                var displayedValue = double.Parse(engineeringValue, NumberStyles.Float, CultureInfo.CurrentCulture);
                // Convert the value with ValueTransformer to transform the engineering-value into the raw value
                var valueToSet = Convert.ToSingle(ValueTransformer.ToRawValue(displayedValue), CultureInfo.CurrentCulture);
                // Set desired value
                _parameter.Value = valueToSet;
                return;
            }

            // No number-system handling: the float is parsed as decimal in the current culture,
            // and failures throw to the caller.
            float value = Convert.ToSingle(engineeringValue, CultureInfo.CurrentCulture);
            _parameter.Value = value;
        }

        #region Other methods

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

            if (index < _parameter.ValueRangeConstraints.Count)
            {
                float min = _parameter.ValueRangeConstraints[index].Min;
                float max = _parameter.ValueRangeConstraints[index].Max;
                string name = _parameter.ValueRangeConstraints[index].Name;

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
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value is valid; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsValidConversion(float value)
        {
            // Conversion from float to double widens the value, so this check does not reject any
            // value in practice.
            try
            {
                Convert.ToDouble(value);
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        #endregion
    }
}
