/*
 * Stores a resolution number and a separate HasValue flag, each with a public getter and setter.
 * The constructor sets the resolution but leaves HasValue false, so the flag becomes true only
 * through a later HasValue(true) call.
 */
namespace HistoryActions
{
	internal struct ResolutionValue : Palettes.IFloatProperties
	{
		
		[System.Runtime.CompilerServices.SpecialName]
		public double Resolution()
		{
			return this.resolution;
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		public void Resolution(double value)
		{
			this.resolution = value;
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		public bool HasValue()
		{
			return this.hasValue;
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		public void HasValue(bool value)
		{
			this.hasValue = value;
		}

		private bool hasValue;
		private double resolution;

		public ResolutionValue(double resolution)
		{
			this.resolution = resolution;
			this.hasValue = false;
		}
	}
}
