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
