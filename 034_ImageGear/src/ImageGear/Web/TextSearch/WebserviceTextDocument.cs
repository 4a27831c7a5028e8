using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using ImageGear.Formats.PDF;
using A;

namespace ImageGear.Web.TextSearch {
	[DataContract]
	public abstract class TextPageBase {
		private Int32		pageNumber;

		public			TextPageBase() { }
		public			TextPageBase(Int32 _pageNumber) {
			PageNumber		= _pageNumber;
		}

		[DataMember(IsRequired = true, Name = "number", Order = 0)]
		public Int32		PageNumber {
			get { return pageNumber; }
			set { pageNumber = value; }
		}
	}

	///
	/// \ingroup PanelTextSearch
	/// \brief
	/// Contains the error information for a page in a TextDocument object.
	/// 
	/// \remarks
	/// This object can be serialized to JSON and deserialized
	/// from JSON to work with clients from different platforms such as Ajax or Flex.
	/// 
	[DataContract]
	public class TextErrorPage : TextPageBase {
		/// <summary>
		/// Always 1, since the field is readonly and set only by its initializer.
		/// </summary>
		[DataMember(IsRequired = true, Name = "errorCode", Order = 1)]
		public readonly Int32			ErrorCode			= 1;
		[DataMember(IsRequired = true, Name = "errorDescription", Order = 2)]
		public readonly String			ErrorDescription	= GHE.B(23395);

		public			TextErrorPage() { }
		public			TextErrorPage(Int32 _pageNumber) : base(_pageNumber) { }

		public override String			ToString() {
			return base.ToString();
		}
	}

	/// \ingroup PanelTextSearch
	/// \brief
	/// Provides markup such as a keyword match.
	/// 
	[DataContract]
	public class TextMarkup {
		public TextMarkup() { }
	}

	///
	/// \ingroup PanelTextSearch
	/// \brief
	/// Contains the text extracted from a page.
	/// 
	/// \remarks
	/// This object can be serialized to JSON and deserialized
	/// from JSON to work with clients from different platforms such as Ajax or Flex.
	/// 
	[KnownType(typeof(TextMarkup))]
	[DataContract]
	public class TextPage : TextPageBase {
		private Int32				width;
		private Int32				height;
		private String				text;
		private List<Double[]>		rectangles;
		private List<TextMarkup>	markup;

		/// <summary>
		/// The lists start empty rather than null, so callers can add to them straight away.
		/// </summary>
		public						TextPage() {
			Rectangles				= new List<Double[]>();
			Markup					= new List<TextMarkup>();
		}

		public						TextPage(Int32 _pageNumber) : this() {
			PageNumber				= _pageNumber;
		}

		[DataMember(IsRequired = true, Name = "width", Order = 1)]
		public Int32				Width {
			get { return width; }
			set { width = value; }
		}

		[DataMember(IsRequired = true, Name = "height", Order = 2)]
		public Int32				Height {
			get { return height; }
			set { height = value; }
		}

		[DataMember(IsRequired = true, Name = "text", Order = 3)]
		public String				Text {
			get { return text; }
			set { text = value; }
		}
		
		[DataMember(IsRequired = true, Name = "rectangles", Order = 4)]
		public List<Double[]>		Rectangles {
			get { return rectangles; }
			set { rectangles = value; }
		}

		[DataMember(IsRequired = true, Name = "markup", Order = 5)]
		public List<TextMarkup>		Markup {
			get { return markup; }
			set { markup = value; }
		}

		internal void				SetRectangles(IEnumerable<DoubleRect> rects) {
			Rectangles				= DoubleRect.ArraysFromList(rects);
		}

		/// <summary>
		/// The parameters are ignored, and the result is the base object text.
		/// </summary>
		public					String			ToString(Int32 nSpaces = 6, Int32 nFracDigits = 2) {
			return base.ToString();
		}

		public override 		String			ToString() {
			return ToString(6, 2);
		}
	}

	/// \ingroup PanelTextSearch
	/// \brief
	/// A structured object containing the text extracted from a PDF document.
	/// 
	/// \remarks
	/// This object can be serialized to JSON and deserialized
	/// from JSON to work with clients from different platforms such as Ajax or Flex.
	/// 
	[DataContract]
	[KnownType(typeof(TextPage))]
	[KnownType(typeof(TextErrorPage))]
	public class TextDocument {
		private static Serializer		serializerSelection;

		[IgnoreDataMember]
		private static DataContractJsonSerializer	dataContractSerializer		= new DataContractJsonSerializer(typeof(TextDocument));
		[IgnoreDataMember]
		private static JavaScriptSerializer			javaScriptSerializer		= new JavaScriptSerializer(new TextJavaScriptTypeResolver());

		[IgnoreDataMember]
		internal static Serializer					SerializerSelection {
			get { return serializerSelection; }
			set { serializerSelection = value; }
		}
		
		private List<TextPageBase>					pages;

		[DataMember(IsRequired = true, Name = "pages")]
		public List<TextPageBase>					Pages {
			get { return pages; }
			private set { pages = value; }
		}


		static						TextDocument() {
			// The DataContract serializer is the default until SerializerSelection is changed.
			TextDocument.SerializerSelection		= Serializer.JsonDataContractSerializer;
		}

		public						TextDocument() {
			Pages									= new List<TextPageBase>();
		}

