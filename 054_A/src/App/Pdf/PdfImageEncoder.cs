/*
 * Turns one PDF image element into base64 image data and an image-cache id. BuildImageMarkup is
 * the entry point. It derives Transform from the page matrix and fills Tag with a base64 PNG of
 * any soft, position or image mask. It then either copies the encoded stream bytes directly or
 * decodes the image to an ImGear page and saves that page. The data is registered in
 * exporter.imageCache, and the id goes to ResultMarkup; an image that is already cached is not
 * encoded again.
 */
using Core;
using hb;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using System;
using System.IO;
using System.Text;

namespace App.Pdf
{
	internal class PdfImageEncoder
	{
		private ImGearPDEImage image;

		private PageMatrix matrix;

		private SvgPageExporter exporter;

		/// <summary>
		/// Both filter flags are set only by HasOnlyFilter, from the first of two filters, and tell
		/// EmbedEncodedData which text layer to strip.
		/// </summary>
		private bool hasAscii85Filter;

		private bool hasHexFilter;

		private ImGearDoubleRectangle imageSize;

		private string colorName;

		private string transform;

		private string resultMarkup;

		private string imageData;

		/// <summary>
		/// Mask data for the caller: the base64 PNG in Name, the width in Index and the height in
		/// Offset. It stays null when the image has no mask of any kind.
		/// </summary>
		private ResourceInfo tag;

		public ImGearDoubleRectangle ImageSize
		{
			get
			{
				return imageSize;
			}
			set
			{
				imageSize = value;
			}
		}

		public string ColorName
		{
			get
			{
				return colorName;
			}
			internal set
			{
				colorName = value;
			}
		}

		public string Transform
		{
			get
			{
				return transform;
			}
			internal set
			{
				transform = value;
			}
		}

		public string ResultMarkup
		{
			get
			{
				return resultMarkup;
			}
			internal set
			{
				resultMarkup = value;
			}
		}

		private string ImageData
		{
			get
			{
				return imageData;
			}
			set
			{
				imageData = value;
			}
		}

		public ResourceInfo Tag
		{
			get
			{
				return tag;
			}
			internal set
			{
				tag = value;
			}
		}

		public PdfImageEncoder(ImGearPDEImage image, PageMatrix matrix, SvgPageExporter exporter)
		{
			this.matrix = matrix;
			this.image = image;
			this.exporter = exporter;
			Tag = null;
		}

