/*
 * Describes a headerless raster for the RAW loader: where data starts, its size, color space, bit
 * depth, bit order, compression, row alignment and packing. Setters store values without checks;
 * FZB validates them when loading.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Formats
{
	[Serializable]
	public class ImGearRawLoadOptions : ImGearLoadOptions
	{
		/// <summary>
		/// Format is fixed to RAW, which FZB.JP requires before it accepts these options.
		/// </summary>
		public ImGearRawLoadOptions()
		{
			base.Format = ImGearFormats.RAW;
		}

		public int Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				this.offset = value;
			}
		}

		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}

		public ImGearColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
			set
			{
				this.colorSpace = value;
			}
		}

		public int BitsPerChannel
		{
			get
			{
				return this.bitsPerChannel;
			}
			set
			{
				this.bitsPerChannel = value;
			}
		}

		public ImGearFillOrder FillOrder
		{
			get
			{
				return this.fillOrder;
			}
			set
			{
				this.fillOrder = value;
			}
		}

		public ImGearCompressions Compression
		{
			get
			{
				return this.compression;
			}
			set
			{
				this.compression = value;
			}
		}

		public ImGearRawAlignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				this.alignment = value;
			}
		}

		public bool IsRasterPacked
		{
			get
			{
				return this.isRasterPacked;
			}
			set
			{
				this.isRasterPacked = value;
			}
		}

		/// <summary>
		/// Defaults: offset 0, a 1 × 1 Gray image at 8 bits, high-order bit first and no
		/// compression. Alignment and packing keep their type defaults.
		/// </summary>
		private int offset;

		private int width = 1;

		private int height = 1;

		private ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gray);

		private int bitsPerChannel = 8;

		private ImGearFillOrder fillOrder = ImGearFillOrder.StartFromHighOrderBit;

		private ImGearCompressions compression = ImGearCompressions.None;

		private ImGearRawAlignment alignment;

		private bool isRasterPacked;
	}
}
