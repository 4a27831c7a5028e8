using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	#region PhysicalUnit
	/// <summary>
	/// Base for all layout units; it tracks whether a unit's geometry must be rebuilt from its
	/// children.
	/// </summary>
	public class PhysicalUnit : IDocumentObject
	{
		#region Constructors
		public PhysicalUnit()
		{
			_geometryRequiresUpdate = false;
		}
		#endregion


		#region IDocumentObject Members methods
		public virtual IDocumentObject CloneData()
		{
			return ( ( IDocumentObject )new PhysicalUnit() );
		}
		public virtual int GetTotalConfidence()
		{
			return ( 0 );
		}
		public virtual bool FinalResultEmpty()
		{
			return ( false );
		}
		#endregion


		#region Methods
		/// <summary>
		/// Marks this unit and every ancestor reachable through physical-unit parents as needing a
		/// geometry update, so a change at the lowest level reaches the page.
		/// </summary>
		protected void PassGeometryChange()
		{
			this._geometryRequiresUpdate = true;
			IDocumentObjectWithParent obj = this as IDocumentObjectWithParent;
			if ( obj != null )
			{
				PhysicalUnit par = obj.Parent as PhysicalUnit;
				if ( par != null )
				{
					par.PassGeometryChange();
				}
			}
		}
		#endregion


		#region Properties
		public bool GeometryRequiresUpdate { get { return ( _geometryRequiresUpdate ); } }
		#endregion


		#region Fields
		protected bool _geometryRequiresUpdate; // is set after bad matching quality and contents changements of most lower document element. Elements must update their geometry by their children information.
		#endregion
	}
	#endregion
}
