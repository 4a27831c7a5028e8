using App.ByteConversion;
using Conversion;
using ImageGear.Core;
using Imaging;
namespace  Pipelines {
	/// <summary>
	/// Converts through a working buffer and stage pipeline; used whenever DirectOnly is not set.
	/// </summary>
	internal sealed class IndirectConversionStrategy : ConversionDispatcher.IConversionStrategy {
		
		private IndirectConversionStrategy() {
		}

		public bool Accepts(ConversionDispatcher.ConversionOptions options) {
			return !options.DirectOnly;
		}

		public bool CanConvert(ImGearColorSpace source, ImGearColorSpace destination) {
			// An indexed destination is only reachable from a source with the same colour channel
			// count as the indexed space.
			return indexedSpace.Value != destination.Color || indexedSpace.ColorChannelCount == source.ColorChannelCount;
		}

		public bool CanConvert(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			return ImGearColorSpace.AreDepthsValid(source, sourceDepths) && ImGearColorSpace.AreDepthsValid(destination, destinationDepths) && CanConvert(source, destination);
		}

		public int[] ConvertChannelDepths(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination) {
			// An indexed source converted to another colour space is expanded through its palette,
			// so it counts as 8 bits.
			int sourceBits = ((source.Color != destination.Color) && (indexedSpace.Value == source.Color)) ? 8 : LutDepthChecks.MaxLeadingDepth(sourceDepths, source.GetColorChannelCount());
			int limit = LutDepthChecks.MaxDepthFor(destination.Color);
			// Clamps to the destination limit, for example a 16-bit source and an 8-bit limit give
			// 8.
			int bits = (limit < sourceBits) ? limit : sourceBits;
			int sourceExtras = source.GetExtraChannelCount(sourceDepths);
			// A destination with extras always gets at least one extra channel, even when the
			// source has none.
			int destinationExtras = destination.ContainsExtra ? System.Math.Max(1, sourceExtras) : 0;
			int[] depths = new int[destination.GetColorChannelCount() + destinationExtras];
			ArrayCodec.FillIntRange(depths, 0, destination.GetColorChannelCount(), bits);
			if (0 < destinationExtras) {
				if (0 < sourceExtras) {
					System.Array.Copy(sourceDepths, source.ExtraStartIndex, depths, destination.ExtraStartIndex, destinationExtras);
				} else {
					// With no source extras to copy, the new extras take the source colour bit
					// depth before it is clamped.
					ArrayCodec.FillIntRange(depths, destination.ExtraStartIndex, destinationExtras, sourceBits);
				}
			}
			if (!CanConvert(source, sourceDepths, destination, depths)) {
				return null;
			}
			return depths;
		}

		public ColorTransform CreateTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ColorTransform.TransformContext context) {
			return new IndirectTransform(source, palette, sourceDepths, destination, destinationDepths, context);
		}
		
		private static ImGearColorSpace indexedSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
		public static readonly IndirectConversionStrategy Instance = new IndirectConversionStrategy();
	}
}
