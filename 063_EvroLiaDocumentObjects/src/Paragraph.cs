/*
 * Fixes a text logical unit to the Paragraph type and element name, so it holds text line
 * segments.
 */
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	[XmlSerializable( "Paragraph" )]
	public class Paragraph : LogicalUnitText
	{
		#region Constructor
		public Paragraph()
			:
			base( LogicalUnitType.Paragraph, "Paragraph" )
		{
		}
		#endregion
	}
}
