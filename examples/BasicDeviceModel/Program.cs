using System;
using System.Collections.Generic;
using BasicComponents.BaseServices;
using BasicComponents.BasicDeviceModel;
using BasicComponents.BasicDeviceModel.Parameter;
using BasicComponents.BasicDeviceModel.Presentation;

namespace BasicDeviceModel.Example
{
    /// <summary>
    /// A device application's infrastructure: its language service turns text keys into texts and
    /// format strings.
    /// </summary>
    internal class Infrastructure : IDeviceModelInfrastructure, ILanguageService
    {
        private const string Numeric = "BasicComponents.BasicDeviceModel.Presentation.NumericPresenter.";
        private const string Text = "BasicComponents.BasicDeviceModel.Presentation.StringPresenter.";

        /// <summary>
        /// GetText uses the indexer, so a key not listed here throws KeyNotFoundException. Every
        /// NameKey and every presenter text asked for must appear here.
        /// </summary>
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            { Numeric + "ValueRangeFormat", "{0} to {1}" },
            { Numeric + "FloatHelpFormat", "{0:0.###}" },
            { Text + "ASCII", "ASCII characters" },
            { Text + "UTF8", "UTF-8 bytes" },
            { Text + "UTF16", "UTF-16 bytes" },
            { Text + "UTF32", "UTF-32 bytes" },
            { Text + "StringLengthHelp", "up to {0} {1}" },
            { "Axis", "Axis 1" },
            { "Axis.Position", "Position" },
            { "Axis.Mode", "Operating mode" },
            { "Axis.Gain", "Gain" },
            { "Axis.Label", "Label" },
        };

        public ILanguageService LanguageService
        {
            get { return this; }
        }

