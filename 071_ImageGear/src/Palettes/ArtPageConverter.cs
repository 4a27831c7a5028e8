/*
 * Converts annotation pages in both directions between the ImageGear ART XML object model and the
 * in-memory PageCollection, AnnotationGroup and Mark types. ImportPage walks page, then groups,
 * then mark objects, and turns each object into a Mark through ConvertMarkObject. Along the way
 * the handlers in Callbacks can inspect, veto or remove each object, each group and finally the
 * whole page. ExportDocument goes the other way through ToPageXml, ToGroupXml and ToMarkObjectXml,
 * dropping anything that fails the AdminAccess checks. The raster image travels as Base64 PNG
 * text, z-order as a semicolon list, and per-object secure data is read and written by reflection;
 * the Create*Xml factories build empty XML shells with nested defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats;

using AnnotationCollections;
using Annotations;
using Annotations.Attributes;
using HistoryActions;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace Palettes
{
    /// <summary>
    /// The only instance state is Callbacks, which only ImportPage and ConvertMarkObject use; every
    /// other member is static and can be called without an instance.
    /// </summary>
    internal class ArtPageConverter
    {
        public ArtPageConverter()
        {
        }

        #region Data members

        /// <summary>
        /// ImportPage reads handlers from this set with no null check on the set itself, so it must
        /// be assigned before importing; a null handler inside it just skips that notification.
        /// </summary>
        private ViewerEventSet callbacks;

        #endregion Data members

        public ViewerEventSet Callbacks
        {
            get { return callbacks; }
            set { callbacks = value; }
        }

        #region Public Methods
        /// <summary>
        /// Builds a PageCollection from one ART page, group by group. Each mark object is converted
        /// and inserted, then offered to the Resized and Flipped handlers. Objects that cannot be
        /// converted are serialized back to XML text and passed to the Closed handler. Page-wide
        /// settings are applied after all groups, and the Zoomed handler can reject the whole page,
        /// in which case null is returned.
        /// </summary>
        public PageCollection ImportPage(ImGearARTPageXML pageXML)
        {
            PageCollection page = new PageCollection();

            if (pageXML.ARTGroup != null)
            {
                // The source XML is kept only when groups exist; ToPageXml later copies its
                // InternalData back out on export.
                page.xmlPage = pageXML;

                foreach (ImGearARTGroupXML groupXML in pageXML.ARTGroup)
                {
                    AnnotationGroup group = new AnnotationGroup(groupXML.Name,
                        groupXML.Description);

                    // The group is registered before its objects are converted, so the handlers
                    // called below already find it in page.Groups.
                    page.Groups.Add(group);

                    if (groupXML.Objects != null)
                    {
                        foreach (ImGearARTMarkObjectXML o in groupXML.Objects)
                        {
                            if (o != null)
                            {
                                // Returns null for element kinds that ConvertMarkObject has no
                                // case for; those fall through to the Closed branch below.
                                SelectionItem obj = ConvertMarkObject(o);

                                if ((obj != null) && (obj.item != null))
                                {
                                    // The object is inserted first so that GetItem(objIndex) can
                                    // return the live Mark for the handlers that follow.
                                    int objIndex = page.InsertNamed(obj, group.ID);
                                    Mark objMarkup = null;
                                    // Pulled from the nested XML item by reflection; null when
                                    // that item type has no SecureObjectData field.
                                    string data = GetSecureData(o);
                                    if ((Callbacks.Resized != null) && !string.IsNullOrEmpty(data))
                                    {
                                        objMarkup = page.GetItem(objIndex);
                                        ObjectEventArgs e = new ObjectEventArgs(null, null,
                                            objMarkup, data);
                                        Callbacks.Resized(null, e);
                                    }

                                    if (Callbacks.Flipped != null)
                                    {
                                        // Reuses the Mark already fetched for Resized, so GetItem
                                        // runs at most once per object.
                                        if (objMarkup == null)
                                            objMarkup = page.GetItem(objIndex);

                                        ObjectChangeEventArgs e = new ObjectChangeEventArgs(page, group, objMarkup);
                                        Callbacks.Flipped(null, e);
                                        // A cancelled object has already been inserted, so it is
                                        // taken back out of the page here.
                                        if (e.Cancelled)
                                            page.RemoveByItem(objMarkup);
                                    }
                                }
                                else
                                {
                                    // Unconvertible objects are never added to the page; the
                                    // handler gets the original element serialized with its
                                    // runtime type so nothing is lost.
                                    if (Callbacks.Closed != null)
                                    {
                                        using (System.IO.StringWriter writer = new System.IO.StringWriter())
                                        {
                                            XmlSerializer serializer = new XmlSerializer(o.GetType());
                                            serializer.Serialize(writer, o);
                                            Callbacks.Closed(
                                                null,
                                                new PageNameEventArgs(page, group, writer.ToString())
                                            );
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Group-level secure data is reported once per group, after all of its
                    // objects, with the group set and the page and mark arguments null.
                    if ((Callbacks.Resized != null) && !string.IsNullOrEmpty(groupXML.SecureObjectData))
                    {
                        ObjectEventArgs e = new ObjectEventArgs(null, group, null,
                            groupXML.SecureObjectData);
                        Callbacks.Resized(null, e);
                    }

                    if (Callbacks.Rotated != null)
                    {
                        PageEventArgs e = new PageEventArgs(page, group);
                        Callbacks.Rotated(null, e);
                        // Handled drops the group entry from page.Groups; only that entry is
                        // removed in this step.
                        if (e.Handled)
                            page.Groups.Remove(group);
                    }
                }  // foreach( ImGearARTGroupXML groupXML in pageXML.ARTGroup )
            }  // if ( pageXML.ARTGroup != null )

            // Z-order is applied only after every group's objects have been inserted into itemSet.
            if (pageXML.ZOrder != null)
            {
                page.itemSet.LoadTags(pageXML.ZOrder);
            }

            // The stored integer is cast straight to ImGearOrientationModes, so it must hold a
            // valid member value.
            page.SetOrientation(new ImGearOrientation((ImGearOrientationModes)pageXML.Orientation));

            if (pageXML.Bounds != null)
                page.SetRectangle(ToRectangle(pageXML.Bounds));

            // Mirrors ToPageXml, which writes (int)GetActiveGroup(): 0 restores Ascending and any
            // other value, including unexpected ones, restores AscendingAlt.
            if (pageXML.AspectKind == 0)
                page.SetActiveGroupSilently(SortOrder.Ascending);
            else
                page.SetActiveGroupSilently(SortOrder.AscendingAlt);

            // PopupTextIcon carries the Base64 PNG produced by EncodeRasterPage; an empty or
            // unreadable value leaves RasterPage null.
            page.RasterPage = DecodeRasterPage(pageXML.PopupTextIcon);

            // Page-level secure data is reported last among the Resized calls, with only the page
            // argument set.
            if ((Callbacks.Resized != null) && !string.IsNullOrEmpty(pageXML.SecureObjectData))
            {
                ObjectEventArgs e = new ObjectEventArgs(page, null, null,
                    pageXML.SecureObjectData);
                Callbacks.Resized(null, e);
            }

            if (Callbacks.Zoomed != null)
            {
                DocumentEventArgs e = new DocumentEventArgs(page);
                Callbacks.Zoomed(null, e);
                // Callers must expect null here whenever the Zoomed handler marks the page as
                // handled.
                if (e.Handled)
                    page = null;
            }

            return page;
        }

        /// <summary>
        /// Reverses EncodeRasterPage: decodes the Base64 text into bytes and loads page 0 from
        /// them. Returns null for null or empty input, for an image that is not a raster page, and
        /// when loading throws ImGearException. Invalid Base64 raises FormatException from Convert,
        /// which is not caught here.
        /// </summary>
        public static ImGearRasterPage DecodeRasterPage(string data)
        {
            ImGearRasterPage page = null;

            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    byte[] buffer = Convert.FromBase64String(data);
                    if ((buffer != null) && (buffer.Length > 0))
                    {
                        using (MemoryStream stream = new MemoryStream(buffer))
                        {
                            // The as cast yields null instead of throwing when the loaded page is
                            // not an ImGearRasterPage.
                            page = ImGearFileFormats.LoadPageFromStream(stream, 0) as ImGearRasterPage;
                        }
                    }
                }
            }
            catch (ImGearException)
            {
            }

            return page;
        }

        /// <summary>
        /// Unlike ToRgbQuad and ToPoint, this has no null guard, so xml must be non-null.
        /// </summary>
        public static ImGearRectangle ToRectangle(ImGearARTXMLrect xml)
        {
            return new ImGearRectangle(xml.X, xml.Y, xml.Width, xml.Height);
        }

        public static IImGearRGBQuad ToRgbQuad(ImGearARTXMLrgb xml)
        {
            if (xml != null)
                return new ImGearRGBQuad(xml.Red, xml.Green, xml.Blue, xml.Reserved);

            return null;
        }

        public static ImGearPoint CreatePoint(int x, int y)
        {
            return new ImGearPoint(x, y);
        }

        /// <summary>
        /// A null point maps to the origin (0, 0) rather than to null.
        /// </summary>
        public static ImGearPoint ToPoint(ImGearARTXMLpoint xml)
        {
            return new ImGearPoint { X = xml != null ? xml.X : 0, Y = xml != null ? xml.Y : 0 };
        }

        public static LineAnnotation WrapLine(ImGearARTXMLline xml)
        {
            LineAnnotation line = null;

            if (xml != null)
            {
                line = new LineAnnotation(xml);
            }

            return line;
        }

        public static PinViewModel WrapPin(ImGearARTXMLpin xml)
        {
            PinViewModel pin = null;

            if (xml != null)
            {
                pin = new PinViewModel(xml);
            }

            return pin;
        }

        public static CalloutViewModel WrapCallout(ImGearARTXMLcallout xml)
        {
            CalloutViewModel callout = null;

            if (xml != null)
            {
                callout = new CalloutViewModel(xml);
            }

            return callout;
        }

        /// <summary>
        /// A null input yields a default-constructed resolution instead of null.
        /// </summary>
        public static ImGearResolution ToResolution(ImGearARTXMLresolution xml)
        {
            ImGearResolution res = new ImGearResolution();

            if (xml != null)
            {
                res.Units = (ImGearResolutionUnits)xml.Units;
                res.XDenominator = xml.XDenominator;
                res.XNumerator = xml.XNumerator;
                res.YDenominator = xml.YDenominator;
                res.YNumerator = xml.YNumerator;
            }

            return res;
        }

        /// <summary>
        /// Creates the Mark matching ItemElementName and wraps it in a SelectionItem that keeps the
        /// stored coordinates type and ID. Returns null when no case matches, which ImportPage
        /// treats as an unconvertible object.
        /// </summary>
        public SelectionItem ConvertMarkObject(ImGearARTMarkObjectXML markObj)
        {
            Mark mark = null;
            SelectionItem result = null;

            // Each case casts Item to the XML type for its kind, so an Item that does not match
            // its ItemElementName throws InvalidCastException.
            switch (markObj.ItemElementName)
            {
                case ItemChoiceType.AUDIO:
                    mark = Mark.CreateAudio((ImGearARTAudioXML)markObj.Item);
                    break;
                case ItemChoiceType.BUTTON:
                    mark = Mark.CreateButton((ImGearARTButtonXML)markObj.Item);
                    break;
                case ItemChoiceType.ELLIPSE:
                    mark = Mark.CreateEllipse((ImGearARTEllipseXML)markObj.Item);
                    break;
                case ItemChoiceType.ENCRYPTION:
                    mark = Mark.CreateEncryption((ImGearARTEncryptionXML)markObj.Item);
                    break;
                case ItemChoiceType.HOTSPOT:
                    mark = Mark.CreateHotSpot((ImGearARTHotSpotXML)markObj.Item);
                    break;
                case ItemChoiceType.LINE:
                    mark = Mark.CreateLine((ImGearARTLineXML)markObj.Item);
                    break;
                case ItemChoiceType.POLYLINE:
                    mark = Mark.CreatePolyline((ImGearARTPolylineXML)markObj.Item);
                    break;
                case ItemChoiceType.POLYGON:
                    mark = Mark.CreatePolygon((ImGearARTPolygonXML)markObj.Item);
                    break;
                case ItemChoiceType.RULER:
                    mark = Mark.CreateRuler((ImGearARTRulerXML)markObj.Item);
                    break;
                case ItemChoiceType.POLYRULER:
                    mark = Mark.CreatePolyRuler((ImGearARTPolyRulerXML)markObj.Item);
                    break;
                case ItemChoiceType.PROTRACTOR:
                    mark = Mark.CreateProtractor((ImGearARTProtractorXML)markObj.Item);
                    break;
                case ItemChoiceType.RECTANGLE:
                    mark = Mark.CreateRectangle((ImGearARTRectangleXML)markObj.Item);
                    break;
                case ItemChoiceType.TEXT:
                    mark = Mark.CreateText((ImGearARTTextXML)markObj.Item);
                    break;
                case ItemChoiceType.IMAGE:
                    mark = Mark.CreateImage((ImGearARTImageXML)markObj.Item);
                    break;
                case ItemChoiceType.POINT:
                    mark = Mark.CreatePoint((ImGearARTPointXML)markObj.Item);
                    break;
                case ItemChoiceType.CURVE:
                    mark = Mark.CreateCurve((ImGearARTCurveXML)markObj.Item);
                    break;
                case ItemChoiceType.CUSTOM:
                    mark = Mark.CreateCustom((ImGearARTCustomMarkXML)markObj.Item);
                    break;
                case ItemChoiceType.POPUPTEXT:
                    mark = Mark.CreatePopupText((ImGearARTPopupTextXML)markObj.Item);
                    break;
            }

            // A fresh holder copies the current Callbacks handlers and is applied to each new
            // Mark, so marks created after Callbacks changes pick up the new handlers.
            if (mark != null)
            {
                ViewerEventHolder holder = new ViewerEventHolder();
                holder.SetHandlers(Callbacks);

                mark.ApplyState(holder);

                // This is the reverse of ToMarkObjectXml, which writes the Visibility value back
                // as a byte and reuses index as ID.
                result = new SelectionItem(mark, (Visibility)markObj.CoordinatesType, markObj.ID);
            }

            return result;
        }
        public static ImGearARTXMLrect CreateRectXml()
        {
            return (new ImGearARTXMLrect());
        }

        public static ImGearARTXMLrect ToRectXml(IImGearRectangle rect)
        {
            return new ImGearARTXMLrect()
            {
                X = rect.Left,
                Y = rect.Top,
                Width = rect.Width,
                Height = rect.Height
            };
        }

        /// <summary>
        /// Builds an inclusive box from two corners in either order, e.g. start (10,20) and end
        /// (4,25) give X=4, Y=20, Width=7, Height=6.
        /// </summary>
        public static ImGearARTXMLrect ToRectXmlFromPoints(IImGearPoint ptStart, IImGearPoint ptEnd)
        {
            return new ImGearARTXMLrect()
            {
                X = Math.Min(ptStart.X, ptEnd.X),
                Y = Math.Min(ptStart.Y, ptEnd.Y),
                Width = Math.Abs(ptEnd.X - ptStart.X) + 1,
                Height = Math.Abs(ptEnd.Y - ptStart.Y) + 1
            };
        }

        public static ImGearARTXMLrgb CreateRgbXml()
        {
            return (new ImGearARTXMLrgb());
        }

        /// <summary>
        /// Passes null through, which the Create*Xml factories rely on to leave colour slots empty.
        /// </summary>
        public static ImGearARTXMLrgb ToRgbXml(IImGearRGBQuad color)
        {
            if (color != null)
                return new ImGearARTXMLrgb()
                {
                    Red = color.Red,
                    Green = color.Green,
                    Blue = color.Blue,
                    Reserved = color.Reserved
                };

            return null;
        }

        /// <summary>
        /// Reserved is always written as 0 by this helper.
        /// </summary>
        public static ImGearARTXMLrgb CreateRgbXmlFromBytes(byte red, byte green, byte blue)
        {
            return new ImGearARTXMLrgb()
            {
                Red = red,
                Green = green,
                Blue = blue,
                Reserved = (byte)0
            };
        }

        public static ImGearARTXMLfont CreateFontXml()
        {
            return (new ImGearARTXMLfont());
        }

        /// <summary>
        /// Copies the name and FirstInt size from NameBlock, and always writes Style as 0, so the
        /// flags that ApplyFontXml sets from Style are not read back here.
        /// </summary>
        public static ImGearARTXMLfont ToFontXml(FileHeader font)
        {
            ImGearARTXMLfont xml = new ImGearARTXMLfont();
            FixedNameRecord fnt = font.NameBlock;

            string name = fnt.Name;
            float size = fnt.FirstInt;
            int style = 0;

            xml.Name = name;
            xml.Size = size;
            xml.Style = style;

            // Values[9] equal to 1 is the only value that sets DisablePPM; anything else leaves
            // the default.
            if (font.Values[9] == 1)
                xml.DisablePPM = true;

            return xml;
        }

        /// <summary>
        /// Writes the XML font into a new FixedNameRecord, replacing the header's NameBlock
        /// entirely, so fields not set here are lost.
        /// </summary>
        public static void ApplyFontXml(ImGearARTXMLfont xml, FileHeader font)
        {
            FixedNameRecord lf = new FixedNameRecord();
            // Rounds half up for positive sizes by adding 0.5 before truncating: 11.6 becomes 12
            // and 11.4 becomes 11.
            lf.FirstInt = (int)(xml.Size + 0.5);
            lf.Name = xml.Name;

            int xmlStyle = xml.Style;
            // Each Style bit sets its own byte independently: bit 2 sets FirstByte, bit 4 sets
            // SecondByte and bit 8 sets ThirdByte, so Style 6 sets FirstByte and SecondByte.
            if ((xmlStyle & 2) != 0)
                lf.FirstByte = 1;
            if ((xmlStyle & 8) != 0)
                lf.ThirdByte = 1;
            if ((xmlStyle & 4) != 0)
                lf.SecondByte = 1;

            font.NameBlock = lf;

            // Only ever sets Values[9] to 1; a false DisablePPM leaves the existing value
            // unchanged.
            if (xml.DisablePPM)
                font.Values[9] = 1;
        }

        public static ImGearARTXMLpoint CreatePointXml()
        {
            return (new ImGearARTXMLpoint());
        }

        public static ImGearARTXMLpoint ToPointXml(IImGearPoint point)
        {
            return new ImGearARTXMLpoint()
            {
                X = point.X,
                Y = point.Y
            };
        }

        public static ImGearARTXMLline CreateLineXml()
        {
            // The line colour starts as a zeroed RGB object, while the fill colours in the other
            // shells start as null.
            return new ImGearARTXMLline() { Color = CreateRgbXml() };
        }

        public static ImGearARTXMLline CreateLineXmlWithStyle(int width, int style, IImGearRGBQuad color)
        {
            return new ImGearARTXMLline()
            {
                Width = width,
                Style = style,
                Color = ToRgbXml(color)
            };
        }

        /// <summary>
        /// Returns null for a null line, so CreateCalloutXmlWithLine can take a null line and leave
        /// Line empty.
        /// </summary>
        public static ImGearARTXMLline ToLineXml(LineAnnotation line)
        {
            ImGearARTXMLline xml = null;

            if (line != null)
            {
                xml = new ImGearARTXMLline();
                xml.Width = line.Width;
                xml.Style = (int)line.Style;
                xml.Color = ToRgbXml(line.Color);
            }

            return xml;
        }

        public static ImGearARTXMLpin CreatePinXml()
        {
            return (new ImGearARTXMLpin() { Color = CreateRgbXml() });
        }

        public static ImGearARTXMLpin CreatePinXmlWithColor(int alignment, IImGearRGBQuad color)
        {
            return new ImGearARTXMLpin()
            {
                Alignment = alignment,
                Color = ToRgbXml(color)
            };
        }

        public static ImGearARTXMLcallout CreateCalloutXml(int cType, int x, int y)
        {
            return new ImGearARTXMLcallout()
            {
                Type = cType,
                X = x,
                Y = y
            };
        }

        public static ImGearARTXMLcallout CreateCalloutXmlWithLine(int cType, int x, int y, LineAnnotation line)
        {
            return new ImGearARTXMLcallout() { Type = cType, X = x, Y = y, Line = ToLineXml(line) };
        }

        public static ImGearARTXMLhead CreateHeadXml()
        {
            return (new ImGearARTXMLhead());
        }

        public static ImGearARTXMLencryption CreateEncryptionXml()
        {
            return (new ImGearARTXMLencryption());
        }

        public static ImGearARTXMLresolution ToResolutionXml(ImGearResolution res)
        {
            return new ImGearARTXMLresolution()
            {
                Units = (int)res.Units,
                XDenominator = res.XDenominator,
                XNumerator = res.XNumerator,
                YDenominator = res.YDenominator,
                YNumerator = res.YNumerator
            };
        }

        /// <summary>
        /// Wraps one page in a document whose ARTPage array holds exactly that page.
        /// </summary>
        public static ImGearARTDocumentXML ExportDocument(PageCollection page)
        {
            ImGearARTDocumentXML artDoc = new ImGearARTDocumentXML();
            ImGearARTPageXML pageXML = ToPageXml(page);

            if (pageXML != null)
            {
                artDoc.ARTPage = new ImGearARTPageXML[1];
                artDoc.ARTPage[0] = pageXML;
            }

            return artDoc;
        }

        public static int[,] BuildIndexMatrix(PageCollection page)
        {
            throw new System.Exception("Method not implemented");
        }

        /// <summary>
        /// Builds the XML for one page: bounds, orientation, active-group kind, z-order, the groups
        /// that pass access checks, the raster image and the session's secure data. Groups are
        /// written in page.groups order.
        /// </summary>
        public static ImGearARTPageXML ToPageXml(PageCollection page)
        {
            ImGearARTPageXML pageXML = new ImGearARTPageXML();

            // InternalData survives only for pages that came through ImportPage with groups; other
            // pages export it as null.
            pageXML.InternalData = page.xmlPage == null ? null : page.xmlPage.InternalData;

            if (page.ReadRectangleInternal() != null)
                pageXML.Bounds = ToRectXml(page.ReadRectangleInternal());

            pageXML.Orientation = (int)page.ReadOrientationInternal().Value;
            pageXML.AspectKind = (int)page.GetActiveGroup();

            foreach (SelectionItem objMarkupInfo in page.itemSet)
            {
                // Each index is followed by ';', for example 1, 2 and 13 give "1;2;13;".
                // This string is what LoadTags reads on import.
                pageXML.ZOrder = string.Format("{0}{1};", pageXML.ZOrder, objMarkupInfo.index);
            }

            // The array is sized to every group, but ii advances only for written groups, so
            // groups refused by ToGroupXml leave null entries at the end.
            pageXML.ARTGroup = new ImGearARTGroupXML[page.groups.Count];
            int ii = 0;

            foreach (AnnotationGroup group in page.groups)
            {
                ImGearARTGroupXML groupXML = ToGroupXml(group);

                if (groupXML != null)
                {
                    pageXML.ARTGroup[ii] = groupXML;

                    ii++;
                }
            }

            // Null when the page has no raster image, which DecodeRasterPage turns back into a
            // null page on import.
            pageXML.PopupTextIcon = EncodeRasterPage(page.RasterPage);

            if (page.Session != null)
                pageXML.SecureObjectData = page.Session.SecureObjectData;

            return pageXML;
        }

        /// <summary>
        /// Saves the page as PNG through a BinaryStream over an in-memory buffer and returns it as
        /// Base64; returns null for a null page. MemoryStream.ToArray copies the whole buffer
        /// whatever the current position.
        /// </summary>
        internal static string EncodeRasterPage(ImGearRasterPage page)
        {
            string data = null;

            if (page != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (BinaryStream iostream = BinaryStream.OpenStream(stream))
                    {
                        ImGearFileFormats.SavePageCore(page, iostream, 0, ImGearSavingModes.OVERWRITE,
                            ImGearSavingFormats.PNG, null);
                        iostream.Seek(0, Compression.Begin);
                        data = Convert.ToBase64String(stream.ToArray());
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Returns null when the group's policy refuses AdminAccess for the group itself. Otherwise
        /// each item is checked against the same policy and serialized through ToMarkObjectXml. An
        /// empty name is written as "unnamed_group".
        /// </summary>
        public static ImGearARTGroupXML ToGroupXml(AnnotationGroup group)
        {
            if ((group.AccessPolicy != null) &&
                !group.AccessPolicy.IsAllowed(AccessFlags.AdminAccess(), group))
                return null;

            ImGearARTGroupXML groupXML = new ImGearARTGroupXML();
            groupXML.Description = group.Description;
            groupXML.Name = String.IsNullOrEmpty(group.Name) ? "unnamed_group" : group.Name;
            if (group.Restrictions != null)
                groupXML.SecureObjectData = group.Restrictions.SecureObjectData;

            List<ImGearARTMarkObjectXML> objects = new List<ImGearARTMarkObjectXML>();
            for (int ii = 0; ii < group.items.Count; ii++)
            {
                SelectionItem uiObject = group.GetEntry(ii);
                // With no policy every item is exported; with one, each item needs its own
                // AdminAccess grant.
                if ((group.AccessPolicy == null) ||
                    group.AccessPolicy.IsAllowed(AccessFlags.AdminAccess(), uiObject.item))
                {
                    ImGearARTMarkObjectXML uiObjectXML = ToMarkObjectXml(uiObject);
                    if (uiObjectXML != null)
                        objects.Add(uiObjectXML);
                }
            }
            // Objects stays null for a group with no exportable items, which ImportPage handles
            // through its Objects null check.
            if (objects.Count > 0)
                groupXML.Objects = objects.ToArray();
            return groupXML;
        }

        /// <summary>
        /// Returns null when the item's validator refuses AdminAccess. Otherwise it writes the
        /// coordinates type, value object, ID and element kind, plus the style data as nested
        /// secure data.
        /// </summary>
        public static ImGearARTMarkObjectXML ToMarkObjectXml(SelectionItem uiObject)
        {
            if ((uiObject.item.GetValidator() != null) &&
                !uiObject.item.GetValidator().IsAllowed(AccessFlags.AdminAccess(), uiObject.item))
                return null;

            ImGearARTMarkObjectXML markObjectXML = new ImGearARTMarkObjectXML();

            markObjectXML.CoordinatesType = (byte)(int)uiObject.page;

            uiObject.item.Reset();

            markObjectXML.Item = uiObject.item.GetValueObject();
            markObjectXML.ID = uiObject.index;
            // The kind written here is what ConvertMarkObject switches on to choose the Create
            // method and cast on import.
            markObjectXML.ItemElementName = GetItemChoiceType(uiObject.item);

            if (uiObject.item.GetStyle() != null)
            {
                // Stored by reflection on the nested item, the same place GetSecureData reads it
                // from on import.
                WriteSecureData(markObjectXML, uiObject.item.GetStyle().Data);
            }

            return markObjectXML;
        }

        /// <summary>
        /// Unlike ToMarkObjectXml, this runs no access check, fixes CoordinatesType at 1 and ID at
        /// -1, and writes no secure data.
        /// </summary>
        public static ImGearARTMarkObjectXML ToMarkObjectXmlFromItem(Mark artObj)
        {
            ImGearARTMarkObjectXML markObjectXML = new ImGearARTMarkObjectXML();

            markObjectXML.CoordinatesType = 1;

            artObj.Reset();

            markObjectXML.Item = artObj.GetValueObject();
            markObjectXML.ID = -1;
            markObjectXML.ItemElementName = GetItemChoiceType(artObj);

            return markObjectXML;
        }

        public static ImGearARTMarkXML CreateMarkXml()
        {
            return (new ImGearARTMarkXML());
        }

        public static ImGearARTAudioXML CreateAudioXml()
        {
            return new ImGearARTAudioXML() { Mark = CreateMarkXml(), Bounds = CreateRectXml() };
        }

        public static ImGearARTCustomMarkXML CreateCustomMarkXml()
        {
            return new ImGearARTCustomMarkXML() { Mark = CreateMarkXml(), Bounds = CreateRectXml() };
        }

        public static ImGearARTButtonXML CreateButtonXml()
        {
            return new ImGearARTButtonXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                FillColor = ToRgbXml((IImGearRGBQuad)null),
                TextColor = ToRgbXml((IImGearRGBQuad)null),
                Font = CreateFontXml()
            };
        }

        public static ImGearARTRectangleXML CreateRectangleXml()
        {
            return new ImGearARTRectangleXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Border = null,
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        /// <summary>
        /// Constructing a string from a null char array yields the empty string, so Text starts
        /// empty rather than null.
        /// </summary>
        public static ImGearARTTextXML CreateTextXml()
        {
            return new ImGearARTTextXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Border = null,
                FillColor = ToRgbXml((IImGearRGBQuad)null),
                TextColor = ToRgbXml((IImGearRGBQuad)null),
                Text = new string((char[])null),
                Font = CreateFontXml(),
                Pin = null
            };
        }

        public static ImGearARTRichTextXML CreateRichTextXml()
        {
            return new ImGearARTRichTextXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                RTF = null
            };
        }

        public static ImGearARTImageXML CreateImageXml()
        {
            return new ImGearARTImageXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                FileName = null,
                Data = null
            };
        }

        public static ImGearARTEllipseXML CreateEllipseXml()
        {
            return new ImGearARTEllipseXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Border = null,
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        public static ImGearARTLineXML CreateLineMarkXml()
        {
            return new ImGearARTLineXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                StartHead = CreateHeadXml(),
                EndHead = CreateHeadXml(),
                Points = new ImGearARTXMLpoint[2],
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        /// <summary>
        /// The Points array holds nPoints null entries; callers must fill each slot before the
        /// shell is used.
        /// </summary>
        public static ImGearARTPolylineXML CreatePolylineXml(int nPoints)
        {
            return new ImGearARTPolylineXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                StartHead = CreateHeadXml(),
                EndHead = CreateHeadXml(),
                Points = new ImGearARTXMLpoint[nPoints],
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        /// <summary>
        /// Default multi-point shells here and below start with two empty point slots; the
        /// protractor shell uses three.
        /// </summary>
        public static ImGearARTPolylineXML CreateDefaultPolylineXml()
        {
            return CreatePolylineXml(2);
        }

        public static ImGearARTPolygonXML CreatePolygonXml(int nPoints)
        {
            return new ImGearARTPolygonXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Border = null,
                Points = new ImGearARTXMLpoint[nPoints],
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        public static ImGearARTPolygonXML CreateDefaultPolygonXml()
        {
            return CreatePolygonXml(2);
        }

        public static ImGearARTEncryptionXML CreateEncryptionMarkXml()
        {
            return new ImGearARTEncryptionXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Data = CreateEncryptionXml()
            };
        }

        public static ImGearARTRulerXML CreateRulerXml()
        {
            return new ImGearARTRulerXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                Points = new ImGearARTXMLpoint[2],
                Font = CreateFontXml()
            };
        }

        public static ImGearARTPolyRulerXML CreateDefaultPolyRulerXml()
        {
            return CreatePolyRulerXml(2);
        }

        public static ImGearARTPolyRulerXML CreatePolyRulerXml(int nPoints)
        {
            return new ImGearARTPolyRulerXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                Points = new ImGearARTXMLpoint[nPoints],
                Font = CreateFontXml()
            };
        }

        public static ImGearARTProtractorXML CreateProtractorXml()
        {
            return new ImGearARTProtractorXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                Points = new ImGearARTXMLpoint[3],
                Font = CreateFontXml()
            };
        }

        public static ImGearARTPopupTextXML CreatePopupTextXml()
        {
            return new ImGearARTPopupTextXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Border = null,
                FillColor = ToRgbXml((IImGearRGBQuad)null),
                TextColor = ToRgbXml((IImGearRGBQuad)null),
                Text = string.Empty,
                Font = CreateFontXml()
            };
        }

        public static ImGearARTHotSpotXML CreateHotSpotXml()
        {
            return new ImGearARTHotSpotXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                FillColor = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        public static ImGearARTPointXML CreatePointMarkXml()
        {
            return new ImGearARTPointXML()
            {
                Mark = CreateMarkXml(),
                Point = CreatePointXml(),
                Color = ToRgbXml((IImGearRGBQuad)null)
            };
        }

        public static ImGearARTCurveXML CreateCurveXml(int nPoints)
        {
            return new ImGearARTCurveXML()
            {
                Mark = CreateMarkXml(),
                Bounds = CreateRectXml(),
                Line = CreateLineXml(),
                Points = new ImGearARTXMLpoint[nPoints]
            };
        }

        public static ImGearARTCurveXML CreateDefaultCurveXml()
        {
            return CreateCurveXml(2);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Maps a mark's category to the XML element kind; any category without a case returns
        /// RESERVED, which ConvertMarkObject has no case for.
        /// </summary>
        public static ItemChoiceType GetItemChoiceType(Mark obj)
        {
            ItemChoiceType item = ItemChoiceType.RESERVED;

            switch (obj.GetCategory())
            {
                case ActionKind.Audio:
                    item = ItemChoiceType.AUDIO;
                    break;
                case ActionKind.Button:
                    item = ItemChoiceType.BUTTON;
                    break;
                case ActionKind.Ellipse:
                    item = ItemChoiceType.ELLIPSE;
                    break;
                case ActionKind.Encryption:
                    item = ItemChoiceType.ENCRYPTION;
                    break;
                case ActionKind.HotSpot:
                    item = ItemChoiceType.HOTSPOT;
                    break;
                case ActionKind.Image:
                    item = ItemChoiceType.IMAGE;
                    break;
                case ActionKind.Line:
                    item = ItemChoiceType.LINE;
                    break;
                case ActionKind.Polygon:
                    item = ItemChoiceType.POLYGON;
                    break;
                case ActionKind.Polyline:
                    item = ItemChoiceType.POLYLINE;
                    break;
                case ActionKind.Protractor:
                    item = ItemChoiceType.PROTRACTOR;
                    break;
                case ActionKind.Rectangle:
                    item = ItemChoiceType.RECTANGLE;
                    break;
                case ActionKind.RichText:
                    // ConvertMarkObject has no RICH_TEXT case, so objects exported with this kind
                    // come back null on import and go to the Closed handler.
                    item = ItemChoiceType.RICH_TEXT;
                    break;
                case ActionKind.Ruler:
                    item = ItemChoiceType.RULER;
                    break;
                case ActionKind.PolyRuler:
                    item = ItemChoiceType.POLYRULER;
                    break;
                case ActionKind.Text:
                    item = ItemChoiceType.TEXT;
                    break;
                case ActionKind.Point:
                    item = ItemChoiceType.POINT;
                    break;
                case ActionKind.Curve:
                    item = ItemChoiceType.CURVE;
                    break;
                case ActionKind.PopupText:
                    item = ItemChoiceType.POPUPTEXT;
                    break;
                case ActionKind.Custom:
                    item = ItemChoiceType.CUSTOM;
                    break;
            }

            return item;
        }

        /// <summary>
        /// Looks up a public field named Item on the element's value object, then a public
        /// SecureObjectData field on what it holds. Returns that value as a string, or null when
        /// either field is absent.
        /// </summary>
        private static string GetSecureData(ImGearARTMarkObjectXML xml)
        {
            System.Reflection.FieldInfo item_field = xml.Item.GetType().GetField("Item");
            if (item_field != null)
            {
                object item = item_field.GetValue(xml.Item);
                System.Reflection.FieldInfo secureData_field = item.GetType().GetField("SecureObjectData");
                if (secureData_field != null)
                {
                    return secureData_field.GetValue(item) as string;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetSecureData by walking the same two reflected fields and writing data into
        /// SecureObjectData; it does nothing when either field is absent.
        /// </summary>
        private static void WriteSecureData(ImGearARTMarkObjectXML xml, string data)
        {
            System.Reflection.FieldInfo item_field = xml.Item.GetType().GetField("Item");
            if (item_field != null)
            {
                object item = item_field.GetValue(xml.Item);
                System.Reflection.FieldInfo secureData_field = item.GetType().GetField("SecureObjectData");
                if (secureData_field != null)
                {
                    secureData_field.SetValue(item, data);
                }
            }
        }

        #endregion Private methods
    }
}
