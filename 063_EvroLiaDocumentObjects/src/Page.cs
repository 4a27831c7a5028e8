/*
 * Represents a page in the physical document tree. A page hangs under a Document and owns blocks,
 * along with an image file name, resolutions, geometry and PDF text. The static constructor
 * registers the block, line, word and character types with XmlStore, so ReadFromXmlFile and
 * ReadFromXmlStream can rebuild the whole tree from XML. Constructors that take a Document attach
 * the new page to it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EvroLia.Messaging;
using EvroLia.Serialization;
using EvroLia.Geometry;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
	#region ImprovedPage
	[XmlSerializable( "Page" )]
	public class Page : PhysicalUnitWithParentAndChildren<Document, IBlock>
	{
		#region Constructors
		static Page()
		{
			// Runs once, before the first Page is created or any static Page member is used, so
			// XmlStore knows these types before any XML read starts.
			XmlStore.RegisterType( typeof( TextProperty ) );
			XmlStore.RegisterType( typeof( FontProperty ) );
			XmlStore.RegisterType( typeof( TextBlock ) );
			XmlStore.RegisterType( typeof( PhotoBlock ) );
			XmlStore.RegisterType( typeof( LineDrawingBlock ) );
			XmlStore.RegisterType( typeof( TextLine ) );
			XmlStore.RegisterType( typeof( TextLineSegment ) );
			XmlStore.RegisterType( typeof( Word ) );
			XmlStore.RegisterType( typeof( Character ) );
			XmlStore.RegisterType( typeof( CharacterProposal ) );
		}

		public Page()
		{
			// -1 is the resolution value when none is supplied.
			HorizontalResolution = -1;
			VerticalResolution = -1;
			Geometry = null;
			ImageFileName = "";
		}

		public Page( int horRes, int vertRes )
		{
			HorizontalResolution = horRes;
			VerticalResolution = vertRes;
			Geometry = null;
			ImageFileName = "";
		}

		public Page( Document parentDocument )
			: this()
		{
			// this() has already set the defaults by the time the page is added to the parent
			// document.
			parentDocument.AddChild( this );
		}

		public Page( int horRes, int vertRes, Document parentDocument )
			: this( horRes, vertRes )
		{
			parentDocument.AddChild( this );
		}
		#endregion


		#region IDocumentObject Members
		public override IDocumentObject CloneData()
		{
			// The copy is not attached to any Document. Geometry and PdfText are assigned from the
			// source rather than cloned.
			Page clonedObject = new Page();
			foreach ( IBlock child in this._children )
			{
				IBlock childClone = (IBlock)child.CloneData();
				clonedObject.AddChild( childClone );
			}
			clonedObject._pageNumber = this._pageNumber;
			clonedObject.ImageFileName = this.ImageFileName;
			clonedObject.HorizontalResolution = this.HorizontalResolution;
			clonedObject.VerticalResolution = this.VerticalResolution;
			clonedObject.Geometry = this.Geometry;
			clonedObject._pdfText = this._pdfText;
			return ( ( IDocumentObject )clonedObject );
		}
		#endregion


		#region Overrides
		public override string ToString()
		{
			// Example: page number 3 with 5 blocks gives "Page 3,  5 blocks".
			return ( String.Format( "Page {0},  {1} blocks", _pageNumber, GetNumberOfChildren() ) );
		}
		#endregion


		#region Fields
		protected int _pageNumber;
		private EvroLia.PdfText.PdfText _pdfText;
		#endregion


		#region Properties
		#region New properties
		[XmlAttribute]
		public string ImageFileName { get; set; }
		[XmlAttribute]
		public int HorizontalResolution { get; set; }
		[XmlAttribute]
		public int VerticalResolution { get; set; }
		public IntParallelogram Geometry { get; set; }
		public List<IBlock> Blocks
		{
			get
			{
				// Returns the child list itself, so adding or removing through Blocks changes the
				// page's children.
				return ( _children );
			}
		}
		[XmlElement]
		public EvroLia.PdfText.PdfText PdfText
		{
			get
			{
				return _pdfText;
			}
			set
			{
				_pdfText = value;
			}
		}
		#endregion
		#endregion


		#region static methods for XML reading
		public static Page ReadFromXmlFile( string fileName )
		{
			if ( File.Exists( fileName ) )
			{
				// Returns null when the file's content does not deserialize to a Page. A missing
				// file throws FileNotFoundException instead.
				return ( XmlStore.FromFile( fileName, typeof( Page ) ) as Page );
			}
			throw new FileNotFoundException( "File not found: ", fileName );
		}

		public static Page ReadFromXmlStream( Stream stream )
		{
			return ( XmlStore.FromStream( stream, typeof( Page ) ) as Page );
		}
		#endregion
	}
	#endregion
}
