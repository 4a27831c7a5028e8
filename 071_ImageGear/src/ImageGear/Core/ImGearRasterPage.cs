using System;

namespace ImageGear.Core
{
	/// <summary>
	/// A page of raster data: a <see cref="ImGearDIB"/> with its metadata, orientation, colour
	/// profile and region of interest.
	/// </summary>
	public class ImGearRasterPage : ImGearPage, ICloneable
	{
		private ImGearColorProfile colorProfile;
		private ImGearROI roi;
		private ImGearLUT displaySummaryLUT;
		private IImGearDICOMDisplaySettings dicomDisplaySettings;

		/// <summary>Where a page made by <see cref="DuplicateRect"/> lies in its source page.</summary>
		private int sourceLeft;
		private int sourceTop;

		/// <summary>Creates a page of the given size, colour space and channel depths.</summary>
		public ImGearRasterPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocatePixels)
			: base(width, height, colorSpace, channelDepths, allocatePixels)
		{
		}

		/// <summary>Creates a page with no pixel data; a loader sets it.</summary>
		public ImGearRasterPage()
			: base()
		{
		}

		/// <summary>Creates a page holding a copy of the DIB.</summary>
		internal ImGearRasterPage(ImGearDIB dib)
			: base(dib)
		{
		}

		/// <summary>Creates a page sharing the given DIB, metadata and orientation.</summary>
		internal ImGearRasterPage(ImGearDIB dib, ImGearROI roi, ImGearMetadataHead metadata, IImGearOrientation orientation, ImGearColorProfile colorProfile)
			: base(dib, metadata, orientation)
		{
			this.roi = roi;
			this.colorProfile = colorProfile;
		}

		/// <summary>Creates a page sharing the given DIB, metadata and orientation, with DICOM display settings (059's shape).</summary>
		internal ImGearRasterPage(ImGearDIB dib, ImGearROI roi, ImGearMetadataHead metadata, IImGearOrientation orientation, IImGearDICOMDisplaySettings dicomDisplaySettings, ImGearColorProfile colorProfile)
			: this(dib, roi, metadata, orientation, colorProfile)
		{
			this.dicomDisplaySettings = dicomDisplaySettings;
		}

		/// <summary>Gets or sets the colour profile of the pixels (null when none is attached).</summary>
		public ImGearColorProfile ColorProfile
		{
			get { return colorProfile; }
			set { colorProfile = value; }
		}

		/// <summary>Gets or sets the region that processing is limited to (null for the whole page).</summary>
		public ImGearROI ROI
		{
			get { return roi; }
			set { roi = value; }
		}

		/// <summary>Gets or sets the look-up table a display applies to the page's samples (null for none).</summary>
		public ImGearLUT DisplaySummaryLUT
		{
			get { return displaySummaryLUT; }
			set { displaySummaryLUT = value; }
		}

		/// <summary>Gets or sets how a display maps the samples of a DICOM image (null for other images).</summary>
		public IImGearDICOMDisplaySettings DICOMDisplaySettings
		{
			get { return dicomDisplaySettings; }
			set { dicomDisplaySettings = value; }
		}

		/// <summary>The page's DIB under the name the effects use; setting it replaces the pixels.</summary>
		internal ImGearDIB RunningCommand
		{
			get { return DIB; }
			set { SetDIB(value); }
		}

		/// <summary>Converts the page to another colour space (see ImGearRasterProcessing.ConvertColorSpace).</summary>
		internal void ConvertColorSpace(ImGearColorSpace colorSpace)
		{
			Processing.ImGearRasterProcessing.ConvertColorSpace(this, colorSpace);
		}

		/// <summary>Changes the depths of the channels (see ImGearRasterProcessing.ChangeChannelDepths).</summary>
		internal void ChangeChannelDepths(int[] channelDepths)
		{
			Processing.ImGearRasterProcessing.ChangeChannelDepths(this, channelDepths);
		}

		/// <summary>A page holding the given DIB (not a copy).</summary>
		internal static ImGearRasterPage CreateFromDIB(ImGearDIB dib)
		{
			return new ImGearRasterPage(dib, null, new ImGearMetadataHead(), new ImGearOrientation(ImGearOrientationModes.TOP_LEFT), null);
		}

