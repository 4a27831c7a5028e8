/*
 * Converts annotation geometry from the ART XML markup space, which is measured from the crop
 * box's top-left corner with Y growing downward, into PDF page coordinates, and writes the drawing
 * and dictionary entries that give an annotation its look. The Append* helpers each add text to
 * one content string passed by ref, so they can be chained to build a single content stream:
 * color, line style, opacity, then a rectangle, ellipse, polyline, arrow or text path. While paths
 * are written, ExpandRect widens a bounding rectangle so that it covers strokes and arrow heads.
 * BuildAppearanceStream wraps content bytes in a form XObject and stores it as the annotation's
 * appearance. AddLinkAnnotation creates and registers link annotations, and AddInfoEntries stamps
 * author, markup text and modification time.
 */
using System;
using System.Collections;
using Core;
using hb;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf {
    internal partial class AnnotationFlags : ImageGear.Formats.PDF.ImGearPDFObject {
        /// <summary>
        /// Maps a markup rectangle t into a rotated, fixed-point rectangle for the orientation code
        /// s, using H = CropBox.Top - CropBox.Bottom to flip or offset Y. Only the codes 1, 8, 3
        /// and 6 are handled. These are the same codes that RotationName accepts. For each handled
        /// case the mapping keeps Left &lt;= Right and Bottom &lt;= Top as long as Width and Height
        /// are not negative.
        /// </summary>
        private ImGearPDFFixedRect RotatedRect(int s, ImGearARTXMLrect t) {
            ImageGear.Formats.PDF.ImGearPDFFixedRect u = new ImageGear.Formats.PDF.ImGearPDFFixedRect();
            switch (s) {
                // Y is flipped against the crop height. For example, X=10, Y=20, Width=30,
                // Height=40 gives Left=10, Right=40, Top=H-20 and Bottom=H-60.
                case 1:
                    u.Left = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X);

                    u.Top = this.CropBox.Top - this.CropBox.Bottom - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y);

                    u.Right = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X + t.Width);

                    u.Bottom = this.CropBox.Top - this.CropBox.Bottom -
                               ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y + t.Height);

                    break;

                // The axes are swapped: the flipped Y span becomes the horizontal range, and the
                // negated X span becomes the vertical range. For example, X=10, Y=20, Width=30,
                // Height=40 gives Left=H-60, Right=H-20, Top=-10 and Bottom=-40.
                case 8:
                    u.Left = this.CropBox.Top - this.CropBox.Bottom -
                             ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y + t.Height);

                    u.Top = -ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X);

                    u.Right = this.CropBox.Top - this.CropBox.Bottom - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y);

                    u.Bottom = -ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X + t.Width);

                    break;

                // Both axes are negated, so with the same example the result is Left=-40,
                // Right=-10, Top=-H+60 and Bottom=-H+20.
                case 3:
                    u.Left = -ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X + t.Width);

                    u.Top = -(this.CropBox.Top - this.CropBox.Bottom) + ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y +
                                                                                                           t.Height);

                    u.Right = -ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X);

                    u.Bottom = -(this.CropBox.Top - this.CropBox.Bottom) + ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y);

                    break;

                // The axes are swapped the other way: the Y span is shifted by -H to form the
                // horizontal range, and the X span forms the vertical range. For example,
                // Left=-H+20, Right=-H+60, Top=40 and Bottom=10.
                case 6:
                    u.Left = -(this.CropBox.Top - this.CropBox.Bottom) + ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y);

                    u.Top = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X + t.Width);

                    u.Right = -(this.CropBox.Top - this.CropBox.Bottom) +
                              ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.Y + t.Height);

                    u.Bottom = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t.X);

                    break;
            }

            // Any other code returns the rectangle exactly as new ImGearPDFFixedRect() built it.
            return u;
        }

        /// <summary>
        /// Creates a link annotation over rectangle s whose action is t, and gives it a border
        /// array of three zeros. It then adds the annotation to this page at index -2. Native
        /// errors are checked right after creating and right after adding.
        /// </summary>
        internal void AddLinkAnnotation(ImGearPDFFixedRect s, ImGearPDFAction t) {
            IntPtr v = CreateAnnotation(NativeHandle,
                new ImGearPDFAtom(ResourceStrings.StrLinkSubtype()).NativeHandle, s);

            // Checked before the returned handle is wrapped, so a failed creation is reported
            // before the handle is used.
            this.CheckNativeError(false);

            ImageGear.Formats.PDF.ImGearPDFAnnotation u = new ImageGear.Formats.PDF.ImGearPDFAnnotation(v);

            ImageGear.Formats.PDF.ImGearPDFBasObj x = u.GetDictionary();

            // The action and border entries are written only when the annotation's dictionary
            // really is a dictionary. Otherwise the annotation is still added, just without them.
            if (x is ImageGear.Formats.PDF.ImGearPDFBasDict) {
                ((ImageGear.Formats.PDF.ImGearPDFBasDict) x).Put(
                    new ImGearPDFAtom(ResourceStrings.StrActionsKey()), t.GetDictionary());

                // Three integer slots, each set to 0 by the loop below.
                ImageGear.Formats.PDF.ImGearPDFBasArray z = new ImageGear.Formats.PDF.ImGearPDFBasArray(document,
                    false, 3U);

                for (int aa = 0; aa < 3; ++aa) {
                    z.PutInt(aa, false, 0);
                }

                ((ImageGear.Formats.PDF.ImGearPDFBasDict) x).Put(
                    new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrBorderArr()), z);

                z.Dispose();
            }

            // The wrapper is released once the entries are written. It is disposed even when it
            // was not a dictionary.
            x.Dispose();

            if (u != null) {
                // The -2 is passed through unchanged to AddAnnotation.
                AddAnnotation(NativeHandle, -2, u.NativeHandle);
                this.CheckNativeError(false);
                u.Dispose();
            }
        }

        /// <summary>
        /// Turns a markup box (s, t) of size u by v into a normalized PDF rectangle. The box is
        /// offset from the crop box and rotated by the difference between the page rotation and the
        /// rotation derived from w. Before rotation the corners are (CropBox.Left+s, ref-t) and
        /// (CropBox.Left+s+u, ref-t-v). For example, with CropBox.Left=0, s=100 and u=200, the H
        /// values are 100 and 300.
        /// </summary>
        private ImGearPDFFixedRect ComputeAnnotationRect(int s, int t, int u, int v, int w) {
            // The effective rotation is the page's own rotation minus the requested one, so only
            // the remaining turn is applied to the points.
            Rotation z = OrientationHelper.SubtractAngle(this.GetPageRotation(), OrientationHelper.ToPageRotation(w, true));
            ImGearPDFFixedPoint aa = new ImGearPDFFixedPoint();
            ImGearPDFFixedPoint ab = new ImGearPDFFixedPoint();

            aa.H = this.CropBox.Left + ImageGear.Formats.PDF.ImGearPDF.IntToFixed(s);
            ab.H = this.CropBox.Left + ImageGear.Formats.PDF.ImGearPDF.IntToFixed(s + u);

            // At 90 or 270 degrees the vertical reference is CropBox.Right instead of CropBox.Top,
            // because the page's axes are swapped.
            if (z == Rotation.Deg90 || z == Rotation.Deg270) {
                aa.V = this.CropBox.Right - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t);
                ab.V = this.CropBox.Right - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t + v);
            }
            else {
                aa.V = this.CropBox.Top - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t);
                ab.V = this.CropBox.Top - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(t + v);
            }

            // Both corners are rotated within the media box. Their order may then be reversed,
            // which is why the min/max step follows.
            aa = OrientationHelper.RotatePoint(aa, z, this.MediaBox);
            ab = OrientationHelper.RotatePoint(ab, z, this.MediaBox);

            ImageGear.Formats.PDF.ImGearPDFFixedRect ac = new ImageGear.Formats.PDF.ImGearPDFFixedRect();

            // Min/max picks the edges so the rectangle is well formed, with Left <= Right and
            // Bottom <= Top, whatever the rotation did to the corners.
            ac.Left = Math.Min(aa.H, ab.H);

            ac.Right = Math.Max(aa.H, ab.H);

            ac.Top = Math.Max(aa.V, ab.V);

            ac.Bottom = Math.Min(aa.V, ab.V);

            return ac;
        }

        /// <summary>
        /// Wraps the PDF annotation s in a new markup object of type t. The handler from
        /// AnnotationHandler.CreateHandler is stored in InternalData, where later code can find it.
        /// </summary>
        private ImGearARTMarkXML CreateMarkup(ImageGear.Formats.PDF.ImGearPDFAnnotation s, int t) {
            ImGearARTMarkXML v = new ImGearARTMarkXML();

            AnnotationHandler u = AnnotationHandler.CreateHandler(t, s, this);

            v.InternalData = u;

            v.Type = t;

            // Visible is false only when the handler reports both IsLocked and IsReadOnly. Either
            // flag alone keeps the markup visible.
            v.Visible = !u.IsLocked || !u.IsReadOnly;

            return v;
        }

        /// <summary>
        /// Sets the marker combination on annotation t from the markup's Visible flag. Hidden
        /// markups get Marker1 | Marker2, and visible ones get Marker4.
        /// </summary>
        private void ApplyVisibility(ImGearARTMarkXML s, ImageGear.Formats.PDF.ImGearPDFAnnotation t) {
            if (!s.Visible) {
                t.A(Markers.Marker1 | Markers.Marker2);
                return;
            }

            t.A(Markers.Marker4);
        }

        /// <summary>
        /// Writes three string entries into dictionary s: the current OS user name, the markup text
        /// t, and a modification time. Each string object is disposed right after it is put in the
        /// dictionary.
        /// </summary>
        private void AddInfoEntries(ImGearPDFBasDict s, String t) {
            ImageGear.Formats.PDF.ImGearPDFBasString v;

            // The author value is taken from the environment of the running process, not from the
            // annotation.
            v = new ImageGear.Formats.PDF.ImGearPDFBasString(document, false, System.Environment.UserName);

            s.Put(new ImGearPDFAtom(ResourceStrings.StrTName()), v);

            v.Dispose();

            v = new ImGearPDFBasString(document, false, t);

            s.Put(new ImGearPDFAtom(ResourceStrings.StrTMarkup()), v);

            v.Dispose();

            // Local time is used, and its six integer parts are formatted with StrNoteTimeFormat.
            // No time zone offset is added by this code.
            DateTime timeStamp = DateTime.Now;

            v = new ImGearPDFBasString(document, false,
                String.Format(ResourceStrings.StrNoteTimeFormat(), timeStamp.Year, timeStamp.Month, timeStamp.Day,
                    timeStamp.Hour, timeStamp.Minute, timeStamp.Second));

            s.Put(new ImGearPDFAtom(ResourceStrings.StrModDate_()), v);

            v.Dispose();
        }

        /// <summary>
        /// Builds a form XObject from content bytes u, with bounding box t and resources v. It
        /// stores it under the appearance key of annotation dictionary s, inside a new dictionary
        /// z. When a page x is given, an image made from that page region is added to the form's
        /// content, and the content's own stream dictionary is stored in place of the byte stream.
        /// </summary>
        private void BuildAppearanceStream(ImGearPDFBasDict s, ImageGear.Formats.PDF.ImGearPDFFixedRect t, byte[] u,
            ImGearPDFBasDict v, ImGearPage x) {
            ImGearPDFBasDict z = new ImGearPDFBasDict(document, false, 1);

            ImGearPDFStream aa = new ImGearPDFStream(u);

            ImGearPDFBasObj ab = new ImGearPDFBasStream(document, aa);

            ImGearPDFBasDict ak = ((ImGearPDFBasStream) ab).Dict;

            // The stream dictionary is marked as an XObject and given a subtype, a BBox and a
            // FormType of 1. The procedure set array is added to the resources dictionary v rather
            // than to the stream.
            ak.PutName(new ImGearPDFAtom(ResourceStrings.StrTType()), false,
                new ImGearPDFAtom(ResourceStrings.StrXObject()));

            ImGearPDFBasArray ac = new ImGearPDFBasArray(document, false, 1);

            ac.PutName(0, false, new ImGearPDFAtom(ResourceStrings.StrTId()));

            v.Put(new ImGearPDFAtom(ResourceStrings.StrProcsets()), ac);

            ak.PutName(new ImGearPDFAtom(ResourceStrings.StrTSubtype()), false,
                new ImGearPDFAtom(ResourceStrings.StrImage()));

            // The BBox is written in the order Left, Bottom, Right, Top.
            ImGearPDFBasArray ad = new ImGearPDFBasArray(document, false, 4);

            ad.PutFixed(0, false, t.Left);

            ad.PutFixed(1, false, t.Bottom);

            ad.PutFixed(2, false, t.Right);

            ad.PutFixed(3, false, t.Top);

            ak.Put(new ImGearPDFAtom(ResourceStrings.StrTBBox()), ad);

            ak.PutInt(new ImGearPDFAtom(ResourceStrings.StrTFormType()), false, 1);

            // Flushed after all dictionary entries are set and before the form is built over the
            // stream.
            aa.Flush();

            ImGearPDFFixedMatrix ae = new ImGearPDFFixedMatrix();

            // Scale factors of 1 make an unscaled matrix for the form.
            ae.A = ae.D = ImGearPDF.DoubleToFixed(1.0);

            ImGearPDEForm af = new ImGearPDEForm(ak, v, ae);

            // The page image branch needs a form whose content can be read. A null content raises
            // PDF_FAILURE instead of continuing with nothing to add to.
            if (x != null) {
                ImGearPDEImage ah = this.CreateImage(x, t);

                ImGearPDEContent ao = af.GetContent();

                if (ao == null) {
                    ImGearException.ThrowError(ImGearErrorCodes.PDF_FAILURE,
                        ResourceStrings.StrPDFErrGetContent());
                }

                // Index int.MaxValue - 1 is passed as the insert position for the image element.
                ao.AddElement(int.MaxValue - 1, ah);

                ImageGear.Formats.PDF.ImGearPDFBasDict ai = null;

                ImageGear.Formats.PDF.ImGearPDFBasDict aj = null;

                // The content writes its elements back into new dictionaries. ai then becomes the
                // stream stored as the appearance, replacing the earlier byte stream.
                ao.GetCosDictionaries(document, ref ai, ref aj);

                ab = ai;

                af = new ImGearPDEForm(ai, aj, ae);
            }

            // ab is either the byte-based stream or, after the page branch, the content's
            // dictionary.
            z.Put(new ImGearPDFAtom(ResourceStrings.StrTAPStream()), ab);

            s.Put(new ImGearPDFAtom(ResourceStrings.StrTAppearance()), z);
        }

        /// <summary>
        /// Maps the orientation codes used by RotatedRect to resource names. Any code other than 1,
        /// 8, 3 or 6 yields EmptyString.
        /// </summary>
        private String RotationName(int s) {
            switch (s) {
                case 1:
                    return ResourceStrings.StrTLeft();

                case 8:
                    return ResourceStrings.StrTRight();

                case 3:
                    return ResourceStrings.StrTUp();

                case 6:
                    return ResourceStrings.StrTDown();

                default:
                    return ResourceStrings.EmptyString();
            }
        }

        /// <summary>
        /// Adds a graphics state entry to resources u, and its use to content s, only when alpha t
        /// is below 255. Fully opaque content gets neither.
        /// </summary>
        private void AppendOpacityState(ref string s, int t, ImageGear.Formats.PDF.ImGearPDFBasDict u) {
            if (t < 255) {
                // Alpha is scaled to 0..1. For example, t=128 gives about 0.502, and the same
                // value is stored under both opacity keys.
                double v = t / 255.0;

                ImageGear.Formats.PDF.ImGearPDFBasDict x =
                    new ImageGear.Formats.PDF.ImGearPDFBasDict(document, false, 1);

                x.PutName(new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrTSubtype()), false,
                    new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrTCA()));

                x.PutFixed(new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrTcaCa_()), false,
                    ImGearPDF.DoubleToFixed(v));

                x.PutFixed(new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrTca_()), false,
                    ImGearPDF.DoubleToFixed(v));

                // The AIS_ entry is stored as false.
                x.PutBool(new ImGearPDFAtom(ResourceStrings.StrTAIS_()), false, false);

                ImGearPDFBasDict z = new ImGearPDFBasDict(document, false, 1);

                z.Put(new ImGearPDFAtom(ResourceStrings.StrTGSValue_()), x);

                // The state dictionary is nested under StrTGSValue_ and put into the resources
                // under StrTCA. The wrapper z is disposed afterwards.
                u.Put(new ImGearPDFAtom(ResourceStrings.StrTCA()), z);

                z.Dispose();

                // The reference to the state is added to the content only after the resources hold
                // it, so the name it points to exists.
                s = s + ResourceStrings.StrExtGState();
            }
        }

        /// <summary>
        /// Appends a color to s, with each channel divided by 255. A null color appends nothing.
        /// </summary>
        private void AppendColor(ref String s, ImGearARTXMLrgb t) {
            if (t == null) {
                return;
            }

            // Equal channels are written as one gray value. For example, (51,51,51) becomes 0.2
            // through PlaneRGB. InvariantCulture keeps '.' as the decimal separator in any locale.
            if (t.Red == t.Green && t.Green == t.Blue) {
                s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.PlaneRGB(),
                    t.Red / 255.0);

                return;
            }

            // Other colors get three components. For example, (255,0,0) becomes 1, 0, 0.
            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.Rgb(),
                t.Red / 255.0, t.Green / 255.0, t.Blue / 255.0);
        }

        /// <summary>
        /// Appends stroke color, line width and dash pattern for line t.
        /// </summary>
        private void AppendLineStyle(ref string s, ImGearARTXMLline t) {
            if (t == null) {
                // A null line is replaced by a default whose color object exists and whose width
                // is 0. It therefore goes through the color and width steps below.
                t = new ImGearARTXMLline();
                t.Color = new ImGearARTXMLrgb();
                t.Width = 0;
            }

            // A line with no color writes the invisible border and solid dash formats and skips
            // everything else.
            if (t.Color == null) {
                s = s + String.Format(ResourceStrings.InvisibleBorderFormat());
                s = s + String.Format(ResourceStrings.NoDashLineFormat());
                return;
            }

            // The same gray-or-RGB choice as AppendColor, but using the *Format resource strings.
            if (t.Color.Red == t.Color.Green && t.Color.Green == t.Color.Blue) {
                s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    ResourceStrings.PlaneRGBFormat(), t.Color.Red / 255.0);
            }
            else {
                s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.RGBFormat(),
                    t.Color.Red / 255.0, t.Color.Green / 255.0, t.Color.Blue / 255.0);
            }

            // Width 1 is not written. Every other width, 0 included, is.
            if (t.Width != 1) {
                s = s + String.Format(ResourceStrings.LineWidthFormat(), t.Width);
            }

            // Each dash entry is cast to int, which truncates, so 2.7 is written as 2. A null or
            // empty pattern writes no dash entries at all.
            float[] u = this.GetDashPattern(t.Style);

            if (u != null && u.Length > 0) {
                s = s + String.Format(ResourceStrings.DashLineFormat());

                for (int v = 0; v < u.Length; ++v) {
                    int x = (int) u[v];

                    s = s + String.Format(ResourceStrings.LineArrayItemFormat(), x);
                }

                s = s + String.Format(ResourceStrings.DashLineEndFormat());
            }
        }

        /// <summary>
        /// Appends a rectangle inset by half the stroke width t, so the stroke stays inside u, then
        /// a paint step chosen by fill flag v and by whether t is 0. For example, rect
        /// (0,0)-(100,50) with t=4 is written as x=2, y=2, w=96, h=46.
        /// </summary>
        private void AppendRectPath(ref String s, double t, ImGearPDFFixedRect u, bool v) {
            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.RECTCurFormat(),
                ImGearPDF.FixedToDouble(u.Left) + t / 2.0, ImGearPDF.FixedToDouble(u.Bottom) + t / 2.0,
                ImGearPDF.FixedToDouble((u.Right - u.Left)) - t, ImGearPDF.FixedToDouble((u.Top - u.Bottom)) - t);

            // The four cases are: fill with no stroke, fill and stroke, stroke when t is 0, and
            // stroke when t is nonzero.
            if (v) {
                if (t == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurFillFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.CloseCurFillStrokeFormat());
                }
            }
            else {
                if (t == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurStrokeFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.NoneoCurOperatorStrokeFormat());
                }
            }
        }

        /// <summary>
        /// Approximates the ellipse inscribed in u with four Bézier curves. It starts at top-center
        /// and goes clockwise through right, bottom and left midpoints back to the top. The stroke
        /// half-width insets the on-axis points.
        /// </summary>
        private void AppendEllipsePath(ref String s, double t, ImGearPDFFixedRect u, bool v) {
            double x = 0.0;

            double z = 0.0;

            double aa = 0.0;

            double ab = 0.0;

            double ac = 0.0;

            double ad = 0.0;

            double ae = 0.0;

            double af = 0.0;

            // Center coordinates are computed in fixed point with integer division, so ag and ah
            // are midpoints of u.
            int ag = (((u.Right - u.Left)) / 2) + u.Left;

            int ah = (((u.Top - u.Bottom)) / 2) + u.Bottom;

            // About 0.5523: the standard factor that makes a cubic Bézier closely match a quarter
            // circle when applied to the half-axis.
            double ai = (Math.Sqrt(2.0) - 1.0) * 4.0 / 3.0;

            // From here on t holds the half-width, used as the inset for points on the rectangle's
            // edges.
            t /= 2;

            x = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag);

            // Worked example for rect (0,0)-(100,50) with t=0: the center is (50,25), and the path
            // starts at (50,50).
            z = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top) - t;

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.StartpointFormat(),
                x, z);

            // First curve, from top to the right midpoint. Its controls are (50+50*0.5523, 50) and
            // (100, 25+25*0.5523), or about (77.6,50) and (100,38.8), and it ends at (100,25). The
            // control offsets use the un-inset half-axes.
            aa = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Right - ag) * ai +
                 ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag);

            ab = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top) - t;

            ac = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Right) - t;

            ad = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top - ah) * ai +
                 ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah);

            ae = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Right) - t;

            af = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah);

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.SixPointsFormat(),
                aa, ab, ac, ad, ae, af);

            // Second curve, from the right midpoint down to bottom-center. It mirrors the first
            // below the center line.
            aa = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Right) - t;

            ab = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah) -
                 (ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah - u.Bottom) * ai);

            ac = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Right - ag) * ai +
                 ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag);

            ad = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Bottom) + t;

            ae = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag);

            af = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Bottom) + t;

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.SixPointsFormat(),
                aa, ab, ac, ad, ae, af);

            // Third curve, from bottom-center to the left midpoint.
            aa = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag) -
                 (ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag - u.Left) * ai);

            ab = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Bottom) + t;

            ac = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Left) + t;

            ad = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah) -
                 (ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah - u.Bottom) * ai);

            ae = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Left) + t;

            af = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah);

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.SixPointsFormat(),
                aa, ab, ac, ad, ae, af);

            // Fourth curve, from the left midpoint back to the top-center start, closing the
            // outline.
            aa = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Left) + t;

            ab = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top - ah) * ai +
                 ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ah);

            ac = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag) -
                 (ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag - u.Left) * ai);

            ad = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top) - t;

            ae = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(ag);

            af = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(u.Top) - t;

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.SixPointsFormat(),
                aa, ab, ac, ad, ae, af);

            s = s + String.Format(ResourceStrings.StopHereFormat());

            // The same paint choice as AppendRectPath. t is now the half-width, but the zero test
            // gives the same answer.
            if (v) {
                if (t == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurFillFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.CloseCurFillStrokeFormat());
                }
            }
            else {
                if (t == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurStrokeFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.NoneoCurOperatorStrokeFormat());
                }
            }
        }

        /// <summary>
        /// Draws an open polyline through points t, with optional start head x and end head z.
        /// Arrow heads are drawn after the line and grow rectangle v to fit them. Fewer than two
        /// points draws nothing.
        /// </summary>
        private void AppendArrowPath(ref string s, ImGearARTXMLpoint[] t, double u, ImGearPDFFixedRect v, ImGearARTXMLhead x,
            ImGearARTXMLhead z) {
            if (t == null || t.Length < 2) {
                return;
            }

            // Markup points are turned into page points as X = CropBox.Left + p.X and Y =
            // CropBox.Top - p.Y, which flips the downward Y axis.
            ImGearDoublePoint aa = new ImGearDoublePoint(
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[0].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[0].Y);

            ImGearDoublePoint ab = new ImGearDoublePoint(
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[1].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[1].Y);

            // The first segment is handed to ShortenLineEnds with the start head. The last
            // segment, taken from the end backward, is handled the same way with the end head.
            this.ShortenLineEnds(aa, ab, u, x);

            ImGearDoublePoint ac = new ImGearDoublePoint(
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[t.Length - 1].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[t.Length - 1].Y);

            ImGearDoublePoint ad = new ImGearDoublePoint(
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[t.Length - 2].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[t.Length - 2].Y);

            this.ShortenLineEnds(ac, ad, u, z);

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture,
                ResourceStrings.StartpointFormat(), aa.X, aa.Y);

            // Inner points come straight from t, so only the first and last points written use the
            // ac and aa values. With exactly two points the loop is skipped and the path runs from
            // aa to ac.
            for (int ae = 1; ae < t.Length - 1; ++ae) {
                s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(),
                    ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[ae].X,
                    ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[ae].Y);
            }

            // The end point is written and the open line is stroked before any head, so the heads
            // are separate subpaths.
            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(), ac.X,
                ac.Y);

            s = s + String.Format(ResourceStrings.NoneoCurOperatorStrokeFormat());

            // Each head's tip is the line end, and its direction points back along the first or
            // last segment.
            this.AppendArrowHead(ref s, aa, ab, u, v, x);
            this.AppendArrowHead(ref s, ac, ad, u, v, z);
        }

        /// <summary>
        /// Moves s and t toward each other along their segment by d = u / sin(angle) / 2, so that a
        /// line of width u ends inside the arrow head of head v. A null head leaves the points
        /// unchanged.
        /// </summary>
        private void ShortenLineEnds(ImGearDoublePoint s, ImGearDoublePoint t, double u, ImGearARTXMLhead v) {
            if (v == null) {
                return;
            }

            // Degrees to radians. For example, 30 degrees gives about 0.5236.
            double x = 3.1415926535 * v.Angle / 180.0;

            double z = t.X - s.X;

            double aa = t.Y - s.Y;

            double ab = Math.Sqrt(Math.Pow(z, 2) + Math.Pow(aa, 2));

            // For width 4 and a 30-degree head, the offset is 4 / 0.5 / 2 = 4.
            double ac = u / Math.Sin(x) / 2.0;

            // A zero-length segment has no direction to move along, so the division is skipped.
            if (ab > 0) {
                s.X += ac * z / ab;

                s.Y += ac * aa / ab;

                t.X -= ac * z / ab;

                t.Y -= ac * aa / ab;
            }
        }

        /// <summary>
        /// Draws an arrow head with its tip at t and its wings along the direction toward u. Each
        /// wing is rotated by plus and minus the head Angle and has length Length. An empty ending
        /// atom means no head. For example, tip (0,0), u (10,0), 30 degrees and Length 8 give wings
        /// at about (6.93,4) and (6.93,-4).
        /// </summary>
        private void AppendArrowHead(ref string s, ImGearDoublePoint t, ImGearDoublePoint u, double v, ImGearPDFFixedRect x,
            ImGearARTXMLhead z) {
            ImGearPDFAtom aa = this.EndingToAtom(z);

            // The head style is taken from the atom's string. An empty string stops here, before
            // any geometry is computed or any bounds are changed.
            if (aa.String == ResourceStrings.Empty()) {
                return;
            }

            double ab = 3.1415926535 * z.Angle / 180.0;

            double ak = u.X - t.X;

            double ac = u.Y - t.Y;

            double ad = Math.Sqrt(Math.Pow(ak, 2) + Math.Pow(ac, 2));

            // Standard 2D rotation of the direction vector by +angle. It is then scaled by
            // Length/ad to make a wing of the head's length.
            double ae = ak * Math.Cos(ab) - ac * Math.Sin(ab);

            double af = ak * Math.Sin(ab) + ac * Math.Cos(ab);

            double ag = t.X;

            double ah = t.Y;

            // A zero-length direction leaves the wing at the tip, which avoids dividing by zero.
            if (ad > 0) {
                ag += ae * z.Length / ad;

                ah += af * z.Length / ad;
            }

            // Each wing widens the bounding rectangle by the stroke width v, so the appearance
            // BBox covers the whole head.
            this.ExpandRect(x, v, ag, ah);

            ae = ak * Math.Cos(-ab) - ac * Math.Sin(-ab);

            af = ak * Math.Sin(-ab) + ac * Math.Cos(-ab);

            double ai = t.X;

            double aj = t.Y;

            if (ad > 0) {
                ai += ae * z.Length / ad;

                aj += af * z.Length / ad;
            }

            this.ExpandRect(x, v, ai, aj);

            // The head is written as wing, tip, wing.
            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.StartpointFormat(),
                ag, ah);

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(), t.X,
                t.Y);

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(), ai,
                aj);

            // Open heads are only stroked, and Closed heads use the closed stroke format. Any
            // other style writes the points with no paint step.
            if (aa.String == ResourceStrings.Open()) {
                s = s + String.Format(ResourceStrings.NoneoCurOperatorStrokeFormat());
            }
            else {
                if (aa.String == ResourceStrings.Closed()) {
                    s = s + String.Format(ResourceStrings.ClosedArrowStrokeFormat());
                }
            }
        }

        /// <summary>
        /// Widens rectangle s so it covers the point (u, v) with a margin of t on every side. Its
        /// edges only ever move outward.
        /// </summary>
        private void ExpandRect(ImGearPDFFixedRect s, double t, double u, double v) {
            s.Left = Math.Min(s.Left, ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(u - t));

            s.Bottom = Math.Min(s.Bottom, ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(v - t));

            s.Right = Math.Max(s.Right, ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(u + t));

            s.Top = Math.Max(s.Top, ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(v + t));
        }

        /// <summary>
        /// Writes a closed polygon through points t and widens v by the stroke width u around every
        /// vertex. The paint choice follows fill flag x and whether u is 0. Fewer than two points
        /// writes nothing.
        /// </summary>
        private void AppendPolylinePath(ref String s, ImGearARTXMLpoint[] t, double u, ImGearPDFFixedRect v, bool x) {
            if (t == null || t.Length < 2) {
                return;
            }

            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.StartpointFormat(),
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[0].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[0].Y);

            // The loop covers vertices 1 to n-1. Vertex 0 is written and added to the bounds after
            // the loop, when the path returns to it.
            for (int z = 1; z < t.Length; z++) {
                s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(),
                    ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[z].X,
                    ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[z].Y);

                this.ExpandRect(v, u, ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[z].X,
                    ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[z].Y);
            }

            // The path is closed by explicitly returning to the first point, and that point then
            // widens the bounds.
            s = s + String.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.NextPoint(),
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[0].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[0].Y);

            this.ExpandRect(v, u, ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Left) + t[0].X,
                ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(this.CropBox.Top) - t[0].Y);

            s = s + String.Format(ResourceStrings.StopHereFormat());

            // The same four paint cases as AppendRectPath.
            if (x) {
                if (u == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurFillFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.CloseCurFillStrokeFormat());
                }
            }
            else {
                if (u == 0) {
                    s = s + String.Format(ResourceStrings.CloseCurStrokeFormat());
                }
                else {
                    s = s + String.Format(ResourceStrings.NoneoCurOperatorStrokeFormat());
                }
            }
        }

        /// <summary>
        /// Lays out styled text runs x inside rectangle v through a TextAppearance built from u and
        /// v. It then appends the generated text to content t, with every FRM9 placeholder replaced
        /// by z. Fonts are registered through resources s.
        /// </summary>
        private void AppendTextRuns(ImageGear.Formats.PDF.ImGearPDFBasDict s, ref string t, double u,
            ImageGear.Formats.PDF.ImGearPDFFixedRect v, ArrayList x, string z) {
            TextAppearance aa = new TextAppearance(u, v);

            aa.StartText();

            foreach (StyledTextRun ad in x) {
                ImageGear.ART.XML.ImGearARTXMLrgb ag;

                // A run with no color is drawn black.
                if (ad.Color != null) {
                    ag = ad.Color;
                }
                else {
                    ag = new ImageGear.ART.XML.ImGearARTXMLrgb();
                    ag.Red = 0;

                    ag.Green = 0;

                    ag.Blue = 0;

                    ag.Reserved = 0;
                }

                ImageGear.ART.XML.ImGearARTXMLrgb ae = ag;

                // Every element of x is cast to StyledTextRun by the foreach, so any other element
                // type throws InvalidCastException.
                aa.AddText(document, s, ad.Text, ad.Font.Name, ad.Font.Size, ad.Font.Style, ae.Red, ae.Green, ae.Blue);
            }

            aa.FinishText();

            string ab = ResourceStrings.EmptyString();

            aa.GetText(ref ab);

            // The placeholder is replaced only after FinishText and GetText, so it covers all text
            // the appearance produced.
            ab = ab.Replace(ResourceStrings.FRM9(), z);

            t = t + ab;

            aa.Dispose();
        }

        /// <summary>
        /// Returns the string stored under the title key of dictionary s, or EmptyString when the
        /// key is absent.
        /// </summary>
        private string ReadTextValue(ImGearPDFBasDict s) {
            string t = ResourceStrings.EmptyString();

            if (s.Known(new ImGearPDFAtom(ResourceStrings.StrTitle()))) {
                ImageGear.Formats.PDF.ImGearPDFBasObj u = s.Get(
                    new ImageGear.Formats.PDF.ImGearPDFAtom(ResourceStrings.StrTitle()));

                // The cast expects a string object. Any other object type under this key throws
                // InvalidCastException.
                t = ((ImageGear.Formats.PDF.ImGearPDFBasString) u).Value;

                u.Dispose();
            }

            return t;
        }
    }
}
