namespace ImageGear.Core
{
	// The short name under which the WPF bitmap converter (003) checks a licence feature.
	public sealed partial class ImGearLicense
	{
		/// <summary>
		/// Requires the feature, queued with the given sample rate as CheckFeature queues its own; throws NOT_LICENSED
		/// when the licence profile does not allow it. Without a licence profile the check passes, as RequireFeature does.
		/// </summary>
		internal static void M(ImGearLicenseFeature feature, int sampleRate)
		{
			bool allowed = true;
			lock (profileHolder)
			{
				if (profileHolder.TryGetProfile(out var license))
				{
					license.SetLicenseCode((Palettes.ErrorCode)(int)feature, sampleRate);
					allowed = license.ValidatePendingKeys();
				}
			}
			if (!allowed)
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, Resources.ResourceStrings.pV() + feature + Resources.ResourceStrings.pv());
			}
		}
	}
}
