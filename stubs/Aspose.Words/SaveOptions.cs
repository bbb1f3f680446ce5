// A stand-in for Aspose.Words' save options, written for this project: the format and the text
// encoding that Document.Save(path, options) writes HTML and plain text in.
using System.Text;

namespace Aspose.Words.Saving
{
    public abstract class SaveOptions
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public abstract SaveFormat SaveFormat { get; }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public override SaveFormat SaveFormat { get { return SaveFormat.Html; } }
    }

    public class TxtSaveOptions : SaveOptions
    {
        public override SaveFormat SaveFormat { get { return SaveFormat.Text; } }
    }
}
