/*
 * Holds the settings for a colour conversion: the source and destination ImageGear colour
 * profiles, the rendering intent, and an on/off switch that the constructor sets.
 */
using ImageGear.Core;

namespace App.Pdf
{
	internal class ColorConversionOptions
	{
		public ImGearColorProfile SourceProfile;

		public ImGearColorProfile DestinationProfile;

		public ImGearRenderingIntents Intent;

		public bool Enabled = true;

		public ColorConversionOptions(bool enabled, ImGearColorProfile sourceProfile, ImGearColorProfile destinationProfile, ImGearRenderingIntents intent)
		{
			Enabled = enabled;
			SourceProfile = sourceProfile;
			DestinationProfile = destinationProfile;
			Intent = intent;
		}
	}
}
