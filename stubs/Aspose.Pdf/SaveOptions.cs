// A stand-in for Aspose.Pdf's save options, written for this project. Each names the format that
// Document.Save writes; the layout settings are kept as given and change nothing (see Document.cs).
namespace Aspose.Pdf
{
    public abstract class SaveOptions
    {
        internal abstract SaveFormat SaveFormat { get; }
    }

    public enum HtmlDocumentType
    {
        Xhtml
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public HtmlDocumentType DocumentType { get; set; }

        public bool FixedLayout { get; set; }

        internal override SaveFormat SaveFormat { get { return SaveFormat.Html; } }
    }

    public class DocSaveOptions : SaveOptions
    {
        public enum RecognitionMode
        {
            Textbox,
            Flow
        }

        public bool RecognizeBullets { get; set; }

        public float RelativeHorizontalProximity { get; set; }

        public RecognitionMode Mode { get; set; }

        internal override SaveFormat SaveFormat { get { return SaveFormat.Doc; } }
    }
}
