using System;
using System.Collections.Generic;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	/// <summary>
	/// The DICOM data dictionary: its main record array (the PS3.6 data elements, embedded as DICOMDictionary.tsv,
	/// made by data/make-dicom-dictionary.sh) handed to ImGearDICOMMetadataDictionary, which adds the repeating
	/// groups, and put in the DICOM section of the metadata dictionary's built-in formats, where the codec looks its tags up.
	/// </summary>
	internal static class DICOMDataDictionary
	{
		/// <summary>
		/// The core's built-in formats hold a DICOM section with the format's name only: it gets the records.
		/// </summary>
		internal static void Register()
		{
			App.ByteConversion.MetadataDictionaryBase[] builtIn = ImageGear.Core.ImGearMetadataDictionary.BuiltInFormats;
			for (int i = 0; i < builtIn.Length; i++)
			{
				if (builtIn[i].m_format == ImGearMetadataFormats.DICOM && !(builtIn[i] is ImGearDICOMMetadataDictionary))
					builtIn[i] = new ImGearDICOMMetadataDictionary(ImGearMetadataFormats.DICOM, builtIn[i].m_name, Load());
			}
		}

		/// <summary>
		/// Reads the records: tag (hex), value representation code, maximum multiplicity (0 for n), keyword.
		/// </summary>
		private static ImGearDICOMMetadataDictRecord[] Load()
		{
			List<ImGearDICOMMetadataDictRecord> records = new List<ImGearDICOMMetadataDictRecord>();
			using (Stream stream = typeof(DICOMDataDictionary).Assembly.GetManifestResourceStream("DICOMDictionary.tsv"))
			using (StreamReader reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Length == 0 || line[0] == '#')
						continue;
					string[] fields = line.Split('\t');
					records.Add(new ImGearDICOMMetadataDictRecord(Convert.ToInt32(fields[0], 16), fields[3],
						ValueRepresentationTable.Find(fields[1]).ValueRepresentation, int.Parse(fields[2])));
				}
			}
			return records.ToArray();
		}
	}
}
