using System.Xml.Serialization;

namespace BasicComponents.BasicDeviceModel.Parameter.XSDPersistence
{
    /// <summary>
    /// A saved data package: &lt;PersistedDataPackage id="..." persistenceFormat="1.0"&gt; holding
    /// one &lt;PersistedDataPackageItem id="..." value="..."/&gt; per item.
    /// </summary>
    [XmlRoot("PersistedDataPackage")]
    public class PersistedDataPackage
    {
        [XmlElement("PersistedDataPackageItem")]
        public PersistedDataPackageItem[] PersistedDataPackageItem { get; set; } = new PersistedDataPackageItem[0];

        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string persistenceFormat { get; set; }
    }

    /// <summary>
    /// One saved data package item: its id and its value as text.
    /// </summary>
    public class PersistedDataPackageItem
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }
}
