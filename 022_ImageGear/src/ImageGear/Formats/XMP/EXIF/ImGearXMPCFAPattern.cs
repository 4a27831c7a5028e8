/*
 * Holds a pattern as three optional XMP values: a column count, a row count and a sequence of
 * integers. AssignFields fills these fields from StructureField name/value pairs. GetFields turns
 * whichever fields are set back into pairs under the same names, so its output can be passed back
 * to AssignFields.
 */
using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.EXIF
{
	public class ImGearXMPCFAPattern : ImGearXMPStructure
	{
		internal const string K = "http://ns.adobe.com/exif/1.0/";
		internal const string L = "exif";
		private ImGearXMPInteger columns;
		private ImGearXMPInteger rows;
		private ImGearXMPSeq<ImGearXMPInteger> values;
		public ImGearXMPCFAPattern()
		{
		}
		internal ImGearXMPCFAPattern(StructureField[] items) : base(items)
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
		public ImGearXMPSeq<ImGearXMPInteger> Values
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
			// Names are compared exactly and case-sensitively. Unknown names are skipped, a
			// repeated name keeps its last value, and fields absent from items keep whatever they
			// held before.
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
				else if (name == "Values")
				{
					values = ImGearXMPSeq<ImGearXMPInteger>.FromString(items[i].Value);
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
				list.Add(new StructureField("Rows", rows.ToString()));
			}
			if (values != null)
			{
				list.Add(new StructureField("Values", values.ToString()));
			}
			// With no field set the result is null, not an empty array, so callers must test for
			// null.
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
