// A stand-in for the FDT 2 standard assembly's root namespace (Fdt), written for this project because
// no registry serves the FDT 2 assemblies. It holds only the types the CLR extension names: the
// data-contract list, progress callbacks and their data, ids and the exceptions. The message-box
// enums are declared here instead of taken from WPF, so interface signatures load under Mono.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fdt
{
    /// <summary>A list that travels as a data contract.</summary>
    [CollectionDataContract]
    public class FdtList<T> : List<T>
    {
        public FdtList() { }

        public FdtList(IEnumerable<T> items) : base(items) { }
    }

    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);

    [DataContract]
    public class ProgressInfo
    {
        [DataMember]
        public int Percent { get; set; }
    }

    [DataContract]
    public class ProgressInfo<T> : ProgressInfo
    {
    }

    [DataContract]
    public class InvokeId
    {
    }

    [DataContract]
    public class BusCategory
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }

    [Serializable]
    public class FdtInvalidStateException : InvalidOperationException
    {
        public FdtInvalidStateException(string message) : base(message) { }

        protected FdtInvalidStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtInvalidDataObjectException : ArgumentException
    {
        public FdtInvalidDataObjectException(string message) : base(message) { }

        protected FdtInvalidDataObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
