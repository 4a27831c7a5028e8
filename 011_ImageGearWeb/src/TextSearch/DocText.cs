using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Linq;

namespace ImageGear.Web.TextSearch
{
    /// <summary>
    /// Base abstract class for pages of text.
    /// </summary>
    [DataContract]
    public abstract class TextPageBase
    {
        private int m_nPageNumber = 0;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TextPageBase() { }

        /// <summary>
        /// Constructor initializing <c>PageNumber</c>.
        /// </summary>
        /// <param name="pageNumber"></param>
        public TextPageBase(int pageNumber)
        {
            // The default constructor leaves PageNumber at 0, so a page built that way is numbered
            // 0 until it is set.
            PageNumber = pageNumber;
        }

        /// <summary>
        /// The page number this page corresponds to.
        /// </summary>
        [DataMember(IsRequired = true, Order = 0, Name = "number")]
        public int PageNumber
        {
            get { return m_nPageNumber; }
            set { m_nPageNumber = value; }
        }
    }

    /// <summary>
    /// A TextErrorPage is returned when the text manager could not get the text for a given page.
    /// </summary>
    [DataContract]
    public class TextErrorPage : TextPageBase
    {
        /// <summary>
        /// An error code to qualify the problem related to an invalid page.
        /// Current implemented error code is 1.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1, Name = "errorCode")]
        public readonly int ErrorCode = 1;

        /// <summary>
        /// A description of the error code encountered.
        /// The current implemented error code 1 corresponds to the error description "Cannot get page."
        /// </summary>
        [DataMember(IsRequired = true, Order = 2, Name = "errorDescription")]
        public readonly string ErrorDescription = Strings.CANT_GET_PAGE;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TextErrorPage() : base() { }

        /// <summary>
        /// Constructor initializing <c>PageNumber</c>.
        /// </summary>
        /// <param name="pageNumber"></param>
        public TextErrorPage(int pageNumber) : base(pageNumber) { }

        /// <summary>
        /// Returns a string representation of this <c>TextErrorPage</c>.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Placeholder for markup annotations
    /// </summary>
    [DataContract]
    public class TextMarkup
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TextMarkup() { }
    }

    /// <summary>
    /// Represent a individual page of text typically extracted from a document.
    /// </summary>
    [KnownType(typeof(TextMarkup))]
    [DataContract]
    public class TextPage : TextPageBase
    {
        private int m_nWidth = 0;
        private int m_nHeight = 0;
        private string m_strText = null;
        private List<double[]> m_lstRectangles;
        private List<TextMarkup> m_lstMarkups;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TextPage()
        {
            // Both lists start empty rather than null, so a new page serializes "rectangles" and
            // "markup" as empty arrays.
            Rectangles = new List<double[]>();
            Markup = new List<TextMarkup>();
        }

        /// <summary>
        /// Constructor initializing <c>PageNumber</c>.
        /// </summary>
        /// <param name="pageNumber"></param>
        public TextPage(int pageNumber) : this()
        {
            PageNumber = pageNumber;
        }

        /// <summary>
        /// Width of the underlying page of text.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1, Name = "width")]
        public int Width
        {
            get { return m_nWidth; }
            set { m_nWidth = value; }
        }

        /// <summary>
        /// Height of the underlying page of text. 
        /// </summary>
        [DataMember(IsRequired = true, Order = 2, Name = "height")]
        public int Height
        {
            get { return m_nHeight; }
            set { m_nHeight = value; }
        }

        /// <summary>
        /// Complete text of the underlying page, actually a single <c>string</c> value. 
        /// The character case is preserved.
        /// </summary>
        [DataMember(IsRequired = true, Order = 3, Name = "text")]
        public string Text
        {
            get { return m_strText; }
            set { m_strText = value; }
        }
        
        /// <summary>
        /// Coordinates of individual rectangles corresponding to the glyphs.
        /// </summary>
        [DataMember(IsRequired = true, Order = 4, Name = "rectangles")]
        public List<double[]> Rectangles
        {
            get { return m_lstRectangles; }
            set { m_lstRectangles = value; }
        }
        
