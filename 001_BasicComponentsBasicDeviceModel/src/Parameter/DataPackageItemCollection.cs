namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The container for related <see cref="DataPackageItem"/> objects.
    /// </summary>
    internal class DataPackageItemCollection : ListBase<DataPackageItem, IDataPackageItem, IDataPackageItemCollection>, IDataPackageItemCollection
    {
        // ---------------------------------------------------------- Constructor

        public DataPackageItemCollection()
            : base()
        {
        }

    }
}
