using System;
using Annotations.Model;
using App.ByteConversion;

namespace ImageGear.Core
{
	/// <summary>
	/// The pixel storage of a raster page: size, colour space, channel depths, palette,
	/// resolution and the pixels themselves. Two kinds exist: <see cref="DibBitmap"/> keeps a
	/// single 1-bit channel as run lengths, <see cref="AlignedDib"/> keeps every other layout as
	/// interleaved 8, 16 or 32-bit samples with rows padded to 32 bits.
	/// </summary>
	public abstract class ImGearDIB : ICloneable
	{
		internal int m_Width;
		internal int m_Height;
		internal int[] m_ChannelDepths;
		private ImGearColorSpace m_ColorSpace;
		private int m_BitsPerChannel;
		private ImGearRGBQuad[] m_Palette;
		private IImGearResolution m_Resolution = new ImGearResolution(96, 1, 96, 1, ImGearResolutionUnits.INCHES);
		private ImGearExtraChannelInfo[] m_ExtraChannelInfo;
		private bool m_Signed;

		/// <summary>
		/// Keeps a copy of the depths. The samples are stored 8, 16 or 32 bits wide, the width the
		/// largest depth needs; the run-length DIB stores its single channel as bits.
		/// </summary>
		internal ImGearDIB(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths)
		{
			if (width < 0 || height < 0)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, "Image dimensions {0}x{1} are invalid.", width, height);
			}
			if (colorSpace == null || channelDepths == null || channelDepths.Length == 0)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			}
			m_Width = width;
			m_Height = height;
			m_ColorSpace = colorSpace.Clone();
			m_ChannelDepths = (int[])channelDepths.Clone();
			int depth = LutDepthChecks.MaxDepth(m_ChannelDepths);
			m_BitsPerChannel = this is global::A.BilevelRunLengthDIB ? 1 : LutDepthChecks.A(depth);
			if (m_ColorSpace.Color == ImGearColorSpaceIDs.I)
			{
				m_Palette = CreateGrayPalette(Math.Min(depth, 8));
			}
		}

		/// <summary>
		/// Creates an empty or allocated DIB: run-length bits for a single 1-bit indexed or grey
		/// channel, interleaved samples otherwise.
		/// </summary>
		public static ImGearDIB Create(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
		{
			if (channelDepths != null && channelDepths.Length == 1 && channelDepths[0] == 1 && colorSpace != null && ImGearColorSpace.D(colorSpace))
			{
				return new DibBitmap(width, height, colorSpace, allocate);
			}
			return new AlignedDib(width, height, colorSpace, channelDepths, allocate);
		}

		/// <summary>Creates a DIB without pixel memory.</summary>
		internal static ImGearDIB Create(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths)
		{
			return Create(width, height, colorSpace, channelDepths, false);
		}

		internal static ImGearDIB A(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
		{
			return Create(width, height, colorSpace, channelDepths, allocate);
		}

		internal static ImGearDIB M(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
		{
			return Create(width, height, colorSpace, channelDepths, allocate);
		}

		internal static ImGearDIB CreateDib(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
		{
			return Create(width, height, colorSpace, channelDepths, allocate);
		}

		/// <summary>Creates an interleaved DIB whatever the depths.</summary>
		internal static ImGearDIB CreateAligned(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
		{
			return new AlignedDib(width, height, colorSpace, channelDepths, allocate);
		}

		/// <summary>
		/// Copies what describes the image beside its pixels (resolution, palette, extra channel
		/// descriptions, signedness) from <paramref name="source"/> to <paramref name="target"/>.
		/// </summary>
		internal static void CopyAttributes(ImGearDIB target, ImGearDIB source)
		{
			target.m_Resolution = new ImGearResolution(source.m_Resolution);
			if (source.m_Palette != null)
			{
				target.m_Palette = (ImGearRGBQuad[])source.m_Palette.Clone();
			}
			if (source.m_ExtraChannelInfo != null)
			{
				ImGearExtraChannelInfo[] infos = new ImGearExtraChannelInfo[source.m_ExtraChannelInfo.Length];
				for (int i = 0; i < infos.Length; i++)
				{
					infos[i] = source.m_ExtraChannelInfo[i] == null ? null : source.m_ExtraChannelInfo[i].Clone();
				}
				target.m_ExtraChannelInfo = infos;
			}
			target.m_Signed = source.m_Signed;
		}

		internal static void CopyProperties(ImGearDIB target, ImGearDIB source)
		{
			CopyAttributes(target, source);
		}

		internal static void Copy(ImGearDIB target, ImGearDIB source)
		{
			CopyAttributes(target, source);
		}

		internal static void N(ImGearDIB target, ImGearDIB source)
		{
			CopyAttributes(target, source);
		}

		internal static void A(ImGearDIB target, ImGearDIB source)
		{
			CopyAttributes(target, source);
		}

		/// <summary>Gets the width in pixels.</summary>
		public int Width
		{
			get { return m_Width; }
		}

		/// <summary>Gets the height in pixels.</summary>
		public int Height
		{
			get { return m_Height; }
		}

		/// <summary>Gets the colour space.</summary>
		public ImGearColorSpace ColorSpace
		{
			get { return m_ColorSpace; }
		}

		/// <summary>Gets the depth of each channel.</summary>
		public int[] ChannelDepths
		{
			get { return m_ChannelDepths; }
		}

		/// <summary>Gets the number of channels.</summary>
		public int ChannelCount
		{
			get { return m_ChannelDepths.Length; }
		}

		/// <summary>Gets the bits a pixel holds: the sum of the channel depths.</summary>
		public int BitDepth
		{
			get
			{
				int sum = 0;
				foreach (int depth in m_ChannelDepths)
				{
					sum += depth;
				}
				return sum;
			}
		}

		/// <summary>Gets the width each sample is stored in: 1, 8, 16 or 32 bits.</summary>
		public int BitsPerChannel
		{
			get { return m_BitsPerChannel; }
		}

		/// <summary>Gets or sets the palette of an indexed image (null for other images).</summary>
		public ImGearRGBQuad[] Palette
		{
			get { return m_Palette; }
			set { m_Palette = value; }
		}

		/// <summary>Gets or sets the resolution.</summary>
		public IImGearResolution ImageResolution
		{
			get { return m_Resolution; }
			set { m_Resolution = value; }
		}

		/// <summary>Gets or sets the descriptions of the extra channels.</summary>
		public ImGearExtraChannelInfo[] ExtraChannelInfo
		{
			get { return m_ExtraChannelInfo; }
			set { m_ExtraChannelInfo = value; }
		}

		/// <summary>Gets or sets whether the samples are signed.</summary>
		public bool Signed
		{
			get { return m_Signed; }
			set { m_Signed = value; }
		}

		/// <summary>Gets the horizontal resolution in pixels per unit.</summary>
		public float PixelsPerRow
		{
			get { return (float)GetResolutionX(); }
		}

		/// <summary>Gets the vertical resolution in pixels per unit.</summary>
		public float PixelsPerColumn
		{
			get { return (float)GetResolutionY(); }
		}

		public double GetResolutionX()
		{
			return m_Resolution.XDenominator == 0 ? 0.0 : (double)m_Resolution.XNumerator / m_Resolution.XDenominator;
		}

		public double GetResolutionY()
		{
			return m_Resolution.YDenominator == 0 ? 0.0 : (double)m_Resolution.YNumerator / m_Resolution.YDenominator;
		}

		internal double GetXResolution()
		{
			return GetResolutionX();
		}

		internal double GetYResolution()
		{
			return GetResolutionY();
		}

		internal double B()
		{
			return GetResolutionX();
		}

		internal double b()
		{
			return GetResolutionY();
		}

		internal int I()
		{
			return m_Width;
		}

		internal int J()
		{
			return m_Height;
		}

		/// <summary>The rectangle the image covers: origin 0,0 and its size.</summary>
		internal ImGearRectangle C()
		{
			return new ImGearRectangle(0, 0, m_Width, m_Height);
		}

		internal ImGearRectangle GetBounds()
		{
			return C();
		}

		internal void ValidatePoint(int x, int y)
		{
			L(x, y);
		}

		/// <summary>Throws unless the point lies inside the image.</summary>
		internal void L(int x, int y)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Point ({0}, {1}) lies outside the image.", x, y);
			}
		}

		/// <summary>A copy with the same attributes and pixels.</summary>
		public ImGearDIB Clone()
		{
			ImGearDIB copy = CreateEmptyCopy(!IsEmpty());
			CopyAttributes(copy, this);
			CopyImageTo(copy);
			return copy;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>A DIB of the same kind, size, space and depths.</summary>
		internal virtual ImGearDIB CreateEmptyCopy(bool allocate)
		{
			return Create(m_Width, m_Height, m_ColorSpace, m_ChannelDepths, allocate);
		}

		/// <summary>A grey ramp of 2^depth entries, the palette a new indexed image starts with.</summary>
		internal static ImGearRGBQuad[] CreateGrayPalette(int depth)
		{
			int count = 1 << Math.Max(depth, 1);
			ImGearRGBQuad[] palette = new ImGearRGBQuad[count];
			for (int i = 0; i < count; i++)
			{
				byte level = (byte)(i * 255 / (count - 1));
				palette[i] = new ImGearRGBQuad(level, level, level);
			}
			return palette;
		}

		public abstract bool IsEmpty();

		public abstract void AllocateImage();

		protected abstract void CopyImageTo(ImGearDIB dib);

		public abstract ImGearArrayRef GetImage();

		public abstract ImGearArrayRef GetRaster(int row);

		public abstract ImGearPixel GetPixelCopy(int xPos, int yPos);

		public abstract void UpdatePixelFrom(int xPos, int yPos, ImGearPixel pixel);

		public abstract ImGearPixelArray GetRowCopy(int xPos, int yPos, int pixelsQty);

		public abstract void UpdateRowFrom(int xPos, int yPos, ImGearPixelArray pixels);

		public abstract ImGearPixelArray GetColumnCopy(int xPos, int yPos, int pixelsQty);

		public abstract void UpdateColumnFrom(int xPos, int yPos, ImGearPixelArray pixels);

		public abstract ImGearPixelArray GetLineCopy(int xStart, int yStart, int xEnd, int yEnd);

		public abstract void UpdateLineFrom(int xStart, int yStart, int xEnd, int yEnd, ImGearPixelArray pixels);

		public abstract ImGearPixelArray GetAreaCopy(int xStart, int yStart, int xEnd, int yEnd);

		public abstract void UpdateAreaFrom(int xStart, int yStart, int xEnd, int yEnd, ImGearPixelArray pixels);
	}
}
