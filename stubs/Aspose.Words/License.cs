// A stand-in for Aspose.Words' License and UnsupportedFileFormatException, written for this
// project. SetLicense reads nothing and grants nothing: there is no licensed mode here.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }

    /// <summary>
    /// Thrown by Document(path) for a file that is neither a Word package nor plain text.
    /// </summary>
    public class UnsupportedFileFormatException : Exception
    {
        public UnsupportedFileFormatException(string message) : base(message)
        {
        }
    }
}
