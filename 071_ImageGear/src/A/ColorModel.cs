namespace A
{
	/// <summary>
	/// Colour models a colour space falls into (ColorSpaceSignatures.GetColorModel): A the default,
	/// B grey, C RGB, D Lab, E the other three-channel spaces, F CMYK.
	/// </summary>
	internal static class ColorModel
	{
		internal enum Kind
		{
			A,
			B,
			C,
			D,
			E,
			F
		}
	}
}
