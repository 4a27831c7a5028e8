using System;

using ImageGear.Formats;

namespace ImageGear.Core
{
	/// <summary>
	/// Represents a metadata tree
	/// </summary>
	public sealed partial class ImGearMetadataTree : ImGearMetadataNode, ICloneable 
	{
		/// <summary>
		/// Attached by internal code; Clone does not carry it over to the copy.
		/// </summary>
		internal Object UserData;

		ImGearMetadataNodeList children = new ImGearMetadataNodeList();

		/// <summary>
		/// Constructor
		/// </summary>
		public ImGearMetadataTree()
		{
			// The list must know its owning tree before any child is added through it.
			children.ownerTree = this;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="format">Metadata format</param>
		/// <param name="tag">Metadata tag</param>
		public ImGearMetadataTree(ImGearMetadataFormats format, int tag) 
		{
			// Same ownership link as the default constructor, made before Tag and Format are set.
			children.ownerTree = this;
			this.Tag = tag;
			this.Format = format;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="format">Metadata format</param>
		/// <param name="tag">Metadata tag</param>
		/// <param name="name">Metadata name</param>
		public ImGearMetadataTree(ImGearMetadataFormats format, int tag, String name) 
		{
			children.ownerTree = this;
			this.Tag = tag;
			this.Format = format;
			// A null name is kept as null, so lookups by this node fall back to the tag.
			this.m_name = (name == null ? null : String.Copy(name));
		}

		/// <summary>
		/// List of children.
		/// </summary>
		public ImGearMetadataNodeList Children
		{
			get
			{
				return children;
			}
		}

		/// <summary>
		/// returns Clone of this node
		/// </summary>
		/// <returns>Clone of this node</returns>
		public override ImGearMetadataNode Clone() 
		{
			//create node
			ImGearMetadataTree newTree = new ImGearMetadataTree(this.children.Clone());
			//set members values
			newTree.Tag = this.Tag;
			// Clone shares no list with the source, since the children list is cloned before it is
			// handed to the private constructor.
			newTree.Format = this.Format;
			//clone name
			newTree.m_name = (this.m_name == null ? null : String.Copy(this.m_name));
			return newTree;
		}
	}
}
