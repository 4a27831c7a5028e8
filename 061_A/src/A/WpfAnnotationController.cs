using ImageGear.ART;
using ImageGear.ART.Internal;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
    /// <summary>
    /// The page display's annotation controller: walks the marks of the display's ART page in
    /// drawing order and hands each one, with a canvas context (ReferenceLayerContext) and a converter, to the mark
    /// renderer installed in ImGearARTPage.MarkRenderer. Marks in image coordinates convert
    /// through the view and display, all others are drawn in device coordinates.
    /// </summary>
    internal class WpfAnnotationController : IAnnotationController
    {
        public void A(IImGearScrollableView pageView, ImGearPageDisplay display, MBB device, int offsetX, int offsetY, bool flag,
            ImGearDisplayScaleSettings scaleSettings, double scale, bool transparencyColorSet, double resizeFactor)
        {
            ImGearARTPage artPage = display.ARTPage as ImGearARTPage;
            if (artPage == null || ImGearARTPage.MarkRenderer == null)
                return;
            ReferenceLayerContext context = NewContext(artPage, display, device, pageView, scaleSettings);
            ImGearARTPage.MarkRenderer.BeginDraw(context);
            foreach (ImGearARTGroupMember member in artPage.markList)
            {
                if (!IsShown(artPage, member))
                    continue;
                context.MarkID = member.ID;
                context.IsMarkSelected = member.IsSelected;
                member.Mark.Draw(context, Converter(pageView, display, artPage, device, member, resizeFactor));
            }
            ImGearARTPage.MarkRenderer.EndDraw(context);
        }

        public void B(IImGearScrollableView pageView, ImGearPageDisplay display, MBB device, int offsetX, int offsetY, bool flag,
            ImGearDisplayScaleSettings scaleSettings, double scale, bool transparencyColorSet, double resizeFactor)
        {
            ImGearARTPage artPage = display.ARTPage as ImGearARTPage;
            if (artPage == null || ImGearARTPage.MarkRenderer == null)
                return;
            ReferenceLayerContext context = NewContext(artPage, display, device, pageView, scaleSettings);
            foreach (ImGearARTGroupMember member in artPage.markList)
            {
                if (!member.IsSelected || !IsShown(artPage, member))
                    continue;
                context.MarkID = member.ID;
                context.IsMarkSelected = true;
                ImGearARTPage.MarkRenderer.DrawSelection(member.Mark, context,
                    Converter(pageView, display, artPage, device, member, resizeFactor), scale, true);
            }
        }

        public int C(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, MBB device,
            int offsetLeft, int offsetTop, bool transparencyColorSet, double resizeFactor)
        {
            return HitTest(devicePoint, pageView, display, device, offsetLeft, offsetTop, resizeFactor);
        }

        public int D(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, MBB device,
            int offsetLeft, int offsetTop, bool transparencyColorSet, double resizeFactor)
        {
            return HitTest(devicePoint, pageView, display, device, offsetLeft, offsetTop, resizeFactor);
        }

        /// <summary>
        /// The last mark drawn lies on top, so the marks are tested from the end; the first one
        /// hit gives its ID, and -1 means no mark is at the point.
        /// </summary>
        private static int HitTest(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, MBB device,
            int offsetLeft, int offsetTop, double resizeFactor)
        {
            ImGearARTPage artPage = display.ARTPage as ImGearARTPage;
            if (artPage == null)
                return -1;
            ReferenceLayerContext context = NewContext(artPage, display, device, pageView, null);
            ImGearDoublePoint point = new ImGearDoublePoint(devicePoint.X - offsetLeft, devicePoint.Y - offsetTop);
            for (int i = artPage.markList.Count - 1; i >= 0; i--)
            {
                ImGearARTGroupMember member = artPage.markList[i];
                if (!IsShown(artPage, member))
                    continue;
                context.MarkID = member.ID;
                context.IsMarkSelected = member.IsSelected;
                ImGearARTMarkHitTest result = member.Mark.HitTest(point, context,
                    Converter(pageView, display, artPage, device, member, resizeFactor), member.IsSelected);
                if (result != ImGearARTMarkHitTest.OUTSIDE)
                    return member.ID;
            }
            return -1;
        }

        private static bool IsShown(ImGearARTPage artPage, ImGearARTGroupMember member)
        {
            // Marks the caller may not view are skipped, as in the page's own drawing.
            if (artPage.AccessController != null && !artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, member.Mark))
                return false;
            return member.Mark.Visible;
        }

        private static ReferenceLayerContext NewContext(ImGearARTPage artPage, ImGearPageDisplay display, MBB device,
            IImGearScrollableView pageView, ImGearDisplayScaleSettings scaleSettings)
        {
            ReferenceLayerContext context = new ReferenceLayerContext(device, pageView, scaleSettings);
            context.AspectKind = artPage.AspectKind;
            if (display.Page != null && display.Page.DIB != null)
                context.ImageResolution = new ImGearResolution(display.Page.DIB.ImageResolution);
            return context;
        }

        private static G Converter(IImGearScrollableView pageView, ImGearPageDisplay display, ImGearARTPage artPage, MBB device,
            ImGearARTGroupMember member, double resizeFactor)
        {
            if (member.CoordinatesType == ImGearARTCoordinatesType.IMAGE_COORD && display.Page != null)
                return new I(pageView, display, artPage, device, member.ID, 0, resizeFactor);
            return new H(device);
        }
    }
}
