using System;

namespace ImageGear.Core
{
	/// <summary>
	/// Describes an extra channel of an image (one that follows the colour and alpha channels):
	/// by default a channel of unknown meaning.
	/// </summary>
	public class ImGearExtraChannelInfo : ICloneable
	{
		private ImGearExtraChannelType channelType;
		private string name = string.Empty;
		private int opacity = 100;

		public ImGearExtraChannelInfo()
			: this(ImGearExtraChannelType.Unknown)
		{
		}

		internal ImGearExtraChannelInfo(ImGearExtraChannelType channelType)
		{
			this.channelType = channelType;
		}

		/// <summary>Gets what the channel holds.</summary>
		public ImGearExtraChannelType ChannelType
		{
			get { return channelType; }
		}

		public ImGearExtraChannelType Type
		{
			get { return channelType; }
		}

		/// <summary>Gets or sets the channel's name.</summary>
		public string Name
		{
			get { return name; }
			set { name = value ?? string.Empty; }
		}

		/// <summary>Gets or sets how strongly the channel shows, in percent (100 when created).</summary>
		public int Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		public virtual ImGearExtraChannelInfo Clone()
		{
			ImGearExtraChannelInfo copy = (ImGearExtraChannelInfo)MemberwiseClone();
			return copy;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}

	/// <summary>An extra channel that prints or shows in a colour given by its colour space and value.</summary>
	public class ImGearColorChannelInfo : ImGearExtraChannelInfo
	{
		private ImGearColorSpace colorSpace;
		private ImGearPixel color;

		public ImGearColorChannelInfo(ImGearColorSpace colorSpace, ImGearPixel color)
			: this(ImGearExtraChannelType.Spot, colorSpace, color)
		{
		}

		internal ImGearColorChannelInfo(ImGearExtraChannelType channelType, ImGearColorSpace colorSpace, ImGearPixel color)
			: base(channelType)
		{
			this.colorSpace = colorSpace;
			this.color = color == null ? null : (ImGearPixel)((ICloneable)color).Clone();
		}

		/// <summary>Gets the colour space of <see cref="Color"/>.</summary>
		public ImGearColorSpace ColorSpace
		{
			get { return colorSpace; }
		}

		/// <summary>Gets a copy of the channel's colour.</summary>
		public ImGearPixel Color
		{
			get { return color == null ? null : (ImGearPixel)((ICloneable)color).Clone(); }
		}

		/// <summary>A copy of the channel's colour.</summary>
		public ImGearPixel GetColorValueCopy()
		{
			return Color;
		}

		/// <summary>A copy of the channel's colour with each component scaled to 8 bits.</summary>
		public ImGearPixel GetColorValueCopy8()
		{
			if (color == null)
			{
				return null;
			}
			ImGearPixel result = new ImGearPixel(color.ChannelCount, 8);
			int shift = color.BitsPerChannel - 8;
			for (int i = 0; i < color.ChannelCount; i++)
			{
				result[i] = shift > 0 ? (int)((uint)color[i] >> shift) & 0xFF : (color[i] << -shift) & 0xFF;
			}
			return result;
		}

		public override ImGearExtraChannelInfo Clone()
		{
			ImGearColorChannelInfo copy = (ImGearColorChannelInfo)base.Clone();
			copy.color = color == null ? null : (ImGearPixel)((ICloneable)color).Clone();
			return copy;
		}
	}

	/// <summary>An extra channel that prints in a spot colour of a colour book.</summary>
	public class ImGearSpotChannelInfo : ImGearExtraChannelInfo
	{
		private ImGearSpotColorVendorID vendorID;
		private long colorID;

		public ImGearSpotChannelInfo(ImGearSpotColorVendorID vendorID, long colorID)
			: this(ImGearExtraChannelType.Spot, vendorID, colorID)
		{
		}

		internal ImGearSpotChannelInfo(ImGearExtraChannelType channelType, ImGearSpotColorVendorID vendorID, long colorID)
			: base(channelType)
		{
			this.vendorID = vendorID;
			this.colorID = colorID;
		}

		/// <summary>Gets the colour book the colour comes from.</summary>
		public ImGearSpotColorVendorID VendorID
		{
			get { return vendorID; }
		}

		/// <summary>Gets the colour's identifier in its book.</summary>
		public long ColorID
		{
			get { return colorID; }
		}
	}

	/// <summary>A mask channel shown in a colour given by its colour space and value.</summary>
	public class ImGearMaskColorChannelInfo : ImGearColorChannelInfo
	{
		private ImGearMaskChannelModes mode;

		public ImGearMaskColorChannelInfo(ImGearMaskChannelModes mode, ImGearColorSpace colorSpace, ImGearPixel color)
			: base(ImGearExtraChannelType.Mask, colorSpace, color)
		{
			this.mode = mode;
		}

		/// <summary>Gets whether the colour marks the selected or the masked area.</summary>
		public ImGearMaskChannelModes Mode
		{
			get { return mode; }
		}
	}

	/// <summary>A mask channel shown in a spot colour of a colour book.</summary>
	public class ImGearMaskSpotChannelInfo : ImGearSpotChannelInfo
	{
		private ImGearMaskChannelModes mode;

		public ImGearMaskSpotChannelInfo(ImGearMaskChannelModes mode, ImGearSpotColorVendorID vendorID, long colorID)
			: base(ImGearExtraChannelType.Mask, vendorID, colorID)
		{
			this.mode = mode;
		}

		/// <summary>Gets whether the colour marks the selected or the masked area.</summary>
		public ImGearMaskChannelModes Mode
		{
			get { return mode; }
		}
	}
}
