namespace ImageGear.Display
{
	public partial class ImGearScrollComponentInfoConverter
	{
		/// <summary>The separator ConvertTo puts between the fields and ConvertFrom splits on.</summary>
		private const string DELTA = ",";
	}
}
