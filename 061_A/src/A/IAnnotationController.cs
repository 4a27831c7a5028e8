using ImageGear.Core;
using ImageGear.Display;

namespace A
{
    /// <summary>
    /// The annotation controller of the WPF page display: A draws the marks of the display's
    /// annotation page onto a canvas device, B draws their selection (the second pass), C and D
    /// return the ID of the mark at a device point, or -1.
    /// </summary>
    internal interface IAnnotationController
    {
        void A(IImGearScrollableView pageView, ImGearPageDisplay display, MBB device, int offsetX, int offsetY, bool flag,
            ImGearDisplayScaleSettings scaleSettings, double scale, bool transparencyColorSet, double resizeFactor);

        void B(IImGearScrollableView pageView, ImGearPageDisplay display, MBB device, int offsetX, int offsetY, bool flag,
            ImGearDisplayScaleSettings scaleSettings, double scale, bool transparencyColorSet, double resizeFactor);

        int C(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, MBB device,
            int offsetLeft, int offsetTop, bool transparencyColorSet, double resizeFactor);

        int D(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, MBB device,
            int offsetLeft, int offsetTop, bool transparencyColorSet, double resizeFactor);
    }
}
