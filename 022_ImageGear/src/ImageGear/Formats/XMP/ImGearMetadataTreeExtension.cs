using ImageGear.Core;
using App.ByteConversion;
using ImageGear.Formats.XMP;

namespace ImageGear.Formats
{
	/// <summary>
	/// Finds and stores the XMP tree of a metadata head, and reads and registers the namespaces declared on an
	/// XMP node, through the core's XMP codec (XmpCodec). A namespace declaration is a description item holding a
	/// prefix leaf and a URI leaf.
	/// </summary>
	internal static class ImGearMetadataTreeExtension
	{
		internal static ImGearMetadataTree GetXMPMetadata(ImGearMetadataHead head)
		{
			return XmpCodec.FindXmpNode(head);
		}

		internal static void StoreXMPMetadata(ImGearMetadataHead head, ImGearMetadataTree xmp)
		{
			XmpCodec.SetXmp(head, xmp);
		}

		/// <summary>The URI declared on the node for the prefix, or null when the prefix is not declared there.</summary>
		internal static string GetDefaultNamespaceUri(ImGearMetadataTree node, string prefix)
		{
			for (int index = 0; index < node.Children.Count; index++)
			{
				ImGearMetadataTree entry = node.Children[index] as ImGearMetadataTree;
				if (entry != null && entry.Tag == (int)ImGearXMPTagIDs.ContextDescrTag)
				{
					ImGearMetadataLeaf prefixLeaf = entry.Children.A(ImGearXMPTagIDs.ContextNamespacePrefixTag);
					if (prefixLeaf != null && (prefixLeaf.Data as string) == prefix)
					{
						ImGearMetadataLeaf uriLeaf = entry.Children.A(ImGearXMPTagIDs.ContextNamespaceUriTag);
						return uriLeaf != null ? uriLeaf.Data as string : null;
					}
				}
			}
			return null;
		}

		/// <summary>Declares the namespace on the node unless its prefix is declared there already.</summary>
		internal static void SetDefaultNamespaceUri(ImGearMetadataTree node, string uri, string prefix)
		{
			if (GetDefaultNamespaceUri(node, prefix) == null)
			{
				XmpCodec.AddNamespaceEntry(node, prefix, uri);
			}
		}
	}
}
