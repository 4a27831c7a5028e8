using A;
using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	public class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str) {}
	}
}

namespace ImageGear.Formats
{
	public sealed class ImGearCameraRawFormats
	{
		internal ImGearCameraRawFormats() {}

		public static void Initialize() 
		{
			ImGearLicense.J((ImageGear.Core.ImGearLicenseFeature)54, BUB.B(353));
			RegisterFilters(ImGearFileFormats.Filters);
            RegisterFilters(ImGearFileFormats.P);
		}

		private static void RegisterFilters(ImGearFileFilters filters)
		{
			// FILTERS_WITHOUT_CODE: ten of the registered filters have no code in the repository (LSB stands only as
			// the holder of ISB) and nothing to write them from: their lines stay, not compiled (README).
			filters.Add(new CanonCrwFormat());
#if FILTERS_WITHOUT_CODE
			filters.Add(new TSB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new XSB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new PSB());
#endif
			filters.Add(new DngFormat());
#if FILTERS_WITHOUT_CODE
			filters.Add(new YRB());
#endif
			filters.Add(new SonyRawFormat());
#if FILTERS_WITHOUT_CODE
			filters.Add(new ASB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new GSB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new DSB());
#endif
			filters.Add(new PhaseOneIiqFormat());
			filters.Add(new CanonCr2Format());
			filters.Add(new HasselbladRawFormat());
#if FILTERS_WITHOUT_CODE
			filters.Add(new VRB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new LSB());
#endif
#if FILTERS_WITHOUT_CODE
			filters.Add(new ETB());
#endif
			filters.Add(new HeaderlessRawFormat());
		}
	}
}
