/*
 * Converts ART annotation pages between their XML object model and live ImageGear page, group and
 * mark objects, in both directions. Loading runs through CreateARTPageBase. It builds each group
 * and turns each XML mark object into a group member through CreateMarkObject. Along the way it
 * raises the optional handlers held in the shared _loadEvents, so callers can receive secure data,
 * veto marks, groups or the whole page, or get dropped marks back as XML text. Saving runs from
 * CreateXMLDocument through CreateXMLPage, CreateXMLGroup and CreateXMLObject, applying Export
 * access checks and writing IDs, z-order, the popup icon and secure data into the XML shapes. The
 * remaining static helpers map single values such as rectangles, colours, points, fonts and
 * resolutions each way, and build empty XML templates for the mark kinds; secure data on mark
 * items is reached by reflection.
 */
using System;
using System.Drawing;

using A;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using ImageGear.ART.XML;
using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// The only instance state is the load-event set. The instance members CreateARTPageBase and
    /// CreateMarkObject read it, and every other method is static and shares nothing.
    /// </summary>
    internal class F
    {
        private const ImageGear.Formats.ImGearSavingModes PopupIconSavingMode = 0;
        /// <summary>
        /// ConvertPopupTextIcon saves popup icons in this format before base64 encoding them.
        /// CreatePopupTextIcon decodes that text and loads it back with LoadPage.
        /// </summary>
        private const ImageGear.Formats.ImGearSavingFormats PopupIconSavingFormat = ImageGear.Formats.ImGearSavingFormats.PNG;

        /// <summary>
        /// Starts as a fresh event set. CreateARTPageBase and CreateMarkObject dereference this
        /// field without a null check, so the LoadEvents setter must not be given null.
        /// </summary>
        private ImageGear.ART.ImGearARTLoadEvents _loadEvents = new ImageGear.ART.ImGearARTLoadEvents();

        public F()
        {

        }

        /// <summary>
        /// CreateMarkObject copies the current reference into each NB it creates. Replacing the set
        /// between loads therefore changes which handlers later marks see.
        /// </summary>
        public ImageGear.ART.ImGearARTLoadEvents LoadEvents
        {
            get { return _loadEvents; }
            set { _loadEvents = value; }
        }

        /// <summary>
        /// Builds a live page from one XML page in a fixed order: groups and their marks, then
        /// z-order, orientation, bounds, aspect kind, popup icon and page secure data, and finally
        /// the CreatingPage veto. Every handler is called with a null sender. The method returns
        /// null when a CreatingPage handler sets IgnorePage. It also modifies the input XML,
        /// because zero mark IDs are rewritten in place.
        /// </summary>
        public ImageGear.ART.ImGearARTPage CreateARTPageBase(ImageGear.ART.XML.ImGearARTPageXML xmlARTPage)
        {
            ImageGear.ART.ImGearARTPage xmlPage = new ImageGear.ART.ImGearARTPage();
            if (xmlARTPage.ARTGroup != null)
            {
                // The source XML is kept on the page only when it has groups. CreateXMLPage later
                // copies InternalData from pageXml, so a page loaded without groups saves with
                // null InternalData.
                xmlPage.pageXml = xmlARTPage;
                foreach (ImageGear.ART.XML.ImGearARTGroupXML xmlGroup in xmlARTPage.ARTGroup)
                {
                    // A missing or empty name falls back to DE.B(479). CreateXMLGroup writes the
                    // same default on save, so unnamed groups round-trip to the same name.
                    ImageGear.ART.ImGearARTGroup lGroup = new ImageGear.ART.ImGearARTGroup((xmlGroup != null) && (!string.IsNullOrEmpty(xmlGroup.Name)) ? xmlGroup.Name : DE.B(479), xmlGroup.Description);
                    // The group is in Groups before any of its marks are added, and AddMark below
                    // receives this group's name.
                    xmlPage.Groups.Add(lGroup);

                    if (xmlGroup.Objects != null)
                    {
                        // The counter restarts at zero for each group and advances only when it
                        // fills a zero ID. With IDs 0, 5, 0, 0 in one group, the objects end up as
                        // 0, 5, 1, 2. Generated values are not compared with explicit ones, so 0,
                        // 0, 1 becomes 0, 1, 1.
                        int nMarkIDCount = 0;
                        foreach (ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject in xmlGroup.Objects)
                        {
                            // Null entries in Objects are skipped without raising any event.
                            if (xmlMarkObject != null)
                            {
                                if (xmlMarkObject.ID == 0)
                                {
                                    xmlMarkObject.ID = nMarkIDCount++;
                                }
                                // A null result, or a member whose Mark is null, is not added to
                                // the page and goes to the DroppedMark branch instead.
                                ImageGear.ART.Internal.ImGearARTGroupMember lMarkObject = CreateMarkObject(xmlMarkObject);
                                if (lMarkObject != null && lMarkObject.Mark != null)
                                {
                                    // The returned index is what MarkGet uses below to fetch the
                                    // mark as it is stored on the page.
                                    int nMarkObjectIndex = xmlPage.AddMark(lMarkObject, lGroup.Name);
                                    ImageGear.ART.ImGearARTMark Mark = null;
                                    // Read for every created mark. It is only passed on when a
                                    // CreateSecureObjectData handler exists and the string is
                                    // non-empty.
                                    string sSecureData = GetSecureObjectData(xmlMarkObject);
                                    if (_loadEvents.CreateSecureObjectData != null)
                                    {
                                        if (!string.IsNullOrEmpty(sSecureData))
                                        {
                                            // The mark is fetched at most once and reused by the
                                            // CreatingMark step, which fetches it itself only when
                                            // this branch did not run.
                                            Mark = xmlPage.MarkGet(nMarkObjectIndex);
                                            ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs lSecureObjectEventArgs = new ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs(null, null, Mark, sSecureData);

                                            // Secure data is delivered before CreatingMark runs,
                                            // so a mark that is later vetoed with IgnoreMark has
                                            // still reached the secure-data handler.
                                            _loadEvents.CreateSecureObjectData(null, lSecureObjectEventArgs);
                                        }
                                    }
                                    if (_loadEvents.CreatingMark != null)
                                    {
                                        if (Mark == null)
                                        {
                                            Mark = xmlPage.MarkGet(nMarkObjectIndex);
                                        }
                                        ImageGear.ART.ImGearARTCreatingMarkEventArgs lCreateMarkEventArgs = new ImageGear.ART.ImGearARTCreatingMarkEventArgs(xmlPage, lGroup, Mark);

                                        _loadEvents.CreatingMark(null, lCreateMarkEventArgs);
                                        if (lCreateMarkEventArgs.IgnoreMark)
                                        {
                                            // The mark is already on the page while the
                                            // CreatingMark handler runs; a veto takes it off only
                                            // afterwards.
                                            xmlPage.MarkRemove(Mark);
                                        }
                                    }
                                }
                                else
                                {
                                    if (_loadEvents.DroppedMark != null)
                                    {
                                        // The object that could not be built is serialized with
                                        // XmlSerializer for its own runtime type, so the handler
                                        // receives its full XML text. Without a DroppedMark
                                        // handler the object is discarded silently.
                                        using (StringWriter stringWriter = new StringWriter())
                                        {
                                            XmlSerializer xmlMarkSerial = new XmlSerializer(xmlMarkObject.GetType());
                                            xmlMarkSerial.Serialize(stringWriter, xmlMarkObject);
                                            string xmlMark = stringWriter.ToString();

                                            _loadEvents.DroppedMark(null, new ImageGear.ART.ImGearARTDroppedMarkEventArgs(xmlPage, lGroup, xmlMark));
                                        }
                                    }
                                }

                            }

                        }
                    }
                    // secure object data
                    if (_loadEvents.CreateSecureObjectData != null)
                    {
                        // Group-level secure data is raised with the group only, no page and no
                        // mark, after all of the group's marks have been processed.
                        if (!string.IsNullOrEmpty(xmlGroup.SecureObjectData))
                        {
                            ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs lSecureObjectEventArgs = new ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs(null, lGroup, null, xmlGroup.SecureObjectData);

                            _loadEvents.CreateSecureObjectData(null, lSecureObjectEventArgs);
                        }
                    }

                    if (_loadEvents.CreatingGroup != null)
                    {
                        ImageGear.ART.ImGearARTCreatingGroupEventArgs lCreateGroupEventArgs = new ImageGear.ART.ImGearARTCreatingGroupEventArgs(xmlPage, lGroup);

                        _loadEvents.CreatingGroup(null, lCreateGroupEventArgs);
                        // The veto is checked only after all of the group's marks were added and
                        // their events raised.
                        if (lCreateGroupEventArgs.IgnoreGroup)
                        {
                            xmlPage.Groups.Remove(lGroup);
                        }
                    }

                }
            }


            // Z-order is applied after every group is loaded, so the ID list that CreateXMLPage
            // wrote can refer to marks from any group.
            if (xmlARTPage.ZOrder != null)
            {
                xmlPage.markList.Reorder(xmlARTPage.ZOrder);
            }
            // The stored integer is cast directly to the orientation mode enum with no range
            // check.
            xmlPage.Orientation = new ImageGear.Core.ImGearOrientation((ImageGear.Core.ImGearOrientationModes)xmlARTPage.Orientation);

            if (xmlARTPage.Bounds != null)
            {
                xmlPage.Bounds = CreateRect(xmlARTPage.Bounds);
            }

            // Only 0 selects Relative; any other value, such as 1 or 2, selects Absolute.
            // CreateXMLPage writes the enum back as its integer value.
            if (xmlARTPage.AspectKind == 0)
            {
                xmlPage.AspectKindNoAccessCheck = ImageGear.ART.ImGearARTAspectKind.Relative;
            }
            else
            {
                xmlPage.AspectKindNoAccessCheck = ImageGear.ART.ImGearARTAspectKind.Absolute;
            }

            // A null or empty string leaves the page with a null icon. Failure cases are described
            // at CreatePopupTextIcon.
            xmlPage.PopupTextIcon = CreatePopupTextIcon(xmlARTPage.PopupTextIcon);

            // secure object data
            if (_loadEvents.CreateSecureObjectData != null)
            {
                // Page-level secure data is raised with the page only. By this point all groups,
                // marks and page properties are already set.
                if (!string.IsNullOrEmpty(xmlARTPage.SecureObjectData))
                {
                    ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs lSecureObjectEventArgs = new ImageGear.ART.ImGearARTCreateSecureObjectDataEventArgs(xmlPage, null, null, xmlARTPage.SecureObjectData);

                    _loadEvents.CreateSecureObjectData(null, lSecureObjectEventArgs);
                }
            }

            if (_loadEvents.CreatingPage != null)
            {
                ImageGear.ART.ImGearARTCreatingPageEventArgs lCreatePageEventArgs = new ImageGear.ART.ImGearARTCreatingPageEventArgs(xmlPage);

                _loadEvents.CreatingPage(null, lCreatePageEventArgs);
                // A veto discards everything built above, including groups, marks and their
                // delivered events, and the caller receives null.
                if (lCreatePageEventArgs.IgnorePage)
                {
                    xmlPage = null;
                }
            }

            return xmlPage;
        }

        /// <summary>
        /// Decodes the base64 text and loads page 0 of the image it holds. The result is null when
        /// the string is null or empty, when it decodes to no bytes, or when the loaded page is not
        /// a raster page. An ImGearException from loading is swallowed and also yields null. A
        /// FormatException from malformed base64 is not caught and reaches the caller.
        /// </summary>
        public static ImageGear.Core.ImGearRasterPage CreatePopupTextIcon(string base64String)
        {
            ImageGear.Core.ImGearRasterPage popupTextIcon = null;
            try
            {
                if (!string.IsNullOrEmpty(base64String))
                {
                    byte[] blob = Convert.FromBase64String(base64String);
                    if (blob != null && blob.Length > 0)
                    {
                        using (MemoryStream stream = new MemoryStream(blob))
                        {
                            popupTextIcon = ImageGear.Formats.ImGearFileFormats.LoadPage((Stream)stream, 0) as ImageGear.Core.ImGearRasterPage;
                        }
                    }
                }
            }
            catch (ImageGear.Core.ImGearException)
            {

            }

            return popupTextIcon;

        }

        /// <summary>
        /// xmlRect must not be null. Width and height pass through unchanged, unlike
        /// CreateXMLRect(p1, p2), which derives them from corner points.
        /// </summary>
        public static ImageGear.Core.ImGearRectangle CreateRect(ImageGear.ART.XML.ImGearARTXMLrect xmlRect)
        {
            return new ImageGear.Core.ImGearRectangle(xmlRect.X, xmlRect.Y, xmlRect.Width, xmlRect.Height);
        }

        /// <summary>
        /// A null colour maps to null rather than to a default colour. Reserved is carried over
        /// along with the three channels.
        /// </summary>
        public static ImageGear.Core.IImGearRGBQuad CreateColor(ImageGear.ART.XML.ImGearARTXMLrgb xmlColor)
        {
            if (xmlColor != null)
            {
                return new ImageGear.Core.ImGearRGBQuad(xmlColor.Red, xmlColor.Green, xmlColor.Blue, xmlColor.Reserved);
            }
            return null;
        }

        public static ImageGear.Core.ImGearPoint CreatePoint(int x, int y)
        {
            return new ImageGear.Core.ImGearPoint(x, y);
        }

        /// <summary>
        /// A null XML point maps to the origin (0, 0) instead of null.
        /// </summary>
        public static ImageGear.Core.ImGearPoint CreatePoint(ImageGear.ART.XML.ImGearARTXMLpoint xmlPoint)
        {
            ImageGear.Core.ImGearPoint lPoint = new ImageGear.Core.ImGearPoint(xmlPoint == null ? 0 : xmlPoint.X, xmlPoint == null ? 0 : xmlPoint.Y);
            return lPoint;
        }

        /// <summary>
        /// Null input gives a null border; otherwise the border is built directly from the XML
        /// line. CreatePin and CreateCallout follow the same pattern.
        /// </summary>
        public static ImageGear.ART.ImGearARTBorder CreateBorder(ImageGear.ART.XML.ImGearARTXMLline xmlLine)
        {
            ImageGear.ART.ImGearARTBorder lBorder = null;
            if (xmlLine != null)
            {
                lBorder = new ImageGear.ART.ImGearARTBorder(xmlLine);
            }
            return lBorder;
        }

        public static ImageGear.ART.ImGearARTPin CreatePin(ImageGear.ART.XML.ImGearARTXMLpin xmlPin)
        {
            ImageGear.ART.ImGearARTPin lPin = null;
            if (xmlPin != null)
            {
                lPin = new ImageGear.ART.ImGearARTPin(xmlPin);
            }
            return lPin;
        }

        public static ImageGear.ART.ImGearARTCallout CreateCallout(ImageGear.ART.XML.ImGearARTXMLcallout xmlCallout)
        {
            ImageGear.ART.ImGearARTCallout lCallout = null;
            if (xmlCallout != null)
            {
                lCallout = new ImageGear.ART.ImGearARTCallout(xmlCallout);
            }
            return lCallout;
        }

        /// <summary>
        /// A null input returns a default-constructed resolution rather than null. When an XML
        /// resolution is present, its units are cast directly to the enum and each numerator and
        /// denominator is copied as is.
        /// </summary>
        public static ImageGear.Core.ImGearResolution CreateResolution(ImageGear.ART.XML.ImGearARTXMLresolution xmlResolution)
        {
            ImageGear.Core.ImGearResolution lResolution = new ImageGear.Core.ImGearResolution();
            if (xmlResolution != null)
            {
                lResolution.Units = (ImageGear.Core.ImGearResolutionUnits)xmlResolution.Units;
                lResolution.XDenominator = xmlResolution.XDenominator;
                lResolution.XNumerator = xmlResolution.XNumerator;
                lResolution.YDenominator = xmlResolution.YDenominator;
                lResolution.YNumerator = xmlResolution.YNumerator;
            }
            return lResolution;
        }

        /// <summary>
        /// Chooses the XML item class from ItemElementName, casts Item to it and builds the mark
        /// through the matching FromXml overload. Item must be of the class that ItemElementName
        /// names, or the cast throws InvalidCastException. Any other choice, such as RESERVED,
        /// leaves the mark null and the method returns null, which CreateARTPageBase reports as a
        /// dropped mark.
        /// </summary>
        public ImageGear.ART.Internal.ImGearARTGroupMember CreateMarkObject(ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject)
        {
            ImageGear.ART.ImGearARTMark lMark = null;
            ImageGear.ART.Internal.ImGearARTGroupMember lMarkObject = null;
            switch (xmlMarkObject.ItemElementName)
            {
                case ImageGear.ART.XML.ItemChoiceType.AUDIO:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTAudioXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.BUTTON:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTButtonXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.ELLIPSE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTEllipseXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.ENCRYPTION:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTEncryptionXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.HOTSPOT:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTHotSpotXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.LINE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTLineXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.POLYLINE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTPolylineXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.POLYGON:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTPolygonXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.RULER:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTRulerXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.POLYRULER:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTPolyRulerXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.PROTRACTOR:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTProtractorXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.RECTANGLE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTRectangleXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.TEXT:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTTextXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.RICH_TEXT:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTRichTextXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.IMAGE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTImageXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.POINT:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTPointXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.CURVE:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTCurveXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.CUSTOM:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTCustomMarkXML)xmlMarkObject.Item);
                        break;
                    }
                case ImageGear.ART.XML.ItemChoiceType.POPUPTEXT:
                    {
                        lMark = ImageGear.ART.ImGearARTMark.FromXml((ImageGear.ART.XML.ImGearARTPopupTextXML)xmlMarkObject.Item);
                        break;
                    }
            }
            if (lMark != null)
            {
                // Each mark gets its own NB, carrying the current _loadEvents reference, before
                // ApplyState is called on it.
                A.NB lViewPage = new A.NB();
                lViewPage.LoadEvents = _loadEvents;
                lMark.ApplyState(lViewPage);
                // The member keeps the XML ID, which CreateARTPageBase has already filled in when
                // it was zero. The stored byte CoordinatesType is cast to the enum.
                lMarkObject = new ImageGear.ART.Internal.ImGearARTGroupMember(lMark, (ImageGear.ART.ImGearARTCoordinatesType)xmlMarkObject.CoordinatesType, xmlMarkObject.ID);
            }
            return lMarkObject;
        }
        public static ImageGear.ART.XML.ImGearARTXMLrect CreateXMLRect()
        {
            return new ImageGear.ART.XML.ImGearARTXMLrect();
        }
        public static ImageGear.ART.XML.ImGearARTXMLrect CreateXMLRect(ImageGear.Core.IImGearRectangle rect)
        {
            ImageGear.ART.XML.ImGearARTXMLrect lRect = new ImageGear.ART.XML.ImGearARTXMLrect();
            // Left and Top become X and Y; width and height are copied unchanged.
            lRect.X = rect.Left;
            lRect.Y = rect.Top;
            lRect.Width = rect.Width;
            lRect.Height = rect.Height;
            return lRect;
        }
        /// <summary>
        /// Builds the rectangle spanned by two corners in any order, counting both edge pixels. For
        /// p1 = (10, 20) and p2 = (4, 25), X is 4, Y is 20, Width is 7 and Height is 6.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTXMLrect CreateXMLRect(ImageGear.Core.IImGearPoint p1, ImageGear.Core.IImGearPoint p2)
        {
            ImageGear.ART.XML.ImGearARTXMLrect lRect = new ImageGear.ART.XML.ImGearARTXMLrect();
            lRect.X = Math.Min(p1.X, p2.X);
            lRect.Y = Math.Min(p1.Y, p2.Y);
            lRect.Width = Math.Abs(p2.X - p1.X) + 1;
            lRect.Height = Math.Abs(p2.Y - p1.Y) + 1;
            return lRect;
        }

        public static ImageGear.ART.XML.ImGearARTXMLrgb CreateXMLrgb()
        {
            ImageGear.ART.XML.ImGearARTXMLrgb lRGB = new ImageGear.ART.XML.ImGearARTXMLrgb();
            return lRGB;
        }
        /// <summary>
        /// A null colour gives null, which is why the template builders below that pass null leave
        /// their colour fields null.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTXMLrgb CreateXMLrgb(ImageGear.Core.IImGearRGBQuad rgb)
        {
            if (rgb != null)
            {
                ImageGear.ART.XML.ImGearARTXMLrgb lRGB = new ImageGear.ART.XML.ImGearARTXMLrgb();
                lRGB.Red = rgb.Red;
                lRGB.Green = rgb.Green;
                lRGB.Blue = rgb.Blue;
                lRGB.Reserved = rgb.Reserved;
                return lRGB;
            }
            return null;
        }
        public static ImageGear.ART.XML.ImGearARTXMLrgb CreateXMLrgb(byte red, byte green, byte blue)
        {
            ImageGear.ART.XML.ImGearARTXMLrgb lRGB = new ImageGear.ART.XML.ImGearARTXMLrgb();
            lRGB.Red = red;
            lRGB.Green = green;
            lRGB.Blue = blue;
            // Reserved is always zeroed for colours built from three channels.
            lRGB.Reserved = 0;
            return lRGB;
        }
        public static ImageGear.ART.XML.ImGearARTXMLfont CreateXMLfont()
        {
            return new ImageGear.ART.XML.ImGearARTXMLfont();
        }
        /// <summary>
        /// Uses the Font already stored in lf.U when there is one; otherwise it builds one from
        /// lf.T through LogFonts.FromLogFont. Size is stored in points whatever unit the font was
        /// created with. DisablePPM becomes true only when lf.Y[9] equals 1; any other value leaves
        /// the default.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTXMLfont CreateXMLfont(MC lf)
        {
            ImageGear.ART.XML.ImGearARTXMLfont lfont = new ImageGear.ART.XML.ImGearARTXMLfont();
            Font lCurrentFont = lf.U != null ? lf.U : ImageGear.ART.ART30.WindowsAPI.LogFonts.FromLogFont(lf.T);
            lfont.Name = lCurrentFont.Name;
            lfont.Size = lCurrentFont.SizeInPoints;
            lfont.Style = (int)lCurrentFont.Style;

            if (lf.Y[9] == 1)
            {
                lfont.DisablePPM = true;
            }
            return lfont;
        }
        /// <summary>
        /// The reverse of CreateXMLfont. The three-argument Font constructor measures size in
        /// points, matching the SizeInPoints that CreateXMLfont writes. ToLogFont fills lf.T, and
        /// the same Font is kept in lf.U, where CreateXMLfont looks first. lf.Y[9] is set to 1 when
        /// DisablePPM is true and left as it was otherwise.
        /// </summary>
        public static void ConvertXMLFontToExFontLOGFONT(ImageGear.ART.XML.ImGearARTXMLfont xmlFont, MC lf)
        {
            Font font = new Font(xmlFont.Name, xmlFont.Size, (System.Drawing.FontStyle)xmlFont.Style);
            font.ToLogFont(lf.T);
            lf.U = font;
            if (xmlFont.DisablePPM)
            {
                lf.Y[9] = 1;
            }
        }
        public static ImageGear.ART.XML.ImGearARTXMLpoint CreateXMLpoint()
        {
            return new ImageGear.ART.XML.ImGearARTXMLpoint();
        }
        public static ImageGear.ART.XML.ImGearARTXMLpoint CreateXMLpoint(ImageGear.Core.IImGearPoint point)
        {
            ImageGear.ART.XML.ImGearARTXMLpoint xmlPoint = new ImageGear.ART.XML.ImGearARTXMLpoint();
            xmlPoint.X = point.X;
            xmlPoint.Y = point.Y;
            return xmlPoint;
        }
        public static ImageGear.ART.XML.ImGearARTXMLline CreateXMLline()
        {
            // The empty line template gets a non-null, default colour object, unlike the FillColor
            // fields of the mark templates below.
            return new ImageGear.ART.XML.ImGearARTXMLline { Color = CreateXMLrgb() };
        }
        public static ImageGear.ART.XML.ImGearARTXMLline CreateXMLline(int width, int style, ImageGear.Core.IImGearRGBQuad color)
        {
            // A null color gives a null Color, because CreateXMLrgb passes null through.
            return new ImageGear.ART.XML.ImGearARTXMLline { Width = width, Style = style, Color = CreateXMLrgb(color) };
        }
        /// <summary>
        /// A null border gives a null XML line. The border style enum is stored as its integer
        /// value.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTXMLline CreateXMLline(ImageGear.ART.ImGearARTBorder border)
        {
            ImageGear.ART.XML.ImGearARTXMLline xmlLine = null;
            if (border != null)
            {
                xmlLine = new ImageGear.ART.XML.ImGearARTXMLline();
                xmlLine.Width = border.Width;
                xmlLine.Style = (int)border.Style;
                xmlLine.Color = CreateXMLrgb(border.Color);
            }
            return xmlLine;
        }
        public static ImageGear.ART.XML.ImGearARTXMLpin CreateXMLpin()
        {
            // As with lines, the empty pin template gets a non-null default colour.
            return new ImageGear.ART.XML.ImGearARTXMLpin { Color = CreateXMLrgb() };
        }
        public static ImageGear.ART.XML.ImGearARTXMLpin CreateXMLpin(int align, ImageGear.Core.IImGearRGBQuad color)
        {
            return new ImageGear.ART.XML.ImGearARTXMLpin { Alignment = align, Color = CreateXMLrgb(color) };
        }
        public static ImageGear.ART.XML.ImGearARTXMLcallout CreateXMLcallout(int type, int x, int y)
        {
            return new ImageGear.ART.XML.ImGearARTXMLcallout { Type = type, X = x, Y = y };
        }
        public static ImageGear.ART.XML.ImGearARTXMLcallout CreateXMLcallout(int type, int x, int y, ImageGear.ART.ImGearARTBorder Line)
        {
            // Line is null when the given border is null.
            return new ImageGear.ART.XML.ImGearARTXMLcallout { Type = type, X = x, Y = y, Line = CreateXMLline(Line) };
        }
        public static ImageGear.ART.XML.ImGearARTXMLhead CreateXMLhead()
        {
            return new ImageGear.ART.XML.ImGearARTXMLhead();
        }
        public static ImageGear.ART.XML.ImGearARTXMLencryption CreateXMLencryption()
        {
            return new ImageGear.ART.XML.ImGearARTXMLencryption();
        }
        public static ImageGear.ART.XML.ImGearARTXMLresolution CreateXMLresolution(ImageGear.Core.ImGearResolution resolution)
        {
            return new ImageGear.ART.XML.ImGearARTXMLresolution { Units = (int)resolution.Units, XDenominator = resolution.XDenominator, XNumerator = resolution.XNumerator, YDenominator = resolution.YDenominator, YNumerator = resolution.YNumerator };
        }
        /// <summary>
        /// Wraps the saved page as the single entry of ARTPage. This is the save-side counterpart
        /// of CreateARTPageBase, which reads one such page.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTDocumentXML CreateXMLDocument(ImageGear.ART.ImGearARTPage page)
        {
            ImageGear.ART.XML.ImGearARTDocumentXML doc = new ImageGear.ART.XML.ImGearARTDocumentXML();
            ImageGear.ART.XML.ImGearARTPageXML artPage = CreateXMLPage(page);
            if (artPage != null)
            {
                doc.ARTPage = new ImageGear.ART.XML.ImGearARTPageXML[1];
                doc.ARTPage[0] = artPage;
            }
            return doc;
        }
        /// <summary>
        /// MarkCount must match the number of entries in markList, since the array is sized from
        /// one and filled from the other.
        /// </summary>
        public static int[,] CreateColorPage(ImageGear.ART.ImGearARTPage page)
        {
            // Rows follow the order of page.markList; column 0 holds each object's ID and column 1 holds a
            // view background colour for image marks only, leaving 0 for the others.
            int[,] colors = new int[page.MarkCount, 2];
            int i = 0;
            foreach (ImageGear.ART.Internal.ImGearARTGroupMember ob in page.markList)
            {
                colors[i, 0] = ob.ID;
                // Only ImGearARTImage marks get a colour. For marks [rectangle ID 3, image ID 7],
                // the rows are {3, 0} and {7, that image's view background colour}.
                if (ob.Mark is ImageGear.ART.ImGearARTImage)
                {
                    ImageGear.ART.ImGearARTImage image = ob.Mark as ImageGear.ART.ImGearARTImage;
                    colors[i, 1] = image.GetViewBkColor();
                }
                i++;
            }
            return colors;
        }
        /// <summary>
        /// Saves the page through its NoAccessCheck getters, with no access check at page level.
        /// Access filtering happens per group in CreateXMLGroup and per mark in CreateXMLObject.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTPageXML CreateXMLPage(ImageGear.ART.ImGearARTPage page)
        {
            ImageGear.ART.XML.ImGearARTPageXML xmlPage = new ImageGear.ART.XML.ImGearARTPageXML();
            // InternalData round-trips only through the XML kept in pageXml while loading; see
            // CreateARTPageBase.
            xmlPage.InternalData = page.pageXml != null ? page.pageXml.InternalData : null;

            if (page.BoundsNoAccessCheck != null)
            {
                xmlPage.Bounds = CreateXMLRect(page.BoundsNoAccessCheck);
            }
            xmlPage.Orientation = (int)page.OrientationNoCheckAccess.Value;
            xmlPage.AspectKind = (int)page.AspectKindNoAccessCheck;

            // save z-order
            foreach (ImageGear.ART.Internal.ImGearARTGroupMember lOB in page.markList)
            {
                // Each object's ID is appended in stacking order to build the string that
                // CreateARTPageBase reads back as ZOrder.
                xmlPage.ZOrder = string.Format(DE.B(500), xmlPage.ZOrder, lOB.ID);
            }

            // save all mark groups and objects
            xmlPage.ARTGroup = new ImageGear.ART.XML.ImGearARTGroupXML[page.groups.Count];
            // iGroup counts only exported groups, so those groups are packed at the front of the
            // array in page order.
            int iGroup = 0;
            foreach (ImageGear.ART.ImGearARTGroup lGroup in page.groups)
            {
                ImageGear.ART.XML.ImGearARTGroupXML XMLGroup = CreateXMLGroup(lGroup);
                if (XMLGroup != null)
                {
                    xmlPage.ARTGroup[iGroup] = XMLGroup;
                    iGroup++;
                }
            }
            // The icon is saved as base64 PNG text, or null when the page has no icon.
            xmlPage.PopupTextIcon = ConvertPopupTextIcon(page.PopupTextIcon);

            // secure object data
            if (page.SecureObjectData != null)
            {
                xmlPage.SecureObjectData = page.SecureObjectData.GetSerializationString();
            }
            return xmlPage;
        }
        /// <summary>
        /// Writes the icon page in PNG through a VDB wrapped around the memory stream, calls OB(0L,
        /// 0) on that wrapper, then base64 encodes the buffer. ToArray copies every byte written,
        /// whatever the stream's current position. A null page gives null.
        /// </summary>
        internal static string ConvertPopupTextIcon(ImageGear.Core.ImGearRasterPage popupIconPage)
        {
            string iconString = null;
            if (popupIconPage != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (VDB outputStream = VDB.VB((Stream)stream))
                    {
                        ImageGear.Formats.ImGearFileFormats.SavePage(popupIconPage, outputStream.FB, 0, PopupIconSavingMode, PopupIconSavingFormat, null);
                        outputStream.OB(0L, 0);
                        byte[] blob = stream.ToArray();
                        iconString = Convert.ToBase64String(blob);
                    }
                }
            }
            return iconString;
        }

        /// <summary>
        /// Returns null when the group's access controller denies Export on the group itself, and
        /// CreateXMLPage then leaves that group out. A mark is checked here against the group's
        /// controller and again in CreateXMLObject against its own controller. It is written only
        /// when every controller present allows it.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTGroupXML CreateXMLGroup(ImageGear.ART.ImGearARTGroup group)
        {
            if (group.AccessController != null)
            {
                if (!group.AccessController.IsAccessAllowed(ImageGear.ART.ImGearARTAccessRights.Export, group))
                {
                    return null;
                }
            }

            ImageGear.ART.XML.ImGearARTGroupXML xmlGroup = new ImageGear.ART.XML.ImGearARTGroupXML();
            xmlGroup.Description = group.InternalDescription;
            // Uses the same default name that CreateARTPageBase substitutes on load, so unnamed
            // groups round-trip to the same name.
            xmlGroup.Name = string.IsNullOrEmpty(group.InternalName) ? DE.B(479) : group.InternalName;

            if (group.SecureObjectData != null)
            {
                xmlGroup.SecureObjectData = group.SecureObjectData.GetSerializationString();
            }

            List<ImageGear.ART.XML.ImGearARTMarkObjectXML> objectList = new List<ImageGear.ART.XML.ImGearARTMarkObjectXML>();
            for (int i = 0; i < group.list.Count; i++)
            {
                ImageGear.ART.Internal.ImGearARTGroupMember markObj = group.InternalGet(i);
                if (group.AccessController != null)
                {
                    if (!group.AccessController.IsAccessAllowed(ImageGear.ART.ImGearARTAccessRights.Export, markObj.Mark))
                    {
                        continue;
                    }
                }
                ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject = CreateXMLObject(markObj);
                if (xmlMarkObject != null)
                {
                    objectList.Add(xmlMarkObject);
                }
            }
            // When no mark was exported, Objects stays null rather than becoming an empty array.
            // CreateARTPageBase treats null Objects as a group with no marks.
            if (objectList.Count > 0)
            {
                xmlGroup.Objects = objectList.ToArray();
            }
            return xmlGroup;
        }

        /// <summary>
        /// Returns null when the mark's own access controller denies Export. CreateXMLGroup then
        /// skips the mark.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTMarkObjectXML CreateXMLObject(ImageGear.ART.Internal.ImGearARTGroupMember artObj)
        {
            if (artObj.Mark.AccessController != null)
            {
                if (!artObj.Mark.AccessController.IsAccessAllowed(ImageGear.ART.ImGearARTAccessRights.Export, artObj.Mark))
                {
                    return null;
                }
            }

            ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject = new ImageGear.ART.XML.ImGearARTMarkObjectXML();
            xmlMarkObject.CoordinatesType = (byte)artObj.CoordinatesType;
            // ResetState is called before GetState reads the item, so the XML is built from the mark's current
            // state.
            artObj.Mark.ResetState();
            xmlMarkObject.Item = artObj.Mark.GetState();
            xmlMarkObject.ID = artObj.ID;
            // CreateMarkObject can rebuild the mark only if this tag matches Item's class. A mark
            // whose data-services class GetXMLMarkType does not list is written as RESERVED, and
            // on reload it becomes a dropped mark.
            xmlMarkObject.ItemElementName = GetXMLMarkType((ImageGear.ART.ImGearARTMark)artObj.Mark);

            // secure object data
            if (artObj.Mark.SecureObjectData != null)
            {
                // Runs after Item is assigned, because SetSecureObjectData writes into the object
                // that Item holds.
                SetSecureObjectData(xmlMarkObject, artObj.Mark.SecureObjectData.GetSerializationString());
            }
            return xmlMarkObject;
        }

        /// <summary>
        /// Builds XML for a mark that belongs to no group. There is no access check and no secure
        /// data, CoordinatesType is fixed at 1 and ID at -1.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTMarkObjectXML CreateXMLObject(ImageGear.ART.ImGearARTMark mark)
        {
            ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject = new ImageGear.ART.XML.ImGearARTMarkObjectXML();
            xmlMarkObject.CoordinatesType = 1;
            mark.ResetState();
            xmlMarkObject.Item = mark.GetState();
            xmlMarkObject.ID = -1;
            xmlMarkObject.ItemElementName = GetXMLMarkType((ImageGear.ART.ImGearARTMark)mark);
            return xmlMarkObject;
        }

        public static ImageGear.ART.XML.ImGearARTMarkXML CreateXMLmark()
        {
            return new ImageGear.ART.XML.ImGearARTMarkXML();
        }

        public static ImageGear.ART.XML.ImGearARTAudioXML CreateXMLaudio()
        {
            // Each mark template starts with an empty mark and a zero rectangle. The mark-specific
            // fields below are either fresh empty objects or null.
            return new ImageGear.ART.XML.ImGearARTAudioXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTCustomMarkXML CreateXMLCustom()
        {
            return new ImageGear.ART.XML.ImGearARTCustomMarkXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTButtonXML CreateXMLbutton()
        {
            // CreateXMLrgb(null) returns null, so FillColor and TextColor start as null, while
            // Font gets an empty font object.
            return new ImageGear.ART.XML.ImGearARTButtonXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                FillColor = CreateXMLrgb(null),
                TextColor = CreateXMLrgb(null),
                Font = CreateXMLfont(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTRectangleXML CreateXMLrectangle()
        {
            return new ImageGear.ART.XML.ImGearARTRectangleXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Border = null,
                FillColor = CreateXMLrgb(null),
            };
        }

        public static ImageGear.ART.XML.ImGearARTTextXML CreateXMLtext()
        {
            return new ImageGear.ART.XML.ImGearARTTextXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Border = null,
                FillColor = CreateXMLrgb(null),
                TextColor = CreateXMLrgb(null),
                Text = string.Empty,
                Font = CreateXMLfont(),
                Pin = null,
            };
        }

        public static ImageGear.ART.XML.ImGearARTRichTextXML CreateXMLrichText()
        {
            return new ImageGear.ART.XML.ImGearARTRichTextXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                RTF = null,
            };
        }

        public static ImageGear.ART.XML.ImGearARTImageXML CreateXMLimage()
        {
            return new ImageGear.ART.XML.ImGearARTImageXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                FileName = null,
                Data = null,
            };
        }

        public static ImageGear.ART.XML.ImGearARTEllipseXML CreateXMLellipse()
        {
            return new ImageGear.ART.XML.ImGearARTEllipseXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Border = null,
                FillColor = CreateXMLrgb(null),
            };
        }

        public static ImageGear.ART.XML.ImGearARTLineXML CreateXMLlineMark()
        {
            // Points holds two null slots, to be filled by the caller.
            return new ImageGear.ART.XML.ImGearARTLineXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                StartHead = CreateXMLhead(),
                EndHead = CreateXMLhead(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[2],
                FillColor = CreateXMLrgb(null),
            };
        }

        /// <summary>
        /// n sets the number of point slots, each initially null. A negative n makes the array
        /// creation throw OverflowException.
        /// </summary>
        public static ImageGear.ART.XML.ImGearARTPolylineXML CreateXMLpolyline(int n)
        {
            return new ImageGear.ART.XML.ImGearARTPolylineXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                StartHead = CreateXMLhead(),
                EndHead = CreateXMLhead(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[n],
                FillColor = CreateXMLrgb(null),
            };
        }

        public static ImageGear.ART.XML.ImGearARTPolylineXML CreateXMLpolyline()
        {
            // The polyline, polygon, polyruler and curve parameterless overloads all default to
            // two point slots.
            return CreateXMLpolyline(2);
        }

        public static ImageGear.ART.XML.ImGearARTPolygonXML CreateXMLpolygon(int n)
        {
            return new ImageGear.ART.XML.ImGearARTPolygonXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Border = null,
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[n],
                FillColor = CreateXMLrgb(null),
            };
        }

        public static ImageGear.ART.XML.ImGearARTPolygonXML CreateXMLpolygon()
        {
            return CreateXMLpolygon(2);
        }

        public static ImageGear.ART.XML.ImGearARTEncryptionXML CreateXMLencryptionMark()
        {
            return new ImageGear.ART.XML.ImGearARTEncryptionXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Data = CreateXMLencryption(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTRulerXML CreateXMLrule()
        {
            return new ImageGear.ART.XML.ImGearARTRulerXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[2],
                Font = CreateXMLfont(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTPolyRulerXML CreateXMLpolyrule()
        {
            return CreateXMLpolyrule(2);
        }

        public static ImageGear.ART.XML.ImGearARTPolyRulerXML CreateXMLpolyrule(int n)
        {
            return new ImageGear.ART.XML.ImGearARTPolyRulerXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[n],
                Font = CreateXMLfont(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTProtractorXML CreateXMLprotractor()
        {
            // The protractor template uses three point slots instead of two.
            return new ImageGear.ART.XML.ImGearARTProtractorXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[3],
                Font = CreateXMLfont(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTPopupTextXML CreateXMLpopup()
        {
            return new ImageGear.ART.XML.ImGearARTPopupTextXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Border = null,
                FillColor = CreateXMLrgb(null),
                TextColor = CreateXMLrgb(null),
                Text = string.Empty,
                Font = CreateXMLfont(),
            };
        }

        public static ImageGear.ART.XML.ImGearARTHotSpotXML CreateXMLhotspot()
        {
            return new ImageGear.ART.XML.ImGearARTHotSpotXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                FillColor = CreateXMLrgb(null)
            };
        }

        public static ImageGear.ART.XML.ImGearARTPointXML CreateXMLpointMark()
        {
            // The point mark has a single point and a colour, and unlike the other templates it
            // has no Bounds.
            return new ImageGear.ART.XML.ImGearARTPointXML
            {
                Mark = CreateXMLmark(),
                Point = CreateXMLpoint(),
                Color = CreateXMLrgb(null)
            };
        }

        public static ImageGear.ART.XML.ImGearARTCurveXML CreateXMLcurve(int n)
        {
            // Unlike the polyline template, the curve has no FillColor or arrow heads.
            return new ImageGear.ART.XML.ImGearARTCurveXML
            {
                Mark = CreateXMLmark(),
                Bounds = CreateXMLRect(),
                Line = CreateXMLline(),
                Points = new ImageGear.ART.XML.ImGearARTXMLpoint[n]
            };
        }

        public static ImageGear.ART.XML.ImGearARTCurveXML CreateXMLcurve()
        {
            return CreateXMLcurve(2);
        }

        /// <summary>
        /// Maps a mark's data-services class to its XML choice tag, the inverse of the switch in
        /// CreateMarkObject. Any class not listed here yields RESERVED.
        /// </summary>
        public static ImageGear.ART.XML.ItemChoiceType GetXMLMarkType(ImageGear.ART.ImGearARTMark mark)
        {
            ImageGear.ART.XML.ItemChoiceType type = ImageGear.ART.XML.ItemChoiceType.RESERVED;
            switch (mark.getDataServicesClass())
            {
                case ImageGear.ART.DataServicesClass.AudioMarkDataService:        // Audio
                    type = ImageGear.ART.XML.ItemChoiceType.AUDIO;
                    break;
                case ImageGear.ART.DataServicesClass.ButtonMarkDataService:        // Button
                    type = ImageGear.ART.XML.ItemChoiceType.BUTTON;
                    break;
                case ImageGear.ART.DataServicesClass.EllipseMarkDataService:        // Ellipse
                    type = ImageGear.ART.XML.ItemChoiceType.ELLIPSE;
                    break;
                case ImageGear.ART.DataServicesClass.EncryptionMarkDataService:        // Encryption
                    type = ImageGear.ART.XML.ItemChoiceType.ENCRYPTION;
                    break;
                case ImageGear.ART.DataServicesClass.HotspotMarkDataService:        // HotSpot
                    type = ImageGear.ART.XML.ItemChoiceType.HOTSPOT;
                    break;
                case ImageGear.ART.DataServicesClass.ImageMarkDataService:        // Image
                    type = ImageGear.ART.XML.ItemChoiceType.IMAGE;
                    break;
                case ImageGear.ART.DataServicesClass.LineMarkDataService:        // Line
                    type = ImageGear.ART.XML.ItemChoiceType.LINE;
                    break;
                case ImageGear.ART.DataServicesClass.PolygonMarkDataService:        // Polygon
                    type = ImageGear.ART.XML.ItemChoiceType.POLYGON;
                    break;
                case ImageGear.ART.DataServicesClass.PolylineMarkDataService:        // Polyline
                    type = ImageGear.ART.XML.ItemChoiceType.POLYLINE;
                    break;
                case ImageGear.ART.DataServicesClass.ProtractorMarkDataService:        // Protractor
                    type = ImageGear.ART.XML.ItemChoiceType.PROTRACTOR;
                    break;
                case ImageGear.ART.DataServicesClass.RectangleMarkDataService:        // Rectangle
                    type = ImageGear.ART.XML.ItemChoiceType.RECTANGLE;
                    break;
                case ImageGear.ART.DataServicesClass.RichTextMarkDataService:        // Rich Text
                    type = ImageGear.ART.XML.ItemChoiceType.RICH_TEXT;
                    break;
                case ImageGear.ART.DataServicesClass.RulerMarkDataService:        // Ruler
                    type = ImageGear.ART.XML.ItemChoiceType.RULER;
                    break;
                case ImageGear.ART.DataServicesClass.PolyRulerMarkDataService:        // Polyruler
                    type = ImageGear.ART.XML.ItemChoiceType.POLYRULER;
                    break;
                case ImageGear.ART.DataServicesClass.TextMarkDataService:        // Text
                    type = ImageGear.ART.XML.ItemChoiceType.TEXT;
                    break;
                case ImageGear.ART.DataServicesClass.PointMarkDataService:        // Point
                    type = ImageGear.ART.XML.ItemChoiceType.POINT;
                    break;
                case ImageGear.ART.DataServicesClass.CurveMarkDataService:        // Curve
                    type = ImageGear.ART.XML.ItemChoiceType.CURVE;
                    break;
                case ImageGear.ART.DataServicesClass.PopupTextMarkDataService:        // Popup Text
                    type = ImageGear.ART.XML.ItemChoiceType.POPUPTEXT;
                    break;
                case ImageGear.ART.DataServicesClass.StandardCustomMarkDataService:        // Custom
                    type = ImageGear.ART.XML.ItemChoiceType.CUSTOM;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Reaches the secure-data string through two public fields found by reflection. The first
        /// is the field named by DE.B(515) on Item's runtime type; the second is the field named by
        /// DE.B(524) on that field's value. Returns null when either field is absent or the value
        /// is not a string.
        /// </summary>
        private static string GetSecureObjectData(ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject)
        {
            FieldInfo itemInfo = xmlMarkObject.Item.GetType().GetField(DE.B(515));
            if (itemInfo != null)
            {
                object itemObject = itemInfo.GetValue(xmlMarkObject.Item);
                FieldInfo secureInfo = itemObject.GetType().GetField(DE.B(524));
                if (secureInfo != null)
                {
                    return secureInfo.GetValue(itemObject) as string;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same two-step field lookup as GetSecureObjectData. When either field is absent,
        /// nothing is written and no error is raised.
        /// </summary>
        private static void SetSecureObjectData(ImageGear.ART.XML.ImGearARTMarkObjectXML xmlMarkObject, string sSecureObjectData)
        {
            FieldInfo itemInfo = xmlMarkObject.Item.GetType().GetField(DE.B(515));
            if (itemInfo != null)
            {
                object itemObject = itemInfo.GetValue(xmlMarkObject.Item);
                FieldInfo secureInfo = itemObject.GetType().GetField(DE.B(524));
                if (secureInfo != null)
                {
                    secureInfo.SetValue(itemObject, sSecureObjectData);
                }
            }
        }

    }
}