		/// <summary>
		/// Returns null if the JavaScript serializer fails, because its errors are swallowed.
		/// DataContract errors still propagate.
		/// </summary>
		public static TextDocument	FromJsonString(String jsonString) {
			TextDocument doc			= null;
			if(TextDocument.SerializerSelection == Serializer.JsonDataContractSerializer) {
				using(MemoryStream stream			= StreamUtilities.ToMemoryStream(jsonString)) {
					doc								= TextDocument.dataContractSerializer.ReadObject(stream) as TextDocument;
				}
			} else if(TextDocument.SerializerSelection == Serializer.TextJavaScriptSerializer) {
				try {
					doc								= TextDocument.javaScriptSerializer.Deserialize<TextDocument>(jsonString);
				} catch(Exception) {
				}
			}
			return doc;
		}

		/// <summary>
		/// Creates a deserialized TextDocument object from JSON specified in an input stream,
		/// read from its beginning.
		/// </summary>
		/// <param name="stream">Input stream.</param>
		public static TextDocument	FromJsonStream(Stream stream) {
			TextDocument doc			= null;
			// The input must be seekable, because it is always read from position 0 whatever its
			// current position.
			stream.Seek(0, SeekOrigin.Begin);
			if(TextDocument.SerializerSelection == Serializer.JsonDataContractSerializer) {
				// The input is copied into a MemoryStream first, so disposing the copy leaves the
				// caller's stream open.
				using(Stream streamToRead		= StreamUtilities.CopyToStream(stream, new MemoryStream())) {
					doc							= TextDocument.dataContractSerializer.ReadObject(streamToRead) as TextDocument;
				}
			} else if(TextDocument.SerializerSelection == Serializer.TextJavaScriptSerializer) {
				try {
					doc							= TextDocument.javaScriptSerializer.Deserialize<TextDocument>(StreamUtilities.ToStringUTF8(stream));
				} catch(Exception) {
				}
			}
			return doc;
		}

		public static TextDocument	FromJsonFile(String filePath) {
			TextDocument doc			= null;
			using(Stream stream			= new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				doc						= TextDocument.FromJsonStream(stream);
			}
			return doc;
		}

		/// <summary>
		/// Converts the TextDocument object to a JSON string.
		/// </summary>
		public		String							ToJsonString() {
			String jsonString						= null;
			if(TextDocument.SerializerSelection == Serializer.JsonDataContractSerializer) {
				using(MemoryStream stream			= new MemoryStream()) {
					TextDocument.dataContractSerializer.WriteObject(stream, this);
					jsonString						= StreamUtilities.ToStringUTF8(stream);
				}
			} else if(TextDocument.SerializerSelection == Serializer.TextJavaScriptSerializer) {
				jsonString							= TextDocument.javaScriptSerializer.Serialize(this);
			}
			return jsonString;
		}

		/// <inheritdoc cref="ToJsonString"/>
		/// <param name="stream">Optional output stream. If none is provided, output will be contained
		/// in the returned stream (which can be the input stream, which will also contain
		/// the output).</param>
		public		Stream							ToJsonStream(Stream stream = null) {
			if(stream == null)
				stream								= new MemoryStream();
			else
				stream.Seek(0, SeekOrigin.Begin);
			if(TextDocument.SerializerSelection == Serializer.JsonDataContractSerializer) {
				using(MemoryStream streamToWrite	= new MemoryStream()) {
					TextDocument.dataContractSerializer.WriteObject(streamToWrite, this);
					// CopyToStream rewinds streamToWrite, so the full serialized output is copied.
					Stream doneStream				= StreamUtilities.CopyToStream(streamToWrite, stream);
				}
			} else if(TextDocument.SerializerSelection == Serializer.TextJavaScriptSerializer) {
				StreamUtilities.WriteToStream(TextDocument.javaScriptSerializer.Serialize(this), stream);
			}
			return stream;
		}

		public		void							ToJsonFile(String filePath) {
			using(Stream stream							= new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read)) {
				Stream doneStream						= ToJsonStream(stream);
			}
		}

		public override String						ToString() {
			return base.ToString();
		}

		/// <summary>
		/// This writes the object text from ToString rather than JSON.
		/// </summary>
		internal		void				WriteToFile(String filePath) {
			Byte[] output_bytes			= Encoding.UTF8.GetBytes(ToString());
			using(Stream output_stream	= new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read)) {
				output_stream.Write(output_bytes, 0, output_bytes.Length);
			}
		}

		internal 	enum 								Serializer {
			JsonDataContractSerializer, TextJavaScriptSerializer
		}

		private class TextJavaScriptTypeResolver : JavaScriptTypeResolver {
			public TextJavaScriptTypeResolver() {
			}

			/// <summary>
			/// Unknown ids resolve to object, so unrecognized types deserialize as plain
			/// dictionaries rather than failing.
			/// </summary>
			public override System.Type ResolveType(string id) {
				if(id.Equals(GHE.B(51270)))
					return typeof(TextDocument);
				if(id.Equals(GHE.B(51295)))
					return typeof(TextPage);
				if(id.Equals(GHE.B(51312)))
					return typeof(TextErrorPage);
				return typeof(object);
			}

			public override string ResolveTypeId(System.Type type) {
				if(type.Equals(typeof(TextDocument)))
					return GHE.B(51270);
				if(type.Equals(typeof(TextPage)))
					return GHE.B(51295);
				if(type.Equals(typeof(TextErrorPage)))
					return GHE.B(51312);
				// Types other than these three get an empty id.
				return "";
			}
		}
	}
}
