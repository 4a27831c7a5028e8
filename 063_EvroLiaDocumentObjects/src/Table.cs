using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	/// <summary>
	/// Table whose children are rows; at most one row is marked as the heading row.
	/// </summary>
	[XmlSerializable( "Table" )]
	public class Table : LogicalUnit
	{
		#region Fields
		/// <summary>
		/// Identifies whether a <see cref="Table"/> has a heading row. The value is zero based. Values lower than zero identify that there is no heading row.
		/// </summary>
		private int _headingRowIndex = -1;
		#endregion


		#region Constructor
		public Table()
			:
			base( LogicalUnitType.Table, "Table" )
		{
		}
		#endregion


		#region Methods
		/// <summary>
		/// Adds a heading <see cref="TableRow"/> to the <see cref="Table"/>.
		/// A heading row must be added before any data rows are added to the <see cref="Table"/> instance.
		/// Only one heading <see cref="TableRow"/> instance can be contained in a <see cref="Table"/>.
		/// </summary>
		/// <returns>Heading <see cref="TableRow"/> instance or null, if it could not be added</returns>
		public TableRow AddHeadingRow()
		{
			// A second heading row is refused and null is returned.
			if ( _headingRowIndex >= 0 )
			{
				return ( null );
			}

			TableRow row = AddRow( LogicalUnitType.TableCellHeading );
			// The index is the position just appended. It is correct at index 0 only if no data
			// rows exist yet, which the summary requires but the code does not enforce.
			_headingRowIndex = _children.Count - 1; // Store row index of heading row

			return ( row );
		}

		/// <summary>
		/// Adds a data <see cref="TableRow"/> to the <see cref="Table"/>.
		/// </summary>
		/// <returns>Data <see cref="TableRow"/> instance</returns>
		public TableRow AddDataRow()
		{
			// Data rows create cells of type TableCellData, heading rows cells of type
			// TableCellHeading.
			return ( AddRow( LogicalUnitType.TableCellData ) );
		}

		private TableRow AddRow( LogicalUnitType cellType )
		{
			TableRow row = new TableRow( cellType );
			if ( row == null )
			{
				return ( null );
			}

			_children.Add( row );

			return ( row );
		}

		public TableRow GetRow( int i )
		{
			// Throws InvalidCastException if a non-row child was added through AddChild.
			return ( (TableRow)_children[i]);
		}
		#endregion


		#region Properties
		public int RowCount
		{
			get
			{
				return _children.Count;
			}
		}
		/// <summary>
		/// Identifies whether the <see cref="Table"/> contains a <see cref="TableRow"/> instance as heading row.
		/// </summary>
		public bool HasHeadingRow
		{
			get
			{
				return ( _headingRowIndex >= 0 );
			}
		}

		#endregion
	}
}
