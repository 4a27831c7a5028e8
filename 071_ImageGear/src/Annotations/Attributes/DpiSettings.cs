/*
 * Holds a resolution and a measurement unit and derives integer DPI figures from them.
 * SetResolution copies a resolution, fills in defaults and converts it to meters. Recalculate
 * combines the resolution with the unit, so it must run after SetSource or SetResolution for the
 * getters to reflect them.
 */
using System;
using ImageGear.Core;
using AnnotationCollections;

namespace Annotations.Attributes
{
	internal class DpiSettings
	{
		private int baseDpi;
		private int sourceDpi;
		private int horizontalDpi;
		private int verticalDpi;

		private MeasureUnit unit = MeasureUnit.Meters();
		private ImGearResolution resolution = new ImGearResolution(ImGearResolutionUnits.METERS);

		public int BaseDpi()
		{
			return this.baseDpi;
		}

		public int SourceDpi()
		{
			return this.sourceDpi;
		}

		public int HorizontalDpi()
		{
			return this.horizontalDpi;
		}

		public int VerticalDpi()
		{
			return this.verticalDpi;
		}

		public void SetSource(MeasureUnit value)
		{
			this.unit = value;
		}

		public IImGearResolution Resolution()
		{
			return this.resolution;
		}

		public void SetResolution(IImGearResolution value)
		{
			this.resolution.Units = value.Units;
			this.resolution.XNumerator = value.XNumerator;
			this.resolution.XDenominator = value.XDenominator;
			this.resolution.YNumerator = value.YNumerator;
			this.resolution.YDenominator = value.YDenominator;

			//没有分辨率时使用每英寸300点。
			if (this.resolution.XNumerator == 0 && this.resolution.YNumerator == 0)
			{
				// Defaults apply only when both numerators are 0; a resolution with just one zero
				// numerator passes through unchanged.
				this.resolution.XNumerator = 300;
				this.resolution.YNumerator = 300;
				this.resolution.XDenominator = this.resolution.YDenominator = 1;
				this.resolution.Units = ImGearResolutionUnits.INCHES;
			}

			//只有比例没有单位时，以垂直方向每英寸300点为基准换算。
			if (this.resolution.Units == ImGearResolutionUnits.NO_ABS)
			{
				// A unitless ratio is turned into inches with the vertical axis fixed at 300. For
				// example, X 2/1 and Y 1/1 gives X 600000000/1000000, which is 600, and Y 300.
				this.resolution.XNumerator = (int)(300000000.0 * ((double)this.resolution.XNumerator / (double)this.resolution.XDenominator) / ((double)this.resolution.YNumerator / (double)this.resolution.YDenominator));
				this.resolution.XDenominator = 1000000;
				this.resolution.YNumerator = 300000000;
				this.resolution.YDenominator = 1000000;
				this.resolution.Units = ImGearResolutionUnits.INCHES;
			}

			this.resolution.ConvertUnits(ImGearResolutionUnits.METERS);
		}

		public void Recalculate()
		{
			this.baseDpi = this.sourceDpi = this.unit.GetNumerator();
			// Each axis is the rounded numerator/denominator ratio times the unit's denominator,
			// while base and source DPI both take the unit's numerator.
			this.horizontalDpi = this.unit.GetDenominator() * (int)System.Math.Round((double)this.resolution.XNumerator / (double)this.resolution.XDenominator);
			this.verticalDpi = this.unit.GetDenominator() * (int)System.Math.Round((double)this.resolution.YNumerator / (double)this.resolution.YDenominator);
		}
	}
}
