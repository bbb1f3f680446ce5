using System;
using System.Globalization;

using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// This presenter provides services in order to present a string parameter.
    /// </summary>
    /// 
    /// \ingroup Doc_ConcretePresentationModel
    public class StringPresenter
        : PrimitivePresenter,
            IPrimitiveItemReporter
    {
        private readonly StringParameter _parameter;

        /// <summary>
        /// Creates a Presenter for a StringParameter modelling the device.
        /// </summary>
        /// <param name="parameter">
        /// ModelItem that handles the Presenter.
        /// </param>
        public StringPresenter(StringParameter parameter)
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
                return EditorType.Edit;
            }
        }

        /// <overloads>
        /// Provides access to different input validation RegExps for using them to validate strings before manipulating the value of this presenter.
        /// </overloads>
        /// <summary>
        /// Gets the RegExp to validate string input; a RegEx which will be used for editing.
        /// </summary>
        /// <returns>RegExp to be used as ValidationExpression of a validation control.</returns>
        public override string GetInputValidationRegExp
        {
            get
            {
                string regEx = string.Empty;

                // Length is placed straight into the pattern as the maximum character count. ASCII
                // allows characters 0 to 127 and extended ASCII 0 to 255.
                switch (_parameter.StringEncoding)
                {
                    case ParameterStringEncoding.ASCII:
                        regEx = @"(?<value>^([\x00-\x7F]){0," + _parameter.Length + @"}$)";
                        break;
                    case ParameterStringEncoding.ExtendedASCII:
                        regEx = @"(?<value>^([\x00-\xFF]){0," + _parameter.Length + @"}$)";
                        break;
                    case ParameterStringEncoding.UTF16:
                        // UTF16 and UTF32 throw, so callers must not ask for a pattern for these
                        // encodings.
                        throw new NotImplementedException("Implement RegEx for UTF16.");
                    case ParameterStringEncoding.UTF32:
                        throw new NotImplementedException("Implement RegEx for UTF32.");
                    case ParameterStringEncoding.UTF8:
                        // For UTF8 this character class accepts any UTF-16 code unit and counts
                        // characters, not bytes.
                        regEx = @"(?<value>^([\u0000-\uFFFF]){0," + _parameter.Length + @"}$)";
                        break;
                }

                return regEx;
            }
        }

        /// <summary>
        /// Gets an Item-specific object called Reporter of specified Type.
        /// </summary>
        /// <returns>
        /// A reporter object for a primitive item.
        /// </returns>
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
        /// Gets the value of an Item.
        /// </summary>
        /// <value>Current value of the underlying parameter as String.</value>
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
            // The text is passed on unchanged. The parameter does all validation, including length
            // and encoding.
            return TestItemState(_parameter.Active, _parameter.TestValue(testValue));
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
            // One empty string means no restriction on input.
            return new[] { string.Empty };
        }

        /// <summary>
        /// Returns the formatted string for DefaultValue.
        /// </summary>
        /// <returns>
        /// String presentation of the default value of the underlying parameter.
        /// </returns>
        protected override string FormatDefaultValue()
        {
            string defaultValue = _parameter.DefaultValue;

            return defaultValue;
        }

        /// <summary>
        /// Returns a string that represents the highest possible value.
        /// </summary>
        /// <param name="ignoreConstraintsCheck">
        /// Ignore constraints check in order to always return a valid result. This is necessary for String.Format Method.
        /// </param>
        /// <returns>
        /// Help text with the maximum length of the string.
        /// </returns>
        protected override string FormatMaximumValue(bool ignoreConstraintsCheck)
        {
            // The maximum is reported as a length help text instead of a value, so
            // ignoreConstraintsCheck plays no part.
            return FormatStringHelpText(_parameter.Length);
        }

        /// <summary>
        /// Returns a string that represents the lowest possible value.
        /// </summary>
        /// <param name="ignoreConstraintsCheck">
        /// Ignore constraints check in order to always return a valid result. This is necessary for String.Format Method.
        /// </param>
        /// <returns>
        /// Help text with the minimum length of the string.
        /// </returns>
        protected override string FormatMinimumValue(bool ignoreConstraintsCheck)
        {
            // The minimum is always shown as a length of 0.
            return FormatStringHelpText(0);
        }

        /// <summary>
        /// Returns the formatted string for Value.
        /// </summary>
        /// <returns>
        /// String presentation of the value of the underlying parameter.
        /// </returns>
        protected override string FormatValue()
        {
            if (IsWriteOnlyPresenter() ||
                !IsValueAvailable())
            {
                return string.Empty;
            }

            string value = _parameter.Value;

            return value;
        }

        /// <summary>
        /// Returns the value to display.
        /// </summary>
        /// <returns>
        /// String presentation of the value of the underlying parameter.
        /// </returns>
        protected override string FormatDisplayValue()
        {
            // Display and edit text are the same for strings, because no names or units are
            // applied.
            return FormatValue();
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

            string value = _parameter.DeviceReplicationValue;

            return value;
        }

        /// <summary>
        /// Returns a brief information as hint about the item.
        /// </summary>
        /// <returns>Always an empty string.</returns>
        protected override string FormatValueHelpText()
        {
            return string.Empty;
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
            // For String presentation no value restrictions are supported.
            // (e.g. Value and DisplayValue are not allowed to be different for string presenter because of handling / conversion of values for RT editor)
            return new IDiscreteValue[0];
        }

        /// <summary>
        /// Sets the engineering value.
        /// </summary>
        /// <param name="engineeringValue">String of value in engineering format.</param>
        protected override void SetEngineeringValue(string engineeringValue)
        {
            // Stored as entered. No trimming or encoding check is done here.
            _parameter.Value = engineeringValue;
        }

        #region Other methods

        /// <summary>
        /// Formats the string help text.
        /// </summary>
        /// <param name="amountOfBytes">
        /// The amount of bytes to insert in the text.
        /// </param>
        /// <returns>
        /// The formatted string help text.
        /// </returns>
        private string FormatStringHelpText(uint amountOfBytes)
        {
            ParameterStringEncoding encoding = _parameter.StringEncoding;
            string labelKey;
            string text;

            // Any encoding other than the three UTF forms falls back to the ASCII label, including
            // extended ASCII.
            if (encoding == ParameterStringEncoding.UTF8)
            {
                labelKey = typeof(StringPresenter).FullName + ".UTF8";
            }
            else if (encoding == ParameterStringEncoding.UTF16)
            {
                labelKey = typeof(StringPresenter).FullName + ".UTF16";
            }
            else if (encoding == ParameterStringEncoding.UTF32)
            {
                labelKey = typeof(StringPresenter).FullName + ".UTF32";
            }
            else
            {
                // ASCII is the default for all other encodings
                labelKey = typeof(StringPresenter).FullName + ".ASCII";
            }

            text = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey);
            string labelKey2 = typeof(StringPresenter).FullName + ".StringLengthHelp";
            string text2 = this.DeviceModelInfrastructure.LanguageService.GetText(labelKey2);

            // Placeholder 0 gets the length and placeholder 1 gets the encoding label, and the
            // localised format decides the order.
            return string.Format(CultureInfo.CurrentCulture, text2, amountOfBytes, text);
        }

        #endregion
    }
}
