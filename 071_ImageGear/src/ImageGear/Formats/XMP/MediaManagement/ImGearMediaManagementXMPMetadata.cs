/*
 * Exposes the media-management XMP properties held under one child node of a metadata tree,
 * reading and writing each one through the base class's typed get/set helpers keyed by a
 * resource-string name. FromTree finds that child by the schema's namespace name and stores a
 * wrapper in the node's UserData, so later lookups on the same node return that same wrapper.
 * SetOnTree removes the child with that name and then attaches the wrapper's own node. Struct
 * values pass through GetReference/SetReference or GetEvent/SetEvent, which resolve a namespace
 * and a struct prefix first, and sequences of structs use GetStructSeq/SetStructSeq with their own
 * scheme names.
 */
using System;
using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;

namespace ImageGear.Formats.XMP.MediaManagement
{
	/// <summary>
	/// Encapsulates metadata for MediaManagement and allows read, modify, add and deletion
	/// of the data in an XMP Block.
	/// </summary>
	public class ImGearMediaManagementXMPMetadata : ImGearXMPFormatMetadata
	{
		/// <summary>
		/// Override returning the fixed prefix for this schema; each call reads it fresh from the
		/// resource strings, with nothing cached in a field.
		/// </summary>
		internal override string NamespacePrefix()
		{
			return Resources.ResourceStrings.MediaManagementNamespacePrefix();
		}



		internal override string NamespaceUri()
		{
			return Resources.ResourceStrings.MediaManagementName();
		}



		internal ImGearMediaManagementXMPMetadata(ImGearMetadataTree metadataTree) : base(metadataTree)
		{
		}



		/// <summary>
		/// Extracts the MediaManagement XMP metadata from the specified metadata tree.
		/// </summary>
		/// <param name="metadataTree">The metadata tree from which to extract the MediaManagement XMP metadata.</param>
		/// <returns>The MediaManagement XMP metadata.</returns>
		internal static ImGearMediaManagementXMPMetadata FromTree(ImGearMetadataTree metadataTree)
		{
			// Returns null when the tree has no child of this name; no node is created here.
			ImGearMetadataTree metadataTreeXMP = metadataTree.Children.Find(Resources.ResourceStrings.MediaManagementName());
			if (metadataTreeXMP != null)
			{
				// A wrapper is built only when UserData is empty or holds another type, so
				// repeated calls reuse one instance per node; any other object stored in UserData
				// is replaced.
				if ((metadataTreeXMP.UserData == null) || !(metadataTreeXMP.UserData is ImGearMediaManagementXMPMetadata))
				{
					metadataTreeXMP.UserData = new ImGearMediaManagementXMPMetadata(metadataTreeXMP);
				}

				// The cast cannot yield null here, because UserData was either checked to be this
				// type or just set to a new instance.
				return metadataTreeXMP.UserData as ImGearMediaManagementXMPMetadata;
			}
			else
				return null;
		}



		/// <summary>
		/// Applies the specified media management metadata to the specified metadata tree.
		/// </summary>
		/// <param name="metadataTree">The target metadata tree to which to apply the MediaManagement XMP metadata.</param>
		/// <param name="mediaManagementMetadata">The MediaManagement XMP metadata</param>
		internal static void SetOnTree(ImGearMetadataTree metadataTree, ImGearMediaManagementXMPMetadata mediaManagementMetadata)
		{
			// The name check runs before the removal, so a wrapper built for a differently named
			// node throws without touching the tree.
			if (mediaManagementMetadata != null && mediaManagementMetadata.MetadataTree.Name != Resources.ResourceStrings.MediaManagementName())
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.ImGearArgumentExceptionMessage());
			}

			// Removing by name before adding stops a second node of this name from sitting beside
			// the old one; a null argument therefore only removes it.
			metadataTree.Children.Remove(Resources.ResourceStrings.MediaManagementName());

