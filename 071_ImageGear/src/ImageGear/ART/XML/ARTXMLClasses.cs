/*
 * Defines the data shapes that System.Xml.Serialization.XmlSerializer maps to and from annotation
 * XML: a document of pages, each mark wrapped in an ARTObject element whose child element name
 * tells which shape class it holds, plus standalone records for add, remove, change, move and
 * rotate history actions. Every type is a plain class of public fields with no behaviour, so the
 * attributes alone decide the XML. Field declaration order sets the order of written elements,
 * DefaultValue attributes decide which fields are left out on write, and IsNullable decides
 * whether a null is written as an xsi:nil element or omitted. The shape classes reuse small
 * building blocks: the common mark header, line, colour, point, font and thickness records. All
 * types share one XML namespace, so renaming a field, an element name or the namespace changes the
 * XML, and existing documents then no longer fill that field.
 */
namespace ImageGear.ART.XML
{
    /// <summary>
    /// Popup text mark. Mark and Bounds come from initializers, so a newly built instance never has
    /// them null; on read, XmlSerializer runs the initializers first and replaces a field only when
    /// its element is present.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPopupTextXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        /// <summary>
        /// DefaultValue and the initializer agree at 255: XmlSerializer skips Opacity when it
        /// equals 255, and on read the missing element leaves the initializer's 255, so the value
        /// round-trips. If the two ever differed, a value equal to the attribute would be dropped
        /// on write and come back as the initializer's value instead.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
        
        public ImGearARTXMLline Border = new ImGearARTXMLline();

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Orientation = 1;
        
        /// <summary>
        /// Here -1 is the omitted value; the initializer must stay at -1 as well, or a stored -1
        /// would read back as something else.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int TextOpacity = -1;
        
        /// <summary>
        /// No initializer is needed for zero defaults: an int field already starts at 0, matching
        /// the attribute, so 0 is never written and reads back as 0.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Alignment;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AnchorX;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AnchorY;
        
        /// <summary>
        /// IsNullable makes a null colour write as an element marked xsi:nil instead of being left
        /// out; on read, both a nil element and a missing one leave the field null, since it has no
        /// initializer.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int TextType;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb TextColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int TextTrimming;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool AutoSize;
        
        /// <summary>
        /// Padding and Font have no initializer and no IsNullable, so a null value is simply
        /// omitted, and readers must allow for null after deserialization; the text mark class
        /// further down creates its Padding up front instead.
        /// </summary>
        public ImGearARTXMLthickness Padding;
        
        public string Text;
        
