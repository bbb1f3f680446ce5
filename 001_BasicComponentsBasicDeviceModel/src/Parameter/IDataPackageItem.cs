using System;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Interface of a data package item: one value of a data package.
    /// </summary>
    public interface IDataPackageItem
    {
        event EventHandler ValueChanged;

        event EventHandler DeviceReplicationValueChanged;

        string Id { get; }

        bool IsDeviceReplicationValueAvailable { get; }

        bool IsValueAvailable { get; }

        bool IsDeviceReplicationValueDifferent { get; }

        bool IsDirty { get; }

        bool IsEqual(IDataPackageItem compareItem);
    }

    /// <summary>
    /// The administrative side of a data package item, used by the data package that holds it.
    /// </summary>
    public interface IDataPackageItemAdministration
    {
        void ResetDirty();
    }

    /// <summary>
    /// A data package item holding one primitive value of type <typeparamref name="T"/>.
    /// </summary>
    public interface IPrimitiveValue<T> : IDataPackageItem
    {
        T Value { get; set; }

        T DeviceReplicationValue { get; set; }

        /// <summary>
        /// Returns <c>true</c> if <paramref name="value"/> differs from <see cref="Value"/>.
        /// </summary>
        bool TestHasChanged(T value);
    }

    /// <summary>
    /// A container of data package items, found by their id.
    /// </summary>
    public interface IDataPackage
    {
        string DataPackageId { get; }

        bool IsDirty { get; }

        IDataPackageItem this[string id] { get; }
    }

    /// <summary>
    /// A collection of data package items.
    /// </summary>
    public interface IDataPackageItemCollection : System.Collections.Generic.IEnumerable<IDataPackageItem>
    {
        int Count { get; }
    }
}
