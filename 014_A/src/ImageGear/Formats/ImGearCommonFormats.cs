/*
 * Registers the toolkit's format filters with both filter collections after a license check, hands
 * out PNG and JPEG format objects, and exposes one shared common filter and its filter data. The
 * internal MakerNoteReader takes a raw maker-note byte array from an Exif stream and matches its
 * leading bytes against MakerNoteSignatures to choose a layout. It reads any header, byte-order
 * mark or TIFF header, then parses the embedded IFD and packs the signature type, header, raw
 * bytes and parsed IFD into a metadata tree. An IOException or a failed check downgrades the
 * signature type to UNKNOWN, after which only the raw bytes and header are kept. The reader
 * restores the parent stream's byte order when done, because IFD parsing may switch it.
 */
using System;
using System.IO;
using A;
using ImageGear.Core;

namespace ImageGear.Formats
{
	/// <summary>
	/// <para>The ImGearCommonFormats class initializes the ImageGear common
    /// formats.</para>
    /// <para>Use ImGearCommonFormats to register the formats supported in the
    /// ImageGear Common Formats toolkit and to create PNG and JPEG format
    /// objects.</para>
	/// </summary>
    public sealed class ImGearCommonFormats
    {
        /// <summary>
        /// Private constructor to prevent instantiation of this class.
        /// </summary>
        private ImGearCommonFormats() { }
       
        /// <summary>
        /// One WZB instance is shared by both filter collections through RegisterFilters and is
        /// returned by GetCommonFilter and B. CreateJpegFormat builds a separate WZB instead.
        /// </summary>
        static private readonly WZB Common = new WZB();

        /// <summary>
        /// Initializes the ImageGear common formats.
        /// You must call Initialize before you can use any of the common
        /// formats. You need to call it once per application, not once per
        /// thread.
        /// </summary>
        static public void Initialize()
        {
            // The license check runs before any filter is registered.
            ImGearLicense.J(ImGearLicenseFeature.ImportExportFormats,
                GFC.B(27051));

            // The same set of filters goes into both collections. Common is the same object in
            // each, while every other filter is a fresh instance per call.
            RegisterFilters(ImGearFileFormats.Filters);
            RegisterFilters(ImGearFileFormats.P);
        }

        /// <summary>
        /// This version of Initialize also takes the path to the native
        /// binaries of the common formats. The native (igpict1) path is left
        /// out of this build, so the formats are initialized and the path is
        /// not used.
        /// </summary>
        /// <param name="binaryPath">A fully-qualified path or a relative path
        /// to the native binaries.</param>
        public static void Initialize(string binaryPath)
        {
            Initialize();
        }

        /// <summary>
        /// Creates an instance of the PNG format object.
        /// </summary>
        /// <returns>Returns an IImGearFormat object for the PNG format.
        /// </returns>
        public static IImGearFormat CreatePngFormat()
        {
            // HXB (over the native igpict1 library) is left out: the core's PNG filter stands in.
            return new PngCodec.PngFormat();
        }
        

        /// <summary>
        /// Creates an instance of the JPEG format object.
        /// </summary>
        /// <returns>An IImGearFormat interface to a JPEG format.</returns>
        public static IImGearFormat CreateJpegFormat()
        {
            // BXB (over the native igpict1 library) is left out: the managed JPEG filter stands in.
            return new WZB();
        }

        internal static WZB GetCommonFilter()
        {
            return Common;
        }

        /// <summary>GetCommonFilter under the name the other parts call.</summary>
        internal static WZB B()
        {
            return GetCommonFilter();
        }

        internal static WZB.UZB GetCommonFilterData()
        {
            // Reads only from the Filters collection, so it depends on Initialize having
            // registered a filter under ImGearFormats.ImageGear_Common. The casts throw
            // InvalidCastException if the object stored there, or the result of PP, has another
            // type.
            return ((WZB.UZB)((HY)ImGearFileFormats.Filters.Get(
                ImGearFormats.ImageGear_Common)).PP());
        }

