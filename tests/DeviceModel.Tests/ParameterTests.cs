using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using BasicComponents.BaseServices;
using BasicComponents.BasicDeviceModel;
using BasicComponents.BasicDeviceModel.Parameter;
using Xunit;

namespace DeviceModel.Tests
{
    /// <summary>
    /// The caller's infrastructure: its language service gives the texts under their keys.
    /// </summary>
    internal class Texts : IDeviceModelInfrastructure, ILanguageService
    {
        private const string Numeric = "BasicComponents.BasicDeviceModel.Presentation.NumericPresenter.";
        private const string String = "BasicComponents.BasicDeviceModel.Presentation.StringPresenter.";

        /// <summary>
        /// GetText indexes this dictionary directly, so a key not listed here throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            { Numeric + "ValueRangeFormat", "{0} to {1}" },
            { Numeric + "FloatHelpFormat", "{0}" },
            { String + "ASCII", "ASCII" },
            { String + "UTF8", "UTF-8" },
            { String + "StringLengthHelp", "{0} bytes {1}" },
            { "Axis.Speed", "Speed" },
        };

        public ILanguageService LanguageService
        {
            get { return this; }
        }

        public string GetText(string key)
        {
            return _texts[key];
        }

        internal static void UseInvariantCulture()
        {
            // Numbers then format with "." as the decimal point on any machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }

    public class ParameterTests
    {
        public ParameterTests()
        {
            // xUnit creates a new instance for each test, so the culture is set before every one.
            Texts.UseInvariantCulture();
        }

        /// <summary>
        /// Ranges 0..10 and 20..30 with a gap between them; the value starts at 5.
        /// </summary>
        private static SignedIntegerParameter TwoRanges()
        {
            var parameter = new SignedIntegerParameter();
            parameter.ValueRangeConstraints.Add(new NamedSignedIntegerValueRange { Min = 0, Max = 10 });
            parameter.ValueRangeConstraints.Add(new NamedSignedIntegerValueRange { Min = 20, Max = 30 });
            parameter.ConnectValue(new PrimitiveValue<long>(5));
            return parameter;
        }

        [Fact]
        public void ParameterReportsStateFromConstraintsAndRefusesProtectedWrites()
        {
            SignedIntegerParameter parameter = TwoRanges();
            // 5 is Ok and 25 Modified. 15 lies in the gap, so OutOfRange. 31 is past the outer end
            // 30 of all ranges, so AbsoluteOutOfRange.
            Assert.Equal(ParameterState.Ok, parameter.TestValue(5));
            Assert.Equal(ParameterState.Modified, parameter.TestValue(25));
            Assert.Equal(ParameterState.OutOfRange, parameter.TestValue(15));
            Assert.Equal(ParameterState.AbsoluteOutOfRange, parameter.TestValue(31));

            // A value in the gap can still be written; only absolute limits are refused.
            parameter.Value = 15;
            Assert.Equal(ParameterState.OutOfRange, parameter.State);
            // With 25 as the device value, 20 differs from it, so the state is Modified.
            parameter.DeviceReplicationValue = 25;
            parameter.Value = 20;
            Assert.Equal(ParameterState.Modified, parameter.State);

            parameter.AccessRights = ParameterAccessRights.ReadOnly;
            Assert.Throws<UnauthorizedAccessException>(() => parameter.Value = 7);
            parameter.AccessRights = ParameterAccessRights.ReadWrite;
            // The access lock refuses writes even with ReadWrite rights, until it is cleared.
            parameter.SetAccessLock();
            Assert.Throws<UnauthorizedAccessException>(() => parameter.Value = 7);
            parameter.ClearAccessLock();
            parameter.Value = 7;
            Assert.Equal(7, parameter.Value);
        }

        [Fact]
        public void ParameterRefusesValuesOutsideItsLimitsAndTestsOnlyWhenActive()
        {
            SignedIntegerParameter parameter = TwoRanges();
            Assert.Throws<ArgumentOutOfRangeException>(() => parameter.Value = 31);
            // The refused write leaves the old value 5.
            Assert.Equal(5, parameter.Value);

            // An inactive parameter refuses writes with UnauthorizedAccessException and TestValue
            // with InvalidOperationException.
            parameter.Active = false;
            Assert.Throws<UnauthorizedAccessException>(() => parameter.Value = 6);
            Assert.Throws<InvalidOperationException>(() => parameter.TestValue(6));
            // A new parameter that was never connected also throws on TestValue.
            Assert.Throws<InvalidOperationException>(() => new UnsignedIntegerParameter().TestValue(1));
        }

        [Fact]
        public void BinaryDataParameterPadsToAndLimitsItsLength()
        {
            var parameter = new BinaryDataParameter { Length = 4 };
            parameter.ConnectValue(new PrimitiveValue<byte[]>(parameter.DefaultValue));

            parameter.Value = new byte[] { 1, 2 };
            // A shorter value is padded with zero bytes to Length 4.
            Assert.Equal(new byte[] { 1, 2, 0, 0 }, parameter.Value);
            Assert.Equal(ParameterState.Ok, parameter.TestValue(new byte[] { 1, 2, 0, 0 }));
            // Unpadded input counts as Modified; more than Length bytes is AbsoluteOutOfRange, and
            // writing it throws.
            Assert.Equal(ParameterState.Modified, parameter.TestValue(new byte[] { 1, 2 }));
            Assert.Equal(ParameterState.AbsoluteOutOfRange, parameter.TestValue(new byte[5]));
            Assert.Throws<ArgumentOutOfRangeException>(() => parameter.Value = new byte[5]);
            Assert.Throws<ArgumentNullException>(() => parameter.Value = null);
        }

        [Fact]
        public void BitLengthAcceptsOneToSixtyFourAndSetsTheLimits()
        {
            var parameter = new SignedIntegerParameter { BitLength = 64 };
            parameter.BitLength = 1;
            Assert.Throws<ArgumentOutOfRangeException>(() => parameter.BitLength = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => parameter.BitLength = 65);
            // Failed settings leave the last valid BitLength, 1.
            Assert.Equal(1, parameter.BitLength);

            parameter.BitLength = 8;
            // 8 signed bits give -2^7..2^7-1, that is -128..127; 8 unsigned bits give 0..2^8-1 =
            // 255.
            Assert.Equal(-128, parameter.AbsoluteMinimum);
            Assert.Equal(127, parameter.AbsoluteMaximum);
            Assert.Equal(255UL, new UnsignedIntegerParameter { BitLength = 8 }.AbsoluteMaximum);
        }

        [Fact]
        public void ComplexParameterHandsActiveAndInfrastructureToItsSubParameters()
        {
            var complex = new ComplexParameter();
            var speed = new SignedIntegerParameter { NameKey = "Axis.Speed" };
            complex.SubParameters.Add(speed);

            // The sub-parameter takes its Name from this infrastructure: key "Axis.Speed" gives
            // "Speed".
            complex.DeviceModelInfrastructure = new Texts();
            complex.Active = true;
            Assert.True(speed.Active);
            Assert.Equal("Speed", speed.Name);

            complex.Active = false;
            Assert.False(speed.Active);
        }
    }
}
