// Stand-in for OEMFDTContainer.Runtime, written for this project. The real component is the FDT 1.2
// container a frame application embeds: it hosts the device drivers (DTMs) and answers their calls.
// Here: the log event types the recorder writes, and a plain container that keeps the data-set locks
// of the drivers it is handed to and gives them the XML schema folder.
using System.Collections.Generic;
using Jigfdt.Fdt100;

namespace OEMFDTContainer.Runtime
{
    public enum LogEventTypeEnum
    {
        ERROR,
        EXCEPTION,
        WARNING,
        FDTINFO,
        INFO,
        INTERN,
        MESSAGE
    }

    /// <summary>One entry of an event log.</summary>
    public class LogEvent
    {
        public LogEventTypeEnum Type { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
    }

    /// <summary>The container a frame hands to its drivers.</summary>
    public class FdtContainer : IFdtContainer
    {
        private readonly string _xmlSchemaPath;
        private readonly HashSet<string> _lockedDataSets = new HashSet<string>();

        public FdtContainer(string xmlSchemaPath)
        {
            _xmlSchemaPath = xmlSchemaPath;
        }

        public string GetXmlSchemaPath()
        {
            return _xmlSchemaPath;
        }

        /// <summary>False when the data set of the tag is locked already.</summary>
        public bool LockDataSet(string systemTag)
        {
            return _lockedDataSets.Add(systemTag);
        }

        /// <summary>A driver may ask to save only the data set it holds locked.</summary>
        public bool SaveRequest(string systemTag)
        {
            return _lockedDataSets.Contains(systemTag);
        }

        public bool UnlockDataSet(string systemTag)
        {
            return _lockedDataSets.Remove(systemTag);
        }
    }
}
