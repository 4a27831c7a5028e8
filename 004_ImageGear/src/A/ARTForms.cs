/*
 * Mark controllers turn the points collected by the annotation library's forms layer into
 * annotation marks, draw previews while points are collected, and later move or resize those
 * marks. Most rectangle-shaped controllers follow one pattern. CreateMark builds an inclusive
 * bounding box from the first two points, clones the matching annotator template and writes the
 * box onto the clone; UpdateBounds writes a new box straight onto the mark. Polygon and line
 * controllers keep vertex lists instead, and they move one vertex at a time, chosen by
 * markControllerData.PointId. Several controllers override colors or sizes only when
 * ImGearART.IsLegacyAppearanceModeEnabled is true. The two image-file controllers block inside
 * CreateMark on an open-file dialog and return null when it is not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Controller for highlighter marks. It overrides only CreateMark and UpdateBounds, so preview
    /// drawing and cursor handling come from ImGearARTFormsRectangleController.
    /// </summary>
    internal class HighlightMarkController : ImGearARTFormsRectangleController
    {
        public HighlightMarkController()
        {
        }

        /// <summary>
        /// Indexes 0 and 1 are read, so at least two points are required and any later points are
        /// ignored. Because the box uses min and abs, the result is the same whichever direction
        /// the user dragged.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            // Builds an inclusive bounding box of the two corners. For points (10,20) and (4,25):
            // Left is 4, Top is 20, Width is abs(4-10)+1 = 7 and Height is abs(25-20)+1 = 6. The
            // +1 makes a click with no movement give a 1x1 box instead of zero size.
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            // The new mark comes from the template's Clone. Only its bounds, and the legacy fill
            // below, are set here. The cast throws InvalidCastException if the template is not a
            // highlighter.
            ImGearARTHighlighter imGearARTHighlighter = (ImGearARTHighlighter)createData.Annotator.Templates.Highlight.Clone();
            imGearARTHighlighter.X = imGearRectangle.Left;
            imGearARTHighlighter.Width = imGearRectangle.Width;
            imGearARTHighlighter.Y = imGearRectangle.Top;
            imGearARTHighlighter.Height = imGearRectangle.Height;

            // In legacy appearance mode the fill is forced to RGB (255,255,0). Otherwise this
            // method leaves the fill as Clone returned it.
            if (ImGearART.IsLegacyAppearanceModeEnabled)
                imGearARTHighlighter.FillColor = new ImGearRGBQuad(255, 255, 0);
            return imGearARTHighlighter;
        }

        /// <summary>
        /// Copies the given bounds onto the mark as they are, with none of the min/abs/+1 handling
        /// that CreateMark applies. Any ordering or sizing of the rectangle is therefore the
        /// caller's job.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            // Each controller casts the mark to its own type, so passing a mark of another kind
            // throws InvalidCastException here.
            ImGearARTHighlighter imGearARTHighlighter = (ImGearARTHighlighter)mark;

            imGearARTHighlighter.X = newBounds.Left;
            imGearARTHighlighter.Y = newBounds.Top;
            imGearARTHighlighter.Width = newBounds.Width;
            imGearARTHighlighter.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Derives from EllipseMarkController but overrides CreateMark, DrawPreview and UpdateBounds,
    /// which are all of that class's overrides. What is left inherited, such as cursor handling,
    /// comes from the rectangle controller.
    /// </summary>
    internal class HollowEllipseMarkController : EllipseMarkController
    {
        public HollowEllipseMarkController()
        {
        }

        /// <summary>
        /// Uses the same corner-to-box math as the other rectangle controllers, but the result is a
        /// hollow-ellipse clone.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTHollowEllipse imGearARTHollowEllipse = (ImGearARTHollowEllipse)createData.Annotator.Templates.HollowEllipse.Clone();
            imGearARTHollowEllipse.X = imGearRectangle.Left;
            imGearARTHollowEllipse.Width = imGearRectangle.Width;
            imGearARTHollowEllipse.Y = imGearRectangle.Top;
            imGearARTHollowEllipse.Height = imGearRectangle.Height;

            // Legacy mode forces the border color to RGB (255,0,0).
            if (ImGearART.IsLegacyAppearanceModeEnabled)
                imGearARTHollowEllipse.BorderColor = new ImGearRGBQuad(255, 0, 0);
            return imGearARTHollowEllipse;
        }

        /// <summary>
        /// Draws an outline preview in place of the filled preview EllipseMarkController would
        /// draw, so the preview matches the hollow shape being created.
        /// </summary>
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            HollowEllipseMarkController.DrawEllipseOutline(previewData.Graphics, ImGearARTFormsMarkController.E(points));
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTHollowEllipse imGearARTHollowEllipse = (ImGearARTHollowEllipse)mark;

            imGearARTHollowEllipse.X = newBounds.Left;
            imGearARTHollowEllipse.Y = newBounds.Top;
            imGearARTHollowEllipse.Width = newBounds.Width;
            imGearARTHollowEllipse.Height = newBounds.Height;
        }

        /// <summary>
        /// Uses the same inclusive box that CreateMark computes, so the preview sits where the mark
        /// will be created. The points array needs at least two entries.
        /// </summary>
        internal static void DrawEllipseOutline(Graphics graphics, ImGearPoint[] points)
        {
            Pen pen = new Pen(ImGearARTFormsMarkController.D);
            // DrawEllipse takes a bounding rectangle as left, top, width and height. Width and
            // height include the same +1 as the mark.
            graphics.DrawEllipse(pen, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
            // A new pen is made on each call and disposed straight after drawing, which frees its
            // GDI+ handle.
            pen.Dispose();
        }
    }

    /// <summary>
    /// Controller for hollow polygons. These marks keep an ordered vertex list instead of a box, so
    /// no UpdateBounds override is given and handle drags go through Resize.
    /// </summary>
    internal class HollowPolygonMarkController : ImGearARTFormsPolyController
    {
        public HollowPolygonMarkController()
        {
        }

        /// <summary>
        /// Every collected point becomes a vertex, in collection order. Nothing here reads a fixed
        /// index.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);

            ImGearARTHollowPolygon imGearARTHollowPolygon = (ImGearARTHollowPolygon)createData.Annotator.Templates.HollowPolygon.Clone();
            // Removes every vertex the clone holds before the user's points are added. Without
            // this the new vertices would follow the template's vertices.
            imGearARTHollowPolygon.RemovePoints(0, imGearARTHollowPolygon.Points.Length);
            foreach (ImGearPoint imGearPoint in imGearPointArray)
                imGearARTHollowPolygon.AddPoint(imGearPoint);

            // Legacy mode forces the border color to RGB (255,0,0).
            if (ImGearART.IsLegacyAppearanceModeEnabled)
                imGearARTHollowPolygon.BorderColor = new ImGearRGBQuad(255, 0, 0);
            return imGearARTHollowPolygon;
        }

        /// <summary>
        /// Previews the outline of the points collected so far, using the same drawing as
        /// DrawPolygonOutline.
        /// </summary>
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            HollowPolygonMarkController.DrawPolygonOutline(previewData.Graphics, ImGearARTFormsMarkController.E(points));
        }

        /// <summary>
        /// Moves only the vertex at index markControllerData.PointId to the new point; all other
        /// vertices stay where they are.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
            ((ImGearARTHollowPolygon)mark).SetPoint(markControllerData.PointId, point);
        }

        /// <summary>
        /// Copies each point into a System.Drawing.Point array in the same order, because the GDI+
        /// drawing calls take that type.
        /// </summary>
        internal static void DrawPolygonOutline(Graphics graphics, ImGearPoint[] points)
        {
            Pen pen = new Pen(ImGearARTFormsMarkController.D);

            Point[] pointArray = new Point[points.Length];
            int index = 0;

            foreach (ImGearPoint imGearPoint in points)
                pointArray[index++] = new Point(imGearPoint.X, imGearPoint.Y);

            // Exactly two points are drawn as one segment with DrawLine. Any other count goes to
            // DrawPolygon, which closes the shape back to the first point.
            if (pointArray.Length == 2)
                graphics.DrawLine(pen, pointArray[0].X, pointArray[0].Y, pointArray[1].X, pointArray[1].Y);
            else
                graphics.DrawPolygon(pen, pointArray);

            pen.Dispose();
        }
    }

    /// <summary>
    /// Controller for hollow rectangles. The preview is delegated to
    /// ImGearARTFormsRectangleController.J. Creation and bounds follow the same box pattern as the
    /// highlighter.
    /// </summary>
    internal class HollowRectangleMarkController : ImGearARTFormsRectangleController
    {
        public HollowRectangleMarkController()
        {
        }

        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            ImGearARTFormsRectangleController.J(previewData.Graphics, points);
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTHollowRectangle imGearARTHollowRectangle = (ImGearARTHollowRectangle)createData.Annotator.Templates.HollowRectangle.Clone();
            imGearARTHollowRectangle.X = imGearRectangle.Left;
            imGearARTHollowRectangle.Width = imGearRectangle.Width;
            imGearARTHollowRectangle.Y = imGearRectangle.Top;
            imGearARTHollowRectangle.Height = imGearRectangle.Height;

            // Legacy mode forces the border color to RGB (255,0,0).
            if (ImGearART.IsLegacyAppearanceModeEnabled)
                imGearARTHollowRectangle.BorderColor = new ImGearRGBQuad(255, 0, 0);
            return imGearARTHollowRectangle;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTHollowRectangle imGearARTHollowRectangle = (ImGearARTHollowRectangle)mark;

            imGearARTHollowRectangle.X = newBounds.Left;
            imGearARTHollowRectangle.Y = newBounds.Top;
            imGearARTHollowRectangle.Width = newBounds.Width;
            imGearARTHollowRectangle.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Controller for hot-spot marks. It has no legacy-mode override, so this class sets nothing on
    /// the clone except its bounds.
    /// </summary>
    internal class HotSpotMarkController : ImGearARTFormsRectangleController
    {
        public HotSpotMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTHotSpot imGearARTHotSpot = (ImGearARTHotSpot)createData.Annotator.Templates.HotSpot.Clone();
            imGearARTHotSpot.X = imGearRectangle.Left;
            imGearARTHotSpot.Width = imGearRectangle.Width;
            imGearARTHotSpot.Y = imGearRectangle.Top;
            imGearARTHotSpot.Height = imGearRectangle.Height;

            return imGearARTHotSpot;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTHotSpot imGearARTHotSpot = (ImGearARTHotSpot)mark;

            imGearARTHotSpot.X = newBounds.Left;
            imGearARTHotSpot.Y = newBounds.Top;
            imGearARTHotSpot.Width = newBounds.Width;
            imGearARTHotSpot.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Controller for image marks. Their orientation is set from the annotator's current page when
    /// they are created.
    /// </summary>
    internal class ImageMarkController : ImGearARTFormsRectangleController
    {
        public ImageMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTImage imGearARTImage = (ImGearARTImage)createData.Annotator.Templates.Image.Clone();
            imGearARTImage.X = imGearRectangle.Left;
            imGearARTImage.Width = imGearRectangle.Width;
            imGearARTImage.Y = imGearRectangle.Top;
            imGearARTImage.Height = imGearRectangle.Height;
            // Orientation comes from the page's Orientation.Value passed through M, and only at
            // creation; UpdateBounds never changes it.
            imGearARTImage.Orientation = M(createData.Annotator.Page.Orientation.Value);
            return imGearARTImage;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTImage imGearARTImage = (ImGearARTImage)mark;

            imGearARTImage.X = newBounds.Left;
            imGearARTImage.Y = newBounds.Top;
            imGearARTImage.Width = newBounds.Width;
            imGearARTImage.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Asks the user for an image file while the mark is being created, then stores the first page
    /// of that file inside the mark.
    /// </summary>
    internal class EmbeddedImageMarkController : ImGearARTFormsRectangleController
    {
        public EmbeddedImageMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            // ShowDialog below blocks CreateMark until the user closes the dialog. The title,
            // filter and default extension come from EG.B.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = EG.B(12926);
            openFileDialog.Filter = EG.B(7887);
            openFileDialog.DefaultExt = EG.B(7926);
            // FilterIndex is 1-based in WinForms, so 1 preselects the first entry of the filter
            // string.
            openFileDialog.FilterIndex = 1;
            // RestoreDirectory makes the dialog put back the process's current directory when it
            // closes, so browsing here does not change how relative paths resolve afterwards.
            openFileDialog.RestoreDirectory = true;

            // Any result other than OK, such as Cancel or closing the window, disposes the dialog
            // and returns null instead of a mark.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                openFileDialog.Dispose();
                return null;
            }

            FileStream fileStream;
            // The file is opened read-only. The using block closes the stream when the method
            // returns, after LoadPage has read from it.
            using (fileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
            {
                // Page index 0 means only the first page of a multi-page file is loaded.
                // Exceptions from opening or decoding the file leave CreateMark uncaught.
                ImGearPage imGearPage = ImGearFileFormats.LoadPage(fileStream, 0);

                // The template is cloned only after a file has been chosen and loaded. A cancelled
                // dialog or a failed load therefore never produces a mark.
                ImGearARTImageEmb imGearARTImageEmb = (ImGearARTImageEmb)createData.Annotator.Templates.ImageEmbedded.Clone();
                imGearARTImageEmb.X = imGearRectangle.Left;
                imGearARTImageEmb.Width = imGearRectangle.Width;
                imGearARTImageEmb.Y = imGearRectangle.Top;
                imGearARTImageEmb.Height = imGearRectangle.Height;
                imGearARTImageEmb.Orientation = M(createData.Annotator.Page.Orientation.Value);
                // The loaded page is stored on the mark, so the mark carries image data rather
                // than a file path.
                imGearARTImageEmb.Page = imGearPage;
                return imGearARTImageEmb;
            }
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTImageEmb imGearARTImageEmb = (ImGearARTImageEmb)mark;

            imGearARTImageEmb.X = newBounds.Left;
            imGearARTImageEmb.Y = newBounds.Top;
            imGearARTImageEmb.Width = newBounds.Width;
            imGearARTImageEmb.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Like the embedded-image controller, except the mark is built from the chosen file's name. No
    /// file is opened or decoded here.
    /// </summary>
    internal class ReferencedImageMarkController : ImGearARTFormsRectangleController
    {
        public ReferencedImageMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = EG.B(12975);
            openFileDialog.Filter = EG.B(7887);
            openFileDialog.DefaultExt = EG.B(7926);
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            // On OK the mark is built directly with the ImGearARTImageRef constructor from the box
            // and the path. No annotator template is cloned, so no image template applies to it.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return new ImGearARTImageRef(imGearRectangle, openFileDialog.FileName)
                {
                    Orientation = M(createData.Annotator.Page.Orientation.Value)
                };
            }

            // Reached only when the dialog did not return OK. The dialog is disposed and null is
            // returned.
            openFileDialog.Dispose();
            return null;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTImageRef imageRef = (ImGearARTImageRef)mark;

            imageRef.X = newBounds.Left;
            imageRef.Y = newBounds.Top;
            imageRef.Width = newBounds.Width;
            imageRef.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Controller for audio marks. CreateMark sets only the bounds on the template clone, with no
    /// legacy overrides.
    /// </summary>
    internal class AudioMarkController : ImGearARTFormsRectangleController
    {
        public AudioMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTAudio imGearARTAudio = (ImGearARTAudio)createData.Annotator.Templates.Audio.Clone();
            imGearARTAudio.X = imGearRectangle.Left;
            imGearARTAudio.Width = imGearRectangle.Width;
            imGearARTAudio.Y = imGearRectangle.Top;
            imGearARTAudio.Height = imGearRectangle.Height;
            return imGearARTAudio;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTAudio imGearARTAudio = (ImGearARTAudio)mark;

            imGearARTAudio.X = newBounds.Left;
            imGearARTAudio.Y = newBounds.Top;
            imGearARTAudio.Width = newBounds.Width;
            imGearARTAudio.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Controller for text callouts. The box is handled by BoxMarkController, and a separate
    /// callout point is stored as an offset from the box's X/Y.
    /// </summary>
    internal class CalloutMarkController : BoxMarkController
    {
        public CalloutMarkController()
        {
        }

        /// <summary>
        /// PointId -1 means the box itself is being resized, so the base handles it. Any other id
        /// moves the callout point. Example: with the mark at X=100, Y=50, dragging to (130,90)
        /// stores Callout as (30,40).
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
            if (markControllerData.PointId == -1)
            {
                base.Resize(mark, point, markControllerData);
                return;
            }

            ImGearARTTextCallout imGearARTTextCallout = (ImGearARTTextCallout)mark;
            // The offset is relative to the mark's X/Y, matching the absolute position X +
            // Callout.X used in ManageCursor. Changing the box position therefore shifts where the
            // callout point lands.
            imGearARTTextCallout.Callout.X = point.X - imGearARTTextCallout.X;
            imGearARTTextCallout.Callout.Y = point.Y - imGearARTTextCallout.Y;
        }

        /// <summary>
        /// Decides whether the mouse is over the callout point and records the answer in
        /// markControllerData.PointId, which Resize reads to choose between box and callout
        /// handling.
        /// </summary>
        public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
        {
            ImGearARTTextCallout imGearARTTextCallout = (ImGearARTTextCallout)mark;

            // The first base pass sets the usual box cursor state before the callout point is
            // tested.
            base.ManageCursor(mark, mousePoint, markControllerData);

            // When there is no callout point the test is skipped, and PointId stays as the base
            // left it.
            if (imGearARTTextCallout.Callout != null)
            {
                // The callout point is stored relative to the mark, so its absolute position is
                // the mark's X/Y plus the offset. UpdateCursor compares that position with
                // mousePoint.
                ImGearARTFormsMarkController.UpdateCursor(new ImGearPoint(imGearARTTextCallout.X + imGearARTTextCallout.Callout.X, imGearARTTextCallout.Y + imGearARTTextCallout.Callout.Y), mousePoint, markControllerData);
                // A Hand cursor after UpdateCursor counts as a hit on the callout point and sets
                // PointId 0. Anything else sets -1, so Resize sends the drag to base box handling.
                if (markControllerData.Cursor == Cursors.Hand)
                    markControllerData.PointId = 0;
                else
                    markControllerData.PointId = -1;
            }

            // Base handling runs a second time, now that PointId has been set by the callout test.
            base.ManageCursor(mark, mousePoint, markControllerData);
        }

        /// <summary>
        /// Builds the box the same way as the other rectangle controllers. The callout offset is
        /// left as Clone returned it.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTTextCallout imGearARTTextCallout = (ImGearARTTextCallout)createData.Annotator.Templates.Callout.Clone();
            imGearARTTextCallout.X = imGearRectangle.Left;
            imGearARTTextCallout.Width = imGearRectangle.Width;
            imGearARTTextCallout.Y = imGearRectangle.Top;
            imGearARTTextCallout.Height = imGearRectangle.Height;
            return imGearARTTextCallout;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTTextCallout callout = (ImGearARTTextCallout)mark;

            callout.X = newBounds.Left;
            callout.Y = newBounds.Top;
            callout.Width = newBounds.Width;
            callout.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Controller for filled ellipses, and the base class of HollowEllipseMarkController, which
    /// replaces its preview with an outline.
    /// </summary>
    internal class EllipseMarkController : ImGearARTFormsRectangleController
    {
        public EllipseMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTEllipse imGearARTEllipse = (ImGearARTEllipse)createData.Annotator.Templates.Ellipse.Clone();
            imGearARTEllipse.X = imGearRectangle.Left;
            imGearARTEllipse.Width = imGearRectangle.Width;
            imGearARTEllipse.Y = imGearRectangle.Top;
            imGearARTEllipse.Height = imGearRectangle.Height;
            return imGearARTEllipse;
        }

        /// <summary>
        /// Previews a filled ellipse over the inclusive box of the first two points.
        /// </summary>
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            EllipseMarkController.FillEllipse(previewData.Graphics, ImGearARTFormsMarkController.E(points));
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTEllipse imGearARTEllipse = (ImGearARTEllipse)mark;

            imGearARTEllipse.X = newBounds.Left;
            imGearARTEllipse.Y = newBounds.Top;
            imGearARTEllipse.Width = newBounds.Width;
            imGearARTEllipse.Height = newBounds.Height;
        }

        /// <summary>
        /// Protected static, so derived controllers can reuse it. It fills the same inclusive box
        /// that CreateMark computes and disposes the brush after use.
        /// </summary>
        protected static void FillEllipse(Graphics graphics, ImGearPoint[] points)
        {
            SolidBrush solidBrush = new SolidBrush(ImGearARTFormsMarkController.D);
            graphics.FillEllipse(solidBrush, Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y), Math.Abs(points[1].X - points[0].X) + 1, Math.Abs(points[1].Y - points[0].Y) + 1);
            solidBrush.Dispose();
        }
    }

    /// <summary>
    /// Controller for straight lines with two endpoints. Resizing drags one endpoint at a time.
    /// </summary>
    internal class LineMarkController : ImGearARTFormsPolyController
    {
        public LineMarkController()
        {
        }

        /// <summary>
        /// Only points 0 and 1 become the start and end; any extra points are ignored.
        /// CanCreateMark below reports false for fewer than two points.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);

            ImGearARTLine line = createData.Annotator.Templates.Line;
            ImGearARTLine imGearARTLine = (ImGearARTLine)line.Clone();
            imGearARTLine.StartPoint = imGearPointArray[0];
            imGearARTLine.EndPoint = imGearPointArray[1];

            // The cap style is Round in legacy mode. Otherwise it is read from the template
            // itself, not from the clone.
            imGearARTLine.CapStyle = !ImGearART.IsLegacyAppearanceModeEnabled ? line.CapStyle : ImGearARTCapStyle.Round;

            // Legacy mode also forces a red color, full opacity (255) and a width of 2.
            if (ImGearART.IsLegacyAppearanceModeEnabled)
            {
                imGearARTLine.Color = new ImGearRGBQuad(255, 0, 0);
                imGearARTLine.Opacity = 255;
                imGearARTLine.Width = 2;
            }

            return imGearARTLine;
        }

        /// <summary>
        /// PointId 0 moves the start point and 1 moves the end point. Any other value, including
        /// -1, leaves the line unchanged.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
            ImGearARTLine line = (ImGearARTLine)mark;
            if (markControllerData.PointId == 0)
                line.StartPoint = point;
            if (markControllerData.PointId == 1)
                line.EndPoint = point;
        }

        /// <summary>
        /// On a one-dimensional array GetLength(0) equals Length, so a single click (one point) is
        /// rejected.
        /// </summary>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return ImGearARTFormsMarkController.E(points).GetLength(0) >= 2;
        }
    }

    /// <summary>
    /// Controller for pin-up text marks. Box interaction comes from BoxMarkController.
    /// </summary>
    internal class PinUpMarkController : BoxMarkController
    {
        public PinUpMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);
            ImGearRectangle imGearRectangle = new ImGearRectangle(Math.Min(imGearPointArray[0].X, imGearPointArray[1].X), Math.Min(imGearPointArray[0].Y, imGearPointArray[1].Y), Math.Abs(imGearPointArray[1].X - imGearPointArray[0].X) + 1, Math.Abs(imGearPointArray[1].Y - imGearPointArray[0].Y) + 1);

            ImGearARTPinUpText imGearARTPinUpText = (ImGearARTPinUpText)createData.Annotator.Templates.PinUp.Clone();
            imGearARTPinUpText.X = imGearRectangle.Left;
            imGearARTPinUpText.Width = imGearRectangle.Width;
            imGearARTPinUpText.Y = imGearRectangle.Top;
            imGearARTPinUpText.Height = imGearRectangle.Height;

            // Legacy mode forces red text and a font size of 6.
            if (ImGearART.IsLegacyAppearanceModeEnabled)
            {
                imGearARTPinUpText.TextColor = new ImGearRGBQuad(255, 0, 0);
                imGearARTPinUpText.FontSize = 6f;
            }
            return imGearARTPinUpText;
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
        {
            ImGearARTPinUpText imGearARTPinUpText = (ImGearARTPinUpText)mark;

            imGearARTPinUpText.X = newBounds.Left;
            imGearARTPinUpText.Y = newBounds.Top;
            imGearARTPinUpText.Width = newBounds.Width;
            imGearARTPinUpText.Height = newBounds.Height;
        }
    }

    /// <summary>
    /// Point marks derive directly from ImGearARTFormsMarkController and switch off the interactive
    /// parts: no preview, no cursor change and no resize.
    /// </summary>
    internal class PointMarkController : ImGearARTFormsMarkController
    {
        public PointMarkController()
        {
        }

        /// <summary>
        /// Returns true whatever the point count. CreateMark still reads index 0, so it needs at
        /// least one point.
        /// </summary>
        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            return true;
        }

        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
        }

        public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
        {
        }

        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
        }

        /// <summary>
        /// Uses only the first point, copied to X and Y. A point mark has no size to set.
        /// </summary>
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);

            ImGearARTPoint imGearARTPoint = (ImGearARTPoint)createData.Annotator.Templates.Point.Clone();
            imGearARTPoint.X = imGearPointArray[0].X;
            imGearARTPoint.Y = imGearPointArray[0].Y;
            return imGearARTPoint;
        }
    }

    /// <summary>
    /// Controller for filled polygons, the counterpart of HollowPolygonMarkController. Vertices are
    /// handled the same way, but the preview is filled.
    /// </summary>
    internal class PolygonMarkController : ImGearARTFormsPolyController
    {
        public PolygonMarkController()
        {
        }

        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData)
        {
            ImGearPoint[] imGearPointArray = ImGearARTFormsMarkController.E(points);

            ImGearARTPolygon imGearARTPolygon = (ImGearARTPolygon)createData.Annotator.Templates.Polygon.Clone();
            // Removes the clone's vertices first, so the mark ends up with exactly the user's
            // points.
            imGearARTPolygon.RemovePoints(0, imGearARTPolygon.Points.Length);
            foreach (ImGearPoint point in imGearPointArray)
                imGearARTPolygon.AddPoint(point);
            return imGearARTPolygon;
        }

        /// <summary>
        /// Previews the points collected so far as a filled shape.
        /// </summary>
        public override void DrawPreview(IEnumerable<ImGearPoint> points, ImGearARTFormsPreviewData previewData)
        {
            PolygonMarkController.FillPolygon(previewData.Graphics, ImGearARTFormsMarkController.E(points));
        }

        /// <summary>
        /// Moves the vertex at index markControllerData.PointId and leaves the rest in place.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
        {
            ((ImGearARTPolygon)mark).SetPoint(markControllerData.PointId, point);
        }

        /// <summary>
        /// Internal static, and takes the points in the same order they become vertices in
        /// CreateMark.
        /// </summary>
        internal static void FillPolygon(Graphics graphics, ImGearPoint[] points)
        {
            Point[] pointArray = new Point[points.Length];
            int index = 0;

            foreach (ImGearPoint imGearPoint in points)
                pointArray[index++] = new Point(imGearPoint.X, imGearPoint.Y);

            // A fill of only two points has no area, so exactly two points are drawn as a line
            // with a pen. Other counts are filled with a brush, and each GDI object is disposed
            // right after use.
            if (pointArray.Length == 2)
            {
                Pen pen = new Pen(ImGearARTFormsMarkController.D);
                graphics.DrawLine(pen, pointArray[0].X, pointArray[0].Y, pointArray[1].X, pointArray[1].Y);
                pen.Dispose();
            }
            else
            {
                SolidBrush solidBrush = new SolidBrush(ImGearARTFormsMarkController.D);
                graphics.FillPolygon(solidBrush, pointArray);
                solidBrush.Dispose();
            }
        }
    }
}
