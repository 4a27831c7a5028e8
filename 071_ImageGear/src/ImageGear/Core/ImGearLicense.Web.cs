namespace ImageGear.Core
{
	// The short names under which the web renderer (011) checks its licence before it loads a document: the ASP.NET
	// feature for pages and documents, the PDF feature for page text. Without a licence profile the feature checks
	// pass, as RequireFeature does.
	public sealed partial class ImGearLicense
	{
		/// <summary>Requires the ASP.NET feature before a document is loaded for the web.</summary>
		internal static void L()
		{
			LockLicense(ImGearLicenseFeature.ASP_NET, "ImGearLicense.L");
		}

		/// <summary>Requires the PDF feature before a document's page text is read for the web.</summary>
		internal static void M()
		{
			LockLicense(ImGearLicenseFeature.PDF, "ImGearLicense.M");
		}
	}
}
