namespace ImageGear.ART
{
	// Hidden strings: messages the shipped assembly read from resources that are not in the repository.
	// Each answers a stable token made from its own name.
	internal static class ResourcesImGearART
	{
		internal static string ImGearARTCurve_Error_GivenIndexPositionIsBeyondTheNumberOfExistingPoints
		{
			get { return "ResourcesImGearART.ImGearARTCurve_Error_GivenIndexPositionIsBeyondTheNumberOfExistingPoints"; }
		}
	}
}
