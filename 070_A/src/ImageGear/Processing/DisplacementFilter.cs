/*
 * Moves an image's pixels in place around a center point. Apply clips the bounds from GetBounds to
 * the processed area. For each pixel in them it gets a distance from GetDistance, a displacement
 * from m_Displacements and a source position from GetSourcePosition. It then copies or bilinearly
 * blends the source channels. Sources are read from m_Region, a copy made before any write, so
 * moved pixels never feed later ones. Subclass constructors must fill m_Displacements with
 * m_Radius entries before Apply runs, and subclasses may override the distance, source and bounds
 * methods.
 */
using System;
using ImageGear.Core;
using A;

namespace ImageGear.Processing
{
	// Base of the effects that move the pixels around a center by a displacement
	// taken from a table indexed by the distance to the center.
	internal class DisplacementFilter : ChannelRangeFilterBase
	{
		protected ImGearPoint m_Center;
		protected int m_Radius;
		protected Annotations.Model.AlignedDib m_Image;
		protected Annotations.Model.AlignedDib m_Region;
		/// <summary>
		/// Indexed by whole distance from 0 to m_Radius - 1; GetDisplacement blends neighbouring
		/// entries.
		/// </summary>
		protected double[] m_Displacements;
		protected bool m_Interpolate;
		/// <summary>
		/// Null means no background, so out-of-range sources take the nearest copied pixel instead
		/// of a background row or column.
		/// </summary>
		protected ImGearPixel m_Background;

