namespace ImageGear.Processing
{
	/// <summary>
	/// BW options refers to black&amp;white film. 
	/// </summary>
	public enum ImGearMonochromeFilmPreset
	{
		/// <summary>
		/// Agfa Pan APX 100 
		/// </summary>
		AgfaPanAPX,
		/// <summary>
		/// Ilford Delta 100 
		/// </summary>
		IIfordDelta,
		/// <summary>
		/// Ilford FP4 
		/// </summary>
		IIfordFP4,
		/// <summary>
		/// Kodak Tri-X
		/// </summary>
		KodakTriX,
		/// <summary>
		/// Linear
		/// </summary>
		Linear,
		/// <summary>
		/// Average silver halide film 
		/// </summary>
		SilverHalide
	}
}
