/*
 * Links the EXIF simplified-metadata API to the TIFF tree of a metadata head. GetFormatMetadata
 * wraps that tree in an ImGearEXIFMetadata, and SetFormatMetadata hands a wrapper's tree back.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.EXIF;

namespace ImageGear.Formats.SimplifiedMetadata
{
	internal class EXIFSimplifiedMetadataManager : ImGearFormatProcessor
	{

		#region ImGearFormatProcessor Members

		public EXIFSimplifiedMetadataManager() {
		}

		public ImGearFormatMetadata GetFormatMetadata(ImGearMetadataHead head)
		{
			if (head.Child == null) return null;
			ImGearMetadataTree tree = App.Core.TiffMetadataWriter.GetTiffTree(head);
			if (tree != null)
			{
				// Reuses a cached wrapper when one exists, so repeated calls return the same
				// object; a TreeMeta of any other type is replaced.
				if (tree.TreeMeta == null || !(tree.TreeMeta is ImGearEXIFMetadata))
				{
					tree.TreeMeta = new ImGearEXIFMetadata(tree);
				}
				return tree.TreeMeta as ImGearEXIFMetadata;
			}
			return null;
		}

		public void SetFormatMetadata(ImGearMetadataHead head, ImGearFormatMetadata meta)
		{
			ImGearMetadataTree tree = meta != null ? meta.tree : null;
			App.Core.TiffMetadataWriter.SetTiffTree(head, tree);
		}

		public ImGearMetadataFormats MetadataFormat
		{
			get
			{
				return ImGearMetadataFormats.EXIF_FormatName;
			}
		}

		#endregion
	}
}
