using ImageGear.Core;

namespace A
{
	internal partial class TgaFormat
	{
		/// <summary>
		/// Fills the extension area that the save writes after the pixels (WriteExtension): its size
		/// (495 bytes), the fixed-length text fields (blank but for the software id), and the pixel
		/// aspect from the page resolution, as the save's first extension block takes it.
		/// </summary>
		private void KW(ImGearRasterPage page, TgaSaveParameters parameters, TgaPageInfo info)
		{
			ImGearResolution resolution = (ImGearResolution)(object)((ImGearPage)page).DIB.ImageResolution;
			resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
			byte[] software = IBB.A(softwareId);
			info.Tga.Extension.Size = 495;
			info.Tga.Extension.AuthorName = new byte[41];
			info.Tga.Extension.AuthorComment = new byte[324];
			info.Tga.Extension.JobName = new byte[41];
			info.Tga.Extension.SoftwareId = new byte[41];
			System.Array.Copy(software, info.Tga.Extension.SoftwareId, System.Math.Min(software.Length, 40));
			info.Tga.Extension.AspectNumerator = resolution.XNumerator;
			info.Tga.Extension.AspectDenominator = resolution.YNumerator;
		}
	}
}
