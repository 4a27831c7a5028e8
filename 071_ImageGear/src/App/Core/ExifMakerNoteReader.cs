/*
 * Parses the raw maker-note bytes of an EXIF block into a metadata tree. The constructor runs
 * every step in a fixed order. It saves the caller stream's byte order, then identifies the note
 * layout from its leading bytes. Next it reads the prefix, an optional embedded TIFF header and
 * the vendor IFD, builds the tree, and restores the byte order. One copy of the matched signature
 * is state shared by all steps: any stage can downgrade its NoteType to UNKNOWN on bad data, and
 * later stages and the tree builder check it to skip work. BaseOffset and EntryOffset derive the
 * directory base and the legal data window from that NoteType and the stored offsets.
 */
using System;

namespace App.Core
{
    class ExifMakerNoteReader
    {

        #region Constants for format discrimination

        /// <summary>
        /// One row of the sub-directory lookup: a maker-note source format and a tag id that
        /// together select the target format for that tag's nested directory.
        /// </summary>
        internal struct MakerNoteIfdMapping
        {
            public MakerNoteIfdMapping(ImageGear.Formats.ImGearMetadataFormats a_format, int a_tag, ImageGear.Formats.ImGearMetadataFormats a_tag_format)
            {
                SourceFormat = a_format;
                TagId = a_tag;
                TargetFormat = a_tag_format;
            }

            public ImageGear.Formats.ImGearMetadataFormats SourceFormat;
            public int TagId;
            public ImageGear.Formats.ImGearMetadataFormats TargetFormat;
        }

