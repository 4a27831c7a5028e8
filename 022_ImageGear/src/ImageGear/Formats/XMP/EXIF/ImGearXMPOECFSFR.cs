/*
 * Holds a table as optional XMP values: column and row counts, a sequence of string names and a
 * sequence of rational values. AssignFields and GetFields convert between these fields and
 * StructureField name/value pairs using the names Columns, Rows, Names and Values, so GetFields
 * output can be passed back to AssignFields.
 */
using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.EXIF
{
	public class ImGearXMPOECFSFR : ImGearXMPStructure
	{
		internal const string K = "http://ns.adobe.com/exif/1.0/";
		internal const string L = "exif";
		private ImGearXMPInteger columns;
		private ImGearXMPInteger rows;
		private ImGearXMPSeq<ImGearXMPString> names;
		private ImGearXMPSeq<ImGearXMPRational> values;
		public ImGearXMPOECFSFR()
		{
		}
		internal ImGearXMPOECFSFR(StructureField[] items) : base(items)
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
		public ImGearXMPSeq<ImGearXMPString> Names
		{
			get
			{
				return names;
			}
			set
			{
				names = value;
			}
		}
		public ImGearXMPSeq<ImGearXMPRational> Values
		{
			get
			{
				return values;
			}
			set
			{
				values = value;
			}
		}
		internal override void SetValue(string value)
		{
		}
		internal override void AssignFields(StructureField[] items)
		{
			// Names match exactly and case-sensitively, so other names are ignored. Duplicates
			// overwrite earlier values, and fields not mentioned keep their prior value. Nothing
			// here checks that the sequence lengths agree with Columns and Rows.
			for (int i = 0; i < items.Length; i++)
			{
				string name = items[i].Property;
				if (name == "Columns")
				{
					columns = ImGearXMPInteger.Create(items[i].Value);
				}
				else if (name == "Rows")
				{
					rows = ImGearXMPInteger.Create(items[i].Value);
				}
				else if (name == "Names")
				{
					names = ImGearXMPSeq<ImGearXMPString>.FromString(items[i].Value);
				}
				else if (name == "Values")
				{
					values = ImGearXMPSeq<ImGearXMPRational>.FromString(items[i].Value);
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
			if (names != null)
			{
				list.Add(new StructureField("Names", names.ToString()));
			}
			if (values != null)
			{
				list.Add(new StructureField("Values", values.ToString()));
			}
			// Returns null instead of an empty array when no field is set. A set sequence is still
			// emitted even if it holds no items, since only null is tested.
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
