namespace A
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using ImageGear.ART.XML;
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using ImageGear.Vector;

    internal partial class SPC : ImGearPDFObject
    {
        /// <summary>
        /// Update annotation from XML data
        /// </summary>
        /// <param name="annotation">[in-out] PDF annotation to update</param>
        /// <param name="xmlData">[in] Rich text mark XML data</param>
        /// <param name="pageData">[in] ART page XML data</param>
        /// <param name="rect">[in] Location of the annotation on the page</param>
        /// <returns>false if it needs to create a new one from scratch</returns>
        public bool ICB(ImGearPDFAnnotation annotation, ImGearARTMarkObjectXML xmlData, ImGearARTPageXML pageData, ImGearPDFFixedRect rect)
        {
            bool updated = false;
            ImGearARTRichTextXML richText = (ImGearARTRichTextXML)xmlData.Item;
            QPC info = richText.Mark.InternalData as QPC;
            // A full rewrite happens when the mark has no tracking info or the page data is tied
            // to another object. In that case every change flag below is ignored and every
            // property is written.
            bool rebuild = info == null || (object)pageData.InternalData != this;
            if (rebuild || info.LB)
            {
                ImGearPDFBasObj annotObj = annotation.SHB();
                if (annotObj != null)
                {
                    using (annotObj)
                    {
                        if (annotObj is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict annotDict = (ImGearPDFBasDict)annotObj;
                            if (rebuild || info.IsVisibilityChanged)
                            {
                                TCB(richText.Mark, annotation);
                            }
                            // Author, subject and modification date are rewritten on every update,
                            // even when only one property changed.
                            UCB(annotDict, CVC.B(2816));
                            if (rebuild || info.IsPositionChanged || info.IsSizeChanged || info.IsOrientationChanged)
                            {
                                VEB(annotDict, rect);
                            }
                            if (rebuild || info.IsOpacityChanged)
                            {
                                LDB(annotDict, richText.Opacity);
                            }
                            // The combined rotation merges OAB with the page orientation. When it
                            // is non-zero, the mark orientation is composed with it so the
                            // annotation turns with the page.
                            TQC rotation = SPC.GPC.A(OAB, SPC.GPC.C(pageData.Orientation, true));
                            int orientation;
                            if (rotation != 0)
                            {
                                ImGearOrientation pageOrientation = ImGearOrientation.L((ImGearOrientationModes)richText.Orientation, SPC.GPC.D(rotation, false));
                                BEB(annotDict, (int)pageOrientation.Value);
                                orientation = (int)pageOrientation.Value;
                            }
                            else
                            {
                                BEB(annotDict, richText.Orientation);
                                orientation = richText.Orientation;
                            }
                            // The mark rectangle depends on the final orientation. MCB returns an
                            // all-zero rectangle for any orientation other than 1, 3, 6 or 8.
                            ImGearPDFFixedRect markRect = MCB(orientation, richText.Bounds);
                            if (rebuild || info.IsBorderChanged)
                            {
                                QEB(annotDict, richText.Border);
                            }
                            if (rebuild || info.IsFillColorChanged)
                            {
                                JEB(annotDict, richText.FillColor);
                            }
                            // The RTF bytes are decoded as ASCII, so any byte above 127 becomes
                            // '?' before the text runs are parsed.
                            System.Collections.ArrayList textRuns = LFB(Encoding.ASCII.GetString(richText.RTF));
                            string content = JFB(annotDict, textRuns);
                            if (rebuild || info.IsContentChanged)
                            {
                                JDB(annotDict, content);
                            }
                            // The appearance stream is rebuilt on a full rewrite, or whenever MB
                            // is not set, whichever properties changed.
                            if (rebuild || !info.MB)
                            {
                                string buffer = string.Empty;
                                // These appends keep a set order. The transparency state is set
                                // first so it applies to everything drawn after it, then fill
                                // colour and stroke settings, then the painted rectangle, then the
                                // text.
                                ImGearPDFBasDict resources = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref buffer, richText.Opacity, resources);
                                YCB(ref buffer, richText.FillColor);
                                ZCB(ref buffer, richText.Border);
                                // A missing border counts as width 0, so the rectangle is filled
                                // or stroked with no inset.
                                ADB(ref buffer, (richText.Border != null ? richText.Border.Width : 0), rect, richText.FillColor != null);
                                string orientationCode = WCB(orientation);
                                HDB(resources, ref buffer, (richText.Border != null ? richText.Border.Width : 0), markRect, textRuns, orientationCode);
                                byte[] buff = Encoding.ASCII.GetBytes(buffer);
                                VCB(annotDict, rect, buff, resources, null);
                                // The resources are released only after VCB has placed them in the
                                // form.
                                resources.Dispose();
                            }
                            // Reaching here means the annotation object was a dictionary. Any
                            // other object leaves the result false, so the caller builds a new
                            // annotation.
                            updated = true;
                        }
                    }
                }
            }
            else
            {
                // The mark has tracking info for this object but is not flagged, so nothing is
                // written. It still reports success, so the caller keeps the existing annotation
                // and does not create a new one.
                updated = true;
            }
            return updated;
        }

        /// <summary>
        /// <para>Gets annotation name for given annotation.</para>
        /// </summary>
        /// 
        /// <param name="pdfAnnot">[in] PDF annotation to get name for</param>
        /// 
        /// <returns>
        /// Annotation unique name
        /// </returns>
        public string JCB(ImGearPDFAnnotation pdfAnnot)
        {
            // The result is null when the name key is absent or its value is not a string.
            string result = null;
            ImGearPDFAtom nameKey = new ImGearPDFAtom(CVC.B(2833));
            // The annotation object is cast straight to a dictionary.
            using (ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfAnnot.SHB())
            {
                if (annotDict.Known(nameKey))
                {
                    ImGearPDFBasObj value = annotDict.Get(nameKey);
                    if (value != null)
                    {
                        using (value)
                        {
                            if (value is ImGearPDFBasString)
                            {
                                result = ((ImGearPDFBasString)value).Value;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// <para>Checks whether this page holds an annotation of the same type and name as the source annotation.</para>
        /// </summary>
        /// 
        /// <param name="pdfSourceAnnot">[in] Source annotation</param>
        /// 
        /// <returns>
        /// <para>The source annotation if a match is found, otherwise null</para>
        /// </returns>
        public ImGearPDFAnnotation KCB(ImGearPDFAnnotation pdfSourceAnnot)
        {
            ImGearPDFAnnotation result = null;
            new ImGearPDFAtom(CVC.B(2833));
            try
            {
                // An unnamed source annotation matches nothing, so the page scan is skipped.
                string sourceName = JCB(pdfSourceAnnot);
                if (sourceName != null)
                {
                    string sourceType = pdfSourceAnnot.Type.String;
                    int count = SPC.NAB(S);
                    ER(checkLicense: false);
                    for (int i = 0; i < count; i++)
                    {
                        IntPtr annotHandle = SPC.NFB(S, i);
                        ER(checkLicense: false);
                        ImGearPDFAnnotation pageAnnot = new ImGearPDFAnnotation(annotHandle);
                        string pageType = pageAnnot.Type.String;
                        if (pageType == sourceType)
                        {
                            using (pageAnnot)
                            {
                                string pageName = JCB(pageAnnot);
                                // The source annotation is returned, not the page annotation that
                                // matched. The page annotation is disposed on leaving the using
                                // block.
                                if (pageName != null && pageName == sourceName)
                                {
                                    result = pdfSourceAnnot;
                                    break;
                                }
                            }
                        }
                        else if (CVC.B(2649) != pageType)
                        {
                            pageAnnot.Dispose();
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// <para>Checks whether the ART page data holds a mark that belongs to an annotation of the same type and name as the given annotation.</para>
        /// </summary>
        /// 
        /// <param name="pageData">[in] ART page XML data</param>
        /// <param name="pdfAnnot">[in] Annotation to look for</param>
        /// 
        /// <returns>
        /// <para>The given annotation if a match is found, otherwise null</para>
        /// </returns>
        public ImGearPDFAnnotation KCB(ImGearARTPageXML pageData, ImGearPDFAnnotation pdfAnnot)
        {
            ImGearPDFAnnotation result = null;
            string annotName = JCB(pdfAnnot);
            string annotType = pdfAnnot.Type.String;
            // A page with no groups, or groups with no objects, gives null.
            if (pageData.ARTGroup != null)
            {
                ImGearARTGroupXML[] groups = pageData.ARTGroup;
                foreach (ImGearARTGroupXML group in groups)
                {
                    if (group.Objects == null)
                    {
                        continue;
                    }
                    ImGearARTMarkObjectXML[] objects = group.Objects;
                    foreach (ImGearARTMarkObjectXML markObject in objects)
                    {
                        IPC info = null;
                        switch (markObject.ItemElementName)
                        {
                            case ItemChoiceType.Ellipse:
                                // The mark's tracking info is only taken when its kind agrees with
                                // the annotation type. A mark of another kind leaves info null and
                                // cannot match.
                                if (annotType == CVC.B(2571))
                                {
                                    info = ((ImGearARTEllipseXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Image:
                                if (annotType == CVC.B(2723))
                                {
                                    info = ((ImGearARTImageXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Line:
                                if (annotType == CVC.B(2584))
                                {
                                    info = ((ImGearARTLineXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Polygon:
                                if (annotType == CVC.B(2610))
                                {
                                    info = ((ImGearARTPolygonXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Polyline:
                                if (annotType == CVC.B(2593))
                                {
                                    info = ((ImGearARTPolylineXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Rectangle:
                                if (annotType == CVC.B(2558))
                                {
                                    info = ((ImGearARTRectangleXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.RichText:
                                // RichText and Text marks are both compared against the same
                                // annotation type string.
                                if (annotType == CVC.B(2625))
                                {
                                    info = ((ImGearARTRichTextXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Text:
                                if (annotType == CVC.B(2625))
                                {
                                    info = ((ImGearARTTextXML)markObject.Item).Mark.InternalData as IPC;
                                }
                                break;
                            case ItemChoiceType.Highlight:
                                // Highlight marks never match.
                                break;
                        }
                        // When the annotation has no name and the tracked annotation has none
                        // either, both names are null and compare equal, so unnamed annotations of
                        // the same type match.
                        if (info != null && JCB(info.A) == annotName)
                        {
                            result = pdfAnnot;
                            break;
                        }
                    }
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// <para>Gets an Info object of the ART tag from an XML object</para>
        /// </summary>
        /// 
        /// <param name="xmlData">[in] XML object to and return an info object from its tag</param>
        /// 
        /// <returns>
        /// <para>Info object</para>
        /// </returns>
        public IPC LCB(ImGearARTMarkObjectXML xmlData)
        {
            IPC result = null;
            switch (xmlData.ItemElementName)
            {
                case ItemChoiceType.Ellipse:
                    result = ((ImGearARTEllipseXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Image:
                    result = ((ImGearARTImageXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Line:
                    result = ((ImGearARTLineXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Polygon:
                    result = ((ImGearARTPolygonXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Polyline:
                    result = ((ImGearARTPolylineXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Rectangle:
                    result = ((ImGearARTRectangleXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.RichText:
                    result = ((ImGearARTRichTextXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Text:
                    result = ((ImGearARTTextXML)xmlData.Item).Mark.InternalData as IPC;
                    break;
                case ItemChoiceType.Highlight:
                    // Highlight marks and any kind not listed give null.
                    break;
            }
            return result;
        }

        /// <summary>
        /// <para>Adjusts the size and position of a given areas in relation to the area in which they are inserted.</para>
        /// </summary>
        /// 
        /// <param name="rotation">[in] The page rotation value.</param>
        /// <param name="markRect">[in] Rectangle positioning for the mark.</param>
        /// 
        /// <returns>
        /// <para>Rectangle of mark positioning adjusted to the correct size and position.</para>
        /// </returns>
        private ImGearPDFFixedRect MCB(int rotation, ImGearARTXMLrect markRect)
        {
            // RAB.Top - RAB.Bottom is the page height in fixed units. Each case maps the mark
            // rectangle into the frame of that orientation; other values leave every edge at zero.
            // For orientation 1, with height 792 and a mark at X 10, Y 20, width 100, height 50,
            // the result is left 10, top 772, right 110, bottom 722.
            ImGearPDFFixedRect result = new ImGearPDFFixedRect();
            switch (rotation)
            {
                case 1:
                    result.Left = ImGearPDF.IntToFixed(markRect.X);
                    result.Top = RAB.Top - RAB.Bottom - ImGearPDF.IntToFixed(markRect.Y);
                    result.Right = ImGearPDF.IntToFixed(markRect.X + markRect.Width);
                    result.Bottom = RAB.Top - RAB.Bottom - ImGearPDF.IntToFixed(markRect.Y + markRect.Height);
                    break;
                case 3:
                    result.Left = -ImGearPDF.IntToFixed(markRect.X + markRect.Width);
                    result.Top = -(RAB.Top - RAB.Bottom) + ImGearPDF.IntToFixed(markRect.Y + markRect.Height);
                    result.Right = -ImGearPDF.IntToFixed(markRect.X);
                    result.Bottom = -(RAB.Top - RAB.Bottom) + ImGearPDF.IntToFixed(markRect.Y);
                    break;
                case 6:
                    result.Left = -(RAB.Top - RAB.Bottom) + ImGearPDF.IntToFixed(markRect.Y);
                    result.Top = ImGearPDF.IntToFixed(markRect.X + markRect.Width);
                    result.Right = -(RAB.Top - RAB.Bottom) + ImGearPDF.IntToFixed(markRect.Y + markRect.Height);
                    result.Bottom = ImGearPDF.IntToFixed(markRect.X);
                    break;
                case 8:
                    result.Left = RAB.Top - RAB.Bottom - ImGearPDF.IntToFixed(markRect.Y + markRect.Height);
                    result.Top = -ImGearPDF.IntToFixed(markRect.X);
                    result.Right = RAB.Top - RAB.Bottom - ImGearPDF.IntToFixed(markRect.Y);
                    result.Bottom = -ImGearPDF.IntToFixed(markRect.X + markRect.Width);
                    break;
            }
            return result;
        }

        /// <summary>
        /// <para>Looks up the color stored for a value in a table of value and packed RGBA pairs.</para>
        /// </summary>
        /// 
        /// <param name="colorStylesArray">[in] Table of value and packed RGBA color pairs.</param>
        /// <param name="value">[in] The value to look up.</param>
        /// 
        /// <returns>
        /// <para>Color found as ImGearVectorColor, or the default color if there is none</para>
        /// </returns>
        private ImGearVectorColor PCB(int[,] colorStylesArray, int value)
        {
            ImGearVectorColor result = default(ImGearVectorColor);
            if (colorStylesArray == null)
            {
                return result;
            }
            for (int i = 0; i < colorStylesArray.GetLength(0); i++)
            {
                // The first row whose key matches wins. With no match, or a null table, all four
                // components are zero.
                if (colorStylesArray[i, 0] == value)
                {
                    // Each entry packs a colour as RRGGBBAA in one int. For example, 0x11223344
                    // gives red 0x11, green 0x22, blue 0x33 and alpha 0x44.
                    result.m_r = (byte)(colorStylesArray[i, 1] >> 24);
                    result.m_g = (byte)(colorStylesArray[i, 1] >> 16);
                    result.m_b = (byte)(colorStylesArray[i, 1] >> 8);
                    result.m_a = (byte)colorStylesArray[i, 1];
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// <para>Creates a PDF annotation of Link subtype with Action as destination.</para>
        /// </summary>
        /// 
        /// <param name="rect">[in] Rectangle</param>
        /// <param name="action">[in] Action</param>
        internal void QCB(ImGearPDFFixedRect rect, ImGearPDFAction action)
        {
            IntPtr annotHandle = SPC.NCB(S, new ImGearPDFAtom(CVC.B(2838)).S, rect);
            ER(checkLicense: false);
            ImGearPDFAnnotation annotation = new ImGearPDFAnnotation(annotHandle);
            ImGearPDFBasObj annotObj = annotation.SHB();
            // If the new annotation is not a dictionary, it is still added to the page, but with
            // no action and no border entry.
            if (annotObj is ImGearPDFBasDict)
            {
                ((ImGearPDFBasDict)annotObj).Put(new ImGearPDFAtom(CVC.B(2847)), action.GetDictionary());
                // A border array of three zeros gives the link no visible border.
                ImGearPDFBasArray border = new ImGearPDFBasArray(Z, false, 3u);
                for (int i = 0; i < 3; i++)
                {
                    border.PutInt(i, isIndirect: false, 0);
                }
                ((ImGearPDFBasDict)annotObj).Put(new ImGearPDFAtom(CVC.B(2850)), border);
                border.Dispose();
            }
            annotObj.Dispose();
            if (annotation != null)
            {
                // The annotation is inserted with index -2 through OCB, and is only disposed after
                // that insert.
                SPC.OCB(S, -2, annotation.S);
                ER(checkLicense: false);
                annotation.Dispose();
            }
        }

        /// <summary>
        /// <para>Converts pixel sizes to points sizes.</para>
        /// </summary>
        /// 
        /// <param name="x">[in] X integer position</param>
        /// <param name="y">[in] Y integer position</param>
        /// <param name="width">[in] Width integer</param>
        /// <param name="height">[in] Height integer</param>
        /// <param name="rotation">[in] Page rotation</param>
        /// 
        /// <returns>
        /// <para>PDF Fixed Rectangle of converted sizes</para>
        /// </returns>
        private ImGearPDFFixedRect RCB(int x, int y, int width, int height, int rotation)
        {
            TQC viewRotation = SPC.GPC.A(OAB, SPC.GPC.C(rotation, true));
            ImGearPDFFixedPoint first = new ImGearPDFFixedPoint();
            ImGearPDFFixedPoint second = new ImGearPDFFixedPoint();
            // X and Y are offsets from the crop box's left edge and its top edge (its right edge
            // for a swapped view). Larger Y values therefore give lower points.
            first.H = RAB.Left + ImGearPDF.IntToFixed(x);
            second.H = RAB.Left + ImGearPDF.IntToFixed(x + width);
            // For views TQC.B and TQC.D, the page axes are swapped, so the vertical position is
            // measured down from RAB.Right instead of RAB.Top.
            if (viewRotation == TQC.B || viewRotation == TQC.D)
            {
                first.V = RAB.Right - ImGearPDF.IntToFixed(y);
                second.V = RAB.Right - ImGearPDF.IntToFixed(y + height);
            }
            else
            {
                first.V = RAB.Top - ImGearPDF.IntToFixed(y);
                second.V = RAB.Top - ImGearPDF.IntToFixed(y + height);
            }
            first = SPC.GPC.B(first, viewRotation, UAB);
            second = SPC.GPC.B(second, viewRotation, UAB);
            ImGearPDFFixedRect result = new ImGearPDFFixedRect();
            // After rotation the two corners can come out in any order. Min and max rebuild a
            // rectangle with Left ≤ Right and Bottom ≤ Top.
            result.Left = System.Math.Min(first.H, second.H);
            result.Right = System.Math.Max(first.H, second.H);
            result.Top = System.Math.Max(first.V, second.V);
            result.Bottom = System.Math.Min(first.V, second.V);
            return result;
        }

        /// <summary>
        /// <para>Retrieves an ArtMarkObject XML from a PDF annotation</para>
        /// </summary>
        /// 
        /// <param name="pdfAnnot">[in] PDF annotation to retrieve an ArtObject from.</param>
        /// <param name="type">[in] Type of XML object to return.</param>
        /// 
        /// <returns>
        /// <para>Mark XML object holding the annotation info</para>
        /// </returns>
        private ImGearARTMarkXML SCB(ImGearPDFAnnotation pdfAnnot, int type)
        {
            ImGearARTMarkXML mark = new ImGearARTMarkXML();
            IPC info = IPC.KB(type, pdfAnnot, this);
            mark.InternalData = info;
            mark.Type = type;
            // The mark is hidden only when both C and B are set on the tracking info. Either one
            // alone keeps it visible.
            mark.Visible = (!info.C || !info.B);
            return mark;
        }

        /// <summary>
        /// <para>Set a mark's visibility to PDF.</para>
        /// </summary>
        /// 
        /// <param name="mark">[in] the mark to query for its visibility.</param>
        /// <param name="pdfAnnot">[out] the PDF annotation to modify.</param>
        private void TCB(ImGearARTMarkXML mark, ImGearPDFAnnotation pdfAnnot)
        {
            if (!mark.Visible)
            {
                // Hiding sets flags A and B together. Showing assigns C alone, which replaces
                // every other flag bit.
                pdfAnnot.MHB = (XQC.A | XQC.B);
            }
            else
            {
                pdfAnnot.MHB = XQC.C;
            }
        }

        /// <summary>
        /// <para>Sets the Creator, Subject and date informations in the Annotation dictionary.</para>
        /// </summary>
        /// 
        /// <param name="annotDict">[in] PDF Annotation dictionary.</param>
        /// <param name="subject">[in] Subject string.</param>
        private void UCB(ImGearPDFBasDict annotDict, string subject)
        {
            // The author is the current Windows user name, and the date is built from local time
            // with no zone adjustment.
            ImGearPDFBasString creator = new ImGearPDFBasString(Z, false, Environment.UserName);
            annotDict.Put(new ImGearPDFAtom(CVC.B(2863)), creator);
            creator.Dispose();
            ImGearPDFBasString subjectString = new ImGearPDFBasString(Z, false, subject);
            annotDict.Put(new ImGearPDFAtom(CVC.B(2866)), subjectString);
            subjectString.Dispose();
            DateTime now = DateTime.Now;
            string str = string.Format(CVC.B(2875), now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            ImGearPDFBasString date = new ImGearPDFBasString(Z, false, str);
            annotDict.Put(new ImGearPDFAtom(CVC.B(2966)), date);
            date.Dispose();
        }

        /// <summary>
        /// <para>Input a content buffer into an annotation to create a form that contains the mark object.</para>
        /// </summary>
        /// 
        /// <param name="dict">[in] PDF dictionary to add annotation to.</param>
        /// <param name="rect">[in] PDF fixed rectangle describing size and positioning of annotation.</param>
        /// <param name="buff">[in] Buffer containing content to input into annotation.</param>
        /// <param name="contentDict">[in] PDF dictionary containing resources for buffer content.</param>
        /// <param name="page">[in] Optional image page to add to the form content.</param>
        private void VCB(ImGearPDFBasDict dict, ImGearPDFFixedRect rect, byte[] buff, ImGearPDFBasDict contentDict, ImGearPage page)
        {
            ImGearPDFBasDict appearanceDict = new ImGearPDFBasDict(Z, false, 1u);
            ImGearPDFStream stream = new ImGearPDFStream(buff);
            ImGearPDFBasObj formObj = new ImGearPDFBasStream(Z, stream);
            ImGearPDFBasDict formDict = ((ImGearPDFBasStream)formObj).Dict;
            // The stream's own dictionary carries the form type entries. The procedure set goes
            // into the resources dictionary passed in, so that dictionary is changed too.
            formDict.PutName(new ImGearPDFAtom(CVC.B(2969)), isIndirect: false, new ImGearPDFAtom(CVC.B(2984)));
            ImGearPDFBasArray procSet = new ImGearPDFBasArray(Z, false, 1u);
            procSet.PutName(0, isIndirect: false, new ImGearPDFAtom(CVC.B(2993)));
            contentDict.Put(new ImGearPDFAtom(CVC.B(3000)), procSet);
            formDict.PutName(new ImGearPDFAtom(CVC.B(3015)), isIndirect: false, new ImGearPDFAtom(CVC.B(3024)));
            // The bounding box is written in the order left, bottom, right, top, which are the
            // annotation's page coordinates.
            ImGearPDFBasArray bbox = new ImGearPDFBasArray(Z, false, 4u);
            bbox.PutFixed(0, isIndirect: false, rect.Left);
            bbox.PutFixed(1, isIndirect: false, rect.Bottom);
            bbox.PutFixed(2, isIndirect: false, rect.Right);
            bbox.PutFixed(3, isIndirect: false, rect.Top);
            formDict.Put(new ImGearPDFAtom(CVC.B(3039)), bbox);
            formDict.PutInt(new ImGearPDFAtom(CVC.B(3048)), isIndirect: false, 1);
            stream.Flush();
            // Only A and D are set to 1, so the form matrix is the identity and the content is
            // drawn in the same coordinates as the bounding box.
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            matrix.A = (matrix.D = ImGearPDF.DoubleToFixed(1.0));
            ImGearPDEForm form = new ImGearPDEForm((ImGearPDFBasObj)formDict, contentDict, matrix);
            // With an image page, the image element is added at index int.MaxValue - 1. The form
            // is then regenerated, and the regenerated content stream replaces the stream built
            // above as the appearance.
            if (page != null)
            {
                ImGearPDEImage element = ZDB(page, rect);
                ImGearPDEContent content = form.GetContent();
                content.AddElement(2147483646, element);
                ImGearPDFBasDict contentStream = null;
                ImGearPDFBasDict resources = null;
                content.ON(Z, ref contentStream, ref resources);
                formObj = contentStream;
                form = new ImGearPDEForm((ImGearPDFBasObj)contentStream, resources, matrix);
            }
            // The appearance dictionary holds the single form under one key and is stored into the
            // annotation, replacing any earlier appearance.
            appearanceDict.Put(new ImGearPDFAtom(CVC.B(3065)), formObj);
            dict.Put(new ImGearPDFAtom(CVC.B(3068)), appearanceDict);
        }

        /// <summary>
        /// <para>Gets the letter code(Ex. 'T','L','R') representing orientation of a given value.</para>
        /// </summary>
        /// 
        /// <param name="rotation">[in] Numeric orientation.</param>
        /// 
        /// <returns>
        /// <para>String of orientation code</para>
        /// </returns>
        private string WCB(int rotation)
        {
            switch (rotation)
            {
                case 1:
                    return CVC.B(3073);
                case 3:
                    return CVC.B(3137);
                case 8:
                    return CVC.B(3104);
                case 6:
                    return CVC.B(3172);
                // Orientations other than 1, 3, 6 and 8 give an empty code.
                default:
                    return "";
            }
        }

        /// <summary>
        /// <para>Inputs PDF translucent content into a dictionary and content stream string.</para>
        /// </summary>
        /// 
        /// <param name="buff">[in-out] Buffer to add content to.</param>
        /// <param name="opacity">[in] Translucency value to set.</param>
        /// <param name="dict">[out] Dictionary to add resources needed for content.</param>
        private void XCB(ref string buff, int opacity, ImGearPDFBasDict dict)
        {
            // Fully opaque marks (255) need no graphics state. Below that, alpha is opacity / 255;
            // for example, 128 gives about 0.502.
            if (opacity < 255)
            {
                double alpha = (double)opacity / 255.0;
                ImGearPDFBasDict graphicsState = new ImGearPDFBasDict(Z, false, 1u);
                graphicsState.PutName(new ImGearPDFAtom(CVC.B(3015)), isIndirect: false, new ImGearPDFAtom(CVC.B(3205)));
                // The same alpha is written to both transparency keys, so stroke and fill fade
                // equally.
                graphicsState.PutFixed(new ImGearPDFAtom(CVC.B(3224)), isIndirect: false, ImGearPDF.DoubleToFixed(alpha));
                graphicsState.PutFixed(new ImGearPDFAtom(CVC.B(3229)), isIndirect: false, ImGearPDF.DoubleToFixed(alpha));
                graphicsState.PutBool(new ImGearPDFAtom(CVC.B(3234)), isIndirect: false, isSet: false);
                ImGearPDFBasDict graphicsStates = new ImGearPDFBasDict(Z, false, 1u);
                graphicsStates.Put(new ImGearPDFAtom(CVC.B(3241)), graphicsState);
                dict.Put(new ImGearPDFAtom(CVC.B(3205)), graphicsStates);
                graphicsStates.Dispose();
                // The operator that selects this state is appended before any drawing, so
                // everything after it is translucent.
                buff += CVC.B(3246);
            }
        }

        /// <summary>
        /// <para>Inputs RGB data into a buffer string</para>
        /// </summary>
        /// 
        /// <param name="buff">[in-out] String to add RGB data to.</param>
        /// <param name="xmlColor">[in] RGB data format.</param>
        private void YCB(ref string buff, ImGearARTXMLrgb xmlColor)
        {
            if (xmlColor == null)
            {
                return;
            }
            // When all three channels are equal, a single gray value is written instead of three.
            // For example, 128 gives about 0.50196. A null colour writes nothing.
            if (xmlColor.Red == xmlColor.Green && xmlColor.Green == xmlColor.Blue)
            {
                // InvariantCulture keeps '.' as the decimal separator in the content stream
                // whatever the machine locale.
                buff += string.Format(CultureInfo.InvariantCulture, CVC.B(3261), xmlColor.Red / 255.0);
                return;
            }
            buff += string.Format(CultureInfo.InvariantCulture, CVC.B(3278), xmlColor.Red / 255.0, xmlColor.Green / 255.0, xmlColor.Blue / 255.0);
        }

        /// <summary>
        /// <para>Inputs a Line XML definition into a buffer string to draw a PDF line.</para>
        /// </summary>
        /// 
        /// <param name="buff">[in-out] String to input line data into.</param>
        /// <param name="xmlLine">[in] Line definition</param>
        private void ZCB(ref string buff, ImGearARTXMLline xmlLine)
        {
            if (xmlLine == null)
            {
                xmlLine = new ImGearARTXMLline();
                xmlLine.Color = new ImGearARTXMLrgb();
                xmlLine.Width = 0;
            }
            // With no colour, only two fixed operators are appended, and width and dash settings
            // are skipped.
            if (xmlLine.Color == null)
            {
                buff += string.Format(CVC.B(3321));
                buff += string.Format(CVC.B(3330));
                return;
            }
            if (xmlLine.Color.Red == xmlLine.Color.Green && xmlLine.Color.Green == xmlLine.Color.Blue)
            {
                buff += string.Format(CultureInfo.InvariantCulture, CVC.B(3339), xmlLine.Color.Red / 255.0);
            }
            else
            {
                buff += string.Format(CultureInfo.InvariantCulture, CVC.B(3356), xmlLine.Color.Red / 255.0, xmlLine.Color.Green / 255.0, xmlLine.Color.Blue / 255.0);
            }
            // A width of 1 is not written, so the default line width stays in effect.
            if (xmlLine.Width != 1)
            {
                buff += string.Format(CVC.B(3399), xmlLine.Width);
            }
            float[] dashes = NEB(xmlLine.Style);
            if (dashes != null && dashes.Length != 0)
            {
                buff += string.Format(CVC.B(3416));
                for (int i = 0; i < dashes.Length; i++)
                {
                    // Dash lengths are cut to whole numbers, so 2.7 becomes 2.
                    int dash = (int)dashes[i];
                    buff += string.Format(CVC.B(3419), dash);
                }
                buff += string.Format(CVC.B(3432));
            }
        }

        /// <summary>
        /// <para>Inputs code to draw a rectangle into a buffer string.</para>
        /// </summary>
        /// 
        /// <param name="buff">[in-out] String to append code to.</param>
        /// <param name="lineWidth">[in] Value for line width.</param>
        /// <param name="rc">[in] Rectangle value in PDF fixed units.</param>
        /// <param name="fill">[in] Fill in the rectangle based on line color, if not, just stroke the border.</param>
        private void ADB(ref string buff, double lineWidth, ImGearPDFFixedRect rc, bool fill)
        {
            // The path is inset by half the line width on each side so the stroke stays inside the
            // rectangle. For example, the rectangle 0,0,100,50 with width 2 gives a path at 1,1
            // that is 98 wide and 48 high.
            buff += string.Format(CultureInfo.InvariantCulture, CVC.B(3445), ImGearPDF.FixedToDouble(rc.Left) + lineWidth / 2.0, ImGearPDF.FixedToDouble(rc.Bottom) + lineWidth / 2.0, ImGearPDF.FixedToDouble(rc.Right - rc.Left) - lineWidth, ImGearPDF.FixedToDouble(rc.Top - rc.Bottom) - lineWidth);
            if (fill)
            {
                // Width 0 with fill selects a fill-only operator. Otherwise fill and stroke use
                // separate operators.
                if (lineWidth == 0.0)
                {
                    buff += string.Format(CVC.B(3500));
                }
                else
                {
                    buff += string.Format(CVC.B(3505));
                }
            }
            else if (lineWidth == 0.0)
            {
                buff += string.Format(CVC.B(3510));
            }
            else
            {
                buff += string.Format(CVC.B(3515));
            }
        }
    }
}
