using System;
using System.Runtime.Serialization;

using ImageGear.Core;
using ImageGear.Formats;
using LangAltItem = A.LangAltItem;
using StructureField = A.StructureField;
using MetadataKey = Palettes.MetadataKey;

namespace ImageGear.Formats.XMP
{
	#region Public enums, classes, structures, interfaces and delegates

	/// <summary>
	/// Represents container of values for the XMP Alt type.
	/// </summary>
	/// <typeparam name="T">The type of the <see cref="ImGearXMPValue"/> which container shall hold.</typeparam> 
	[Serializable()]
	public sealed class ImGearXMPAlt<T> : ImGearXMPArray<T> where T : ImGearXMPValue, new()
	{
		#region Construction / Destruction

		/// <summary>
		/// Initializes a new instance of the ImGearXMPAlt class.
		/// </summary>
		public ImGearXMPAlt()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ImGearXMPAlt class with the made array of values.
		/// </summary>
		/// <param name="value">Array of the values to fill in a container.</param>
		public ImGearXMPAlt(String[] value)
			: base(value)
		{
		}

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="ImGearXMPValue"/> collection.
		/// </summary>
		/// <returns>An enumerator for the collection.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Hands enumeration straight to ImGearXMPArray<T>; this class adds no items and no
			// ordering of its own.
			return base.GetEnumerator();
		}

		internal static ImGearXMPAlt<T> CreateFrom(string value)
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// Represents the root XMP metadata element.
	/// </summary>
	[Serializable()]
	public class ImGearXMPMetadataRoot : ImGearFormatMetadata
	{
		#region Construction / Destruction

		/// <summary>
		/// Initializes a new instance of the ImGearXMPMetadataRoot class.
		/// </summary>
		public ImGearXMPMetadataRoot()
			: base(new ImGearMetadataTree(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.RootTag)))
		{
		}