        /// <summary>GetCommonFilterData under the name the other parts call.</summary>
        internal static WZB.UZB C()
        {
            return GetCommonFilterData();
        }
        
        /// <summary>
        /// Adds nine filters per call, with Common as the third.
        /// </summary>
        private static void RegisterFilters(ImGearFileFilters filters)
        {
            filters.Add(new FZB());
            filters.Add(new SCC());
            filters.Add(Common);
            // PNG: the core's PNG filter (DZB in the first commit, whose copy here lacks its chunk writers)
            filters.Add(new PngCodec.PngFormat());
            // GIF: the core's GIF filter, registered here under the name EWB in the first commit
            filters.Add(new PngCodec.GifFormat());
            filters.Add(new OUB());
            filters.Add(new CVB());
            filters.Add(new UWB());
            filters.Add(new DVB());
        }
    }
	#region Internal Definitions
	/// <summary>
	/// All parsing happens in the constructor. Afterwards only Tree is read.
	/// </summary>
	internal class MakerNoteReader
	{
		internal struct FormatMapping
		{
			public ImGearMetadataFormats ParentFormat;
			public int Tag;
			public ImGearMetadataFormats Format;
			public FormatMapping(ImGearMetadataFormats parentFormat, int tag, ImGearMetadataFormats format)
			{
				this.ParentFormat = parentFormat;
				this.Tag = tag;
				this.Format = format;
			}
		}
		internal class SubIfdFormats
		{
			/// <summary>
			/// Maps a parent format and tag to a sub-IFD format. Several tags deliberately map to
			/// NONE. The closing (NONE, 0, NONE) entry is the fallback that GetFormat returns, so
			/// it must stay last.
			/// </summary>
			public static FormatMapping[] Mappings =
			{
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8208,
					ImGearMetadataFormats.MakerNote_OlympusEquipment),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8224,
					ImGearMetadataFormats.MakerNote_OlympusCameraSettings),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8240,
					ImGearMetadataFormats.MakerNote_OlympusRawDevelopment),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8241,
					ImGearMetadataFormats.MakerNote_OlympusRawDevelopment2),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8256,
					ImGearMetadataFormats.MakerNote_OlympusImageProcessing),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8272,
					ImGearMetadataFormats.MakerNote_OlympusFocusInfo),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8448,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8704,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 8960,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 9216,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 9472,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 9728,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 9984,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 10240,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 10496,
					ImGearMetadataFormats.NONE),
				new FormatMapping(ImGearMetadataFormats.MakerNote_Olympus, 12288,
					ImGearMetadataFormats.MakerNote_OlympusRawInfo),
				new FormatMapping(ImGearMetadataFormats.NONE, 0,
					ImGearMetadataFormats.NONE)
			};

			static public ImGearMetadataFormats GetFormat(ImGearMetadataFormats parentFormat, int tag)
			{
				foreach (FormatMapping item in MakerNoteReader.SubIfdFormats.Mappings)
				{
					if ((item.ParentFormat == parentFormat) && (item.Tag == tag))
					{
						return item.Format;
					}
				}

				// No match returns the last entry's Format, which is NONE.
				return MakerNoteReader.SubIfdFormats.Mappings[MakerNoteReader.SubIfdFormats.Mappings.Length - 1].Format;
			}
		}
		private const int IfdEntrySize = 12;
		private const int TiffHeaderSize = 8;
		private ImGearMetadataTree tree;
		/// <summary>
		/// Defaults to the final, prefix-less plain IFD signature. It stays in use when the data is
		/// too short for Find to be called.
		/// </summary>
		private MakerNoteSignature signature = MakerNoteSignatures.All[MakerNoteSignatures.All.Length - 1];
		private ImGearMetadataTree ifdTree;
		private byte[] header;
		private int baseOffset;
		private int makerNoteOffset;
		private int ifdOffset;
		private VDB parentStream;
		private ABB originalByteOrder;
		private SCC.JCC ifdReader;
		private byte[] data;
		
		/// <summary>
		/// Parse fills data, header, ifdOffset and ifdTree, and may downgrade the signature before
		/// BuildTree reads them. ReadIfd can overwrite parentStream.BC, so the caller's byte order
		/// is saved here and restored after both steps.
		/// </summary>
		public MakerNoteReader(Object data, VDB stream, int makerNoteOffset, int baseOffset)
		{
			this.tree = new ImGearMetadataTree(
				ImGearMetadataFormats.MakerNote,
				1104);
			this.makerNoteOffset = makerNoteOffset;
			this.parentStream = stream;
			this.originalByteOrder = stream.BC;
			this.baseOffset = baseOffset;
			this.Parse(data);
			this.BuildTree();
			this.parentStream.BC = this.originalByteOrder;
		}
		public ImGearMetadataTree Tree
		{
			get
			{
				return this.tree;
			}
		}
		/// <summary>
		/// Base offset handed to the IFD reader. For example, with TIF_HEADER_PREFIXED, baseOffset
		/// 12, makerNoteOffset 100 and HeaderLength 10, it gives 122. IFD_PREFIXED_OFFSET_II skips
		/// the header, giving 112. All other types use baseOffset alone.
		/// </summary>
		public int IfdBaseOffset
		{
			get
			{
				int offset = 0;
				switch (signature.Type)
				{
					case MakerNoteType.TIF_HEADER_PREFIXED:
						offset = this.baseOffset + this.makerNoteOffset + signature.HeaderLength;
						break;
					case MakerNoteType.IFD_PREFIXED_OFFSET_II:
						offset = this.baseOffset + this.makerNoteOffset;
						break;
					default:
						offset = this.baseOffset;
						break;
				}
				return offset;
			}
		}
		/// <summary>
		/// Position of the directory used by RemoveInvalidEntries. For IFD_PREFIXED with
		/// makerNoteOffset 100 and HeaderLength 8, the result is 108. Header-with-offset types use
		/// the ifdOffset read from the data.
		/// </summary>
		public int IfdStart
		{
			get
			{
				int start = 0;
				switch (signature.Type)
				{
					case MakerNoteType.TIF_HEADER_PREFIXED:
						start = this.ifdOffset;
						break;
					case MakerNoteType.IFD_PREFIXED:
						start = this.makerNoteOffset + signature.HeaderLength;
						break;
					case MakerNoteType.IFD_PREFIXED_OFFSET_II:
						start = this.ifdOffset;
						break;
					default:
						start = this.makerNoteOffset;
						break;
				}
				return start;
			}
		}
		/// <summary>
		/// Tag 1 holds the signature type, tag 2 the header (only when one was read), and tag 1000
		/// the raw bytes. Tag 1001, the parsed IFD, is added only for a known type with at least
		/// one entry, so unknown notes still keep their raw bytes.
		/// </summary>
		private void BuildTree()
		{
			this.tree.Children.Add(new ImGearMetadataLeaf(
				ImGearMetadataFormats.MakerNote, 1, signature.Type,
				(ImGearNativeDataTypes.UInt32), true));
			if (this.header != null)
			{
				this.tree.Children.Add(new ImGearMetadataLeaf(
					ImGearMetadataFormats.MakerNote, 2, this.header,
					(ImGearNativeDataTypes.Byte), true));
			}
			this.tree.Children.Add(new ImGearMetadataLeaf(
				ImGearMetadataFormats.MakerNote, 1000, this.data,
				(ImGearNativeDataTypes.Byte), true));
			if ((signature.Type != MakerNoteType.UNKNOWN) && (this.ifdTree != null)
				&& (this.ifdTree.Children.Count > 0))
			{
				this.tree.Children.Add(this.ifdTree);
			}
		}
		/// <summary>
		/// The directory takes 2 bytes plus 12 per entry. Any entry other than the first whose J
		/// exceeds 4 must fit between the end of the directory and IfdStart + length. For example,
		/// with 5 entries, IfdStart 108 and length 400, the valid range is 170 to 508, so E 150
		/// with J 8 is dropped. Decrementing i re-checks the same index after L(i).
		/// </summary>
		private void RemoveInvalidEntries(int length)
		{
			int directorySize = 2 + (ifdReader.B.Length * IfdEntrySize);
			int dataStart = IfdStart + directorySize;
			int dataEnd = IfdStart + length;
			int entryCount = ifdReader.B.Length;
			for (int i = 0; i < ifdReader.B.Length; i++)
			{
				if ((ifdReader.B[i].J > 4) && (i > 0))
				{
					if ((ifdReader.B[i].E < dataStart) || ((ifdReader.B[i].E + ifdReader.B[i].J) > dataEnd))
					{
						ifdReader.L(i);
						i--;
					}
				}
			}
			// If anything was dropped and fewer than 10 entries remain, the note is treated as
			// unparseable.
			if ((entryCount != ifdReader.B.Length) && (ifdReader.B.Length < 10))
			{
				signature.Type = MakerNoteType.UNKNOWN;
			}
		}
		/// <summary>
		/// KZB.B and KZB.N share one maker-note format. Any manufacturer not listed falls back to
		/// Exif.
		/// </summary>
		private ImGearMetadataFormats GetMetadataFormat()
		{
			ImGearMetadataFormats format;
			switch (signature.Manufacturer)
			{
				case KZB.B:
				case KZB.N:
					format = ImGearMetadataFormats.MakerNote_Olympus;
					break;
				case KZB.L:
					format = ImGearMetadataFormats.MakerNote_Pentax;
					break;
				case KZB.D:
					format = ImGearMetadataFormats.MakerNote_Nikon1;
					break;
				case KZB.E:
					format = ImGearMetadataFormats.MakerNote_Nikon3;
					break;
				case KZB.C:
					format = ImGearMetadataFormats.MakerNote_Fujifilm;
					break;
				default:
					format = ImGearMetadataFormats.Exif;
					break;
			}
			return format;
		}
		/// <summary>
		/// Runs even when the type is already UNKNOWN. In that case the entries are still read, but
		/// no tree is built.
		/// </summary>
		private void ReadIfd(VDB stream)
		{
			ImGearMetadataFormats format = GetMetadataFormat();
			this.ifdReader = new SCC.JCC(IfdBaseOffset, format);
			try
			{
				this.ifdReader.M(stream);
				if (signature.ValidateEntries)
				{
					// The length passed is (int)stream.JB, which bounds the data range checked
					// above.
					RemoveInvalidEntries((int)stream.JB);
				}
				if (signature.Type != MakerNoteType.UNKNOWN)
				{
					// KZB.N builds its tree from the maker-note stream itself. Every other
					// manufacturer reads through parentStream after copying the inner byte order
					// onto it, which is why the constructor restores that order.
					if (signature.Manufacturer == KZB.N)
					{
						this.ifdTree = this.ifdReader.S(stream);
					}
					else
					{
						parentStream.BC = stream.BC;
						this.ifdTree = this.ifdReader.S(parentStream);
					}
					this.ifdTree.Tag = 1001;
					this.ifdTree.Format =
						ImGearMetadataFormats.MakerNote;
				}
			}
			catch (IOException)
			{
				// ifdTree may stay null here. BuildTree skips it because the type is now UNKNOWN.
				signature.Type = MakerNoteType.UNKNOWN;
			}
			// A mismatch between the length of B and J also downgrades the type, but only when J
			// is below 10.
			if ((signature.Type != MakerNoteType.UNKNOWN) && (ifdReader.B != null)
				&& (ifdReader.B.Length != ifdReader.J) && (ifdReader.J < 10))
			{
				signature.Type = MakerNoteType.UNKNOWN;
			}
		}
		/// <summary>
		/// Expects a 2-byte mark: 'II' selects ABB.B and 'MM' selects ABB.D. Next comes the 16-bit
		/// value 42 in that order, then the IFD offset. Any other mark or value, or a short read,
		/// gives UNKNOWN and leaves ifdOffset unset.
		/// </summary>
		private void ReadTiffHeader(VDB stream)
		{
			byte[] byteOrder = new byte[2];
			try
			{
				stream.MB(byteOrder, 0, 2);
				if ((byteOrder[0] == 'I') && (byteOrder[1] == 'I'))
				{
					stream.BC = ABB.B;
				}
				else if ((byteOrder[0] == 'M') && (byteOrder[1] == 'M'))
				{
					stream.BC = ABB.D;
				}
				else
				{
					signature.Type = MakerNoteType.UNKNOWN;
				}
				if ((signature.Type != MakerNoteType.UNKNOWN) && (stream.DC() != 42))
				{
					signature.Type = MakerNoteType.UNKNOWN;
				}
				if (signature.Type != MakerNoteType.UNKNOWN)
				{
					this.ifdOffset = stream.FC();
				}
			}
			catch (IOException)
			{
				signature.Type = MakerNoteType.UNKNOWN;
			}
		}
		/// <summary>
		/// Only arrays whose first element is a byte are processed. Any other value leaves data
		/// null and the default signature in place.
		/// </summary>
		private void Parse(Object value)
		{
			if (value is System.Array)
			{
				System.Array array = (System.Array)value;
				if (array.GetValue(0) is byte)
				{
					this.data = (byte[])value;
					// Reads a separate stream over the maker-note bytes, starting in the parent
					// stream's byte order so plain IFD notes follow the enclosing file.
					VDB stream = VDB.YB(this.data, 0, array.Length, TDB.B);
            		stream.BC = this.parentStream.BC;
					// Data of 12 bytes or fewer skips detection and keeps the default plain IFD
					// signature.
					if (IfdEntrySize < array.Length)
					{
						signature = MakerNoteSignatures.Find(this.data);
					}
					switch (signature.Type)
					{
						case MakerNoteType.IFD:
							ReadIfd(stream);
							break;
						case MakerNoteType.IFD_PREFIXED:
							this.header = stream.LC(signature.HeaderLength);
							// For KZB.N, the header is followed by a byte-order mark (0x4949 or
							// 0x4D4D, the 'II' and 'MM' bytes) and one more 16-bit value that is
							// read and discarded. An unrecognized mark keeps the current order.
							if (signature.Manufacturer == KZB.N)
							{
								short byteOrderMark = stream.DC();
								if (byteOrderMark == (short)0x4949)
								{
									stream.BC = ABB.B;
								}
								else if (byteOrderMark == (short)0x4D4D)
								{
									stream.BC = ABB.D;
								}
								stream.DC();
							}
							ReadIfd(stream);
							break;
						case MakerNoteType.TIF_HEADER_PREFIXED:
							this.header = stream.LC(signature.HeaderLength);
							ReadTiffHeader(stream);
							if (signature.Type != MakerNoteType.UNKNOWN)
							{ 
								ReadIfd(stream);
							}
							break;
						case MakerNoteType.IFD_PREFIXED_OFFSET_II:
							this.header = stream.LC(signature.HeaderLength);
							// This layout always reads its offset in ABB.B order, whatever the
							// parent stream uses. ReadIfd still runs if that read fails.
							stream.BC = ABB.B;
							try
							{
								this.ifdOffset = stream.FC();
							}
							catch (IOException)
							{
								signature.Type = MakerNoteType.UNKNOWN;
							}
							ReadIfd(stream);
							break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Because this is a struct, Find and the default field hand the reader a copy. Downgrading
	/// Type to UNKNOWN therefore never changes the All table.
	/// </summary>
	internal struct MakerNoteSignature
	{
		public char[] Prefix;
		public int HeaderLength;
		public MakerNoteType Type;
		public bool ValidateEntries;
		public KZB Manufacturer;
		public MakerNoteSignature(char[] prefix, int headerLength, MakerNoteType type, bool validateEntries, KZB manufacturer)
		{
			this.Prefix = prefix;
			this.HeaderLength = headerLength;
			this.Type = type;
			this.ValidateEntries = validateEntries;
			this.Manufacturer = manufacturer;
		}
	}
	internal class MakerNoteSignatures
	{
		private static char[] OlympusV2 =
		{
			'O','L','Y','M','P','U','S','\u0000'
		};
		private static char[] OlympusV1 =
		{
			'O','L','Y','M','P'
		};
		private static char[] NikonV1 =
		{
			'N','i','k','o','n','\u0000','\u0001'
		};
		private static char[] Sanyo =
		{
			'S','A','N','Y','O'
		};
		private static char[] Epson =
		{
			'E','P','S','O','N'
		};
		private static char[] Ricoh =
		{
			'R','I','C','O','H'
		};
		private static char[] Panasonic =
		{
			'P','a','n','a','s','o','n','i','c'
		};
		private static char[] NikonV2 =
		{
			'N','i','k','o','n','\u0000','\u0002'
		};
		private static char[] Fujifilm =
		{
			'F','U','J','I','F','I','L','M'
		};
		private static char[] Sigma =
		{
			'S','I','G','M','A','\u0000','\u0000','\u0000','\u0001','\u0000'
		};
		private static char[] Foveon =
		{
			'F','O','V','E','O','N','\u0000','\u0000','\u0001','\u0000'
		};
		private static char[] Pentax =
		{
			'A','O','C','\u0000','M','M'
		};
		private static char[] Leica =
		{
			'L','E','I','C','A'
		};

		/// <summary>
		/// Find returns the first match, so an entry whose prefix extends another's must come
		/// first; the second entry's five chars are the start of the first entry's eight. The
		/// null-prefix entry is the fallback for Find and the reader's default, so it must stay
		/// last.
		/// </summary>
		public static MakerNoteSignature[] All =
		{
			new MakerNoteSignature(OlympusV2, 8, MakerNoteType.IFD_PREFIXED, false, KZB.N),
			new MakerNoteSignature(OlympusV1, 8, MakerNoteType.IFD_PREFIXED, false, KZB.B),
			new MakerNoteSignature(NikonV1, 8, MakerNoteType.IFD_PREFIXED, true, KZB.D),
			new MakerNoteSignature(Sanyo, 8, MakerNoteType.IFD_PREFIXED, true, KZB.H),
			new MakerNoteSignature(Epson, 8, MakerNoteType.IFD_PREFIXED, true, KZB.F),
			new MakerNoteSignature(Ricoh, 8, MakerNoteType.IFD_PREFIXED, true, KZB.G),
			new MakerNoteSignature(Panasonic, 12, MakerNoteType.IFD_PREFIXED, true, KZB.J),
			new MakerNoteSignature(NikonV2, 10, MakerNoteType.TIF_HEADER_PREFIXED, true, KZB.E),
			new MakerNoteSignature(Fujifilm, 8, MakerNoteType.IFD_PREFIXED_OFFSET_II, true, KZB.C),
			new MakerNoteSignature(Sigma, 10, MakerNoteType.IFD_PREFIXED, true, KZB.I),
			new MakerNoteSignature(Foveon, 10, MakerNoteType.IFD_PREFIXED, true, KZB.M),
			new MakerNoteSignature(Pentax, 6, MakerNoteType.IFD_PREFIXED, true, KZB.L),
			new MakerNoteSignature(Leica, 8, MakerNoteType.IFD_PREFIXED, true, KZB.K),
			new MakerNoteSignature(null, 0, MakerNoteType.IFD, true, KZB.A)
		};

		/// <summary>
		/// Compares each byte, cast to char, with the prefix. A prefix longer than the data is
		/// skipped rather than read past the end. If nothing matches, the plain IFD fallback is
		/// returned.
		/// </summary>
		public static MakerNoteSignature Find(byte[] data)
		{
			foreach (MakerNoteSignature item in All)
			{
				if ((item.Prefix != null) && (item.Prefix.Length <= data.Length))
				{
					bool matches = true;
					for (int i = 0; (i < item.Prefix.Length) && matches; i++)
					{
						if (item.Prefix[i] != (char)data[i])
						{
							matches = false;
						}
					}
					if (matches)
					{
						return item;
					}
				}
			}
			return All[All.Length - 1];
		}

	}

	#endregion
}
