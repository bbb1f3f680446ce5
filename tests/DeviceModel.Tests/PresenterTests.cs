/*
 * Checks how the integer, single and string presenters turn a connected parameter value into
 * display text, and how they test and write edited text back. Each presenter wraps a parameter
 * whose value is connected through a PrimitiveValue. Formatting follows the presenter's Unit,
 * NumberSystem and optional ValueTransformer, while the parameter's constraints decide the editor
 * type and the range texts. TestEngineeringValue classifies a text as an ItemState. Setting Value
 * parses the text and writes the raw value to the parameter, throwing on text it cannot accept.
 */
using System;
using BasicComponents.BasicDeviceModel.Parameter;
using BasicComponents.BasicDeviceModel.Presentation;
using Xunit;

namespace DeviceModel.Tests
{
    public class PresenterTests
    {
        /// <summary>
        /// Raw values are ten times the engineering value, so raw 250 shows as 25 and an entered
        /// 1.5 is stored as 15.
        /// </summary>
        private class Tenth : IValueTransformer
        {
            public double ToEngineeringValue(double rawValue)
            {
                return rawValue / 10;
            }

            public double ToRawValue(double engineeringValue)
            {
                return engineeringValue * 10;
            }
        }

        public PresenterTests()
        {
            // Expected texts such as "25.5 mm" rely on the culture this sets up before every test.
            Texts.UseInvariantCulture();
        }

        private static SignedIntegerPresenter Signed(long value)
        {
            // 16 bits give the signed range -32768 to 32767 that the minimum, maximum and range
            // texts show.
            var parameter = new SignedIntegerParameter { BitLength = 16, DeviceModelInfrastructure = new Texts() };
            parameter.ConnectValue(new PrimitiveValue<long>(value));
            return new SignedIntegerPresenter(parameter) { Unit = "mm" };
        }

        [Fact]
        public void SignedIntegerPresenterFormatsParsesAndSetsDecimalHexAndBinary()
        {
            SignedIntegerPresenter presenter = Signed(-1);
            Assert.Equal(EditorType.Edit, presenter.EditorType);
            Assert.Equal("-1 mm", presenter.Value);
            Assert.Equal("-32768 mm", presenter.MinimumValue);
            Assert.Equal("32767 mm", presenter.MaximumValue);
            Assert.Equal("-1 mm", presenter.ValueHelpText);
            Assert.Equal(new[] { "-32768 mm to 32767 mm" }, presenter.AllValueRestrictions);
            Assert.Equal(ItemState.Ok, presenter.TestEngineeringValue("-1"));
            presenter.Value = "12";
            Assert.Equal(12, presenter.Parameter.Value);

            // Hexadecimal shows the 16-bit two's-complement pattern padded to four digits with an
            // h suffix, so 12 becomes 000Ch.
            presenter.NumberSystem = NumberSystem.Hexadecimal;
            Assert.Equal("000Ch", presenter.Value);
            // FFFF is accepted because hex input is read as a 16-bit pattern; the same rule makes
            // 8000 below set -32768.
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("FFFF"));
            presenter.Value = "8000";
            Assert.Equal(-32768, presenter.Parameter.Value);

