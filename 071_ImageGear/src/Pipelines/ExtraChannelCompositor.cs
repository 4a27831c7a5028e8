/*
 * Paints a row's color and spot extra channels onto its color channels, with 8-bit byte elements.
 * At construction, each extra channel description becomes a ChannelInfo holding an RGB color and
 * an opacity scaled to the layout maximum. Otherwise it becomes an invalid entry that is skipped.
 * Converters between the row's color space and RGB are chosen once. Assign caches the row,
 * converts its colors to an RGB buffer, blends in each valid channel pixel by pixel, and converts
 * the result into the cached target, read through Buffer. Process does nothing.
 */
using System;
using ImageGear.Core;
using App.ByteConversion;
using BitmapCodec;
using BitmapFormats;
using Imaging;

namespace Pipelines
{
	sealed class ExtraChannelCompositor : CachedOperation
	{
		#region Private data

		/// <summary>
		/// One entry per extra channel, in the same order as the extra elements of each pixel.
		/// </summary>
		private ChannelInfo[] channels;
		private ImGearColorSpace colorSpace;
		/// <summary>
		/// Either the cached target itself, when the row is already RGB, or a separate byte array
		/// reused across rows.
		/// </summary>
		private ImGearArrayRef rgbBuffer;
		private int rgbStride;

		private ChannelConverter toRgb;
		private ChannelConverter fromRgb;
		private Interpolator interpolator;
		private uint[] colorValues;

		#endregion

		#region Private Properties

		private void SetColorSpace(ImGearColorSpace rowCs)
		{
			colorSpace = rowCs;
		}

