namespace ImageGear.Formats.PDF.ToSVG
{
// The name of the PDF format's SVG annotation features parameter, as the web renderer (011) sets it.
internal sealed partial class ImGearPDFToSVG
{
    internal static readonly string ANNOTATION_FEATURES = hb.ResourceStrings.SVGAnnotationFeatures();
}
}