		/// <summary>
		/// Wraps a tree that already exists instead of building a new root node; GetFormatMetadata
		/// and Duplicate create roots this way, so the wrapper and the tree it came from share one
		/// structure.
		/// </summary>
		internal ImGearXMPMetadataRoot(ImGearMetadataTree nativeTarget)
			: base(nativeTarget)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the <see cref="ImGearBasicXMPMetadata"/> object that holds XMP basic metadata.
		/// </summary>
		/// <value>An <see cref="ImGearBasicXMPMetadata"/> object that holds XMP basic metadata.</value>
		public Formats.XMP.Basic.ImGearBasicXMPMetadata Basic
		{
			get { return Formats.XMP.Basic.ImGearBasicXMPMetadata.GetStructure(I); }
			set { Formats.XMP.Basic.ImGearBasicXMPMetadata.SetStructure(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearDublinCoreXMPMetadata"/> object that holds Adobe DublinCore metadata.
		/// </summary>
		/// <value>An <see cref="ImGearDublinCoreXMPMetadata"/> object that holds Adobe DublinCore metadata.</value>
		public Formats.XMP.DublinCore.ImGearDublinCoreXMPMetadata DublinCore
		{
			// Dublin Core goes through FindMetadata and AttachMetadata rather than the
			// GetStructure/SetStructure pair the Basic schema uses.
			get { return Formats.XMP.DublinCore.ImGearDublinCoreXMPMetadata.FindMetadata(I); }
			set { Formats.XMP.DublinCore.ImGearDublinCoreXMPMetadata.AttachMetadata(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearAdobePDFXMPMetadata"/> object that holds Adobe PDF metadata.
		/// </summary>
		/// <value>An <see cref="ImGearAdobePDFXMPMetadata"/> object that holds Adobe PDF metadata.</value>
		public Formats.XMP.AdobePDF.ImGearAdobePDFXMPMetadata AdobePDF
		{
			get { return Formats.XMP.AdobePDF.ImGearAdobePDFXMPMetadata.GetStructure(I); }
			set { Formats.XMP.AdobePDF.ImGearAdobePDFXMPMetadata.SetStructure(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearCameraRawXMPMetadata"/> object that holds CameraRaw metadata.
		/// </summary>
		/// <value>An <see cref="ImGearCameraRawXMPMetadata"/> object that holds CameraRaw metadata.</value>
		public Formats.XMP.CameraRaw.ImGearCameraRawXMPMetadata CameraRaw
		{
			get { return Formats.XMP.CameraRaw.ImGearCameraRawXMPMetadata.GetStructure(I); }
			set { Formats.XMP.CameraRaw.ImGearCameraRawXMPMetadata.SetStructure(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearRightsManagementXMPMetadata"/> object that holds RightsManagement metadata.
		/// </summary>
		/// <value>An <see cref="ImGearRightsManagementXMPMetadata"/> object that holds RightsManagement metadata.</value>
		public Formats.XMP.RightsManagement.ImGearRightsManagementXMPMetadata RightsManagement
		{
			// Rights management reads and writes through Load and Save on its schema class, as the
			// Photoshop, TIFF and PagedText properties do.
			get { return Formats.XMP.RightsManagement.ImGearRightsManagementXMPMetadata.Load(I); }
			set { Formats.XMP.RightsManagement.ImGearRightsManagementXMPMetadata.Save(I, value); }
		}
		
		/// <summary>
		/// Gets or sets the <see cref="ImGearBasicJobTicketXMPMetadata"/> object that holds BasicJobTicket metadata.
		/// </summary>
		/// <value>An <see cref="ImGearBasicJobTicketXMPMetadata"/> object that holds BasicJobTicket metadata.</value>
		public Formats.XMP.BasicJobTicket.ImGearBasicJobTicketXMPMetadata BasicJobTicket
		{
			get { return Formats.XMP.BasicJobTicket.ImGearBasicJobTicketXMPMetadata.GetStructure(I); }
			set { Formats.XMP.BasicJobTicket.ImGearBasicJobTicketXMPMetadata.SetStructure(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearMediaManagementXMPMetadata"/> object that holds MediaManagement metadata.
		/// </summary>
		/// <value>An <see cref="ImGearMediaManagementXMPMetadata"/> object that holds MediaManagement metadata.</value>
		public Formats.XMP.MediaManagement.ImGearMediaManagementXMPMetadata MediaManagement
		{
			get { return Formats.XMP.MediaManagement.ImGearMediaManagementXMPMetadata.OC(I); }
			set { Formats.XMP.MediaManagement.ImGearMediaManagementXMPMetadata.PC(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearDynamicMediaXMPMetadata"/> object that holds DynamicMedia metadata.
		/// </summary>
		/// <value>An <see cref="ImGearDynamicMediaXMPMetadata"/> object that holds DynamicMedia metadata.</value>
		public Formats.XMP.DynamicMedia.ImGearDynamicMediaXMPMetadata DynamicMedia
		{
			get { return Formats.XMP.DynamicMedia.ImGearDynamicMediaXMPMetadata._GetMetadataBlock(I); }
			set { Formats.XMP.DynamicMedia.ImGearDynamicMediaXMPMetadata._SetMetadataBlock(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearPhotoshopXMPMetadata"/> object that holds Photoshop metadata.
		/// </summary>
		/// <value>An <see cref="ImGearPhotoshopXMPMetadata"/> object that holds Photoshop metadata.</value>
		public Formats.XMP.Photoshop.ImGearPhotoshopXMPMetadata Photoshop
		{
			get { return Formats.XMP.Photoshop.ImGearPhotoshopXMPMetadata.Load(I); }
			set { Formats.XMP.Photoshop.ImGearPhotoshopXMPMetadata.Save(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearTIFFXMPMetadata"/> object that holds TIFF based metadata.
		/// </summary>
		/// <value>An <see cref="ImGearTIFFXMPMetadata"/> object that holds TIFF based metadata.</value>
		/// <remarks>
		/// <para>
		/// For more information about TIFF-based metadata properties included to this structure, refer to the Adobe
		/// XMP specification document 
		/// <a href="http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart2.pdf">XMP Specification - Exif Schema for XMP</a>, 
		/// section "TIFF-derived Properties in the Exif Schema".
		/// </para>
		/// <para>
		/// For the complete list of properties and structures included to this structure refer to the description of 
		/// the structure itself in the methods library help. 
		/// </para>
		/// </remarks>
		public Formats.XMP.TIFF.ImGearTIFFXMPMetadata TIFF
		{
			get { return Formats.XMP.TIFF.ImGearTIFFXMPMetadata.Load(I); }
			set { Formats.XMP.TIFF.ImGearTIFFXMPMetadata.Save(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearEXIFXMPMetadata"/> object that holds EXIF based metadata.
		/// </summary>
		/// <value>An <see cref="ImGearEXIFXMPMetadata"/> object that holds EXIF based metadata.</value>
		/// <remarks>
		/// <para>
		/// For more information about EXIF-based metadata properties included to this structure, refer to the Adobe
		/// XMP specification document 
		/// <a href="http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart2.pdf">XMP Specification - Exif Schema for XMP</a>, 
		/// section "Exif Properties in the Exif Schema".
		/// </para>
		/// <para>
		/// For the complete list of properties and structures included to this structure refer to the description of 
		/// the structure itself in the methods library help. 
		/// </para>
		/// </remarks>
		public Formats.XMP.EXIF.ImGearEXIFXMPMetadata EXIF
		{
			// EXIF and EXIF auxiliary both go through GetMetadata and SetMetadata on their own
			// classes, each given the same I.
			get { return Formats.XMP.EXIF.ImGearEXIFXMPMetadata.GetMetadata(I); }
			set { Formats.XMP.EXIF.ImGearEXIFXMPMetadata.SetMetadata(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearEXIFAuxXMPMetadata"/> object that holds EXIF Auxiliary based metadata.
		/// </summary>
		/// <value>An <see cref="ImGearEXIFAuxXMPMetadata"/> object that holds EXIF Auxiliary based metadata.</value>
		/// <remarks>
		/// <para>
		/// For more information about EXIF Auxiliary-based metadata properties included to this structure, refer to the Adobe
		/// XMP specification document 
		/// <a href="http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart2.pdf">XMP Specification - Exif Schema for XMP</a>, 
		/// section "EXIF Auxiliary Properties".
		/// </para>
		/// <para>
		/// For the complete list of properties and structures included to this structure refer to the description of 
		/// the structure itself in the methods library help. 
		/// </para>
		/// </remarks>
		public Formats.XMP.EXIFAux.ImGearEXIFAuxXMPMetadata EXIFAux
		{
			get { return Formats.XMP.EXIFAux.ImGearEXIFAuxXMPMetadata.GetMetadata(I); }
			set { Formats.XMP.EXIFAux.ImGearEXIFAuxXMPMetadata.SetMetadata(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearPagedTextXMPMetadata"/> object that holds PagedText based metadata.
		/// </summary>
		/// <value>An <see cref="ImGearPagedTextXMPMetadata"/> object that holds PagedText based metadata.</value>
		/// <remarks>
		/// For more information about PagedText-based metadata, see Adobe
		/// XMP specification document 
		/// <a href="http://partners.adobe.com/public/developer/en/xmp/sdk/XMPspecification.pdf">XMP Specification - 1.7 XMP Namespace for PDF Files - Paged-Text</a>.
		/// </remarks>
		public Formats.XMP.PagedText.ImGearPagedTextXMPMetadata PagedText
		{
			get { return Formats.XMP.PagedText.ImGearPagedTextXMPMetadata.Load(I); }
			set { Formats.XMP.PagedText.ImGearPagedTextXMPMetadata.Save(I, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ImGearIPTC4XMPCoreMetadata"/> object that holds IPTC metadata.
		/// </summary>
		/// <value>An <see cref="ImGearIPTC4XMPCoreMetadata"/> object that holds IPTC metadata.</value>
		public Formats.XMP.IPTC.ImGearIPTC4XMPCoreMetadata IPTC
		{
			get { return Formats.XMP.IPTC.ImGearIPTC4XMPCoreMetadata.OC(I); }
			set { Formats.XMP.IPTC.ImGearIPTC4XMPCoreMetadata.PC(I, value); }
		}

		#endregion

		#region ImGearFormatMetadata overrides

		internal override ImGearFormatMetadata Duplicate()
		{
			return new ImGearXMPMetadataRoot(((ImGearMetadataNode)this.I).Clone() as ImGearMetadataTree);
		}

		#endregion
	}

	/// <summary>
	/// Represents base for the specific XMP format metadata.
	/// </summary>
	[Serializable()]
	public abstract class ImGearXMPFormatMetadata : ImGearFormatMetadata
	{
		#region Internal defines and properties

		/// <summary>
		/// Namespace prefix of the schema. It fills the prefix leaf of the description item, and
		/// the type-safe accessors resolve it to a URI before every read and write.
		/// </summary>
		internal abstract string Prefix
		{
			get;
		}

		/// <summary>
		/// Namespace URI of the schema. The constructor names the context node with it, and
		/// DefaultNamespaceUri returns it for Prefix when no declared namespace matches.
		/// </summary>
		internal abstract string Uri
		{
			get;
		}

		#endregion

		#region Maintainance

		/// <summary>
		/// Wraps an existing tree and adds nothing to it; the description item is only built by the
		/// protected constructor.
		/// </summary>
		internal ImGearXMPFormatMetadata(ImGearMetadataTree nativeTarget)
			: base(nativeTarget)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ImGearXMPFormatMetadata with new internal structures.
		/// </summary>
		protected ImGearXMPFormatMetadata()
			: base(new ImGearMetadataTree(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.ContextTag)))
		{
			// Node context data: named by its namespace URI, as the schema blocks find, replace and attach it
			// and as the XMP codec names a schema tree
			I.Name = this.Uri;

			// Node context data / description item
			ImGearMetadataTree descriptionItem = new ImGearMetadataTree(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.ContextDescrTag));

			// Uri and Prefix are abstract and are read here from the base constructor, so the
			// derived overrides run before the derived constructor body; they must return values
			// that do not rely on fields the derived constructor sets.
			I.Children.Add(descriptionItem);

			// Node context data / description item / namespace uri
			ImGearMetadataLeaf namespaceUriItem = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.ContextNamespaceUriTag),
				this.Uri, ImGearNativeDataTypes.STRING, false);
	
			int itemPosition = descriptionItem.Children.Add(namespaceUriItem);

			// Node context data / description item / namespace prefix
			namespaceUriItem = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.ContextNamespacePrefixTag),
				this.Prefix, ImGearNativeDataTypes.STRING, false);
	
			// The leaf variable is reused for the prefix leaf, so the description item ends with
			// two leaves: the URI first, then the prefix. InitProperties builds the same shape for
			// further namespaces.
			itemPosition = descriptionItem.Children.Add(namespaceUriItem);
		}
		#endregion

		#region Generalized property accessors

		/// <summary>
		/// Resolves a prefix to a namespace URI by asking the tree extension first. Only when that
		/// finds nothing and the prefix equals this schema's own Prefix does it fall back to Uri.
		/// For example, with Prefix "p", an unresolved "p" yields Uri, while an unresolved "q"
		/// yields null.
		/// </summary>
		internal string DefaultNamespaceUri(string propertyName)
		{
			string uri = ImGearMetadataTreeExtension.GetDefaultNamespaceUri(this.I, propertyName);

			if (uri == null)
			{
				if (propertyName == this.Prefix) 
				{
					uri = this.Uri;
				}
			}

			return uri;
		}

		/// <summary>
		/// Returns the string held by the property's value leaf, or null when the property, its
		/// value leaf, or string data is missing.
		/// </summary>
		internal string ReadString(string nsUri, string propertyName)
		{
			ImGearMetadataTree node = FindProperty(nsUri, propertyName);

			if (node == null)
			{
				return null;
			}

			// Simple properties keep their text in a single leaf tagged PropertyItemValueTag
			// directly under the property node; arrays and structures keep theirs deeper and are
			// not seen here.
			ImGearMetadataLeaf itemNode = node.Children.GetLeaf(ImGearXMPTagIDs.PropertyItemValueTag);

			if (itemNode != null)
			{
				// The as cast makes non-string data read as null instead of throwing.
				return itemNode.Data as String;
			}

			return null;
		}

		/// <summary>
		/// Stores a simple text property under its qualified name. A null value removes the
		/// property; any other value creates or updates the one value leaf.
		/// </summary>
		internal void WriteString(string nsUri, string propertyName, string propertyValue)
		{
			// The key is "uri:name". With nsUri "u" and name "Rating" it is "u:Rating";
			// String.Format writes a null argument as empty, so an unresolved URI gives ":Rating".
			String propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			// The property list is ensured before the null check, so even a removal leaves a
			// property-list node in place.
			ImGearMetadataTree propertyListNode = 
				this.I.EnsurePath(
					new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.ContextDataPropertyListTag)
			);

			if (propertyValue == null)
			{
				// Removal is by the qualified name, so ReadString for the same URI and name then
				// returns null.
				propertyListNode.Children.Remove(propertyQName);
			}
			else
			{
				// EnsurePath finds or creates the property node keyed by tag and qualified name,
				// so writing the same name twice reuses one node.
				ImGearMetadataTree propertyNode =
					propertyListNode.EnsurePath(
						new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.PropertyItemTag, propertyQName)
					);
				
				ImGearMetadataLeaf propertyValueNode = propertyNode.Children.GetLeaf(ImGearXMPTagIDs.PropertyItemValueTag);

				// An existing value leaf is updated in place; a leaf is added only on first write,
				// which keeps exactly one value leaf per property.
				if (propertyValueNode == null)
				{
					propertyValueNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemValueTag),
						String.Copy(propertyValue), ImGearNativeDataTypes.STRING, false);

					propertyNode.Children.AddOrdered(propertyValueNode);
				}
				else
				{
					propertyValueNode.Data = String.Copy(propertyValue);
				}
			}
		}

		/// <summary>
		/// Reads an array property as strings. The sequenceTag picks which array kind to read
		/// (ordered, orderless or alternative), so a property written with one tag reads as null
		/// through another.
		/// </summary>
		internal String[] ReadSequence(string nsUri, ImGearXMPTagIDs sequenceTag, string propertyName)
		{
			ImGearMetadataTree node = FindProperty(nsUri, propertyName);

			if (node == null)
			{
				return null;
			}

			ImGearMetadataTree sequenceNode = node.Children.GetTree(sequenceTag);

			if (sequenceNode == null)
			{
				return null;
			}

			// The result has one slot per array child; an item without a value leaf leaves its
			// slot null, so indices still match item positions. An empty array gives a zero-length
			// array, not null.
			String[] values = new String[sequenceNode.Children.Count];

			for (int value = 0; value < sequenceNode.Children.Count; ++value)
			{
				// Every child of the array node is taken to be a tree; a leaf child would make the
				// as cast yield null and the Children access throw.
				ImGearMetadataLeaf itemNode = 
					(sequenceNode.Children[value] as ImGearMetadataTree).Children.GetLeaf(ImGearXMPTagIDs.PropertyItemValueTag);

				if (itemNode != null)
				{
					// String.Copy throws ArgumentNullException on null, so every value leaf
					// reached here must hold a string.
					values[value] = String.Copy(itemNode.Data as String);
				}
			}

			return values;
		}

		/// <summary>
		/// Replaces one array kind of a property with the given strings; a null array removes the
		/// whole property, just as WriteString does.
		/// </summary>
		internal void WriteSequence(string nsUri, ImGearXMPTagIDs sequenceTag, string propertyName, string[] propertyValue)
		{
			String propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			ImGearMetadataTree propertyListNode = 
				this.I.EnsurePath(
					new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.ContextDataPropertyListTag)
			);

			if (propertyValue == null)
			{
				propertyListNode.Children.Remove(propertyQName);
			}
			else
			{
				ImGearMetadataTree propertyNode =
					propertyListNode.EnsurePath(
						new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.PropertyItemTag, propertyQName)
					);
				
				// Only the old array of this tag is removed; other children of the property node
				// stay. Writing the same array twice therefore replaces it instead of appending.
				propertyNode.Children.Remove((int)sequenceTag);

				ImGearMetadataTree sequenceNode = new ImGearMetadataTree(
					ImGearMetadataFormats.XMP, Convert.ToInt32(sequenceTag));

				int itemPosition = propertyNode.Children.Add(sequenceNode);

				// Each element becomes an array-item node holding one value leaf. Writing ["a",
				// "b"] gives an array node with two items, holding "a" and "b" in that order.
				for (int value = 0; value < propertyValue.Length; ++value)
				{
					ImGearMetadataTree sequenceItemNode = new ImGearMetadataTree(
						ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemArrayItemTag));

					itemPosition = sequenceNode.Children.Add(sequenceItemNode);

					// String.Copy throws on null, so the array must not contain null elements.
					ImGearMetadataLeaf valueNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemValueTag),
						String.Copy(propertyValue[value]), ImGearNativeDataTypes.STRING, false);

					itemPosition = sequenceItemNode.Children.Add(valueNode);
				}
			}
		}

		/// <summary>
		/// Reads a language alternative as key and text pairs. The language key comes from the
		/// PropertyItemValueTag leaf and the text from the PropertyItemAlternativeValueTag leaf of
		/// each item.
		/// </summary>
		internal LangAltItem[] ReadLangAlternative(string nsUri, string propertyName)
		{
			ImGearMetadataTree node = FindProperty(nsUri, propertyName);

			if (node == null)
			{
				return null;
			}

			ImGearMetadataTree alternativeNode = node.Children.GetTree(ImGearXMPTagIDs.PropertyItemAlternativeTag);

			if (alternativeNode == null)
			{
				return null;
			}

			// LangAltItem is assigned through values[value].Key without a new, so the
			// array elements are values. An item node with a missing leaf keeps that member at its
			// default.
			LangAltItem[] values = new LangAltItem[alternativeNode.Children.Count];

			for (int value = 0; value < alternativeNode.Children.Count; ++value)
			{
				// As in ReadSequence, each child of the alternative node must be a tree, or the
				// next line throws.
				ImGearMetadataTree altItemNode = (alternativeNode.Children[value] as ImGearMetadataTree);

				ImGearMetadataLeaf langNode = altItemNode.Children.GetLeaf(ImGearXMPTagIDs.PropertyItemValueTag);

				if (langNode != null)
				{
					values[value].Key = String.Copy(langNode.Data as String);
				}

				ImGearMetadataLeaf valueNode = altItemNode.Children.GetLeaf(ImGearXMPTagIDs.PropertyItemAlternativeValueTag);

				if (valueNode != null)
				{
					values[value].Text = String.Copy(valueNode.Data as String);
				}
			}

			return values;
		}

		/// <summary>
		/// Writes language pairs under the alternative tag, replacing any earlier alternative array
		/// but keeping other children of the property node; a null array removes the property.
		/// </summary>
		internal void WriteLangAlternative(string nsUri, string propertyName, LangAltItem[] propertyValue)
		{
			String propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			ImGearMetadataTree propertyListNode = 
				this.I.EnsurePath(
				new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.ContextDataPropertyListTag)
				);

			if (propertyValue == null)
			{
				propertyListNode.Children.Remove(propertyQName);
			}
			else
			{
				ImGearMetadataTree propertyNode =
					propertyListNode.EnsurePath(
					new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.PropertyItemTag, propertyQName)
					);

				propertyNode.Children.Remove((int)ImGearXMPTagIDs.PropertyItemAlternativeTag);

				ImGearMetadataTree alternativeNode = new ImGearMetadataTree(
					ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemAlternativeTag));

				int itemPosition = propertyNode.Children.Add(alternativeNode);

				for (int value = 0; value < propertyValue.Length; ++value)
				{
					ImGearMetadataTree langAltItemNode = new ImGearMetadataTree(
						ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemArrayItemTag));

					itemPosition = alternativeNode.Children.Add(langAltItemNode);

					// Text is added before the key, but ReadLangAlternative looks both leaves up
					// by tag, so the order does not affect reading back. Both Text and Key must be
					// non-null for String.Copy.
					ImGearMetadataLeaf valueNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemAlternativeValueTag),
						String.Copy(propertyValue[value].Text), ImGearNativeDataTypes.STRING, false);

					itemPosition = langAltItemNode.Children.Add(valueNode);

					ImGearMetadataLeaf langNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemValueTag),
						String.Copy(propertyValue[value].Key), ImGearNativeDataTypes.STRING, false);

					itemPosition = langAltItemNode.Children.Add(langNode);
				}
			}
		}

		/// <summary>
		/// Each prefixed reader and writer resolves the prefix with DefaultNamespaceUri and then
		/// calls the URI-based routine; an unresolved prefix reaches it as a null URI.
		/// </summary>
		internal string ReadPrefixedString(string nsPrefix, string propertyName)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			return ReadString(nsUri, propertyName);
		}

		internal void WritePrefixedString(string nsPrefix, string propertyName, string propertyValue)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			WriteString(nsUri, propertyName, propertyValue);
		}

		internal String[] ReadPrefixedSequence(string nsPrefix, ImGearXMPTagIDs sequenceTag, string propertyName)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			return ReadSequence(nsUri, sequenceTag, propertyName);
		}

		/// <summary>
		/// The parameter order differs from ReadPrefixedSequence: propertyName comes before
		/// sequenceTag here.
		/// </summary>
		internal void WritePrefixedSequence(string nsPrefix, string propertyName, ImGearXMPTagIDs sequenceTag, string[] propertyValue)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			WriteSequence(nsUri, sequenceTag, propertyName, propertyValue);
		}

		internal LangAltItem[] ReadPrefixedLangAlternative(string nsPrefix, string propertyName)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			return ReadLangAlternative(nsUri, propertyName);
		}

		internal void WritePrefixedLangAlternative(string nsPrefix, string propertyName, LangAltItem[] propertyValue)
		{
			string nsUri = this.DefaultNamespaceUri(nsPrefix);

			WriteLangAlternative(nsUri, propertyName, propertyValue);
		}

		#endregion

		#region Type-safe property accessors
		
		/// <summary>
		/// Every type-safe accessor reads and writes under this schema's own Prefix; parsing of the
		/// stored text is left to the value type's Create method.
		/// </summary>
		internal ImGearXMPInteger ReadInteger(string propertyName)
		{
			return ImGearXMPInteger.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteInteger(string propertyName, ImGearXMPInteger propertyValue)
		{
			// A null value becomes a null string, which WriteString turns into removal of the
			// property.
			String value = (propertyValue == null)? null: propertyValue.Value.ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		// The prefix declared for a namespace URI, under the names the schema classes call it by.
		internal string GetNamespacePrefix(string nsUri) { return App.ByteConversion.XmpCodec.FindPrefixForUri(I, nsUri); }
		internal string _GetNamespacePrefix(string nsUri) { return App.ByteConversion.XmpCodec.FindPrefixForUri(I, nsUri); }
		internal string J(string nsUri) { return App.ByteConversion.XmpCodec.FindPrefixForUri(I, nsUri); }

		// A structure-valued property, addressed by the prefixes of its namespace and of its fields' namespace.
		internal StructureField[] GetStructure(string nsPrefix, string propertyName, string structureNsPrefix)
		{
			// Both prefixes are resolved against this node's declared namespaces, so an undeclared
			// structure prefix passes a null URI to ReadStructure.
			return ReadStructure(DefaultNamespaceUri(nsPrefix), propertyName, DefaultNamespaceUri(structureNsPrefix));
		}

		internal void SetStructure(string nsPrefix, string propertyName, string structureNsPrefix, string structureNsUri, StructureField[] structureFields)
		{
			// Only the property prefix is resolved here; the caller supplies the structure URI
			// directly, and the structure prefix is just recorded on the property node.
			WriteStructure(DefaultNamespaceUri(nsPrefix), propertyName, structureNsUri, structureNsPrefix, structureFields);
		}

		/// <summary>
		/// These one-line members forward unchanged, and several names share one reader or writer,
		/// so a change to a ReadX or WriteX method reaches every one of its aliases.
		/// </summary>
		internal ImGearXMPInteger _GetInteger(string propertyName) { return ReadInteger(propertyName); }
		internal void _SetInteger(string propertyName, ImGearXMPInteger propertyValue) { WriteInteger(propertyName, propertyValue); }
		internal ImGearXMPBoolean _GetBoolean(string propertyName) { return ReadBoolean(propertyName); }
		internal void _SetBoolean(string propertyName, ImGearXMPBoolean propertyValue) { WriteBoolean(propertyName, propertyValue); }
		internal ImGearXMPReal _GetReal(string propertyName) { return ReadReal(propertyName); }
		internal void _SetReal(string propertyName, ImGearXMPReal propertyValue) { WriteReal(propertyName, propertyValue); }
		internal ImGearXMPRational _GetRational(string propertyName) { return ReadRational(propertyName); }
		internal void _SetRational(string propertyName, ImGearXMPRational propertyValue) { WriteRational(propertyName, propertyValue); }

		/// <summary>
		/// Four names for one structure read and one structure write, with the same parameter order
		/// as GetStructure and SetStructure.
		/// </summary>
		internal StructureField[] GetStructureElements(string nsPrefix, string propertyName, string structureNsPrefix) { return GetStructure(nsPrefix, propertyName, structureNsPrefix); }
		internal void SetStructureElements(string nsPrefix, string propertyName, string structureNsPrefix, string structureNsUri, StructureField[] structureFields) { SetStructure(nsPrefix, propertyName, structureNsPrefix, structureNsUri, structureFields); }
		internal StructureField[] JC(string nsPrefix, string propertyName, string structureNsPrefix) { return GetStructure(nsPrefix, propertyName, structureNsPrefix); }
		internal void LC(string nsPrefix, string propertyName, string structureNsPrefix, string structureNsUri, StructureField[] structureFields) { SetStructure(nsPrefix, propertyName, structureNsPrefix, structureNsUri, structureFields); }

		internal ImGearXMPInteger GetInteger(string propertyName) { return ReadInteger(propertyName); }
		internal void SetInteger(string propertyName, ImGearXMPInteger propertyValue) { WriteInteger(propertyName, propertyValue); }
		internal ImGearXMPInteger GetValue(string propertyName) { return ReadInteger(propertyName); }
		internal void SetValue(string propertyName, ImGearXMPInteger propertyValue) { WriteInteger(propertyName, propertyValue); }
		/// <summary>
		/// The sequence aliases call the ordered-array readers and writers; the bag aliases call
		/// the orderless ones.
		/// </summary>
		internal ImGearXMPSeq<ImGearXMPInteger> GetIntegerSeq(string propertyName) { return ReadIntegerSeq(propertyName); }
		internal void SetIntegerSeq(string propertyName, ImGearXMPSeq<ImGearXMPInteger> propertyValue) { WriteIntegerSeq(propertyName, propertyValue); }
		internal ImGearXMPSeq<ImGearXMPInteger> GetSeqInteger(string propertyName) { return ReadIntegerSeq(propertyName); }
		internal void SetSeqInteger(string propertyName, ImGearXMPSeq<ImGearXMPInteger> propertyValue) { WriteIntegerSeq(propertyName, propertyValue); }
		internal ImGearXMPSeq<ImGearXMPRational> GetRationalSeq(string propertyName) { return ReadRationalSeq(propertyName); }
		internal void SetRationalSeq(string propertyName, ImGearXMPSeq<ImGearXMPRational> propertyValue) { WriteRationalSeq(propertyName, propertyValue); }
		internal ImGearXMPBag<ImGearXMPString> GetStringBag(string propertyName) { return ReadTextBag(propertyName); }
		internal void SetStringBag(string propertyName, ImGearXMPBag<ImGearXMPString> propertyValue) { WriteTextBag(propertyName, propertyValue); }
		internal ImGearXMPBag<ImGearXMPString> MB(string propertyName) { return ReadTextBag(propertyName); }
		internal void NB(string propertyName, ImGearXMPBag<ImGearXMPString> propertyValue) { WriteTextBag(propertyName, propertyValue); }
		internal ImGearXMPLangAlt GetLangAlt(string propertyName) { return ReadAltLang(propertyName); }
		internal void SetLangAlt(string propertyName, ImGearXMPLangAlt propertyValue) { WriteAltLang(propertyName, propertyValue); }
		internal ImGearXMPLangAlt XB(string propertyName) { return ReadAltLang(propertyName); }
		internal void YB(string propertyName, ImGearXMPLangAlt propertyValue) { WriteAltLang(propertyName, propertyValue); }

		internal ImGearXMPBoolean GetBoolean(string propertyName) { return ReadBoolean(propertyName); }
		internal void SetBoolean(string propertyName, ImGearXMPBoolean propertyValue) { WriteBoolean(propertyName, propertyValue); }
		internal ImGearXMPDimensions GetDimensions(string propertyName) { return ReadDimensions(propertyName); }
		internal void SetDimensions(string propertyName, ImGearXMPDimensions propertyValue) { WriteDimensions(propertyName, propertyValue); }
		internal ImGearXMPDimensions _GetDimensions(string propertyName) { return ReadDimensions(propertyName); }
		internal void _SetDimensions(string propertyName, ImGearXMPDimensions propertyValue) { WriteDimensions(propertyName, propertyValue); }
		internal ImGearXMPSeq<ImGearXMPString> GetStringSeq(string propertyName) { return ReadTextSeq(propertyName); }
		internal void SetStringSeq(string propertyName, ImGearXMPSeq<ImGearXMPString> propertyValue) { WriteTextSeq(propertyName, propertyValue); }
		internal ImGearXMPSeq<ImGearXMPString> OB(string propertyName) { return ReadTextSeq(propertyName); }
		internal void QB(string propertyName, ImGearXMPSeq<ImGearXMPString> propertyValue) { WriteTextSeq(propertyName, propertyValue); }
		internal ImGearXMPDate EB(string propertyName) { return ReadDate(propertyName); }
		internal void FB(string propertyName, ImGearXMPDate propertyValue) { WriteDate(propertyName, propertyValue); }
		/// <summary>
		/// W and X are one more integer pair, the same as GetInteger and SetInteger.
		/// </summary>
		internal ImGearXMPInteger W(string propertyName) { return ReadInteger(propertyName); }
		internal void X(string propertyName, ImGearXMPInteger propertyValue) { WriteInteger(propertyName, propertyValue); }
		// the structure arrays under the names the dynamic media and paged text schemas use: the item's
		// namespace to read, its prefix and namespace to write
		internal ImGearXMPSeq<T> _GetStructureSeq<T>(string propertyName, string structureNs) where T : ImGearXMPStructure, new() { return ReadStructureSeq<T>(propertyName, structureNs); }
		/// <summary>
		/// Callers pass the structure prefix before the URI, and this forwarder swaps them into the
		/// URI-then-prefix order WriteStructureSeq takes.
		/// </summary>
		internal void _SetStructureSeq<T>(string propertyName, string structureNsPrefix, string structureNsUri, ImGearXMPSeq<T> propertyValue) where T : ImGearXMPStructure, new() { WriteStructureSeq<T>(propertyName, structureNsUri, structureNsPrefix, propertyValue); }
		internal ImGearXMPBag<T> _GetStructureBag<T>(string propertyName, string structureNs) where T : ImGearXMPStructure, new() { return ReadStructureBag<T>(propertyName, structureNs); }
		internal void _SetStructureBag<T>(string propertyName, string structureNsPrefix, string structureNsUri, ImGearXMPBag<T> propertyValue) where T : ImGearXMPStructure, new() { WriteStructureBag<T>(propertyName, structureNsUri, structureNsPrefix, propertyValue); }
		internal ImGearXMPSeq<T> GetSeq<T>(string propertyName, string structureNs) where T : ImGearXMPStructure, new() { return ReadStructureSeq<T>(propertyName, structureNs); }
		internal void SetSeq<T>(string propertyName, string structureNsPrefix, string structureNsUri, ImGearXMPSeq<T> propertyValue) where T : ImGearXMPStructure, new() { WriteStructureSeq<T>(propertyName, structureNsUri, structureNsPrefix, propertyValue); }
		internal ImGearXMPBag<T> GetBag<T>(string propertyName, string structureNs) where T : ImGearXMPStructure, new() { return ReadStructureBag<T>(propertyName, structureNs); }
		internal void SetBag<T>(string propertyName, string structureNsPrefix, string structureNsUri, ImGearXMPBag<T> propertyValue) where T : ImGearXMPStructure, new() { WriteStructureBag<T>(propertyName, structureNsUri, structureNsPrefix, propertyValue); }
		/// <summary>
		/// The second argument reaches ReadStructureArray, which looks it up as a prefix on each
		/// array item node.
		/// </summary>
		internal ImGearXMPSeq<T> ZB<T>(string propertyName, string structureNsPrefix) where T : ImGearXMPStructure, new() { return ReadStructureSeq<T>(propertyName, structureNsPrefix); }
		/// <summary>
		/// DC takes the URI before the prefix, matching WriteStructureSeq directly, unlike the
		/// underscore and Set forms above.
		/// </summary>
		internal void DC<T>(string propertyName, string structureNsUri, string structureNsPrefix, ImGearXMPSeq<T> propertyValue) where T : ImGearXMPStructure, new() { WriteStructureSeq<T>(propertyName, structureNsUri, structureNsPrefix, propertyValue); }

		internal ImGearXMPString GetStringProperty(string propertyName) { return ReadText(propertyName); }
		internal void SetStringProperty(string propertyName, ImGearXMPString propertyValue) { WriteText(propertyName, propertyValue); }
		/// <summary>
		/// Accepts either array kind and always returns a sequence; see ReadTextBagSeq for which is
		/// preferred.
		/// </summary>
		internal ImGearXMPSeq<ImGearXMPString> GetStringSeqOrBag(string propertyName) { return ReadTextBagSeq(propertyName); }

		// The reads and writes below under the names the schema classes call them by.
		internal ImGearXMPString GetString(string propertyName) { return ReadText(propertyName); }
		internal void SetString(string propertyName, ImGearXMPString propertyValue) { WriteText(propertyName, propertyValue); }
		internal ImGearXMPString _GetString(string propertyName) { return ReadText(propertyName); }
		internal void _SetString(string propertyName, ImGearXMPString propertyValue) { WriteText(propertyName, propertyValue); }
		internal ImGearXMPString GetValueExpl(string propertyName) { return ReadText(propertyName); }
		internal void SetValueExpl(string propertyName, ImGearXMPString propertyValue) { WriteText(propertyName, propertyValue); }
		internal ImGearXMPString IB(string propertyName) { return ReadText(propertyName); }
		internal void JB(string propertyName, ImGearXMPString propertyValue) { WriteText(propertyName, propertyValue); }
		internal ImGearXMPRational GetRational(string propertyName) { return ReadRational(propertyName); }
		internal void SetRational(string propertyName, ImGearXMPRational propertyValue) { WriteRational(propertyName, propertyValue); }
		internal ImGearXMPDate GetDate(string propertyName) { return ReadDate(propertyName); }
		internal void SetDate(string propertyName, ImGearXMPDate propertyValue) { WriteDate(propertyName, propertyValue); }
		internal ImGearXMPDate _GetDate(string propertyName) { return ReadDate(propertyName); }
		internal void _SetDate(string propertyName, ImGearXMPDate propertyValue) { WriteDate(propertyName, propertyValue); }
		internal ImGearXMPEnum<T> GetEnum<T>(string propertyName) where T : struct, IComparable, IFormattable, IConvertible { return ReadEnum<T>(propertyName); }
		internal void SetEnum<T>(string propertyName, ImGearXMPEnum<T> propertyValue) where T : struct, IComparable, IFormattable, IConvertible { WriteEnum<T>(propertyName, propertyValue); }
		internal ImGearXMPEnum<T> GetValueEnum<T>(string propertyName) where T : struct, IComparable, IFormattable, IConvertible { return ReadEnum<T>(propertyName); }
		internal void SetValueEnum<T>(string propertyName, ImGearXMPEnum<T> propertyValue) where T : struct, IComparable, IFormattable, IConvertible { WriteEnum<T>(propertyName, propertyValue); }

		/// <summary>
		/// Reads the stored text and leaves its conversion into T to ImGearXMPEnum&lt;T&gt;.Create.
		/// </summary>
		internal ImGearXMPEnum<T> ReadEnum<T>(string propertyName)
			where T: struct, IComparable, IFormattable, IConvertible
		{
			return ImGearXMPEnum<T>.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteEnum<T>(string propertyName, ImGearXMPEnum<T> propertyValue)
			where T: struct, IComparable, IFormattable, IConvertible
		{
			// The enum is stored as its integer value, not its member name; a member whose value
			// is 3 is written as "3".
			String value = (propertyValue == null)? null: Convert.ToInt32(propertyValue.Value).ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		internal ImGearXMPBoolean ReadBoolean(string propertyName)
		{
			return ImGearXMPBoolean.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteBoolean(string propertyName, ImGearXMPBoolean propertyValue)
		{
			String value = (propertyValue == null)? null: propertyValue.Value.ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		internal ImGearXMPReal ReadReal(string propertyName)
		{
			return ImGearXMPReal.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteReal(string propertyName, ImGearXMPReal propertyValue)
		{
			// Invariant culture keeps the decimal point as "." whatever the current culture is, so
			// 2.5 is stored as "2.5" and not as "2,5".
			String value = (propertyValue == null)? null: propertyValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

			WritePrefixedString(Prefix, propertyName, value);
		}
		
		internal ImGearXMPDate ReadDate(string propertyName)
		{
			return ImGearXMPDate.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteDate(string propertyName, ImGearXMPDate propertyValue)
		{
			// The date object itself is turned into text here, not its Value, so ImGearXMPDate's
			// ToString decides the stored format.
			String value = (propertyValue == null)? null: propertyValue.ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		internal ImGearXMPRational ReadRational(string propertyName)
		{
			// Rationals are parsed with FromString, while the other scalar types use Create.
			return ImGearXMPRational.FromString(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteRational(string propertyName, ImGearXMPRational propertyValue)
		{
			String value = (propertyValue == null)? null: propertyValue.Value.ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		internal ImGearXMPString ReadText(string propertyName)
		{
			return ImGearXMPString.Create(ReadPrefixedString(Prefix, propertyName));
		}
		
		internal void WriteText(string propertyName, ImGearXMPString propertyValue)
		{
			String value = (propertyValue == null)? null: propertyValue.Value.ToString();

			WritePrefixedString(Prefix, propertyName, value);
		}

		/// <summary>
		/// Reads a dimensions structure held under this schema's namespace, with its fields in the
		/// namespace of the "stDim" prefix.
		/// </summary>
		internal ImGearXMPDimensions ReadDimensions(string propertyName)
		{
			string dimensionsNsUri = this.DefaultNamespaceUri(Prefix);

			string defaultPrefix = "stDim";

			string unitsPrefix = this.DefaultNamespaceUri(defaultPrefix);

			if (unitsPrefix == null)
			{
				// When "stDim" is not declared, a fixed dimensions namespace URI is used, so
				// reading still matches fields written with that URI.
				unitsPrefix = "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
			}

			// Null means the property or its structure node is missing; otherwise the fields,
			// which may include null entries, go to the ImGearXMPDimensions constructor.
			StructureField[] structureItems = ReadStructure(dimensionsNsUri, propertyName, unitsPrefix);

			if (structureItems != null)
			{
				return new ImGearXMPDimensions(structureItems);
			}

			return null;
		}
		
		/// <summary>
		/// Writes the dimensions fields under the resolved or fixed URI and records the "stDim"
		/// prefix on the property node.
		/// </summary>
		internal void WriteDimensions(string propertyName, ImGearXMPDimensions propertyValue)
		{
			StructureField[] structureItems = (propertyValue == null) ? null : propertyValue.GetFields();

			string dimensionsNsUri = this.DefaultNamespaceUri(Prefix);

			string defaultPrefix = "stDim";

			string unitsPrefix = this.DefaultNamespaceUri(defaultPrefix);

			if (unitsPrefix == null)
			{
				unitsPrefix = "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
			}

			// WriteStructure always rebuilds the property, so a null value leaves the property
			// present with an empty structure node instead of removing it, unlike the text
			// writers.
			WriteStructure(dimensionsNsUri, propertyName, unitsPrefix, defaultPrefix, structureItems);
		}
		
		internal ImGearXMPBag<ImGearXMPString> ReadTextBag(string propertyName)
		{
			// Bags are stored under the orderless array tag; a missing property or array yields
			// null, not an empty bag.
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderlessTag, propertyName);

			if (values != null)
			{
				return new ImGearXMPBag<ImGearXMPString>(values);
			}
			return null;
		}
		
		internal void WriteTextBag(string propertyName, ImGearXMPBag<ImGearXMPString> propertyValue)
		{
			// The bag is flattened to strings with ToStringArray, so whatever that method produces
			// is exactly what gets stored.
			String[] value = (propertyValue == null) ? null : propertyValue.ToStringArray();

			WritePrefixedSequence(Prefix, propertyName, ImGearXMPTagIDs.PropertyItemOrderlessTag, value);
		}
		
		internal ImGearXMPSeq<ImGearXMPString> ReadTextSeq(string propertyName)
		{
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName);

			if (values != null)
			{
				return new ImGearXMPSeq<ImGearXMPString>(values);
			}
			return null;
		}

		/// <summary>
		/// Tries the ordered array first and the orderless one only when that is missing. An empty
		/// ordered array is non-null, so it wins and the bag is not read.
		/// </summary>
		internal ImGearXMPSeq<ImGearXMPString> ReadTextBagSeq(string propertyName)
		{
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName);

			if (values == null)
			{
				values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderlessTag, propertyName);
			}

			if (values != null)
			{
				return new ImGearXMPSeq<ImGearXMPString>(values);
			}
			return null;
		}
		
		internal void WriteTextSeq(string propertyName, ImGearXMPSeq<ImGearXMPString> propertyValue)
		{
			String[] value = (propertyValue == null) ? null : propertyValue.ToStringArray();

			WritePrefixedSequence(Prefix, propertyName, ImGearXMPTagIDs.PropertyItemOrderedTag, value);
		}
		
		/// <summary>
		/// Integer and rational sequences are read as strings and converted by the ImGearXMPSeq
		/// constructor, the same way text sequences are.
		/// </summary>
		internal ImGearXMPSeq<ImGearXMPInteger> ReadIntegerSeq(string propertyName)
		{
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName);

			if (values != null)
			{
				return new ImGearXMPSeq<ImGearXMPInteger>(values);
			}
			return null;
		}
		
		internal void WriteIntegerSeq(string propertyName, ImGearXMPSeq<ImGearXMPInteger> propertyValue)
		{
			String[] value = (propertyValue == null) ? null : propertyValue.ToStringArray();

			WritePrefixedSequence(Prefix, propertyName, ImGearXMPTagIDs.PropertyItemOrderedTag, value);
		}
		
		internal ImGearXMPSeq<ImGearXMPRational> ReadRationalSeq(string propertyName)
		{
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName);

			if (values != null)
			{
				return new ImGearXMPSeq<ImGearXMPRational>(values);
			}
			return null;
		}
		
		internal void WriteRationalSeq(string propertyName, ImGearXMPSeq<ImGearXMPRational> propertyValue)
		{
			String[] value = (propertyValue == null) ? null : propertyValue.ToStringArray();

			WritePrefixedSequence(Prefix, propertyName, ImGearXMPTagIDs.PropertyItemOrderedTag, value);
		}
		
		/// <summary>
		/// Reads the value leaf of each alternative item. On a property written by
		/// WriteLangAlternative, that leaf holds the language key, so this returns the keys rather
		/// than the texts.
		/// </summary>
		internal ImGearXMPAlt<ImGearXMPString> ReadTextAlt(string propertyName)
		{
			String[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.PropertyItemAlternativeTag, propertyName);

			if (values != null)
			{
				return new ImGearXMPAlt<ImGearXMPString>(values);
			}
			return null;
		}
		
		internal void WriteTextAlt(string propertyName, ImGearXMPAlt<ImGearXMPString> propertyValue)
		{
			String[] value = (propertyValue == null) ? null : propertyValue.ToStringArray();

			WritePrefixedSequence(Prefix, propertyName, ImGearXMPTagIDs.PropertyItemAlternativeTag, value);
		}

		/// <summary>
		/// Null means no alternative node was found; otherwise the pairs go to ImGearXMPLangAlt in
		/// item order.
		/// </summary>
		internal ImGearXMPLangAlt ReadAltLang(string propertyName)
		{
			LangAltItem[] values = ReadPrefixedLangAlternative(Prefix, propertyName);

			if (values != null)
			{
				return new ImGearXMPLangAlt(values);
			}
			return null;
		}
		
		internal void WriteAltLang(string propertyName, ImGearXMPLangAlt propertyValue)
		{
			LangAltItem[] value = (propertyValue == null) ? null : propertyValue.GetItems();

			WritePrefixedLangAlternative(Prefix, propertyName, value);
		}

		/// <summary>
		/// Unlike the text readers, this always returns a collection: a missing property or array
		/// gives an empty one, never null.
		/// </summary>
		internal ImGearXMPSeq<T> ReadStructureSeq<T>(string propertyName, string structureNsPrefix) where T: ImGearXMPStructure, new()
		{
			ImGearXMPSeq<T> propertyValue = new ImGearXMPSeq<T>();

			ReadStructureArray<T>(propertyValue, ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName, structureNsPrefix);
			
			return propertyValue;
		}

		internal ImGearXMPBag<T> ReadStructureBag<T>(string propertyName, string structureNsPrefix) where T: ImGearXMPStructure, new()
		{
			ImGearXMPBag<T> propertyValue = new ImGearXMPBag<T>();

			ReadStructureArray<T>(propertyValue, ImGearXMPTagIDs.PropertyItemOrderlessTag, propertyName, structureNsPrefix);
			
			return propertyValue;
		}

		/// <summary>
		/// Appends a T to propertyValue for each array item that holds a structure; it returns
		/// early and adds nothing when the property or array is missing.
		/// </summary>
		internal void ReadStructureArray<T>(ImGearXMPArray<T> propertyValue, 
			ImGearXMPTagIDs arrayType, string propertyName, string structureNsPrefix) where T: ImGearXMPStructure, new()
		{
			// The property is looked up under this schema's own Prefix, so structure arrays of
			// other namespaces are not reached through this method.
			ImGearMetadataTree node = FindProperty(DefaultNamespaceUri(Prefix), propertyName);

			if (node == null)
			{
		 		return;
			}

			ImGearMetadataTree arrayNode = node.Children.GetTree(arrayType);

			if (arrayNode == null)
			{
				return;
			}

			for (int index = 0; index < arrayNode.Children.Count; ++index)
			{
				// Children without the array-item tag, and leaves that carry it, are skipped
				// without error.
				if (arrayNode.Children[index].Tag == (int)ImGearXMPTagIDs.PropertyItemArrayItemTag)
				{
					if (arrayNode.Children[index] is ImGearMetadataTree)
					{
						ImGearMetadataTree itemNode =
							(arrayNode.Children[index] as ImGearMetadataTree);

						// The field namespace is resolved on each item node, where WriteStructure
						// records it, so items can differ in field URI.
						String itemNsUri = ImGearMetadataTreeExtension.GetDefaultNamespaceUri(itemNode, structureNsPrefix);

						// An item without a structure node adds nothing, so the result can hold
						// fewer entries than the array has items.
						ImGearMetadataTree structureNode = itemNode.Children.GetTree(ImGearXMPTagIDs.PropertyItemStructureTag);

						if (structureNode != null)
						{
							T propertyItem = ReadStructure<T>(structureNode, itemNsUri);
							
							if (propertyItem != null)
							{
								propertyValue.Add(propertyItem);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Always builds a new T and gives it the fields, null entries included, through
		/// AssignFields.
		/// </summary>
		internal T ReadStructure<T>(ImGearMetadataTree structureNode, String structureNsUri) where T: ImGearXMPStructure, new()
		{
			T propertyItem = new T();

			StructureField[] structureItems = ReadStructureFields(structureNode, structureNsUri);

			propertyItem.AssignFields(structureItems);
			
			return propertyItem;
		}


		/// <summary>
		/// Ordered and orderless structure arrays share WriteStructureArray and differ only in the
		/// array tag.
		/// </summary>
		internal void WriteStructureSeq<T>(string propertyName, string structureNsUri, string structureNsPrefix, 
			ImGearXMPSeq<T> propertyValue) where T: ImGearXMPStructure, new()
		{
			WriteStructureArray(ImGearXMPTagIDs.PropertyItemOrderedTag, propertyName, structureNsUri, structureNsPrefix, propertyValue);
		}

		internal void WriteStructureBag<T>(string propertyName, string structureNsUri, string structureNsPrefix, 
			ImGearXMPBag<T> propertyValue) where T: ImGearXMPStructure, new()
		{
			WriteStructureArray(ImGearXMPTagIDs.PropertyItemOrderlessTag, propertyName, structureNsUri, structureNsPrefix, propertyValue);
		}

		/// <summary>
		/// Replaces one array kind of a structure-valued property. Null removes the whole property;
		/// otherwise the old array of this tag is dropped and rebuilt from propertyValue in index
		/// order.
		/// </summary>
		internal void WriteStructureArray<T>(ImGearXMPTagIDs arrayType, string propertyName, 
			string structureNsUri, string structureNsPrefix, ImGearXMPArray<T> propertyValue) where T: ImGearXMPStructure, new()
		{
			ImGearMetadataTree propertyListNode = null;

			string nsUri = this.DefaultNamespaceUri(this.Prefix);

			String propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			if (propertyValue == null)
			{
				// Remove does not create the property list, so removing from an empty schema adds
				// no nodes.
				Remove(propertyQName); // Remove the whole property
			}
			else
			{
				// Creates the list and property nodes if needed, keyed by the same qualified name
				// FindProperty builds.
				propertyListNode = Ensure(propertyQName);
			}

			if (propertyListNode != null)
			{
				propertyListNode.Children.Remove((int)arrayType);

				ImGearMetadataTree arrayNode = new ImGearMetadataTree(
					ImGearMetadataFormats.XMP, Convert.ToInt32(arrayType));

				int itemPosition = propertyListNode.Children.Add(arrayNode);

				for (int index = 0; index < propertyValue.Count; ++index)
				{
					ImGearMetadataTree arrayItemNode = new ImGearMetadataTree(
						ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemArrayItemTag));

					itemPosition = arrayNode.Children.Add(arrayItemNode);

					// Each item writes its own fields; an item whose GetFields returns null gets
					// an empty structure node.
					StructureField[] structureItems = propertyValue[index].GetFields();

					// Writing through the item node records the field namespace there, which
					// ReadStructureArray later resolves per item.
					WriteStructure(arrayItemNode, structureNsUri, structureNsPrefix, structureItems);
				}
			}
		}

		/// <summary>
		/// Finds a property node by "uri:name" without creating anything; a missing list or
		/// property gives null.
		/// </summary>
		internal ImGearMetadataTree FindProperty(string nsUri, string propertyName)
		{
			ImGearMetadataTree propertyListNode =
				this.I.Children.GetTree(ImGearXMPTagIDs.ContextDataPropertyListTag);

			if (propertyListNode == null)
			{
				return null;
			}

			string propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			return propertyListNode.Children.GetTree(propertyQName);
		}

		/// <summary>
		/// Ensures the property list and then the property node in one EnsurePath call, returning
		/// the property node.
		/// </summary>
		internal ImGearMetadataTree Ensure(string propertyQName)
		{
			return this.I.EnsurePath(
				new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.ContextDataPropertyListTag),
				new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.PropertyItemTag, propertyQName));
		}

		/// <summary>
		/// Removes a property by qualified name only when a property list exists.
		/// </summary>
		internal void Remove(string propertyQName)
		{
			ImGearMetadataTree propertyListNode =
				this.I.Children.GetTree(ImGearXMPTagIDs.ContextDataPropertyListTag);

			if (propertyListNode != null)
			{
				propertyListNode.Children.Remove(propertyQName);
			}
		}


		/// <summary>
		/// Reads the fields of a single structure-valued property; null means the property or its
		/// structure node is missing.
		/// </summary>
		internal StructureField[] ReadStructure(string nsUri, string propertyName, string structureNsUri)
		{
			ImGearMetadataTree node = FindProperty(nsUri, propertyName);

			if (node == null)
			{
				return null;
			}

			ImGearMetadataTree structureNode = node.Children.GetTree(ImGearXMPTagIDs.PropertyItemStructureTag);

			if (structureNode == null)
			{
				return null;
			}

			return ReadStructureFields(structureNode, structureNsUri);
		}

		/// <summary>
		/// The result has one slot per structure child. A slot stays null when its child is a leaf,
		/// its name starts with another URI, or it has no value leaf.
		/// </summary>
		internal StructureField[] ReadStructureFields(ImGearMetadataTree structureNode, String structureNsUri)
		{
			StructureField[] fields = new StructureField[structureNode.Children.Count];

			for (int index = 0; index < structureNode.Children.Count; ++index)
			{
				ImGearMetadataTree item = (structureNode.Children[index] as ImGearMetadataTree);

				if (item != null)
				{
					if (item.Name.StartsWith(structureNsUri))
					{
						// Skips the URI and the ":" separator that WriteStructure puts between URI
						// and field name; with URI "ns", the child "ns:unit" gives "unit".
						String name = item.Name.Substring(structureNsUri.Length + 1);

						ImGearMetadataLeaf valueNode = item.Children.GetLeaf(ImGearXMPTagIDs.PropertyItemValueTag);

						if (valueNode != null)
						{
							fields[index] = new StructureField(name, valueNode.Data as String);
						}
					}
				}
			}

			return fields;
		}

		/// <summary>
		/// Builds a structure-valued property from scratch under "uri:name" and writes its fields.
		/// </summary>
		internal void WriteStructure(string nsUri, string propertyName, 
			string structureNsUri, string structureNsPrefix, StructureField[] structureFields)
		{
			String propertyQName = String.Format("{0}:{1}", nsUri, propertyName);

			ImGearMetadataTree node =
				this.I.EnsurePath(
				new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.ContextDataPropertyListTag)
				);
			
			// The old property is removed as a whole, so any arrays or other children it held are
			// lost, unlike WriteSequence, which keeps them.
			node.Children.Remove(propertyQName);
			
			ImGearMetadataTree propertyNode = new ImGearMetadataTree(
				ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemTag), propertyQName);

			node.Children.AddOrdered(propertyNode);

			// Node context data / property list / property item / structure

			WriteStructure(propertyNode, structureNsUri, structureNsPrefix, structureFields);
		}

		/// <summary>
		/// Writes one structure node with its fields under the given node; callers pass a node that
		/// is new, because an earlier structure node would not be removed.
		/// </summary>
		internal void WriteStructure(
			ImGearMetadataTree propertyNode, string structureNsUri, string structureNsPrefix, StructureField[] structureFields)
		{
			// Ensure the namespace
			ImGearMetadataTreeExtension.SetDefaultNamespaceUri(propertyNode, structureNsUri, structureNsPrefix);

			ImGearMetadataTree valueNode = new ImGearMetadataTree(
				ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemStructureTag));
			
			// Added even when structureFields is null, so the property always holds a structure
			// node after a write.
			propertyNode.Children.Add(valueNode);

			if (structureFields != null)
			{
				// Node context data / property list / property item / structure / fields

				for (int index = 0; index < structureFields.Length; ++index)
				{
					// Field names are qualified as "uri:field"; with URI "ns" and field "unit" the
					// name is "ns:unit", which ReadStructureFields strips back to "unit".
					String structureFieldQName = String.Format("{0}:{1}", structureNsUri, structureFields[index].Property);

					ImGearMetadataTree fieldNode = new ImGearMetadataTree(
						ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemTag), structureFieldQName);

					int itemPosition = valueNode.Children.Add(fieldNode);

					// String.Copy throws on null, so every field must have a non-null Value.
					ImGearMetadataLeaf valueItemNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, Convert.ToInt32(ImGearXMPTagIDs.PropertyItemValueTag),
						String.Copy(structureFields[index].Value), ImGearNativeDataTypes.STRING, false);

					itemPosition = fieldNode.Children.Add(valueItemNode);
				}
			}
		}
		#endregion

		#region Public constants

		/// <summary>
		/// Adds a namespace description item to the XMP metadata structures.
		/// </summary>
		/// <param name="namespaceUri">The namespace uri of the description item.</param>
		/// <param name="namespacePrefix">The namespace prefix of the description item.</param>
		internal void InitProperties(string namespaceUri, string namespacePrefix)
		{
			// Node "description item"
			ImGearMetadataTree descriptionNode = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 
				Convert.ToInt32(ImGearXMPTagIDs.ContextDescrTag));

			// Adds another description item to the context node, with the same URI-then-prefix
			// leaves as the constructor builds, which declares a further namespace on this schema.
			I.Children.AddOrdered(descriptionNode);

			// Node "description item / namespace uri"
			ImGearMetadataLeaf descriptionItemNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 
				Convert.ToInt32(ImGearXMPTagIDs.ContextNamespaceUriTag),
				namespaceUri, ImGearNativeDataTypes.STRING, false);

			int itemPosition = descriptionNode.Children.Add(descriptionItemNode);
	
			// Node "description item / namespace prefix"
			descriptionItemNode = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 
				Convert.ToInt32(ImGearXMPTagIDs.ContextNamespacePrefixTag),
				namespacePrefix, ImGearNativeDataTypes.STRING, false);

			itemPosition = descriptionNode.Children.Add(descriptionItemNode);
		}
	
		#endregion Public Constants
	}
	#endregion
}

/// <summary>
/// Class that implements the XMP metadata format.
/// </summary>
internal class ImGearXMPFormatProcessor : ImGearFormatProcessor
{
	#region ImGearFormatProcessor implementation

	public ImGearXMPFormatProcessor()
	{
	}

	/// <summary>
	/// Returns the XMP root wrapper for a metadata head, or null when the head has no child or
	/// holds no XMP tree.
	/// </summary>
	public ImGearFormatMetadata GetFormatMetadata(ImGearMetadataHead target)
	{
		if (target.Child == null)
		{
			return null;
		}

		ImGearMetadataTree tree = ImGearMetadataTreeExtension.GetXMPMetadata(target);

		if (tree != null)
		{
			// The wrapper is kept in tree.Formatter and replaced only when missing or of another
			// type, so repeated calls return the same ImGearXMPMetadataRoot object.
			if ((tree.Formatter == null) ||
				(!(tree.Formatter is ImageGear.Formats.XMP.ImGearXMPMetadataRoot)))
			{
				tree.Formatter = new ImageGear.Formats.XMP.ImGearXMPMetadataRoot(tree);
			}

			return tree.Formatter as ImageGear.Formats.XMP.ImGearXMPMetadataRoot;
		}

		return null;
	}

	public void SetFormatMetadata(ImGearMetadataHead target, ImGearFormatMetadata formatMetadataRoot)
	{
		ImGearMetadataTree nativeStructureRoot = (formatMetadataRoot != null) ? formatMetadataRoot.I : null;

		ImGearMetadataTreeExtension.StoreXMPMetadata(target, nativeStructureRoot);
	}

	/// <summary>
	/// Reports XMP as the one format this processor handles.
	/// </summary>
	public ImGearMetadataFormats MetadataFormat { get { return ImGearMetadataFormats.XMP; } }

	#endregion
}
