/*
 * Base for per-pixel extra-channel copiers: it records where extra channels start in each color
 * space and the per-pixel stride on each side, with Unmapped (-1) as the start value that
 * subclasses skip.
 */
namespace  Imaging {
	internal abstract class ChannelRemapper {
		protected int SourceStart = Unmapped;
		protected int SourceStride;
		protected int DestStart = Unmapped;
		protected int DestStride;
		protected static readonly int Unmapped = -1;

		public ChannelRemapper(ImageGear.Core.ImGearColorSpace source, int sourceStride, ImageGear.Core.ImGearColorSpace destination, int destinationStride) {
			this.SourceStart = source.ExtraStartIndex;
			this.SourceStride = sourceStride;
			this.DestStart = destination.ExtraStartIndex;
			this.DestStride = destinationStride;
		}

		public abstract void Remap(ImageGear.Core.ImGearArrayRef source, ImageGear.Core.ImGearArrayRef destination, int count);
	}
}
