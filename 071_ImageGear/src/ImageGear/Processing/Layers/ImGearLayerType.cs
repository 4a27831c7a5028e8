namespace ImageGear.Processing.Layers
{
	#region enum ImGearLayerType
	/// <summary>
	/// The PSD layer type. </summary>
	public enum ImGearLayerType
	{
		/// <summary>
		/// The Unknown layer type</summary>
		Unknown,
		/// <summary>
		/// The image layer type</summary>
		Image,
	}
	#endregion
}