		public void BuildImageMarkup()
		{
			ImGearPDEImageAttrs iMGearPDEImageAttrs = image.GetAttributes();
			ImageSize = new ImGearDoubleRectangle(iMGearPDEImageAttrs.Width, iMGearPDEImageAttrs.Height);
			double[,] array = matrix.GetMatrix();
			// Scales by 1/Width and 1/Height. A translate by Height/2, a Y scale of -1 and a
			// translate back then mirror vertically about that line; Height/2 is integer division,
			// so a height of 5 gives 2.
			array = PageMatrix.CreateScale(array, 1.0 / (double)iMGearPDEImageAttrs.Width, 1.0 / (double)iMGearPDEImageAttrs.Height, true);
			array = PageMatrix.CreateTranslate(array, 0.0, iMGearPDEImageAttrs.Height / 2, true);
			array = PageMatrix.CreateScale(array, 1.0, -1.0, true);
			array = PageMatrix.CreateTranslate(array, 0.0, -iMGearPDEImageAttrs.Height / 2, true);
			Transform = PdfXmlWriter.FormatMatrix(array);
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			// num marks an image mask, num2 an image without the EXTERNAL flag, and num3 a
			// colour-keyed mask.
			if ((iMGearPDEImageAttrs.Flags & ImGearPDEImageAttrFlags.MASK) != 0)
			{
				num = 1;
			}
			if ((iMGearPDEImageAttrs.Flags & ImGearPDEImageAttrFlags.EXTERNAL) == 0)
			{
				num2 = 1;
			}
			// Both calls may set Tag. The position mask runs second and replaces a soft-mask Tag,
			// and an image mask replaces either one further below.
			ApplySoftMask(iMGearPDEImageAttrs);
			ApplyPositionMask(iMGearPDEImageAttrs);
			if ((iMGearPDEImageAttrs.Flags & ImGearPDEImageAttrFlags.MASKED_BY_COLOR) != 0)
			{
				num3 = 1;
			}
			bool flag = true;
			// Only an image that has no mask of any kind and is already cached skips encoding and
			// reuses the cached id.
			if (num == 0 && num3 == 0 && (iMGearPDEImageAttrs.Flags & ImGearPDEImageAttrFlags.MASKED_BY_POSITION) == 0 && !image.HasSoftMask && HasCachedImage(image))
			{
				flag = false;
			}
			if (flag)
			{
				// CanEmbedDirectly is evaluated first, so the filter flags are set before
				// EmbedEncodedData reads them.
				if (CanEmbedDirectly() && num == 0 && num3 == 0)
				{
					EmbedEncodedData(ResourceStrings.eo());
				}
				else
				{
					ImGearPage imGearPage = null;
					ImGearPDEColorSpace colorSpace = image.GetColorSpace();
					bool flag2 = false;
					// The non-short-circuit | evaluates the colour-space name even when num2 is
					// already set; an image mask has no colour space, so its name is not read.
					// The matte is white for image masks and zeroed for everything else.
					if ((num == 0 && colorSpace.Name.String == ResourceStrings.BJ()) | (num2 != 0))
					{
						ImGearRGBQuad color2;
						if (num == 0)
						{
							ImGearRGBQuad color = default(ImGearRGBQuad);
							color2 = color;
						}
						else
						{
							color2 = new ImGearRGBQuad(byte.MaxValue, byte.MaxValue, byte.MaxValue);
						}
						ImGearRGBQuad matte_color = color2;
						imGearPage = image.ToImGearPage(matte_color);
					}
					else
					{
						// GetImagePage fills flag2, which picks the palette order for 1-bit masks
						// below; on the ToImGearPage branch it stays false.
						imGearPage = image.GetImagePage(ref flag2);
					}
					if (imGearPage != null)
					{
						if (num3 != 0)
						{
							imGearPage = ApplyColorMask(imGearPage);
						}
						using (MemoryStream stream = new MemoryStream())
						{
							if (num == 0 && num3 == 0 && HasSupportedFilter(imGearPage) && CanEmbedDirectly())
							{
								SaveJpeg(imGearPage, stream);
							}
							else
							{
								// A 1-bit image mask gets a two-entry palette of white and black,
								// both with alpha 0; when flag2 is true the order swaps and index
								// 0 becomes black.
								if (num != 0 && imGearPage.DIB.BitDepth == 1)
								{
									ImGearRGBQuad[] value = (!flag2) ? new ImGearRGBQuad[2]
									{
										new ImGearRGBQuad(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0),
										new ImGearRGBQuad(0, 0, 0, 0)
									} : new ImGearRGBQuad[2]
									{
										new ImGearRGBQuad(0, 0, 0, 0),
										new ImGearRGBQuad(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0)
									};
									imGearPage.DIB.Palette = value;
								}
								SavePng(imGearPage, stream);
							}
							ImageData = Convert.ToBase64String(stream.ToArray());
						}
					}
				}
			}
			string text = string.Empty;
			if (flag)
			{
				// An image mask yields no cache id: its own PNG replaces Tag, with the size
				// rounded to int, and ResultMarkup stays empty.
				if (num != 0)
				{
					if (ImageData != null)
					{
						Tag = new ResourceInfo();
						Tag.Name = ImageData;
						Tag.Index = (int)Math.Round(ImageSize.Width);
						Tag.Offset = (int)Math.Round(ImageSize.Height);
					}
				}
				else
				{
					text = exporter.imageCache.GetOrAddImage(image, ImageData, ColorName, ImageSize.Width, ImageSize.Height).Id;
				}
			}
			else
			{
				text = exporter.imageCache.FindCachedImage(image).Id;
			}
			ResultMarkup = text;
		}

		private bool HasCachedImage(ImGearPDEImage pdeImage)
		{
			return exporter.imageCache.FindCachedImage(pdeImage) != null;
		}

		private void SavePng(ImGearPage page, MemoryStream stream)
		{
			ColorName = ResourceStrings.eP();
			ImGearSaveOptions imGearSaveOptions = new ImGearSaveOptions();
			// An image smaller than 64 pixels in area is saved without an embedded colour profile:
			// 7 by 9 (63) drops it, while 8 by 8 (64) keeps the default options.
			if (Math.Abs(ImageSize.Width * ImageSize.Height) < 64.0)
			{
				imGearSaveOptions.EmbedColorProfile = false;
			}
			ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.COPY_THROUGH, ImGearSavingFormats.PNG, imGearSaveOptions);
		}

