using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BasicComponents.BaseServices;
using BasicComponents.BasicDeviceModel.Parameter.XSDPersistence;

namespace BasicComponents.BasicDeviceModel.Parameter
{

    /// <summary>
    /// Is the container for <see cref="DataPackageItem"/> objects.
    /// Provides persistence support for <see cref="DataPackageItem"/> dataPackageItems.
    /// </summary>
    internal class DataPackage : IDataPackage, IPersistable
    {
        #region Constants

        /// <summary>
        /// These names must match the PersistedDataPackage types used by XmlSerializer when
        /// loading, or saved data cannot be read back.
        /// </summary>
        private const string DataPackageItemElement = "PersistedDataPackageItem";
        private const string DataPackageItemIdAttribute = "id";
        private const string DataPackageItemValueAttribute = "value";
        private const string DataPackageElement = "PersistedDataPackage";
        private const string DataPackageIdAttribute = "id";
        private const string PersistenceFormatAttribute = "persistenceFormat";
        /// <summary>
        /// Written to every saved package; loading does not check it.
        /// </summary>
        private const string PersistenceFormat = "1.0";

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="dataPackageId">The identification to set.</param>
        public DataPackage(string dataPackageId)
        {
            DataPackageId = dataPackageId;
            _dataPackageItems = new DataPackageItemCollection();
        }

        #endregion 

        #region IPersistable implementation

