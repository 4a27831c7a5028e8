using System;

namespace ImageGear.Core
{
	/// <summary>
	/// The colour space of an image: a base colour model (<see cref="Color"/>) and whether alpha,
	/// premultiplied alpha and extra channels follow the colour channels. Channels are ordered
	/// colour first, then alpha, then the extra channels.
	/// </summary>
	public class ImGearColorSpace : ICloneable
	{
		private ImGearColorSpaceIDs value;

		/// <summary>Creates a colour space of no model; <see cref="Value"/> is set later.</summary>
		public ImGearColorSpace()
			: this(ImGearColorSpaceIDs.NONE)
		{
		}

		/// <summary>Creates a colour space from its identifier.</summary>
		public ImGearColorSpace(ImGearColorSpaceIDs value)
		{
			this.value = value;
		}

		/// <summary>Gets or sets the full identifier, flags included.</summary>
		public ImGearColorSpaceIDs Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>Gets the base colour model, without the alpha and extra flags.</summary>
		public ImGearColorSpaceIDs Color
		{
			get { return (ImGearColorSpaceIDs)((int)value & (int)ImGearColorSpaceIDs.ColorMask); }
		}

		/// <summary>Gets whether an alpha channel (plain or premultiplied) follows the colour channels.</summary>
		public bool ContainsAlpha
		{
			get { return ((int)value & ((int)ImGearColorSpaceIDs.A | (int)ImGearColorSpaceIDs.P)) != 0; }
		}

		/// <summary>Gets whether the alpha channel is premultiplied.</summary>
		public bool IsPremultiplied
		{
			get { return ((int)value & (int)ImGearColorSpaceIDs.P) != 0; }
		}

		/// <summary>Gets whether extra channels follow the colour and alpha channels.</summary>
		public bool ContainsExtra
		{
			get { return ((int)value & (int)ImGearColorSpaceIDs.Ex) != 0; }
		}

		/// <summary>Gets the number of colour channels of the base model.</summary>
		public int ColorChannelCount
		{
			get { return GetColorChannelCount(Color); }
		}

		/// <summary>Gets 1 when the space holds alpha, else 0.</summary>
		public int AlphaChannelCount
		{
			get { return ContainsAlpha ? 1 : 0; }
		}

		/// <summary>Gets the index of the alpha channel, which follows the colour channels.</summary>
		public int AlphaIndex
		{
			get { return ColorChannelCount; }
		}

		/// <summary>Gets the index of the first extra channel.</summary>
		public int ExtraStartIndex
		{
			get { return ColorChannelCount + AlphaChannelCount; }
		}

		/// <summary>
		/// The channels before the extra ones: colour and alpha (the conversion pipelines size and
		/// widen a pixel's non-extra channels by it).
		/// </summary>
		public int GetColorChannelCount()
		{
			return ColorChannelCount + AlphaChannelCount;
		}

		/// <summary>The number of colour and alpha channels.</summary>
		public int GetChannelCount()
		{
			return ColorChannelCount + AlphaChannelCount;
		}

		/// <summary>The samples a pixel of this space holds: colour and alpha channels.</summary>
		internal int A()
		{
			return GetChannelCount();
		}

		/// <summary>The number of extra channels of an image with <paramref name="channelCount"/> channels in all.</summary>
		public int GetExtraChannelCount(int channelCount)
		{
			return Math.Max(0, channelCount - ExtraStartIndex);
		}

		public int GetExtraChannelCount(int[] channelDepths)
		{
			return GetExtraChannelCount(channelDepths.Length);
		}

		/// <summary>The number of colour channels of a base colour model.</summary>
		internal static int GetColorChannelCount(ImGearColorSpaceIDs color)
		{
			switch ((ImGearColorSpaceIDs)((int)color & (int)ImGearColorSpaceIDs.ColorMask))
			{
			case ImGearColorSpaceIDs.Gy:
			case ImGearColorSpaceIDs.I:
			case ImGearColorSpaceIDs.CFA:
			case ImGearColorSpaceIDs.RAWDATA:
				return 1;
			case ImGearColorSpaceIDs.CMYK:
				return 4;
			case ImGearColorSpaceIDs.NONE:
				return 0;
			default:
				return 3;
			}
		}

		/// <summary>
		/// Whether the space can be stored as one 1-bit channel: indexed or grey, without alpha or
		/// extra channels.
		/// </summary>
		internal static bool D(ImGearColorSpace colorSpace)
		{
			ImGearColorSpaceIDs color = colorSpace.Color;
			return (color == ImGearColorSpaceIDs.I || color == ImGearColorSpaceIDs.Gy)
				&& !colorSpace.ContainsAlpha && !colorSpace.ContainsExtra;
		}

		/// <summary>
		/// Whether the depths fit the space: one positive depth per colour and alpha channel (all
		/// colour channels alike), more only when the space holds extra channels, and 1 bit only
		/// for a single indexed or grey channel.
		/// </summary>
		public static bool AreDepthsValid(ImGearColorSpace colorSpace, int[] channelDepths)
		{
			if (colorSpace == null || channelDepths == null)
			{
				return false;
			}
			int required = colorSpace.GetChannelCount();
			if (channelDepths.Length < required || (!colorSpace.ContainsExtra && channelDepths.Length != required))
			{
				return false;
			}
			for (int i = 0; i < channelDepths.Length; i++)
			{
				if (channelDepths[i] <= 0 || channelDepths[i] > 32)
				{
					return false;
				}
			}
			for (int i = 1; i < colorSpace.ColorChannelCount; i++)
			{
				if (channelDepths[i] != channelDepths[0])
				{
					return false;
				}
			}
			if (channelDepths[0] == 1 && (channelDepths.Length != 1 || !D(colorSpace)))
			{
				return false;
			}
			return true;
		}

		public ImGearColorSpace Clone()
		{
			return new ImGearColorSpace(value);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public override bool Equals(object obj)
		{
			ImGearColorSpace other = obj as ImGearColorSpace;
			return other != null && other.value == value;
		}

		public override int GetHashCode()
		{
			return (int)value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
