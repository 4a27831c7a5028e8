namespace ImageGear.Core
{
	public sealed partial class ImGearLicense
	{
		/// <summary>
		/// The feature check the add-on parts call by feature: the feature's number is its licence
		/// code, checked as <see cref="RequireFeature"/> does (an error names the feature).
		/// </summary>
		internal static void J(ImGearLicenseFeature feature, string name)
		{
			RequireFeature((Palettes.ErrorCode)(int)feature, name);
		}
	}
}
