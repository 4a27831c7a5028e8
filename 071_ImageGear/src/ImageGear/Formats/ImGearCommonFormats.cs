using ImageGear.Core;
using Palettes;
using Annotations.Model;
using PngCodec;
using ColorTransforms;
using AnnotationModels;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats
{
	/// <summary>
	/// Represents a class that initializes the search order for the common formats.
	/// </summary>
	/// <example>
	/// <code>
	/// public MainWindow()
	///	{
	///		ImGearCommonFormats.Initialize();
	///	}
	/// </code>
	/// </example>
	public sealed class ImGearCommonFormats
	{
		private ImGearCommonFormats()
		{
		}

		/// <overloads>
		/// The Initialize method initializes the search order for the common formats.
		/// </overloads>
		/// @cond 0
		/// <include file='ImGearCommonFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearCommonFormats.Initialize"]/summary'/>
		/// @endcond
		/// <include file='ImGearCommonFormats.xml' path='members/member[@name="M:ImageGear.Formats.ImGearCommonFormats.Initialize"]/*[not(self::summary)]'/>
		public static void Initialize()
		{
			// The license check runs first, so an unlicensed call leaves both collections
			// unchanged.
			ImGearLicense.RequireFeature(ErrorCode.InitializeCommonFormats, ResourceStrings.InitializeCommonFormatsFeature());
			InitializeFileFilters(ImGearFileFormats.DefaultFilters);
			// Both collections receive separate handler instances; calling Initialize twice adds
			// duplicates.
			InitializeFileFilters(ImGearFileFormats.SecondaryFilters);
			RegisterFormats();
		}

		/// <summary>
		/// Initialize with the path to the native binaries of the common formats. No native
		/// path is built here, so the formats are initialized and the path is not used.
		/// </summary>
		public static void Initialize(string binaryPath)
		{
			Initialize();
		}


		internal static void RegisterFormats()
		{
			// Metadata handlers go only to the default collection, not the secondary one.
			ImGearFileFormats.DefaultFilters.AddMetadataHandler(new TifMetadataProvider());
			ImGearFileFormats.DefaultFilters.AddMetadataHandler(new ExifMetadataFormatProvider());
			ImGearFileFormats.DefaultFilters.AddMetadataHandler(new IptcMetadataProvider());
			ImGearFileFormats.DefaultFilters.AddMetadataHandler(new XmpFormatHandler());
		}

		/// <summary>
		/// A new PNG format handler, for instance to put in a filter collection.
		/// </summary>
		public static IImGearFormat CreatePngFormat()
		{
			return new PngFormat();
		}

		/// <summary>
		/// A new JPEG format handler, for instance to put in a filter collection.
		/// </summary>
		public static IImGearFormat CreateJpegFormat()
		{
			return new JpegFormat();
		}

		/// <summary>
		/// The registered JPEG format's current options (GetJpegCodec under the name the PDF
		/// writers call).
		/// </summary>
		internal static JpegFormat.JpegOptions GetJpegOptions()
		{
			return GetJpegCodec();
		}

		internal static JpegFormat.JpegOptions GetJpegCodec()
		{
			// Throws if JPEG is not registered, which is the case before Initialize.
			return (JpegFormat.JpegOptions)((FormatBase)ImGearFileFormats.DefaultFilters.Get(ImGearFormats.JPG)).CreateLoadState();
		}

		/// <summary>The registered JPEG format (under the name the other parts call).</summary>
		internal static JpegFormat B()
		{
			return (JpegFormat)ImGearFileFormats.DefaultFilters.Get(ImGearFormats.JPG);
		}

		/// <summary>GetJpegCodec under the name the other parts call.</summary>
		internal static JpegFormat.JpegOptions C()
		{
			return GetJpegCodec();
		}

		// initializes the filter collection with common formats
		private static void InitializeFileFilters(ImGearFileFilters filters)
		{
			// Add order is detection order; reordering changes which handler claims an ambiguous
			// stream.
			filters.Add(new RawFormatHandler());
			filters.Add(new TiffFormat());
			filters.Add(new JpegFormat());
			filters.Add(new PngFormat());
			filters.Add(new GifFormat());
			filters.Add(new BmpFormat());
			filters.Add(new ClpFormatHandler());
			filters.Add(new IcoFormatHandler());
			filters.Add(new CurFormatHandler());
			filters.Add(new SvgFormatHandler());
		}
	}
} //namespace
