// A stand-in for Aspose.Slides, written for this project: the formats pptconv saves to. Ppt, Pptx,
// Pptm, Potx, Potm, Ppsx and Ppsm are written as OOXML packages of that kind (Ppt as a pptx
// package); Html, Odp, Pdf, Tiff and Xps, which need a renderer, as the slides' text.
namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Unknown, Html, Odp, Pdf, Potm, Potx, Ppsm, Ppt, Pptm, Ppsx, Pptx, Tiff, Xps
    }
}