            presenter.NumberSystem = NumberSystem.Binary;
            // Binary groups the 16 bits in fours with a b suffix, so -32768 is 1000 followed by
            // twelve zeros.
            Assert.Equal("1000 0000 0000 0000b", presenter.Value);
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("0111 1111 1111 1111"));
            presenter.Value = "1111 1111 1111 1110";
            Assert.Equal(-2, presenter.Parameter.Value);
        }

        [Fact]
        public void SignedIntegerPresenterNamesConstrainedValuesAndPicksItsEditor()
        {
            SignedIntegerPresenter presenter = Signed(1);
            // With one named discrete value and no range, the editor is a plain Combobox, the name
            // is appended to the number, and there is no maximum text.
            presenter.Parameter.ValueConstraints.Add(new NamedSignedIntegerDiscreteValue { Value = 1, Name = "On" });
            Assert.Equal(EditorType.Combobox, presenter.EditorType);
            Assert.Equal("On", presenter.DisplayValue);
            Assert.Equal("1 mm (On)", presenter.Value);
            Assert.Equal(string.Empty, presenter.MaximumValue);
            Assert.Equal("On", presenter.ValueRestrictions[0].DisplayValue);

            // Adding ranges makes the combobox editable. The minimum text now starts from the
            // lowest entry's name and the maximum from the highest range end, each with an
            // ellipsis.
            presenter.Parameter.ValueRangeConstraints.Add(new NamedSignedIntegerValueRange { Min = 10, Max = 20, Name = "Low" });
            presenter.Parameter.ValueRangeConstraints.Add(new NamedSignedIntegerValueRange { Min = 30, Max = 40 });
            Assert.Equal(EditorType.ComboboxEditable, presenter.EditorType);
            Assert.Equal("On...", presenter.MinimumValue);
            Assert.Equal("...40 mm", presenter.MaximumValue);
            Assert.Equal(new[] { "1 mm (On)", "10 mm to 20 mm (Low)", "30 mm to 40 mm" }, presenter.AllValueRestrictions);
            // 25 falls in the gap between allowed entries, giving OutOfRange. 41 lies past the
            // largest maximum, giving AbsoluteOutOfRange.
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("25"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("41"));
        }

        [Fact]
        public void SignedIntegerPresenterReportsBadInputAsOutOfRange()
        {
            SignedIntegerPresenter presenter = Signed(0);
            // Text that cannot be parsed is OutOfRange. A well-formed number outside the 16-bit
            // range is AbsoluteOutOfRange and throws when assigned.
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("abc"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("40000"));
            Assert.Throws<ArgumentOutOfRangeException>(() => presenter.Value = "40000");
            presenter.NumberSystem = NumberSystem.Hexadecimal;
            // In hex and binary, input wider than 16 bits is OutOfRange instead. The same goes for
            // a binary string with a digit other than 0 or 1.
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("10000"));
            presenter.NumberSystem = NumberSystem.Binary;
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("1 0000 0000 0000 0000"));
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("102"));
            presenter.NumberSystem = NumberSystem.Decimal;
            presenter.ValueTransformer = new Tenth();
            // Even with a transformer set, text that carries the unit suffix is not accepted.
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("1.5 mm"));
            presenter.Parameter.Active = false;
            // An inactive parameter reports Inactive whatever the input.
            Assert.Equal(ItemState.Inactive, presenter.TestEngineeringValue("1"));
        }

        [Fact]
        public void UnsignedIntegerPresenterFormatsParsesAndSetsWithTransformerHexAndBinary()
        {
            // 8 bits give raw values 0 to 255, so with Tenth the engineering range is 0 to 25.5.
            var parameter = new UnsignedIntegerParameter { BitLength = 8, DeviceModelInfrastructure = new Texts() };
            parameter.ConnectValue(new PrimitiveValue<ulong>(250));
            var presenter = new UnsignedIntegerPresenter(parameter) { Unit = "mm", ValueTransformer = new Tenth() };
            // With no constraints this presenter picks Auto, where the signed presenter picked
            // Edit.
            Assert.Equal(EditorType.Auto, presenter.EditorType);
            Assert.Equal("25 mm", presenter.Value);
            Assert.Equal("0 mm", presenter.MinimumValue);
            Assert.Equal("25.5 mm", presenter.MaximumValue);
            Assert.Equal("25 mm", presenter.ValueHelpText);
            // 1.5 is valid because the transformer maps it to raw 15.
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("1.5"));
            presenter.Value = "1.5";
            Assert.Equal(15UL, parameter.Value);
            // For the unsigned presenter, a negative number and text with the unit suffix are both
            // AbsoluteOutOfRange, not OutOfRange as with the signed presenter.
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("-1"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("1.5 mm"));

            presenter.NumberSystem = NumberSystem.Hexadecimal;
            // Hex shows the raw 15, not the engineering 1.5, padded to two digits for 8 bits.
            Assert.Equal("0Fh", presenter.Value);
            // Without the transformer, FF writes 255 straight to the parameter.
            presenter.ValueTransformer = null;
            presenter.Value = "FF";
            Assert.Equal(255UL, parameter.Value);
            // 100h is 256, one past the 8-bit maximum.
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("100"));

            presenter.NumberSystem = NumberSystem.Binary;
            Assert.Equal("1111 1111b", presenter.Value);
            presenter.Value = "0000 0101";
            Assert.Equal(5UL, parameter.Value);
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("1 0000 0000"));

            parameter.ValueConstraints.Add(new NamedUnsignedIntegerDiscreteValue { Value = 5, Name = "Five" });
            // A discrete value alone gives Fixed, and adding a range beside it gives Combined.
            Assert.Equal(EditorType.Fixed, presenter.EditorType);
            parameter.ValueRangeConstraints.Add(new NamedUnsignedIntegerValueRange { Min = 10, Max = 20 });
            Assert.Equal(EditorType.Combined, presenter.EditorType);
        }

        [Fact]
        public void SinglePresenterFormatsWithPrecisionParsesAndSets()
        {
            var parameter = new SingleParameter { DeviceModelInfrastructure = new Texts() };
            // The range constraint supplies the minimum and maximum texts below.
            parameter.ValueRangeConstraints.Add(new NamedSingleValueRange { Min = -10, Max = 10 });
            parameter.ConnectValue(new PrimitiveValue<float>(1.5f));
            // DecimalPrecision2 formats every value with two decimals.
            var presenter = new SinglePresenter(parameter) { Unit = "V", NumberSystem = NumberSystem.DecimalPrecision2 };
            Assert.Equal(EditorType.Edit, presenter.EditorType);
            Assert.Equal("1.50 V", presenter.Value);
            Assert.Equal("-10.00 V", presenter.MinimumValue);
            Assert.Equal("10.00 V", presenter.MaximumValue);
            Assert.Equal("1.50 V", presenter.ValueHelpText);
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("2.5"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("11"));
            // The unit suffix makes this input OutOfRange, and it stays so after a transformer is
            // set.
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("1.5 V"));
            presenter.Value = "-2.25";
            Assert.Equal(-2.25f, parameter.Value);
            // Unparsable text throws FormatException here, while too large a value for the integer
            // presenters throws ArgumentOutOfRangeException.
            Assert.Throws<FormatException>(() => presenter.Value = "abc");
            presenter.ValueTransformer = new Tenth();
            Assert.Equal(ItemState.OutOfRange, presenter.TestEngineeringValue("1.5 V"));
        }

        [Fact]
        public void StringPresenterFormatsLengthHelpAndTestsEncoding()
        {
            // Length is a byte count in the parameter's encoding, which is ASCII until changed.
            var parameter = new StringParameter { Length = 4, DeviceModelInfrastructure = new Texts() };
            parameter.ConnectValue(new PrimitiveValue<string>("ab"));
            var presenter = new StringPresenter(parameter);
            Assert.Equal(EditorType.Edit, presenter.EditorType);
            Assert.Equal("ab", presenter.Value);
            Assert.Equal("4 bytes ASCII", presenter.MaximumValue);
            Assert.Equal("0 bytes ASCII", presenter.MinimumValue);
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("abcd"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("abcde"));
            // é is not ASCII, so it fails although it is a single character.
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("\u00e9"));
            presenter.Value = "xyz";
            Assert.Equal("xyz", parameter.Value);

            parameter.StringEncoding = ParameterStringEncoding.UTF8;
            Assert.Equal("4 bytes UTF-8", presenter.MaximumValue);
            // In UTF-8 each é takes two bytes: two of them fill the 4 bytes, while three would
            // need 6.
            Assert.Equal(ItemState.Modified, presenter.TestEngineeringValue("\u00e9\u00e9"));
            Assert.Equal(ItemState.AbsoluteOutOfRange, presenter.TestEngineeringValue("\u00e9\u00e9\u00e9"));
            // Assigning text beyond the byte limit throws instead of truncating.
            Assert.Throws<ArgumentOutOfRangeException>(() => presenter.Value = "abcde");
        }
    }
}
