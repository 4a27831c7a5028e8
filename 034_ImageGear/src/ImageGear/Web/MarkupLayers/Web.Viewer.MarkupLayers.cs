/*
 * Converts annotation marks between the server's ART XML object model and data-contract classes
 * that a browser viewer reads as JSON, in both directions. On the read path, StreamToMarkupLayer
 * calls StreamToArtDocumentXmlServer and passes the result to the MarkupLayer constructor, which
 * walks each page's groups, orders objects by the page's ZOrder and builds one Mark per object
 * through CreateMark. ToJsonStream then writes the layer as JSON. On the write path,
 * GetArtXmlStream calls CreateServerArtDocumentXml, which asks each mark for GetServerMarkXml and
 * regroups the results by page. Each mark keeps a Base64 snapshot of its source XML under the data
 * key ClientData, so server fields that the JSON model lacks can be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;

namespace ImageGear.Web.MarkupLayers
{
    /// <summary>
    /// Field initializers here run only when the object is built in code. Data-contract
    /// deserialization skips constructors, so a member missing from the payload stays null or zero
    /// instead of taking these defaults.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    [KnownType(typeof(AjaxDictionary<string>))]
    public class MarkupComment
    {
        [DataMember(Name = "text", IsRequired = true, EmitDefaultValue = false, Order = 0)]
        public string text = "";
        [DataMember(Name = "data", IsRequired = false, EmitDefaultValue = true, Order = 1)]
        [OptionalField]
        public AjaxDictionary<string> data = new AjaxDictionary<string>();
        [DataMember(Name = "creationDateTime", IsRequired = false,
        EmitDefaultValue = true, Order = 2)]
        [OptionalField]
        public string creationDateTime = System.DateTime.Now.ToString(ART.XML.ImGearARTMarkupValues.DateFormat);
        [DataMember(Name = "markUid", IsRequired = false,
        EmitDefaultValue = true, Order = 3)]
        public string markUid = System.Guid.Empty.ToString();
    }

    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    [KnownType(typeof(AjaxDictionary<string>))]
    public abstract class Mark
    {
        /// <summary>
        /// Defaults for a mark made in code: UTC timestamps in ImGearARTMarkupValues.DateFormat,
        /// empty data and conversation, page size 0 by 0, and opacity 255. uid and rectangle stay
        /// null here; the layer constructor fills uid and LineMark.GetXmlMark fills rectangle when
        /// needed.
        /// </summary>
        internal Mark(string type)
        {
            interactionMode = "drawing";
            creationDateTime = System.DateTime.UtcNow.ToString(ART.XML.ImGearARTMarkupValues.DateFormat);
            modificationDateTime = System.DateTime.UtcNow.ToString(ART.XML.ImGearARTMarkupValues.DateFormat);
            data = new AjaxDictionary<string>();
            conversation = new MarkupConversation();
            pageData = new MarkupPageData();
            opacity = 255;
            this.type = type;
        }

        /// <summary>
        /// Subclass constructors read the server object themselves; this constructor only adds the
        /// page number the layer passes in.
        /// </summary>
        internal Mark(string type, int page_number, ART.XML.ImGearARTMarkObjectXML mark)
            : this(type)
        {
            pageNumber = page_number;
        }

        [DataMember(Order = 0)]
        public string uid;

        [DataMember(Order = 1)]
        public string interactionMode;

        /// <summary>
        /// 1-based: the layer constructor passes pageIndex + 1, and CreateServerArtDocumentXml
        /// subtracts 1 to index ARTPage.
        /// </summary>
        [DataMember(Order = 2)]
        public int pageNumber;

        [DataMember(Order = 3)]
        public string type;

        [DataMember(Order = 4)]
        public string creationDateTime;

        [DataMember(Order = 5)]
        public string modificationDateTime;

        [DataMember(Order = 6)]
        public AjaxDictionary<string> data;

        [DataMember(Order = 7)]
        public MarkupConversation conversation;

        /// <summary>
        /// Null unless server Bounds or the client set it; LineMark.GetXmlMark derives it from the
        /// points when it is null.
        /// </summary>
        [DataMember(Order = 8)]
        public MarkBounds rectangle;

        [DataMember(Order = 9)]
        public MarkupPageData pageData;

        /// <summary>
        /// Range 0 to 255, copied to and from the server mark's Opacity.
        /// </summary>
        [DataMember(Order = 11)]
        public byte opacity;

        /// <summary>
        /// Built once and shared, so ProcessUserDictionary writes the ClientData snapshot with the
        /// same type mapping that GetServerMarkXml uses to read it back.
        /// </summary>
        internal static readonly XmlSerializer _xmlSerializer = new XmlSerializer(typeof(ART.XML.ImGearARTMarkObjectXML));

        /// <summary>
        /// Run by subclass constructors on the server object. It moves the server user data into
        /// data, lifts the Uid entry into uid, and stores a Base64 XML snapshot of the whole object
        /// under ClientData.
        /// </summary>
        protected void ProcessUserDictionary(ART.XML.ImGearARTMarkObjectXML xml, ART.XML.ImGearARTMarkXML innerMark)
        {
            if (innerMark != null)
            {
                // Server items are copied into data; when a key repeats, the last value wins.
                AjaxDictionary<string>.SetUserProperties(data, innerMark.UserDataAttributes);

                // Cleared before the snapshot below is taken, because innerMark sits inside xml
                // and its user data now lives in data; GetXmlMark writes it back from data later.
                innerMark.UserDataAttributes = null;
            }

            const string UID_KEY = "Uid";

            const string CLIENT_DATA_KEY = "ClientData";

            // The Uid entry leaves data and becomes the mark's uid, so it does not appear as
            // ordinary user data; GetServerMarkXml adds it back.
            if (this.data.Dictionary.ContainsKey(UID_KEY))
            {
                this.uid = this.data.Dictionary[UID_KEY];

                this.data.Dictionary.Remove(UID_KEY);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // The full server object, minus its user data, is kept so properties the JSON
                // model does not carry survive the round trip.
                _xmlSerializer.Serialize(stream, xml);

                stream.Seek(0, SeekOrigin.Begin);

                byte[] bytes = new byte[stream.Length];

                stream.Read(bytes, 0, bytes.Length);

                this.data[CLIENT_DATA_KEY] = Convert.ToBase64String(bytes);
            }
        }

        /// <summary>
        /// Rebuilds the server mark from the ClientData snapshot, or from an empty object when
        /// there is none, and then lets the subclass overwrite it from the current fields. The call
        /// changes data: it removes ClientData and writes Uid, so a second call starts from a fresh
        /// object.
        /// </summary>
        internal ART.XML.ImGearARTMarkObjectXML GetServerMarkXml()
        {
            const string UID_KEY = "Uid";

            const string CLIENT_DATA_KEY = "ClientData";

            ART.XML.ImGearARTMarkObjectXML mark = null;

            if (this.data.Dictionary.ContainsKey(CLIENT_DATA_KEY))
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(Convert.FromBase64String(this.data[CLIENT_DATA_KEY]))))
                {
                    mark = _xmlSerializer.Deserialize(reader) as ART.XML.ImGearARTMarkObjectXML;
                }

                this.data.Dictionary.Remove(CLIENT_DATA_KEY);
            }

            if (mark == null) {
                mark = new ART.XML.ImGearARTMarkObjectXML();
            }

            // Set on every mark, replacing whatever coordinate type the snapshot held.
            mark.CoordinatesType = ART.XML.CoordinateTypeXML.ArtCoordTypeMicroPercent;

            // Added back just before GetXmlMark copies data into the user-data attributes, so the
            // uid travels with the server mark.
            data[UID_KEY] = uid;

            return GetXmlMark(mark);
        }

        /// <summary>
        /// Subclasses fill the given object (a restored snapshot or an empty one) from their own
        /// fields and return it.
        /// </summary>
        protected internal abstract ART.XML.ImGearARTMarkObjectXML GetXmlMark(ART.XML.ImGearARTMarkObjectXML mark);
    }

    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    [KnownType(typeof(AjaxDictionary<string>))]
    public class MarkupConversation
    {
        [DataMember(Name = "data", Order = 0)]
        public AjaxDictionary<string> data = new AjaxDictionary<string>();
    }

    /// <summary>
    /// Bounding box in the same unit as the mark's points; LineMark rounds each value with
    /// Convert.ToInt32 when writing.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class MarkBounds
    {
        [DataMember(Name = "x", Order = 0)]
        public double x;

        [DataMember(Name = "y", Order = 1)]
        public double y;

        [DataMember(Name = "width", Order = 2)]
        public double width;

        [DataMember(Name = "height", Order = 3)]
        public double height;
    }

    /// <summary>
    /// Stays at 0 by 0 for marks built by the Mark constructor.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class MarkupPageData
    {
        [DataMember(Name = "width", Order = 0)]
        public int width;

        [DataMember(Name = "height", Order = 1)]
        public int height;
    }

    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class MarkupPoint
    {
        [DataMember(Name = "x", Order = 0)]
        public double x { get; set; }

        [DataMember(Name = "y", Order = 1)]
        public double y { get; set; }
    }

    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class LineMark : Mark
    {
        internal LineMark()
            : base(ART.XML.ImGearARTMarkupValues.LineZoneType)
        {
        }

        /// <summary>
        /// Reads a LINE server object. CreateMark calls this only for ItemElementName LINE, because
        /// the cast below throws for any other item type. Points needs at least two entries: index
        /// 0 is the start and index 1 is the end.
        /// </summary>
        internal LineMark(ART.XML.ImGearARTMarkObjectXML mark_xml, int page_number)
            : base(ART.XML.ImGearARTMarkupValues.LineZoneType, page_number, mark_xml)
        {
            ART.XML.ImGearARTLineXML lineXmlMark = (ART.XML.ImGearARTLineXML)mark_xml.Item;

            this.ProcessUserDictionary(mark_xml, lineXmlMark.Mark);

            opacity = (byte)lineXmlMark.Opacity;

            // With no head, the default openArrow stays; any head type other than
            // ArtFileMarkupHeadArrow also maps to openArrow.
            if (lineXmlMark.EndHead != null)
            {
                endHeadType = lineXmlMark.EndHead.Type == (int)ART.XML.ImGearARTXMLheadType.ArtFileMarkupHeadArrow
                    ? "closedArrow"
                    : "openArrow";
            }

            startPoint.x = lineXmlMark.Points[0].X;
            startPoint.y = lineXmlMark.Points[0].Y;
            endPoint.x = lineXmlMark.Points[1].X;
            endPoint.y = lineXmlMark.Points[1].Y;

            if (lineXmlMark.Bounds != null)
            {
                // Without server Bounds the rectangle stays null, and GetXmlMark derives it from
                // the points.
                this.rectangle = new MarkBounds
                {
                    x = lineXmlMark.Bounds.X,
                    y = lineXmlMark.Bounds.Y,
                    width = lineXmlMark.Bounds.Width,
                    height = lineXmlMark.Bounds.Height
                };
            }

            if (lineXmlMark.Line != null)
            {
                thickness = lineXmlMark.Line.Width;

                if (lineXmlMark.Line.Color != null)
                {
                    ART.XML.ImGearARTXMLrgb serverColor = lineXmlMark.Line.Color;

                    // Colour becomes #RRGGBB hex; for example, red 255, green 0, blue 128 gives
                    // #FF0080. With no server colour, the default #0000FF stays.
                    this.color = string.Format("#{0:X2}{1:X2}{2:X2}", serverColor.Red, serverColor.Green,
                        serverColor.Blue);
                }
            }
        }

        /// <summary>
        /// Must be # followed by six hex digits, because GetXmlMark parses characters 1–2, 3–4 and
        /// 5–6.
        /// </summary>
        [DataMember(Order = 0)]
        public string color = "#0000FF";

        [DataMember(Order = 1)]
        public int thickness;

        [DataMember(Order = 2)]
        public MarkupPoint startPoint = new MarkupPoint();

        [DataMember(Order = 3)]
        public MarkupPoint endPoint = new MarkupPoint();

        /// <summary>
        /// Only closedArrow changes the server object; any other value leaves EndHead as the
        /// snapshot or the fresh object has it.
        /// </summary>
        [DataMember(Order = 4)]
        public string endHeadType = "openArrow";

        protected internal override ART.XML.ImGearARTMarkObjectXML GetXmlMark(ART.XML.ImGearARTMarkObjectXML mark)
        {
            // A snapshot that held a line object is reused. Otherwise, with no snapshot or a
            // different item type, a new line with empty bounds, line and colour is made so the
            // writes below have somewhere to go.
            ART.XML.ImGearARTLineXML lineXmlMark = mark.Item as ART.XML.ImGearARTLineXML;

            if (lineXmlMark == null)
            {
                mark.ItemElementName = ART.XML.ItemChoiceType.LINE;
                mark.Item = lineXmlMark = new ART.XML.ImGearARTLineXML()
                {
                    Bounds = new ART.XML.ImGearARTXMLrect(),
                    Line = new ART.XML.ImGearARTXMLline()
                    {
                        Color = new ART.XML.ImGearARTXMLrgb()
                    }
                };
            }

            // A restored snapshot may lack Mark, which carries the type and the user data.
            if (lineXmlMark.Mark == null)
            {
                lineXmlMark.Mark = new ART.XML.ImGearARTMarkXML();
            }

            lineXmlMark.Mark.Type = ART.XML.ImGearARTMarkObjectTypeXML.LineMarkType;

            // Replaces the user data with the current data, which by now includes Uid from
            // GetServerMarkXml.
            lineXmlMark.Mark.UserDataAttributes = AjaxDictionary<string>.GetUserDataAttributes(this.data);

            // Both points are always rebuilt. Convert.ToInt32 rounds halves to even, so 2.5
            // becomes 2 and 3.5 becomes 4.
            lineXmlMark.Points = new ART.XML.ImGearARTXMLpoint[] { new ART.XML.ImGearARTXMLpoint(), new ART.XML.ImGearARTXMLpoint() };

            //- Points
            lineXmlMark.Points[0].X = Convert.ToInt32(startPoint.x);
            lineXmlMark.Points[0].Y = Convert.ToInt32(startPoint.y);
            lineXmlMark.Points[1].X = Convert.ToInt32(endPoint.x);
            lineXmlMark.Points[1].Y = Convert.ToInt32(endPoint.y);

            //- Lines
            lineXmlMark.Opacity = (byte)this.opacity;

            // Derived from the rounded points when missing: for example, (10,40) and (30,5) give x
            // 10, y 5, width 20, height 35. The result is stored on the mark itself.
            if (this.rectangle == null)
            {
                this.rectangle = new MarkBounds();
                this.rectangle.x = Math.Min(lineXmlMark.Points[0].X, lineXmlMark.Points[1].X);
                this.rectangle.y = Math.Min(lineXmlMark.Points[0].Y, lineXmlMark.Points[1].Y);
                this.rectangle.width = Math.Max(lineXmlMark.Points[0].X, lineXmlMark.Points[1].X) - this.rectangle.x;
                this.rectangle.height = Math.Max(lineXmlMark.Points[0].Y, lineXmlMark.Points[1].Y) - this.rectangle.y;
            }

            // A reused snapshot without Bounds or Line keeps them absent; only parts that already
            // exist are written.
            if (lineXmlMark.Bounds != null)
            {
                lineXmlMark.Bounds.X = Convert.ToInt32(this.rectangle.x);
                lineXmlMark.Bounds.Y = Convert.ToInt32(this.rectangle.y);
                lineXmlMark.Bounds.Width = Convert.ToInt32(this.rectangle.width);
                lineXmlMark.Bounds.Height = Convert.ToInt32(this.rectangle.height);
            }

            if (lineXmlMark.Line != null)
            {
                lineXmlMark.Line.Width = thickness;

                if (lineXmlMark.Line.Color != null)
                {
                    ART.XML.ImGearARTXMLrgb serverColor = lineXmlMark.Line.Color;

                    // For example, #FF0080 parses as FF to 255, 00 to 0 and 80 to 128.
                    serverColor.Red = Convert.ToByte(color.Substring(1, 2), 16);
                    serverColor.Green = Convert.ToByte(color.Substring(3, 2), 16);
                    serverColor.Blue = Convert.ToByte(color.Substring(5, 2), 16);
                }
            }

            if (this.endHeadType == "closedArrow")
            {
                lineXmlMark.EndHead = new ART.XML.ImGearARTXMLhead();

                lineXmlMark.EndHead.Type = (int)ART.XML.ImGearARTXMLheadType.ArtFileMarkupHeadArrow;
            }

            return mark;
        }
    }

    /// <summary>
    /// The KnownType entries let the data-contract serializers accept each listed subclass inside
    /// marks, which is typed as the abstract Mark.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LineMark))]
    [KnownType(typeof(PolylineMark))]
    [KnownType(typeof(RectangleMark))]
    [KnownType(typeof(EllipseMark))]
    [KnownType(typeof(TextMark))]
    [KnownType(typeof(PolygonMark))]
    [KnownType(typeof(AjaxDictionary<string>))]
    public class MarkupLayer
    {
        /// <summary>
        /// Taken from the first server group that has objects and a non-empty name; written back as
        /// the group name, or Layer when empty.
        /// </summary>
        [DataMember(Order = 0)]
        public string name = "";

        [DataMember(Order = 1)]
        public List<string> comments = new List<string>();

        [DataMember(Order = 2)]
        public AjaxDictionary<string> data = new AjaxDictionary<string>();

        [DataMember(Order = 3)]
        public List<Mark> marks = new List<Mark>();

        /// <summary>
        /// Empty layer for code that fills marks itself.
        /// </summary>
        internal MarkupLayer() {}

        /// <summary>
        /// Builds one flat marks list covering all pages, with each mark's pageNumber recording its
        /// page.
        /// </summary>
        internal MarkupLayer(ART.XML.ImGearARTDocumentXML xmlDocServer)
        {
            // When global::A.FFE.J() returns false, the constructor stops here and the layer stays
            // with no marks.
            if (!global::A.FFE.J())
            {
                return;
            }

            if (xmlDocServer != null && xmlDocServer.ARTPage != null)
            {
                for (int pageIndex = 0; pageIndex < xmlDocServer.ARTPage.Length; pageIndex++)
                {
                    ART.XML.ImGearARTPageXML xmlPageServer = xmlDocServer.ARTPage[pageIndex];

                    // ZOrder is a semicolon-separated list of object IDs; blank pieces are dropped
                    // and int.Parse throws on non-numeric ones. zOrderDict maps ID to position:
                    // for example, 3;0;7; gives {3:0, 0:1, 7:2}. A repeated ID makes ToDictionary
                    // throw.
                    var zOrderList = xmlPageServer.ZOrder.Split(';').Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => int.Parse(a)).ToArray();

                    var zOrderDict = Enumerable.Range(0, zOrderList.Length).Select(a => new KeyValuePair<int, int>(zOrderList[a], a)).ToDictionary(a => a.Key, a => a.Value);

                    // Maps a position to the first object found with that position; otherLines
                    // collects objects whose ID is not in ZOrder or whose position is already
                    // taken.
                    Dictionary<int, ART.XML.ImGearARTMarkObjectXML> clMarksDict = new Dictionary<int, ART.XML.ImGearARTMarkObjectXML>();

                    List<ART.XML.ImGearARTMarkObjectXML> otherLines = new List<ART.XML.ImGearARTMarkObjectXML>();

                    foreach(var grp in xmlPageServer.ARTGroup)
                    {
                        if (grp.Objects != null)
                        {
                            if(string.IsNullOrEmpty(this.name))
                            {
                                if(!string.IsNullOrEmpty(grp.Name))
                                    this.name = grp.Name;
                            }
                            foreach(var line in grp.Objects)
                            {
                                if(line != null)
                                {
                                    if (zOrderDict.ContainsKey(line.ID))
                                    {
                                        if (!clMarksDict.ContainsKey(zOrderDict[line.ID]))
                                        {
                                            clMarksDict[zOrderDict[line.ID]] = line;
                                        }
                                        else
                                        {
                                            otherLines.Add(line);
                                        }
                                    }
                                    else
                                    {
                                        otherLines.Add(line);
                                    }
                                }
                            }
                        }
                    }

                    // Objects listed in ZOrder come first, in position order, followed by the rest
                    // in the order they were met across groups.
                    var lines = clMarksDict.OrderBy(a => a.Key).Select(a => a.Value).ToList();

                    lines.AddRange(otherLines);

                    foreach (ART.XML.ImGearARTMarkObjectXML mark in lines)
                    {
                        // Unsupported item types give null and are skipped.
                        Mark localMark = this.CreateMark(mark, pageIndex + 1);

                        if (localMark != null)
                        {
                            // A mark whose user data had no Uid gets a new GUID, so every added
                            // mark has a uid.
                            if (localMark.uid == null)
                                localMark.uid = Guid.NewGuid().ToString();
                            marks.Add(localMark);
                        }
                    }
                }
            }
        }

        internal static readonly DataContractJsonSerializer _dataContractJsonSerializer = new DataContractJsonSerializer(typeof(MarkupLayer));

        /// <summary>
        /// Export and any unlisted type fall to default and return null. The ELLIPSE case after
        /// default still matches, since case order does not matter in a switch.
        /// </summary>
        private Mark CreateMark(ART.XML.ImGearARTMarkObjectXML serverMark, int pageNumber)
        {
            switch (serverMark.ItemElementName)
            {
                case ART.XML.ItemChoiceType.LINE:
                    return new LineMark(serverMark, pageNumber);
                case ART.XML.ItemChoiceType.POLYGON:
                    return new PolygonMark(serverMark, pageNumber);
                case ART.XML.ItemChoiceType.POLYLINE:
                    return new PolylineMark(serverMark, pageNumber);
                case ART.XML.ItemChoiceType.RECTANGLE:
                    return new RectangleMark(serverMark, pageNumber);
                case ART.XML.ItemChoiceType.TEXT:
                    return new TextMark(serverMark, pageNumber);
                case ART.XML.ItemChoiceType.Export:
                default:
                    break;
                case ART.XML.ItemChoiceType.ELLIPSE:
                    return new EllipseMark(serverMark, pageNumber);
            }

            return null;
        }

        /// <summary>
        /// Groups marks by page, converts each one, and builds one ART page per page that has
        /// marks.
        /// </summary>
        internal ART.XML.ImGearARTDocumentXML CreateServerArtDocumentXml()
        {
            Dictionary<int, List<ART.XML.ImGearARTMarkObjectXML>> pagesMark =
                    new Dictionary<int, List<ART.XML.ImGearARTMarkObjectXML>>();

            int pagesCount = 0;

            foreach (Mark mark in this.marks)
            {
                List<ART.XML.ImGearARTMarkObjectXML> pageMark;

                // The key is the zero-based page index, pageNumber - 1.
                if (!pagesMark.TryGetValue(mark.pageNumber - 1, out pageMark))
                {
                    {
                        pageMark = new List<ART.XML.ImGearARTMarkObjectXML>();

                        pagesMark[mark.pageNumber - 1] = pageMark;
                    }
                }

                // The array length is the highest pageNumber seen, so a page with no marks keeps a
                // null slot in ARTPage.
                pagesCount = Math.Max(pagesCount, mark.pageNumber);

                ART.XML.ImGearARTMarkObjectXML serverMark = mark.GetServerMarkXml();

                // IDs count from 0 within each page, following marks list order.
                serverMark.ID = pageMark.Count;

                pageMark.Add(serverMark);
            }

            ART.XML.ImGearARTDocumentXML imGearDoc = new ART.XML.ImGearARTDocumentXML();

            imGearDoc.ARTPage = new ART.XML.ImGearARTPageXML[pagesCount];

            foreach (var pageAndMark in pagesMark)
            {
                // ZOrder lists those IDs in order (three marks give 0;1;2;), so reading the
                // document back keeps the same order. Each page gets a single group holding all
                // its marks.
                imGearDoc.ARTPage[pageAndMark.Key] =
                    new ART.XML.ImGearARTPageXML
                    {
                        AspectKind = ART.XML.AspectKindXML.ArtFileAspectFit,
                        Orientation = ART.XML.OrientationXML.ArtFileOrientationTop,
                        ZOrder = string.Join("", Enumerable.Range(0, pageAndMark.Value.Count).Select(a => a.ToString() + ";")),
                        ARTGroup = new ART.XML.ImGearARTGroupXML[]{
                            new ART.XML.ImGearARTGroupXML()
                            {
                                Name = string.IsNullOrEmpty(this.name)?"Layer":this.name,
                                Objects = pageAndMark.Value.ToArray()
                            } }
                    };
            }
            return imGearDoc;
        }

        internal Stream GetArtXmlStream()
        {
            return MarkupLayer.ConvertDocToStream(CreateServerArtDocumentXml());
        }

        /// <summary>
        /// Writes the layer as JSON, including each subclass's fields and the data dictionaries.
        /// </summary>
        internal Stream ToJsonStream()
        {
            using (MemoryStream jsonStream = new MemoryStream())
            {
                _dataContractJsonSerializer.WriteObject(jsonStream, this);

                return jsonStream.ToProcessedMemoryStream();
            }
        }

        /// <summary>
        /// Returns null when CanDeserialize on global::A.EFE.C rejects the reader; the MarkupLayer
        /// constructor treats a null document as having no marks.
        /// </summary>
        internal static ART.XML.ImGearARTDocumentXML StreamToArtDocumentXmlServer(Stream xmlStream)
        {
            ART.XML.ImGearARTDocumentXML imGearDoc = null;

            using(MemoryStream ms = xmlStream.ToProcessedMemoryStream())
            using (XmlReader reader = XmlReader.Create(ms))
            {
                if (global::A.EFE.C.CanDeserialize(reader))
                {
                    imGearDoc = global::A.EFE.C.Deserialize(reader) as ART.XML.ImGearARTDocumentXML;
                }
            }

            return imGearDoc;
        }

        internal static MarkupLayer StreamToMarkupLayer(Stream xmlStream)
        {
            return new MarkupLayer(MarkupLayer.StreamToArtDocumentXmlServer(xmlStream));
        }

        /// <summary>
        /// Output is indented only when the app setting watermark.formatOutput is true in any
        /// letter case; a missing or different value gives compact XML.
        /// </summary>
        internal static Stream ConvertDocToStream(ART.XML.ImGearARTDocumentXML imGearDoc)
        {
            const string JYOUTPUTXML_CONFIGURATION_KEY_NAME = "watermark.formatOutput";

            string formatOutput = ConfigurationManager.AppSettings[JYOUTPUTXML_CONFIGURATION_KEY_NAME];

            bool formatOutputVal = !string.IsNullOrEmpty(formatOutput) && formatOutput.ToLower() == "true";

            using (MemoryStream memStream = new MemoryStream())
            {
                using (XmlWriter writer = formatOutputVal
                    ? XmlWriter.Create(memStream, new XmlWriterSettings() { Indent = true })
                    : XmlWriter.Create(memStream))
                {
                    global::A.EFE.C.Serialize(writer, imGearDoc);

                    return memStream.ToProcessedMemoryStream();
                }
            }
        }
    }

    /// <summary>
    /// Implements ISerializable, so data-contract serializers write each entry as a member named by
    /// its key rather than as a list of key/value pairs.
    /// </summary>
    [Serializable]
    public class AjaxDictionary<TValue> : ISerializable
    {
        internal AjaxDictionary()
        {
            this.Dictionary = new Dictionary<string, TValue>();
        }

        /// <summary>
        /// Deserialization constructor: copies every entry and casts each value to TValue, which
        /// throws InvalidCastException on a mismatched type.
        /// </summary>
        public AjaxDictionary(SerializationInfo info, StreamingContext context)
        {
            this.Dictionary = new Dictionary<string, TValue>();

            SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();

            while (infoEnumerator.MoveNext())
            {
                SerializationEntry infoEnumEntry = infoEnumerator.Current;

                this.Dictionary[infoEnumEntry.Name] = (TValue)infoEnumEntry.Value;
            }
        }

        [IgnoreDataMember]
        public Dictionary<string, TValue> Dictionary { get; private set; }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key; the setter adds or overwrites.
        /// </summary>
        public TValue this[string key] { get { return this.Dictionary[key]; } set { this.Dictionary[key] = value; } }

        /// <summary>
        /// Throws ArgumentException on a duplicate key, unlike the indexer.
        /// </summary>
        public void Add(string key, TValue value)
        {
            this.Dictionary.Add(key, value);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (KeyValuePair<string, TValue> kvp in this.Dictionary)
            {
                info.AddValue(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Does nothing if either argument is null. Entries not in the server list are kept, and a
        /// later duplicate key overwrites an earlier one.
        /// </summary>
        internal static void SetUserProperties(AjaxDictionary<string> clDictionary, ART.XML.ImGearARTUserDataDictionaryItemXML[] serverDictionary)
        {
            if (clDictionary != null)
            {
                if (serverDictionary != null)
                {
                    foreach (ART.XML.ImGearARTUserDataDictionaryItemXML serverItem in serverDictionary)
                    {
                        clDictionary.Dictionary[serverItem.Key] = serverItem.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Turns every entry into a server user-data item, in dictionary enumeration order; an
        /// empty dictionary gives an empty array.
        /// </summary>
        internal static ART.XML.ImGearARTUserDataDictionaryItemXML[] GetUserDataAttributes(AjaxDictionary<string> userAttributes)
        {
            return userAttributes.Dictionary.Cast<KeyValuePair<string,string>>().Select(a => new ART.XML.ImGearARTUserDataDictionaryItemXML
            {
                Key = a.Key,
                Value = a.Value
            }).ToArray();
        }
    }
}
