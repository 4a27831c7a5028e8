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

		/// <summary>
		/// Marks the WPF display's (061) content the way CheckRestrictions marks what the GDI display draws; the WPF
		/// display sets it, as only it can draw on its content.
		/// </summary>
		internal static System.Func<object, IImGearRectangle, object> ContentRestrictions;

		/// <summary>The WPF display's content (a bitmap, a rasterizer or an element) as it may be shown.</summary>
		internal static object H(object content)
		{
			return H(content, null, ImGearOrientationModes.TOP_LEFT);
		}

		/// <summary>
		/// The WPF display's content as it may be shown: without a licence profile and outside evaluation mode it is
		/// marked (crossed from corner to corner).
		/// </summary>
		internal static object H(object content, IImGearRectangle rect, ImGearOrientationModes orientation)
		{
			Palettes.LicenseValidator license;
			if (profileHolder.TryGetProfile(out license) || profileHolder.Enabled || content == null || ContentRestrictions == null)
			{
				return content;
			}
			return ContentRestrictions(content, rect);
		}

		/// <summary>IsLicensed.</summary>
		internal static bool I
		{
			get { return IsLicensed(); }
		}
	}
}
