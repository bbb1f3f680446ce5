using System;
using BasicComponents.BasicDeviceModel.Parameter;
using Xunit;

namespace DeviceModel.Tests
{
    public class DataPackageTests
    {
        /// <summary>
        /// One item of each primitive type (long, float, string, byte array), so a round trip
        /// covers every kind of value.
        /// </summary>
        private static DataPackage Axis(long speed, float gain, string name, byte[] raw)
        {
            var package = new DataPackage("Axis");
            package.Add(new PrimitiveValue<long>(speed), "Speed");
            package.Add(new PrimitiveValue<float>(gain), "Gain");
            package.Add(new PrimitiveValue<string>(name), "Name");
            package.Add(new PrimitiveValue<byte[]>(raw), "Raw");
            return package;
        }

        [Fact]
        public void DataPackageSavesItsItemsToXmlLoadsThemBackAndTracksDirtiness()
        {
            DataPackage package = Axis(5, 0.1f, "x", new byte[] { 1 });
            int dirtyEvents = 0;
            package.ContentDirty += (sender, args) => dirtyEvents++;
            Assert.False(package.IsDirty);

            ((PrimitiveValue<long>)package["Speed"]).Value = -7;
            Assert.True(package.IsDirty);
            Assert.True(package.IsContentDirty);
            Assert.Equal(1, dirtyEvents);

            string xml = package.SaveContentToString();
            Assert.StartsWith("<PersistedDataPackage id=\"Axis\" persistenceFormat=\"1.0\">", xml);
            package.ResetDirty();
            Assert.False(package.IsDirty);

            // Every value here differs from the saved ones, so each assertion below proves the
            // load overwrote it.
            DataPackage loaded = Axis(0, 0, "", new byte[0]);
            loaded.LoadContentFromString(xml);
            Assert.Equal(-7L, ((IPrimitiveValue<long>)loaded["Speed"]).Value);
            Assert.Equal(0.1f, ((IPrimitiveValue<float>)loaded["Gain"]).Value);
            Assert.Equal("x", ((IPrimitiveValue<string>)loaded["Name"]).Value);
            Assert.Equal(new byte[] { 1 }, ((IPrimitiveValue<byte[]>)loaded["Raw"]).Value);
            // Loading leaves the package clean.
            Assert.False(loaded.IsDirty);
            // An unknown item name gives null, not an exception.
            Assert.Null(loaded["Missing"]);
        }

        [Fact]
        public void DataPackageRefusesDocumentTypeDefinitions()
        {
            DataPackage package = Axis(5, 0, "", new byte[0]);
            // A DOCTYPE with an internal entity must be refused outright, not expanded.
            string xml = "<!DOCTYPE PersistedDataPackage [<!ENTITY v \"9\">]>" +
                         "<PersistedDataPackage id=\"Axis\"><PersistedDataPackageItem id=\"Speed\" value=\"&v;\"/></PersistedDataPackage>";
            Assert.Throws<InvalidOperationException>(() => package.LoadContentFromString(xml));
            // The refused load leaves the existing value at 5.
            Assert.Equal(5L, ((IPrimitiveValue<long>)package["Speed"]).Value);
        }
    }
}
