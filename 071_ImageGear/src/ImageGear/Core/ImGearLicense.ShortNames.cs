namespace ImageGear.Core
{
	// The short names under which the vector and CAD formats (028) call the licence checks.
	public sealed partial class ImGearLicense
	{
		/// <summary>LockLicense: requires the feature for the component.</summary>
		internal static void J(ImGearLicenseFeature feature, string component)
		{
			LockLicense(feature, component);
		}

		/// <summary>LockLicense: requires the feature for the component.</summary>
		internal static void ValidateLicense(ImGearLicenseFeature feature, string component)
		{
			LockLicense(feature, component);
		}

		/// <summary>NonCommercialVersion, as the savers call it before a page is written.</summary>
		internal static void G(bool value)
		{
			NonCommercialVersion(value);
		}

		/// <summary>G, under the name the CGM writer calls it by.</summary>
		internal static void ValidateLicense(bool value)
		{
			G(value);
		}

		/// <summary>RequirePageLicense: the page as it may be saved.</summary>
		internal static ImGearPage H(ImGearPage page)
		{
			return RequirePageLicense(page);
		}

		/// <summary>IsLicensed.</summary>
		internal static bool I
		{
			get { return IsLicensed(); }
		}
	}
}
