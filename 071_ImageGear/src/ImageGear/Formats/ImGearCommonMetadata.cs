/*
 * Exposes format-independent image metadata held in a Common metadata tree, reading and writing
 * values through GetRootTree. ColorProfile instead climbs from that tree to its parent head, takes
 * the head's child tree and looks up the ICC profile under a tag path chosen by that tree's
 * format.
 */
using ImageGear.Core;
using System;

namespace ImageGear.Formats
{
	public class ImGearCommonMetadata : ImGearFormatMetadata
	{
		private const ImGearMetadataFormats PhotoshopMetadataFormat = (ImGearMetadataFormats)16;

		internal ImGearCommonMetadata() : base(new ImGearMetadataTree(ImGearMetadataFormats.Common, Convert.ToInt32(App.Core.ScanState.A)))
		{
		}

		public ImGearCompressions? Compression
		{
			get
			{
				// A missing value gives null; any stored integer is cast to ImGearCompressions as
				// it is.
				int? num = base.GetRootTree().GetInt32(App.Core.ScanState.a);
				if (num != null)
				{
					return new ImGearCompressions?((ImGearCompressions)num.GetValueOrDefault());
				}
				return null;
			}
			set
			{
				// Null is passed on as null, and any other value is stored as its integer code.
				base.GetRootTree().SetInt16(ImGearMetadataFormats.Common, App.Core.ScanState.a, (value != null) ? new int?((int)value.GetValueOrDefault()) : null);
			}
		}

		public int? ResolutionLayersCount
		{
			get
			{
				return base.GetRootTree().GetInt32(App.Core.ScanState.B);
			}
			set
			{
				base.GetRootTree().SetInt16(ImGearMetadataFormats.Common, App.Core.ScanState.B, value);
			}
		}

		public byte[] ColorProfile
		{
			get
			{
				System.Enum[] array = null;
				ImGearMetadataHead imGearMetadataHead = base.GetRootTree().Parent as ImGearMetadataHead;
				ImGearMetadataTree imGearMetadataTree = (imGearMetadataHead != null) ? (imGearMetadataHead.Child as ImGearMetadataTree) : null;
				// With no parent head or no child tree there is nothing to search, so the result
				// is null.
				if (imGearMetadataTree == null)
				{
					return null;
				}
				switch (imGearMetadataTree.Format)
				{
				case ImGearMetadataFormats.TIF:
					array = new System.Enum[]
					{
						ImGearTIFTagIDs.ICC_PROFILE
					};
					break;
				case ImGearMetadataFormats.JPG:
					array = new System.Enum[]
					{
						ImGearJPEGTagIDs.APP2,
						ImGearJPEGTagIDs.ICCPROFILEDATA
					};
					break;
				case ImGearMetadataFormats.PNG:
					array = new System.Enum[]
					{
						ImGearPNGTagIDs.ICC_PROFILE,
						ImGearPNGTagIDs.ICCP_DATA
					};
					break;
				case PhotoshopMetadataFormat:
					array = new System.Enum[]
					{
						ImGearPSDTagIDs.PHOTOSHOP_RESOURCES,
						ImGearPHOTOSHOPTagIDs.ICCProfile,
						ImGearPHOTOSHOPTagIDs.SEGMENTDATA
					};
					break;
				}
				// Formats other than TIF, JPG, PNG and the Photoshop case leave array null and so
				// yield null.
				ImGearMetadataLeaf imGearMetadataLeaf = (array != null) ? imGearMetadataTree.Children.LookUpByPath(array) : null;
				if (imGearMetadataLeaf != null && imGearMetadataLeaf.Data is byte[])
				{
					// A copy is returned, so changing it leaves the stored leaf data as it was.
					return (imGearMetadataLeaf.Data as byte[]).Clone() as byte[];
				}
				return null;
			}
		}

		internal ImGearCommonMetadata(ImGearMetadataTree tree) : base(tree)
		{
		}
	}
}
