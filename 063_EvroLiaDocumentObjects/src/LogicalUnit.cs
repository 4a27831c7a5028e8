/*
 * Models a node of a logical document tree. Each unit carries a type, an XML element name and a
 * list of child units that serialization reads through Children and fills through AddChild.
 * CloneData and FinalResultEmpty recurse over that child list, so their results depend on every
 * descendant. Subclasses also share a physical counterparts list and a flat topology list that
 * SetLinearTopology fills from the child count.
 */
using System;
using System.Collections.Generic;

using EvroLia.Serialization;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
	[XmlSerializable( "LogicalUnit" )]
	public class LogicalUnit : ILogicalUnit
	{
		#region Constructors
		public LogicalUnit()
		{
			_type = LogicalUnitType.Unknown;
		}
		public LogicalUnit( LogicalUnitType type )
		{
			_type = type;
		}
		public LogicalUnit( LogicalUnitType type, string xmlElementName )
		{
			_type = type;
			_xmlElementName = xmlElementName;
		}
		#endregion


		#region IDocumentObject Members methods
		/// <summary>
		/// Builds the copy with the parameterless constructor, so it has type Unknown and no
		/// element name. Only the children are carried over, each cloned recursively.
		/// </summary>
		public IDocumentObject CloneData()
		{
			LogicalUnit clonedObject = new LogicalUnit();
			foreach( ILogicalUnit child in this._children )
			{
				ILogicalUnit childClone = (ILogicalUnit)child.CloneData();
				clonedObject.AddChild( childClone );
			}
			return ( ( IDocumentObject )clonedObject );
		}
		public virtual int GetTotalConfidence()
		{
			return ( 0 );
		}
		#endregion

		
		#region Non-IDocumentObject methods
		/// <summary>
		/// Reports empty when there are no children or when every child reports empty. The loop
		/// stops at the first non-empty child, so children [empty, non-empty] give false.
		/// </summary>
		public bool FinalResultEmpty()
		{
			bool result = false;
			if ( _children == null )
			{
				result = true;
			}
			if ( _children.Count == 0 )
			{
				result = true;
			}
			else
			{
				bool noneResult = false;
				foreach ( ILogicalUnit child in _children )
				{
					if ( !child.FinalResultEmpty() )
					{
						noneResult = true;
						break;
					}
				}
				result = !noneResult;
			}
			return ( result );
		}
		#endregion


		#region Properties
		public LogicalUnitType Type 
		{ 
			get 
			{
				return ( this._type );
			}
		}
		public string XmElementlName 
		{ 
			get 
			{ 
				return ( this._xmlElementName );
			}
		}
		#region Children methods
		[XmlChildren]
		public IEnumerable<IDocumentObject> Children
		{
			get
			{
				return _children;
			}
		}
		[XmlAddChildMethod]
		public virtual void AddChild( ILogicalUnit child )
		{
			_children.Add( child );
		}
		public int GetNumberOfChildren()
		{
			return ( _children.Count );
		}
		public IDocumentObject GetChild( int i )
		{
			return ( _children[i] );
		}
		#endregion
		#endregion


		#region Fields
		#region Constants
		protected LogicalUnitType _type;
		protected string _xmlElementName;
		#endregion

		protected DocumentObjectList<ILogicalUnit> _children = new DocumentObjectList<ILogicalUnit>();
		/// <summary>
		/// representing the basic topology of a logical document.
		/// </summary>
		protected List<int> _logicalGraphTopology = new List<int>();
		/// <summary>
		/// contains 'pointers' to all physically found counterparts in a document hierarchy
		/// </summary>
		protected DocumentObjectList<PhysicalUnit> _physicalCounterparts = new DocumentObjectList<PhysicalUnit>();
		#endregion

		/// <summary>
		/// Appends a pair (index, -1) for each child, counting from 1, then appends (0, -1). With
		/// three children the list gains 1,-1,2,-1,3,-1,0,-1. Earlier entries are kept, so a second
		/// call appends another run.
		/// </summary>
		public void SetLinearTopology()
		{
			int size = this._children.Count;
			for ( int i = 1; i <= size; i++ )
			{
				_logicalGraphTopology.Add( i );
				_logicalGraphTopology.Add( -1 );
			}
			_logicalGraphTopology.Add( 0 );
			_logicalGraphTopology.Add( -1 );
		}
	}
}
