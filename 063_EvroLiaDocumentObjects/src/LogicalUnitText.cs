/*
 * Extends a logical unit with text line segments, which are kept in the physical counterparts
 * list. AddTextLineSegment fills that list and the other methods read it back by index.
 */
using System;

using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	[XmlSerializable( "LogicalUnitText" )]
	public class LogicalUnitText : LogicalUnit
	{
		#region Constructors
		public LogicalUnitText( LogicalUnitType type )
			: base( type )
		{
		}
		public LogicalUnitText( LogicalUnitType type, string xmlElementName )
			: base( type, xmlElementName )
		{
		}
		#endregion


		#region Methods
		public void AddTextLineSegment( TextLineSegment textlineSegment )
		{
			// Segments go to the counterparts list, not the child list, so GetNumberOfChildren and
			// FinalResultEmpty do not count them.
			_physicalCounterparts.Add( ( PhysicalUnit )textlineSegment );
		}
		public int GetNumberOfTextLineSegments()
		{
			return ( _physicalCounterparts.Count );
		}
		public TextLineSegment GetTextLineSegment( int i )
		{
			return ( ( TextLineSegment )_physicalCounterparts[i] );
		}
		#endregion
	}
}