		private void SaveJpeg(ImGearPage page, MemoryStream stream)
		{
			ColorName = ResourceStrings.eo();
			ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.COPY_THROUGH, ImGearSavingFormats.JPEG);
		}

		private void ApplyPositionMask(ImGearPDEImageAttrs attributes)
		{
			if ((attributes.Flags & ImGearPDEImageAttrFlags.MASKED_BY_POSITION) != 0)
			{
				using (ImGearPDFBasStream iMGearPDFBasStream = image.GetFillOpacity())
				{
					ImGearPage imGearPage = BuildPositionMaskPage(iMGearPDFBasStream);
					SetMaskTag(imGearPage, attributes.Width, attributes.Height);
				}
			}
		}

		private void ApplySoftMask(ImGearPDEImageAttrs attributes)
		{
			if (!image.HasSoftMask)
			{
				return;
			}
			using (ImGearPDEImage iMGearPDEImage = image.GetSoftMask())
			{
				ImGearPage imGearPage = LoadImageAsPage(iMGearPDEImage);
				SetMaskTag(imGearPage, attributes.Width, attributes.Height);
			}
		}

		/// <summary>
		/// Decodes a PDF image's raw data into an ImGear raster page. An image mask drops its
		/// colour space and is built reversed. The decode array is used only when the flag bit with
		/// value 8 is set, and a colour table only for the ResourceStrings.Bi() colour space.
		/// </summary>
		internal ImGearPage LoadImageAsPage(ImGearPDEImage pdeImage)
		{
			bool maskIsReversed = false;
			ImGearPDEColorSpace iMGearPDEColorSpace = pdeImage.GetColorSpace();
			ImGearPDEImageAttrs attributes = pdeImage.GetAttributes();
			if ((attributes.Flags & ImGearPDEImageAttrFlags.MASK) != 0)
			{
				if (iMGearPDEColorSpace != null)
				{
					iMGearPDEColorSpace.Dispose();
				}

				if (iMGearPDEColorSpace != null)
				{
					iMGearPDEColorSpace = null;
				}

				maskIsReversed = true;
			}
			int[] DecodeArray = null;
			if (((int)attributes.Flags & 8) != 0)
			{
				DecodeArray = attributes.Decode;
			}

			pdeImage.GetFilterArray();

			byte[] colorTable = null;
			if (iMGearPDEColorSpace != null && iMGearPDEColorSpace.Name.String == ResourceStrings.Bi())
			{
				colorTable = iMGearPDEColorSpace.GetCTable();
			}
			byte[] data = pdeImage.GetData();
			// Without a colour space, one component is assumed, which covers image masks.
			int num = (iMGearPDEColorSpace != null) ? iMGearPDEColorSpace.ColorComponents : 1;
			int num2 = num;
			int num3 = attributes.BitsPerComponent;
			// Single-component 1-bit data is widened to one byte per pixel; 2- and 4-bit data keep
			// their depth.
			if (num3 == 1 && num == 1)
			{
				data = ExpandBitonalData(data, attributes, DecodeArray);
				num3 = 8;
			}

			ImGearPage imGearPage = ImGearPDEImage.BuildRasterPage(attributes.Width, attributes.Height, num, num2, num3, data, colorTable, DecodeArray, maskIsReversed, default(ImGearRGBQuad));
			if (iMGearPDEColorSpace != null)
			{
				iMGearPDEColorSpace.Dispose();
			}
			return imGearPage;
		}

		/// <summary>
		/// Turns packed 1-bit rows into one byte per pixel. A set bit takes the second decode value
		/// times 255 and a clear bit the first; with no decode array, a set bit gives 255 and a
		/// clear bit 0. Rows are padded to whole bytes and read from the most significant bit: at
		/// width 10 each row takes 2 bytes, and pixel 9 is bit 6 of the row's second byte.
		/// </summary>
		private byte[] ExpandBitonalData(byte[] data, ImGearPDEImageAttrs attributes, int[] decode)
		{
			if (attributes.BitsPerComponent == 1)
			{
				int num = 1;
				int num2 = 0;
				if (decode != null)
				{
					num = ImGearPDF.FixedRoundToInt(decode[1]);
					num2 = ImGearPDF.FixedRoundToInt(decode[0]);
				}
				num2 *= 255;
				num *= 255;
				int width = attributes.Width;
				int height = attributes.Height;
				// The long arithmetic keeps the needed-size product from overflowing int. Negative
				// sizes, null data or short data throw InvalidDataException.
				if (width < 0 || height < 0 || data == null || (width + 7L) / 8 * height > data.Length)
				{
					throw new InvalidDataException("Image data is shorter than its declared size.");
				}
				byte[] array = new byte[(long)width * height];
				int num3 = 0;
				int num4 = (width + 7) / 8;
				for (int i = 0; i < height; i++)
				{
					int num5 = i * width;
					for (int j = 0; j < width; j++)
					{
						int num6 = j / 8;
						int num7 = 7 - j % 8;
						array[num5 + j] = (byte)(((data[num3 + num6] & (1 << num7)) <= 0) ? num2 : num);
					}
					num3 += num4;
				}
				return array;
			}
			return data;
		}

		/// <summary>
		/// Copies the image's still-encoded stream bytes and strips an ASCII85 or hex text layer
		/// when HasOnlyFilter flagged one. It then stores the bytes as base64 under the given
		/// ColorName.
		/// </summary>
		private void EmbedEncodedData(string mimeType)
		{
			int num = image.DataLength;
			// For an XObject, the length comes from the ep() dictionary entry when that entry is
			// an integer, and from DataLength otherwise; an inline image uses EncodedLength.
			if (image.IsXObject)
			{
				ImGearPDFAtom key = new ImGearPDFAtom(ResourceStrings.ep());
				using (ImGearPDFBasDict iMGearPDFBasDict = image.GetDictionary())
				{
					if (iMGearPDFBasDict.Known(key))
					{
						using (ImGearPDFBasObj iMGearPDFBasObj = iMGearPDFBasDict.Get(new ImGearPDFAtom(ResourceStrings.ep())))
						{
							if (iMGearPDFBasObj.Type == ImGearPDFBasicType.INTEGER)
							{
								num = ((ImGearPDFBasInt)iMGearPDFBasObj).Value;
							}
						}
					}
				}
			}
			else
			{
				num = image.EncodedLength;
			}
			byte[] array;
			using (ImGearPDFStream iMGearPDFStream = image.GetDataStream(ImGearPDEImageDataFlags.ENCODED))
			{
				array = iMGearPDFStream.Read(num, 1);
			}
			if (hasAscii85Filter)
			{
				array = Ascii85Decoder.Decode(Encoding.ASCII.GetString(array));
			}
			else if (hasHexFilter)
			{
				array = HexDecoder.Decode(Encoding.ASCII.GetString(array));
			}
			ColorName = mimeType;
			ImageData = Convert.ToBase64String(array);
		}

		/// <summary>
		/// colorMask holds a min, max pair for each channel. The clone keeps the original values
		/// for the range test, and page is passed to ConvertColorSpace with RGBA. A clone pixel
		/// whose compared channels all lie in range gets channel 3 of the matching page pixel set
		/// to 0. Example: with mask 0,10,0,10,0,10, pixel 5,3,200 fails on the third channel and is
		/// left unchanged.
		/// </summary>
		private ImGearPage ApplyColorMask(ImGearPage page)
		{
			int[] colorMask = image.GetColorMask();
			ImGearPage imGearPage = page.Clone();
			ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGBA);
			ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)page, colorSpace);
			for (int i = 0; i < imGearPage.DIB.Height; i++)
			{
				imGearPage.DIB.GetRaster(i);
				// Rows of a 1-bit or 4-bit clone are skipped, so such a page comes back with no
				// pixels cleared.
				switch (imGearPage.DIB.BitDepth)
				{
				case 1:
				case 4:
					continue;
				}
				for (int j = 0; j < imGearPage.DIB.Width; j++)
				{
					ImGearPixel pixelCopy = imGearPage.DIB.GetPixelCopy(j, i);
					bool flag = true;
					// Only as many channels as both the pixel and the mask pairs cover are
					// compared.
					int num = Math.Min(imGearPage.DIB.ChannelCount, colorMask.Length / 2);
					for (int k = 0; k < num; k++)
					{
						if (pixelCopy[k] < colorMask[k * 2] || pixelCopy[k] > colorMask[k * 2 + 1])
						{
							flag = false;
						}
					}
					if (flag)
					{
						ImGearPixel pixelCopy2 = page.DIB.GetPixelCopy(j, i);
						pixelCopy2[3] = 0;
						page.DIB.UpdatePixelFrom(j, i, pixelCopy2);
					}
				}
			}
			return page;
		}

		/// <summary>
		/// Builds a 1-component, 1-bit, reversed page with a white matte from the stream's bytes.
		/// The ag() and aH() entries are passed as width and height, and both must be integers.
		/// </summary>
		private ImGearPage BuildPositionMaskPage(ImGearPDFBasStream maskStream)
		{
			using (ImGearPDFBasDict iMGearPDFBasDict = maskStream.Dict)
			{
				using (ImGearPDFBasInt iMGearPDFBasInt = (ImGearPDFBasInt)iMGearPDFBasDict.Get(new ImGearPDFAtom(ResourceStrings.ag())))
				{
					using (ImGearPDFBasInt iMGearPDFBasInt2 = (ImGearPDFBasInt)iMGearPDFBasDict.Get(new ImGearPDFAtom(ResourceStrings.aH())))
					{
						int value = iMGearPDFBasInt.Value;
						int value2 = iMGearPDFBasInt2.Value;
						byte[] value3 = maskStream.Value;
						return ImGearPDEImage.BuildRasterPage(value, value2, 1, 1, 1, value3, null, null, true, new ImGearRGBQuad(byte.MaxValue, byte.MaxValue, byte.MaxValue));
					}
				}
			}
		}

		/// <summary>
		/// Returns false for single-channel pages, pages with a palette and pages under 8 bits in
		/// the first channel. Otherwise it returns true when any filter matches one of four
		/// ResourceStrings names.
		/// </summary>
		private bool HasSupportedFilter(ImGearPage page)
		{
			bool result = false;
			ImGearPDEFilterArray filterArray = image.GetFilterArray();

			if (page.DIB.ChannelCount == 1 || page.DIB.Palette != null || page.DIB.ChannelDepths[0] < 8)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < filterArray.Count; i++)
				{
					ImGearPDEFilterSpec iMGearPDEFilterSpec = filterArray.GetSpec(i);
					ImGearPDFAtom iMGearPDFAtom = iMGearPDEFilterSpec.Name;
					iMGearPDEFilterSpec.a();
					string @string = iMGearPDFAtom.String;
					if (@string == ResourceStrings.Bm() || @string == ResourceStrings.BN() || @string == ResourceStrings.BM() || @string == ResourceStrings.eQ())
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		private bool CanEmbedDirectly()
		{
			return HasOnlyFilter(ResourceStrings.BM());
		}

		/// <summary>
		/// Returns true for exactly the filter s, or for the eq() or eR() filter followed by s. No
		/// filters, three or more filters, or a four-component colour space give false. Both flags
		/// are reset first and can be set even when the result is false, as with eq() followed by a
		/// filter other than s.
		/// </summary>
		private bool HasOnlyFilter(string s)
		{
			bool result = true;
			hasHexFilter = false;
			hasAscii85Filter = false;
			ImGearPDEFilterArray filterArray = image.GetFilterArray();

			using (ImGearPDEColorSpace iMGearPDEColorSpace = image.GetColorSpace())
			{
				if (iMGearPDEColorSpace != null && iMGearPDEColorSpace.ColorComponents == 4)
				{
					return false;
				}
			}
			if (filterArray.Count > 2 || filterArray.Count < 1)
			{
				result = false;
			}
			else if (filterArray.Count == 1)
			{
				ImGearPDEFilterSpec iMGearPDEFilterSpec = filterArray.GetSpec(0);
				ImGearPDFAtom iMGearPDFAtom = iMGearPDEFilterSpec.Name;
				iMGearPDEFilterSpec.a();
				if (iMGearPDFAtom.String != s)
				{
					result = false;
				}
			}
			else if (filterArray.Count == 2)
			{
				ImGearPDEFilterSpec iMGearPDEFilterSpec2 = filterArray.GetSpec(0);
				ImGearPDFAtom iMGearPDFAtom2 = iMGearPDEFilterSpec2.Name;
				iMGearPDEFilterSpec2.a();
				if (iMGearPDFAtom2.String == ResourceStrings.eq())
				{
					hasHexFilter = true;
				}
				else if (iMGearPDFAtom2.String == ResourceStrings.eR())
				{
					hasAscii85Filter = true;
				}
				else
				{
					result = false;
				}
				ImGearPDEFilterSpec iMGearPDEFilterSpec3 = filterArray.GetSpec(1);
				iMGearPDFAtom2 = iMGearPDEFilterSpec3.Name;
				iMGearPDEFilterSpec3.a();
				if (iMGearPDFAtom2.String != s)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Saves the page as PNG and replaces Tag with its base64 bytes, the width in Index and the
		/// height in Offset.
		/// </summary>
		private void SetMaskTag(ImGearPage page, int width, int height)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				ImGearFileFormats.SavePage(page, memoryStream, 0, ImGearSavingModes.COPY_THROUGH, ImGearSavingFormats.PNG);
				byte[] array = memoryStream.ToArray();
				Tag = new ResourceInfo();
				Tag.Name = Convert.ToBase64String(array);
				Tag.Index = width;
				Tag.Offset = height;
			}
		}
	}
}
