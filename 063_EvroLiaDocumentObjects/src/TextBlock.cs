/*
 * Represents a text block on a page whose children are text lines, together with a font source and
 * a list of font properties. GetFinalGeometry rebuilds the block's geometry from line geometries,
 * and lines can be inserted next to an existing line. The PDF font processing checks ask each line
 * and combine the answers. FontChildren and HasValidFontInfo expose the font side through
 * IDocumentObjectWithFont.
 */
using System;
using System.Collections.Generic;

using EvroLia.Messaging;
using EvroLia.Geometry;
using EvroLia.Serialization;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
	#region TextBlock
	[XmlSerializable( "TextBlock" )]
	public class TextBlock : Block<Page, TextLine>, IDocumentObjectWithFont
	{
		protected FontSource _fontSource;
		/// <summary>
		/// Starts empty rather than null. The FontProperties setter can still replace it with null,
		/// which HasValidFontInfo tolerates.
		/// </summary>
		protected List<IFontProperty> _fontProperties = new List<IFontProperty>();

		#region Constructors
		public TextBlock()
		{
			// Keeps serializable attributes
		}

		public TextBlock( IntParallelogram geometry, Page parent )
			: base( geometry, parent )
		{
		}

		public TextBlock( int p0_x, int p0_y, int p1_x, int p1_y, int p2_x, int p2_y )
		{
			// This constructor does not attach the block to any page.
			this._geometry = new IntParallelogram( p0_x, p0_y, p1_x, p1_y, p2_x, p2_y );
		}
		#endregion


		#region Overrides
		public override string ToString()
		{
			return ( String.Format( "TextBlock,  {0} lines", GetNumberOfChildren() ) );
		}
		#endregion


		#region IDocumentObject Members
		public override IDocumentObject CloneData()
		{
			// Only lines are cloned. The copy's geometry, font source and font properties stay at
			// their defaults.
			TextBlock clonedBlock = new TextBlock();

			foreach ( TextLine line in this._children )
			{
				TextLine lineClone = ( TextLine )line.CloneData();
				clonedBlock.AddChild( lineClone );
			}

			return ( ( IDocumentObject )clonedBlock );
		}
		#endregion


		#region IDocumentObjectWithFont Members
		public List<IDocumentObjectWithFont> FontChildren
		{
			get
			{
				// Builds a new list on each call, so adding to or removing from it leaves the
				// block's lines unchanged.
				List<IDocumentObjectWithFont> children = new List<IDocumentObjectWithFont>();
				foreach ( TextLine textLine in this.TextLines )
				{
					children.Add( textLine );
				}
				return ( children );
			}
		}
		/// <summary>
		/// Returns whether any font property exists, and validFamily depends only on the first
		/// entry. validFamily is true for a known machine font or for Handwriting, HandCursive or
		/// Inhomogeneous. An empty or null list returns false with validFamily false.
		/// </summary>
		public bool HasValidFontInfo( out bool validFamily )
		{
			bool hasFonts = false;
			validFamily = false;
			if ( this.FontProperties != null && this.FontProperties.Count > 0 )
			{
				hasFonts = true;
				FontFamily family = this.FontProperties[ 0 ].FontFamily;
				if ( FontFamilyHelper.IsMachineFontKnownByName( family ) ||
					 family == FontFamily.Handwriting                   ||
					 family == FontFamily.HandCursive                   ||
					 family == FontFamily.Inhomogeneous                     )
				{
					validFamily = true;
				}
			}
			return ( hasFonts );
		}
		#endregion


		#region Properties

		#region IDocumentObjectWithFont Member properties
		public FontSource FontSource
		{
			get { return ( _fontSource ); }
			set { _fontSource = value; }
		}
		#endregion


		#region IBlock methods (overriding)
		public override bool IsTextBlock()
		{
			return ( true );
		}
		public override bool IsUnknownBlockType()
		{
			return ( false );
		}
		#endregion

		#region New properties
		public List<TextLine> TextLines
		{
			get
			{
				return ( _children );
			}
		}

		[XmlElementList]
		public virtual List<IFontProperty> FontProperties
		{
			get
			{
				return ( this._fontProperties );
			}
			set
			{
				this._fontProperties = value;
			}
		}
		#endregion
		#endregion


		#region BlockLine updating methods
		/// <summary>
		/// Builds the surrounding geometry of the given line geometries and stores it as the block geometry.
		/// </summary>
		/// <param name="lineGeos">List of <see cref="IntParallelogram"/> instances</param>
		/// <returns>New depending <see cref="IntParallelogram"/> instance</returns>
		/// <exception cref="EvroLia.Messaging.Hint">No valid geometry building information (e.g. no sub geometries)</exception>
		public IntParallelogram GetFinalGeometry( List<IntParallelogram> lineGeos )
		{
			// Throws Hint when the list is empty or no surrounding parallelogram results. In both
			// cases the block keeps its previous geometry.
			IntParallelogram finalGeo = null;
			if ( lineGeos.Count > 0 )
			{
				finalGeo = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects( lineGeos ); // Block 'concentrates' its text line geos
				if ( finalGeo != null )
				{
					this._geometry = finalGeo;
				}
			}
			if ( finalGeo == null )
			{
				throw new Hint( HintType.PrimitiveTypeUnknown );
			}
			return ( finalGeo );
		}
		#endregion
		
		#region Tree alignment methods
		public int InsertLineBefore( TextLine successor, TextLine newLine )
		{
			// When successor is not a child, IndexOf gives -1, which is passed to InsertChild and
			// returned.
			int index = _children.IndexOf(successor);
			InsertChild( index, newLine );						
			return ( index );
		}
		public int InsertLineAfter( TextLine predecessor, TextLine newLine )
		{
			// When predecessor is not a child, IndexOf gives -1, so index 0 is passed to
			// InsertChild and returned.
			int index = _children.IndexOf(predecessor);
			InsertChild( index + 1, newLine );
			return ( index + 1 );
		}
		#endregion


		#region FontProperty search methods
		public bool IsCompletelyFontProcessedFromPDF()
		{
			// A block with no lines counts as completely processed and also as not processed at
			// all, so IsPartiallyFontProcessedFromPDF returns false for it.
			bool isCompletely = true;
			foreach ( TextLine line in TextLines )
			{
				if ( !line.IsCompletelyFontProcessedFromPDF() )
				{
					isCompletely = false;
					break;
				}
			}
			return ( isCompletely );
		}
		public bool IsPartiallyFontProcessedFromPDF()
		{
			// Partial means the lines neither all report complete processing nor all report none.
			if ( IsCompletelyFontProcessedFromPDF() || IsNotFontProcessedFromPDFAtAll() )
			{
				return ( false );
			}
			return ( true );
		}
		public bool IsNotFontProcessedFromPDFAtAll()
		{
			bool isNotAtAll = true;
			foreach ( TextLine line in TextLines )
			{
				if ( !line.IsNotFontProcessedFromPDFAtAll() )
				{
					isNotAtAll = false;
					break;
				}
			}
			return ( isNotAtAll );
		}
		#endregion
	}
	#endregion
}
