namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Image data held in the web cache.
	/// </summary>
	internal class CachedImage
	{
		/// <summary>
		/// Holds the full image bytes, stored in the ASP.NET cache under the file path.
		/// </summary>
		public byte[] ImageBytes { get; set; }
	}
}
