/*
 * Provides page-level operations over a native PDF page handle, and helper types for rich text and
 * annotation handlers. Most public methods pass NativeHandle to a native function, call
 * CheckNativeError(false), and route any exception to ThrowNativeError. Annotation lookup turns
 * widget annotations back into the form's existing widget objects. Saving and PostScript export
 * copy this one page into a temporary document and write that document out. Nested types convert
 * between rotations and orientation modes, parse style strings into styled text runs whose markup
 * BuildRichTextValue joins into a rich text entry, and wrap annotations in handlers that record
 * and set two flag bits and give each annotation a non-empty identifier.
 */
namespace App.Pdf
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Text;
    using hb;
    using ImageGear.ART.XML;
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using ImageGear.Formats.PDF.Forms;
    using Core = global::Core;

    /// <summary>
    /// Represents the PDF page to convert and save.
    /// </summary>
    internal partial class AnnotationFlags : ImGearPDFObject
    {
        #region Rich text

        /// <summary>
        /// Writes the rich text value of the styled runs into the dictionary.
        /// </summary>
        /// <returns>Plain text of all runs.</returns>
        private string BuildRichTextValue(ImGearPDFBasDict dictionary, ArrayList runs)
        {
            // Two results are built side by side: plainText collects only the text of the runs,
            // while richText starts with a fixed header made of seven resource strings. Each run
            // then adds an opening piece, its style markup, a separator, its escaped text and a
            // closing piece.
            string plainText = ResourceStrings.K();
            string richText = ResourceStrings.gB();
            richText += ResourceStrings.gb();
            richText += ResourceStrings.gC();
            richText += ResourceStrings.gc();
            richText += ResourceStrings.gD();
            richText += ResourceStrings.gd();
            richText += ResourceStrings.gE();
            ImGearPDFBasString value;
            // The foreach casts each item to StyledTextRun, so any other item type throws
            // InvalidCastException. An empty list gives just the header and the two closing
            // pieces, and the returned plain text is the starting value from K().
            foreach (StyledTextRun run in runs)
            {
                richText += ResourceStrings.ge();
                // ToMarkup can change run.Font.Size when the run has a nonzero BaselineOffset, so
                // building the value also changes the runs passed in.
                richText += run.ToMarkup();
                richText += ResourceStrings.gF();
                // The replacements run in a set order. First, occurrences of gf() in the raw text
                // become gG(), and the result is converted to ASCII. The markup copy then maps
                // gG() to gg(), while the plain copy keeps gG() and only turns each '\n' into
                // '\r'.
                string text = run.Text.Replace(ResourceStrings.gf(), ResourceStrings.gG());
                text = ConvertUnicodeToAscii(text);
                richText += text.Replace(ResourceStrings.gG(), ResourceStrings.gg());
                plainText += text.Replace('\n', '\r');
                richText += ResourceStrings.gH();
                // This tests the run's original text, not the converted copy, so a run whose raw
                // text ends with gG() gets the extra gh() piece after its closing piece.
                if (run.Text.EndsWith(ResourceStrings.gG()))
                    richText += ResourceStrings.gh();
            }
            richText += ResourceStrings.gI();
            richText += ResourceStrings.gi();
            // The finished markup is wrapped as a PDF string of this document and stored under the
            // key named by Gx(). The wrapper is disposed as soon as Put has received it.
            value = new ImGearPDFBasString(document, false, richText);
            dictionary.Put(new ImGearPDFAtom(ResourceStrings.Gx()), value);
            value.Dispose();
            return plainText;
        }

        #endregion Rich text

        #region Annotations

        public ImGearPDFAnnotation GetAnnotationAt(int index)
        {
            // Wraps the native annotation at the given index. If its type string matches fk(), it
            // tries to return the widget object that the document's form already holds for the
            // same native annotation. If the document, the form, the owning field or the matching
            // widget is missing, the fresh wrapper is returned unchanged.
            ImGearPDFAnnotation annotation = null;
            try
            {
                IntPtr handle = GetAnnotation(NativeHandle, index);
                CheckNativeError(false);
                annotation = new ImGearPDFAnnotation(handle);
                // Only annotations of this one type go through the form lookup. Every other type
                // is returned as the plain wrapper built from the handle.
                if (annotation.Type.String == ResourceStrings.fk())
                {
                    // The native field handle that owns this widget is the key for the search
                    // through the form's fields.
                    IntPtr fieldHandle = WidgetAnnotation.GetField(annotation.NativeHandle);
                    CheckNativeError(false);
                    if (Document.document != null)
                    {
                        Form form = Document.document.Form;
                        if (form != null)
                        {
                            Field foundField = null;
                            // Fields are matched by native handle in a linear scan, and the first
                            // match wins.
                            foreach (Field field in form.Fields)
                            {
                                if (field.NativeHandle == fieldHandle)
                                {
                                    foundField = field;
                                    break;
                                }
                            }
                            if (foundField != null)
                            {
                                // The widget is matched by native handle too, so the caller gets
                                // the same WidgetAnnotation instance the form exposes rather than
                                // a second wrapper around that handle.
                                foreach (WidgetAnnotation widget in foundField.Widgets)
                                {
                                    if (widget.NativeHandle == annotation.NativeHandle)
                                    {
                                        annotation = widget;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return annotation;
        }

        public void DeleteAnnotation(int index)
        {
            try
            {
                // Removes the annotation at the given position in the page's native annotation
                // list. The index is passed through without a range check on this side.
                RemoveAnnotation(NativeHandle, index);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public void FlushAnnotations()
        {
            try
            {
                // Calls Release on the page handle. No CheckNativeError call follows, so only
                // exceptions thrown by the call itself reach ThrowNativeError. SaveDocument runs
                // this before a linearized save.
                Release(NativeHandle);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        #endregion Annotations

        #region Drawing

        public void DrawSmoothRectangle(ImGearPDFSmoothFlags smoothFlags, uint color, ImGearRectangle rectangle, ImGearOrientationModes orientation, byte[] buffer, int stride, int bitsPerPixel)
        {
            ImGearRect rect = default(ImGearRect);
            try
            {
                // The resolution passed to the native renderer is fixed at 720 and does not depend
                // on the caller. The rectangle's four edges are copied one-to-one into the native
                // rect's IntPtr fields.
                int resolution = 720;
                rect.Left = (IntPtr)rectangle.Left;
                rect.Bottom = (IntPtr)rectangle.Bottom;
                rect.Right = (IntPtr)rectangle.Right;
                rect.Top = (IntPtr)rectangle.Top;
                // The orientation enum is passed as its uint value, and buffer, stride and
                // bitsPerPixel go through unchanged, so the caller must size the buffer for the
                // rectangle at that resolution and depth.
                DrawToMem(NativeHandle, smoothFlags, color, ref rect, (uint)orientation, buffer, stride, resolution, bitsPerPixel);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public void DrawSmoothRectangle(ImGearPDFSmoothFlags smoothFlags, uint color, ImGearDoubleRectangle area, byte[] buffer, int stride, double scaleX, double scaleY)
        {
            try
            {
                // This overload takes a double-precision area and separate x and y scale factors
                // and passes them straight to RenderTileToMemory. The area is passed by reference
                // as the native call expects.
                RenderTileToMemory(NativeHandle, smoothFlags, color, ref area, buffer, stride, scaleX, scaleY);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public void DrawRectanglePair(IImGearRectangle destination, IImGearRectangle source, uint color, IntPtr windowHandle, IntPtr deviceContext, uint flags, byte red, byte green, byte blue, bool transparent, ImGearPDFPageDrawMode drawMode, uint options, ImGearPDFSmoothFlags smoothFlags)
        {
            ImGearRectangle destinationRectangle = new ImGearRectangle(destination);
            ImGearRectangle sourceRectangle = new ImGearRectangle(source);
            ImGearRect destinationRect = default(ImGearRect);
            ImGearRect sourceRect = default(ImGearRect);
            try
            {
                // The native rect's Right and Bottom slots receive the width and height, not edge
                // coordinates. For example, a destination at Left 10, Top 20, 100 wide and 50 high
                // becomes Left 10, Top 20, Right 100, Bottom 50. The source rectangle follows the
                // same layout.
                int width = destinationRectangle.Width;
                int height = destinationRectangle.Height;
                destinationRect.Left = (IntPtr)destinationRectangle.Left;
                destinationRect.Top = (IntPtr)destinationRectangle.Top;
                destinationRect.Right = (IntPtr)width;
                destinationRect.Bottom = (IntPtr)height;
                width = sourceRectangle.Width;
                height = sourceRectangle.Height;
                sourceRect.Left = (IntPtr)sourceRectangle.Left;
                sourceRect.Top = (IntPtr)sourceRectangle.Top;
                sourceRect.Right = (IntPtr)width;
                sourceRect.Bottom = (IntPtr)height;
                // IntPtr.Zero fills the slot after the device context. drawMode and smoothFlags
                // are cast to uint to match the native signature.
                DrawToDC(NativeHandle, ref destinationRect, ref sourceRect, color, windowHandle, deviceContext, IntPtr.Zero, flags, red, green, blue, transparent, (uint)drawMode, options, (uint)smoothFlags);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public void DrawRectangleTriple(IImGearRectangle destination, IImGearRectangle source, IImGearRectangle clip, uint color, IntPtr bitmapInfo, byte[] buffer, int bufferSize, uint flags, byte red, byte green, byte blue, bool transparent, ImGearPDFPageDrawMode drawMode, uint options)
        {
            ImGearRectangle destinationRectangle = new ImGearRectangle(destination);
            ImGearRectangle sourceRectangle = new ImGearRectangle(source);
            ImGearRect destinationRect = default(ImGearRect);
            ImGearRect sourceRect = default(ImGearRect);
            try
            {
                int width = destinationRectangle.Width;
                int height = destinationRectangle.Height;
                destinationRect.Left = (IntPtr)destinationRectangle.Left;
                destinationRect.Top = (IntPtr)destinationRectangle.Top;
                destinationRect.Right = (IntPtr)width;
                destinationRect.Bottom = (IntPtr)height;
                width = sourceRectangle.Width;
                height = sourceRectangle.Height;
                sourceRect.Left = (IntPtr)sourceRectangle.Left;
                sourceRect.Top = (IntPtr)sourceRectangle.Top;
                sourceRect.Right = (IntPtr)width;
                sourceRect.Bottom = (IntPtr)height;
                // An empty clip selects the plain bitmap-buffer call. Any other clip selects the
                // Ex call, which takes the clip as an extra rect.
                if (clip.IsEmpty())
                {
                    DrawToBitmapBuffer(NativeHandle, ref destinationRect, ref sourceRect, color, bitmapInfo, buffer, bufferSize, IntPtr.Zero, flags, red, green, blue, transparent, (uint)drawMode, options);
                    CheckNativeError(false);
                }
                else
                {
                    ImGearRect clipRect = default(ImGearRect);
                    clipRect.Left = (IntPtr)clip.Left;
                    clipRect.Top = (IntPtr)clip.Top;
                    // The clip is read directly from the interface and uses the same left, top,
                    // width, height layout as the other two rects.
                    clipRect.Right = (IntPtr)clip.Width;
                    clipRect.Bottom = (IntPtr)clip.Height;
                    DrawToBitmapBufferEx(NativeHandle, ref destinationRect, ref sourceRect, ref clipRect, color, bitmapInfo, buffer, bufferSize, IntPtr.Zero, flags, red, green, blue, transparent, (uint)drawMode, options);
                    CheckNativeError(false);
                }
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        #endregion Drawing

        #region Page state

        public ImGearPDFFixedMatrix GetMatrix()
        {
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            try
            {
                // The native call fills the matrix object created above. The returned matrix holds
                // whatever GetFlippedMatrix wrote into it.
                GetFlippedMatrix(NativeHandle, matrix);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return matrix;
        }

        public ImGearPDFFixedMatrix GetTransform()
        {
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            try
            {
                // Same pattern as GetMatrix, but the matrix is filled by GetDefaultMatrix.
                GetDefaultMatrix(NativeHandle, matrix);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return matrix;
        }

        public void ResetPage()
        {
            try
            {
                // Calls Rotate90 on the page handle and returns nothing. Calling it again calls
                // Rotate90 again.
                Rotate90(NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public ImGearPDEContent GetContent()
        {
            ImGearPDEContent content = null;
            try
            {
                IntPtr handle = AcquireContent(NativeHandle);
                CheckNativeError(false);
                // A zero handle from AcquireContent leaves the result null, so callers must check
                // for null before using the content.
                if (handle != IntPtr.Zero)
                    content = new ImGearPDEContent(handle);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return content;
        }

        public bool IsDirty()
        {
            bool dirty = false;
            try
            {
                // The returned flag is whatever the native SetContent call reports for this page.
                dirty = SetContent(NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return dirty;
        }

        public void Commit()
        {
            try
            {
                // Calls ReleaseContent on the same page handle that GetContent passes to
                // AcquireContent.
                ReleaseContent(NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public ImGearPDFBasDict GetDictionary()
        {
            ImGearPDFBasDict dictionary = null;
            try
            {
                IntPtr handle = IntPtr.Zero;
                // The handle starts at zero and is filled through the ref parameter. The returned
                // handle is wrapped without a zero check.
                GetDictionary(NativeHandle, ref handle);
                CheckNativeError(false);
                dictionary = new ImGearPDFBasDict(handle);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return dictionary;
        }

        #endregion Page state

        #region Saving

        public void SaveDocument(ImGearPDFSaveFlags flags, int startPage, int pageCount, global::Palettes.BinaryStream context)
        {
            try
            {
                // Any set LINEARIZED bit counts. In that case FlushAnnotations runs first, and the
                // finally block later rebinds the page.
                if ((flags & ImGearPDFSaveFlags.LINEARIZED) > 0)
                    FlushAnnotations();
                // The temporary document gets a 612 by 792 page, so the output always starts from
                // a page of that size.
                ImGearRectangle pageSize = new ImGearRectangle(612, 792);
                using PdfDocument output = PdfDocument.Create();
                // The page wrapper returned by CreatePage is disposed at once. The temporary
                // document itself is disposed by the using declaration when the method ends.
                output.CreatePage(-1, (IImGearRectangle)pageSize).Dispose();
                // Copies exactly one page, the one at PageNumber in Document, into the temporary
                // document.
                output.InsertPages(0, Document, PageNumber, 1, ImGearPDF.ToUINT16(true));
                // startPage and pageCount apply to the temporary document, not to the source
                // document.
                output.SaveToStream(flags, startPage, pageCount, context);
            }
            finally
            {
                // This runs even when saving throws. It acquires the page again from Document and
                // binds the new handle through SetAnnotationHandle, undoing the effect of the
                // earlier FlushAnnotations.
                if ((flags & ImGearPDFSaveFlags.LINEARIZED) > 0)
                    SetAnnotationHandle(Document.AcquirePage(PageNumber));
            }
        }

        public void SetAnnotationHandle(IntPtr handle)
        {
            try
            {
                // Points this object's native handle at the given page handle. SaveDocument uses
                // it after a linearized save.
                SetPDPage(NativeHandle, handle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        public void ExportPostScript(ImGearPSType type, ImGearPSLevel level, ImGearPDFTextEncoding encoding, global::Palettes.BinaryStream context)
        {
            // Uses the same copy-one-page approach as SaveDocument, without the linearized
            // handling. This method has no try block, so exceptions propagate without going
            // through ThrowNativeError.
            ImGearRectangle pageSize = new ImGearRectangle(612, 792);
            using PdfDocument output = PdfDocument.Create();
            output.CreatePage(-1, (IImGearRectangle)pageSize).Dispose();
            output.InsertPages(0, Document, PageNumber, 1, ImGearPDF.ToUINT16(true));
            output.ExportPostScript(type, level, encoding, context);
        }

        public void Finish()
        {
            try
            {
                // Calls ResetDisplayCache on the page handle, with the usual native error check
                // after it.
                ResetDisplayCache(NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        #endregion Saving

        #region Conversion helper functions

        /// <summary>
        /// Conversions between page rotation and orientation mode values.
        /// </summary>
        private class OrientationHelper
        {
            /// <summary>
            /// Subtracts one rotation from another, wrapping negative results.
            /// </summary>
            public static Core.Rotation SubtractAngle(Core.Rotation theta, Core.Rotation subtrahend)
            {
                // The enum values are treated as degrees, and a negative difference wraps once by
                // adding 360. For example, Deg90 minus Deg270 gives -180, which becomes 180.
                // Inputs from 0 to 359 always give a result in that range.
                int value = (int)theta - (int)subtrahend;
                if (value < 0)
                    value += 360;
                return (Core.Rotation)value;
            }

            /// <summary>
            /// Rotates a point inside the bounding box.
            /// </summary>
            public static ImGearPDFFixedPoint RotatePoint(ImGearPDFFixedPoint pt, Core.Rotation rotation, ImGearPDFFixedRect bb)
            {
                ImGearPDFFixedPoint lp = new ImGearPDFFixedPoint();

                // The rotation is turned into radians, and the point is rotated about the origin
                // with the standard matrix [c -s; s c]. The bounding box edge is then added so the
                // result lands back inside the box.
                double theta = (int)rotation * 3.14159265359 / 180.0;
                double c = Math.Cos(theta);
                double s = Math.Sin(theta);
                double msin = -Math.Sin(theta);
                double mcos = Math.Cos(theta);

                int tx = 0;
                int ty = 0;

                // Deg90 shifts by the box's Right edge, Deg180 by Right and Top, and Deg270 by
                // Top. Deg0 and any other value add no shift.
                switch (rotation)
                {
                    case Core.Rotation.Deg90: tx = (int)bb.Right; break;
                    case Core.Rotation.Deg180: tx = (int)bb.Right; ty = (int)bb.Top; break;
                    case Core.Rotation.Deg270: ty = (int)bb.Top; break;
                }

                // For Deg90, c is almost zero and s is 1, so H becomes bb.Right - V and V becomes
                // H. With Right 612, the point (100, 50) maps to (562, 100). The casts truncate
                // toward zero.
                lp.H = (int)(c * pt.H + msin * pt.V) + tx;
                lp.V = (int)(s * pt.H + mcos * pt.V) + ty;
                return lp;
            }

            /// <summary>
            /// Translate orientation mode value to page rotation value.
            /// </summary>
            /// <param name="orientModeValue">Value to convert.</param>
            /// <param name="bInverse">Invert the value.</param>
            /// <returns>Page rotation value.</returns>
            public static Core.Rotation ToPageRotation(ImGearOrientationModes orientModeValue, bool bInverse)
            {
                Core.Rotation eRotate = Core.Rotation.Deg0;

                // TOP_LEFT and BOTTOM_RIGHT map to 0 and 180 degrees whatever bInverse is.
                // bInverse only swaps 90 and 270 for the two side orientations. Any other mode
                // falls through to Deg0.
                switch (orientModeValue)
                {
                    case ImGearOrientationModes.TOP_LEFT:
                        eRotate = Core.Rotation.Deg0;
                    break;
                    case ImGearOrientationModes.LEFT_BOTTOM:
                        eRotate = bInverse ? Core.Rotation.Deg270 : Core.Rotation.Deg90;
                    break;
                    case ImGearOrientationModes.BOTTOM_RIGHT:
                        eRotate = Core.Rotation.Deg180;
                    break;
                    case ImGearOrientationModes.RIGHT_TOP:
                        eRotate = bInverse ? Core.Rotation.Deg90 : Core.Rotation.Deg270;
                    break;
                } // switch

                return eRotate;
            } // ToPageRotation

            /// <summary>
            /// Translate orientation mode value to page rotation value.
            /// </summary>
            /// <param name="iValue">Value to convert.</param>
            /// <param name="bInverse">Invert the value.</param>
            /// <returns>Page rotation value.</returns>
            public static Core.Rotation ToPageRotation(int iValue, bool bInverse)
            {
                // The integer is cast to the enum without checking, so values outside the four
                // handled modes return Deg0.
                return ToPageRotation((ImGearOrientationModes)iValue, bInverse);
            } // ToPageRotation

            /// <summary>
            /// Translate page rotation value to orientation mode value.
            /// </summary>
            /// <param name="rotateValue">Value to convert.</param>
            /// <param name="bInverse">Invert the value.</param>
            /// <returns>Orientation mode value.</returns>
            public static ImGearOrientationModes ToOrientationMode(Core.Rotation rotateValue, bool bInverse)
            {
                ImGearOrientationModes iModes = ImGearOrientationModes.TOP_LEFT;

                // This is the reverse mapping: with the same bInverse value,
                // ToOrientationMode(ToPageRotation(m, b), b) gives back m for each of the four
                // handled modes. Unhandled rotations give TOP_LEFT.
                switch (rotateValue)
                {
                    case Core.Rotation.Deg0:
                        iModes = ImGearOrientationModes.TOP_LEFT;
                    break;
                    case Core.Rotation.Deg90:
                        iModes = bInverse ? ImGearOrientationModes.RIGHT_TOP : ImGearOrientationModes.LEFT_BOTTOM;
                    break;
                    case Core.Rotation.Deg180:
                        iModes = ImGearOrientationModes.BOTTOM_RIGHT;
                    break;
                    case Core.Rotation.Deg270:
                        iModes = bInverse ? ImGearOrientationModes.LEFT_BOTTOM : ImGearOrientationModes.RIGHT_TOP;
                    break;
                } // switch

                return iModes;
            } // ToOrientationMode

            /// <summary>
            /// Translate page rotation value to orientation mode value.
            /// </summary>
            /// <param name="iValue">Value to convert.</param>
            /// <param name="bInverse">Invert the value.</param>
            /// <returns>Orientation mode value.</returns>
            public static ImGearOrientationModes ToOrientationMode(int iValue, bool bInverse)
            {
                // The integer is cast straight to Core.Rotation, so only the four handled values
                // give something other than TOP_LEFT.
                return ToOrientationMode((Core.Rotation)iValue, bInverse);
            } // ToOrientationMode
        } // OrientationHelper

        #endregion Conversion helper functions

        #region Internal types

        /// <summary>
        /// Holds the text and style of one rich text run. ParseStyle fills the style from a
        /// key/value style string, and ToMarkup writes it back as markup for BuildRichTextValue.
        /// </summary>
        private class StyledTextRun
        {
            #region Public data

            /// <summary>
            /// The text of the run.
            /// </summary>
            public string Text;

            /// <summary>
            /// Script position of the text.
            /// </summary>
            public Core.Anchor Script;

            /// <summary>
            /// Baseline shift of the text.
            /// </summary>
            public int BaselineOffset;

            /// <summary>
            /// Font metadata.
            /// </summary>
            public ImGearARTXMLfont Font = new ImGearARTXMLfont();

            /// <summary>
            /// Font-color component.
            /// </summary>
            public ImGearARTXMLrgb Color = new ImGearARTXMLrgb();
            #endregion Public data

            #region Public constructors

            /// <summary>
            /// Initializes a new default instance.
            /// </summary>
            public StyledTextRun(string sDescr)
            {
                // The default style is the font name from Hf(), size 11 and no style bits. Script
                // and BaselineOffset stay at their zero defaults, so IsScripted returns false.
                Text = sDescr;
                Font.Name = ResourceStrings.Hf();
                Font.Size = 11f;
                Font.Style = 0;
            }

            /// <summary>
            /// Initializes a new instance by using the given font and color.
            /// </summary>
            /// <param name="sDescr">Text of the run.</param>
            /// <param name="font">Font metadata.</param>
            /// <param name="foreColor">Font-color component.</param>
            public StyledTextRun(string sDescr,
                            ImGearARTXMLfont font,
                            ImGearARTXMLrgb foreColor)
            {
                Text = sDescr;
                // Stores the given font and color objects as they are, replacing the defaults made
                // by the field initializers.
                Font = font;
                Color = foreColor;
            }
            #endregion Public constructors

            #region Public methods

            public bool IsScripted()
            {
                // A run counts as scripted when either Script differs from its zero value or the
                // baseline is shifted.
                if (Script != 0)
                    return true;
                if (BaselineOffset != 0)
                    return true;
                return false;
            }

            public bool SameStyleAs(StyledTextRun fi)
            {
                // Compares every style field but not Text or Color.Reserved, so runs that differ
                // only in those still count as the same style.
                if (Font.Name != fi.Font.Name)
                    return false;
                if (Font.Size != fi.Font.Size)
                    return false;
                if (Font.Style != fi.Font.Style)
                    return false;
                if (Color.Red != fi.Color.Red)
                    return false;
                if (Color.Green != fi.Color.Green)
                    return false;
                if (Color.Blue != fi.Color.Blue)
                    return false;
                if (Script != fi.Script)
                    return false;
                if (BaselineOffset != fi.BaselineOffset)
                    return false;
                return true;
            }

            public void ParseStyle(string sDescr)
            {
                if (sDescr == null)
                    return;

                // Splitting on both ':' and ';' gives a flat list of alternating keys and values.
                // Each recognised key consumes the next element by advancing i, which keeps the
                // pairing in step.
                char[] delimiters = {':', ';'};
                string[] arr = sDescr.Split(delimiters);
                for (int i = 0; i < arr.Length; i++)
                {
                    string s = arr[i];

                    if (s == null)
                        continue;

                    // Keys are sorted first by length and, for some lengths, by one character
                    // before the full string comparison. Tokens of any other length, or that match
                    // no key, are skipped.
                    switch (s.Length)
                    {
                        case 11:
                            // For 11-character keys, character 5 separates the font-name key from
                            // the weight key.
                            if (s[5] == 'f')
                            {
                                if (s == ResourceStrings.HG())
                                {
                                    ++i;
                                    Font.Name = ConvertFromDictName(arr[i]);
                                }
                            }
                            else if (s[5] == 'w')
                            {
                                if (s == ResourceStrings.Hg())
                                {
                                    ++i;
                                    // Font.Style is a bit set: this key adds 1, the next key adds
                                    // 2, and the decoration key below adds 4 or 8. ToMarkup later
                                    // tests these same bits.
                                    if (arr[i] == ResourceStrings.HK())
                                        ++Font.Style;
                                }
                            }
                            break;

                        case 10:
                            if (s[0] == 'f')
                            {
                                if (s == ResourceStrings.Hh())
                                {
                                    ++i;
                                    if (arr[i] == ResourceStrings.Hk())
                                        Font.Style += 2;
                                }
                            }
                            else if (s[0] == 't')
                            {
                                if (s == ResourceStrings.HI())
                                {
                                    ++i;
                                    // Three values set Script to Start, Center or End. Any other
                                    // value leaves Script unchanged.
                                    if (arr[i] == ResourceStrings.Hm())
                                        Script = Core.Anchor.Start;
                                    if (arr[i] == ResourceStrings.HN())
                                        Script = Core.Anchor.Center;
                                    if (arr[i] == ResourceStrings.Hn())
                                        Script = Core.Anchor.End;
                                }
                            }
                            break;

                        case 9:
                            if (s == ResourceStrings.HH())
                            {
                                ++i;
                                // The size value is cut at its first 'p' and parsed with invariant
                                // culture. For example, "12.5pt" becomes "12.5", which gives
                                // 12.5f.
                                string s2 = arr[i].Split('p')[0];
                                Font.Size = Convert.ToSingle(s2, System.Globalization.NumberFormatInfo.InvariantInfo);
                            }
                            break;

                        case 15:
                            if (s == ResourceStrings.Hi())
                            {
                                ++i;
                                if (arr[i] == ResourceStrings.HL())
                                    Font.Style += 4;
                                if (arr[i] == ResourceStrings.Hl())
                                    Font.Style += 8;
                            }
                            break;

                        case 5:
                            if (s == ResourceStrings.HJ())
                            {
                                ++i;
                                // The color is reset before parsing, so a value in neither
                                // recognised form leaves a freshly constructed color instead of
                                // the earlier one.
                                Color = new ImGearARTXMLrgb();
                                if (arr[i].StartsWith(ResourceStrings.FO()))
                                {
                                    // The first form is one prefix character followed by three hex
                                    // pairs. Characters 1–2, 3–4 and 5–6 give red, green and blue,
                                    // so a pair "FF" gives 255.
                                    Color.Red   = ParseHexByte(arr[i].Substring(1, 2));
                                    Color.Green = ParseHexByte(arr[i].Substring(3, 2));
                                    Color.Blue  = ParseHexByte(arr[i].Substring(5, 2));
                                }
                                else if (arr[i].StartsWith(ResourceStrings.HM()))
                                {
                                    // The second form has three-character decimal fields at
                                    // positions 4, 8 and 12. For example, fields "255", "128" and
                                    // "000" give 255, 128 and 0, because ParseHexByte parses
                                    // strings of any length other than 2 as base 10.
                                    Color.Red =   ParseHexByte(arr[i].Substring(4, 3));
                                    Color.Green = ParseHexByte(arr[i].Substring(8, 3));
                                    Color.Blue =  ParseHexByte(arr[i].Substring(12, 3));
                                }
                            }
                            break;

                        case 14:
                            if (s == ResourceStrings.Hj())
                            {
                                ++i;
                                // A value starting with one marker lowers the baseline by 6, and
                                // one starting with the other raises it by 6. The last matching
                                // marker wins.
                                if (arr[i].StartsWith(ResourceStrings.dE()))
                                    BaselineOffset = -6;
                                if (arr[i].StartsWith(ResourceStrings.HO()))
                                    BaselineOffset = 6;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }

            /// <summary>
            /// Translates the style of the run into PDF dictionary format.
            /// </summary>
            /// <returns>Style description of the run.</returns>
            public string ToMarkup()
            {
                // Builds the run's markup in a fixed order: color, script anchor, baseline
                // direction, style bits from 8 down to 1, size, then font name. Script Start adds
                // no piece.
                string Out = ResourceStrings.K();
                if (Color != null)
                    Out += string.Format(ResourceStrings.Ho(), Color.Red, Color.Green, Color.Blue);

                if (Script == Core.Anchor.End)
                    Out += string.Format(ResourceStrings.HP());
                else if (Script == Core.Anchor.Center)
                    Out += string.Format(ResourceStrings.Hp());

                if (BaselineOffset < 0)
                    Out += string.Format(ResourceStrings.HQ());
                else if (BaselineOffset > 0)
                    Out += string.Format(ResourceStrings.Hq());

                if (this.Font != null)
                {
                    // This overwrites the run's own Font.Size, so each call on a run with a
                    // nonzero offset applies FromPoints again to the size already stored.
                    if (BaselineOffset != 0)
                        Font.Size = AnnotationFlags.FromPoints(Font.Size);

                    // Each set bit adds its own fixed piece, so a Style of 3 emits the pieces for
                    // 2 and 1.
                    if ((Font.Style & 8) > 0)
                        Out += string.Format(ResourceStrings.HR());
                    if ((Font.Style & 4) > 0)
                        Out += string.Format(ResourceStrings.Hr());
                    if ((Font.Style & 2) > 0)
                        Out += string.Format(ResourceStrings.HS());
                    if ((Font.Style & 1) > 0)
                        Out += string.Format(ResourceStrings.Hs());

                    // Invariant culture keeps a '.' decimal separator whatever the current locale
                    // is, so a size of 11.5 is written as 11.5.
                    Out += string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, ResourceStrings.HT(), Font.Size);
                    Out += string.Format(ResourceStrings.Ht(), ConvertToDictName(Font.Name));
                }
                return Out;
            }

            /// <summary>
            /// Translates font name from dictionary.
            /// </summary>
            /// <param name="str">Name of the font in dictionary.</param>
            /// <returns>Translated font name, or the name unchanged on failure.</returns>
            public string ConvertFromDictName(string str)
            {
                // The native converter writes into a StringBuilder with a capacity of 256. If the
                // call throws any exception, the input name is returned unchanged.
                StringBuilder strOut = new StringBuilder(256);

                try
                {
                    CPDFFontNameConverter_FromDict(str, strOut);
                }
                catch (Exception)
                {
                    return str;
                }

                return strOut.ToString();
            }

            /// <summary>
            /// Translates font name to dictionary.
            /// </summary>
            /// <param name="str">Name of the font that needs translation.</param>
            /// <returns>Font name for the output PDF document, or the name unchanged on failure.</returns>
            public string ConvertToDictName(string str)
            {
                // This is the mirror of ConvertFromDictName, with the same 256-character buffer
                // and the same fallback to the input name.
                StringBuilder strOut = new StringBuilder(256);

                try
                {
                    CPDFFontNameConverter_ToDict(str, strOut);
                }
                catch (Exception)
                {
                    return str;
                }
                return strOut.ToString();
            }

            /// <summary>
            /// Creates an exact copy of this object.
            /// </summary>
            /// <returns> A copy of this object.</returns>
            public StyledTextRun Clone()
            {
                // Builds new Font and Color objects field by field, so later changes to the
                // clone's style, such as the size change in ToMarkup, do not reach this run.
                StyledTextRun f = new StyledTextRun(Text);

                f.Font = new ImGearARTXMLfont();
                f.Font.Name = Font.Name;
                f.Font.Size = Font.Size;
                f.Font.Style = Font.Style;

                f.Color = new ImGearARTXMLrgb();
                f.Color.Red = Color.Red;
                f.Color.Green = Color.Green;
                f.Color.Blue = Color.Blue;
                f.Color.Reserved = Color.Reserved;

                f.Script = Script;
                f.BaselineOffset = BaselineOffset;

                return f;
            }
            #endregion Public methods

            #region Private methods

            private byte ParseHexByte(string sVal)
            {
                // Only two-character strings are read as hex. The two strings from HU() and Hu()
                // return 0 before hex parsing. Any other length is parsed as a decimal byte, which
                // throws for values above 255.
                if (sVal.Length == 2)
                {
                    if (sVal == ResourceStrings.HU() || sVal == ResourceStrings.Hu())
                        return 0;
                    return Convert.ToByte(sVal, 16);
                }
                return Convert.ToByte(sVal);
            }

            /// <summary>
            /// Both names are marshalled as ANSI strings, and the StringBuilder serves as the
            /// output buffer the native function fills.
            /// </summary>
            [DllImport("igpdfnu")]
            private static extern
                void CPDFFontNameConverter_FromDict(
                [MarshalAs(UnmanagedType.LPStr)] string sName,
                [MarshalAs(UnmanagedType.LPStr)] StringBuilder sOutName);

            [DllImport("igpdfnu")]
            private static extern
                void CPDFFontNameConverter_ToDict(
                [MarshalAs(UnmanagedType.LPStr)] string sName,
                [MarshalAs(UnmanagedType.LPStr)] StringBuilder sOutName);
            #endregion Private methods
        } // StyledTextRun

        /// <summary>
        /// Base for the annotation handlers. The constructor records two flag bits from the
        /// annotation, then sets both on the annotation and makes sure its dictionary holds a
        /// non-empty identifier string.
        /// </summary>
        internal abstract class AnnotationHandler
        {
            public readonly ImGearPDFAnnotation Annotation;

            public readonly bool IsReadOnly;

            public readonly bool IsLocked;

            public AnnotationHandler(ImGearPDFAnnotation annotation, AnnotationFlags page)
            {
                // The flags are read once, before any change, so IsReadOnly and IsLocked keep the
                // annotation's original state.
                var flags = annotation.AnnotationFlags;

                Annotation = annotation;

                IsReadOnly = (flags & Core.Markers.Marker1) == Core.Markers.Marker1;
                IsLocked   = (flags & Core.Markers.Marker2) == Core.Markers.Marker2;

                // Both bits are then forced on and written back to the annotation. After
                // construction the annotation always has both set, whatever the recorded fields
                // say.
                flags |= Core.Markers.Marker1 | Core.Markers.Marker2;

                annotation.AnnotationFlags = flags;

                // The key named by fn() gets a new GUID string when it is missing, holds a value
                // that is not a string, or holds an empty string. A non-empty existing string is
                // kept.
                var name = new ImGearPDFAtom(ResourceStrings.fn());

                using (var dict = (ImGearPDFBasDict)annotation.GetDictionary())
                {
                    if (dict.Known(name))
                    {
                        using (var nm = dict.Get(name))
                        {
                            if (nm is ImGearPDFBasString)
                            {
                                if (string.IsNullOrEmpty(((ImGearPDFBasString)nm).Value))
                                    dict.Put(name, new ImGearPDFBasString(page.document, false, Guid.NewGuid().ToString()));
                            }
                            else
                                dict.Put(name, new ImGearPDFBasString(page.document, false, Guid.NewGuid().ToString()));
                        }
                    }
                    else
                        dict.Put(name, new ImGearPDFBasString(page.document, false, Guid.NewGuid().ToString()));
                }
            }

            internal static AnnotationHandler CreateHandler(int annotationType, ImGearPDFAnnotation annotation, AnnotationFlags page)
            {
                // Maps integer type codes to concrete handler classes. For example, 601 gives a
                // MarkupFlagSet. Any code not listed throws ArgumentOutOfRangeException, with a
                // message formatted from the code.
                switch (annotationType)
                {
                    case 606: return new FlagAnnotationHandler(annotation, page);
                    case 600: return new SingleFlagSet(annotation, page);
                    case 601: return new MarkupFlagSet(annotation, page);
                    case 3: return new TextFieldFlagSet(annotation, page);
                    case 502: return new ChoiceFlagSet(annotation, page);
                    case 604: return new SignatureFlagSet(annotation, page);
                    case 605: return new ActionFlagSet(annotation, page);
                    default: throw new ArgumentOutOfRangeException(ResourceStrings.HV(), string.Format(ResourceStrings.Hv(), annotationType));
                }
            }
        }

        /// <summary>
        /// Keeps nine independent boolean flags, each with a getter and a setter overload of the
        /// same name. All of them start false.
        /// </summary>
        internal class FlagAnnotationHandler : AnnotationHandler, ColorSampleRange.IFlagged
        {
            /// <summary>
            /// These fields are separate from the base class's IsReadOnly and IsLocked. Setting
            /// readOnly or locked here does not change those fields or the annotation's flags.
            /// </summary>
            private bool hidden;
            private bool printable;
            private bool noZoom;
            private bool noRotate;
            private bool readOnly;
            private bool locked;
            private bool toggleOn;
            private bool selected;
            private bool multiline;

            public FlagAnnotationHandler(ImGearPDFAnnotation annotation, AnnotationFlags page)
                : base(annotation, page)
            {
            }

            public bool HasAnyFlag()
            {
                // Returns true when at least one of the nine flags is set. A newly constructed
                // handler returns false.
                return IsHidden() ||
                    IsPrintable() ||
                    IsNoZoom() ||
                    IsNoRotate() ||
                    IsReadOnly3() ||
                    IsLocked3() ||
                    IsToggleOn() ||
                    IsSelected() ||
                    IsMultiline();
            }

            public bool IsHidden()
            {
                return this.hidden;
            }

            public void IsHidden(bool value)
            {
                this.hidden = value;
            }

            public bool IsPrintable()
            {
                return this.printable;
            }

            public void IsPrintable(bool value)
            {
                this.printable = value;
            }

            public bool IsNoZoom()
            {
                return this.noZoom;
            }

            public void IsNoZoom(bool value)
            {
                this.noZoom = value;
            }

            public bool IsNoRotate()
            {
                return this.noRotate;
            }

            public void IsNoRotate(bool value)
            {
                this.noRotate = value;
            }

            /// <summary>
            /// IsReadOnly3 and IsLocked3 read the local fields, which are written only through
            /// IsReadOnly2 and IsLocked2.
            /// </summary>
            public bool IsReadOnly3()
            {
                return this.readOnly;
            }

            public void IsReadOnly2(bool value)
            {
                this.readOnly = value;
            }

            public bool IsLocked3()
            {
                return this.locked;
            }

            public void IsLocked2(bool value)
            {
                this.locked = value;
            }

            public bool IsToggleOn()
            {
                return this.toggleOn;
            }

            public void IsToggleOn(bool value)
            {
                this.toggleOn = value;
            }

            public bool IsSelected()
            {
                return this.selected;
            }

            public void IsSelected(bool value)
            {
                this.selected = value;
            }

            public bool IsMultiline()
            {
                return this.multiline;
            }

            public void IsMultiline(bool value)
            {
                this.multiline = value;
            }
        }

        internal partial class SingleFlagSet : AnnotationHandler, ColorSampleRange.IToggleable
        {
            /// <summary>
            /// State flags stored only in managed memory. All start false, and the setters do not
            /// touch the annotation.
            /// </summary>
            private bool on;
            private bool off;
            private bool mixed;
            private bool disabled;
            private bool required;
            private bool pending;

            public SingleFlagSet(ImGearPDFAnnotation annotation, AnnotationFlags page)
                : base(annotation, page)
            {
            }

            /// <summary>
            /// True when any of on, off, mixed, disabled, required or Selected is set. pending is
            /// not consulted.
            /// </summary>
            public bool HasAnyState()
            {
                return IsOn() ||
                    IsOff() ||
                    IsMixed() ||
                    IsDisabled() ||
                    IsRequired() ||
                    Selected;
            }

            /// <summary>
            /// True only when on is set and off, mixed, disabled, required and Selected are all
            /// clear. For example, on together with required gives false.
            /// </summary>
            public bool IsOnlyOn()
            {
                return IsOn() &&
                    !IsOff() &&
                    !IsMixed() &&
                    !IsDisabled() &&
                    !IsRequired() &&
                    !Selected;
            }

            public bool IsOn()
            {
                return this.on;
            }

            public void IsOn(bool value)
            {
                this.on = value;
            }

            public bool IsOff()
            {
                return this.off;
            }

            public void IsOff(bool value)
            {
                this.off = value;
            }

            public bool IsMixed()
            {
                return this.mixed;
            }

            public void IsMixed(bool value)
            {
                this.mixed = value;
            }

            public bool IsDisabled()
            {
                return this.disabled;
            }

            public void IsDisabled(bool value)
            {
                this.disabled = value;
            }

            public bool IsRequired()
            {
                return this.required;
            }

            public void IsRequired(bool value)
            {
                this.required = value;
            }
        }
        #endregion Internal types
    } // AnnotationFlags
} // namespace App.Pdf
