/*
 * Builds a damped sine displacement table whose radius reaches the farthest corner of the
 * processed area, so no pixel of the area is skipped for lying beyond the radius. The displacement
 * is added to both coordinates, so each pixel shifts along the diagonal. RippleEffect runs the
 * filter in place and returns the same image.
 */
using System;
using ImageGear.Core;
using A;

namespace ImageGear.Processing
{
	// Damped circular waves around the center that cover the whole processed area
	internal class RippleFilter : DisplacementFilter
	{
		public RippleFilter( Annotations.Model.AlignedDib image, ImGearPoint center, float amplitude, float frequency, float phase, float damping,
			bool interpolate, ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
			: base( image, center, 0, interpolate, background, firstChannel, lastChannel, area )
		{
			int areaLeft = ((RectangleFilterBase)this).A;
			int areaTop = ((RectangleFilterBase)this).B;
			int areaWidth = ((RectangleFilterBase)this).C;
			int areaHeight = ((RectangleFilterBase)this).D;

			// The radius reaches the farthest corner of the area
			int leftDx = m_Center.X - areaLeft;
			int dy = m_Center.Y - areaTop;
			int topLeft = leftDx * leftDx + dy * dy;
			dy = m_Center.Y - ( areaTop + areaHeight - 1 );
			int bottomLeft = leftDx * leftDx + dy * dy;
			int rightDx = m_Center.X - ( areaLeft + areaWidth - 1 );
			int bottomRight = rightDx * rightDx + dy * dy;
			dy = m_Center.Y - areaTop;
			int topRight = rightDx * rightDx + dy * dy;

			// Takes the largest squared distance and rounds its root: center (0, 0) with a 4 by 3
			// area at the origin gives 0, 4, 13 and 9, so radius 4.
			m_Radius = topLeft;
			if( m_Radius < bottomLeft )
				m_Radius = bottomLeft;
			if( m_Radius < bottomRight )
				m_Radius = bottomRight;
			if( m_Radius < topRight )
				m_Radius = topRight;
			m_Radius = (int)( Math.Sqrt( m_Radius ) + 0.5 );

			// Position goes from 0 at entry 0 to 1 at the last entry, so the sine runs frequency *
			// radius cycles over the table and damping is scaled by the radius.
			double step = 1.0 / ( m_Radius - 1 );
			m_Displacements = new double[m_Radius];
			double angularFrequency = 2 * Math.PI * frequency * m_Radius;
			amplitude *= 100f;
			damping *= m_Radius;

			double position = 0.0;
			for( int i = 0; i < m_Radius; i++, position += step )
				m_Displacements[i] = Math.Exp( -damping * position ) * Math.Sin( phase + angularFrequency * position ) * amplitude;
		}

		/// <summary>
		/// Adds rather than scales, so the displacement is a shift in pixels.
		/// </summary>
		public override void GetSourcePosition( double displacement, int x, int y, out double sourceX, out double sourceY )
		{
			sourceX = x + displacement;
			sourceY = y + displacement;
		}
	}

	internal class RippleEffect
	{
		public static ImGearDIB Apply( ImGearDIB dib, ImGearPoint center, float amplitude, float frequency, float phase, float damping,
			bool interpolate, ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
		{
			Annotations.Model.AlignedDib image = (Annotations.Model.AlignedDib)dib;
			RippleFilter filter = new RippleFilter( image, center, amplitude, frequency, phase, damping,
				interpolate, background, firstChannel, lastChannel, area );
			filter.Apply();
			return image;
		}
	}
}
