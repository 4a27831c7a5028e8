/*
 * Index-map resampler using no interpolation and the FixedSizeAlt resize mode, carrying an
 * unsigned Offset set at construction.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace Pipelines
{
	internal class OffsetResampler : Conversion.IndexedResampler
	{
		public uint Offset;

		public OffsetResampler(ImGearDIB image, uint offset)
			: base(image, ImGearInterpolations.NONE, Imaging.ResizeMode.FixedSizeAlt, Imaging.AlignMode.DefaultAlign)
		{
			Offset = offset;
		}
	}
}