        public ImGearARTXMLfont Font;
    }
    
    /// <summary>
    /// Header shared by every shape class through its Mark field, holding visibility, a numeric
    /// type and user data.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTMarkXML
    {
        /// <summary>
        /// Visible is written only when false; a missing element leaves the initializer's true.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Visible = true;
        
        /// <summary>
        /// Type has no DefaultValue, so it is written even when 0; the same holds for every
        /// value-type field in this file without the attribute.
        /// </summary>
        public int Type;
        
        public string UserData;
        
        /// <summary>
        /// XmlElement on an array flattens it: each entry is written as its own UserDataAttributes
        /// element directly inside the mark, with no wrapper, and a null or empty array writes
        /// nothing. Duplicate keys are not checked and are written as repeated items.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("UserDataAttributes")]
        public ImGearARTUserDataDictionaryItemXML[] UserDataAttributes;
        
        public string SecureObjectData;
        
        /// <summary>
        /// XmlIgnore keeps this object out of the XML in both directions, so after deserialization
        /// it is null whatever was held when the mark was written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object InternalData;
    }
    
    /// <summary>
    /// One key/value pair of user data; a null Key or Value is left out rather than written as an
    /// empty element.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTUserDataDictionaryItemXML
    {
        public string Key;
        
        public string Value;
    }
    
    /// <summary>
    /// Line style record reused for borders, lines and callouts. Width 1 is the omitted value, and
    /// Color has no IsNullable, so a null colour is omitted rather than written as nil.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLline
    {
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Width = 1;
        
        public int Style;
        
        public ImGearARTXMLrgb Color;
    }
    
    /// <summary>
    /// Colour as four bytes, each 0 to 255; a number outside that range in the XML makes
    /// deserialization fail. All four, Reserved included, are written every time because none
    /// carries DefaultValue.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLrgb
    {
        public byte Red;
        
        public byte Green;
        
        public byte Blue;
        
        public byte Reserved;
    }
    
    /// <summary>
    /// Four int edges, each written every time; no range is enforced, so negative values pass
    /// through unchanged.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLthickness
    {
        public int Left;
        
        public int Top;
        
        public int Right;
        
        public int Bottom;
    }
    
    /// <summary>
    /// Name and Size are omitted when they equal Arial and 11, so an empty Font element reads back
    /// as Arial at size 11 with Style 0 and DisablePPM false.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLfont
    {
        [System.ComponentModel.DefaultValueAttribute("Arial")]
        public string Name = "Arial";
        
        /// <summary>
        /// The float default must compare equal to the initializer; 11F does, so a size of exactly
        /// 11 is not written, while 11.5 is.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(11F)]
        public float Size = 11F;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Style;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisablePPM;
    }
    
    /// <summary>
    /// Custom mark: only the common header, bounds and a free-form UserType string, omitted when
    /// null.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTCustomMarkXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        public string UserType;
    }
    
    /// <summary>
    /// Curve mark: a point list drawn with a line record, opacity, tension and cap style.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTCurveXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        /// <summary>
        /// A newly built object starts with two points at (0,0). When written, each point becomes a
        /// separate Points element with no wrapper, so a three-point curve writes three Points
        /// siblings in array order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};
        
        public ImGearARTXMLline Line = new ImGearARTXMLline();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
        
        /// <summary>
        /// Only exactly 0.6F is left out; a tension of 0.5 is written.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0.6F)]
        public float Tension = 0.6F;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;
    }
    
    /// <summary>
    /// Integer X and Y, both written every time; no coordinate range is enforced here.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLpoint
    {
        public int X;
        
        public int Y;
    }
    
    /// <summary>
    /// Point mark: one location plus an optional colour written as nil when null; Width 1 and
    /// Opacity 255 are the omitted values.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPointXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLpoint Point = new ImGearARTXMLpoint();
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb Color;
        
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Width = 1;
        
        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
    }

    /// <summary>
    /// Byte payload split into chunks: each inner array is written as its own base64 DataPart
    /// element, and on read the chunks land in the outer array in document order, so chunk order in
    /// the XML is the array order.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearBigByteArrayPage
    {
        [System.Xml.Serialization.XmlElementAttribute("DataPart")]
        public byte[][] DataPart;
    }
    
    /// <summary>
    /// Image mark. Pixel bytes can be carried inline in Data or in chunks in PagedData; both are
    /// optional here and nothing in this class requires exactly one to be set.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTImageXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Orientation = 1;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int FitMode;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AlignmentH;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AlignmentV;
        
        /// <summary>
        /// AspectRatio is a double compared with the default 1, so only exactly 1.0 is omitted.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(1)]
        public double AspectRatio = 1;
        
        /// <summary>
        /// FileName, TransparentColor and Border have no initializer or IsNullable, so each is
        /// omitted when null and stays null after reading a document without it.
        /// </summary>
        public string FileName;
        
        public ImGearARTXMLrgb TransparentColor;
        
        /// <summary>
        /// A byte array is written as base64 text in one Data element; a null array writes no
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Data")]
        public byte[] Data;
        
        [System.Xml.Serialization.XmlElementAttribute("PagedData")]
        public ImGearBigByteArrayPage PagedData;
        
        public ImGearARTXMLline Border;
    }
    
    /// <summary>
    /// Rich text mark; its content is the RTF byte array rather than a string, written base64 in
    /// one RTF element.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTRichTextXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Orientation = 1;
        
        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.Xml.Serialization.XmlElementAttribute("RTF")]
        public byte[] RTF;

        /// <summary>
        /// Border is created up front, so it is written even at its defaults, as a Border element
        /// holding at least Style, which has no DefaultValue.
        /// </summary>
        public ImGearARTXMLline Border = new ImGearARTXMLline();
    }
    
    /// <summary>
    /// Hot spot mark: bounds with opacity and an optional fill colour written as nil when null.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTHotSpotXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
    }
    
    /// <summary>
    /// Multi-point ruler. Its fields match the ruler class below plus JoinStyle, with the same
    /// defaults; the four aspect fields form X and Y numerator/denominator pairs starting at 1/1.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPolyRulerXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};

        public ImGearARTXMLline Line = new ImGearARTXMLline();

        /// <summary>
        /// Each aspect value is omitted at 1; a stored 0 is written and read back as 0, since
        /// nothing here rejects it.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorY = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorY = 1;

        /// <summary>
        /// Start and end line lengths both default to 20 and are omitted at 20.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(20)]
        public int StartLineLength = 20;

        [System.ComponentModel.DefaultValueAttribute(20)]
        public int EndLineLength = 20;

        public ImGearARTXMLfont Font;

        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Precision = 1;

        /// <summary>
        /// An empty label is not written and reads back as empty. A null label is also omitted, and
        /// reads back as the empty string because the initializer supplies it, so null does not
        /// round-trip.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Label = "";

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsLabelVisible = true;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int JoinStyle;
    }

    /// <summary>
    /// Two-point ruler with the same layout and defaults as the multi-point ruler above, minus
    /// JoinStyle.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTRulerXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};

        public ImGearARTXMLline Line = new ImGearARTXMLline();

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorY = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorY = 1;

        [System.ComponentModel.DefaultValueAttribute(20)]
        public int StartLineLength = 20;

        [System.ComponentModel.DefaultValueAttribute(20)]
        public int EndLineLength = 20;
        
        public ImGearARTXMLfont Font;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;
        
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Precision = 1;
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Label = "";
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsLabelVisible = true;
    }
    
    /// <summary>
    /// Protractor mark: points, line, aspect pairs, font and label flag like the rulers, but with
    /// an arc radius and no line lengths or label text.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTProtractorXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};

        public ImGearARTXMLline Line = new ImGearARTXMLline();

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorX = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectNumeratorY = 1;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AspectDenominatorY = 1;

        /// <summary>
        /// ArcRadisus is omitted at 0; the XML element uses this exact spelling, so renaming the
        /// field changes the element name and older documents stop filling it.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int ArcRadisus;

        public ImGearARTXMLfont Font;

        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Precision = 1;

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsLabelVisible = true;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int JoinStyle;
    }
    
    /// <summary>
    /// Method number plus Password bytes; Password is written as base64 text in a Password element
    /// and omitted when null, and Method is omitted at 0.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLencryption
    {
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Method;
        
        [System.Xml.Serialization.XmlElementAttribute("Password")]
        public byte[] Password;
    }
    
    /// <summary>
    /// Encryption mark; Data has no initializer, so nothing is written for it until a record is
    /// assigned, and it is null after reading a document without it.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTEncryptionXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        public ImGearARTXMLencryption Data;
    }
    
    /// <summary>
    /// Audio mark: header, bounds and a file name string; no audio bytes travel in this class.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTAudioXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
        
        public string FileName;
    }
    
    /// <summary>
    /// Button mark: fill and text colours written as nil when null, plus text and font, both
    /// omitted when null.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTButtonXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb TextColor;
        
        public string Text;
        
        public ImGearARTXMLfont Font;
    }
    
    /// <summary>
    /// Callout record: a type number, an X/Y position and an optional line style. None of the ints
    /// has a DefaultValue, so all three are always written.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLcallout
    {
        public int Type;
        
        public int X;
        
        public int Y;
        
        public ImGearARTXMLline Line;
    }
    
    /// <summary>
    /// Pin record; a null Color is written as nil, and Alignment is omitted at 0.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLpin
    {
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb Color;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Alignment;
    }
    
    /// <summary>
    /// Full text mark. Padding, Pin and Callout come from initializers, so a newly built text mark
    /// writes all three even at defaults: Padding writes four zero edges, Callout writes Type, X
    /// and Y as 0, and Pin writes only a nil Color.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTTextXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Border = new ImGearARTXMLline();

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Orientation = 1;

        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int TextOpacity = -1;
        
        public ImGearARTXMLthickness Padding = new ImGearARTXMLthickness();

        public ImGearARTXMLpin Pin = new ImGearARTXMLpin();

        public ImGearARTXMLcallout Callout = new ImGearARTXMLcallout();

        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Alignment;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int TextType;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb TextColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int TextTrimming;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool AutoSize;
        
        /// <summary>
        /// BorderShading has no DefaultValue, so it is always written, even as 0, unlike the
        /// zero-default fields around it.
        /// </summary>
        public byte BorderShading;
        
        public string Text;
        
        public ImGearARTXMLfont Font;
    }
    
    /// <summary>
    /// Polygon mark; its points are flattened into repeated Points elements like the curve and line
    /// classes, starting as two points at (0,0).
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPolygonXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Border = new ImGearARTXMLline();

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        /// <summary>
        /// FillRule 0 and IsHighlighter false are the omitted values here.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int FillRule;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsHighlighter;
    }
    
    /// <summary>
    /// Ellipse mark; the mark object lists this class under both RESERVED and ELLIPSE, so either
    /// element name reads into it.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTEllipseXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Border = new ImGearARTXMLline();
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsHighlighter;
    }
    
    /// <summary>
    /// Two-point line with a head record at each end. StartHead and EndHead are created up front,
    /// so both are always written, as empty elements when all their values sit at defaults.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTLineXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Line = new ImGearARTXMLline();

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};
        
        public ImGearARTXMLhead StartHead = new ImGearARTXMLhead();

        public ImGearARTXMLhead EndHead = new ImGearARTXMLhead();
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsHighlighter;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Closed;
    }
    
    /// <summary>
    /// Type 4, Angle 15 and Length 25 match their initializers. A head changed only to Angle 30
    /// writes just an Angle element, and reading it back restores Type 4 and Length 25.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLhead
    {
        [System.ComponentModel.DefaultValueAttribute(4)]
        public int Type = 4;
        
        [System.ComponentModel.DefaultValueAttribute(15)]
        public int Angle = 15;
        
        [System.ComponentModel.DefaultValueAttribute(25)]
        public int Length = 25;
    }
    
    /// <summary>
    /// Polyline mark: the line class's fields plus JoinStyle, with the same two-point start and
    /// default heads.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPolylineXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Line = new ImGearARTXMLline();

        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[] {
                new ImGearARTXMLpoint(),
                new ImGearARTXMLpoint()};

        public ImGearARTXMLhead StartHead = new ImGearARTXMLhead();

        public ImGearARTXMLhead EndHead = new ImGearARTXMLhead();
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int CapStyle;
        
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int JoinStyle;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsHighlighter;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Closed;
    }
    
    /// <summary>
    /// Rectangle mark: bounds, opacity, a border created up front, an optional nil-capable fill and
    /// a highlighter flag.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTRectangleXML
    {
        public ImGearARTMarkXML Mark = new ImGearARTMarkXML();

        public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();

        [System.ComponentModel.DefaultValueAttribute(255)]
        public int Opacity = 255;

        public ImGearARTXMLline Border = new ImGearARTXMLline();
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public ImGearARTXMLrgb FillColor;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsHighlighter;
    }

    /// <summary>
    /// Wrapper for one mark of any kind, and the ARTObject root when serialized alone;
    /// CoordinatesType and ID have no DefaultValue, so both are written even when 0.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTObject", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTMarkObjectXML
    {
        /// <summary>
        /// Item holds one shape, and its element name comes from ItemElementName, not from Item's
        /// type. This is needed because ImGearARTEllipseXML is listed under both RESERVED and
        /// ELLIPSE, so its type alone cannot pick a name. When writing, ItemElementName must name
        /// an element listed for Item's runtime type, or XmlSerializer rejects the object; when
        /// reading, both are set from the element found.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("POINT", typeof(ImGearARTPointXML))]
        [System.Xml.Serialization.XmlElementAttribute("POLYLINE", typeof(ImGearARTPolylineXML))]
        [System.Xml.Serialization.XmlElementAttribute("TEXT", typeof(ImGearARTTextXML))]
        [System.Xml.Serialization.XmlElementAttribute("LINE", typeof(ImGearARTLineXML))]
        [System.Xml.Serialization.XmlElementAttribute("PROTRACTOR", typeof(ImGearARTProtractorXML))]
        [System.Xml.Serialization.XmlElementAttribute("RECTANGLE", typeof(ImGearARTRectangleXML))]
        [System.Xml.Serialization.XmlElementAttribute("AUDIO", typeof(ImGearARTAudioXML))]
        [System.Xml.Serialization.XmlElementAttribute("POPUPTEXT", typeof(ImGearARTPopupTextXML))]
        [System.Xml.Serialization.XmlElementAttribute("RULER", typeof(ImGearARTRulerXML))]
        [System.Xml.Serialization.XmlElementAttribute("CURVE", typeof(ImGearARTCurveXML))]
        [System.Xml.Serialization.XmlElementAttribute("IMAGE", typeof(ImGearARTImageXML))]
        [System.Xml.Serialization.XmlElementAttribute("POLYRULER", typeof(ImGearARTPolyRulerXML))]
        [System.Xml.Serialization.XmlElementAttribute("CUSTOM", typeof(ImGearARTCustomMarkXML))]
        [System.Xml.Serialization.XmlElementAttribute("HOTSPOT", typeof(ImGearARTHotSpotXML))]
        [System.Xml.Serialization.XmlElementAttribute("ENCRYPTION", typeof(ImGearARTEncryptionXML))]
        [System.Xml.Serialization.XmlElementAttribute("RESERVED", typeof(ImGearARTEllipseXML))]
        [System.Xml.Serialization.XmlElementAttribute("BUTTON", typeof(ImGearARTButtonXML))]
        [System.Xml.Serialization.XmlElementAttribute("RICH_TEXT", typeof(ImGearARTRichTextXML))]
        [System.Xml.Serialization.XmlElementAttribute("POLYGON", typeof(ImGearARTPolygonXML))]
        [System.Xml.Serialization.XmlElementAttribute("ELLIPSE", typeof(ImGearARTEllipseXML))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item;
        
        /// <summary>
        /// XmlIgnore keeps the selector out of the XML; it only steers which element name Item
        /// uses.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName;

        public byte CoordinatesType;

        public int ID;
    }
    
    /// <summary>
    /// Named group of marks; each entry of Objects is written as its own Objects element carrying
    /// mark object content, and a null or empty array writes none.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTGroupXML
    {
        public string Name;
        
        public string Description;
        
        public string SecureObjectData;
        
        [System.Xml.Serialization.XmlElementAttribute("Objects")]
        public ImGearARTMarkObjectXML[] Objects;
    }
    
    /// <summary>
    /// Root of a stored annotation document: an ARTDocument element holding one ARTPage element per
    /// array entry, in order, with no wrapper. IsNullable on the root means a null document
    /// serializes as a nil ARTDocument element.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTDocument", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTDocumentXML
    {
        [System.Xml.Serialization.XmlElementAttribute("ARTPage")]
        public ImGearARTPageXML[] ARTPage;
    }

    /// <summary>
    /// History record for adding a mark: a record id string, the mark's ID, its group name and the
    /// whole mark object, serializable as its own root element. RecordGUID is a plain string, so no
    /// format is checked.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryAddMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTHistoryAddMarkActionXML
    {
        public string RecordGUID;
        
        public int MarkID;
        
        public string GroupName;
        
        public ImGearARTMarkObjectXML MarkObj;
    }
    
    /// <summary>
    /// Remove record with the same fields as the add record; only the root element name tells them
    /// apart, so a document must be read with the matching class.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryRemoveMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTHistoryRemoveMarkActionXML
    {
        public string RecordGUID;

        public int MarkID;
        
        public string GroupName;
        
        public ImGearARTMarkObjectXML MarkObj;
    }
    
    /// <summary>
    /// Change record: a property name plus old and new values, each wrapped as a typed property
    /// element.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTHistoryChangeMarkActionXML
    {
        public string RecordGUID;
        
        public int MarkID;
        
        public string PropertyName;
        
        public ImGearARTPropertyXML OldValue;
        
        public ImGearARTPropertyXML NewValue;
    }
    
    /// <summary>
    /// Each listed CLR type maps to one element name, so Item's runtime type alone picks the
    /// element and no choice field is needed. Item must be one of these types; a long, for example,
    /// cannot be written. On read, the element name fixes the boxed type: a SHORT element gives a
    /// boxed short, so unboxing it as int throws, and a value must be unboxed as its exact listed
    /// type.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTPropertyXML
    {
        [System.Xml.Serialization.XmlElementAttribute("POINT", typeof(ImGearARTXMLpoint))]
        [System.Xml.Serialization.XmlElementAttribute("FLOAT", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("PIN", typeof(ImGearARTXMLpin))]
        [System.Xml.Serialization.XmlElementAttribute("LINE", typeof(ImGearARTXMLline))]
        [System.Xml.Serialization.XmlElementAttribute("RECTANGLE", typeof(ImGearARTXMLrect))]
        [System.Xml.Serialization.XmlElementAttribute("SHORT", typeof(short))]
        [System.Xml.Serialization.XmlElementAttribute("STRING", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("INT", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("DOUBLE", typeof(double))]
        [System.Xml.Serialization.XmlElementAttribute("CALLOUT", typeof(ImGearARTXMLcallout))]
        [System.Xml.Serialization.XmlElementAttribute("RGB", typeof(ImGearARTXMLrgb))]
        [System.Xml.Serialization.XmlElementAttribute("RESOLUTION", typeof(ImGearARTXMLresolution))]
        [System.Xml.Serialization.XmlElementAttribute("BOOLEAN", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("FONT", typeof(ImGearARTXMLfont))]
        [System.Xml.Serialization.XmlElementAttribute("UNSIGNEDBYTE", typeof(byte))]
        [System.Xml.Serialization.XmlElementAttribute("ENCRYPTION", typeof(ImGearARTXMLencryption))]
        [System.Xml.Serialization.XmlElementAttribute("THICKNESS", typeof(ImGearARTXMLthickness))]
        public object Item;
    }
    
    /// <summary>
    /// Resolution as X and Y numerator/denominator pairs plus a Units number; all five are always
    /// written, and a denominator of 0 is stored as given.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLresolution
    {
        public int XDenominator;
        
        public int XNumerator;
        
        public int YDenominator;
        
        public int YNumerator;
        
        public int Units;
    }

    /// <summary>
    /// Move record: mark ID and integer offsets, all always written; a move of (5, -3) writes
    /// OffsetX 5 and OffsetY -3.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryMoveMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTHistoryMoveMarkActionXML
    {
        public string RecordGUID;
        
        public int MarkID;
        
        public int OffsetX;
        
        public int OffsetY;
    }
    
    /// <summary>
    /// Rotate record: mark ID, a centre point and an integer angle; Center has no initializer, so
    /// it is omitted until assigned and is null after reading a record without it.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryRotateMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
    public class ImGearARTHistoryRotateMarkActionXML
    {
        public string RecordGUID;
        
        public int MarkID;
        
        public ImGearARTXMLpoint Center;
        
        public int RotationAngle;
    }
}
