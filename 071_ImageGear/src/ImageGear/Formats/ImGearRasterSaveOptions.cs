namespace ImageGear.Formats
{	
	/// <summary>
	/// Contains parameters for saving images. For internal use only.
	/// </summary>
	public class ImGearRasterSaveOptions : ImGearSaveOptions
	{
		/// <summary>
		/// Gets or sets the bit depth to save the image.
		/// </summary>
		public int BitDepth 
		{
			get { return bitDepth;}
			set { bitDepth = value;}
		}

		/// <summary>
		/// Gets or sets the horizontal scale for saving image
		/// </summary>
		public double ScaleX 
		{
			get { return m_ScaleX;}
			set { m_ScaleX = value;}
		}

		/// <summary>
		/// Gets or sets the vertical scale for saving image
		/// </summary>
		public double ScaleY 
		{
			get { return m_ScaleY;}
			set { m_ScaleY = value;}
		}

		//--------------------------- PRIVATE ------------------------------
		private int bitDepth;
		/// <summary>
		/// A scale of 1 leaves the size unchanged.
		/// </summary>
		private double m_ScaleX = 1;
		private double m_ScaleY = 1;
	}
}
