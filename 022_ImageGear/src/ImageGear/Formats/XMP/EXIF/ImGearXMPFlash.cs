/*
 * Holds flash details as five optional XMP values: three booleans and two enums of the EXIF flash
 * types. AssignFields maps StructureField names to fields. GetFields writes the set fields back
 * out in a fixed order (Fired, Return, Mode, Function, RedEyeMode), using each value's ToString,
 * and returns null when nothing is set.
 */
using ImageGear.Formats.Common;
using ImageGear.Formats.EXIF;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.EXIF
{
	public class ImGearXMPFlash : ImGearXMPStructure
	{
		internal const string K = "http://ns.adobe.com/exif/1.0/";
		internal const string L = "exif";
		private ImGearXMPBoolean fired;
		/// <summary>
		/// Backs the Return property, and the StructureField name "Return" reads and writes this
		/// field.
		/// </summary>
		private ImGearXMPEnum<ImGearEXIFFlashReturn> flashReturn;
		private ImGearXMPEnum<ImGearEXIFFlashMode> mode;
		private ImGearXMPBoolean function;
		private ImGearXMPBoolean redEyeMode;
		public ImGearXMPFlash()
		{
		}
		internal ImGearXMPFlash(StructureField[] values) : base(values)
		{
		}
		public ImGearXMPBoolean Fired
		{
			get
			{
				return fired;
			}
			set
			{
				fired = value;
			}
		}
		public ImGearXMPEnum<ImGearEXIFFlashReturn> Return
		{
			get
			{
				return flashReturn;
			}
			set
			{
				flashReturn = value;
			}
		}
		public ImGearXMPEnum<ImGearEXIFFlashMode> Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}
		public ImGearXMPBoolean Function
		{
			get
			{
				return function;
			}
			set
			{
				function = value;
			}
		}
		public ImGearXMPBoolean RedEyeMode
		{
			get
			{
				return redEyeMode;
			}
			set
			{
				redEyeMode = value;
			}
		}
		internal override void SetValue(string value)
		{
		}
		internal override void AssignFields(StructureField[] values)
		{
			// Each name is compared case-sensitively, so "fired" would be skipped. Fields whose
			// names are missing from values are left unchanged rather than cleared, so calling
			// this on an object that already holds values merges into it.
			for (int i = 0; i < values.Length; i++)
			{
				string name = values[i].Property;
				if (name == "Fired")
				{
					fired = ImGearXMPBoolean.Create(values[i].Value);
				}
				else if (name == "Return")
				{
					flashReturn = ImGearXMPEnum<ImGearEXIFFlashReturn>.Create(values[i].Value);
				}
				else if (name == "Mode")
				{
					mode = ImGearXMPEnum<ImGearEXIFFlashMode>.Create(values[i].Value);
				}
				else if (name == "Function")
				{
					function = ImGearXMPBoolean.Create(values[i].Value);
				}
				else if (name == "RedEyeMode")
				{
					redEyeMode = ImGearXMPBoolean.Create(values[i].Value);
				}
			}
		}
		/// <summary>
		/// Fields are appended in declaration order, not in the order they were assigned. For
		/// example, with only Mode and Fired set the result is [Fired, Mode].
		/// </summary>
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();
			if (fired != null)
			{
				list.Add(new StructureField("Fired", fired.Value.ToString()));
			}
			if (flashReturn != null)
			{
				list.Add(new StructureField("Return", flashReturn.Value.ToString()));
			}
			if (mode != null)
			{
				list.Add(new StructureField("Mode", mode.Value.ToString()));
			}
			if (function != null)
			{
				list.Add(new StructureField("Function", function.Value.ToString()));
			}
			if (redEyeMode != null)
			{
				list.Add(new StructureField("RedEyeMode", redEyeMode.Value.ToString()));
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
