using App.Pdf;

namespace Core
{
    internal sealed partial class SvgPageExporter
    {
        /// <summary>
        /// Writes the clip of an element as an SVG clip path: the rectangle where the bounding boxes
        /// of the clip's elements meet, in the exporter's current page transform. Identical
        /// rectangles share one clip id, as the form clips do.
        /// </summary>
        private sealed class SvgContentWriter
        {
            private readonly SvgPageExporter exporter;
            private readonly ImageGear.Formats.PDF.ImGearPDEClip clip;
            private string clipId = string.Empty;

            internal SvgContentWriter(SvgPageExporter exporter, ImageGear.Formats.PDF.ImGearPDEClip clip)
            {
                this.exporter = exporter;
                this.clip = clip;
            }

            /// <summary>Annotations and page content are clipped alike.</summary>
            internal void WriteClipPaths(bool renderingAnnotation)
            {
                ImageGear.Formats.PDF.ImGearPDFFixedRect bounds = null;
                int count = this.clip.GetElementCount();
                for (int index = 0; index < count; index++)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEElement clipElement = this.clip.GetElement(index))
                    {
                        bounds = this.exporter.IntersectRects(bounds, clipElement.GetBBox());
                    }
                }
                PageMatrix transform = new PageMatrix(this.exporter.page, this.exporter.matrixStack.ToArray(), null);
                this.clipId = this.exporter.RegisterClipRectangle(this.exporter.TransformBounds(bounds, transform));
            }

            internal string GetClipId()
            {
                return this.clipId;
            }
        }
    }
}
