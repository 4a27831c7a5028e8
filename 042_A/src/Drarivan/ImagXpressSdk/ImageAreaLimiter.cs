/*
 * Keeps points and rectangles inside the bounds of the page's image, but only when
 * annotator.J.FG() returns true; otherwise each method returns its input unchanged or changes
 * nothing. In image coordinates, X is clamped to the range 0 to the DIB width and Y to the range 0
 * to the DIB height, with both ends included. The device-coordinate overloads convert to image
 * coordinates with oPage.ConvertCoordinates, clamp, and convert back. OnSelect and OnMove only
 * forward to IsOutsideImage and to the array Clip.
 */
using System;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Controls;
using ImageGear.ART;
using System.Windows;

namespace A
{
    //Class used once a mouse click happens on the image.
    internal class ImageAreaLimiter
    {
        AnnotationToolManager annotator;
        ImGearARTPage oPage;

        public ImageAreaLimiter(AnnotationToolManager oAnnotator, ImGearARTPage oPage)
        {
            // We need the annotator and the current page number to get to the correct mark.
            this.annotator = oAnnotator;
            this.oPage = oPage;
        }

        // Keeps a point in image coordinates within the image bounds.
        public IImGearPoint Clip(IImGearPoint oPoint)
        {
            // The result is a new point, so the caller's point is not the one that gets clamped.
            IImGearPoint oReturnPoint = new ImGearPoint(oPoint);

            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                int iWidth = annotator.J.NF.Page.DIB.Width;
                int iHeight = annotator.J.NF.Page.DIB.Height;

                // With a width of 100, an X of 120 becomes 100 and an X of -5 becomes 0. The width
                // itself is allowed, not width minus one.
                if (oPoint.X > iWidth) { oReturnPoint.X = iWidth; }
                if (oPoint.Y > iHeight) { oReturnPoint.Y = iHeight; }
                if (oPoint.X < 0) { oReturnPoint.X = 0; }
                if (oPoint.Y < 0) { oReturnPoint.Y = 0; }
            }

            return oReturnPoint;
        }

        /// <summary>
        /// Unlike the single-point overload, this one writes the clamped values back into the
        /// caller's array.
        /// </summary>
        public void Clip(ImGearPoint[] oPoints)
        {
            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                int iWidth = annotator.J.NF.Page.DIB.Width;
                int iHeight = annotator.J.NF.Page.DIB.Height;

                for (int i = 0; i < oPoints.Length; i++)
                {
                    if (oPoints[i].X > iWidth) { oPoints[i].X = iWidth; }
                    if (oPoints[i].Y > iHeight) { oPoints[i].Y = iHeight; }
                    if (oPoints[i].X < 0) { oPoints[i].X = 0; }
                    if (oPoints[i].Y < 0) { oPoints[i].Y = 0; }
                }
            }
        }

        /// <summary>
        /// Offset is called on the caller's rectangle with the negated offsets, and the result is
        /// clipped. Each offset is then replaced by the distance between a clipped edge and the
        /// original edge: the right or bottom edge when the offset was positive, otherwise the left
        /// or top edge.
        /// </summary>
        public void Clip(IImGearRectangle oRect, ref int iXOffset, ref int iYOffset)
        {
            // A null rectangle leaves both offsets unchanged.
            if (oRect == null) { return; }

            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                int iLeft = oRect.Left;
                int iTop = oRect.Top;
                int iRight = oRect.Right;
                int iBottom = oRect.Bottom;

                oRect.Offset(-iXOffset, -iYOffset);
                IImGearRectangle oNewRect = Clip(oRect);

                iXOffset = iXOffset > 0 ? oNewRect.Right - iRight : oNewRect.Left - iLeft;
                iYOffset = iYOffset > 0 ? oNewRect.Bottom - iBottom : oNewRect.Top - iTop;
            }
        }

        /// <summary>
        /// Both corners are clipped through the point overload, which checks FG() on its own, and a
        /// new rectangle is built from the results.
        /// </summary>
        public IImGearRectangle Clip(IImGearRectangle oRect)
        {
            IImGearPoint oLP = Clip(new ImGearPoint(oRect.Left, oRect.Top));
            IImGearPoint oRP = Clip(new ImGearPoint(oRect.Right, oRect.Bottom));

            IImGearRectangle oReturnRect = new ImGearRectangle(oLP, oRP);
            return oReturnRect;
        }

        /// <summary>
        /// For example, a device point that maps to image point (104.6, 20.2) on an image 100 wide
        /// is rounded to (105, 20), clamped to (100, 20) and converted back. Because of the
        /// rounding, a point already inside the image can still move by up to half an image pixel.
        /// </summary>
        public System.Windows.Point Clip(System.Windows.Point point)
        {
            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                ImGearDoublePoint[] aPoint = { new ImGearDoublePoint(point.X, point.Y) };

                oPage.ConvertCoordinates(annotator.J, annotator.J.NF, ImGearCoordConvModes.DEVICE_TO_IMAGE, aPoint);

                ImGearPoint[] newPoints = { new ImGearPoint((int)Math.Round(aPoint[0].X), (int)Math.Round(aPoint[0].Y)) };
                newPoints[0] = (ImGearPoint)Clip((IImGearPoint)newPoints[0]);

                oPage.ConvertCoordinates(annotator.J, annotator.J.NF, ImGearCoordConvModes.IMAGE_TO_DEVICE, newPoints);
                return (new System.Windows.Point(newPoints[0].X, newPoints[0].Y));
            }
            return point;
        }

        /// <summary>
        /// Clone gives a separate array for the two conversions and the clamp, and that array is
        /// what is returned. When FG() is false, the caller's own array comes back.
        /// </summary>
        public ImGearPoint[] ClipWindowPoints(ImGearPoint[] points)
        {
            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                ImGearPoint[] tempPoints = (ImGearPoint[])points.Clone();
                oPage.ConvertCoordinates(annotator.J, annotator.J.NF, ImGearCoordConvModes.DEVICE_TO_IMAGE, tempPoints);

                Clip(tempPoints);

                oPage.ConvertCoordinates(annotator.J, annotator.J.NF, ImGearCoordConvModes.IMAGE_TO_DEVICE, tempPoints);

                return tempPoints;
            }
            return points;
        }

        /// <summary>IsOutsideImage, as the annotator base's states call it: whether a selection may not start at the point.</summary>
        public bool OnSelect(IImGearPoint point)
        {
            return IsOutsideImage(point);
        }

        /// <summary>Clip, as the annotator base's states call it: keeps the points inside the image.</summary>
        public void OnMove(ImGearPoint[] points)
        {
            Clip(points);
        }

        /// <summary>
        /// A point exactly on the width or height edge counts as inside, which matches the range
        /// Clip clamps to. The method returns false whenever FG() is false.
        /// </summary>
        public bool IsOutsideImage(IImGearPoint point)
        {
            //Is this the clipped annotator?
            if (annotator.J.FG())
            {
                int iWidth = annotator.J.NF.Page.DIB.Width;
                int iHeight = annotator.J.NF.Page.DIB.Height;

                if (point.X < 0 || point.Y < 0 || point.X > iWidth || point.Y > iHeight)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
