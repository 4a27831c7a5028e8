namespace ImageGear.ART.Forms
{
	/// <summary>
	/// Region in which interaction is allowed.
	/// </summary>
	public enum ImGearARTInteractionArea
	{
		Device,
		Image,
		Unbound
	}
}
