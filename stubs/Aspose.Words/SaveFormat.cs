// A stand-in for Aspose.Words' SaveFormat, written for this project: the output formats that
// docconv names. 0 means no format. Document.Save decides what each one writes.
namespace Aspose.Words
{
    public enum SaveFormat
    {
        Bmp = 1, Doc, Dot, Docx, Docm, Dotx, Dotm, Emf, Html, Jpeg, Mhtml, Odt, Ott, Pdf, Png, Rtf, Svg, Swf, Text, Tiff, Xps
    }
}
