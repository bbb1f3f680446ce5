using System.Globalization;
using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// Base class of the numeric presenters: number system, value transformer, unit and names.
    /// </summary>
    public abstract class NumericPresenter : PrimitivePresenter
    {
        private const string MaximumPrefix = "...";

        private const string MinimumPostfix = "...";

        protected NumericPresenter(NumericParameter parameter)
            : base(parameter)
        {
        }

        /// <summary>
        /// The number system values are formatted and parsed in; Decimal by default.
        /// </summary>
        public NumberSystem NumberSystem { get; set; }

        /// <summary>
        /// Converts raw values to engineering values and back; none by default.
        /// </summary>
        public IValueTransformer ValueTransformer { get; set; }

        /// <summary>
        /// The unit shown after decimal values (e.g. "mm"); none by default.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Drops the minus sign of a formatted number that is zero ("-0.00" becomes "0.00");
        /// text after the number, such as a unit, stays.
        /// </summary>
        public static string NormalizeFloat(string value)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            if (string.IsNullOrEmpty(value) || !value.StartsWith(format.NegativeSign))
            {
                return value;
            }
            string number = value.Substring(format.NegativeSign.Length);
            bool hasDigit = false;
            for (int index = 0; index < number.Length; index++)
            {
                char character = number[index];
                if (character == '0')
                {
                    hasDigit = true;
                }
                else if (char.IsDigit(character))
                {
                    return value;
                }
                else if (string.CompareOrdinal(number, index, format.NumberDecimalSeparator, 0, format.NumberDecimalSeparator.Length) != 0)
                {
                    break;
                }
            }
            return hasDigit ? number : value;
        }

        /// <summary>
        /// The composite format for a value: "{0:Fn}" for n decimal places, else "{0}".
        /// </summary>
        protected static string GetFormatCode(NumberSystem numberSystem)
        {
            if (NumberSystemHelper.IsDecimalWithPrecision(numberSystem))
            {
                int precision = numberSystem - NumberSystem.DecimalPrecision1 + 1;
                return "{0:F" + precision.ToString(CultureInfo.InvariantCulture) + "}";
            }
            return "{0}";
        }

        protected bool HasValueTransformer()
        {
            return ValueTransformer != null;
        }

        /// <summary>
        /// The unit with a leading space, or empty without unit.
        /// </summary>
        protected string GetUnitName()
        {
            return string.IsNullOrEmpty(Unit) ? string.Empty : " " + Unit;
        }

        /// <summary>
        /// The name of a constraint: alone when <paramref name="nameOnly"/>, else " (name)" to
        /// follow the number; empty without name.
        /// </summary>
        protected static string FormatName(string name, bool nameOnly)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            return nameOnly ? name : " (" + name + ")";
        }

        /// <summary>
        /// Marks a maximum that spans several ranges ("...100").
        /// </summary>
        protected static string AddMaximumPrefix(string value)
        {
            return MaximumPrefix + value;
        }

        /// <summary>
        /// Marks a minimum that spans several ranges ("0...").
        /// </summary>
        protected static string AddMinimumPostfix(string value)
        {
            return value + MinimumPostfix;
        }
    }
}
