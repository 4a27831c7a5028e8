using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.ART.NotateXpress.Xml;

namespace A
{
	/// <summary>
	/// A length unit of the ruler: E/F units per meter (for pixels, units per pixel), and its label in
	/// the float (G) and integer (H) forms.
	/// </summary>
	internal class RulerUnit
	{
		internal int E;
		internal int F;
		internal string G;
		internal string H;

		internal RulerUnit(int numerator, int denominator, string label)
		{
			E = numerator;
			F = denominator;
			G = label;
			H = label;
		}
	}

	/// <summary>The ruler's length units; the angle units are not lengths and have no entry.</summary>
	internal class RulerUnitTable : Dictionary<Measurement, RulerUnit>
	{
		internal RulerUnitTable()
		{
			Add(Measurement.Inches, new RulerUnit(10000, 254, Measurement.Inches.ToString()));
			Add(Measurement.Feet, new RulerUnit(10000, 3048, Measurement.Feet.ToString()));
			Add(Measurement.Yards, new RulerUnit(10000, 9144, Measurement.Yards.ToString()));
			Add(Measurement.Miles, new RulerUnit(1000, 1609344, Measurement.Miles.ToString()));
			Add(Measurement.Micrometers, new RulerUnit(1000000, 1, Measurement.Micrometers.ToString()));
			Add(Measurement.Millimeters, new RulerUnit(1000, 1, Measurement.Millimeters.ToString()));
			Add(Measurement.Centimeters, new RulerUnit(100, 1, Measurement.Centimeters.ToString()));
			Add(Measurement.Decimeters, new RulerUnit(10, 1, Measurement.Decimeters.ToString()));
			Add(Measurement.Meters, new RulerUnit(1, 1, Measurement.Meters.ToString()));
			Add(Measurement.Dekameters, new RulerUnit(1, 10, Measurement.Dekameters.ToString()));
			Add(Measurement.Kilometers, new RulerUnit(1, 1000, Measurement.Kilometers.ToString()));
			Add(Measurement.Points, new RulerUnit(720000, 254, Measurement.Points.ToString()));
			Add(Measurement.Pixels, new RulerUnit(1, 1, Measurement.Pixels.ToString()));
			Add(Measurement.Twips, new RulerUnit(14400000, 254, Measurement.Twips.ToString()));
		}
	}

	/// <summary>
	/// A unit (K) taken at an image resolution (L): M() gives the ruler ratios, a length in pixels times
	/// G/I (X) or H/J (Y) being the length in the unit.
	/// </summary>
	internal class RulerUnitScale
	{
		internal RulerUnit K;
		internal IImGearResolution L;
		internal int G;
		internal int H;
		internal int I;
		internal int J;

		internal void M()
		{
			// pixels per meter, on a copy so the caller's resolution keeps its units
			ImGearResolution perMeter = new ImGearResolution(L.XNumerator, L.XDenominator, L.YNumerator, L.YDenominator, L.Units);
			perMeter.ConvertUnits(ImGearResolutionUnits.METERS);
			G = K.E;
			H = K.E;
			I = K.F * (int)Math.Round((double)perMeter.XNumerator / (double)perMeter.XDenominator);
			J = K.F * (int)Math.Round((double)perMeter.YNumerator / (double)perMeter.YDenominator);
		}
	}
}
