/*
 * Converts shapes and settings between ImageGear vector or annotation data and PDF objects. The
 * drawing methods append PDF content-stream operators (m, l, c, h and a painting operator) to a
 * string passed by reference, and the other methods read and write PDF dictionaries.
 * AddSegmentPolygon and AddPolygon turn point lists into paths offset from RAB's left and top
 * edges. The arrow helpers draw heads and widen a fixed-point bounding rectangle through
 * AdjustFixedRect. RunViews and toShading write a background color as PZBaseExtGState → AIS → BC,
 * and ParsePDF and RunPDF read that same chain back into an RGB quad, while GetMatrix inverts
 * 12-value matrices found under a stream's Shading entry and emits them as text.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Collections;

using ImageGear.Core;
using ImageGear.Vector;
using ImageGear.Formats.PDF;
using ImageGear.ART.XML;
using ImageGear.Formats.Vector;

namespace ImageGear.Formats.PDF
{
	// class SPC
	//
	// Private class for PDF formats transformation.
	//
	internal partial class SPC : ImGearPDFObject
	{
        // Methods of this class

        /// <summary>
        /// Draws an ellipse, circle 
        /// </summary>
        /// 
        /// <param name="sPath">ref PS command</param>
        /// <param name="nWidth">line width</param>
        /// <param name="oRect">rectangle bouds</param>
        /// <param name="bFill">is filled?</param>
        private void AddEllipse(ref string sPath, double nWidth, ImGearPDFFixedRect oRect, bool bFill)
        {
            // Builds a closed ellipse from four cubic Bézier curves, starting at the top center
            // and passing through the right, bottom and left extremes back to the top; coordinates
            // are inset by half the line width so the stroke stays inside oRect.
            double x = 0.0;
            double y = 0.0;
            double x1 = 0.0;
            double y1 = 0.0;
            double x2 = 0.0;
            double y2 = 0.0;
            double x3 = 0.0;
            double y3 = 0.0;
            // The center is computed from fixed-point edges in integer arithmetic, so an odd span
            // is truncated by at most one fixed unit; e.g. Left 0 and Right 7 give 3.
            int nXcenter = (oRect.Right - oRect.Left) / 2 + oRect.Left;
            int nYcenter = (oRect.Top - oRect.Bottom) / 2 + oRect.Bottom;
            // The factor 4/3·(√2−1) ≈ 0.5523 is the usual constant for approximating a quarter
            // ellipse with one cubic Bézier; each handle sits this fraction of the radius away
            // from its curve end, along the tangent.
            double nYhandle = (Math.Sqrt(2.0) - 1) * 4 / 3;
            // The inset is half the width; a zero width stays zero and later selects the painting
            // operators that do not stroke.
            nWidth /= 2.0;
            x = ImGearPDF.FixedToDouble(nXcenter);
            y = ImGearPDF.FixedToDouble(oRect.Top) - nWidth;
            // The moveto goes to the top center, one half width below the top edge.
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} m\n", x, y);
            // First quarter, from the top to the right extreme: the first handle lies on the inset
            // top line and the second on the inset right line, each 0.5523 of the radius from the
            // curve's ends.
            x1 = ImGearPDF.FixedToDouble(oRect.Right - nXcenter) * nYhandle + ImGearPDF.FixedToDouble(nXcenter);
            y1 = ImGearPDF.FixedToDouble(oRect.Top) - nWidth;
            x2 = ImGearPDF.FixedToDouble(oRect.Right) - nWidth;
            y2 = ImGearPDF.FixedToDouble(oRect.Top - nYcenter) * nYhandle + ImGearPDF.FixedToDouble(nYcenter);
            x3 = ImGearPDF.FixedToDouble(oRect.Right) - nWidth;
            y3 = ImGearPDF.FixedToDouble(nYcenter);
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} c\n", x1, y1, x2, y2, x3, y3);
            // Second quarter, from the right extreme to the bottom center.
            x1 = ImGearPDF.FixedToDouble(oRect.Right) - nWidth;
            y1 = ImGearPDF.FixedToDouble(nYcenter) - ImGearPDF.FixedToDouble(nYcenter - oRect.Bottom) * nYhandle;
            x2 = ImGearPDF.FixedToDouble(oRect.Right - nXcenter) * nYhandle + ImGearPDF.FixedToDouble(nXcenter);
            y2 = ImGearPDF.FixedToDouble(oRect.Bottom) + nWidth;
            x3 = ImGearPDF.FixedToDouble(nXcenter);
            y3 = ImGearPDF.FixedToDouble(oRect.Bottom) + nWidth;
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} c\n", x1, y1, x2, y2, x3, y3);
            // Third quarter, from the bottom center to the left extreme.
            x1 = ImGearPDF.FixedToDouble(nXcenter) - ImGearPDF.FixedToDouble(nXcenter - oRect.Left) * nYhandle;
            y1 = ImGearPDF.FixedToDouble(oRect.Bottom) + nWidth;
            x2 = ImGearPDF.FixedToDouble(oRect.Left) + nWidth;
            y2 = ImGearPDF.FixedToDouble(nYcenter) - ImGearPDF.FixedToDouble(nYcenter - oRect.Bottom) * nYhandle;
            x3 = ImGearPDF.FixedToDouble(oRect.Left) + nWidth;
            y3 = ImGearPDF.FixedToDouble(nYcenter);
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} c\n", x1, y1, x2, y2, x3, y3);
            // Fourth quarter, from the left extreme back to the starting top center, which closes
            // the outline.
            x1 = ImGearPDF.FixedToDouble(oRect.Left) + nWidth;
            y1 = ImGearPDF.FixedToDouble(oRect.Top - nYcenter) * nYhandle + ImGearPDF.FixedToDouble(nYcenter);
            x2 = ImGearPDF.FixedToDouble(nXcenter) - ImGearPDF.FixedToDouble(nXcenter - oRect.Left) * nYhandle;
            y2 = ImGearPDF.FixedToDouble(oRect.Top) - nWidth;
            x3 = ImGearPDF.FixedToDouble(nXcenter);
            y3 = ImGearPDF.FixedToDouble(oRect.Top) - nWidth;
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} c\n", x1, y1, x2, y2, x3, y3);
            // h closes the subpath, and the paint operator depends on fill and width: filled with
            // width 0 gives f (fill only), filled with a width gives B (fill then stroke),
            // unfilled with width 0 gives n (end the path, paint nothing), and otherwise S
            // (stroke).
            sPath += String.Format("h\n");
            if (bFill)
                if (nWidth == 0.0)
                    sPath += String.Format("f\n");
                else
                    sPath += String.Format("B\n");
            else
                if (nWidth == 0.0)
                    sPath += String.Format("n\n");
                else
                    sPath += String.Format("S\n");
        }
        /// <summary>
        /// Draws polygon segment
        /// </summary>
        /// 
        /// <param name="sPath">ref PS command</param>
        /// <param name="dp">points</param>
        /// <param name="nWidth">line width</param>
        /// <param name="oRect">rectangle bouds</param>
        /// <param name="oHeadStart">head point start</param>
        /// <param name="oHeadEnd">head point stop</param>
        private void AddSegmentPolygon(ref string sPath, ImGearARTXMLpoint[] dp, double nWidth, ImGearPDFFixedRect oRect, ImGearARTXMLhead oHeadStart, ImGearARTXMLhead oHeadEnd)
        {
            // Sanity checking
            if (!(null != dp) || dp.Length < 2)
            {
                // Nothing is written for a null list or for fewer than two points, since a segment
                // needs a start and an end and the head code reads dp[1] and dp[Length - 2].
                return;
            }
            // Normalization of input points for arrows (switching of last end of polygon)
            ImGearDoublePoint ptS = new ImGearDoublePoint(ImGearPDF.FixedToDouble(RAB.Left) + dp[0].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[0].Y);
            // Points are stored relative to RAB's top-left: X is added to RAB.Left and Y is
            // subtracted from RAB.Top, so Y grows downward in dp and upward in PDF space; e.g.
            // RAB.Left 100, RAB.Top 500 and dp (10, 20) give (110, 480). ptSn gives the direction
            // of the start head.
            ImGearDoublePoint ptSn = new ImGearDoublePoint(ImGearPDF.FixedToDouble(RAB.Left) + dp[1].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[1].Y);
            // Each end and its neighbour go to AddHeadLine with that end's head before any text is
            // written, because the moveto and the final lineto below use ptS and ptE.
            AddHeadLine(ptS, ptSn, nWidth, oHeadStart);
            // The end head uses the last point and the one before it, so its direction runs back
            // along the final segment; with two points, both heads use the same pair in reverse
            // order.
            ImGearDoublePoint ptE = new ImGearDoublePoint(ImGearPDF.FixedToDouble(RAB.Left) + dp[dp.Length - 1].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[dp.Length - 1].Y);
            ImGearDoublePoint ptEn = new ImGearDoublePoint(ImGearPDF.FixedToDouble(RAB.Left) + dp[dp.Length - 2].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[dp.Length - 2].Y);
            AddHeadLine(ptE, ptEn, nWidth, oHeadEnd);
            // Output
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} m\n", ptS.X, ptS.Y);
            // Interior points 1 to Length − 2 are converted directly; with exactly two points this
            // loop writes nothing and the path is the single line from ptS to ptE.
            for (int i = 1; i < dp.Length - 1; i++)
                sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", ImGearPDF.FixedToDouble(RAB.Left) + dp[i].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[i].Y);
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", ptE.X, ptE.Y);
            // The line is only stroked (S) and never filled; the heads follow as separate subpaths
            // after it.
            sPath += String.Format("S\n");
            // Arrow processing
            AddHeadLineArrow(ref sPath, ptS, ptSn, nWidth, oRect, oHeadStart);
            // Both heads use the same tip and neighbour pairs as above, and AddHeadLineArrow also
            // widens oRect around each barb end.
            AddHeadLineArrow(ref sPath, ptE, ptEn, nWidth, oRect, oHeadEnd);
        }
        /// <summary>
        /// Cut line for arrows
        /// </summary>
        /// 
        /// <param name="oS">start point</param>
        /// <param name="oE">stop point</param>
        /// <param name="nWidth">line width</param>
        /// <param name="oHead">head point</param>
        private void AddHeadLine(ImGearDoublePoint oS, ImGearDoublePoint oE, double nWidth, ImGearARTXMLhead oHead)
        {
            // Sanity checking
            if (oHead == null)
                return;
            // Switcher
            double nA = 3.1415926535 * oHead.Angle / 180.0;
            // Pulls both points toward each other along their line by nK = nWidth / sin(angle) /
            // 2, where the angle is the head's Angle converted from degrees to radians; e.g. width
            // 2 and 30° give 2 / 0.5 / 2 = 2 units. At that distance a point lies half a line
            // width from each side of a head whose sides open at that angle. A null head leaves
            // the points unchanged.
            double nX = oE.X - oS.X;
            double nY = oE.Y - oS.Y;
            double nR = Math.Sqrt(Math.Pow(nX, 2) + Math.Pow(nY, 2));
            double nK = nWidth / Math.Sin(nA) / 2.0;
            // Coincident points are left unchanged so there is no division by zero. Moving both
            // ends by the same amount keeps the direction from oS to oE, as long as 2·nK is
            // smaller than the length.
            if (Math.Abs(nR) > 0)
            {
                oS.X = oS.X + nK * nX / nR;
                oS.Y = oS.Y + nK * nY / nR;
                oE.X = oE.X - nK * nX / nR;
                oE.Y = oE.Y - nK * nY / nR;
            }
        }
        /// <summary>
        /// Create heads for segments
        /// </summary>
        ///
        /// <param name="sPath">ref PS command</param>
        /// <param name="oS">start point</param>
        /// <param name="oE">stop point</param>
        /// <param name="nWidth">line width</param>
        /// <param name="oRect">rectangle bouds</param>
        /// <param name="oHead">head point</param>
        private void AddHeadLineArrow(ref string sPath, ImGearDoublePoint oS, ImGearDoublePoint oE, double nWidth, ImGearPDFFixedRect oRect, ImGearARTXMLhead oHead)
        {
            // Head
            ImGearPDFAtom oStyle = HeadStyle(oHead);
            // Sanity checking
            if (oStyle.String == "square")
                return;
            // Switcher
            double nA = 3.1415926535 * oHead.Angle / 180.0;
            // Draws a head at tip oS as two barbs: the vector from oS to oE is rotated by +angle
            // and −angle and scaled to the head's Length. E.g. oS (0, 0), oE (10, 0), 30° and
            // Length 5 give barbs at (4.33, 2.5) and (4.33, −2.5). The square style draws nothing.
            double nX = oE.X - oS.X;
            double nY = oE.Y - oS.Y;
            double nR = Math.Sqrt(Math.Pow(nX, 2) + Math.Pow(nY, 2));
            // This is a standard 2D rotation of (nX, nY) by nA; dividing by nR later makes the
            // vector unit length before Length scales it.
            double nXt = nX * Math.Cos(nA) - nY * Math.Sin(nA);
            double nYt = nX * Math.Sin(nA) + nY * Math.Cos(nA);
            double nXs = oS.X;
            double nYs = oS.Y; 
            // A zero-length direction leaves the barb on the tip itself instead of dividing by
            // zero.
            if (Math.Abs(nR) > 0)
            {
                nXs = nXs + nXt * oHead.Length / nR;
                nYs = nYs + nYt * oHead.Length / nR;
            }
            // Each barb end, padded by the full line width, is folded into oRect so the bounds
            // cover the head.
            AdjustFixedRect(oRect, nWidth, nXs, nYs);
            // The same rotation by −nA gives the mirror barb on the other side of the line.
            nXt = nX * Math.Cos(-1 * nA) - nY * Math.Sin(-1 * nA);
            nYt = nX * Math.Sin(-1 * nA) + nY * Math.Cos(-1 * nA);
            double nXu = oS.X;
            double nYu = oS.Y; 
            if (Math.Abs(nR) > 0)
            {
                nXu = nXu + nXt * oHead.Length / nR;
                nYu = nYu + nYt * oHead.Length / nR;
            }
            AdjustFixedRect(oRect, nWidth, nXu, nYu);
            // The path runs barb, tip, barb, which gives a V with its point at oS.
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} m\n", nXs, nYs);
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", oS.X, oS.Y);
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", nXu, nYu);
            // open_arrow strokes the V; closed_arrow uses B, which fills the triangle the V
            // implies and strokes its two sides.
            if (oStyle.String == "open_arrow")
                sPath += String.Format("S\n");
            else
                if (oStyle.String == "closed_arrow")
                    sPath += String.Format("B\n");
        }
        /// <summary>
        /// Adjust FixedRect depend on drawing point
        /// </summary>
        /// 
        /// <param name="oRect">PDF coordinates</param>
        /// <param name="nWidth">line width</param>
        /// <param name="nX">X</param>
        /// <param name="nY">Y</param>
        private void AdjustFixedRect(ImGearPDFFixedRect oRect, double nWidth, double nX, double nY)
        {
            // Grows oRect to contain a square of half-side nWidth around (nX, nY), converted to
            // fixed point; edges only ever move outward. E.g. Left at 10 with point x 8 and width
            // 1 moves Left to 7, while point x 12 leaves it at 10.
            oRect.Left = Math.Min(oRect.Left, ImGearPDF.DoubleToFixed(nX - nWidth));
            oRect.Bottom = Math.Min(oRect.Bottom, ImGearPDF.DoubleToFixed(nY - nWidth));
            oRect.Right = Math.Max(oRect.Right, ImGearPDF.DoubleToFixed(nX + nWidth));
            oRect.Top = Math.Max(oRect.Top, ImGearPDF.DoubleToFixed(nY + nWidth));
        }
        /// <summary>
        /// Draws polyline
        /// </summary>
        /// 
        /// <param name="sPath">ref PS command</param>
        /// <param name="dp">double points</param>
        /// <param name="nWidth">line width</param>
        /// <param name="oRect">rectangle bouds</param>
        /// <param name="bFill">is filled?</param>
        private void AddPolygon(ref string sPath, ImGearARTXMLpoint[] dp, double nWidth, ImGearPDFFixedRect oRect, bool bFill) 
        {
            // Sanity checking
            if (null == dp || dp.Length < 2)
            {
                // A null list or fewer than two points adds nothing.
                return;
            }
            // Progress
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} m\n", ImGearPDF.FixedToDouble(RAB.Left) + dp[0].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[0].Y);
            // Every point after the first becomes a lineto, using the same RAB-relative conversion
            // as AddSegmentPolygon, and each point is folded into oRect, padded by nWidth.
            for (int i = 1; i < dp.Length; i++)
            {
                sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", ImGearPDF.FixedToDouble(RAB.Left) + dp[i].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[i].Y);
                AdjustFixedRect(oRect, nWidth, ImGearPDF.FixedToDouble(RAB.Left) + dp[i].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[i].Y);
            }
            // An explicit lineto back to the first point, followed by h, closes the ring; the
            // first point enters oRect here, after the loop.
            sPath += String.Format(CultureInfo.InvariantCulture, "{0} {1} l\n", ImGearPDF.FixedToDouble(RAB.Left) + dp[0].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[0].Y);
            AdjustFixedRect(oRect, nWidth, ImGearPDF.FixedToDouble(RAB.Left) + dp[0].X, ImGearPDF.FixedToDouble(RAB.Top) - dp[0].Y);
            sPath += String.Format("h\n");
            // The paint choice matches AddEllipse (f, B, n or S from the fill flag and a zero
            // width), but here the width is not halved and the outline is not inset.
            if (bFill)
                if (nWidth == 0.0)
                    sPath += String.Format("f\n");
                else
                    sPath += String.Format("B\n");
            else
                if (nWidth == 0.0)
                    sPath += String.Format("n\n");
                else
                    sPath += String.Format("S\n");
        }
        /// <summary>
        /// Update each atom with font
        /// </summary>
        /// 
        /// <param name="A">ref resource dictionary</param>
        /// <param name="C">ref stream of PS</param>
        /// <param name="B">zoom</param>
        /// <param name="D">PDF coordinates</param>
        /// <param name="E">atom list</param>
        /// <param name="F">color </param>
        private void AddAtoms(ImGearPDFBasDict A, ref string C, double B, ImGearPDFFixedRect D, System.Collections.ArrayList E, string F)
        {
            // OutPut
            ImGearPDFPathConverter G = new ImGearPDFPathConverter(B, D);
            // Collects text atoms into one path through an ImGearPDFPathConverter set up with zoom
            // B and rectangle D; Begin comes before the putAtom calls, and End comes after them
            // before getPath returns the text.
            G.Begin();
            // Every element of E is cast to AtomAndFont, so any other type in the list throws
            // InvalidCastException.
            foreach (AtomAndFont J in E)
            {
                ImGearARTXMLrgb color;
                // An atom without its own color is drawn black; Reserved is set but is not passed
                // to putAtom.
                if (null != J.Color)
                    color = J.Color;
                else
                {
                    color = new ImGearARTXMLrgb();
                    color.Red = 0;
                    color.Green = 0;
                    color.Blue = 0;
                    color.Reserved = 0;
                }
                G.putAtom(Z, A, J.Atom, J.Font.Name, J.Font.Size, J.Font.Style, color.Red, color.Green, color.Blue);
            }
            G.End();
            string H = "";
            // Every literal D:KEY in the generated text is replaced with F before the text is
            // appended to C.
            G.getPath(ref H);
            H = H.Replace("D:KEY", F);
            C += H;
            // The converter is disposed only after its path has been copied out.
            G.Dispose();
        }
        /// <summary>
        /// Get ID PDF object value
        /// </summary>
        /// 
        /// <param name="A">position resource dictionary</param>
        private string GetID(ImGearPDFBasDict A)
        {
            // Returns the string stored under D:KEY, or an empty string when the key is absent; an
            // entry of a non-string type throws on the cast.
            String B = "";
            if (A.Known(new ImGearPDFAtom("D:KEY")))
            {
                ImGearPDFBasObj C = A.Get(new ImGearPDFAtom("D:KEY"));
                B = ((ImGearPDFBasString)C).Value;
                // The fetched object is disposed once its value has been copied into B.
                C.Dispose();
            }
            return B;
        }
        /// <summary>
        /// Update PDF object ID value
        /// </summary>
        /// 
        /// <param name="A">position resource dictionary</param>
        /// <param name="B">value</param>
        private void SetID(ImGearPDFBasDict A, String B)
        {
            // Stores B as a string object under D:KEY, the key GetID reads; the local wrapper is
            // disposed after Put.
            ImGearPDFBasString C = new ImGearPDFBasString(Z, false, B);
            A.Put(new ImGearPDFAtom("D:KEY"), C);
            C.Dispose();
        }
        /// <summary>
        /// Get alpha value
        /// </summary>
        /// 
        /// <param name="A">position resource dictionary</param>
        private int GetAlpha(ImGearPDFBasDict A)
        {
            // Alpha defaults to 255 when the dictionary has no ca entry.
            int B = 255;
            if (A.Known(new ImGearPDFAtom("ca")))
            {
                ImGearPDFBasObj C = A.Get(new ImGearPDFAtom("ca"));
                double D = 0.0;
                // ca may be fixed or integer; any other type fails the integer cast.
                if (C is ImGearPDFBasFixed)
                    D = ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)C).Value);
                else
                    D = ((ImGearPDFBasInt)C).Value;
                // The value is scaled to 0–255, truncated and capped at 255; e.g. 0.5 gives 127, 1
                // gives 255, and integer 2 gives 510, which is capped to 255.
                B = (int)(255.0 * D);
                if (B > 255) B = 255;
                C.Dispose();
            }
            return B;
        }
        /// <summary>
        /// Set alpha value
        /// </summary>
        /// 
        /// <param name="A">position resource dictionary</param>
        /// <param name="B">value</param>
        private void SetAlpha(ImGearPDFBasDict A, int B)
        {
            // Reverses GetAlpha: a 0–255 value is written under ca as the fixed-point value B /
            // 255.0, so 255 becomes 1.0 and 0 becomes 0.0.
            A.PutFixed(new ImGearPDFAtom("ca"), false, ImGearPDF.DoubleToFixed(B / 255.0));
        }
        /// <summary>
        /// Calculate square value
        /// </summary>
        /// 
        /// <param name="A">single value</param>
        private float MultiMult(float A)
        {
            // Returns A squared; e.g. 3 gives 9.
            return A * A;
        }
        /// <summary>
        /// Calculate determinant for matriz
        /// </summary>
        /// 
        /// <param name="A">matriz</param>
        private float CalculateDeterminant(float[] A)
        {
            // Treats A as a row-major 4×4 and returns the determinant of its upper-left 3×3
            // (indices 0–2, 4–6 and 8–10) by cofactor expansion down the first column; the other
            // seven entries are ignored. The identity gives 1·1 − 0 + 0 = 1.
            float B = A[5] * A[10] - A[6] * A[9];
            float C = A[1] * A[10] - A[2] * A[9];
            float D = A[1] * A[6] - A[2] * A[5];
            return A[0] * B - A[4] * C + A[8] * D;
        }
        /// <summary>
        /// Calculate reverse value for matriz
        /// </summary>
        /// 
        /// <param name="A">matriz</param>
        private float[] ReverseMatrix(float[] A)
        {
            // Inverts an affine 4×4 in row-vector layout: the 3×3 part becomes its adjugate
            // divided by the determinant, and the translation in 12–14 becomes minus the
            // translation times that inverse. A zero determinant makes nD infinite, so the result
            // holds non-finite values instead of throwing.
            float nD = 1.0f / CalculateDeterminant(A);
            float[] f = new float[16];
            f[0] = nD * (A[5] * A[10] - A[6] * A[9]);
            f[1] = -nD * (A[1] * A[10] - A[2] * A[9]);
            f[2] = nD * (A[1] * A[6] - A[2] * A[5]);
            // The last column is set to 0, 0, 0, 1, so whatever A holds at indices 3, 7, 11 and 15
            // has no effect on the result.
            f[3] = 0.0f;
            f[4] = -nD * (A[4] * A[10] - A[6] * A[8]);
            f[5] = nD * (A[0] * A[10] - A[2] * A[8]);
            f[6] = -nD * (A[0] * A[6] - A[2] * A[4]);
            f[7] = 0.0f;
            f[8] = nD * (A[4] * A[9] - A[5] * A[8]);
            f[9] = -nD * (A[0] * A[9] - A[1] * A[8]);
            f[10] = nD * (A[0] * A[5] - A[1] * A[4]);
            f[11] = 0.0f;
            // As an example of the inverse translation, an identity 3×3 with translation (5, 0, 0)
            // gives f[12..14] = (−5, 0, 0).
            f[12] = -(A[12] * f[0] + A[13] * f[4] + A[14] * f[8]);
            f[13] = -(A[12] * f[1] + A[13] * f[5] + A[14] * f[9]);
            f[14] = -(A[12] * f[2] + A[13] * f[6] + A[14] * f[10]);
            f[15] = 1.0f;
            return f;
        }
        /// <summary>
        /// Calculate matrix
        /// </summary>
        /// 
        /// <param name="A">stream instance</param>
        /// <param name="B">color</param>
        private string GetMatrix(ImGearPDFBasStream A, IImGearRGBQuad B)
        {
            // Builds one text line per Shading entry that has both ShadingType and a 12-element
            // Matrix, with space-separated values: the entry's name, the 16 values of the inverted
            // matrix, then the color's red, green, blue and reserved values. A stream with no
            // dictionary or no Shading array yields an empty string.
            string str = "";
            ImGearPDFBasDict F = A.Dict;
            if (null != F)
            {
                if (F.Known(new ImGearPDFAtom("Shading")))
                {
                    // The Shading value is cast to an array and each of its elements to a
                    // dictionary; other types throw.
                    ImGearPDFBasArray dyn = (ImGearPDFBasArray)F.Get(new ImGearPDFAtom("Shading"));
                    for (int nI = 0; nI < dyn.Length; nI++)
                    {
                        ImGearPDFBasDict oSeg = (ImGearPDFBasDict)dyn.Get((uint)nI);
                        if (oSeg.Known(new ImGearPDFAtom("ShadingType")))
                        {
                            // Checking type
                            if (oSeg.Known(new ImGearPDFAtom("Matrix")))
                            {
                                // ShadingType is read through a cast to a string object.
                                string strName = ((ImGearPDFBasString)oSeg.Get(new ImGearPDFAtom("ShadingType"))).Value;
                                ImGearPDFBasArray arrW = (ImGearPDFBasArray)oSeg.Get(new ImGearPDFAtom("Matrix"));
                                if (arrW.Length == 12)
                                {
                                    str = str + strName + " ";
                                    // prepare shading
                                    float[] arr = new float[16];
                                    // The 12 values fill the first three slots of each of the four
                                    // rows. Indices 3, 7 and 11 are skipped and stay zero, and
                                    // index 15 is 1. Tracing nJ gives 0, 1, 2, then the extra step
                                    // after every third value jumps to 4, so the values land in
                                    // 0–2, 4–6, 8–10 and 12–14.
                                    arr[15] = 1.0f;
                                    int nJ = 0;
                                    for (int nI2 = 0; nI2 < 12; nI2++)
                                    {
                                        // Each matrix element must be a fixed-point object;
                                        // integer entries fail this cast.
                                        ImGearPDFBasFixed num = (ImGearPDFBasFixed)arrW.Get((uint)nI2);
                                        arr[nJ] = (float)ImGearPDF.FixedToDouble(num.Value);
                                        if ((nI2 + 1) % 3 == 0)
                                            nJ++;
                                        nJ++;
                                    }
                                    // Before inversion, the first and third rows of the 3×3 part
                                    // (indices 0–2 and 8–10) are negated; the translation row is
                                    // left as read.
                                    for (int nI2 = 0; nI2 < 3; nI2++)
                                    {
                                        arr[nI2] = -arr[nI2];
                                        arr[nI2 + 8] = -arr[nI2 + 8];
                                    }
                                    // ReverseMatrix reads only this layout, so the rows must be in
                                    // place before the call.
                                    arr = ReverseMatrix(arr);
                                    foreach (float f in arr)
                                        str = str + f.ToString(CultureInfo.InvariantCulture) + " ";
                                    // The color components are appended through default string
                                    // conversion, and a newline ends the entry's line.
                                    str = str + B.Red + " " + B.Green + " " + B.Blue + " " + B.Reserved + "\n";
                                }
                            }
                        }
                    }
                }
            }
            return str;
        }
        /// <summary>
        /// Conver PDF to ImageGear format
        /// </summary>
        /// 
        /// <param name="A">resource dictionary position</param>
        /// <param name="B">ref color</param>
        private void ParsePDF(ImGearPDFBasDict A, IImGearRGBQuad B)
        {
            // 1. Check extended class for attributes
            if (A.Known(new ImGearPDFAtom("PZBaseExtGState")))
            {
                // Only the PZBaseExtGState entry is examined. When it is present, its dictionary
                // goes to RunPDF, which may overwrite B; otherwise B is left unchanged.
                ImGearPDFBasDict dyn = (ImGearPDFBasDict)A.Get(new ImGearPDFAtom("PZBaseExtGState"));
                RunPDF(dyn, B);
            }
            return;
        }
        /// <summary>
        /// Read PDF values
        /// </summary>
        /// 
        /// <param name="A">stream instance</param>
        /// <param name="B">ref color</param>
        private void RunPDF(ImGearPDFBasDict A, IImGearRGBQuad B)
        {
            // 1. Check and take base color
            if (!A.Known(new ImGearPDFAtom("AIS")))
                return;
            // Reads the AIS dictionary that RunViews writes; a missing AIS leaves B unchanged.
            ImGearPDFBasDict D = (ImGearPDFBasDict)A.Get(new ImGearPDFAtom("AIS"));
            // a. Check color space

            if (D.Known(new ImGearPDFAtom("CS")))
            {
                // A CS other than DeviceRGB stops here without touching B. A missing CS is treated
                // as RGB, which covers dictionaries built by toShading, since it writes no CS key.
                string str = ((ImGearPDFBasString)D.Get(new ImGearPDFAtom("CS"))).Value;
                if (str != "DeviceRGB")
                    return;
            }
            if (D.Known(new ImGearPDFAtom("BC")))
            {
                // b. Take base color
                ImGearPDFBasArray E = (ImGearPDFBasArray)D.Get(new ImGearPDFAtom("BC"));
                // Only a three-component BC array is read; other lengths leave B untouched.
                if (E.Length == 3)
                {
                    // The first element's type decides how all three are read. Fixed values are
                    // scaled by 255 and truncated, e.g. 0.5 gives 127, while integers are
                    // multiplied by 255, so 0 gives 0 and 1 gives 255. An array that mixes the two
                    // types fails a cast.
                    if (E.Get(0).Type == ImGearPDFBasicType.FIXED)
                    {
                        ImGearPDFBasFixed t;
                        ImGearPDFBasFixed b;
                        ImGearPDFBasFixed x;
                        t = (ImGearPDFBasFixed)E.Get(0);
                        b = (ImGearPDFBasFixed)E.Get(1);
                        x = (ImGearPDFBasFixed)E.Get(2);
                        B.Red = (byte)(255.0 * ImGearPDF.FixedToDouble(t.Value));
                        B.Green = (byte)(255.0 * ImGearPDF.FixedToDouble(b.Value));
                        B.Blue = (byte)(255.0 * ImGearPDF.FixedToDouble(x.Value));
                        // Alpha is set fully opaque whenever a color is read.
                        B.Reserved = (byte)255;
                    }
                    else
                    {
                        ImGearPDFBasInt t;
                        ImGearPDFBasInt b;
                        ImGearPDFBasInt x;
                        t = (ImGearPDFBasInt)E.Get(0);
                        b = (ImGearPDFBasInt)E.Get(1);
                        x = (ImGearPDFBasInt)E.Get(2);
                        B.Red = (byte)(255 * t.Value);
                        B.Green = (byte)(255 * b.Value);
                        B.Blue = (byte)(255 * x.Value);
                        B.Reserved = (byte)255;
                    }
                }
            }
        }
        /// <summary>
        /// Convert HDB to PDF
        /// </summary>
        /// 
        /// <param name="A">resource dictionary position</param>
        /// <param name="B">stream data</param>
        /// <param name="C">vector data</param>
        private void RunHDB(ImGearPDFBasDict A, byte[] B, ImGearVectorData C)
        {
            // Create stream
            ImGearPDFStream F = new ImGearPDFStream(B);
            // Wraps the bytes in a stream object and marks its dictionary as Type Shading with
            // Subtype FormatHDB. It attaches toMatrix's array as Shading when there is one, then
            // stores the stream in A under Shading. GetMatrix reads a Shading array from the
            // dictionary of a stream like this.
            if (null != F)
            {
                ImGearPDFBasStream G = new ImGearPDFBasStream(Z, F);
                if (null != G)
                {
                    ImGearPDFBasDict D = G.Dict;
                    if (null != D)
                    {
                        // Put type                        
                        D.PutName(new ImGearPDFAtom("Type"), false, new ImGearPDFAtom("Shading"));
                        D.PutName(new ImGearPDFAtom("Subtype"), false, new ImGearPDFAtom("FormatHDB"));
                        // Put Matrix
                        ImGearPDFBasArray arr = toMatrix(C);
                        if (null != arr)
                            D.Put(new ImGearPDFAtom("Shading"), arr);
                    }
                    A.Put(new ImGearPDFAtom("Shading"), G);
                }
            }
        }
        /// <summary>
        /// Convert HDB HEADLINE to PDF
        /// </summary>
        /// 
        /// <param name="A">Dict</param>
        private void RunHDBHeadLine(ImGearPDFBasDict A)
        {
            // Segment
            ImGearPDFBasDict A1 = new ImGearPDFBasDict(Z, false, 4);
            // Stores under A's Shading key a dictionary of four name entries; its capacity of 4
            // matches the four PutName calls.
            if (null != A1)
            {
                A1.PutName(new ImGearPDFAtom("ShadingType"), false, new ImGearPDFAtom("FormatHDBSeg"));
                A1.PutName(new ImGearPDFAtom("CoordType"), false, new ImGearPDFAtom("Planar"));
                A1.PutName(new ImGearPDFAtom("SubType"), false, new ImGearPDFAtom("Normal"));
                A1.PutName(new ImGearPDFAtom("Order"), false, new ImGearPDFAtom("TopBottom"));
                A.Put(new ImGearPDFAtom("Shading"), A1);
            }
        }
        /// <summary>
        /// Convert ImageGear color to PDF
        /// </summary>
        /// 
        /// <param name="A">Dict</param>
        /// <param name="B">ImageGear vector result</param>
        private void RunViews(ImGearPDFBasDict A, ImGearVectorData B)
        {
            // Only the active view is written. Its data goes into a PZBaseExtGState dictionary
            // from toExtGS, extended with an AIS color dictionary from toShading, which is the
            // chain ParsePDF and RunPDF read back.
            ImGearVectorView view = B.GetView(B.ActiveViewIndex);
            // Write PZBaseExtGState
            ImGearPDFBasDict D = toExtGS(view);
            // When toExtGS returns null, nothing is added to A.
            if (null != D)
            {
                // Write AIS
                ImGearPDFBasDict ais = toShading(D, view);
                if (null != ais)
                    D.Put(new ImGearPDFAtom("AIS"), ais);
                A.Put(new ImGearPDFAtom("PZBaseExtGState"), D);
            }
        }
        /// <summary>
        /// Convert ImageGear shading to PDF
        /// </summary>
        /// 
        /// <param name="A">Dict</param>
        /// <param name="B">ImageGear view</param>
        private ImGearPDFBasDict toShading(ImGearPDFBasDict A, ImGearVectorView B)
        {
            // Writes the view's background color as BC, a three-element array of fixed-point
            // values scaled from 0–255 to 0–1; e.g. 255 becomes 1.0 and 51 becomes 0.2. RunPDF's
            // fixed branch scales these back by 255.
            ImGearPDFBasDict E = new ImGearPDFBasDict(Z, false, 4);
            ImGearVectorColor C = B.GetBkGnd();
            // Do Shading array
            ImGearPDFBasArray D = new ImGearPDFBasArray(Z, false, 3);
            ImGearPDFBasFixed I = new ImGearPDFBasFixed(Z, false, ImGearPDF.DoubleToFixed(C.m_r / 255.0));
            ImGearPDFBasFixed n = new ImGearPDFBasFixed(Z, false, ImGearPDF.DoubleToFixed(C.m_g / 255.0));
            ImGearPDFBasFixed s = new ImGearPDFBasFixed(Z, false, ImGearPDF.DoubleToFixed(C.m_b / 255.0));
            D.Put(0, I);
            D.Put(1, n);
            D.Put(2, s);
            // Put
            E.PutName(new ImGearPDFAtom("Type"), false, new ImGearPDFAtom("ExtGState"));
            E.PutName(new ImGearPDFAtom("Subtype"), false, new ImGearPDFAtom("FormatHDBViews"));
            // The color space is written as a name under the FormatHDBViews key rather than under
            // CS, so RunPDF's CS check does not apply to it.
            E.PutName(new ImGearPDFAtom("FormatHDBViews"), false, new ImGearPDFAtom("DeviceRGB"));
            E.Put(new ImGearPDFAtom("BC"), D);
            // The caller stores this dictionary under AIS.
            return E;
        }
  }
}
