/*
 * Bundles three PDF objects as NamedResources under fixed keys from ResourceStrings, so one
 * Dispose releases all three in reverse order of construction; NamedResource skips null objects.
 */
using hb;
using ImageGear.Formats.PDF;
using System;

namespace App.Pdf
{
	internal class ResourceTriple : IDisposable
	{
		internal NamedResource Primary;

		internal NamedResource Secondary;

		internal NamedResource Tertiary;

		public ResourceTriple(ImGearPDFBasObj primary, ImGearPDFBasObj secondary, ImGearPDFBasObj tertiary)
		{
			Primary = new NamedResource(ResourceStrings.eb(), primary);
			Secondary = new NamedResource(ResourceStrings.eC(), secondary);
			Tertiary = new NamedResource(ResourceStrings.ec(), tertiary);
		}

		public void Dispose()
		{
			Tertiary.Dispose();
			Secondary.Dispose();
			Primary.Dispose();
		}
	}
}
