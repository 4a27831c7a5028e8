/*
 * Turns ART annotation marks into PDF annotation dictionaries and keeps those dictionaries in step
 * with later edits to the marks. UpdateAnnotation looks at the kind of item a mark holds. For
 * every kind except images it computes a PDF rectangle from the item's bounds and the page
 * orientation, then calls the matching per-kind update method, and afterwards adjusts the
 * annotation's two lowest flag bits. Each per-kind method uses the mark's InternalData state
 * object and page.InternalData to choose among three paths: write every entry, write only the
 * entries whose change flags are set, or do nothing. When it rebuilds the appearance, it composes
 * a text content stream with helper calls and passes a fresh resource dictionary, which it
 * disposes afterwards. The two Create methods give new annotations for text and rich-text marks.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;


using ImageGear.Core;
using ImageGear.ART.XML;
using ImageGear.Formats;
using ImageGear.Processing;
using ImageGear.Vector;

using PDFFixedRect = ImageGear.Formats.PDF.ImGearPDFFixedRect;
using PDF = ImageGear.Formats.PDF.ImGearPDF;
using System.Xml.Serialization;
using ImageGear.Formats.PDF;

namespace A {
    internal partial class UPC : ImGearPDFObject {

        /// <summary>
        /// Builds a new annotation for a plain text mark. ICB turns the item's bounds and the given
        /// orientation into rect, which goes back to the caller through the out parameter and is
        /// also passed to ECB together with an atom built from DVC.B(1909). mark.Item must be an
        /// ImGearARTTextXML, or the cast throws InvalidCastException.
        /// </summary>
        public ImGearPDFAnnotation CreateTextAnnotation(ImGearARTMarkObjectXML mark, int orientation, out ImGearPDFFixedRect rect) {
            ImGearARTTextXML text = (ImGearARTTextXML)mark.Item;
            rect = ICB(text.Bounds.X, text.Bounds.Y, text.Bounds.Width, text.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(ECB(S, new ImGearPDFAtom(DVC.B(1909)).S, rect));
        }

        /// <summary>
        /// Same steps as CreateTextAnnotation for a rich-text item, with the same atom and the same
        /// rectangle rule, so both text kinds start from identical annotations. The only difference
        /// is the cast, which needs mark.Item to be an ImGearARTRichTextXML.
        /// </summary>
        public ImGearPDFAnnotation CreateRichTextAnnotation(ImGearARTMarkObjectXML mark, int orientation, out ImGearPDFFixedRect rect) {
            ImGearARTRichTextXML richText = (ImGearARTRichTextXML)mark.Item;
            rect = ICB(richText.Bounds.X, richText.Bounds.Y, richText.Bounds.Width, richText.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(ECB(S, new ImGearPDFAtom(DVC.B(1909)).S, rect));
        }

        /// <summary>
        /// Dispatches on mark.ItemElementName. Each case reads the item's Visible flag, derives
        /// rect from Bounds and page.Orientation (images excepted), and calls the matching Update
        /// method. The bool each method returns is discarded here. For an item kind with no case,
        /// no update runs, visible stays false and only the flag step at the end can act.
        /// </summary>
        public void UpdateAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, object backgroundColors) {
            // rect stays null on the image path, because UpdateImageAnnotation computes its own
            // placement from IAB and the image bounds instead of using an ICB rectangle.
            ImGearPDFFixedRect rect = null;
            bool visible = false;
            KPC visibility;
            switch (mark.ItemElementName) {
            case ItemChoiceType.Image:
                visible = ((ImGearARTImageXML)mark.Item).Mark.Visible;
                UpdateImageAnnotation(annotation, mark, page, backgroundColors);
                break;
            case ItemChoiceType.Rectangle:
                ImGearARTRectangleXML rectangle = (ImGearARTRectangleXML)mark.Item;
                visible = rectangle.Mark.Visible;
                rect = ICB(rectangle.Bounds.X, rectangle.Bounds.Y, rectangle.Bounds.Width, rectangle.Bounds.Height, page.Orientation);
                UpdateRectangleAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.Ellipse:
                ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)mark.Item;
                visible = ellipse.Mark.Visible;
                rect = ICB(ellipse.Bounds.X, ellipse.Bounds.Y, ellipse.Bounds.Width, ellipse.Bounds.Height, page.Orientation);
                UpdateEllipseAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.Line:
                ImGearARTLineXML line = (ImGearARTLineXML)mark.Item;
                visible = line.Mark.Visible;
                rect = ICB(line.Bounds.X, line.Bounds.Y, line.Bounds.Width, line.Bounds.Height, page.Orientation);
                UpdateLineAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.Polyline:
                ImGearARTPolylineXML polyline = (ImGearARTPolylineXML)mark.Item;
                visible = polyline.Mark.Visible;
                rect = ICB(polyline.Bounds.X, polyline.Bounds.Y, polyline.Bounds.Width, polyline.Bounds.Height, page.Orientation);
                UpdatePolylineAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.Polygon:
                ImGearARTPolygonXML polygon = (ImGearARTPolygonXML)mark.Item;
                visible = polygon.Mark.Visible;
                rect = ICB(polygon.Bounds.X, polygon.Bounds.Y, polygon.Bounds.Width, polygon.Bounds.Height, page.Orientation);
                UpdatePolygonAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.Text:
                ImGearARTTextXML text = (ImGearARTTextXML)mark.Item;
                visible = text.Mark.Visible;
                rect = ICB(text.Bounds.X, text.Bounds.Y, text.Bounds.Width, text.Bounds.Height, page.Orientation);
                UpdateTextAnnotation(annotation, mark, page, rect);
                break;
            case ItemChoiceType.RichText:
                ImGearARTRichTextXML richText = (ImGearARTRichTextXML)mark.Item;
                visible = richText.Mark.Visible;
                rect = ICB(richText.Bounds.X, richText.Bounds.Y, richText.Bounds.Width, richText.Bounds.Height, page.Orientation);
                UpdateRichTextAnnotation(annotation, mark, page, rect);
                break;
            }
            // CCB is evaluated after the per-kind update. When it yields null, the annotation
            // flags are left as the update method set them.
            visibility = CCB(mark);
            if (visibility != null) {
                // Flags are rewritten only when visible equals !(C && B) of the KPC: visible is
                // true and at least one of the two is false, or visible is false and both are
                // true. Example: visible true, C false and B true gives true == true, so the flags
                // are rebuilt.
                if (visible == (!visibility.C || !visibility.B)) {
                    // Clearing with ~3 keeps every bit of DHB above the lowest two, which are then
                    // set from the KPC: value 2 from C and value 1 from B. Example: DHB 6 with C
                    // false and B true gives 6 & ~3 = 4, then 4 | 0 | 1 = 5.
                    int flags = (int)annotation.DHB & ~3;
                    flags |= (visibility.C ? 2 : 0) | (visibility.B ? 1 : 0);
                    annotation.DHB = (YQC)flags;
                }
            }
        }

        /// <summary>
        /// Rewrites an image annotation from the image's bytes. Work happens when there is no LPC
        /// state, when page.InternalData is a different object, or when state.LB is set. Otherwise
        /// the method returns true without touching the annotation. It returns false when JHB gives
        /// null or a non-dictionary, when no source loads, or when the loaded page is not a vector
        /// page with VectorData.
        /// </summary>
        public bool UpdateImageAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, object backgroundColors) {
            bool updated = false;
            ImGearARTImageXML image = (ImGearARTImageXML)mark.Item;
            LPC state = image.Mark.InternalData as LPC;
            // Unlike the shape methods, the image path has no per-property change flags, so when
            // it runs it rewrites every entry and the appearance.
            if (state == null || page.InternalData != this || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    // The using block disposes the object fetched by JHB when the block ends, also
                    // on exceptions, so annotDict must not be stored or used past it.
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            byte[] imageData = null;
                            ImGearPage imagePage = null;
                            // Sources are tried in the order Data, PagedData, FileName, and only
                            // the first non-null one is used. imageData keeps the raw bytes so JDB
                            // can embed them next to the loaded page.
                            if (image.Data != null) {
                                using (MemoryStream stream = new MemoryStream(image.Data)) {
                                    imagePage = ImGearFileFormats.D(stream, 0);
                                }
                                imageData = image.Data;
                            } else if (image.PagedData != null) {
                                // PagedData parts are concatenated in array order into one stream.
                                // The position is reset to 0 before loading because writing leaves
                                // it at the end; ToArray returns the whole buffer whatever the
                                // position.
                                using (MemoryStream stream = new MemoryStream()) {
                                    for (int i = 0; i < image.PagedData.DataPart.Length; i++) {
                                        stream.Write(image.PagedData.DataPart[i], 0, image.PagedData.DataPart[i].Length);
                                    }
                                    stream.Position = 0L;
                                    imagePage = ImGearFileFormats.D(stream, 0);
                                    imageData = stream.ToArray();
                                }
                            } else if (image.FileName != null) {
                                try {
                                    using (FileStream file = new FileStream(image.FileName, FileMode.Open, FileAccess.Read)) {
                                        // checked makes a file longer than int.MaxValue bytes
                                        // throw OverflowException instead of wrapping to a
                                        // negative size. The catch below turns that, and any
                                        // failure to open, read or load, into a
                                        // FILE_CANT_BE_OPENED warning and a null page.
                                        int length = checked((int)file.Length);
                                        imageData = new byte[length];
                                        file.Read(imageData, 0, length);
                                    }
                                    // The bytes are loaded from a memory copy, so the file handle
                                    // is already closed when the format loader runs.
                                    using (Stream stream = new MemoryStream(imageData)) {
                                        imagePage = ImGearFileFormats.D(stream, 0);
                                    }
                                } catch (Exception) {
                                    ImGearWarning.D(ImGearErrorCodes.FILE_CANT_BE_OPENED, string.Format(DVC.B(1946), image.FileName));
                                    imagePage = null;
                                }
                            }
                            // Only a vector page leads to an update. A raster page, a failed load
                            // or no source at all leaves updated false and the dictionary
                            // unchanged.
                            if (imagePage is ImGearVectPage) {
                                ImGearVectPage vectPage = (ImGearVectPage)imagePage;
                                ImGearVectorData vectorData = vectPage.VectorData;
                                if (vectorData != null) {
                                    vectorData.GraphicsType = ImGearVectGraphics.GDIPlus;
                                    // Ors YQC.C into the existing annotation flags and leaves the
                                    // other bits as they are.
                                    annotation.DHB |= YQC.C;
                                    // Background colours apply only when the caller passes an
                                    // int[,]. Any other object, null included, is ignored and the
                                    // active view keeps its loaded background. GCB selects the
                                    // colour for this mark's ID.
                                    if (backgroundColors is int[,]) {
                                        ImGearVectorColor background = GCB((int[,])backgroundColors, mark.ID);
                                        vectorData.GetView(vectorData.ActiveViewIndex).SetBkGnd(background);
                                    }
                                    // Dictionary entries are written before the appearance:
                                    // visibility through KCB, an atom through LCB, the raw bytes
                                    // with the vector data through JDB, then KDB and LDB. The
                                    // appearance is attached at the end by MCB.
                                    KCB(image.Mark, annotation);
                                    LCB(annotDict, DVC.B(2007));
                                    JDB(annotDict, imageData, vectorData);
                                    KDB(annotDict);
                                    LDB(annotDict, vectorData);
                                    // scale is the PDF filter's named parameter, read as an int,
                                    // divided by ImGearPDF.P, so the raster is produced at that
                                    // ratio of the page's pixel size. Example: a ratio of 0.5 on a
                                    // 200x80 page gives 100x40.
                                    float scale = (float)(int)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(DVC.B(2018)).Value / (float)ImGearPDF.P;
                                    int width = vectPage.DIB.Width;
                                    int height = vectPage.DIB.Height;
                                    int scaledWidth = (int)(width * scale);
                                    int scaledHeight = (int)(height * scale);
                                    // Truncation toward zero can bring a small side to 0, so each
                                    // side is clamped to at least 1 pixel. Example: 3x1 at ratio
                                    // 0.5 gives 1x0, which becomes 1x1.
                                    if (scaledWidth < 1) {
                                        scaledWidth = 1;
                                    }
                                    if (scaledHeight < 1) {
                                        scaledHeight = 1;
                                    }
                                    // The vector page is shrunk to the target size and rasterized,
                                    // then resized back to its original width and height, so the
                                    // page object is left at its loaded size after rasterizing.
                                    ImGearProcessing.Resize(vectPage, scaledWidth, scaledHeight, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
                                    ImGearPage raster = vectPage.Rasterize();
                                    ImGearProcessing.Resize(vectPage, width, height, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NEAREST_NEIGHBOR));
                                    // imageRect is in fixed-point PDF units with the Y axis
                                    // flipped: an offset from the top becomes the IAB height minus
                                    // that offset. Example: with IAB height H, bounds Y 100 and
                                    // height 50 give Top H-100 and Bottom H-150.
                                    ImGearPDFFixedRect imageRect = new ImGearPDFFixedRect();
                                    imageRect.Left = ImGearPDF.IntToFixed(image.Bounds.X);
                                    imageRect.Top = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(image.Bounds.Y);
                                    imageRect.Right = ImGearPDF.IntToFixed(image.Bounds.X + image.Bounds.Width);
                                    imageRect.Bottom = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(image.Bounds.Y + image.Bounds.Height);
                                    // The content stream is empty; the raster page passed to MCB
                                    // supplies what is drawn.
                                    byte[] content = new byte[0];
                                    // A new resource dictionary is made for each call and disposed
                                    // right after MCB has used it.
                                    ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                    MCB(annotDict, imageRect, content, resources, raster);
                                    resources.Dispose();
                                    updated = true;
                                }
                            }
                        }
                    }
                }
            } else {
                // Nothing is pending for this mark, which counts as up to date.
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Updates a rectangle annotation. isNew covers a missing or differently typed state object
        /// and a page whose InternalData is another object, and in that case every entry is
        /// written. Otherwise nothing happens unless state.LB is set, and then each entry is
        /// rewritten only if its change flag is set. Returns false only when JHB yields null or a
        /// non-dictionary.
        /// </summary>
        public bool UpdateRectangleAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTRectangleXML rectangle = (ImGearARTRectangleXML)mark.Item;
            MPC state = rectangle.Mark.InternalData as MPC;
            // as gives null for a state object of another type, so a mark whose InternalData was
            // set for a different kind is treated as new. The || short-circuit keeps state.LB and
            // the change flags below from being read while state is null.
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(rectangle.Mark, annotation);
                            }
                            // LCB runs on every pass that reaches the dictionary, unlike the
                            // flag-gated steps around it.
                            LCB(annotDict, DVC.B(2043));
                            // Position and size both change rect, so either flag makes MEB rewrite
                            // it.
                            if (isNew || state.IsPositionChanged || state.IsSizeChanged) {
                                MEB(annotDict, rect);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, rectangle.Opacity);
                            }
                            if (isNew || state.IsBorderChanged) {
                                GEB(annotDict, rectangle.Border);
                            }
                            if (isNew || state.IsFillColorChanged) {
                                ZDB(annotDict, rectangle.FillColor);
                            }
                            // The appearance is rebuilt whenever state.MB is unset, whichever
                            // change flags are set. Opacity is written first and may add entries
                            // to resources, then fill colour, border settings and the shape path.
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, rectangle.Opacity, resources);
                                PCB(ref appearance, rectangle.FillColor);
                                QCB(ref appearance, rectangle.Border);
                                // A missing border draws with width 0. The last argument tells RCB
                                // whether a fill colour exists.
                                RCB(ref appearance, rectangle.Border != null ? rectangle.Border.Width : 0, rect, rectangle.FillColor != null);
                                // Encoding.ASCII turns any non-ASCII character the helpers
                                // appended into '?'.
                                byte[] content = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, rect, content, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Same flow as UpdateRectangleAnnotation, with an NPC state, the atom from DVC.B(2062),
        /// and SCB drawing the shape path inside rect.
        /// </summary>
        public bool UpdateEllipseAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)mark.Item;
            NPC state = ellipse.Mark.InternalData as NPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(ellipse.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(2062));
                            if (isNew || state.IsPositionChanged || state.IsSizeChanged) {
                                MEB(annotDict, rect);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, ellipse.Opacity);
                            }
                            if (isNew || state.IsBorderChanged) {
                                GEB(annotDict, ellipse.Border);
                            }
                            if (isNew || state.IsFillColorChanged) {
                                ZDB(annotDict, ellipse.FillColor);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, ellipse.Opacity, resources);
                                PCB(ref appearance, ellipse.FillColor);
                                QCB(ref appearance, ellipse.Border);
                                SCB(ref appearance, ellipse.Border != null ? ellipse.Border.Width : 0, rect, ellipse.FillColor != null);
                                byte[] content = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, rect, content, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Updates a line annotation. Instead of position and size, IsPointChanged rewrites rect
        /// together with the points, which SEB writes using the page orientation. The border entry
        /// is rewritten from line.Line on a style, width or colour change. Both heads are rewritten
        /// together when any head or cap-style flag is set.
        /// </summary>
        public bool UpdateLineAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTLineXML line = (ImGearARTLineXML)mark.Item;
            OPC state = line.Mark.InternalData as OPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(line.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(1868));
                            // rect and the point list are written together, so the two entries
                            // stay consistent after a move.
                            if (isNew || state.IsPointChanged) {
                                MEB(annotDict, rect);
                                SEB(annotDict, line.Points, page.Orientation);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, line.Opacity);
                            }
                            if (isNew || state.IsStyleChanged || state.IsWidthChanged || state.IsColorChanged) {
                                GEB(annotDict, line.Line);
                            }
                            if (isNew || state.IsHeadFillColorChanged) {
                                ZDB(annotDict, line.FillColor);
                            }
                            // Any one of the seven flags makes XEB rewrite both heads.
                            if (isNew || state.IsStartAngleHeadChanged || state.IsStartHeadLengthChanged || state.IsStartHeadTypeChanged || state.IsCapStyleChanged || state.IsEndHeadAngleChanged || state.IsEndHeadLengthChanged || state.IsEndHeadTypeChanged) {
                                XEB(annotDict, line.StartHead, line.EndHead);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, line.Opacity, resources);
                                PCB(ref appearance, line.FillColor);
                                QCB(ref appearance, line.Line);
                                // The path is drawn against annotation.Rect as read at this point
                                // rather than the rect argument. Width falls back to 1 when
                                // line.Line is null, while the closed shapes fall back to 0.
                                TCB(ref appearance, line.Points, line.Line != null ? line.Line.Width : 1, annotation.Rect, line.StartHead, line.EndHead);
                                byte[] content = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, annotation.Rect, content, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Same flow as UpdateLineAnnotation, with a PPC state, the atom from DVC.B(2071), and TEB
        /// writing the points. The head check covers the six angle, length and type flags but has
        /// no cap-style flag.
        /// </summary>
        public bool UpdatePolylineAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTPolylineXML polyline = (ImGearARTPolylineXML)mark.Item;
            PPC state = polyline.Mark.InternalData as PPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(polyline.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(2071));
                            if (isNew || state.IsPointChanged) {
                                MEB(annotDict, rect);
                                TEB(annotDict, polyline.Points, page.Orientation);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, polyline.Opacity);
                            }
                            if (isNew || state.IsHeadFillColorChanged) {
                                ZDB(annotDict, polyline.FillColor);
                            }
                            if (isNew || state.IsWidthChanged || state.IsStyleChanged || state.IsColorChanged) {
                                GEB(annotDict, polyline.Line);
                            }
                            // Any one of these six flags makes XEB rewrite both heads.
                            if (isNew || state.IsEndHeadAngleChanged || state.IsEndHeadLengthChanged || state.IsEndHeadTypeChanged || state.IsStartHeadAngleChanged || state.IsStartHeadLengthChanged || state.IsStartHeadTypeChanged) {
                                XEB(annotDict, polyline.StartHead, polyline.EndHead);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, polyline.Opacity, resources);
                                PCB(ref appearance, polyline.FillColor);
                                QCB(ref appearance, polyline.Line);
                                TCB(ref appearance, polyline.Points, polyline.Line != null ? polyline.Line.Width : 1, annotation.Rect, polyline.StartHead, polyline.EndHead);
                                byte[] content = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, annotation.Rect, content, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Polygon update, with a QPC state: points are written by TEB as for a polyline, but
        /// border and fill are handled as for a closed shape, with width 0 when Border is null. XCB
        /// draws the path within annotation.Rect.
        /// </summary>
        public bool UpdatePolygonAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTPolygonXML polygon = (ImGearARTPolygonXML)mark.Item;
            QPC state = polygon.Mark.InternalData as QPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(polygon.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(1894));
                            if (isNew || state.IsPointChanged) {
                                MEB(annotDict, rect);
                                TEB(annotDict, polygon.Points, page.Orientation);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, polygon.Opacity);
                            }
                            // A change of points alone also rewrites the border entry, unlike the
                            // rectangle and ellipse paths.
                            if (isNew || state.IsBorderChanged || state.IsPointChanged) {
                                GEB(annotDict, polygon.Border);
                            }
                            if (isNew || state.IsFillColorChanged) {
                                ZDB(annotDict, polygon.FillColor);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, polygon.Opacity, resources);
                                PCB(ref appearance, polygon.FillColor);
                                QCB(ref appearance, polygon.Border);
                                XCB(ref appearance, polygon.Points, polygon.Border != null ? polygon.Border.Width : 0, annotation.Rect, polygon.FillColor != null);
                                byte[] content = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, annotation.Rect, content, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Updates a text annotation. On top of the shape steps it handles a callout, combines the
        /// text orientation with the page rotation, loads the text from a file when TextType is 1,
        /// and draws the text runs into the appearance. The state object is an RPC, and the same
        /// skip and return rules as the shape methods apply.
        /// </summary>
        public bool UpdateTextAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            // calloutRect stays null and calloutAppearance stays empty unless the callout branch
            // runs, and then the appearance gets no callout part.
            ImGearPDFFixedRect calloutRect = null;
            bool updated = false;
            string calloutAppearance = string.Empty;
            ImGearARTTextXML text = (ImGearARTTextXML)mark.Item;
            RPC state = text.Mark.InternalData as RPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(text.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(2100));
                            if (isNew || state.IsPositionChanged || state.IsSizeChanged || state.IsOrientationChanged) {
                                MEB(annotDict, rect);
                            }
                            if (isNew || state.IsCalloutChanged || state.IsPinChanged) {
                                // Copies rect's four coordinates before PEB, which receives rect,
                                // the callout and calloutAppearance by reference. The box drawn
                                // later uses this copy when it exists, and MEB writes rect again
                                // after PEB.
                                calloutRect = new ImGearPDFFixedRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                                PEB(annotDict, text, text.Callout, page.Orientation, text.Bounds, rect, ref calloutAppearance);
                                MEB(annotDict, rect);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, text.Opacity);
                            }
                            // rotation comes from IPC.A applied to FAB and the page orientation. A
                            // default result means the text orientation is used as is; otherwise
                            // it is combined with the rotation through ImGearOrientation.L. The
                            // chosen value goes to SDB and also drives textRect and the
                            // orientation matrix.
                            UQC rotation = IPC.A(FAB, IPC.C(page.Orientation, true));
                            int orientation;
                            ImGearPDFFixedRect textRect;
                            string content;
                            ArrayList runs;
                            if (rotation != default(UQC)) {
                                ImGearOrientation combined = ImGearOrientation.L((ImGearOrientationModes)text.Orientation, IPC.D(rotation, false));
                                SDB(annotDict, (int)combined.Value);
                                orientation = (int)combined.Value;
                            } else {
                                SDB(annotDict, text.Orientation);
                                orientation = text.Orientation;
                            }
                            // textRect is passed only to YCB for placing the text runs; the
                            // annotation's own rectangle stays rect.
                            textRect = DCB(orientation, text.Bounds);
                            if (isNew || state.IsBorderChanged) {
                                HEB(annotDict, text.Border);
                            }
                            if (isNew || state.IsFillColorChanged) {
                                AEB(annotDict, text.FillColor);
                            }
                            content = text.Text;
                            // When TextType is 1, Text is read as a file path and the file's UTF-8
                            // contents become the text. A missing file leaves content as the path
                            // string itself, and any exception while reading is swallowed with the
                            // same result.
                            if (text.TextType == 1) {
                                try {
                                    if (File.Exists(text.Text)) {
                                        using (FileStream file = File.OpenRead(text.Text)) {
                                            byte[] fileBytes = new byte[file.Length];
                                            UTF8Encoding encoding = new UTF8Encoding(true);
                                            file.Read(fileBytes, 0, fileBytes.Length);
                                            content = encoding.GetString(fileBytes);
                                        }
                                    }
                                } catch (Exception) {
                                }
                            }
                            // One run carries all the text with a single font and colour. runs and
                            // content are built on every pass because YCB below needs them even
                            // when the contents entry is not rewritten.
                            runs = new ArrayList();
                            runs.Add(new JPC(content, text.Font, text.TextColor));
                            content = AFB(annotDict, runs);
                            // The contents entry is rewritten only for a new mark or a text
                            // change, though AFB was already called with annotDict above.
                            if (isNew || state.IsTextChanged) {
                                ADB(annotDict, content);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, text.Opacity, resources);
                                PCB(ref appearance, text.FillColor);
                                QCB(ref appearance, text.Border);
                                // The callout appearance goes in after the border settings and
                                // before the box, so the callout is drawn before the box and the
                                // text.
                                appearance += calloutAppearance;
                                // The box is drawn around calloutRect when the callout branch ran,
                                // otherwise around rect.
                                RCB(ref appearance, text.Border != null ? text.Border.Width : 0, calloutRect != null ? calloutRect : rect, text.FillColor != null);
                                string orientationMatrix = NCB(orientation);
                                // YCB adds the text runs to the appearance within textRect, given
                                // the border width and the NCB matrix for the chosen orientation,
                                // and may add font entries to resources.
                                YCB(resources, ref appearance, text.Border != null ? text.Border.Width : 0, textRect, runs, orientationMatrix);
                                byte[] appearanceBytes = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, rect, appearanceBytes, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Same flow as UpdateTextAnnotation for rich text, with an SPC state and the same atom,
        /// but without a callout or a file source. The runs are parsed from the RTF bytes, and
        /// IsContentChanged gates the contents entry instead of IsTextChanged.
        /// </summary>
        public bool UpdateRichTextAnnotation(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML mark, ImGearARTPageXML page, ImGearPDFFixedRect rect) {
            bool updated = false;
            ImGearARTRichTextXML richText = (ImGearARTRichTextXML)mark.Item;
            SPC state = richText.Mark.InternalData as SPC;
            bool isNew = state == null || page.InternalData != this;
            if (isNew || state.LB) {
                ImGearPDFBasObj annotObject = annotation.JHB();
                if (annotObject != null) {
                    using (annotObject) {
                        if (annotObject is ImGearPDFBasDict) {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObject;
                            if (isNew || state.IsVisibilityChanged) {
                                KCB(richText.Mark, annotation);
                            }
                            LCB(annotDict, DVC.B(2100));
                            if (isNew || state.IsPositionChanged || state.IsSizeChanged || state.IsOrientationChanged) {
                                MEB(annotDict, rect);
                            }
                            if (isNew || state.IsOpacityChanged) {
                                CDB(annotDict, richText.Opacity);
                            }
                            UQC rotation = IPC.A(FAB, IPC.C(page.Orientation, true));
                            int orientation;
                            ImGearPDFFixedRect textRect;
                            ArrayList runs;
                            string content;
                            if (rotation != default(UQC)) {
                                ImGearOrientation combined = ImGearOrientation.L((ImGearOrientationModes)richText.Orientation, IPC.D(rotation, false));
                                SDB(annotDict, (int)combined.Value);
                                orientation = (int)combined.Value;
                            } else {
                                SDB(annotDict, richText.Orientation);
                                orientation = richText.Orientation;
                            }
                            textRect = DCB(orientation, richText.Bounds);
                            if (isNew || state.IsBorderChanged) {
                                HEB(annotDict, richText.Border);
                            }
                            if (isNew || state.IsFillColorChanged) {
                                AEB(annotDict, richText.FillColor);
                            }
                            // The RTF bytes are decoded as ASCII, so every byte above 127 becomes
                            // '?' before CFB parses them into runs.
                            runs = CFB(Encoding.ASCII.GetString(richText.RTF));
                            content = AFB(annotDict, runs);
                            if (isNew || state.IsContentChanged) {
                                ADB(annotDict, content);
                            }
                            if (isNew || !state.MB) {
                                string appearance = string.Empty;
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                OCB(ref appearance, richText.Opacity, resources);
                                PCB(ref appearance, richText.FillColor);
                                QCB(ref appearance, richText.Border);
                                // With no callout, the box is drawn around rect.
                                RCB(ref appearance, richText.Border != null ? richText.Border.Width : 0, rect, richText.FillColor != null);
                                string orientationMatrix = NCB(orientation);
                                YCB(resources, ref appearance, richText.Border != null ? richText.Border.Width : 0, textRect, runs, orientationMatrix);
                                byte[] appearanceBytes = Encoding.ASCII.GetBytes(appearance);
                                MCB(annotDict, rect, appearanceBytes, resources, null);
                                resources.Dispose();
                            }
                            updated = true;
                        }
                    }
                }
            } else {
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// Reads one string entry from the annotation dictionary, keyed by the atom from
        /// DVC.B(2117). Returns null when the key is absent, the entry is null, or the entry is not
        /// a string. The JHB result is cast directly, so the annotation object must be a
        /// dictionary. Both the dictionary and the entry are disposed by their using blocks before
        /// the value is returned.
        /// </summary>
        public string GetAnnotationString(ImGearPDFAnnotation annotation) {
            string value = null;
            ImGearPDFAtom key = new ImGearPDFAtom(DVC.B(2117));
            using (ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotation.JHB()) {
                if (annotDict.Known(key)) {
                    ImGearPDFBasObj entry = annotDict.Get(key);
                    if (entry != null) {
                        using (entry) {
                            if (entry is ImGearPDFBasString) {
                                value = ((ImGearPDFBasString)entry).Value;
                            }
                        }
                    }
                }
            }
            return value;
        }
    }
}