		private void SetChannels(ImGearExtraChannelInfo[] ecInfo)
		{
			channels = new ChannelInfo[ecInfo.Length];
			for (int i = 0; i < channels.Length; i++)
			{
                channels[i] = CreateChannelInfo(ecInfo[i]);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Initializes the converters between the row color space and Rgb.
		/// </summary>
		private void InitializeConverters()
		{
			// When the row is already RGB, the blending happens directly in the target, so fromRgb
			// has nothing left to do.
			if (rgbColorSpace.Value == colorSpace.Color)
			{
				toRgb = CopyTransform.Create(OperationFactory.DefaultLayout, rgbColorSpace.ColorChannelCount);
				fromRgb = NoOpTransform.Create();
			}
			else
			{
				toRgb = ChannelConverter.Create(OperationFactory.DefaultLayout, colorSpace, null, rgbColorSpace);
				fromRgb = ChannelConverter.Create(OperationFactory.DefaultLayout, rgbColorSpace, null, colorSpace);
			}
		}

		/// <summary>
		/// Initializes accessors for calculating color value of extra channel.
		/// </summary>
		private void InitializeInterpolator()
		{
			interpolator = Interpolator.Get(OperationFactory.DefaultLayout.Bits);
		}
		#endregion

		#region Constructor

		internal ExtraChannelCompositor(ImGearColorSpace rowCs, int srcDataChannelCount, ImGearExtraChannelInfo[] ecInfo)
			: base(srcDataChannelCount, PixelOperation.Unused, 0, PixelOperation.Unused)
		{
			SetColorSpace(rowCs);
			SetChannels(ecInfo);
			InitializeConverters();
			InitializeInterpolator();
			// Composite writes indices 0 to 2 directly, so this count must be at least three.
			colorValues = new uint[rgbColorSpace.ColorChannelCount];
		}
		#endregion

		#region PixelOperation Members

		/// <summary>
		/// Assigns a line of pixels and composites its extra channels onto the colors.
		/// </summary>
		/// <param name="pixels">Source pixels.</param>
		/// <param name="count">Pixel count.</param>
		public override void Assign(ImGearArrayRef pixels, int count)
		{
			base.Assign(pixels, count);
			if (rgbColorSpace.Value == colorSpace.Color)
			{
				rgbBuffer = target;
				rgbStride = Stride;
			}
			else
			{
				rgbStride = rgbColorSpace.ColorChannelCount;
				int required = rgbStride * rowCount;
				// The separate buffer only grows; a shorter row reuses the larger array.
				if (rgbBuffer.Content == null || required > ((System.Array)rgbBuffer.Content).Length)
					rgbBuffer = new ImGearArrayRef(new byte[required]);
			}
			Composite(pixels);
		}

		#endregion
		private void Composite(ImGearArrayRef pixels)
		{
			// Row colors are converted into RGB first; the extra-channel values are still read
			// from the original pixels.
			toRgb.Convert(pixels, Stride, rgbBuffer, rgbStride, rowCount);

			byte[] targetPixels = (byte[])pixels.Content;
			byte[] rgbPixels = (byte[])rgbBuffer.Content;

			//offset to the extra channels
			int pixelOffset = pixels.Offset + colorSpace.ExtraStartIndex;
			//offset to RGB color channels
			int rgbOffset = rgbBuffer.Offset;

			int numPixels = rowCount;
			while (numPixels-- != 0)
			{
				// Channels are applied from last to first, so the first extra channel is painted
				// last and ends on top.
				int ecInfoIndex = channels.Length;
				while (ecInfoIndex-- != 0)
				{
					if (channels[ecInfoIndex].IsValid)
					{
						//value of extra channel
						uint extraValue = targetPixels[pixelOffset + ecInfoIndex];
						colorValues[0] = channels[ecInfoIndex].Color.Red;
						colorValues[1] = channels[ecInfoIndex].Color.Green;
						colorValues[2] = channels[ecInfoIndex].Color.Blue;

						int i = rgbColorSpace.ColorChannelCount;
						while (i-- != 0)
						{
							// The extra channel's value acts as alpha. At max, the current RGB
							// value is kept; at 0, the channel's color is used; values between mix
							// the two with rounding.
							colorValues[i] = interpolator.Interpolate(/*src*/(uint)rgbPixels[rgbOffset + i], /*coefficient*/ colorValues[i], /*alpha*/extraValue);
						}

						i = rgbColorSpace.ColorChannelCount;
						while (i-- != 0)
						{
							// Opacity 100 scales to max, which makes this 0 and applies the mixed
							// color fully. Opacity 0 gives max, which leaves the pixel unchanged.
							uint nomalizedOpacity = MathUtil.maxValues[OperationFactory.DefaultLayout.Bits] - channels[ecInfoIndex].Opacity;

							rgbPixels[rgbOffset + i] = (byte)interpolator.Interpolate(/*src*/(uint)rgbPixels[rgbOffset + i], /*coefficient*/ colorValues[i], /*alpha*/nomalizedOpacity);
						}

					}
				}

				// Moves to the next pixel, with each buffer advanced by its own stride.
				pixelOffset += Stride;
				rgbOffset += rgbStride;
			}

			// Writes the blended RGB back in the row's own color space into the cached target.
			fromRgb.Convert(rgbBuffer, rgbStride, target, Stride, rowCount);
		}

		public override void Process(ImGearArrayRef pixels, int count){}

		#region Private methods definitions

		private static ChannelInfo CreateChannelInfo(ImGearExtraChannelInfo info)
		{
			// Mask variants fall through to an invalid entry, so they never paint.
			if (info is ImGearColorChannelInfo && !(info is ImGearMaskColorChannelInfo))
			{
				return CreateChannelInfo((ImGearColorChannelInfo)info);
			}
			else if ((info is ImGearSpotChannelInfo) && !(info is ImGearMaskSpotChannelInfo))
            {
				return CreateChannelInfo((ImGearSpotChannelInfo)info);
			}

			return new ChannelInfo();
		}

		private static ChannelInfo CreateChannelInfo(ImGearColorChannelInfo extraInfo)
		{
			ChannelInfo result = new ChannelInfo();

			result.IsValid = true;
			result.Color = ToRgbQuad(extraInfo.ColorSpace, extraInfo.GetColorValueCopy(), null);
			result.Opacity = ScaleOpacity((uint)extraInfo.Opacity);

			return result;
		}

		private static ChannelInfo CreateChannelInfo(ImGearSpotChannelInfo extraInfo)
		{
			ChannelInfo result = new ChannelInfo();
			// The vendor's book is looked up first. If it is missing, the synonyms are tried, and
			// the first synonym with a book ends the search, whether or not that book has the
			// color.
			ImGearColorBook colorBook = ImGearColorBooks.Get(extraInfo.VendorID);
			ImGearColorBookColor bookColor = null;
			if (colorBook == null)
			{
				//look for synonyms
				foreach (ImGearSpotColorVendorID synonim in ImGearColorBooks.GetSynonyms(extraInfo.VendorID))
				{
					colorBook = ImGearColorBooks.Get(synonim);
					if (colorBook != null)
					{
						bookColor = colorBook.Get(extraInfo.ColorID);
						break;
					}
				}
			}
			else
			{
				bookColor = colorBook.Get(extraInfo.ColorID);
			}

			// With no color found, the entry keeps its default IsValid of false and is skipped in
			// Composite.
			if (bookColor != null)
			{
				result.IsValid = true;
				result.Color = ToRgbQuad(bookColor.ColorSpace, bookColor.GetColorValueCopy(), null);
				result.Opacity = ScaleOpacity((uint)extraInfo.Opacity);
			}

			return result;
		}

		private static ImGearRGBQuad ToRgbQuad(ImGearColorSpace cs, ImGearPixel pixel, Resampler.ResampleState converter)
		{
			byte[] tmpColor = new byte[cs.ColorChannelCount];
			byte[] tmpRgb = new byte[rgbColorSpace.ColorChannelCount];

			{
				int i = tmpColor.Length;
				while (i-- != 0)
				{
					// Deeper channels keep their top 8 bits: a 16-bit value of 40000 becomes 40000
					// >> 8 = 156.
					if (pixel.BitsPerChannel > 8)
						tmpColor[i] = (byte)((uint)pixel[i] >> pixel.BitsPerChannel - 8);
					else
						tmpColor[i] = (byte)pixel[i];
				}
			}

			// An indexed converter for a single entry; every caller here passes null, so no tiles
			// are used.
			ColorConverter tmp = ColorConverter.GetIndexedConverter(cs.Color, 1, tmpColor.Length, converter != null ? converter.Tiles : null);

			tmp.Transfer(tmpColor, 0, 0, 0);
			tmp.Convert(tmpColor, 0, tmpRgb, 0);

			return new ImGearRGBQuad(tmpRgb[2], tmpRgb[1], tmpRgb[0]);
		}

		private static uint ScaleOpacity(uint opacity)
		{
			// Maps a 0 to 100 percentage onto 0 to max, truncating. 100 maps to exactly max.
			return opacity * MathUtil.maxValues[OperationFactory.DefaultLayout.Bits] / 100u;
		}

		#endregion

		#region Static data
		/// <summary>
		/// Shared by all instances as the RGB side of every conversion.
		/// </summary>
		readonly static ImGearColorSpace rgbColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
		#endregion
		
		/// <summary>
		/// A default value has IsValid false, which marks channels to skip.
		/// </summary>
		private struct ChannelInfo
		{
			public bool IsValid;
			public ImGearRGBQuad Color;
			public uint Opacity;
		}
	}
}
