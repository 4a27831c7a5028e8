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
			filters.Add(new UPB());
			filters.Add(new TSB());
			filters.Add(new XSB());
			filters.Add(new PSB());
			filters.Add(new HRB());
			filters.Add(new YRB());
			filters.Add(new KTB());
			filters.Add(new ASB());
			filters.Add(new GSB());
			filters.Add(new DSB());
			filters.Add(new ATB());
			filters.Add(new IPB());
			filters.Add(new KRB());
			filters.Add(new VRB());
			filters.Add(new LSB());
			filters.Add(new ETB());
			filters.Add(new RRB());
		}
	}
}
