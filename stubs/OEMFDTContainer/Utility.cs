// Stand-in for OEMFDTContainer.Utility.EventFileRecorder, written for this project. The real class
// records the container's log events into event files. This one appends each event as one text line
// (time, type, source, message, tab separated) to its file, skips the types filtered out, and stops
// writing once the file has reached its size limit. The file is opened for each event only, so that
// any number of recorders on the same file append to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OEMFDTContainer.Runtime;

namespace OEMFDTContainer.Utility
{
    public class EventFileRecorder : IDisposable
    {
        private static readonly object _sync = new object();
        private readonly long _limitBytes;
        private readonly HashSet<LogEventTypeEnum> _filteredOut = new HashSet<LogEventTypeEnum>();
        private string _filePath;

        /// <param name="filePath">file the events are appended to; its folder is created</param>
        /// <param name="eventLimitMBytes">largest size of the file in MByte</param>
        public EventFileRecorder(string filePath, int eventLimitMBytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            _filePath = filePath;
            _limitBytes = eventLimitMBytes * 1024L * 1024L;
        }

        /// <summary>Sets whether events of the type are written.</summary>
        public void SetFilter(LogEventTypeEnum type, bool record)
        {
            if (record)
            {
                _filteredOut.Remove(type);
            }
            else
            {
                _filteredOut.Add(type);
            }
        }

        public void LogEvent(LogEvent logEvent)
        {
            lock (_sync)
            {
                if (_filePath == null || _filteredOut.Contains(logEvent.Type) || (File.Exists(_filePath) && new FileInfo(_filePath).Length >= _limitBytes))
                {
                    return;
                }
                File.AppendAllText(_filePath, string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), logEvent.Type, logEvent.Source, logEvent.Message) + Environment.NewLine, Encoding.UTF8);
            }
        }

        public void StopRecording()
        {
            lock (_sync)
            {
                _filePath = null;
            }
        }

        public void Dispose()
        {
            StopRecording();
        }
    }
}