        /// <summary>
        /// A List of <c>TextMarkup</c> objects describing markup, typically annotations,
        /// associated with the underlying page.
        /// </summary>
        [DataMember(IsRequired = true, Order = 5, Name = "markup")]
        public List<TextMarkup> Markup
        {
            get { return m_lstMarkups; }
            set { m_lstMarkups = value; }
        }

        /// <summary>
        /// Each glyph rectangle becomes one double array, so Rectangles holds one entry per
        /// rectangle in the order the enumeration yields them.
        /// </summary>
        internal void SetRectangles( IEnumerable<Rectcle> rects )
        {
            Rectangles = Rectcle.TranslateListForOutput(rects);
        }

        /// <summary>
        /// Returns the default string representation of this page.
        /// The formatting parameters are not used.
        /// </summary>
        /// <returns>String version of object.</returns>
        /// <param name="nSpaces">Number of spaces used in pretty print. Defaults to 6.</param>
        /// <param name="nFracDigits">Number of digits used to represent fractional parts. Defaults to 2.</param>
        public string ToString( int nSpaces = 6, int nFracDigits = 2 )
        {
            // The formatting parameters are ignored and the type name is returned, so this is not
            // a JSON form; use TextDocument.ToJsonString for that.
            return base.ToString();
        }

        /// <summary>
        /// Returns the string representation of this page using the default formatting parameters.
        /// </summary>
        /// <returns>String version of object.</returns>
        public override string ToString()
        {
            return ToString(6, 2);
        }
    }

    /// <summary>
    /// Represents a single document of searchable text, which in turn can contain 1..n pages of text.
    /// </summary>
    [KnownType(typeof(TextErrorPage))]
    [KnownType(typeof(TextPage))]
    [DataContract]
    public class TextDocument : Object
    {
        internal enum EJsonSerializer
        {
            DataContractJsonSerializer,
            JavaScriptSerializer
        };

        #region Built-in Serializer and Provider
        /// <summary>
        /// Maps the three text types to short ids and back for the JavaScriptSerializer, so the ids
        /// in Strings must stay unique and unchanged while stored JSON uses them.
        /// </summary>
        private class MyJavaScriptTypeResolver : JavaScriptTypeResolver
        {
            public override Type ResolveType( string id )
            {
                // Throws if id is null, since Equals is called on it.
                if( id.Equals( Strings.TEXT_DOCUMENT_INTERNAL_ID ) )
                    return typeof( TextDocument );
                if( id.Equals( Strings.TEXT_PAGE_INTERNAL_ID ) )
                    return typeof( TextPage );
                if( id.Equals( Strings.TEXT_ERROR_PAGE_INTERNAL_ID ) )
                    return typeof( TextErrorPage );

                // An unknown id resolves to Object, so such an entry is not read back as a text
                // page.
                return typeof( Object );
            }

            public override string ResolveTypeId( Type type )
            {
                // Throws if type is null; any other type gets an empty id.
                if( type.Equals( typeof( TextDocument ) ) )
                    return Strings.TEXT_DOCUMENT_INTERNAL_ID;
                if( type.Equals( typeof( TextPage ) ) )
                    return Strings.TEXT_PAGE_INTERNAL_ID;
                if( type.Equals( typeof( TextErrorPage ) ) )
                    return Strings.TEXT_ERROR_PAGE_INTERNAL_ID;

                return "";
            }
        }
        #endregion

        #region Private/Static variable members
        /// <summary>
        /// These statics are shared by every TextDocument and every thread, and changing
        /// SerializerSelection switches the format for all callers at once.
        /// </summary>
        [IgnoreDataMember]
        private static EJsonSerializer m_eSerializerSelection = EJsonSerializer.DataContractJsonSerializer;
        [IgnoreDataMember]
        private static DataContractJsonSerializer m_customSerializer =
            new DataContractJsonSerializer( typeof( TextDocument ) );
        [IgnoreDataMember]
        private static JavaScriptSerializer m_javaScriptSerializer =
            new JavaScriptSerializer( new MyJavaScriptTypeResolver() );
        private List<TextPageBase> m_lstPages = null;
        #endregion

