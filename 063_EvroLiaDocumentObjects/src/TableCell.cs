/*
 * Makes a table cell a text logical unit whose XML element name is chosen from its cell type.
 */
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	[XmlSerializable( "TableCell" )]
	public class TableCell : LogicalUnitText
	{
		#region Constructor
		/// <summary>
		/// Data cells get the element name TD and heading cells get TH. Any other type keeps the
		/// name that base(type) leaves null.
		/// </summary>
		public TableCell( LogicalUnitType type )
			: base( type )
		{
			_type = type;

			if ( type == LogicalUnitType.TableCellData )
			{
				_xmlElementName = "TD";
				return;
			}
			else if ( type == LogicalUnitType.TableCellHeading )
			{
				_xmlElementName = "TH";
				return;
			}
		}
		#endregion
	}
}
