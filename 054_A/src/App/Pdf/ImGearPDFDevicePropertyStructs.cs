using System;

namespace App.Pdf {
	/// <summary>
	/// Describes a color space by component count, name, optional lookup table and base values.
	/// </summary>
	internal class ColorSpaceInfo {
		public int ComponentCount;
		public string SpaceName;
		public Byte[] LookupTable;
		public double[] BaseValues;
	}

	/// <summary>
	/// One CIE XYZ color.
	/// </summary>
	internal class TristimulusValue {
		public double X;
		public double Y;
		public double Z;
	}

	internal class ColorBounds {
		public TristimulusValue Minimum;
		public TristimulusValue Maximum;
		public double Scale;
	}

	/// <summary>
	/// Pairs a source and target color with a weight and a 3x3 matrix, stored as nine values.
	/// </summary>
	internal class ColorTransform {
		public TristimulusValue Source;
		public TristimulusValue Target;
		public double Weight;
		public double[] Matrix = new double[9];
	}

	internal class ColorSampleRange {
		public TristimulusValue Start;
		public TristimulusValue End;
		public double[] Samples;

		/// <summary>Annotation handlers that tell whether any change flag is set.</summary>
		internal interface IFlagged { bool HasAnyFlag(); }

		/// <summary>Annotation handlers that tell whether any state is set.</summary>
		internal interface IToggleable { bool HasAnyState(); }
	}
}