        #region Constructors
        /// <summary>
        ///  Default Constructor
        /// </summary>
        public TextDocument()
        {
            // Pages has a private setter, so callers add to this list instead of replacing it.
            Pages = new List<TextPageBase>();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Selects the JSON serializer in use: the data contract serializer (default)
        /// or the java script serializer.
        /// </summary>
        [IgnoreDataMember]
        internal static EJsonSerializer SerializerSelection
        {
            get { return m_eSerializerSelection; }
            set { m_eSerializerSelection = value; }
        }

        /// <summary>
        /// Collection of zero or more <c>TextPage</c> or <c>TextErrorPage</c> objects.
        /// A page whose text could not be retrieved is represented by a <c>TextErrorPage</c>.
        /// </summary>
        [DataMember( IsRequired = true, Name = "pages" )]
        public List<TextPageBase> Pages
        {
            get { return m_lstPages; }
            private set { m_lstPages = value; }
        }
        #endregion

        #region Public JSON Methods

        #region JSON Conversion Methods that use strings
        /// <summary>
        /// Create a <c>TextDocument</c> from a string containing serialized JavaScript/JSON
        /// </summary>
        /// <param name="jsonString">JSON string to serialize into a <c>TextDocument</c>.</param>
        /// <returns>A new <c>TextDocument</c>, or null if the java script serializer fails.</returns>
        public static TextDocument FromJsonString( string jsonString )
        {
            TextDocument oReturnDoc = (TextDocument)null;
            // The two serializers fail differently: the data contract path lets its exceptions
            // through, while the JavaScript path returns null.
            switch( m_eSerializerSelection )
            {
                case EJsonSerializer.DataContractJsonSerializer:
                    {
                        // Throws if jsonString is null, because it is encoded to UTF-8 bytes
                        // first.
                        using( MemoryStream oMemoryStream = Utility.Extension.StringToStream( jsonString ) )
                        {
                            oReturnDoc = m_customSerializer.ReadObject(oMemoryStream) as TextDocument;
                        }
                    } break;
                case EJsonSerializer.JavaScriptSerializer:
                    {
                        try
                        {
                            oReturnDoc = m_javaScriptSerializer.Deserialize<TextDocument>( jsonString );
                        } catch( System.Exception )
                        {
                            oReturnDoc = null;
                        }
                    } break;
            }
            return oReturnDoc;
        }
        #endregion

        #region JSON Conversion Methods that build on streams
        /// <summary>
        /// Create a <c>TextDocument</c> from a stream containing serialized JavaScript/JSON.
        /// </summary>
        /// <param name="stream">A stream to serialize into a <c>TextDocument</c>.</param>
        /// <returns>A new <c>TextDocument</c>, or null if the java script serializer fails.</returns>
        public static TextDocument FromJsonStream( Stream stream )
        {
            TextDocument oReturnDoc = (TextDocument)null;
            // Reading always restarts at offset 0, so the stream must be seekable and any bytes
            // before the JSON are read as well.
            stream.Seek( 0, SeekOrigin.Begin );
            switch( m_eSerializerSelection )
            {
                case EJsonSerializer.DataContractJsonSerializer:
                {
                    // The input is copied into a MemoryStream first, and the source is rewound to
                    // 0 after the copy.
                    using( Stream sjRec = Utility.Extension.StreamToStream( stream, new MemoryStream() ) )
                    {
                        oReturnDoc = m_customSerializer.ReadObject( sjRec ) as TextDocument;
                    }
                } break;
                case EJsonSerializer.JavaScriptSerializer:
                {
                    try
                    {
                        oReturnDoc = m_javaScriptSerializer.Deserialize<TextDocument>( Utility.Extension.StreamToString( stream ) );
                    }
                    catch( System.Exception )
                    {
                        oReturnDoc = null;
                    }
                } break;
            }
            return oReturnDoc;
        }

        /// <summary>
        /// Create a <c>TextDocument</c> from an JSON file containing serialized JavaScript/JSON
        /// </summary>
        /// <param name="filePath">Path of the JSON file to serialize into a <c>TextDocument</c>.</param>
        /// <returns>A new <c>TextDocument</c>, or null if the java script serializer fails.</returns>
        public static TextDocument FromJsonFile( string filePath )
        {
            TextDocument oReturnDoc = null;
            // FileShare.Read lets other readers open the file but blocks writers while it is read.
            using( Stream stream = new FileStream( filePath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                oReturnDoc = FromJsonStream( stream );
            }
            return oReturnDoc;
        }
        #endregion

        #region JSON Creation Methods

        /// <summary>
        /// Create a JSON representation of this document.
        /// </summary>
        /// <returns>JSON formatted string.</returns>
        public string ToJsonString()
        {
            string strReturn = null;
            switch( m_eSerializerSelection )
            {
                case EJsonSerializer.DataContractJsonSerializer:
                    {
                        using( MemoryStream oMemoryStream = new MemoryStream() )
                        {
                            // StreamToString rewinds to 0 and reads the whole buffer, so the
                            // position left after WriteObject does not matter.
                            m_customSerializer.WriteObject( oMemoryStream, this );
                            strReturn = Utility.Extension.StreamToString( oMemoryStream );
                        }
                    } break;
                case EJsonSerializer.JavaScriptSerializer:
                    {
                        strReturn = m_javaScriptSerializer.Serialize( this );
                    } break;
            }
            return strReturn;
        }

        /// <summary>
        /// Create a JSON representation of this document.
        /// </summary>
        /// <param name="stream">Stream to write TextDocument to in JSON form.</param>
        /// <returns>A Stream containing this document in serialized package form.</returns>
        /// <seealso cref="TextDocument.ToJsonString">TextDocument.ToJsonString</seealso>
        /// <seealso cref="TextDocument.ToJsonFile">TextDocument.ToJsonFile</seealso>
        public Stream ToJsonStream( Stream stream = null )
        {
            // A caller's stream is rewound and truncated before the write, so its earlier contents
            // are lost; the returned stream is positioned at 0.
            if( stream == null )
                stream = new MemoryStream();
            else
                stream.Seek( 0, SeekOrigin.Begin );
            switch( m_eSerializerSelection )
            {
                case EJsonSerializer.DataContractJsonSerializer:
                    {
                        using( MemoryStream oMemoryTempStream = new MemoryStream() )
                        {
                            m_customSerializer.WriteObject( oMemoryTempStream, this );
                            Utility.Extension.StreamToStream<Stream>( oMemoryTempStream, stream );
                        }
                    } break;
                case EJsonSerializer.JavaScriptSerializer:
                    {
                        Utility.Extension.StringToStream<Stream>(m_javaScriptSerializer.Serialize( this ), stream);
                    } break;
            }
            return stream;
        }

        /// <summary>
        /// Save the serialized JavaScript document to a JSON file.
        /// </summary>
        /// <param name="filePath">File path to write to.  If needed, it will be created.</param>
        /// <seealso cref="TextDocument.ToJsonString">TextDocument.ToJsonString</seealso>
        /// <seealso cref="TextDocument.ToJsonStream">TextDocument.ToJsonStream</seealso>
        public void ToJsonFile( string filePath )
        {
            // FileMode.Create truncates an existing file, so a shorter document leaves no old
            // bytes behind.
            using( Stream stream = new FileStream( filePath, FileMode.Create, FileAccess.Write, FileShare.Read ) )
            {
                ToJsonStream( stream );
            }
        }
        #endregion

        #endregion

        #region Public ToString
        /// <summary>
        /// Return the default string representation of this document.
        /// </summary>
        /// <returns>String version of object.</returns>
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion

        #region Internal SaveToFile
        /// <summary>
        /// Save class contents in a text file.  Useful for debugging.
        /// </summary>
        /// <param name="strPath">The specified path to the text file.</param>
        /// <returns>(none)</returns>
        internal void SaveToFile( string strPath )
        {
            // ToString gives the type name, not the JSON, so this file holds only that text.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes( ToString() );
            using( Stream stream = new FileStream( strPath, FileMode.Create, FileAccess.Write, FileShare.Read ) )
            {
                stream.Write( byteArray, 0, byteArray.Length );
            }
        }
        #endregion
    }
}
