/*
 * Holds device settings as optional XMP values: column and row counts plus a sequence of strings.
 * AssignFields reads them from StructureField name/value pairs. GetFields emits only the fields
 * that are set, under the same three names, so its output can be fed back into AssignFields.
 */
using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.EXIF
{
	public class ImGearXMPDeviceSettings : ImGearXMPStructure
	{
		internal const string K = "http://ns.adobe.com/exif/1.0/";
		internal const string L = "exif";
		private ImGearXMPInteger columns;
		private ImGearXMPInteger rows;
		private ImGearXMPSeq<ImGearXMPString> settings;
		public ImGearXMPDeviceSettings()
		{
		}
		internal ImGearXMPDeviceSettings(StructureField[] values) : base(values)
		{
		}
		public ImGearXMPInteger Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}
		public ImGearXMPInteger Rows
		{
			get
			{
				return rows;
			}
			set
			{
				rows = value;
			}
		}
		public ImGearXMPSeq<ImGearXMPString> Settings
		{
			get
			{
				return settings;
			}
			set
			{
				settings = value;
			}
		}
		internal override void SetValue(string value)
		{
		}
		internal override void AssignFields(StructureField[] values)
		{
			// Matching is exact, so unrecognised or null names are ignored and a later duplicate
			// overwrites an earlier one. A null array throws at values.Length.
			for (int i = 0; i < values.Length; i++)
			{
				string name = values[i].Property;
				if (name == "Columns")
				{
					columns = ImGearXMPInteger.Create(values[i].Value);
				}
				else if (name == "Rows")
				{
					rows = ImGearXMPInteger.Create(values[i].Value);
				}
				else if (name == "Settings")
				{
					settings = ImGearXMPSeq<ImGearXMPString>.FromString(values[i].Value);
				}
			}
		}
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();
			if (columns != null)
			{
				list.Add(new StructureField("Columns", columns.Value.ToString()));
			}
			if (rows != null)
			{
				list.Add(new StructureField("Rows", rows.Value.ToString()));
			}
			if (settings != null)
			{
				list.Add(new StructureField("Settings", settings.ToString()));
			}
			// An object with every field null yields null rather than an empty array.
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
