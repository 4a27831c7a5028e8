/*
 * Pairs a metadata format with an enum tag and an optional name; the two-argument constructor
 * leaves the name null.
 */
namespace A
{
	using ImageGear.Formats;
	using System;

	internal struct PCB
	{

		public ImGearMetadataFormats A;

		public Enum B;

		public string C;

		public PCB(ImGearMetadataFormats format, Enum tag)
		{
			this.A = format;
			this.B = tag;
			this.C = null;
		}

		public PCB(ImGearMetadataFormats format, Enum tag, string name)
		{
			this.A = format;
			this.B = tag;
			this.C = name;
		}
	}
}