		public DisplacementFilter( Annotations.Model.AlignedDib image, ImGearPoint center, int radius, bool interpolate,
			ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
			: base( (ImGearDIB)image, firstChannel, lastChannel, area )
		{
			m_Image = image;
			m_Center = center;
			m_Radius = radius;
			m_Interpolate = interpolate;
			// Caps K below the background's channel count, e.g. a 3-channel background with K = 3
			// sets K to 2.
			if( (object)background != null && background.ChannelCount <= K )
				K = background.ChannelCount - 1;
			m_Background = background;
		}

		/// <summary>
		/// Euclidean distance from the center, e.g. (3, 4) gives 5; Apply leaves pixels at m_Radius
		/// or beyond unchanged.
		/// </summary>
		public virtual double GetDistance( int x, int y )
		{
			return Math.Sqrt( x * x + y * y );
		}

		/// <summary>
		/// Coordinates are relative to the center, so this scales the vector: displacement 0.5 at
		/// (4, -2) reads from (2, -1).
		/// </summary>
		public virtual void GetSourcePosition( double displacement, int x, int y, out double sourceX, out double sourceY )
		{
			sourceX = x * displacement;
			sourceY = y * displacement;
		}

		/// <summary>
		/// Extent relative to the center: radius 3 gives -2 to 2 on both axes.
		/// </summary>
		public virtual void GetBounds( out int left, out int right, out int top, out int bottom )
		{
			left = -m_Radius + 1;
			right = m_Radius - 1;
			top = -m_Radius + 1;
			bottom = m_Radius - 1;
		}

		// Limits the bounds relative to the center to the processed area
		private bool ClipBounds( out int left, out int right, out int top, out int bottom )
		{
			GetBounds( out left, out right, out top, out bottom );

			int areaLeft = ((RectangleFilterBase)this).A;
			int areaTop = ((RectangleFilterBase)this).B;
			int areaWidth = ((RectangleFilterBase)this).C;
			int areaHeight = ((RectangleFilterBase)this).D;

			// Each bound is clamped separately so that center plus bound stays inside the area.
			top = ClipToRange( top, m_Center.Y, areaTop, areaHeight );
			bottom = ClipToRange( bottom, m_Center.Y, areaTop, areaHeight );
			left = ClipToRange( left, m_Center.X, areaLeft, areaWidth );
			right = ClipToRange( right, m_Center.X, areaLeft, areaWidth );

			// False when the clipped span is empty, e.g. radius 0 gives left 1 and right -1.
			return right >= left && bottom >= top;
		}

		/// <summary>
		/// Keeps center + value within start to start + length - 1: with center 10, start 0 and
		/// length 15, value -12 gives -10 and value 6 gives 4.
		/// </summary>
		private static int ClipToRange( int value, int center, int start, int length )
		{
			if( center + value < start )
				return start - center;
			if( center + value >= start + length )
				return start + length - center - 1;
			return value;
		}

		private void GetArrays( out byte[] image8, out short[] image16, out int[] image32,
			out byte[] region8, out short[] region16, out int[] region32 )
		{
			image8 = null;
			image16 = null;
			image32 = null;
			region8 = null;
			region16 = null;
			region32 = null;

			// Only the pair matching the depth is set; any other depth leaves all six null.
			switch( m_Image.BitsPerChannel )
			{
				case 8:
					image8 = (byte[])m_Image.ImageData;
					region8 = (byte[])m_Region.ImageData;
					break;
				case 16:
					image16 = (short[])m_Image.ImageData;
					region16 = (short[])m_Region.ImageData;
					break;
				case 32:
					image32 = (int[])m_Image.ImageData;
					region32 = (int[])m_Region.ImageData;
					break;
			}
		}

		private int GetOffset( int x, int y )
		{
			return m_Image.GetRowOffset( y + m_Center.Y ) + ( x + m_Center.X ) * I;
		}

		private double GetDisplacement( double distance )
		{
			// Linear blend of the two entries around the distance: 2.25 gives 0.75 * d[2] + 0.25 *
			// d[3].
			int lower = (int)distance;
			if( lower < 0 )
				lower = 0;
			int upper = lower + 1;
			// Keeps the upper index in the table; at distance m_Radius - 1 both indices name the
			// last entry.
			if( upper >= m_Radius )
				upper = m_Radius - 1;
			double fraction = distance - lower;
			return m_Displacements[lower] * ( 1.0 - fraction ) + m_Displacements[upper] * fraction;
		}

		// Outside the copied region an index goes to the background column or row
		// when the region touches the image edge, otherwise to the nearest copied pixel
		private static int ClampIndex( int index, int size, int copySize, bool atLowEdge, bool atHighEdge, bool hasBackground )
		{
			// Example: size 5, copySize 6 and index -1 at the image edge with a background gives
			// 5, the background column; without a background it gives 0.
			if( index < 0 )
				return hasBackground && atLowEdge ? copySize - 1 : 0;
			if( index >= size )
				return hasBackground && atHighEdge ? copySize - 1 : size - 1;
			return index;
		}

		public void Apply()
		{
			int left, right, top, bottom;
			if( !ClipBounds( out left, out right, out top, out bottom ) )
				return;

			int regionWidth = right - left + 1;
			int regionHeight = bottom - top + 1;
			bool hasBackground = (object)m_Background != null;

			// The copy gets an extra column and row filled with the background
			int copyWidth = hasBackground ? regionWidth + 1 : regionWidth;
			int copyHeight = hasBackground ? regionHeight + 1 : regionHeight;

			// Last image column and row relative to the center, used to tell whether the region
			// reaches the image border.
			int maxRight = m_Image.Width - m_Center.X - 1;
			int maxBottom = m_Image.Height - m_Center.Y - 1;

			m_Region = new Annotations.Model.AlignedDib( copyWidth, copyHeight, m_Image.ColorSpace, m_Image.ChannelDepths, true );
			if( hasBackground )
			{
				// Background fills the copy's bottom row and right column, which ClampIndex
				// targets for sources past a region side on the image border.
				for( int x = 0; x < copyWidth; x++ )
					m_Region.UpdatePixelFrom( x, copyHeight - 1, m_Background );
				for( int y = 0; y < copyHeight; y++ )
					m_Region.UpdatePixelFrom( copyWidth - 1, y, m_Background );
			}
			// Rows start at column 0 of the copy, so a region index is the center-relative
			// coordinate minus left or top.
			for( int y = top; y <= bottom; y++ )
				m_Region.UpdateRowFrom( 0, y - top, m_Image.GetRowCopy( m_Center.X + left, m_Center.Y + y, regionWidth ) );

			byte[] image8, region8;
			short[] image16, region16;
			int[] image32, region32;
			GetArrays( out image8, out image16, out image32, out region8, out region16, out region32 );

			int bitsPerChannel = m_Image.BitsPerChannel;
			int regionStride = m_Region.GetRowStride();
			// Each pixel writes channelSpan + 1 consecutive values starting at its offset.
			int channelSpan = K - J;
			bool isSigned = m_Image.Signed;

			// True when that side of the clipped region lies on the image border.
			bool atLeftEdge = left <= -m_Center.X;
			bool atRightEdge = right >= maxRight;
			bool atTopEdge = top <= -m_Center.Y;
			bool atBottomEdge = bottom >= maxBottom;

			for( int y = top; y <= bottom; y++ )
			{
				int offset = GetOffset( left, y );
				for( int x = left; x <= right; x++, offset += I )
				{
					double distance = GetDistance( x, y );
					// Corners of the square lie beyond the radius and keep their values.
					if( distance >= m_Radius )
						continue;

					double displacement = GetDisplacement( distance );
					int first = offset;
					int last = first + channelSpan;

					double sourceX, sourceY;
					GetSourcePosition( displacement, x, y, out sourceX, out sourceY );
					// Casts truncate toward zero, so the second neighbour lies away from zero:
					// -2.3 gives x0 = -2, x1 = -3 and fraction -0.3, made positive below so that
					// it weighs x1.
					int x0 = (int)sourceX;
					int y0 = (int)sourceY;
					int x1 = sourceX < 0 ? x0 - 1 : x0 + 1;
					int y1 = sourceY < 0 ? y0 - 1 : y0 + 1;
					double fractionX = sourceX - x0;
					double fractionY = sourceY - y0;

					x0 = ClampIndex( x0 - left, regionWidth, copyWidth, atLeftEdge, atRightEdge, hasBackground );
					y0 = ClampIndex( y0 - top, regionHeight, copyHeight, atTopEdge, atBottomEdge, hasBackground );

					if( m_Interpolate )
					{
						fractionX = Math.Abs( fractionX );
						fractionY = Math.Abs( fractionY );

						x1 = ClampIndex( x1 - left, regionWidth, copyWidth, atLeftEdge, atRightEdge, hasBackground );
						y1 = ClampIndex( y1 - top, regionHeight, copyHeight, atTopEdge, atBottomEdge, hasBackground );

						int index00 = y0 * regionStride + x0 * I;
						int index10 = y0 * regionStride + x1 * I;
						int index01 = y1 * regionStride + x0 * I;
						int index11 = y1 * regionStride + x1 * I;

						// Weights sum to 1: fractions 0.25 and 0.5 give 0.375, 0.125, 0.375 and
						// 0.125.
						double weight00 = ( 1.0 - fractionX ) * ( 1.0 - fractionY );
						double weight10 = fractionX * ( 1.0 - fractionY );
						double weight01 = ( 1.0 - fractionX ) * fractionY;
						double weight11 = fractionX * fractionY;

						if( bitsPerChannel == 8 )
						{
							// All four source indices advance with the channel; the cast
							// truncates.
							for( int index = first; index <= last; index++ )
								image8[index] = (byte)( region8[index00++] * weight00 + region8[index10++] * weight10 +
									region8[index01++] * weight01 + region8[index11++] * weight11 );
						}
						else if( bitsPerChannel == 16 )
						{
							if( isSigned )
							{
								for( int index = first; index <= last; index++ )
									image16[index] = (short)( region16[index00++] * weight00 + region16[index10++] * weight10 +
										region16[index01++] * weight01 + region16[index11++] * weight11 );
							}
							else
							{
								// Read as ushort so that values above 32767 weigh as positive.
								for( int index = first; index <= last; index++ )
									image16[index] = (short)( (ushort)region16[index00++] * weight00 + (ushort)region16[index10++] * weight10 +
										(ushort)region16[index01++] * weight01 + (ushort)region16[index11++] * weight11 );
							}
						}
						else
						{
							for( int index = first; index <= last; index++ )
								image32[index] = (int)( region32[index00++] * weight00 + region32[index10++] * weight10 +
									region32[index01++] * weight01 + region32[index11++] * weight11 );
						}
					}
					else
					{
						// Without interpolation the truncated position is used, with no rounding.
						int source = y0 * regionStride + x0 * I;
						if( bitsPerChannel == 8 )
						{
							for( int index = first; index <= last; index++ )
								image8[index] = region8[source++];
						}
						else if( bitsPerChannel == 16 )
						{
							for( int index = first; index <= last; index++ )
								image16[index] = region16[source++];
						}
						else
						{
							for( int index = first; index <= last; index++ )
								image32[index] = region32[source++];
						}
					}
				}
			}
		}
	}
}
