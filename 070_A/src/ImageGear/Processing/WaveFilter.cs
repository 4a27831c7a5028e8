/*
 * Builds a damped sine table like the ripple's, but distance is measured across straight lines at
 * the given angle. Pixels at the same distance from the line through the origin move alike,
 * shifted by the displacement along (sin angle, cos angle). The center is (0, 0), and WaveEffect
 * runs the filter in place.
 */
using System;
using ImageGear.Core;
using A;

namespace ImageGear.Processing
{
	// Damped straight waves running along the given angle
	internal class WaveFilter : DisplacementFilter
	{
		private double m_Slope;
		private double m_SlopeNorm;
		private bool m_Vertical;
		private double m_Sin;
		private double m_Cos;
		private double m_Period;

		public WaveFilter( Annotations.Model.AlignedDib image, float angle, float amplitude, float frequency, float phase, float damping,
			bool interpolate, ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
			: base( image, new ImGearPoint( 0, 0 ), 0, interpolate, background, firstChannel, lastChannel, area )
		{
			int areaWidth = ((RectangleFilterBase)this).C;
			int areaHeight = ((RectangleFilterBase)this).D;
			// The area's diagonal: 3 by 4 gives sqrt(25.5), truncated to 5.
			m_Radius = (int)Math.Sqrt( areaWidth * areaWidth + areaHeight * areaHeight + 0.5 );

			double step = 1.0 / ( m_Radius - 1 );
			m_Displacements = new double[m_Radius];
			double angularFrequency = 2 * Math.PI * frequency * m_Radius;
			amplitude *= 100f;
			damping *= m_Radius;

			// Within 1e-6 of pi / 2 the tangent grows without bound, so GetDistance uses x
			// directly.
			if( ( angle - Math.PI / 2 ) * ( angle - Math.PI / 2 ) < 1e-12 )
			{
				m_Slope = 1.0;
				m_SlopeNorm = 1.0;
				m_Vertical = true;
			}
			else
			{
				m_Slope = Math.Tan( angle );
				m_SlopeNorm = Math.Sqrt( m_Slope * m_Slope + 1.0 );
				m_Vertical = false;
			}

			// A zero frequency has no period; GetDistance then wraps by the radius.
			if( frequency * frequency < 1e-12 )
				m_Period = -1.0;
			else
				m_Period = 1.0 / frequency;

			m_Sin = Math.Sin( angle );
			m_Cos = Math.Cos( angle );

			double position = 0.0;
			for( int i = 0; i < m_Radius; i++, position += step )
				m_Displacements[i] = Math.Exp( -damping * position ) * Math.Sin( phase + angularFrequency * position ) * amplitude;
		}

		public override double GetDistance( int x, int y )
		{
			if( m_Vertical )
				return x;

			// Signed distance of (x, y) from the line through the origin with slope tan(angle);
			// angle 0 gives y.
			double distance = ( y - m_Slope * x ) / m_SlopeNorm;
			if( m_Period < 0.0 )
			{
				// Adds whole radii or periods until the distance is non-negative, so it can index
				// the table.
				while( distance < 0.0 )
					distance += m_Radius;
			}
			else
			{
				while( distance < 0.0 )
					distance += m_Period;
			}
			return distance;
		}

		public override void GetSourcePosition( double displacement, int x, int y, out double sourceX, out double sourceY )
		{
			// Angle 0 gives sin 0 and cos 1, so pixels move only vertically.
			sourceX = x + m_Sin * displacement;
			sourceY = y + m_Cos * displacement;
		}
	}

	internal class WaveEffect
	{
		public static ImGearDIB Apply( ImGearDIB dib, float angle, float amplitude, float frequency, float phase, float damping,
			bool interpolate, ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
		{
			Annotations.Model.AlignedDib image = (Annotations.Model.AlignedDib)dib;
			WaveFilter filter = new WaveFilter( image, angle, amplitude, frequency, phase, damping,
				interpolate, background, firstChannel, lastChannel, area );
			filter.Apply();
			return image;
		}
	}
}