        /// <summary>
        /// Unique Id (in the application) of the object to persist.
        /// </summary>
        public string Id
        {
            get { return DataPackageId; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Identifies the data package. The ID has to be unique within the device (<see cref="BasicComponents.BasicDeviceModel.Device"/>)
        /// and must stable over multiple releases.
        /// </summary>
        public string DataPackageId { get; internal set; }

        /// <summary>
        /// Delegate content dirty to all data package item
        /// </summary>
        public bool IsContentDirty
        {
            get
            {
                // This checks IsDirty of each item rather than IsContentDirty, so it gives the
                // same answer as IsDirty.
                foreach (IDataPackageItem dataPackageItem in _dataPackageItems)
                {
                    if (dataPackageItem.IsDirty)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates whether any of its items is dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                foreach (IDataPackageItem dataPackageItem in _dataPackageItems)
                {
                    if (dataPackageItem.IsDirty)
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Methods

        #region Events
        /// <summary>
        /// Implementation of the events interface.
        /// </summary>
        public event EventHandler ContentDirty;
        #endregion

        /// <summary>
        /// Finds and returns data package item based upon its id.
        /// </summary>
        /// <param name="id">
        /// The unique key of the data package item to search for. This key is specified
        /// by the <see cref="DataPackageId"/> used when the data package item
        /// was added to the data package.
        /// </param>
        /// <returns>The requested data package. Returns null, if the id is not known.</returns>
        public IDataPackageItem this[string id]
        {
            get
            {
                // Linear search; with duplicate ids the first added item wins.
                foreach (DataPackageItem dataPackageItem in _dataPackageItems)
                    if (dataPackageItem.Id == id)
                    {
                        return dataPackageItem;
                    }
                return null;
            }
        }

        #region IPersistable Members

        /// <summary>
        /// Restores the saved state.
        /// </summary>
        /// <param name="data"><see cref="String"/></param>
        public void LoadContentFromString(string data)
        {
            StringReader stringReader = null;
            try
            {
                stringReader = new StringReader(data);
                // DTD processing is prohibited and no resolver is set, so the stored XML cannot
                // pull in external entities.
                using (XmlReader reader = new XmlTextReader(stringReader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                {
                    // The XmlReader now owns the StringReader and disposes it; clearing the local
                    // stops the finally block disposing it twice.
                    stringReader = null;
                    var packageSerializer = new XmlSerializer(typeof(PersistedDataPackage));
                    var dataPackage = (PersistedDataPackage)packageSerializer.Deserialize(reader);
                    // Initialize the data package items with the values read from the device
                    foreach (var storedDataPackageItem in dataPackage.PersistedDataPackageItem)
                    {
                        // Stored entries with no matching item are ignored, and items with no
                        // stored entry keep their values; a duplicate id loads into every matching
                        // item.
                        foreach (DataPackageItem dataPackageItem in _dataPackageItems)
                        {
                            if (dataPackageItem.Id == storedDataPackageItem.id)
                            {
                                dataPackageItem.LoadContentFromString(storedDataPackageItem.value);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (null != stringReader)
                {
                    stringReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Clears the dirty-state.
        /// </summary>
        public void ResetDirty()
        {
            foreach (DataPackageItem dataPackageItem in _dataPackageItems)
            {
                dataPackageItem.ResetDirty();
            }
        }

        /// <summary>
        /// Saves the persisted elements
        /// </summary>
        public string SaveContentToString()
        {
            return PersistData();
        }

        #endregion

        /// <summary>
        /// Adds the given <see cref="DataPackageItem"/> to the container. Based on the identifier the
        /// item can be queried from the <see cref="DataPackage"/>.
        /// </summary>
        /// <param name="dataPackageItem">The data package item to add.</param>
        /// <param name="id">The identifier of the <paramref name="dataPackageItem"/>.
        /// It must be unique in the <see cref="DataPackage"/>.</param>
        internal void Add(IDataPackageItem dataPackageItem, string id)
        {
            // The cast throws InvalidCastException for any IDataPackageItem that is not a
            // DataPackageItem.
            DataPackageItem packageItem = (DataPackageItem) dataPackageItem;
            packageItem.Id = id;
            _dataPackageItems.Add(packageItem);
            // Item dirty events are re-raised with the package as sender so persistence listeners
            // only subscribe to the package.
            packageItem.ContentDirty += SignalContentDirty;
        }

        /// <summary>
        /// Serializes this complete data package to its string representation.
        /// The format of the persisted data is described in the XSD schema file
        /// PersistenceOfDataPackage.xsd.
        /// </summary>
        private string PersistData()
        {
            XmlDocument doc = new XmlDocument();

            XmlElement dataPackage = doc.CreateElement(DataPackageElement);
            XmlAttribute packageAttr = doc.CreateAttribute(DataPackageIdAttribute);
            packageAttr.Value = DataPackageId;
            dataPackage.Attributes.Append(packageAttr);
            XmlAttribute persistenceFormat = doc.CreateAttribute(PersistenceFormatAttribute);
            persistenceFormat.Value = PersistenceFormat;
            dataPackage.Attributes.Append(persistenceFormat);
            doc.AppendChild(dataPackage);

            foreach (object o in _dataPackageItems)
            {
                XmlElement dataPackageItem = doc.CreateElement(DataPackageItemElement);
                XmlAttribute itemAttr = doc.CreateAttribute(DataPackageItemIdAttribute);
                DataPackageItem item = (DataPackageItem) o;
                itemAttr.Value = item.Id;
                dataPackageItem.Attributes.Append(itemAttr);
                XmlAttribute valueAttr = doc.CreateAttribute(DataPackageItemValueAttribute);
                valueAttr.Value = item.SaveContentToString();
                dataPackageItem.Attributes.Append(valueAttr);
                dataPackage.AppendChild(dataPackageItem);
            }
            
            StringWriter stringWriter = null;
            string result;
            try
            {
                stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                // The output reference is kept so the text can be read after the local is cleared
                // for ownership.
                StringWriter output = stringWriter;
                using (XmlTextWriter writer = new XmlTextWriter(stringWriter))
                {
                    // The XmlTextWriter now owns the StringWriter; clearing the local prevents a
                    // second dispose in finally.
                    stringWriter = null;
                    doc.WriteTo(writer);
                    // Read inside the using block because disposing the writer also disposes the
                    // StringWriter.
                    result = output.ToString();
                }
            }
            finally
            {
                if (null != stringWriter)
                {
                    stringWriter.Dispose();
                }
            }
            return result;
        }

        #endregion 

        #region MemberVariables

        private readonly DataPackageItemCollection _dataPackageItems;

        #endregion

        #region Private
        /// <summary>
        /// Receives content dirty from a data package item and refires it to the outside
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignalContentDirty(object sender, EventArgs e)
        {
            if (null != ContentDirty)
                ContentDirty(this, new EventArgs());
        }
        #endregion
    }
}
