namespace ImageGear.FreqIP
{
	/// <summary>
	/// Scale by unity (i.e., no scaling) or by N, or by the square root of N.
	/// where N is equal to the width multiplied by the height.
	/// </summary>
	public enum ImGearFFTScalingMethods
	{
		/// <summary>
		/// No scaling: the transform values are left as computed.
		/// </summary>
		UNITY,
		/// <summary>
		/// Default.
		/// </summary>
		N,
		/// <summary>
		/// Scale by the square root of width times height.
		/// </summary>
		SQRTN
	}
}
