using System.Runtime.CompilerServices;

// The data package and the presenters' test entry point are internal to the device model; the
// device application example and the tests build and test them the way the device model does.
[assembly: InternalsVisibleTo("BasicDeviceModel.Example")]
[assembly: InternalsVisibleTo("DeviceModel.Tests")]
