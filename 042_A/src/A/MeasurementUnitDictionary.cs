/*
 * Maps the thirteen strings returned by WJE.B for fixed integer arguments to
 * ImGearARTMeasurementUnit values. The whole table is filled once, in the constructor.
 */
using System.Collections.Generic;
using System.Windows.Resources;

using ImageGear.ART;

namespace A
{
	internal class MeasurementUnitDictionary : Dictionary<string, ImGearARTMeasurementUnit>
	{
		/// <summary>
		/// Add is used rather than the indexer, so if any two WJE.B results are equal, construction
		/// throws ArgumentException instead of overwriting. Lookups use the default string
		/// comparer, which is ordinal and case-sensitive.
		/// </summary>
		public MeasurementUnitDictionary()
		{

            //Pixel
            base.Add(WJE.B(928), ImGearARTMeasurementUnit.Pixel);
            //Inch
            base.Add(WJE.B(933), ImGearARTMeasurementUnit.Inch);
            //Foot
            base.Add(WJE.B(938), ImGearARTMeasurementUnit.Foot);
            //Yard
            base.Add(WJE.B(943), ImGearARTMeasurementUnit.Yard);
            //Mile
            base.Add(WJE.B(948), ImGearARTMeasurementUnit.Mile);
            //Micrometer
            base.Add(WJE.B(953), ImGearARTMeasurementUnit.Micrometer);
            //Millimeter
            base.Add(WJE.B(958), ImGearARTMeasurementUnit.Millimeter);
            //Centimeter
            base.Add(WJE.B(963), ImGearARTMeasurementUnit.Centimeter);
            //Decimeter
            base.Add(WJE.B(968), ImGearARTMeasurementUnit.Decimeter);
            //Meter
            base.Add(WJE.B(973), ImGearARTMeasurementUnit.Meter);
            //Dekameter
            base.Add(WJE.B(976), ImGearARTMeasurementUnit.Dekameter);
            //Kilometer
            base.Add(WJE.B(983), ImGearARTMeasurementUnit.Kilometer);
            //Twip
            base.Add(WJE.B(988), ImGearARTMeasurementUnit.Twip);
		}
	}
}
