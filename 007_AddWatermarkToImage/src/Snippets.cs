using System;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Processing;

namespace AddWatermarkToImage
{
	public static class Snippets
	{
		/// <summary>
		/// Creates a text watermark page
		/// </summary>
		/// <param name="isGray">Is target image grayscale.</param>
		/// <returns>Text watermark ImGearPage.</returns>
		public static ImGearRasterPage CreateTextWatermarkPage(bool isGray)
		{
			ImGearRGBQuad barTextForeColor = new ImGearRGBQuad(0, 0, 0);

			// Specify white background color.
			ImGearRGBQuad barBackgroundColor = new ImGearRGBQuad(255, 255, 255);

			// Create black bold "DRAFT" text on white background with Arial font of 180 point size in an 820x300 area.
			ImGearARTText textArt = new ImGearARTText(new ImGearRectangle(820, 300), "DRAFT", barTextForeColor, ImGearARTTextType.FILLED, 255, barBackgroundColor, null, true, 255, "Arial", 180, ImGearARTFontStyles.Bold, null, null);

			ImGearARTPage artTemplate = new ImGearARTPage();
			artTemplate.AddMark(textArt, ImGearARTCoordinatesType.IMAGE_COORD);

			ImGearColorSpaceIDs colorSpace;
			ImGearColorSpaceIDs alphaColorSpace;
			int[] channelDepths;
			if (isGray)
			{
				colorSpace = ImGearColorSpaceIDs.COLORSPACE_GRAY;
				alphaColorSpace = ImGearColorSpaceIDs.EXTRA_GRAY_ALPHA;
				channelDepths = new int[] { 8 };

			}
			else
			{
				colorSpace = ImGearColorSpaceIDs.COLORSPACE_RGB;
				alphaColorSpace = ImGearColorSpaceIDs.EXTRA_RGB_ALPHA;
				channelDepths = new int[] { 8, 8, 8 };
			}

			// Create ImageGear Page
			ImGearRasterPage watermarkPage = new ImGearRasterPage(820, 300, new ImGearColorSpace(colorSpace), channelDepths, true);

			// Draw Art to Page
			watermarkPage = (ImGearRasterPage)ImGearART.BurnIn(watermarkPage, artTemplate, ImGearARTBurnInOptions.BLACK_DRAFT, null);

			// Convert colorspace to colorspace with alpha channel.
			ImGearRasterProcessing.ConvertColorSpace(watermarkPage, new ImGearColorSpace(alphaColorSpace));

			// The alpha conversion appends one channel: 2 bytes per pixel for gray, 4 for RGB,
			// with alpha last. The loop steps by that count and assumes 8-bit channels.
			int channelCount = channelDepths.Length + 1;
			for (int y = 0; y < watermarkPage.DIB.Height; y++)
			{
				ImGearArrayRef rowContent = watermarkPage.DIB.GetRaster(y);
				byte[] rowBytes = (byte[])rowContent.Content;
				for (int x = 0; x < watermarkPage.DIB.Width * channelCount; x += channelCount)
				{
					// Get the address of x'th pixel.
					int destAddress = rowContent.Offset + x;

					// Check whether any color channel of the pixel is non-zero.
					bool isPartOfText = false;
					// Only the colour channels are tested; any non-zero value counts as text, so
					// white background pixels are text too and black text pixels are background.
					for (int i = 0; i < channelCount - 1; i++)
					{
						if (rowBytes[destAddress + i] != 0)
						{
							isPartOfText = true;
							break;
						}
					}

					if (isPartOfText)
					{
						// Set the pixel's alpha value to 0.
						rowBytes[destAddress + channelCount - 1] = 0;
					}
					else
					{
						// Set the pixel's alpha value to 127.
						rowBytes[destAddress + channelCount - 1] = 127;
					}
				}
			}
			return watermarkPage;
		}

		/// <summary>
		/// Apply watermark to main image.
		/// </summary>
		/// <param name="mainPage">Destination ImGearRasterPage.</param>
		/// <param name="watermarkPage">Watermark ImGearRasterPage.</param>
		public static void ApplyWatermark(ImGearRasterPage mainPage, ImGearRasterPage watermarkPage)
		{
			double scale = Math.Min(mainPage.DIB.Width / 1.5 / watermarkPage.DIB.Width, mainPage.DIB.Height / 1.5 / watermarkPage.DIB.Height);
			int newX = (int)Math.Round(watermarkPage.DIB.Width * scale);
			int newY = (int)Math.Round(watermarkPage.DIB.Height * scale);

			// Integer halving can shift the watermark left or up by one pixel when sizes are odd.
			int startX = mainPage.DIB.Width / 2 - (newX / 2);
			int startY = mainPage.DIB.Height / 2 - (newY / 2);

			// Resize the watermark page
			ImGearProcessing.Resize(watermarkPage, newX, newY, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.AVERAGE));

			// Sets watermark channel depths to be same with mainPage.
			if (watermarkPage.DIB.ChannelDepths[0] != mainPage.DIB.ChannelDepths[0])
			{
				int[] channelDepths = new int[watermarkPage.DIB.ChannelDepths.Length];
				for (int i = 0; i < channelDepths.Length; ++i)
				{
					channelDepths[i] = mainPage.DIB.ChannelDepths[0];
				}

				ImGearRasterProcessing.ChangeChannelDepths(watermarkPage, channelDepths);
			}

			// Blend it in
			ImGearRasterProcessing.BlendWithAlpha(mainPage, startX, startY, watermarkPage);
		}
	}
}
