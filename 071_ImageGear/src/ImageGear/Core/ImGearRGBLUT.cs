namespace ImageGear.Core
{
	/// <summary>Defines a color matching function.</summary>
	public class ImGearRGBLUT : ImGearMultichannelLUT
	{
		/// <summary>Initializes a new instance of the <see cref="ImGearRGBLUT" /> class.</summary>
		public ImGearRGBLUT()
			: base(3)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ImGearRGBLUT" /> class.</summary>
		/// <param name="inputDepth">The input depth.</param>
		/// <param name="outputDepth">The output depth.</param>
		public ImGearRGBLUT(int inputDepth, int outputDepth)
			: base(3, inputDepth, outputDepth)
		{
		}

		/// <summary>Gets the LUT for the red channel.</summary>
		/// <value>An <see cref="ImGearLUT" /> object.</value>
		public ImGearLUT RedLUT
		{
			get
			{
				// Red, green and blue map to slots 0, 1 and 2. The parameterless constructor
				// leaves all three null until they are assigned.
				return this[0];
			}
			set
			{
				this[0] = value;
			}
		}
		/// <summary>Gets the LUT for the green channel.</summary>
		/// <value>An <see cref="ImGearLUT" /> object.</value>
		public ImGearLUT GreenLUT
		{
			get
			{
				return this[1];
			}
			set
			{
				this[1] = value;
			}
		}
		/// <summary>Gets the LUT for the blue channel.</summary>
		/// <value>An <see cref="ImGearLUT" /> object.</value>
		public ImGearLUT BlueLUT
		{
			get
			{
				return this[2];
			}
			set
			{
				this[2] = value;
			}
		}
	}
}
