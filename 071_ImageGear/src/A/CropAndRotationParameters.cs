namespace A
{
	using ImageGear.Core;

	/// <summary>
	/// Crop parameters of a page: B is the rectangle kept (CropParameters holds it).
	/// </summary>
	internal interface ICropParameters
	{
		IImGearRectangle B { get; }
	}

	/// <summary>
	/// Rotation parameters of a page (RotationParameters holds them): C is the angle in degrees, D whether the page is resized to
	/// hold the rotated content.
	/// </summary>
	internal interface IRotationParameters
	{
		double C { get; set; }

		bool D { get; set; }
	}
}
