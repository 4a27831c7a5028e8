/*
 * Marks a page block as a photo. It answers true to IsPhotoBlock and false to IsUnknownBlockType,
 * and it takes its geometry and parent page through the base block.
 */
using EvroLia.Geometry;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
	[XmlSerializable( "PhotoBlock" )]
	public class PhotoBlock : Block<Page, IDocumentObjectWithParentAndGeometry>
	{
		#region Constructors
		public PhotoBlock()
		{
			// Keeps serializable attributes
		}

		public PhotoBlock( IntParallelogram geometry, Page parent )
			: base( geometry, parent )
		{
		}
		#endregion


		#region IDocumentObject Members
		public override IDocumentObject CloneData()
		{
			// The clone is an empty PhotoBlock, with no geometry or parent.
			return new PhotoBlock();
		}
		#endregion


		#region IBlock methods (overriding)
		public override bool IsPhotoBlock()
		{
			return ( true );
		}
		public override bool IsUnknownBlockType()
		{
			return ( false );
		}
		#endregion
	}
}
