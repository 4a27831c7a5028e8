using ImageGear.Core;
using ImageGear.Formats.Internal;


namespace ImageGear.Formats
{
	/// <summary>
	/// Enables the simplified metadata support.
	/// </summary>
	public class ImGearSimplifiedMetadata
	{
		private ImGearSimplifiedMetadata()
		{
		}

		/// <summary>
		/// Checks the license and registers the metadata format filters.
		/// </summary>
		public static void Initialize()
		{
			// The license check runs before any filter is registered, so a failed check leaves no
			// metadata filters in place.
			ImGearLicense.CheckFeature(ImGearLicenseFeature.SimplifiedMetadata, StringTable.Get(1));
			// The filters are registered in a fixed order; keep it if registration order decides
			// which filter claims a file first.
			ImGearFileFormats.Filters.Register(new FirstMetadataFilter());
			ImGearFileFormats.Filters.Register(new SecondMetadataFilter());
			ImGearFileFormats.Filters.Register(new ThirdMetadataFilter());
			ImGearFileFormats.Filters.Register(new FourthMetadataFilter());
		}
	}
}