        public string GetText(string key)
        {
            return _texts[key];
        }
    }

    /// <summary>
    /// Position in steps of 0.01 mm.
    /// </summary>
    internal class Hundredths : IValueTransformer
    {
        /// <summary>
        /// Example: 1250 raw steps are 12.5 mm, and -12.5 mm is -1250 steps.
        /// </summary>
        public double ToEngineeringValue(double rawValue)
        {
            return rawValue / 100;
        }

        public double ToRawValue(double engineeringValue)
        {
            return engineeringValue * 100;
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            // The data package holds the values; the parameters are connected to its items.
            var package = new DataPackage("Axis");
            // 16 bits allow -32768 to 32767 steps, narrowed by the range to -5000 to 5000 (-50 to
            // 50 mm). The tests "20" and "60" are 2000 and 6000 steps, and "12.345" is 1234.5,
            // which is no whole step.
            var position = new SignedIntegerParameter { Id = "Axis.Position", NameKey = "Axis.Position", BitLength = 16 };
            position.ValueRangeConstraints.Add(new NamedSignedIntegerValueRange { Min = -5000, Max = 5000 });
            var mode = new UnsignedIntegerParameter { Id = "Axis.Mode", NameKey = "Axis.Mode", BitLength = 8 };
            mode.ValueConstraints.Add(new NamedUnsignedIntegerDiscreteValue { Value = 0, Name = "Off" });
            mode.ValueConstraints.Add(new NamedUnsignedIntegerDiscreteValue { Value = 1, Name = "Jog" });
            mode.ValueConstraints.Add(new NamedUnsignedIntegerDiscreteValue { Value = 2, Name = "Auto" });
            var gain = new SingleParameter { Id = "Axis.Gain", NameKey = "Axis.Gain", DefaultValue = 1 };
            // The two ranges leave a gap: of the tests, "1.5" and "8.5" fall inside a range, "5"
            // lies between them and "11" is above both.
            gain.ValueRangeConstraints.Add(new NamedSingleValueRange { Min = 0, Max = 2, Name = "normal" });
            gain.ValueRangeConstraints.Add(new NamedSingleValueRange { Min = 8, Max = 10, Name = "boost" });
            // Length 8: "Z-Axis" has 6 characters, "TooLongLabel" has 12.
            var label = new StringParameter { Id = "Axis.Label", NameKey = "Axis.Label", Length = 8, DefaultValue = "X" };

            var positionValue = new PrimitiveValue<long>(position.DefaultValue);
            var modeValue = new PrimitiveValue<ulong>(mode.DefaultValue);
            var gainValue = new PrimitiveValue<float>(gain.DefaultValue);
            var labelValue = new PrimitiveValue<string>(label.DefaultValue);
            package.Add(positionValue, "Position");
            package.Add(modeValue, "Mode");
            package.Add(gainValue, "Gain");
            package.Add(labelValue, "Label");
            position.ConnectValue(positionValue);
            mode.ConnectValue(modeValue);
            gain.ConnectValue(gainValue);
            label.ConnectValue(labelValue);

            // The axis groups the parameters and hands them the infrastructure.
            var axis = new ComplexParameter { Id = "Axis", NameKey = "Axis" };
            axis.SubParameters.Add(position);
            axis.SubParameters.Add(mode);
            axis.SubParameters.Add(gain);
            axis.SubParameters.Add(label);
            axis.DeviceModelInfrastructure = new Infrastructure();
            axis.Active = true;

            var positionPresenter = new SignedIntegerPresenter(position) { Unit = "mm", ValueTransformer = new Hundredths() };
            var modePresenter = new UnsignedIntegerPresenter(mode);
            var gainPresenter = new SinglePresenter(gain) { NumberSystem = NumberSystem.DecimalPrecision2 };
            var labelPresenter = new StringPresenter(label);

            // The device confirms its values, then the user edits them through the presenters.
            position.DeviceReplicationValue = 1250;
            positionPresenter.Value = "-12.5";
            modePresenter.Value = "2";
            gainPresenter.Value = "8.5";
            labelPresenter.Value = "Z-Axis";

            Console.WriteLine("{0}:", axis.Name);
            Show(position.Name, positionPresenter, "20", "60", "12.345");
            Show(mode.Name, modePresenter, "1", "3");
            Show(gain.Name, gainPresenter, "1.5", "5", "11");
            Show(label.Name, labelPresenter, "Y", "TooLongLabel");

            modePresenter.NumberSystem = NumberSystem.Binary;
            // Without the transformer the hex value is raw steps: -1250 in 16-bit two's complement
            // is FB1E. FF00 fits in 16 bits; 1FFFF needs 17.
            positionPresenter.ValueTransformer = null;
            positionPresenter.NumberSystem = NumberSystem.Hexadecimal;
            // Mode 2 is 10 in binary, and the test input "0000 0001" is 1.
            Console.WriteLine("  {0} in binary: {1}, test 0000 0001 -> {2}", mode.Name, modePresenter.Value,
                              modePresenter.TestEngineeringValue("0000 0001"));
            Console.WriteLine("  {0} in hex (raw steps): {1}, test FF00 -> {2}, test 1FFFF -> {3}", position.Name, positionPresenter.Value,
                              positionPresenter.TestEngineeringValue("FF00"), positionPresenter.TestEngineeringValue("1FFFF"));
            Console.WriteLine("  State of {0}: {1}; package dirty: {2}", position.Name, position.State, package.IsDirty);

            // The package is saved as XML and loaded into a fresh package of the same layout.
            string saved = package.SaveContentToString();
            package.ResetDirty();
            Console.WriteLine("Saved data package:");
            Console.WriteLine(saved);
            // The fresh package holds only Position and Label, under the names used when saving.
            // The casts below need each name to hold a value of the same type as before.
            var restored = new DataPackage("Axis");
            restored.Add(new PrimitiveValue<long>(0), "Position");
            restored.Add(new PrimitiveValue<string>(string.Empty), "Label");
            restored.LoadContentFromString(saved);
            Console.WriteLine("Restored: Position = {0}, Label = {1}",
                              ((IPrimitiveValue<long>)restored["Position"]).Value,
                              ((IPrimitiveValue<string>)restored["Label"]).Value);
        }

        private static void Show(string name, PrimitivePresenter presenter, params string[] inputs)
        {
            Console.WriteLine("  {0} [{1}]: value {2} | display {3} | min {4} | max {5} | help {6} | device {7}",
                              name, presenter.EditorType, presenter.Value, presenter.DisplayValue,
                              presenter.MinimumValue, presenter.MaximumValue, presenter.ValueHelpText,
                              presenter.DeviceReplicationValue);
            Console.WriteLine("    allowed: {0}", string.Join(" | ", presenter.AllValueRestrictions));
            foreach (string input in inputs)
            {
                Console.WriteLine("    test \"{0}\" -> {1}", input, presenter.TestEngineeringValue(input));
            }
        }
    }
}
