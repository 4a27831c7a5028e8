/*
 * Defines the transfer contract: bind a target array for a pixel count, fill or read Buffer, then
 * Commit to the target or Fetch from it. Its factories pick a transfer for a depth list, a layout
 * and a kind. The kinds a, B and b match the byte, short and int arrays that
 * SampleArray.CreateArray makes.
 */
using App.ByteConversion;
using BitmapFormats;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal abstract class BufferTransfer
	{
		public abstract ImGearArrayRef Buffer { get; }

		public abstract void Bind(ImGearArrayRef array, int count);

		public abstract void Commit();

		public abstract void Fetch();

		public static BufferTransfer CreateTransfer(int[] channelDepths, PixelFormats.ColorModelKind kind)
		{
			// Using the depths as their own layout means no channel reordering is planned.
			return BufferTransfer.CreateTransferWithDims(channelDepths, kind, channelDepths);
		}

		public static BufferTransfer CreateTransferWithDims(int[] channelDepths, PixelFormats.ColorModelKind kind, int[] layout)
		{
			// The cuB kind always goes to a run-length row stream, with the first layout entry as
			// its depth.
			if (PixelFormats.A(channelDepths) == PixelFormats.ColorModelKind.cuB)
			{
				return RowTransferFactory.Create(kind, layout[0]);
			}
			PixelFormats.ColorModelKind sourceKind = PixelFormats.B(channelDepths);
			// When depths and layout match, no reordering is needed: the same kind passes through
			// and another kind converts by channel count.
			if (ArrayCodec.CompareArrays(channelDepths, layout) == 0)
			{
				if (kind == sourceKind)
				{
					return new PassThroughAdapter();
				}
				return BufferTransfer.CreateTransferByKind(sourceKind, kind, channelDepths.Length);
			}
			// When the layout differs, a ChannelMapper built from layout and depths maps the
			// channels during the copy.
			return BufferTransfer.CreateTransferFromPlan(sourceKind, kind, new ChannelMapper(layout, channelDepths));
		}

		public static BufferTransfer CreateTransferByKind(PixelFormats.ColorModelKind source, PixelFormats.ColorModelKind target, int channelCount)
		{
			// The source kind picks the factory and the target kind picks the stream it builds;
			// unknown source kinds raise PARAMETER_HAS_INVALID_VALUE.
			switch (source)
			{
			case PixelFormats.ColorModelKind.a:
				return PackedTransferFactory.Create(target, channelCount);
			case PixelFormats.ColorModelKind.B:
				return AdapterFactory.Create(target, channelCount);
			case PixelFormats.ColorModelKind.b:
				return PackedAdapterFactory.Create(target, channelCount);
			default:
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.c(), (int)source);
				return null;
			}
		}

		public static BufferTransfer CreateTransferFromPlan(PixelFormats.ColorModelKind source, PixelFormats.ColorModelKind target, ChannelMapper mapper)
		{
			switch (source)
			{
			case PixelFormats.ColorModelKind.a:
				return PackedTransferFactory.CreateFromPlan(target, mapper);
			case PixelFormats.ColorModelKind.B:
				return AdapterFactory.Create(target, mapper);
			case PixelFormats.ColorModelKind.b:
				return PackedAdapterFactory.Create(target, mapper);
			default:
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.c(), (int)source);
				return null;
			}
		}
	}
}
