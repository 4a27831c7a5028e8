/*
 * Pairs a key string with a PDF object and owns it; Dispose releases the object and skips a null
 * one.
 */
using ImageGear.Formats.PDF;
using System;

namespace App.Pdf
{
	internal class NamedResource : IDisposable
	{
		internal ImGearPDFBasObj Resource;

		internal string Key;

		internal NamedResource(string key, ImGearPDFBasObj resource)
		{
			Key = key;
			Resource = resource;
		}

		public void Dispose()
		{
			if (Resource != null)
			{
				Resource.Dispose();
			}
		}
	}
}
