/*
 * Exposes the EXIF interoperability section as typed properties over an ImGearMetadataTree and
 * writes every tag under the EXIF_InterOp format. The class holds no fields: each getter reads the
 * root tree again, so changes made through the tree show up at once. The strings and version bytes
 * pass through unchanged, and the related-image sizes are nullable 16-bit numbers.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Formats.EXIF {
    public class ImGearEXIFInteropMetadata : ImGearFormatMetadata {
        /// <summary>
        /// Wraps an existing tree; the public constructor below instead builds a fresh one rooted
        /// at the FORMAT tag ID.
        /// </summary>
        internal ImGearEXIFInteropMetadata(ImGearMetadataTree root) : base (root) { }

        public ImGearEXIFInteropMetadata () : base (new ImGearMetadataTree(ImGearMetadataFormats.EXIF_InterOp, Convert.ToInt32 (ImGearEXIFInterOpTagIDs.FORMAT))) { }

        public string InteroperabilityIndex {
            get {
                return this.GetRootTree ().GetString (ImGearEXIFInterOpTagIDs.INTEROPERABILITYINDEX);
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_InterOp, ImGearEXIFInterOpTagIDs.INTEROPERABILITYINDEX, value);
            }
        }

        public byte[] InteroperabilityVersion {
            get {
                return this.GetRootTree ().GetUInt8Array (ImGearEXIFInterOpTagIDs.INTEROPERABILITYVERSION);
            }
            set {
                this.GetRootTree ().SetUInt8Array (ImGearMetadataFormats.EXIF_InterOp, ImGearEXIFInterOpTagIDs.INTEROPERABILITYVERSION, value);
            }
        }

        public string RelatedImageFileFormat {
            get {
                return this.GetRootTree ().GetString (ImGearEXIFInterOpTagIDs.RELATEDIMAGEFILEFORMAT);
            }
            set {
                this.GetRootTree ().SetString (ImGearMetadataFormats.EXIF_InterOp, ImGearEXIFInterOpTagIDs.RELATEDIMAGEFILEFORMAT, value);
            }
        }

        /// <summary>
        /// A nullable ushort in both directions; a null value goes to SetInt16 as it is.
        /// </summary>
        public ushort? RelatedImageWidth {
            get {
                return this.GetRootTree ().GetUInt16 (ImGearEXIFInterOpTagIDs.RELATEDIMAGEWIDTH);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_InterOp, ImGearEXIFInterOpTagIDs.RELATEDIMAGEWIDTH, value);
            }
        }

        public ushort? RelatedImageLength {
            get {
                return this.GetRootTree ().GetUInt16 (ImGearEXIFInterOpTagIDs.RELATEDIMAGELENGTH);
            }
            set {
                this.GetRootTree ().SetInt16 (ImGearMetadataFormats.EXIF_InterOp, ImGearEXIFInterOpTagIDs.RELATEDIMAGELENGTH, value);
            }
        }
    }

}
