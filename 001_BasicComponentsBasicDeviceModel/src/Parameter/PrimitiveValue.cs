using System;
using System.Globalization;
using System.Linq;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// The data package item holding one primitive value (a number, a string or binary data) and
    /// the value last confirmed by the device. A parameter is connected to it with ConnectValue.
    /// </summary>
    /// <typeparam name="T">long, ulong, float, string or byte[].</typeparam>
    public class PrimitiveValue<T> : DataPackageItem, IPrimitiveValue<T>
    {
        private T _value;

        private T _deviceReplicationValue;

        private bool _isDirty;

        /// <summary>
        /// Creates the item with its initial value.
        /// </summary>
        public PrimitiveValue(T value)
        {
            _value = value;
        }

        /// <summary>
        /// The value to transmit to the device. Setting a different value raises ValueChanged and
        /// marks the item dirty.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (!TestHasChanged(value))
                {
                    return;
                }
                _value = value;
                _isDirty = true;
                SignalValueChanged();
                SignalContentDirty();
            }
        }

        /// <summary>
        /// The value last read from or confirmed by the device.
        /// </summary>
        public T DeviceReplicationValue
        {
            get { return _deviceReplicationValue; }
            set
            {
                _deviceReplicationValue = value;
                IsDeviceReplicationValueAvailable = true;
                SignalDeviceReplicationValueChanged();
            }
        }

        public override bool IsDeviceReplicationValueDifferent
        {
            get { return IsDeviceReplicationValueAvailable && !AreEqual(_value, _deviceReplicationValue); }
        }

        public override bool IsDirty
        {
            get { return _isDirty; }
        }

        public override bool IsContentDirty
        {
            get { return _isDirty; }
        }

        public bool TestHasChanged(T value)
        {
            return !AreEqual(_value, value);
        }

        public override bool IsEqual(IDataPackageItem compareItem)
        {
            var other = compareItem as PrimitiveValue<T>;
            return other != null && AreEqual(_value, other._value);
        }

        /// <summary>
        /// Restores the value from its saved text and clears the dirty state.
        /// </summary>
        public override void LoadContentFromString(string data)
        {
            T value;
            if (typeof(T) == typeof(byte[]))
            {
                value = (T)(object)Convert.FromBase64String(data);
            }
            else
            {
                value = (T)Convert.ChangeType(data, typeof(T), CultureInfo.InvariantCulture);
            }
            bool changed = TestHasChanged(value);
            _value = value;
            _isDirty = false;
            if (changed)
            {
                SignalValueChanged();
            }
        }

        public override void ResetDirty()
        {
            _isDirty = false;
        }

        /// <summary>
        /// The value as invariant text (binary data as Base64, floats round-trip).
        /// </summary>
        public override string SaveContentToString()
        {
            object value = _value;
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool AreEqual(T first, T second)
        {
            var firstBytes = first as byte[];
            var secondBytes = second as byte[];
            if (firstBytes != null && secondBytes != null)
            {
                return firstBytes.SequenceEqual(secondBytes);
            }
            return Equals(first, second);
        }
    }
}
