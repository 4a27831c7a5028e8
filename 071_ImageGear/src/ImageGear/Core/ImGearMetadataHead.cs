/*
 * Holds the root of a metadata tree: a head node that owns at most one format-specific child tree
 * and a separate common tree created with it. The Child setter keeps parent links consistent. It
 * runs its checks first, then detaches the old child and attaches the new one. SetTargetFormat
 * uses that setter to swap in a fresh empty tree. Format-specific accessors such as TIFF or EXIF
 * hand the head to a metadata store found by format in ImGearFileFormats.Filters. Common wraps the
 * common tree in an accessor cached on that tree, and Clone copies both trees and parents them to
 * the new head.
 */
using System;
using ImageGear.Formats;
using Palettes;
using Resources;

namespace ImageGear.Core
{
    #region ImGearMetadataHead class

    ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/class[@name='ImGearMetadataHead']/*" />
    public sealed class ImGearMetadataHead : ImGearMetadataNode, ICloneable
    {
        #region Iternal members

        /// <summary>
        /// The single format-specific child, or null when the head holds no format tree. Only the
        /// Child setter and Clone assign it, and both give the stored node this head as parent.
        /// </summary>
        private ImGearMetadataNode m_Child;
        /// <summary>
        /// Common metadata tree, created by the parameterless constructor with format Common and
        /// tag 0 and owned by this head. The Common property exposes it through a cached accessor.
        /// </summary>
        private ImGearMetadataTree commonTree;

        #endregion

        #region Constructors and Destructor

        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/constructor[@name='ImGearMetadataHead']/ImGearMetadataHead(ImGearMetadataFormats)/*" />
        public ImGearMetadataHead(ImGearMetadataFormats format) : this()
        {
            // Runs after the chained parameterless constructor, so the common tree already exists
            // when Format is set.
            Format = format;
        }

        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/constructor[@name='ImGearMetadataHead']/ImGearMetadataHead()/*" />
        public ImGearMetadataHead()
        {
            // Every head gets its own common tree here, whichever constructor is used.
            commonTree = new ImGearMetadataTree(ImGearMetadataFormats.Common, 0);
            // Parents the common tree to this head. SetParent refuses a node that already has a
            // parent, so this tree cannot be attached anywhere else while the head owns it.
            commonTree.SetParent(this);
        }
        #endregion

        #region Public Interface

        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='Child']/*" />
        public ImGearMetadataNode Child
        {
            get { return m_Child; }
            set
            {
                // Null means detach: the old child, if any, loses its parent link and can then be
                // added to another owner.
                if (value == null)
                {
                    if (m_Child != null)
                        m_Child.ClearParent();

                    m_Child = null;
                    return;
                }

                // Every check runs before the old child is touched, so a rejected value leaves the
                // current child in place. Assigning the current child again is rejected here too,
                // because it already has this head as parent.
                if (value.Parent != null)
                    ImGearException.ThrowError(ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, ResourceStrings.ObjectHasParent());

                // A head cannot sit below another head; the node list applies the same rule.
                if (value is ImGearMetadataHead)
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, ResourceStrings.InvalidHeadObject());

                // The old child is detached only after the new value has passed both checks.
                if (m_Child != null)
                    m_Child.ClearParent();

                // The new child is stored first and then gets this head as parent, so SetParent's
                // single-owner rule holds for it.
                m_Child = value;
                value.SetParent(this);
            }
        }


        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/method[@name='ImGearMetadataHead']/Clone()/*" />
        ///<includesource file="CoreIncludes\ImGearMetadataLeaf.xml" path="docs/method[@name='ImGearMetadataLeaf']/Clone()/*" />
        public override ImGearMetadataNode Clone()
        {
            // The copy starts with its own new common tree from the constructor, which is then
            // replaced by a copy of this head's common tree whether or not there is a child.
            ImGearMetadataHead head = new ImGearMetadataHead(Format);
            // Format comes through the constructor and Tag is copied here. The clone itself has no
            // parent, so it can be attached anywhere.
            head.Tag = Tag;

            if (m_Child != null)
            {
                // The child is copied through its own Clone and stored directly, without going
                // through the Child setter. The copy has no parent yet, so SetParent on the next
                // line accepts it.
                head.m_Child = m_Child.Clone();
                head.m_Child.SetParent(head);
            }

            if (commonTree != null)
            {
                // The copy gets the new head as parent, so the original and the clone each own a
                // separate common tree.
                head.commonTree = (ImGearMetadataTree)commonTree.Clone();
                head.commonTree.SetParent(head);
            }

            return head;
        }


        /// <summary>
        ///		The method returns format of encapsulated metadata tree.
        /// </summary>
        /// <returns>Format of encapsulated metadata tree, UNKNOWN if metadata head contains no child nodes.

        public ImGearFormats GetTargetFormat()
        {
            // Without a child there is no target format, so UNKNOWN is returned.
            if (Child == null)
                return ImGearFormats.UNKNOWN;

            // The child's metadata format is converted to ImGearFormats by numeric value.
            // SetTargetFormat converts the other way, so the two enums are used here as if their
            // values match.
            return (ImGearFormats)Child.Format;
        }


        /// <summary>
        ///		The method sets format of encapsulated metadata tree.
        /// </summary>
        /// <returns>Nothing.

        public void SetTargetFormat(ImGearFormats format)
        {
            // If the child already has the requested format, its contents are kept. Otherwise the
            // assignment after the switch replaces the child with an empty tree and detaches the
            // old one, discarding its metadata.
            if (Child != null && Child.Format == (ImGearMetadataFormats)format)
                return;

            // Tag of the new tree: the Native member of the format's compression enum, converted
            // to int. It is 0 for UNKNOWN and for any format not listed in the switch.
            int tag = 0;

            // Each case reads only its own compression enum; two ImGearFormats values can share
            // one enum, as BMP and DIB do below.
            switch (format)
            {
                case ImGearFormats.UNKNOWN:
                    tag = 0;
                    break;
                case ImGearFormats.NATIVE:
                    tag = (int)ImGearMemoryCompression.Native;
                    break;
                case ImGearFormats.BMP:
                // BMP and DIB both take the Native value of the DIB compression enum.
                case ImGearFormats.DIB:
                    tag = (int)ImGearDIBCompression.Native;
                    break;
                case ImGearFormats.CLP:
                    tag = (int)ImGearCLPCompression.Native;
                    break;
                case ImGearFormats.SPC:
                    tag = (int)ImGearSPCCompression.Native;
                    break;
                case ImGearFormats.GIF:
                    tag = (int)ImGearGIFCompression.Native;
                    break;
                case ImGearFormats.IMG:
                    tag = (int)ImGearIMGCompression.Native;
                    break;
                case ImGearFormats.JBIG:
                    tag = (int)ImGearJBIGCompression.Native;
                    break;
                case ImGearFormats.JP2:
                    tag = (int)ImGearJP2Compression.Native;
                    break;
                case ImGearFormats.JPG:
                    tag = (int)ImGearJPGCompression.Native;
                    break;
                case ImGearFormats.MTV:
                    tag = (int)ImGearMTVCompression.Native;
                    break;
                case ImGearFormats.PCX:
                    tag = (int)ImGearPCXCompression.Native;
                    break;
                case ImGearFormats.TGA:
                    tag = (int)ImGearTGACompression.Native;
                    break;
                case ImGearFormats.TIF:
                    tag = (int)ImGearTIFCompression.Native;
                    break;
                case ImGearFormats.PNG:
                    tag = (int)ImGearPNGCompression.Native;
                    break;
                case ImGearFormats.PDF:
                    tag = (int)ImGearPDFCompression.Native;
                    break;
                case ImGearFormats.FPX:
                    tag = (int)ImGearFPXCompression.Native;
                    break;
                case ImGearFormats.PS:
                    tag = (int)ImGearPSCompression.Native;
                    break;
                case ImGearFormats.JPC:
                    tag = (int)ImGearJPCCompression.Native;
                    break;
                case ImGearFormats.MNG:
                    tag = (int)ImGearMNGCompression.Native;
                    break;
                case ImGearFormats.GFF:
                    tag = (int)ImGearGFFCompression.Native;
                    break;
                case ImGearFormats.XPM:
                    tag = (int)ImGearXPMCompression.Native;
                    break;
                case ImGearFormats.WMF:
                    tag = (int)ImGearWMFCompression.Native;
                    break;
                case ImGearFormats.ICO:
                    tag = (int)ImGearICOCompression.Native;
                    break;
                case ImGearFormats.EMF:
                    tag = (int)ImGearEMFCompression.Native;
                    break;
                case ImGearFormats.DICOM:
                    tag = (int)ImGearDICOMCompression.Native;
                    break;
                case ImGearFormats.SVG:
                    tag = (int)ImGearSVGCompression.Native;
                    break;
                case ImGearFormats.DOC:
                    tag = (int)ImGearDOCCompression.Native;
                    break;
                case ImGearFormats.XLS:
                    tag = (int)ImGearXLSCompression.Native;
                    break;
                case ImGearFormats.RTF:
                    tag = (int)ImGearRTFCompression.Native;
                    break;
                case ImGearFormats.PPT:
                    tag = (int)ImGearPPTCompression.Native;
                    break;
                case ImGearFormats.SVGZ:
                    tag = (int)ImGearSVGZCompression.Native;
                    break;
                case ImGearFormats.DOCX:
                     tag = (int)ImGearDOCXCompression.Native;
                    break;
                case ImGearFormats.XLSX:
                     tag = (int)ImGearXLSXCompression.Native;
                    break;
                case ImGearFormats.PPTX:
                     tag = (int)ImGearPPTXCompression.Native;
                    break;
                case ImGearFormats.RAW:
                    tag = (int)ImGearRAWCompression.Native; 
                    break;
                default:
                    tag = 0;
                    break;
            }

            // creates new metadata tree
            Child = new ImGearMetadataTree((ImGearMetadataFormats)format, tag);
        }


        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='TIFF']/*" />
        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='EXIF']/*" />
        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='IPTC']/*" />
        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='XMP']/*" />
        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='Office']/*" />
        /// <see cref="ImGearFormatMetadata"/>
        public ImGearFormatMetadata TIFF
        {
            // Each accessor property forwards to GetAccessor or SetAccessor with one fixed
            // metadata format; TIFF uses the TIF value.
            get { return GetAccessor(ImGearMetadataFormats.TIF); }
            set { SetAccessor(ImGearMetadataFormats.TIF, value); }
        }

        /// <include file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='EXIF']/*"
        public ImGearFormatMetadata EXIF
        {
            get { return GetAccessor(ImGearMetadataFormats.EXIF); }
            set { SetAccessor(ImGearMetadataFormats.EXIF, value); }
        }

        /// <include file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='IPTC']/*"/>
        public ImGearFormatMetadata IPTC
        {
            get { return GetAccessor(ImGearMetadataFormats.IPTC); }
            set { SetAccessor(ImGearMetadataFormats.IPTC, value); }
        }

        /// <include file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='XMP']/*"/>
        public ImGearFormatMetadata XMP
        {
            get { return GetAccessor(ImGearMetadataFormats.XMP); }
            set { SetAccessor(ImGearMetadataFormats.XMP, value); }
        }

        /// <include file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='Office']/*"/>	
        public ImGearFormatMetadata Office
        {
            get { return GetAccessor(ImGearMetadataFormats.Office); }
            set { SetAccessor(ImGearMetadataFormats.Office, value); }
        }

        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/method[@name='ImGearMetadataHead']/GetAccessor(ImGearMetadataFormats)/*" />
        public ImGearFormatMetadata GetAccessor(ImGearMetadataFormats metadataFormat)
        {
            // The store is found by metadata format in ImGearFileFormats.Filters. If no store is
            // registered for the format, CANT_FIND_FORMAT is reported through
            // ImGearException.ThrowError.
            IMetadataStore filter = ImGearFileFormats.Filters.LookUp(metadataFormat);
            if (filter == null)
                ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.FormatIsNotSupported());

            // The same store method, GetIptcMetadata, is called whatever the format. It receives
            // this whole head rather than just the child tree.
            return filter.GetIptcMetadata(this);
        }

        ///<includesource file="CoreIncludes\ImGearMetadataHead.xml" path="docs/method[@name='ImGearMetadataHead']/SetAccessor(ImGearMetadataFormats,ImGearFormatMetadata)/*" />
        public void SetAccessor(ImGearMetadataFormats metadataFormat, ImGearFormatMetadata accessor)
        {
            // Same lookup and error as in GetAccessor; setting needs a registered store for the
            // format too.
            IMetadataStore filter = ImGearFileFormats.Filters.LookUp(metadataFormat);
            if (filter == null)
                ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.FormatIsNotSupported());

            // The store writes the accessor's content into this head; what is written depends on
            // the store found for the format.
            filter.SetMetadata(this, accessor);
        }
        #endregion

        #region ImGearMetadataCommon.NET
        /// <include file="CoreIncludes\ImGearMetadataHead.xml" path="docs/property[@name='Common']/*" />
        /// <see cref="ImGearCommonMetadata" />
        public ImGearCommonMetadata Common
        {
            get
            {
                if (commonTree == null)
                    return null;

                // The accessor is created once and kept in the tree's UserData, so repeated reads
                // of Common return the same object. A UserData value of any other type is replaced
                // by a new accessor.
                ImGearMetadataTree tree = commonTree;
                if (tree != null)
                {
                    // create Common accessor if it doesn't exist
                    if ((tree.UserData == null) || !(tree.UserData is ImGearCommonMetadata))
                        tree.UserData = new ImGearCommonMetadata(tree);
                    return tree.UserData as ImGearCommonMetadata;
                }
                return null;
            }
        }
        #endregion

        #region Internal
        /// <summary>
        /// Resolves a path of enum tags through the child's children using
        /// ImGearMetadataNodeList.LookUp(Enum[]). It expects Child to be an ImGearMetadataTree:
        /// with a null or non-tree child, the cast yields null and reading Children raises
        /// NullReferenceException.
        /// </summary>
        internal ImGearMetadataNode LookUpByPath(Enum[] paths)
        {
            return (Child as ImGearMetadataTree).Children.LookUp(paths);
        }
        #endregion
    }

    #endregion
}
