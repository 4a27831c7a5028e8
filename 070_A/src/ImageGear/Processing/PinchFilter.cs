/*
 * Fills the displacement table for a pinch. With p = distance / radius, entry i holds f(p) / p.
 * The base scaling therefore samples from distance radius * f(p), and f(0) = 0 and f(1) = 1 keep
 * the center and the edge in place. PinchEffect runs the filter on the image in place.
 */
using System;
using ImageGear.Core;
using A;

namespace ImageGear.Processing
{
	// Scales the distance to the center by an exponential curve of the given amount
	internal class PinchFilter : DisplacementFilter
	{
		protected float m_Amount;

		public PinchFilter( Annotations.Model.AlignedDib image, ImGearPoint center, int radius, float amount, bool interpolate,
			ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
			: base( image, center, radius, interpolate, background, firstChannel, lastChannel, area )
		{
			m_Amount = amount;
			double step = 1.0 / m_Radius;
			m_Displacements = new double[m_Radius];
			if( m_Radius > 0 )
				m_Displacements[0] = 0.0;

			// Amounts within 1e-6 of zero give ratio 1, so each pixel reads itself.
			if( m_Amount * m_Amount < 1e-12 )
			{
				for( int i = 1; i < m_Radius; i++ )
					m_Displacements[i] = 1.0;
				return;
			}

			double position = step;
			// Negative amounts make f convex, so f(p) <= p and pixels read from nearer the center.
			// Positive amounts make f concave, with f(p) >= p.
			if( m_Amount < 0f )
			{
				m_Amount /= 2f;
				double scale = 1.0 / ( Math.Exp( -m_Amount ) - 1.0 );
				for( int i = 1; i < m_Radius; i++, position += step )
					m_Displacements[i] = ( Math.Exp( -m_Amount * position ) - 1.0 ) * scale / position;
				return;
			}

			m_Amount /= 2f;
			double factor = 1.0 / ( 1.0 - Math.Exp( -m_Amount ) );
			for( int i = 1; i < m_Radius; i++, position += step )
				m_Displacements[i] = ( 1.0 - Math.Exp( -m_Amount * position ) ) * factor / position;
		}
	}

	internal class PinchEffect
	{
		public static ImGearDIB Apply( ImGearDIB dib, ImGearPoint center, int radius, float amount, bool interpolate,
			ImGearPixel background, int firstChannel, int lastChannel, IImGearRectangle area )
		{
			// The same object is modified and returned.
			Annotations.Model.AlignedDib image = (Annotations.Model.AlignedDib)dib;
			PinchFilter filter = new PinchFilter( image, center, radius, amount, interpolate, background, firstChannel, lastChannel, area );
			filter.Apply();
			return image;
		}
	}
}
