namespace ImageGear.ART.Forms
{
	/// <summary>
	/// Region in which interaction is allowed.
	/// </summary>
	public enum ImGearARTInteractionArea
	{
		Device,
		// the device area is the page view's visible area: moves and points are kept inside it
		View = Device,
		Image,
		Unbound
	}
}
