// Plain stand-in for a device driver (DTM), written for this project. A real DTM is a vendor's COM
// component driving a field device; none can run here. This one plays a driver that, once handed
// its container, asks for the XML schema folder and saves its data set (lock, save request, unlock).
using Jigfdt.Fdt100;

namespace StandInDtm
{
    public class DeviceDtm : IDtm
    {
        public bool Environment(string systemTag, IFdtContainer container)
        {
            container.GetXmlSchemaPath();
            bool saved = container.LockDataSet(systemTag) && container.SaveRequest(systemTag);
            container.UnlockDataSet(systemTag);
            return saved;
        }
    }
}
