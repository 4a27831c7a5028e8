/*
 * Makes a table row a logical unit with the element name TR. Its children are cells, all created
 * by AddCell with the cell type that was fixed when the row was constructed.
 */
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
    [XmlSerializable("TableRow")]
    public class TableRow : LogicalUnit
    {
        #region Fields
        /// <summary>
        /// Passed to every cell that AddCell creates. Table passes TableCellHeading for its heading
        /// row, so those cells get TH.
        /// </summary>
        private LogicalUnitType _cellType;
        #endregion


        #region Constructor
        public TableRow( LogicalUnitType cellType )
            :
            base( LogicalUnitType.TableRow, "TR" )
        {
            _cellType = cellType;
        }
        #endregion


        #region Methods
        public TableCell AddCell()
        {
            TableCell cell = new TableCell( _cellType );
            _children.Add( cell );

            return ( cell );
        }

        public TableCell GetCell( int i )
        {
            return ( ( TableCell )_children[ i ] );
        }
        #endregion


        #region Properties
        public int CellCount
        {
            get
            {
                return _children.Count;
            }
        }
        #endregion
	}
}