        internal  class MakerNoteIfdMappingTable
        {
            /// <summary>
            /// Rows are scanned in order and the first match wins. The final UNKNOWN/0 row must
            /// stay last, because FindTargetFormat returns its TargetFormat as the fallback. Rows
            /// that map to UNKNOWN give the same result as having no row at all.
            /// </summary>
            public static MakerNoteIfdMapping[] Entries = 
            {
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2010, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_HardwareIFD),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2020, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_CameraModeIFD),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2030, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_ApplicationModeIFD),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2031, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_ApplicationModeIFD2),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2040, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_ImageProcessorIFD),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2050, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_DebugIFD),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2100, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2200, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2300, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2400, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2500, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2600, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2700, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2800, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x2900, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus, 0x3000, ImageGear.Formats.ImGearMetadataFormats.MakerNote_Olympus_CSerieSettings),
                    new MakerNoteIfdMapping (ImageGear.Formats.ImGearMetadataFormats.UNKNOWN, 0, ImageGear.Formats.ImGearMetadataFormats.UNKNOWN)  //Last, catch all.
            };

            /// <summary>
            /// Linear search for the exact pair of source format and tag. For example, the listed
            /// source format with tag 0x2020 yields the CameraModeIFD target, while tag 0x2110
            /// matches no row and yields UNKNOWN.
            /// </summary>
            public static ImageGear.Formats.ImGearMetadataFormats FindTargetFormat(ImageGear.Formats.ImGearMetadataFormats a_format, int a_tag)
            {
                foreach (MakerNoteIfdMapping irec in Entries)
                {
                    if ((irec.SourceFormat == a_format) && (irec.TagId == a_tag))
                    {
                        return irec.TargetFormat; //Found it
                    }
                }
                // Reading the last row's TargetFormat ties the fallback to the sentinel row, so
                // the table must end with it; an empty array would throw an index exception here.
                return Entries[Entries.Length - 1].TargetFormat; // Unknown
            }
        }


        #endregion Constants for format discrimination

        #region tt

        /// <summary>
        /// Signature detection in read_makernote runs only for notes longer than this many bytes;
        /// shorter notes keep the default layout.
        /// </summary>
        private const int TIFF_HEADER_SIZE = 12;
        private const int TIFF_TAG_SIZE = 8;

        #endregion tt

        #region class variables

        /// <summary>
        /// Root tree returned by MetadataTree; add_to_tree fills its children once, during
        /// construction.
        /// </summary>
        private ImageGear.Core.ImGearMetadataTree m_MakerNoteTree;
        /// <summary>
        /// Tree produced from the parsed vendor IFD by read_ifd_type. It stays null when the read
        /// fails before conversion or the layout is already UNKNOWN at that point.
        /// </summary>
        private ImageGear.Core.ImGearMetadataTree m_PostIFDTagsTree;
        /// <summary>
        /// Prefix bytes that precede the note's directory, read only by the prefixed layouts. It
        /// stays null for the plain IFD layout, which makes add_to_tree leave out leaf 2.
        /// </summary>
        private byte[] m_TIFFHeaderAttached = null;

        #endregion class variables

        #region attributes

        /// <summary>
        /// Offset of the EXIF TIFF header handed in by the caller; combined with the other offsets
        /// in BaseOffset and EntryOffset.
        /// </summary>
        private int m_TIFFHeaderOffset;
        /// <summary>
        /// IFD offset read from inside the note, set only on the TIF_HEADER_PREFIXED and
        /// IFD_PREFIXED_OFFSET_II paths, and returned by EntryOffset for those two layouts.
        /// </summary>
        private int m_IFDOffset;
        /// <summary>
        /// Caller-supplied position of the header within the file; part of every BaseOffset result.
        /// </summary>
        private int m_HeaderOffsetWithinFile;

        /// <summary>
        /// The caller's stream. Most vendors also read tag data through it, so its byte order is
        /// changed during parsing and must be restored by the constructor.
        /// </summary>
        private global::Palettes.BinaryStream m_MarshalInput;
        private global::App.ByteConversion.DrawMode m_OriginalByteOrder;

        private global::PngCodec.TiffFormat.Ifd m_TIFFDirectory;
        private byte[] m_MakerNote;

        /// <summary>
        /// Starts as the last signature row, whose vendor is UNKNOWN but whose NoteType is IFD, so
        /// a note of 12 bytes or fewer is still parsed as a plain IFD. Because MakerNoteSignature
        /// is a struct, this field holds a copy, and the NoteType downgrades made by the read
        /// methods never alter the shared Signatures table.
        /// </summary>
        private  MakerNoteSignature m_MakerNoteDiscriminator = MakerNoteSignatures.Signatures[MakerNoteSignatures.Signatures.Length - 1]; //Default with unknown

        #endregion attributes

        #region properties

        public ImageGear.Core.ImGearMetadataTree MetadataTree
        {
            get { return m_MakerNoteTree; }
        }

        /// <summary>
        /// Base position passed to the Ifd reader. Example with m_TIFFHeaderOffset 200,
        /// m_HeaderOffsetWithinFile 12 and a signature Offset of 10: TIF_HEADER_PREFIXED gives 222,
        /// IFD_PREFIXED_OFFSET_II gives 212, and UNKNOWN, IFD and IFD_PREFIXED give 12. Any other
        /// NoteType value returns 0.
        /// </summary>
        public int BaseOffset
        {
            get
            {
                int to_return = 0;
                switch (m_MakerNoteDiscriminator.NoteType)
                {
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.TIF_HEADER_PREFIXED:
                        to_return = m_TIFFHeaderOffset + m_HeaderOffsetWithinFile + m_MakerNoteDiscriminator.Offset; // Link inside Tiff directory to TIFF Header in file
                        break;
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED_OFFSET_II:
                        to_return = m_TIFFHeaderOffset + m_HeaderOffsetWithinFile; 
                        break;
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN:
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD:
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED:
                        to_return = m_HeaderOffsetWithinFile;
                        break;
                }
                return to_return;
            }
        }

        /// <summary>
        /// Directory start that read_ifd uses to bound out-of-line tag data. The two layouts that
        /// read their own IFD offset return m_IFDOffset. IFD_PREFIXED skips the prefix, so
        /// m_TIFFHeaderOffset 200 with signature Offset 8 gives 208. UNKNOWN and IFD return
        /// m_TIFFHeaderOffset, and anything else returns 0.
        /// </summary>
        public int EntryOffset
        {
            get
            {
                int to_return = 0;
                switch (m_MakerNoteDiscriminator.NoteType)
                {
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.TIF_HEADER_PREFIXED:
                        to_return = m_IFDOffset;
                        break;
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED:
                        to_return = m_TIFFHeaderOffset + m_MakerNoteDiscriminator.Offset;
                        break;
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED_OFFSET_II:
                        to_return = m_IFDOffset;
                        break;
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN:
                    case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD:
                        to_return = m_TIFFHeaderOffset;
                        break;
                }
                return to_return;
            }
        }

        #endregion properties

        #region construction and initialization


        /// <summary>
        /// a_value is expected to be the maker-note byte array. Any other object leaves nothing
        /// parsed, and the tree then holds only the type leaf and a raw-data leaf given a null
        /// buffer.
        /// </summary>
        public ExifMakerNoteReader(object a_value, global::Palettes.BinaryStream a_tiff_data_input, int a_tiff_header_offset, int a_original_header_offset)
        {
            m_MakerNoteTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote, 1104);

            m_HeaderOffsetWithinFile = a_original_header_offset;
            m_TIFFHeaderOffset = a_tiff_header_offset;
            m_MarshalInput = a_tiff_data_input;
            // Saved before parsing because read_ifd_type may copy the note's byte order onto this
            // shared stream.
            m_OriginalByteOrder = a_tiff_data_input.ByteOrder();

            this.read_makernote(a_value);

            // Runs after read_makernote so the tree records the final NoteType, including any
            // downgrade to UNKNOWN.
            add_to_tree();

            m_MarshalInput.ByteOrder(m_OriginalByteOrder);
        }

        /// <summary>
        /// Removes out-of-line entries whose data would fall outside the note. a_offset is the note
        /// stream's length, so the legal window runs from the end of the entry table to EntryOffset
        /// plus that length. Example: 5 entries and EntryOffset 8 give a minimum of 8 + 2 + 5*12 =
        /// 70, and a 500-byte note gives a maximum of 508. An entry at offset 60, or one at offset
        /// 500 with 16 bytes, is removed.
        /// </summary>
        private void read_ifd(int a_offset)
        {
            // Uses the count taken before any removal, so the lower bound of the window stays
            // fixed while entries are dropped.
            int first_offset_gap_size = 2 + m_TIFFDirectory.Entries.Length * 12; // 2 is for the size of the tag count of a MakerNote's main IFD, sizes are in bytes;
            int min_copy_legal_offset = EntryOffset + first_offset_gap_size;
            int max_copy_legal_offset = EntryOffset + a_offset; // size of the MakerNote
            
            int ifd_entries_count = m_TIFFDirectory.Entries.Length;

            for (int i = 0; i < m_TIFFDirectory.Entries.Length; i++)// 0 is IFD global tags
            {
                // Under the TIFF layout, an entry with four bytes or fewer keeps its value inside
                // the 12-byte entry, so only larger entries point at data that needs bounds
                // checking. Entry 0 is never tested.
                if ((m_TIFFDirectory.Entries[i].Size > 4) && (i > 0))			 // Only global tags are guaranteed to be local (0)
                {
                    if ((m_TIFFDirectory.Entries[i].Offset < min_copy_legal_offset)
                        || (m_TIFFDirectory.Entries[i].Offset + m_TIFFDirectory.Entries[i].Size > max_copy_legal_offset))
                    {
                        m_TIFFDirectory.RemoveEntry(i); // Delete faulty entry and repeat for next entry
                        // Stepping i back makes the loop test index i again after the removal; the
                        // loop bound rereads Entries.Length on every pass.
                        i--;
                    }
                }
            }

            // Dropping entries marks the layout unreliable only when 9 or fewer entries remain.
            // The downgrade to UNKNOWN then stops read_ifd_type from building the post-IFD tree.
            if ((ifd_entries_count != m_TIFFDirectory.Entries.Length) && (m_TIFFDirectory.Entries.Length < 10))
            {
                //Se serious modification have been done, some data seems to be corrupted or lost
                //Considering active discriminating structure type as false
                m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
            }
        }

        /// <summary>
        /// Chooses the metadata format that the Ifd reader tags its entries with. UNKNOWN and every
        /// vendor code without a case here yield plain EXIF; both codes in the last case share one
        /// format.
        /// </summary>
        private ImageGear.Formats.ImGearMetadataFormats get_tiff_directory_type()
        {
            switch (this.m_MakerNoteDiscriminator.Vendor)
            {
                case CompressionType.UNKNOWN:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF;
                case CompressionType.PENTAX:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Pentax;
                case CompressionType.NIKON1:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_NikonType1;
                case CompressionType.NIKON2:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_NikonType2;
                case CompressionType.FUJI:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Fuji;
                case CompressionType.OLYMPUS2:
                case CompressionType.OLYMPUS:
                    return ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote_Olympus;
            }
            return ImageGear.Formats.ImGearMetadataFormats.EXIF;
        }

        /// <summary>
        /// Reads the vendor IFD from the current position of the note stream, then turns it into
        /// m_PostIFDTagsTree. NoteType can become UNKNOWN on an IOException while reading, through
        /// pruning in read_ifd, or through the entry-count check at the end.
        /// </summary>
        private void read_ifd_type(global::Palettes.BinaryStream a_tiff_data_input)
        {
            ImageGear.Formats.ImGearMetadataFormats format = get_tiff_directory_type();
            // BaseOffset depends on NoteType, which read_makernote has settled before this call.
            m_TIFFDirectory = new global::PngCodec.TiffFormat.Ifd(BaseOffset, format);

            try
            {
                m_TIFFDirectory.Read(a_tiff_data_input);

                // Only signatures flagged OffsetRelative get their entry offsets range-checked;
                // for the others every entry is kept as read.
                if (m_MakerNoteDiscriminator.OffsetRelative == true)
                {
                    this.read_ifd((int)a_tiff_data_input.Length());
                }

                if ((this.m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN))
                {
                    // For this vendor code the tag data is read from the note buffer itself, in
                    // the byte order set from its prefix. Every other vendor reads tag data
                    // through the caller's stream.
                    if (m_MakerNoteDiscriminator.Vendor == CompressionType.OLYMPUS2)
                    {
                        m_PostIFDTagsTree = m_TIFFDirectory.ToMetadataTree(a_tiff_data_input);
                    }
                    else
                    {
                        // The caller's stream takes on the note's byte order so its values decode
                        // the same way; the constructor puts the original order back afterward.
                        m_MarshalInput.ByteOrder(a_tiff_data_input.ByteOrder());
                        m_PostIFDTagsTree = m_TIFFDirectory.ToMetadataTree(m_MarshalInput);
                    }
                    // Tag 1001 and the EXIF_MakerNote format mark this subtree as the parsed part
                    // of the note, alongside leaves 1, 2 and 1000 from add_to_tree.
                    m_PostIFDTagsTree.Tag = 1001;
                    m_PostIFDTagsTree.Format = ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote; // Needed for serialization of MakerNote itself
                }
            }
            catch (System.IO.IOException)
            {
                // A truncated or unreadable directory downgrades the layout instead of failing
                // construction; add_to_tree still stores the raw bytes.
                m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
            }

            // A mismatch between the entries held and the declared EntryCount counts as corruption
            // only when the declared count is below 10. After this downgrade, add_to_tree leaves
            // out any tree built above.
            if ((this.m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN)
                 && (m_TIFFDirectory.Entries != null)
                 && (m_TIFFDirectory.Entries.Length != m_TIFFDirectory.EntryCount)
                 && (m_TIFFDirectory.EntryCount < 10))
            {
                m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
            }
        }

        /// <summary>
        /// Checks a TIFF header embedded in the note at the current stream position and reads its
        /// IFD offset into m_IFDOffset. Any failure sets NoteType to UNKNOWN, which read_makernote
        /// checks before reading the IFD.
        /// </summary>
        private void read_tiff_header(global::Palettes.BinaryStream a_tiff_data_input)
        {
            byte[] byteOrderMarker = new byte[2];
            try
            {
                a_tiff_data_input.ReadFully(byteOrderMarker, 0, 2);

                // The two-byte marker sets the byte order for all later reads of this stream: 'II'
                // selects DrawNone and 'MM' selects DrawAlt.
                if ((byteOrderMarker[0] == (byte)'I') && (byteOrderMarker[1] == (byte)'I'))
                {
                    a_tiff_data_input.ByteOrder(global::App.ByteConversion.DrawMode.DrawNone);
                }
                else if ((byteOrderMarker[0] == (byte)'M') && (byteOrderMarker[1] == (byte)'M'))
                {
                    a_tiff_data_input.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
                }
                else
                {
                    m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
                }

                // The && short-circuits, so the 16-bit value is read only after a valid marker. It
                // must equal 42, decoded in the order just chosen.
                if ((this.m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN) && a_tiff_data_input.ReadInt16() != 42)
                {
                    m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
                }

                if (this.m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN)
                {
                    // EntryOffset later returns this value for this layout.
                    m_IFDOffset = a_tiff_data_input.ReadInt32();
                }
            }
            catch (System.IO.IOException)
            {


                // An IOException here means the note ended inside the header.
                m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
            }
        }

        /// <summary>
        /// Dispatches on the layout chosen from the note's leading bytes. Each prefixed layout
        /// first reads Offset bytes into m_TIFFHeaderAttached, which also moves the stream to where
        /// the header or directory begins.
        /// </summary>
        private void read_makernote(object a_value)
        {
            if (a_value is System.Array)
            {
                System.Array input_copy = (System.Array)a_value;

                // Only non-empty arrays whose first element is a byte are parsed. Empty arrays and
                // other element types leave m_MakerNote null and read nothing.
                if (input_copy.Length > 0 && input_copy.GetValue(0) is byte)
                {
                    m_MakerNote = (byte[])a_value;

                    global::Palettes.BinaryStream marshalinput = global::Palettes.BinaryStream.FromBuffer(m_MakerNote, 0, input_copy.Length, global::Palettes.Interpolation.Intel);

                    // The buffer starts in the file's byte order; the branches below may replace
                    // it with the note's own order.
                    marshalinput.ByteOrder(m_MarshalInput.ByteOrder()); // initialize byte order from the file

                    // The longest signature is 10 characters, so every signature fits in the
                    // buffer once this test passes.
                    if (TIFF_HEADER_SIZE < input_copy.Length)
                    {
                        m_MakerNoteDiscriminator = MakerNoteSignatures.FindSignature(m_MakerNote);
                    }

                    switch (m_MakerNoteDiscriminator.NoteType)
                    {
                        case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD:
                            read_ifd_type(marshalinput);
                            break;
                        case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED:
                            m_TIFFHeaderAttached = marshalinput.ReadBytes(m_MakerNoteDiscriminator.Offset);
                            if (m_MakerNoteDiscriminator.Vendor == CompressionType.OLYMPUS2)
                            {
                                // The first 16-bit value after the prefix sets the byte order when
                                // it equals one of two fixed values: 18761 gives DrawNone and
                                // 19789 gives DrawAlt. Any other value keeps the file's order.
                                short byteorder = marshalinput.ReadInt16();
                                if (byteorder == 18761)
                                {
                                    marshalinput.ByteOrder(global::App.ByteConversion.DrawMode.DrawNone);
                                }
                                else if (byteorder == 19789)
                                {
                                    marshalinput.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
                                }
                                // This 16-bit value is read and dropped only to move the stream
                                // forward to the IFD.
                                marshalinput.ReadInt16();
                            }
                            read_ifd_type(marshalinput);
                            break;
                        case ImageGear.Formats.ImGearEXIFMakerNoteType.TIF_HEADER_PREFIXED:
                            m_TIFFHeaderAttached = marshalinput.ReadBytes(m_MakerNoteDiscriminator.Offset);

                            read_tiff_header(marshalinput);
                            // An invalid embedded header skips the IFD read, which leaves
                            // m_PostIFDTagsTree null.
                            if (m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN)
                            {
                                read_ifd_type(marshalinput);
                            }
                            break;
                        case ImageGear.Formats.ImGearEXIFMakerNoteType.IFD_PREFIXED_OFFSET_II: //weird byte order and offset position
                            m_TIFFHeaderAttached = marshalinput.ReadBytes(m_MakerNoteDiscriminator.Offset);
                            // This layout reads its IFD offset with DrawNone whatever the file's
                            // order is.
                            marshalinput.ByteOrder(global::App.ByteConversion.DrawMode.DrawNone);
                            try
                            {
                                m_IFDOffset = marshalinput.ReadInt32();
                            }
                            catch (System.IO.IOException)
                            {
                                // The IFD read below still runs after this downgrade, but
                                // read_ifd_type builds no tree because NoteType is UNKNOWN.
                                m_MakerNoteDiscriminator.NoteType = ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN;
                            }
                            read_ifd_type(marshalinput);
                            break;
                        case ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN:
                        default:
                            break;
                    }
                }
            }
        }


        #endregion construction and initialization



        #region result creation


        /// <summary>
        /// Adds the result children in a fixed order: leaf 1 with the NoteType, leaf 2 with the
        /// prefix bytes when any were read, leaf 0x3E8 (1000) with the raw note, then the tag-1001
        /// subtree. A TIF_HEADER_PREFIXED note read without errors yields 1, 2, 1000 and 1001. A
        /// plain IFD note whose read failed yields only 1 and 1000.
        /// </summary>
        private void add_to_tree()
        {
            // Records the final NoteType, so a downgrade during parsing is visible to readers of
            // the tree.
            m_MakerNoteTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote, 1, m_MakerNoteDiscriminator.NoteType, ImageGear.Formats.ImGearNativeDataTypes.UINT16, true));

            if (m_TIFFHeaderAttached != null)
            {
                m_MakerNoteTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote, 2, m_TIFFHeaderAttached, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));
            }

            m_MakerNoteTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.EXIF_MakerNote, 0x3E8, m_MakerNote, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));

            // The subtree is left out when it is missing or empty, or when the layout ended
            // UNKNOWN even though the tree was built.
            if ((m_MakerNoteDiscriminator.NoteType != ImageGear.Formats.ImGearEXIFMakerNoteType.UNKNOWN) && (m_PostIFDTagsTree != null) && (m_PostIFDTagsTree.Children.Count > 0))
            {
                m_MakerNoteTree.Children.Add(m_PostIFDTagsTree);
            }
        }

        #endregion result creation


    }
}
