/*
 * Describes resampling choices as option objects, one subclass per interpolation kind with its own
 * tunable values. A static constructor builds one shared default per ImGearInterpolations value,
 * and GetDefault hands those out after validating the value, so every caller receives the same
 * object and a change to it, such as setting Sharpness, is seen by all later callers. Each
 * instance records its interpolation kind and an edge mode, which is ResizeMode.FixedSize unless a
 * subclass passes another.
 */
namespace ImageGear.Processing {
	using System;

	using ImageGear.Core;

	using Imaging;

	public class ImGearInterpolationOptions {
		private static ImGearInterpolationOptions[] predefinedInstances;

		private static ImGearInterpolationOptions colorInterpolation;

		static ImGearInterpolationOptions() {
			// The table is sized by the count of enum members but indexed by their numeric values,
			// so those values must run from 0 to count minus 1 without gaps.
			predefinedInstances = new ImGearInterpolationOptions[Enum.GetValues(typeof(ImGearInterpolations)).Length];

			predefinedInstances[(int) ImGearInterpolations.NONE] = new ImGearNoneInterpolationOptions();
			predefinedInstances[(int) ImGearInterpolations.AVERAGE] = new ImGearAverageInterpolationOptions();
			predefinedInstances[(int) ImGearInterpolations.BILINEAR] = new ImGearBilinearInterpolationOptions();
			predefinedInstances[(int) ImGearInterpolations.NEAREST_NEIGHBOR] = new ImGearNearestNeighborInterpolationOptions();
			predefinedInstances[(int) ImGearInterpolations.GRAYSCALE] = new ImGearGrayScaleInterpolationOptions(50);
			predefinedInstances[(int) ImGearInterpolations.PRESERVE_WHITE] = new ImGearPreserveWhiteInterpolationOptions(80);
			predefinedInstances[(int) ImGearInterpolations.PRESERVE_BLACK] = new ImGearPreserveBlackInterpolationOptions(80);
			predefinedInstances[(int) ImGearInterpolations.BICUBIC] = new ImGearBicubicInterpolationOptions();
			// A color variant kept apart from the table, with quality 50, kind NONE and edge mode
			// FixedSizeAlt.
			colorInterpolation = new ImGearColorInterpolationOptions(50u);
		}

		internal ImGearInterpolations interpolationType;
		internal ResizeMode edgeMode;

		public static ImGearInterpolationOptions GetDefault(ImGearInterpolations interpolationType) {
			// Undefined values, such as an arbitrary cast integer, are rejected before indexing so
			// the lookup cannot go out of range; the error carries the product name and the raw
			// number.
			if (!Enum.IsDefined(typeof(ImGearInterpolations), interpolationType)) {
				ImGearException.ThrowError(
					ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					Resources.ResourceStrings.ProductName(),
					(int) interpolationType
				);
			}

			return ImGearInterpolationOptions.predefinedInstances[(int) interpolationType];
		}

		protected ImGearInterpolationOptions(ImGearInterpolations interpolationType) {
			this.interpolationType = interpolationType;
			this.edgeMode = ResizeMode.FixedSize;
		}

		/// <summary>
		/// Lets subclasses choose an edge mode other than FixedSize; the color options use it.
		/// </summary>
		internal ImGearInterpolationOptions(ImGearInterpolations interpolationType, ResizeMode edgeMode) {
			this.interpolationType = interpolationType;
			this.edgeMode = edgeMode;
		}
	}

	public class ImGearNoneInterpolationOptions : ImGearInterpolationOptions {
		public ImGearNoneInterpolationOptions() : base(ImGearInterpolations.NONE) { }
	}

	public class ImGearAverageInterpolationOptions : ImGearInterpolationOptions {
		public ImGearAverageInterpolationOptions() : base(ImGearInterpolations.AVERAGE) { }
	}

	public class ImGearBilinearInterpolationOptions : ImGearInterpolationOptions {
		/// <summary>
		/// Defaults to 0.75; the setter stores any value without a range check.
		/// </summary>
		private double sharpness = 0.75;

		public ImGearBilinearInterpolationOptions() : base(ImGearInterpolations.BILINEAR) { }

		public double Sharpness {
			get {
				return this.sharpness;
			}
			set {
				this.sharpness = value;
			}
		}
	}

	public class ImGearBicubicInterpolationOptions : ImGearInterpolationOptions {
        /// <summary>
        /// Both default to 0.0 and are read and written through the internal ParameterB and
        /// ParameterC method pairs.
        /// </summary>
        private double parameterB;
        private double parameterC;

		/// <summary>
		/// Defaults to 1.35; as with the bilinear options, any value is accepted.
		/// </summary>
		private double sharpness = 1.35;

		public ImGearBicubicInterpolationOptions() : base(ImGearInterpolations.BICUBIC) { }

		public double Sharpness {
			get {
				return this.sharpness;
			}
			set {
				this.sharpness = value;
			}
		}

		internal double ParameterB() {
			return this.parameterB;
		}

		internal void ParameterB(double value) {
			this.parameterB = value;
		}

		internal double ParameterC() {
			return this.parameterC;
		}

		internal void ParameterC(double value) {
			this.parameterC = value;
		}
	}

	public class ImGearNearestNeighborInterpolationOptions : ImGearInterpolationOptions {
		public ImGearNearestNeighborInterpolationOptions() : base(ImGearInterpolations.NEAREST_NEIGHBOR) { }
	}

	public class ImGearGrayScaleInterpolationOptions : ImGearInterpolationOptions {
		public int Threshold;

		public ImGearGrayScaleInterpolationOptions(int threshold) : base(ImGearInterpolations.GRAYSCALE) {
			// Clamped to 0..100: 150 becomes 100 and -5 becomes 0.
			Threshold = Math.Max(0, Math.Min(100, threshold));
		}
	}

	public class ImGearColorInterpolationOptions : ImGearInterpolationOptions {
		public uint Quality;

		public ImGearColorInterpolationOptions(uint quality) : base(ImGearInterpolations.NONE, ResizeMode.FixedSizeAlt) {
			// For a uint only the upper bound has an effect: 250 becomes 100.
			Quality = Math.Max(0u, Math.Min(100u, quality));
		}
	}

	public class ImGearPreserveWhiteInterpolationOptions : ImGearInterpolationOptions {
		public int Threshold;

		public ImGearPreserveWhiteInterpolationOptions(int threshold) : base(ImGearInterpolations.PRESERVE_WHITE) {
			// Same 0..100 clamp as the grayscale threshold, so the default of 80 is kept as is.
			Threshold = Math.Max(0, Math.Min(100, threshold));
		}
	}

	public class ImGearPreserveBlackInterpolationOptions : ImGearInterpolationOptions {
		public int Threshold;

		public ImGearPreserveBlackInterpolationOptions(int threshold) : base(ImGearInterpolations.PRESERVE_BLACK) {
			Threshold = Math.Max(0, Math.Min(100, threshold));
		}
	}
}
