/*
 * Overlays extra image channels onto a pixel already converted to blue, green, red. The
 * constructor resolves each channel once into an RGB color, an opacity percent and a visibility
 * flag; Composite then blends each visible channel in turn over the destination, each on top of
 * the previous.
 */
using ImageGear.Core;

namespace Imaging
{
	internal class ExtraChannelCompositor
	{
		private int firstChannel;

		private int count;

		private ImGearRGBQuad[] colors;

		private bool[] visible;

		private int[] opacities;

		public ExtraChannelCompositor(int firstChannel, ImGearExtraChannelInfo[] channels, ImGearDisplayChannels displayChannels, Resampler.ResampleState state)
		{
			this.firstChannel = firstChannel;
			if (channels == null)
			{
				count = 0;
				return;
			}
			// Channels of neither info type, or spot channels whose color is found in no book,
			// stay invisible.
			count = channels.GetLength(0);
			colors = new ImGearRGBQuad[count];
			visible = new bool[count];
			opacities = new int[count];
			for (int i = 0; i < count; i++)
			{
				visible[i] = false;
				ImGearPixel pixel = null;
				ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Ex);
				if (channels[i] is ImGearColorChannelInfo)
				{
					ImGearColorChannelInfo colorInfo = (ImGearColorChannelInfo)channels[i];
					pixel = colorInfo.GetColorValueCopy8();
					colorSpace = colorInfo.ColorSpace;
					opacities[i] = colorInfo.Opacity;
				}
				else if (channels[i] is ImGearSpotChannelInfo)
				{
					ImGearSpotChannelInfo spotInfo = (ImGearSpotChannelInfo)channels[i];
					ImGearSpotColorVendorID vendorID = spotInfo.VendorID;
					long colorID = spotInfo.ColorID;
					opacities[i] = spotInfo.Opacity;
					ImGearColorBook colorBook = ImGearColorBooks.Get(vendorID);
					ImGearColorBookColor bookColor = null;
					// When the vendor has no book, the first synonym that has one is used, even if
					// that book lacks the color.
					if (colorBook == null)
					{
						ImGearSpotColorVendorID[] synonyms = ImGearColorBooks.GetSynonyms(vendorID);
						foreach (ImGearSpotColorVendorID synonym in synonyms)
						{
							colorBook = ImGearColorBooks.Get(synonym);
							if (colorBook != null)
							{
								bookColor = colorBook.Get(colorID);
								break;
							}
						}
					}
					else
					{
						bookColor = colorBook.Get(colorID);
					}
					if (bookColor == null)
					{
						continue;
					}
					pixel = bookColor.GetColorValueCopy();
					colorSpace = bookColor.ColorSpace;
				}
				if (pixel != null)
				{
					byte[] values = new byte[colorSpace.ColorChannelCount];
					byte[] rgb = new byte[3];
					for (int j = 0; j < colorSpace.ColorChannelCount; j++)
					{
						values[j] = (byte)pixel[j];
					}
					// The channel color goes through the same converter lookup as image pixels,
					// with depth 1 and precision equal to its channel count; the output is blue,
					// green, red, so rgb[2] is red.
					ColorConverter converter = ColorConverter.GetIndexedConverter(colorSpace.Value, 1, colorSpace.ColorChannelCount, state?.Tiles);
					converter.Transfer(values, 0, i, 0);
					converter.Convert(values, 0, rgb, 0);
					colors[i] = new ImGearRGBQuad((int)rgb[2], (int)rgb[1], (int)rgb[0]);
					if (displayChannels != null && displayChannels.Count > firstChannel + i)
					{
						visible[i] = displayChannels[firstChannel + i].Visible;
					}
					else
					{
						visible[i] = true;
					}
				}
			}
		}

		public void Composite(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			for (int i = 0; i < count; i++)
			{
				if (!visible[i])
				{
					continue;
				}
				uint value = source[sourceOffset + firstChannel + i];
				uint opacity = (uint)opacities[i];
				// Byte 255 leaves the destination as is and 0 paints the full channel color;
				// opacity is a percentage that pulls the value toward 255. Value 0 at opacity 50
				// gives 255 - 255 * 50 / 100 = 128, about half coverage.
				value = 255u - (255u - value) * opacity / 100u;
				ImGearRGBQuad color = colors[i];
				destination[destinationOffset + 2] = (byte)((128 + (255 - value) * color.Red + value * destination[destinationOffset + 2]) / 255);
				destination[destinationOffset + 1] = (byte)((128 + (255 - value) * color.Green + value * destination[destinationOffset + 1]) / 255);
				destination[destinationOffset] = (byte)((128 + (255 - value) * color.Blue + value * destination[destinationOffset]) / 255);
			}
		}
	}
}
