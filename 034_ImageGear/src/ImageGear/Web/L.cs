/*
 * Declares serializable data shapes for annotation marks and image attributes. The annotation
 * classes hold AnnotationMark members or lists, and their KnownType attributes let the data
 * contract serializer accept the listed derived mark types in those members. ImageAttributes holds
 * basic image metrics, with a default constructor and a constructor that parses strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace ImageGear.Web
{
    /// <summary>
    /// Unlike the list-holding classes below, this class also lists AnnotationMark itself as a
    /// known type.
    /// </summary>
    [KnownType(typeof(TextMark))]
    [DataContract(Namespace = "ImageGear.Web")]
    [KnownType(typeof(RectangleMark))]
    [KnownType(typeof(EllipseMark))]
    [KnownType(typeof(LineMark))]
    [KnownType(typeof(PolyLineMark))]
    [KnownType(typeof(AnnotationMark))]
    [KnownType(typeof(PolygonMark))]
    public class SingleAnnotationMark
    {
        [DataMember]
        public AnnotationMark m;
    }

    [KnownType(typeof(PolygonMark))]
    [DataContract(Namespace = "ImageGear.Web")]
    [KnownType(typeof(RectangleMark))]
    [KnownType(typeof(TextMark))]
    [KnownType(typeof(LineMark))]
    [KnownType(typeof(EllipseMark))]
    [KnownType(typeof(PolyLineMark))]
    public class AnnotationArtPage
    {
        [DataMember]
        public System.Collections.Generic.List<AnnotationMark> m;
    }

    [DataContract(Namespace = "ImageGear.Web")]
    [KnownType(typeof(PolyLineMark))]
    [KnownType(typeof(TextMark))]
    [KnownType(typeof(RectangleMark))]
    [KnownType(typeof(LineMark))]
    [KnownType(typeof(EllipseMark))]
    [KnownType(typeof(PolygonMark))]
    public class AnnotationArtPageAdded
    {
        [DataMember]
        public System.Collections.Generic.List<AnnotationMark> a;
    }

    [KnownType(typeof(RectangleMark))]
    [KnownType(typeof(EllipseMark))]
    [KnownType(typeof(PolygonMark))]
    [KnownType(typeof(LineMark))]
    [KnownType(typeof(PolyLineMark))]
    [KnownType(typeof(TextMark))]
    [DataContract(Namespace = "ImageGear.Web")]
    public class AnnotationArtEdits
    {
        [DataMember]
        public System.Collections.Generic.List<AnnotationMark> a;
        [DataMember]
        public System.Collections.Generic.List<AnnotationMark> m;
        [DataMember]
        public System.Collections.Generic.List<AnnotationMark> d;
    }

    /// <summary>
    /// Marked both DataContract and Serializable, so it can be used by the data contract serializer
    /// and by formatters that rely on the Serializable attribute.
    /// </summary>
    [DataContract, Serializable]
    public class ImageAttributes
    {
        [DataMember]
        public long imageWidth;
        [DataMember]
        public long imageHeight;
        [DataMember]
        public double imageXResolution;
        [DataMember]
        public double imageYResolution;
        [DataMember]
        public int imageBitDepth;
        [DataMember]
        public long fileImageCount;
        [DataMember]
        public String contentType;
        [DataMember]
        public bool isRaster;
        [DataMember]
        public long pageCount;
        /// <summary>
        /// Simple constructor
        /// </summary>
        public ImageAttributes()
        {
            // Starts every numeric metric at zero, contentType at an empty string and isRaster at
            // false.
            imageWidth = 0;
            imageHeight = 0;
            imageXResolution = 0.0d;
            imageYResolution = 0.0d;
            imageBitDepth = 0;
            fileImageCount = 0;
            contentType = "";
            isRaster = false;
            pageCount = 0;
        }

        /// <summary>
        /// Constructor that parses the attribute values from strings
        /// </summary>
        public ImageAttributes(string imageWidth, String imageHeight,
             String imageXResolution, String imageYResolution, String imageBitDepth,
             String fileImageCount, String igContentType, String isRaster, String pageCount)
        {
            // When the text is null or not a number, TryParse writes zero into the field; for
            // example, "abc" gives 0 and "600" gives 600. Boolean.TryParse likewise leaves false
            // on failure.
            Int64.TryParse(imageWidth, out this.imageWidth);
            Boolean done = Int64.TryParse(imageHeight, out this.imageHeight);
            // The resolutions are parsed by ImGearService.Parse_Double, with 72 passed as its
            // second argument.
            this.imageXResolution = ImGearService.Parse_Double(imageXResolution, 72d);
            this.imageYResolution = ImGearService.Parse_Double(imageYResolution, 72d);
            done = int.TryParse(imageBitDepth, out this.imageBitDepth);
            done = Int64.TryParse(fileImageCount, out this.fileImageCount);
            // The value is copied as given, so a null argument leaves contentType null, unlike the
            // empty string set by the default constructor.
            this.contentType = igContentType;
            done = Boolean.TryParse(isRaster, out this.isRaster);
            done = Int64.TryParse(pageCount, out this.pageCount);
        }

    } // imageAttributes
} // ImageGear.Web