			if (mediaManagementMetadata != null)
			{
				// Attaches the wrapper's own node object, so values later set through this wrapper
				// act on the node now in this tree.
				metadataTree.Children.Add(mediaManagementMetadata.MetadataTree);
			}
		}



		/// <summary>
		/// Instantiates a new instance of ImGearMediaManagementXMPMetadata class.
		/// </summary>
		public ImGearMediaManagementXMPMetadata()
		{
		}



		/// <summary>
		/// Each call returns a new ImGearXMPResourceReference built from the stored fields, or null
		/// when none exist, so edits to a returned object only reach the metadata once it is
		/// assigned back through the property.
		/// </summary>
		internal ImGearXMPResourceReference GetReference(string name)
		{
			string metadataNamespace = ResolveNamespace(Resources.ResourceStrings.MediaManagementName());
			string valueInSchemeNS = Resources.ResourceStrings.MediaManagementSchemeName();
			// The struct prefix is looked up by the scheme namespace; if that scheme is not
			// declared, the fixed reference prefix below is used instead.
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.ResourceReferenceNamespacePrefix();
			StructField[] xmpAttrs = GetStructFields(metadataNamespace, name, metadataPrefix);
			if (xmpAttrs != null)
				return new ImGearXMPResourceReference(xmpAttrs);
			else
				return null;
		}



		internal void SetReference(string name, ImGearXMPResourceReference value)
		{
			// A null value becomes a null field array, which is handed on to SetStructValue as is.
			StructField[] xmpAttrs = value == null ? null : value.ToAttributes();

			string metadataNamespace = ResolveNamespace(Resources.ResourceStrings.MediaManagementName());
			string valueInSchemeNS = Resources.ResourceStrings.MediaManagementSchemeName();
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.ResourceReferenceNamespacePrefix();
			// Passes the same scheme name the getter used, so a value that is written can be read
			// back under the same prefix resolution.
			SetStructValue(metadataNamespace, name, metadataPrefix, valueInSchemeNS, xmpAttrs);
		}



		internal ImGearXMPResourceEvent GetEvent(string name)
		{
			string metadataNamespace = ResolveNamespace(Resources.ResourceStrings.MediaManagementName());
			// Events resolve their prefix from a different scheme and fall back to a different
			// fixed prefix than references do.
			string valueInSchemeNS = Resources.ResourceStrings.ResourceEventSchemeName();
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.ResourceEventNamespacePrefix();
			StructField[] xmpAttrs = GetStructFields(metadataNamespace, name, metadataPrefix);
			if (xmpAttrs != null)
				return new ImGearXMPResourceEvent(xmpAttrs);
			else
				return null;
		}



		internal void SetEvent(string name, ImGearXMPResourceEvent value)
		{
			// As with SetReference, a null event yields null fields and the lookups below still
			// run.
			StructField[] xmpAttrs = value == null ? null : value.ToAttributes();

			string metadataNamespace = ResolveNamespace(Resources.ResourceStrings.MediaManagementName());
			string valueInSchemeNS = Resources.ResourceStrings.ResourceEventSchemeName();
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.ResourceEventNamespacePrefix();
			SetStructValue(metadataNamespace, name, metadataPrefix, Resources.ResourceStrings.ResourceEventSchemeName(), xmpAttrs);
		}



		/// <summary>
		/// DerivedFrom, ManagedFrom and RenditionOf all share GetReference/SetReference and differ
		/// only in the property name passed.
		/// </summary>
		public ImGearXMPResourceReference DerivedFrom
		{
			get
			{
				return GetReference(Resources.ResourceStrings.DerivedFromName());
			}
			set
			{
				SetReference(Resources.ResourceStrings.DerivedFromName(), value);
			}
		}



		public ImGearXMPString DocumentID
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.DocumentIDName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.DocumentIDName(), value);
			}
		}



		public ImGearXMPSeq<ImGearXMPResourceEvent> History
		{
			get
			{
				// The getter passes only the name and the scheme, while the setter also passes the
				// event namespace prefix so that new items can be written.
				return GetStructSeq<ImGearXMPResourceEvent>(Resources.ResourceStrings.HistoryName(), Resources.ResourceStrings.ResourceEventSchemeName());
			}
			set
			{
				SetStructSeq<ImGearXMPResourceEvent>(Resources.ResourceStrings.HistoryName(), Resources.ResourceStrings.ResourceEventNamespacePrefix(), Resources.ResourceStrings.ResourceEventSchemeName(), value);
			}
		}



		public ImGearXMPString InstanceID
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.InstanceIDName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.InstanceIDName(), value);
			}
		}



		public ImGearXMPResourceReference ManagedFrom
		{
			get
			{
				return GetReference(Resources.ResourceStrings.ManagedFromName());
			}
			set
			{
				SetReference(Resources.ResourceStrings.ManagedFromName(), value);
			}
		}



		public ImGearXMPString Manager
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ManagerName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ManagerName(), value);
			}
		}



		public ImGearXMPString ManageTo
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ManageToName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ManageToName(), value);
			}
		}



		public ImGearXMPString ManageUI
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ManageUIName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ManageUIName(), value);
			}
		}



		public ImGearXMPString ManagerVariant
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ManagerVariantName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ManagerVariantName(), value);
			}
		}



		public ImGearXMPString RenditionClass
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.RenditionClassName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.RenditionClassName(), value);
			}
		}



		public ImGearXMPString RenditionParams
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.RenditionParamsName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.RenditionParamsName(), value);
			}
		}



		public ImGearXMPString VersionID
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.VersionIDName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.VersionIDName(), value);
			}
		}



		public ImGearXMPSeq<ImGearXMPVersion> Version
		{
			get
			{
				// Stored under the name VersionsName, although the property is called Version;
				// each item's struct uses VersionsStructFieldName as its scheme, and the setter
				// adds the version prefix.
				return GetStructSeq<ImGearXMPVersion>(Resources.ResourceStrings.VersionsName(), Resources.ResourceStrings.VersionsStructFieldName());
			}
			set
			{
				SetStructSeq<ImGearXMPVersion>(Resources.ResourceStrings.VersionsName(), Resources.ResourceStrings.VersionNamespacePrefix(), Resources.ResourceStrings.VersionsStructFieldName(), value);
			}
		}



		public ImGearXMPString LastURL
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.LastURLName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.LastURLName(), value);
			}
		}



		public ImGearXMPResourceReference RenditionOf
		{
			get
			{
				return GetReference(Resources.ResourceStrings.RenditionOfName());
			}
			set
			{
				SetReference(Resources.ResourceStrings.RenditionOfName(), value);
			}
		}



		public ImGearXMPInteger SaveID
		{
			get
			{
				// Unlike the other scalar properties here, this one goes through the integer
				// helpers rather than the string ones.
				return GetIntegerProperty(Resources.ResourceStrings.SaveIDName());
			}
			set
			{
				SetIntegerProperty(Resources.ResourceStrings.SaveIDName(), value);
			}
		}
	}
}
