using System;
using System.Collections.Generic;

using EvroLia.Messaging;
using EvroLia.Geometry;
using EvroLia.Serialization;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
	#region TextLine
	/// <summary>
	/// Physical text line whose children are segments; the segments hold words and characters.
	/// </summary>
	[XmlSerializable( "TextLine" )]
	public class TextLine : PhysicalUnitWithParentChildrenAndGeometry<TextBlock, TextLineSegment>, IDocumentObjectWithFont
	{
		protected FontSource _fontSource;
		protected List<IFontProperty> _fontProperties = new List<IFontProperty>();

		#region Constructors
		public TextLine()
		{
			// Keeps serializable attributes
		}

		public TextLine( int p0_x, int p0_y, int p1_x, int p1_y, int p2_x, int p2_y )
		{
			this._geometry = new IntParallelogram( p0_x, p0_y, p1_x, p1_y, p2_x, p2_y );
		}

		public TextLine( IntParallelogram geometry, TextBlock parentBlock )
		{
			Initialize( geometry, parentBlock );
		}
		#endregion

		
		#region Overrides
		public override string ToString()
		{
			return ( String.Format( "TextLine,  {0} segments", GetNumberOfChildren() ) );
		}
		#endregion


		#region IDocumentObject Members
		/// <summary>
		/// Segments are deep-cloned and the geometry is shared. Font properties and the parent are
		/// not copied.
		/// </summary>
		public override IDocumentObject CloneData()
		{
			TextLine clonedLine = new TextLine();

			foreach ( TextLineSegment segment in this._children )
			{
				TextLineSegment segClone = ( TextLineSegment )segment.CloneData();
				clonedLine.AddChild( segClone );
			}
			clonedLine._geometry = this._geometry;
			return ( ( IDocumentObject )clonedLine );
		}
		#endregion


		#region IDocumentObjectWithFont Members
		public List<IDocumentObjectWithFont> FontChildren
		{
			get
			{
				List<IDocumentObjectWithFont> children = new List<IDocumentObjectWithFont>();
				foreach ( TextLineSegment textLineSegment in this.TextLineSegments )
				{
					foreach ( Word word in textLineSegment.Words )
					{
						children.Add( word );
					}
				}
				return ( children );
			}
		}
		#endregion


		#region Properties
		#region IDocumentObjectWithFont Member properties
		[XmlAttribute]
		public FontSource FontSource
		{
			get { return ( _fontSource ); }
			set { _fontSource = value; }
		}
		#endregion

		#region New properties
		public List<TextLineSegment> TextLineSegments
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
				return( this._fontProperties );
			}
			set
			{
				this._fontProperties = value;
			}
		}
		#endregion
		#endregion


		#region TextLine updating methods
		/// <summary>
		/// Builds the surrounding geometry of the given segment geometries.
		/// </summary>
		/// <param name="segmentGeos">List of <see cref="IntParallelogram"/> instances of the segments</param>
		/// <returns>New depending <see cref="IntParallelogram"/> instance</returns>
		/// <exception cref="Hint">No valid geometry building information (e.g. no sub geometries)</exception>
		public IntParallelogram GetFinalGeometry( List<IntParallelogram> segmentGeos )
		{
			IntParallelogram finalGeo = null;
			// Unlike the TextBlock version, this does not store the result as its own geometry.
			if ( segmentGeos.Count > 0 )
			{
				finalGeo = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects( segmentGeos ); // TextLine 'concentrates' its segment geos
			}
			
			if ( finalGeo == null )
			{
				throw new Hint( HintType.PrimitiveTypeUnknown );
			}
			
			return ( finalGeo );
		}
		#endregion


		#region Final segmentation methods
		/// <summary>
		/// <para>Main 'function' in the final segmentation station, sets the final segmentation for this <see cref="TextLine"/> instance.</para>
		/// <para>It uses the interword gap size information for determining a final and complete segmentation.</para>
		/// </summary>
		/// <seealso cref="WordType"/>
		/// <seealso cref="TextLineSegment.BlankWidth"/>
		public void BuildFinalSegmentList()
		{
			// Needs at least one segment, since the page resolution is read through the first one.
			if ( TextLineSegments.Count == 0 )
			{
				return;
			}

			double vertres = this.TextLineSegments[0].GetPage().VerticalResolution;
			List<Word> words = new List<Word>();
			List<int> widths = new List<int>();

			// collect all words in this logical text line
			for ( int wi = 0; wi < this.TextLineSegments.Count; wi++ )
			{
				words.AddRange( this.TextLineSegments[wi].Words );
				foreach ( Word word in this.TextLineSegments[wi].Words )
				{
					// One width per word, taken from the word's own segment, so each width index
					// lines up with the word list.
					widths.Add( this.TextLineSegments[wi].BlankWidth );
				}
			}

			// calculate word start and word end 
			int start_i = -1;
			int end_i = 0;
			for ( int wi = 0; wi < words.Count; wi++ )
			{
				if ( !words[wi].IsSpace() )
				{
					if ( start_i == -1 )
					{
						start_i = wi; // set segment start position, the first word that is not a space character
					}
					end_i = wi; // always set segment end position to the last non-space character found
				}
			}

			// there are only spaces in the line --> no possibility to create regular segments
			if ( start_i == -1 )
			{
				// A line of spaces only ends up with no segments.
				TextLineSegments.Clear();
				return;
			}


			List<TextLineSegment> newSegments;
			newSegments = new List<TextLineSegment>();

			// These indices stay declared outside the loops because the last segment below uses
			// the final value of start.
			int start, i, j, p;
			start = start_i;

			// main part, the segmentation algorithm operating on logical text line basis (words)
			for ( i = start_i; i <= end_i; i++ )
			{
				start = i;
				Word wordStart = words[i];

				// following code part: find the next word that is neither a space nor a non-space separator
				for ( j = i; j <= end_i; j++ )
				{
					if ( !words[j].IsSpace() && words[j].WordType != WordType.NonSpaceSeparators )
					{
						wordStart = words[j];
						break;
					}
				}

				int segmentEnd = end_i;
				
				// main code part: starting at a non-space character go onwards the width of the interword gap (IsSegmentStart()) and split this up with a space
				for ( p = j + 1; p <= end_i; p++ )
				{
                    // The gap test is measured against the first real word of the current run and
                    // scaled by the vertical resolution.
                    if ( words[p].IsSegmentStart( wordStart, vertres ) )
                    {
						segmentEnd = p - 1;

						// Keeps a separator that follows a space with the next segment rather than
						// the current one.
						if ( ( p > start_i + 1 ) &&
								( words[p - 1].WordType == WordType.NonSpaceSeparators ) &&
								( words[p - 2].WordType == WordType.Spaces ) )
						{
							segmentEnd--;
						}
						
						// A trailing space becomes a one-word segment of its own after the text
						// before it.
						if ( words[segmentEnd].IsSpace() )
						{
                            TextLineSegment segment1 = new TextLineSegment( widths[i], words, start, segmentEnd - 1 );
							newSegments.Add( segment1 );

							TextLineSegment segment2 = new TextLineSegment( widths[i], words, segmentEnd, segmentEnd );
							newSegments.Add( segment2 );
						}
						else
						{
                            TextLineSegment segment = new TextLineSegment( widths[i], words, start, segmentEnd );
							newSegments.Add( segment );
						}

						// The loop's increment then moves i to the word after this segment's end.
						i = segmentEnd;
						break;
					}
				}
                
				// Leaving the scan with no split means the rest goes into the final segment.
				if ( p > end_i )
                {
					break;
				}
			}

			
			// for the last word ********************** BE CAREFUL. THIS CORRESPONDS TO 'int start, i, j, p'
			TextLineSegment lastSegment = new TextLineSegment( widths[start], words, start, end_i );
			newSegments.Add( lastSegment );


            // set the new segments
            this.RemoveAllChildren();
			foreach ( TextLineSegment segment in newSegments )
			{
				this.AddChild( segment );
			}
		}
		#endregion


		#region Existing Segment-Tree alignment methods
		public int InsertSegmentBefore( TextLineSegment successor, TextLineSegment newSegment )
		{
			int index = _children.IndexOf(successor);
			InsertChild( index, newSegment );						
			return ( index );
		}
		public int InsertSegmentAfter( TextLineSegment predecessor, TextLineSegment newSegment )
		{
			int index = _children.IndexOf(predecessor);
			InsertChild( index + 1, newSegment );
			return ( index + 1 );
		}
		#endregion


		#region FontProperty search methods
		public bool IsCompletelyFontProcessedFromPDF()
		{
			bool isCompletely = true;
			foreach ( TextLineSegment textLineSegment in TextLineSegments )
			{
				if ( !textLineSegment.IsCompletelyFontProcessedFromPDF() )
				{
					isCompletely = false;
					break;
				}
			}
			return ( isCompletely );
		}
		public bool IsPartiallyFontProcessedFromPDF()
		{
			if ( IsCompletelyFontProcessedFromPDF() || IsNotFontProcessedFromPDFAtAll() )
			{
				return ( false );
			}
			return ( true );
		}
		public bool IsNotFontProcessedFromPDFAtAll()
		{
			bool isNotAtAll = true;
			foreach ( TextLineSegment textLineSegment in TextLineSegments )
			{
				if ( !textLineSegment.IsNotFontProcessedFromPDFAtAll() )
				{
					isNotAtAll = false;
					break;
				}
			}
			return ( isNotAtAll );
		}
		#endregion


		/// <summary>
		/// Null segments are skipped, and a line without segments counts as a total reject.
		/// </summary>
		public bool IsTotalReject()
		{
			bool allchildrenTotalReject = true;
			foreach ( TextLineSegment segment in _children )
			{
				if ( segment != null )
				{
					if ( !segment.IsTotalReject() )
					{
						allchildrenTotalReject = false; // one segment is not a total reject
						break;
					}
				}
			}
			return ( allchildrenTotalReject );
		}


		public bool HasValidFontInfo( out bool validFamily )
		{
			bool hasFonts = false;
			validFamily = false;
			if ( this.FontProperties != null && this.FontProperties.Count > 0 )
			{
				hasFonts = true;
				FontFamily family = this.FontProperties[0].FontFamily;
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

		#region Character statistics methods

		/// <summary>
		/// Mean and variance of width and height over letter and digit characters. The gap
		/// statistics use only pairs of neighbouring letters or digits in the same segment; -1
		/// marks a value with no samples.
		/// </summary>
		public void GetCharacterSizeStatistics( out int avWidth, out int varWidth, out int avHeight, out int varHeight, out int avDistance, out int varDistance, out int totalCharacterCount, out int nonSeparatorCharacterCount )
		{
			double sumWidth = 0;
			double sumSqrWidth = 0;

			double sumHeight = 0;
			double sumSqrHeight = 0;

			double sumDistance = 0;
			double sumSqrDistance = 0;

			totalCharacterCount = 0;
			nonSeparatorCharacterCount = 0;
			int nonRealCounter = 0;

			// gather information from the characters of all segments
			foreach ( TextLineSegment segment in this.TextLineSegments )
			{
				IntParallelogram prevGeo = null;

				// Counts all children, including separators and characters without proposals.
				totalCharacterCount += segment.GetNumberOfChildren();

				foreach ( Character child in segment.Characters )
				{
					if ( child.Proposals.Count > 0 )
					{
						if ( child.Proposals[0].IsLetterOrDigit() ) // ignore separators.
						{
							nonSeparatorCharacterCount++;

							IntParallelogram currGeo = child.Geometry;
							double width = currGeo.GetWidth();
							sumWidth += width;
							sumSqrWidth += width * width;
							double height = currGeo.GetHeight();
							sumHeight += height;
							sumSqrHeight += height * height;

							if ( prevGeo != null )
							{
								// The gap is the distance from this character's P2 to the line
								// through the previous character's TopRight along E2.
								double dist = currGeo.P2.GetAbsoluteDistanceFromLine( prevGeo.TopRight, prevGeo.E2 );
								sumDistance += dist;
								sumSqrDistance += dist * dist;
								nonRealCounter++;
							}
							prevGeo = currGeo;
						}
						else
						{
							// A separator or a character without proposals breaks the chain, so no
							// gap is measured across it.
							prevGeo = null;
						}
					}
					else
					{
						prevGeo = null;
					}
				}
			}

			// calculate the resulting statistical moments. Mean (only first moment) and variance (combination of first and second moment) 
			if ( nonSeparatorCharacterCount != 0 ) // avoid divison by zero
			{
				sumWidth /= nonSeparatorCharacterCount;
				sumSqrWidth /= nonSeparatorCharacterCount;
				// variance: mean of squares minus square of mean
				sumSqrWidth -= ( sumWidth * sumWidth );
				// set results from doubles to integers
				avWidth = EvroLia.Geometry.Constants.DoubleToInt( sumWidth );
				// Variance is E[x²] − E[x]². Example: widths 10 and 14 give 148 − 144 = 4.
				varWidth = EvroLia.Geometry.Constants.DoubleToInt( sumSqrWidth );
				// repeat first steps for other parameters
				sumHeight /= nonSeparatorCharacterCount;
				sumSqrHeight /= nonSeparatorCharacterCount;
				sumSqrHeight -= ( sumHeight * sumHeight );
				avHeight = EvroLia.Geometry.Constants.DoubleToInt( sumHeight );
				varHeight = EvroLia.Geometry.Constants.DoubleToInt( sumSqrHeight );
			}
			else
			{
				avWidth = varWidth = avHeight = varHeight = -1;
			}

			if ( nonRealCounter != 0 ) // avoid division by zero
			{
				sumDistance /= nonRealCounter;
				sumSqrDistance /= nonRealCounter;
				sumSqrDistance -= ( sumDistance * sumDistance );
				avDistance = EvroLia.Geometry.Constants.DoubleToInt( sumDistance );
				varDistance = EvroLia.Geometry.Constants.DoubleToInt( sumSqrDistance );
			}
			else
			{
				avDistance = varDistance = -1;
			}
		}
		#endregion


		#region Constructor help methods
		protected void Initialize( IntParallelogram geometry, TextBlock parentBlock )
		{
			this.Geometry = geometry;
			// Adds the line to the parent block's children, which also sets the ordering position
			// to the end of that block.
			parentBlock.AddChild( this );
		}
		#endregion
	}
	#endregion
}
