/*
 * Copies the extra channels of each pixel from a source row buffer to a destination row buffer,
 * skipping the copy when either start equals Unmapped. The factory checks the layout's element
 * kind before building one.
 */
namespace  Conversion {
	internal class RowCopyRemapper : Imaging.ChannelRemapper {
		protected RowCopyRemapper(ImageGear.Core.ImGearColorSpace source, int sourceStride, ImageGear.Core.ImGearColorSpace destination, int destinationStride) : base(source, sourceStride, destination, destinationStride) {
		}

		public override void Remap(ImageGear.Core.ImGearArrayRef source, ImageGear.Core.ImGearArrayRef destination, int count) {
			if (Imaging.ChannelRemapper.Unmapped != this.SourceStart && Imaging.ChannelRemapper.Unmapped != this.DestStart) {
				int sourceIndex = source.Offset + this.SourceStart;
				int destinationIndex = destination.Offset + this.DestStart;
				// Copies from each extra start to the end of the shorter pixel tail; e.g. stride 4
				// with start 3 and stride 5 with start 4 both leave 1 value per pixel.
				int length = System.Math.Min(this.SourceStride - this.SourceStart, this.DestStride - this.DestStart);
				while (count-- != 0) {
					System.Array.Copy(source.Content, sourceIndex, destination.Content, destinationIndex, length);
					sourceIndex += this.SourceStride;
					destinationIndex += this.DestStride;
				}
			}
		}

		public static RowCopyRemapper Create(ColorTransform.TransformLayout layout, ImageGear.Core.ImGearColorSpace source, int sourceStride, ImageGear.Core.ImGearColorSpace destination, int destinationStride) {
			Imaging.PlanValidator.AssertKnownDepth(layout);
			return new RowCopyRemapper(source, sourceStride, destination, destinationStride);
		}
	}
}
