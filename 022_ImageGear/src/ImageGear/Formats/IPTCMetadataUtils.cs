using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.IPTC;

namespace ImageGear.Formats {
	/// <summary>
	/// Provides IPTC Metadata management utilities beyond that supplied by <see cref="MetadataUtils"/>.
	/// </summary>
	internal class IPTCMetadataUtils: ImGearFormatProcessor {
		/// <summary>
		/// Creates and initializes IPTC Metadata utils instance.
		/// </summary>
		public IPTCMetadataUtils() { }

		/// <summary>
		/// Gets the IPTC format metadata from the format metadata tree of the supplied context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>
		/// Returns IPTC format metadata if the context contains a format metadata tree; <see langword="null"/> otherwise.
		/// </returns>
		/// <remarks>
		/// If the format metadata tree exists but does not hold IPTC format metadata,
		/// a new ImGearIPTCMetadata is constructed and attached to it.
		/// </remarks>
		public ImGearFormatMetadata GetFormatMetadata(ImGearMetadataHead context) {
			// An empty context returns null without consulting the accessor; a context whose tree
			// cannot be found also returns null.
			if (context.Child == null)
				return null;
			// The tree is looked up again on every call and is never cached.
			ImGearMetadataTree tree = App.Core.IptcSerializer.GetIptcTree(context);
			if (tree == null)
				return null;
			// A tree that is missing format metadata or holds another kind gets a fresh
			// ImGearIPTCMetadata, replacing whatever was attached, so the cast below never yields
			// null here.
			if (tree.FormatMetadata == null || !(tree.FormatMetadata is ImGearIPTCMetadata))
				tree.FormatMetadata = new ImGearIPTCMetadata(tree);
			return tree.FormatMetadata as ImGearIPTCMetadata;
		}

		/// <summary>
		/// Sets format metadata to the supplied context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="formatMetadata">The format metadata</param>
		public void SetFormatMetadata(ImGearMetadataHead context, ImGearFormatMetadata formatMetadata) {
			// A null formatMetadata passes a null tree, so the format tree is set to null rather
			// than left unchanged.
			ImGearMetadataTree tree = formatMetadata is not null ? formatMetadata.Tree : null;
			App.Core.IptcSerializer.SetIptcTree(context, tree);
		}

		/// <summary>
		/// Gets IPTC identity metadata (i.e. metadata format that defines it) identifier.
		/// </summary>
		/// <remarks>returns <see cref="ImGearMetadataFormats.IPTC"/> constant.</remarks>
		public ImGearMetadataFormats MetadataFormat => ImGearMetadataFormats.IPTC;
	}
}
