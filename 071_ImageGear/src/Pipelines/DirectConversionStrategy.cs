/*
 * Strategy used when DirectOnly is set; it plans destination depths as a copy of the source depths
 * and builds a DirectTransform, which copies values without color conversion.
 */
using Conversion;
using ImageGear.Core;
using Imaging;
namespace  Pipelines {
	internal sealed class DirectConversionStrategy : ConversionDispatcher.IConversionStrategy {
		private DirectConversionStrategy() {
		}

		public bool Accepts(ConversionDispatcher.ConversionOptions options) {
			return options.DirectOnly;
		}

		public bool CanConvert(ImGearColorSpace source, ImGearColorSpace destination) {
			// Traced: 3 colors with extras to 4 colors gives difference 1 and passes; with no
			// extras on either side counts must match; 3 colors to 1 color with extras gives -2
			// and passes.
			int difference = destination.GetColorChannelCount() - source.GetColorChannelCount();
			if (source.ContainsExtra) {
				return 0 < difference || destination.ContainsExtra;
			}
			if (!destination.ContainsExtra) {
				return difference == 0;
			}
			return 0 > difference;
		}

		public bool CanConvert(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			// Both depth arrays must suit their color spaces and have equal length, since rows are
			// copied value for value.
			return ImGearColorSpace.AreDepthsValid(source, sourceDepths) && ImGearColorSpace.AreDepthsValid(destination, destinationDepths) && sourceDepths.Length == destinationDepths.Length;
		}

		public int[] ConvertChannelDepths(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination) {
			int[] depths = (int[])sourceDepths.Clone();
			if (!CanConvert(source, sourceDepths, destination, depths)) {
				return null;
			}
			return depths;
		}

		public ColorTransform CreateTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ColorTransform.TransformContext context) {
			return new DirectTransform(source, palette, sourceDepths, destination, destinationDepths, context);
		}

		public static readonly DirectConversionStrategy Instance = new DirectConversionStrategy();
	}
}
