namespace ImageGear.ART
{
	/// <summary>
	/// Abstract base class for the access token to secured ART objects
	/// (ImGearARTSecureObjectData, ImGearARTModel, ImGearARTPage and ImGearARTArea).
	/// The token must be created by the application and is used to validate
	/// properties and mehtod calls performed on the secured ART objects.
	/// </summary>
	public abstract class ImGearARTAccessToken
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
        protected ImGearARTAccessToken()
		{
		}
	} // end of class ImGearARTAccessToken
    // end of namespace ImageGear.ART
}
