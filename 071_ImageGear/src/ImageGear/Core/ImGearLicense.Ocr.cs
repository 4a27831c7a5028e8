namespace ImageGear.Core
{
	// The short name under which the OCR library (050) asks whether a licence feature is allowed.
	public sealed partial class ImGearLicense
	{
		/// <summary>CheckFeature: whether the licence profile allows the feature.</summary>
		internal static bool K(ImGearLicenseFeature feature)
		{
			return CheckFeature((Palettes.ErrorCode)(int)feature);
		}
	}
}