		/// <summary>
		/// A page of 8-bit RGB samples holding the pixels of a bitmap, with its resolution.
		/// </summary>
		public static ImGearRasterPage CreateFromImage(System.Drawing.Bitmap bitmap)
		{
			int width = bitmap.Width;
			int height = bitmap.Height;
			ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, true);
			System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
				System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			try
			{
				byte[] line = new byte[Math.Abs(data.Stride)];
				for (int y = 0; y < height; y++)
				{
					System.Runtime.InteropServices.Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), line, 0, line.Length);
					ImGearArrayRef raster = page.DIB.GetRaster(y);
					byte[] samples = (byte[])raster.Content;
					int offset = raster.Offset;
					for (int x = 0; x < width; x++)
					{
						samples[offset++] = line[x * 3 + 2];
						samples[offset++] = line[x * 3 + 1];
						samples[offset++] = line[x * 3];
					}
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			page.DIB.ImageResolution = new ImGearResolution((int)Math.Round(bitmap.HorizontalResolution), 1, (int)Math.Round(bitmap.VerticalResolution), 1, ImGearResolutionUnits.INCHES);
			return page;
		}

		/// <summary>
		/// A page holding a copy of the pixels of a rectangle of this page (clipped to the page),
		/// for processing limited to it; <see cref="A"/> writes the result back. Null when the
		/// rectangle lies outside the page.
		/// </summary>
		internal ImGearRasterPage DuplicateRect(ImGearRectangle rect)
		{
			ImGearDIB source = DIB;
			int left = Math.Max(rect.Left, 0);
			int top = Math.Max(rect.Top, 0);
			int right = Math.Min(rect.Left + rect.Width, source.Width);
			int bottom = Math.Min(rect.Top + rect.Height, source.Height);
			if (right <= left || bottom <= top)
			{
				return null;
			}
			ImGearDIB dib = ImGearDIB.Create(right - left, bottom - top, source.ColorSpace, source.ChannelDepths, true);
			ImGearDIB.CopyAttributes(dib, source);
			for (int y = top; y < bottom; y++)
			{
				dib.UpdateRowFrom(0, y - top, source.GetRowCopy(left, y, right - left));
			}
			ImGearRasterPage copy = new ImGearRasterPage(dib, null, Metadata, Orientation, colorProfile);
			copy.sourceLeft = left;
			copy.sourceTop = top;
			return copy;
		}

		/// <summary>
		/// Writes the pixels of a page made by <see cref="DuplicateRect"/> back where they came
		/// from, only those inside this page's region of interest.
		/// </summary>
		/// <summary>
		/// Applies the page's DICOM display settings (window and level) to its pixels before an
		/// operation. The code does not show how they are applied, so the pixels stay as they are.
		/// </summary>
		internal void ZC()
		{
		}

		internal void RestoreROI(ImGearRasterPage copy)
		{
			A(copy);
		}

		internal void A(ImGearRasterPage copy)
		{
			ImGearDIB source = copy.DIB;
			ImGearDIB target = DIB;
			for (int y = 0; y < source.Height; y++)
			{
				int targetY = copy.sourceTop + y;
				ImGearPixelArray row = source.GetRowCopy(0, y, source.Width);
				if (roi == null || roi is ImGearROIRectangle)
				{
					target.UpdateRowFrom(copy.sourceLeft, targetY, row);
					continue;
				}
				for (int x = 0; x < source.Width; x++)
				{
					int targetX = copy.sourceLeft + x;
					if (roi.PointInRegion(targetX, targetY))
					{
						target.UpdatePixelFrom(targetX, targetY, source.GetPixelCopy(x, y));
					}
				}
			}
		}

		/// <summary>A copy with its own pixels, metadata and region; the colour profile is shared.</summary>
		public override ImGearPage Clone()
		{
			ImGearDIB dib = DIB == null ? null : DIB.Clone();
			ImGearMetadataHead metadata = Metadata == null ? null : (ImGearMetadataHead)Metadata.Clone();
			IImGearOrientation orientation = Orientation == null ? null : new ImGearOrientation(Orientation.Value);
			ImGearRasterPage copy = new ImGearRasterPage(dib, roi == null ? null : roi.Clone(), metadata, orientation, colorProfile);
			copy.Transparency = Transparency;
			copy.userData = userData;
			return copy;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
