namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// The editor a user interface shows for a presenter. The second set of names stands for the
    /// same editors: Auto = free text, Fixed = drop-down list, Combined = editable drop-down.
    /// </summary>
    public enum EditorType
    {
        Edit,
        Combobox,
        ComboboxEditable,
        Auto = Edit,
        Fixed = Combobox,
        Combined = ComboboxEditable
    }

    /// <summary>
    /// The state of an item value as shown to the user.
    /// </summary>
    public enum ItemState
    {
        Ok,
        Modified,
        OutOfRange,
        AbsoluteOutOfRange,
        /// <summary>The parameter is inactive; its value is not checked.</summary>
        Inactive
    }

    /// <summary>
    /// The number system a numeric presenter formats and parses values in.
    /// </summary>
    public enum NumberSystem
    {
        Decimal,
        Binary,
        Octal,
        Hexadecimal,
        Custom,
        DecimalPrecision1,
        DecimalPrecision2,
        DecimalPrecision3,
        DecimalPrecision4,
        DecimalPrecision5,
        DecimalPrecision6
    }

    /// <summary>
    /// Tells the kinds of <see cref="NumberSystem"/> apart.
    /// </summary>
    public static class NumberSystemHelper
    {
        /// <summary>
        /// <c>true</c> for the decimal systems with a fixed number of decimal places.
        /// </summary>
        public static bool IsDecimalWithPrecision(NumberSystem numberSystem)
        {
            return numberSystem >= NumberSystem.DecimalPrecision1 && numberSystem <= NumberSystem.DecimalPrecision6;
        }

        /// <summary>
        /// <c>true</c> for plain decimal and the decimal systems with precision.
        /// </summary>
        public static bool IsAnyDecimal(NumberSystem numberSystem)
        {
            return numberSystem == NumberSystem.Decimal || IsDecimalWithPrecision(numberSystem);
        }
    }

    /// <summary>
    /// One selectable value: the text to edit (number and name) and the text to display.
    /// </summary>
    public interface IDiscreteValue
    {
        string Value { get; }

        string DisplayValue { get; }
    }

    /// <summary>
    /// One selectable value of a presenter's value restrictions.
    /// </summary>
    public class DiscreteValue : IDiscreteValue
    {
        public DiscreteValue(string value, string displayValue)
        {
            Value = value;
            DisplayValue = displayValue;
        }

        public string Value { get; private set; }

        public string DisplayValue { get; private set; }
    }

    /// <summary>
    /// Reports the value of a primitive item.
    /// </summary>
    public interface IPrimitiveItemReporter
    {
        string ReportValue { get; }
    }

    /// <summary>
    /// Converts between the raw value of a parameter and the engineering value shown to the user
    /// (e.g. counts and millimetres). The device application hands it to a numeric presenter.
    /// </summary>
    public interface IValueTransformer
    {
        double ToEngineeringValue(double rawValue);

        double ToRawValue(double engineeringValue);
    }
}
