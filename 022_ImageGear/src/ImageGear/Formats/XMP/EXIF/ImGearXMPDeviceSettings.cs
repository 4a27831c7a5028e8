using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.EXIF
{
	/// <summary>
	/// Device settings as a grid size plus a sequence of setting strings. Nothing here checks the
	/// count against the grid size.
	/// </summary>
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
		internal ImGearXMPDeviceSettings(EVC[] values) : base(values)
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
		internal override void SD(string value)
		{
		}
		/// <summary>
		/// Unknown names are ignored, and a repeated name keeps its last value.
		/// </summary>
		internal override void SD(EVC[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				string name = values[i].A;
				if (name == "Columns")
				{
					columns = ImGearXMPInteger.UD(values[i].B);
				}
				else if (name == "Rows")
				{
					rows = ImGearXMPInteger.UD(values[i].B);
				}
				else if (name == "Settings")
				{
					settings = ImGearXMPSeq<ImGearXMPString>.D(values[i].B);
				}
			}
		}
		/// <summary>
		/// Writes only the set fields. Returns null when all three are null.
		/// </summary>
		internal override EVC[] TD()
		{
			List<EVC> list = new List<EVC>();
			if (columns != null)
			{
				list.Add(new EVC("Columns", columns.Value.ToString()));
			}
			if (rows != null)
			{
				list.Add(new EVC("Rows", rows.Value.ToString()));
			}
			if (settings != null)
			{
				list.Add(new EVC("Settings", settings.ToString()));
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
