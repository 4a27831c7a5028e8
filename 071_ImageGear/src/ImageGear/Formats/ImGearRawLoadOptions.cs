namespace ImageGear.Formats
{
	/// <summary>
	///   <para>
	/// Arguments used to call ImageGear library's RAW file loading functions.
	/// </para>
	///   <para>
	/// The ImGearRawLoadOptions is used to control access to raw data. This class is derived from ImGearLoadOptions class.
	/// </para>
	///   <para>
	/// It allows you to specify extended parameters passed to Load method in ImGearFileFormat class.
	/// </para>
	/// </summary>
	public class ImGearRawLoadOptions : ImGearLoadOptions
	{
		/// <summary>
		/// The defaults describe a single 8-bit gray pixel at offset 0, LSB fill order and no
		/// compression.
		/// </summary>
		private int offset = 0;

		private int width = 1;

		private int height = 1;

		private ImageGear.Core.ImGearColorSpace colorSpace = new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.Gy);

		private int bitsPerChannel = 8;

		private ImGearFillOrder fillOrder = ImGearFillOrder.LSB;

		private ImGearCompressions compression = ImGearCompressions.NONE;

		/// <summary>
		/// This has no initializer, so it starts as the enum's default value.
		/// </summary>
		private ImGearRawAlignment alignment;

		private bool isRasterPacked = false;

		/// <summary>
		/// The ImGearRawLoadOptions constructor.
		/// </summary>
		public ImGearRawLoadOptions()
		{
			// The format is set to RAW so that Load treats the input as a headerless raster
			// described by these options.
			this.Format = ImGearFormats.RAW;
		}

		/// <summary>
		/// Gets or sets the offset from file's begining in bytes.
		/// </summary>
		public int Offset
		{
			get
			{
				return this.offset;
			}
			// The setter stores the value without validating it, so negative offsets are accepted.
			set
			{
				this.offset = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the image.
		/// </summary>
		public int Width
		{
			get
			{
				return this.width;
			}
			// The setter does no range checks, so zero or negative widths are accepted as given.
			set
			{
				this.width = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the image.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the image color space.
		/// </summary>
		public ImageGear.Core.ImGearColorSpace ColorSpace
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

		/// <summary>
		/// Gets or sets the number of bits per pixel.
		/// </summary>
		public int BitsPerChannel
		{
			get
			{
				return this.bitsPerChannel;
			}
			// This is a per-channel depth, and no check ties it to the colour space.
			set
			{
				this.bitsPerChannel = value;
			}
		}

		/// <summary>
		/// Gets or sets the fill order.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the compression type of the image.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the alignment mode.
		/// </summary>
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

		/// <summary>
		/// Gets or sets a value indicating whether the regions of the raster do not include the image padding bytes introduced when aligning each raster's scan line to a given boundary.
		/// </summary>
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
	}
}
