/*
 * Reads and writes GIF images: it checks the signature, counts frames by walking the block stream,
 * decodes one frame's pixels and palette, and encodes a raster page back to GIF. Loading runs in
 * order: SetupPageInfo parses the header and the blocks up to the requested image and picks a
 * palette, ConstructPage builds the empty page, and ReadImageData fills it from where
 * SetupPageInfo left the stream. On load, extension blocks become a metadata tree. On Save and
 * ReplaceMetadata, that tree becomes block structs again, which the Write methods serialize.
 * GifPageInfo carries the parsed state between these steps.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;

namespace ImageGear.Formats
{
	/// <summary>
	/// Internal class
	/// </summary>
	internal class ImGearGIFDataHandler : ImGearDataHandlerBase
	{
		/// <summary>
		/// Fixed field lengths in bytes, plus the mask for the three low bits of a packed field
		/// that hold the color table size exponent.
		/// </summary>
		const byte SignatureLength = 3;
		const byte VersionLength = 3;
		const byte ApplicationIdLength = 8;
		const byte AuthenticationCodeLength = 3;
		const byte ColorTableSizeMask = 7;

		/// <summary>
		/// Bits in the image descriptor's packed byte: 0x80 marks a local color table and 0x40
		/// marks interlaced rows. ColorTableFlag is also the global table bit in the screen
		/// descriptor.
		/// </summary>
		const byte InterlaceFlag = 0x40;
		const byte ColorTableFlag = 0x80;

		/// <summary>
		/// Graphic control bits (bit 0 transparency, bit 1 user input) and the sort bits. SortFlag
		/// is read from the screen descriptor and ImageSortFlag from the image descriptor.
		/// </summary>
		const byte TransparencyFlag = 1;
		const byte UserInputFlag = 2;
		const byte SortFlag = 8;
		const byte ImageSortFlag = 32;
		/// <summary>
		/// Block introducers are single ASCII bytes. Every loop in this class that walks the
		/// top-level stream dispatches on them.
		/// </summary>
		const byte Trailer = (byte)';';
		const byte ImageSeparator = (byte)',';
		const byte ExtensionIntroducer = (byte)'!';
		const byte GraphicControlLabel = 0xf9;
		const byte PlainTextLabel = 0x01;
		const byte CommentLabel = 0xfe;
		const byte ApplicationLabel = 0xff;
		const byte GraphicControlBlockSize = 0x04;
		const byte PlainTextBlockSize = 12;
		const byte ApplicationBlockSize = 11;
		const byte BlockTerminator = 0x00;
		const string XmpApplicationId = "XMP Data";

		/// <summary>
		/// Tag numbers of the nodes in the GIF metadata tree. Loading creates nodes with these tags
		/// and saving looks the same tags up, so a tree read from a file can be written back.
		/// </summary>
		const int TagRoot = 5;
		const int TagVersionGroup = 16;
		const int TagSignature = 257;
		const int TagVersion = 258;
		const int TagScreenDescriptor = 32;
		const int TagScreenWidth = 513;
		const int TagScreenHeight = 514;
		const int TagBackgroundColorIndex = 515;
		const int TagAspectRatio = 516;
		const int TagGlobalColorTableGroup = 517;
		const int TagGlobalColorTableFlag = 518;
		const int TagColorResolution = 519;
		const int TagGlobalSortFlag = 520;
		const int TagGlobalColorTableSize = 521;
		const int TagGlobalColorTable = 48;
		const int TagImageDescriptor = 44;
		const int TagImageLeft = 705;
		const int TagImageTop = 706;
		const int TagImageWidth = 707;
		const int TagImageHeight = 708;
		const int TagImagePackedFields = 709;
		const int TagLocalColorTableFlag = 710;
		const int TagInterlaceFlag = 711;
		const int TagLocalSortFlag = 712;
		const int TagLocalColorTableSize = 713;
		const int TagLocalColorTable = 64;
		const int TagPlainText = 1;
		const int TagPlainTextLeft = 17;
		const int TagPlainTextTop = 18;
		const int TagPlainTextWidth = 19;
		const int TagPlainTextHeight = 20;
		const int TagPlainTextCellWidth = 21;
		const int TagPlainTextCellHeight = 22;
		const int TagPlainTextForegroundIndex = 23;
		const int TagPlainTextBackgroundIndex = 24;
		const int TagPlainTextData = 25;
		const int TagGraphicControl = 249;
		const int TagGraphicControlPackedFields = 3985;
		const int TagDisposalMethod = 3986;
		const int TagUserInput = 3987;
		const int TagTransparentFlag = 3988;
		const int TagDelayTime = 3989;
		const int TagTransparentIndex = 3990;
		const int TagComment = 254;
		const int TagApplication = 255;
		const int TagApplicationId = 4081;
		const int TagAuthenticationCode = 4082;
		const int TagApplicationData = 4083;
		const int TagXmp = 4084;
		const int TagExtensions = 4095;

		/// <summary>
		/// Logical screen descriptor as stored after the signature and version, together with the
		/// optional global color table.
		/// </summary>
		private struct ScreenDescriptor
		{
			public ushort Width;
			public ushort Height;
			/// <summary>
			/// Bit 7 is the global table flag, bits 4 to 6 hold the color resolution, bit 3 is the
			/// sort flag, and bits 0 to 2 hold the table size exponent.
			/// </summary>
			public byte PackedFields;
			public byte BackgroundColorIndex;
			public byte AspectRatio;
			/// <summary>
			/// Raw RGB triples, 3 * 2^(n+1) bytes, where n is the size exponent. Null when the
			/// table flag is clear.
			/// </summary>
			public byte[] GlobalColorTable;
		}

		/// <summary>
		/// Image descriptor that follows the ',' separator. Its packed byte uses the same size
		/// exponent layout as the screen descriptor.
		/// </summary>
		private struct ImageDescriptor
		{
			public ushort Left;
			public ushort Top;
			public ushort Width;
			public ushort Height;
			public byte PackedFields;
			public byte[] LocalColorTable;
		}

		/// <summary>
		/// Graphic control extension body. PackedFields holds the disposal method in bits 2 to 4,
		/// user input in bit 1 and transparency in bit 0.
		/// </summary>
		private struct GraphicControlBlock
		{
			public byte PackedFields;
			public ushort DelayTime;
			public byte TransparentIndex;
		}

		/// <summary>
		/// Plain text extension body: a 12-byte fixed part followed by text held in sub-blocks.
		/// </summary>
		private struct PlainTextBlock
		{
			public ushort Left;
			public ushort Top;
			public ushort Width;
			public ushort Height;
			public byte CellWidth;
			public byte CellHeight;
			public byte ForegroundIndex;
			public byte BackgroundIndex;
			public byte[] Text;
		}

		private struct CommentBlock
		{
			public byte[] Data;
		}

		/// <summary>
		/// Application extension: an 8-byte identifier, an authentication code and the concatenated
		/// sub-block data.
		/// </summary>
		private struct ApplicationBlock
		{
			public byte[] Identifier;
			public byte[] AuthenticationCode;
			public byte[] Data;
		}

		/// <summary>
		/// Per-page state shared between SetupPageInfo, ConstructPage and ReadImageData, so the
		/// same instance must be passed through all three calls.
		/// </summary>
		private class GifPageInfo : ImGearPageInfo
		{
			public byte[] Signature;
			public byte[] Version;
			public ScreenDescriptor Screen;
			public ImageDescriptor Image;
			/// <summary>
			/// Computed from the global table size bits in ReadHeader and replaced by the local
			/// table's size when the image descriptor has one. It sets the page bit depth and the
			/// palette length.
			/// </summary>
			public byte BitsPerPixel;
			public bool HasGraphicControl;
			public GraphicControlBlock GraphicControl;
			/// <summary>
			/// Holds the ParseXMP load option so that ReadImageData, which receives no load
			/// options, parses trailing application blocks the same way SetupPageInfo does.
			/// </summary>
			public bool ParseXmp = true;

			/// <summary>
			/// True only when a graphic control block was applied and its bit 0 is set. With the
			/// default struct, PackedFields is 0, so the result is false.
			/// </summary>
			public bool IsTransparent
			{
				get
				{
					return (this.GraphicControl.PackedFields & TransparencyFlag) > 0;
				}
			}

			/// <summary>
			/// Adds the signature and version bytes as string leaves under a version group node.
			/// </summary>
			public void AddVersionMetadata( ImGearMetadataTree parent )
			{
				ImGearMetadataTree versionTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagVersionGroup );
				parent.Children.Add( versionTree );

				versionTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagSignature, ByteArrayUtils.GetString( this.Signature.Length, this.Signature, 0 ), ImGearNativeDataTypes.CharString, true ) );
				versionTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagVersion, ByteArrayUtils.GetString( this.Version.Length, this.Version, 0 ), ImGearNativeDataTypes.CharString, true ) );
			}

			public void AddScreenMetadata( ImGearMetadataTree parent )
			{
				ImGearMetadataTree screenTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagScreenDescriptor );
				parent.Children.Add( screenTree );

				screenTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagScreenWidth, this.Screen.Width, ImGearNativeDataTypes.Short, true ) );
				screenTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagScreenHeight, this.Screen.Height, ImGearNativeDataTypes.Short, true ) );

				ImGearMetadataTree colorTableTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagGlobalColorTableGroup );
				screenTree.Children.Add( colorTableTree );

				bool flag = (this.Screen.PackedFields & ColorTableFlag) == ColorTableFlag;
				colorTableTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagGlobalColorTableFlag, flag, ImGearNativeDataTypes.Boolean, true ) );

				// Color resolution comes from bits 4 to 6. For example, packed 0xF7 gives (0xF7 >>
				// 4) & 7 = 7.
				byte value = (byte)(this.Screen.PackedFields >> 4 & 7);
				colorTableTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagColorResolution, value, ImGearNativeDataTypes.Byte, true ) );
				flag = (this.Screen.PackedFields & SortFlag) == SortFlag;
				colorTableTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagGlobalSortFlag, flag, ImGearNativeDataTypes.Boolean, true ) );
				value = (byte)(this.Screen.PackedFields & ColorTableSizeMask);
				colorTableTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagGlobalColorTableSize, value, ImGearNativeDataTypes.Byte, true ) );

				screenTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagBackgroundColorIndex, this.Screen.BackgroundColorIndex, ImGearNativeDataTypes.Byte, true ) );
				screenTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagAspectRatio, this.Screen.AspectRatio, ImGearNativeDataTypes.Byte, true ) );

				// The table is emitted as a sibling of the screen node, and only when the flag is
				// set and the bytes were actually read.
				if ((this.Screen.PackedFields & ColorTableFlag) == ColorTableFlag && this.Screen.GlobalColorTable != null)
				{
					parent.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagGlobalColorTable, this.Screen.GlobalColorTable, ImGearNativeDataTypes.ULong, true ) );
				}
			}

			/// <summary>
			/// Adds the descriptor fields and the unpacked image flags. The node is attached to
			/// this page's own Metadata tree, which SetupPageInfo also passes in as the argument.
			/// </summary>
			public void AddImageMetadata( ImGearMetadataTree parent )
			{
				ImGearMetadataTree imageTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagImageDescriptor );
				this.Metadata.Children.Add( imageTree );

				imageTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagImageLeft, this.Image.Left, ImGearNativeDataTypes.Short, true ) );
				imageTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagImageTop, this.Image.Top, ImGearNativeDataTypes.Short, true ) );
				imageTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagImageWidth, this.Image.Width, ImGearNativeDataTypes.Short, true ) );
				imageTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagImageHeight, this.Image.Height, ImGearNativeDataTypes.Short, true ) );

				ImGearMetadataTree packedTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagImagePackedFields );
				imageTree.Children.Add( packedTree );

				bool flag = (this.Image.PackedFields & ColorTableFlag) == ColorTableFlag;
				packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagLocalColorTableFlag, flag, ImGearNativeDataTypes.Boolean, true ) );
				flag = (this.Image.PackedFields & InterlaceFlag) == InterlaceFlag;
				packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagInterlaceFlag, flag, ImGearNativeDataTypes.Boolean, true ) );
				flag = (this.Image.PackedFields & ImageSortFlag) == ImageSortFlag;
				packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagLocalSortFlag, flag, ImGearNativeDataTypes.Boolean, true ) );
				byte value = (byte)(this.Image.PackedFields & ColorTableSizeMask);
				packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagLocalColorTableSize, value, ImGearNativeDataTypes.Byte, true ) );
			}

			public override ImGearCompressions Compression
			{
				get
				{
					return ImGearCompressions.GIF;
				}
			}
		}

		/// <summary>
		/// Document-level view used for page counting and document metadata. Load must run before
		/// BuildMetadata, because BuildMetadata reads the header that Load stores.
		/// </summary>
		private class GifDocumentInfo : ImGearDocumentInfo
		{
			private GifPageInfo header;

			public void Load( DataStream stream )
			{
				this.header = ImGearGIFDataHandler.ReadHeader( stream );
				this.FrameOffsets = this.ReadFrameOffsets( stream );
			}

			/// <summary>
			/// Scans the whole stream once and records, for each image, the position just after its
			/// ',' byte. Extensions are skipped by label, an unknown label raises an error, and any
			/// other byte is consumed and ignored. Running out of data gives a warning, and the
			/// offsets found so far are kept.
			/// </summary>
			private int[] ReadFrameOffsets( DataStream stream )
			{
				ArrayList offsets = new ArrayList();
				try
				{
					while (true)
					{
						byte blockType = stream.ReadByte();
						if (blockType == Trailer)
						{
							break;
						}
						if (blockType == ImageSeparator)
						{
							offsets.Add( (int)stream.Position );
							ImGearGIFDataHandler.SkipImageDescriptor( stream );
							// Skips the one-byte LZW minimum code size that sits between the
							// descriptor and the compressed sub-blocks.
							stream.Seek( 1L, StreamSeekOrigin.Current );
							ImGearGIFDataHandler.SkipSubBlocks( stream );
						}
						else if (blockType == ExtensionIntroducer)
						{
							byte label = stream.ReadByte();
							switch (label)
							{
								case PlainTextLabel:
								case GraphicControlLabel:
								case CommentLabel:
								case ApplicationLabel:
									break;
								default:
									ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2266 ), (int)label );
									break;
							}
							ImGearGIFDataHandler.SkipExtension( stream, label );
						}
					}
				}
				catch (EndOfStreamException)
				{
					ImGearWarning.Warn( ImGearErrorCodes.READ_UNEXPECTED_END, StringTable.Get( 33088 ) );
				}
				int[] result = new int[offsets.Count];
				for (int i = 0; i < offsets.Count; i++)
				{
					result[i] = (int)offsets[i];
				}
				return result;
			}

			/// <summary>
			/// Builds only the header part of the metadata, covering version and screen. Per-frame
			/// extensions are added later by SetupPageInfo and ReadImageData.
			/// </summary>
			public void BuildMetadata()
			{
				this.Metadata = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagRoot );
				this.header.AddVersionMetadata( this.Metadata );
				this.header.AddScreenMetadata( this.Metadata );
			}
		}

		/// <summary>
		/// Typed load and save options: Version (89 by default) controls the version string and
		/// whether extensions are written. Interlaced controls the row order on save.
		/// </summary>
		private class GifControlParameters : ControlParameters
		{
			public int Version;

			public bool Interlaced;
		}

		/// <summary>
		/// Extension blocks collected for saving. BeforeImage is written ahead of the image
		/// descriptor and AfterImage after the image data.
		/// </summary>
		private class GifExtensionBlocks
		{
			public ScreenDescriptor Screen;

			public ImageDescriptor Image;

			public ArrayList BeforeImage = new ArrayList();

			public ArrayList AfterImage = new ArrayList();
		}

		public ImGearGIFDataHandler()
		{
			this.InitializeProperties();
			this.InitializeControlParameters();
		}

		/// <summary>
		/// Fallback palette for 5 to 8 bits per pixel when the file has no color table: 256 RGB
		/// triples, 768 bytes.
		/// </summary>
		private static byte[] Generic256Palette = new byte[]
		{
			0, 0, 0, 85, 0, 0, 170, 0, 0, 255, 0, 0,
			0, 36, 0, 85, 36, 0, 170, 36, 0, 255, 36, 0,
			0, 73, 0, 85, 73, 0, 170, 73, 0, 255, 73, 0,
			0, 109, 0, 85, 109, 0, 170, 109, 0, 255, 109, 0,
			0, 146, 0, 85, 146, 0, 170, 146, 0, 255, 146, 0,
			0, 182, 0, 85, 182, 0, 170, 182, 0, 255, 182, 0,
			0, 219, 0, 85, 219, 0, 170, 219, 0, 255, 219, 0,
			0, 255, 0, 85, 255, 0, 170, 255, 0, 255, 255, 0,
			0, 0, 36, 85, 0, 36, 170, 0, 36, 255, 0, 36,
			0, 36, 36, 85, 36, 36, 170, 36, 36, 255, 36, 36,
			0, 73, 36, 85, 73, 36, 170, 73, 36, 255, 73, 36,
			0, 109, 36, 85, 109, 36, 170, 109, 36, 255, 109, 36,
			0, 146, 36, 85, 146, 36, 170, 146, 36, 255, 146, 36,
			0, 182, 36, 85, 182, 36, 170, 182, 36, 255, 182, 36,
			0, 219, 36, 85, 219, 36, 170, 219, 36, 255, 219, 36,
			0, 255, 36, 85, 255, 36, 170, 255, 36, 255, 255, 36,
			0, 0, 73, 85, 0, 73, 170, 0, 73, 255, 0, 73,
			0, 36, 73, 85, 36, 73, 170, 36, 73, 255, 36, 73,
			0, 73, 73, 85, 73, 73, 170, 73, 73, 255, 73, 73,
			0, 109, 73, 85, 109, 73, 170, 109, 73, 255, 109, 73,
			0, 146, 73, 85, 146, 73, 170, 146, 73, 255, 146, 73,
			0, 182, 73, 85, 182, 73, 170, 182, 73, 255, 182, 73,
			0, 219, 73, 85, 219, 73, 170, 219, 73, 255, 219, 73,
			0, 255, 73, 85, 255, 73, 170, 255, 73, 255, 255, 73,
			0, 0, 109, 85, 0, 109, 170, 0, 109, 255, 0, 109,
			0, 36, 109, 85, 36, 109, 170, 36, 109, 255, 36, 109,
			0, 73, 109, 85, 73, 109, 170, 73, 109, 255, 73, 109,
			0, 109, 109, 85, 109, 109, 170, 109, 109, 255, 109, 109,
			0, 146, 109, 85, 146, 109, 170, 146, 109, 255, 146, 109,
			0, 182, 109, 85, 182, 109, 170, 182, 109, 255, 182, 109,
			0, 219, 109, 85, 219, 109, 170, 219, 109, 255, 219, 109,
			0, 255, 109, 85, 255, 109, 170, 255, 109, 255, 255, 109,
			0, 0, 146, 85, 0, 146, 170, 0, 146, 255, 0, 146,
			0, 36, 146, 85, 36, 146, 170, 36, 146, 255, 36, 146,
			0, 73, 146, 85, 73, 146, 170, 73, 146, 255, 73, 146,
			0, 109, 146, 85, 109, 146, 170, 109, 146, 255, 109, 146,
			0, 146, 146, 85, 146, 146, 170, 146, 146, 255, 146, 146,
			0, 182, 146, 85, 182, 146, 170, 182, 146, 255, 182, 146,
			0, 219, 146, 85, 219, 146, 170, 219, 146, 255, 219, 146,
			0, 255, 146, 85, 255, 146, 170, 255, 146, 255, 255, 146,
			0, 0, 182, 85, 0, 182, 170, 0, 182, 255, 0, 182,
			0, 36, 182, 85, 36, 182, 170, 36, 182, 255, 36, 182,
			0, 73, 182, 85, 73, 182, 170, 73, 182, 255, 73, 182,
			0, 109, 182, 85, 109, 182, 170, 109, 182, 255, 109, 182,
			0, 146, 182, 85, 146, 182, 170, 146, 182, 255, 146, 182,
			0, 182, 182, 85, 182, 182, 170, 182, 182, 255, 182, 182,
			0, 219, 182, 85, 219, 182, 170, 219, 182, 255, 219, 182,
			0, 255, 182, 85, 255, 182, 170, 255, 182, 255, 255, 182,
			0, 0, 219, 85, 0, 219, 170, 0, 219, 255, 0, 219,
			0, 36, 219, 85, 36, 219, 170, 36, 219, 255, 36, 219,
			0, 73, 219, 85, 73, 219, 170, 73, 219, 255, 73, 219,
			0, 109, 219, 85, 109, 219, 170, 109, 219, 255, 109, 219,
			0, 146, 219, 85, 146, 219, 170, 146, 219, 255, 146, 219,
			0, 182, 219, 85, 182, 219, 170, 182, 219, 255, 182, 219,
			0, 219, 219, 85, 219, 219, 170, 219, 219, 255, 219, 219,
			0, 255, 219, 85, 255, 219, 170, 255, 219, 255, 255, 219,
			0, 0, 255, 85, 0, 255, 170, 0, 255, 255, 0, 255,
			0, 36, 255, 85, 36, 255, 170, 36, 255, 255, 36, 255,
			0, 73, 255, 85, 73, 255, 170, 73, 255, 255, 73, 255,
			0, 109, 255, 85, 109, 255, 170, 109, 255, 255, 109, 255,
			0, 146, 255, 85, 146, 255, 170, 146, 255, 255, 146, 255,
			0, 182, 255, 85, 182, 255, 170, 182, 255, 255, 182, 255,
			0, 219, 255, 85, 219, 255, 170, 219, 255, 255, 219, 255,
			0, 255, 255, 85, 255, 255, 170, 255, 255, 255, 255, 255
		};

		/// <summary>
		/// Fallback palette for 2 to 4 bits per pixel: 16 RGB triples. The copy loop in
		/// SetupPageInfo takes only as many entries as the bit depth allows.
		/// </summary>
		private static byte[] Ega16Palette = new byte[]
		{
			0, 0, 0, 128, 0, 0, 0, 128, 0, 128, 128, 0,
			0, 0, 128, 128, 0, 128, 0, 128, 128, 128, 128, 128,
			0, 0, 0, 255, 0, 0, 0, 255, 0, 255, 255, 0,
			0, 0, 255, 255, 0, 255, 0, 255, 255, 255, 255, 255
		};

		/// <summary>
		/// Fallback palette for 1 bit per pixel: two RGB triples.
		/// </summary>
		private static byte[] BlackWhitePalette = new byte[] { 0, 0, 0, 255, 255, 255 };

		/// <summary>
		/// Accepts only the six bytes "GIF87a" or "GIF89a". It reads those bytes from the current
		/// position and also switches the stream to little-endian, which every multi-byte GIF field
		/// uses.
		/// </summary>
		public override bool CanLoad( DataStream stream )
		{
			bool result = false;
			stream.ByteOrder = ByteOrder.LittleEndian;
			if (stream.HasBytes( 6L ))
			{
				byte[] header = stream.ReadBytes( 6 );
				if (header[0] == (byte)'G' && header[1] == (byte)'I' && header[2] == (byte)'F' && header[3] == (byte)'8' && (header[4] == (byte)'7' || header[4] == (byte)'9') && header[5] == (byte)'a')
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Walks all blocks with GifDocumentInfo to count frames, then seeks back to the starting
		/// position so the caller's stream is left where it was.
		/// </summary>
		public override int GetPageCount( DataStream stream, ControlParameters parameters )
		{
			stream.ByteOrder = ByteOrder.LittleEndian;
			long position = stream.Position;
			GifDocumentInfo info = new GifDocumentInfo();
			info.Load( stream );
			int pageCount = info.PageCount;
			stream.Seek( position, StreamSeekOrigin.Begin );
			return pageCount;
		}

		/// <summary>
		/// Bytes needed for one row, rounded up to a whole byte. For example, width 10 at depth 1
		/// gives (10 + 7) &amp; -8 = 16 bits, and 16 &gt;&gt; 3 = 2 bytes. The + binds tighter than
		/// &amp;.
		/// </summary>
		private static int GetLineLength( int width, int bitDepth )
		{
			return (width * bitDepth + 7 & -8) >> 3;
		}

		private void InitializeProperties()
		{
			this.Format = ImGearFormats.GIF;
			this.Abbreviation = StringTable.Get( 2138 );
			this.Description = StringTable.Get( 2145 );
			this.Extensions = StringTable.Get( 2200 );
			this.MimeType = StringTable.Get( 2211 );
		}

		/// <summary>
		/// Registers the two load parameters with their defaults, 89 and false.
		/// GetLoadControlParameters reads them back by the same names, so the order and names must
		/// match.
		/// </summary>
		private void InitializeControlParameters()
		{
			this.LoadParameters.Add( new ImGearControlParameter( StringTable.Get( 2230 ), 89 ) );
			this.LoadParameters.Add( new ImGearControlParameter( StringTable.Get( 2245 ), false ) );
		}

		public override ControlParameters GetLoadControlParameters()
		{
			return new GifControlParameters
			{
				Version = (int)this.LoadParameters.GetByName( StringTable.Get( 2230 ) ).Value,
				Interlaced = (bool)this.LoadParameters.GetByName( StringTable.Get( 2245 ) ).Value
			};
		}

		/// <summary>
		/// Creates a palette-based page sized from the image descriptor, not the logical screen,
		/// with zero resolution per inch. Transparency is applied only when the transparent index
		/// lies inside the palette. For example, index 5 with a 2-entry palette is ignored.
		/// </summary>
		public override ImGearRasterPage ConstructPage( ImGearPageInfo pageInfo )
		{
			GifPageInfo gifInfo = (GifPageInfo)pageInfo;
			ImGearColorSpace colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.PALETTE );
			ImGearResolution resolution = default(ImGearResolution);
			int[] bitDepths = new int[]
			{
				gifInfo.BitsPerPixel
			};
			ImGearRasterPage page = new ImGearRasterPage( gifInfo.Image.Width, gifInfo.Image.Height, colorSpace, bitDepths, true );
			resolution.Units = ImGearResolutionUnits.INCH;
			resolution.XNumerator = resolution.YNumerator = 0;
			resolution.XDenominator = resolution.YDenominator = 1;
			if (gifInfo.Palette != null)
			{
				if (gifInfo.IsTransparent && gifInfo.GraphicControl.TransparentIndex < gifInfo.Palette.Length)
				{
					page.Transparency = new ImGearTransparency( gifInfo.Palette[gifInfo.GraphicControl.TransparentIndex].Red, gifInfo.Palette[gifInfo.GraphicControl.TransparentIndex].Green, gifInfo.Palette[gifInfo.GraphicControl.TransparentIndex].Blue );
				}
			}
			page.DIB.ImageResolution = resolution;
			page.Metadata.Child = gifInfo.Metadata;
			return page;
		}

		/// <summary>
		/// Reads the header from the start of the stream, then walks blocks while counting images
		/// until it reaches the requested frame. It collects only the extensions that appear after
		/// the previous image and before the target one. On success, the stream is left just after
		/// the image descriptor and local table, where ReadImageData expects the LZW code size
		/// byte.
		/// </summary>
		public override ImGearPageInfo SetupPageInfo( DataStream stream, int frame, bool readMetadata, ControlParameters loadParameters, SavingControlParameters saveParameters, ImGearLoadOptions loadOptions )
		{
			stream.ByteOrder = ByteOrder.LittleEndian;
			stream.Seek( 0L, StreamSeekOrigin.Begin );
			GifPageInfo pageInfo = ReadHeader( stream );
			pageInfo.ParseXmp = loadOptions.ParseXMP;
			GifControlParameters parameters = (GifControlParameters)loadParameters;
			if (readMetadata)
			{
				// Without metadata, Metadata stays null, and ReadImageData uses that null to skip
				// reading trailing extensions.
				pageInfo.Metadata = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagRoot );
			}
			pageInfo.HasGraphicControl = false;
			ArrayList extensions = new ArrayList();
			bool found = false;
			uint frameIndex = 0u;
			while (!found)
			{
				byte blockType = stream.ReadByte();
				if (blockType == Trailer)
				{
					break;
				}
				if (blockType == ImageSeparator)
				{
					// The post-increment compares the count before this image. Frame 0 therefore
					// matches the first ',' seen, and frameIndex becomes 1 afterwards.
					if (frameIndex++ == frame)
					{
						found = true;
					}
					else
					{
						SkipImageDescriptor( stream );
						// Skips the LZW code size byte before the data sub-blocks of an image that
						// is not wanted.
						stream.Seek( 1L, StreamSeekOrigin.Current );
						SkipSubBlocks( stream );
					}
				}
				else if (blockType == ExtensionIntroducer)
				{
					byte label = stream.ReadByte();
					switch (label)
					{
						case PlainTextLabel:
						case GraphicControlLabel:
						case CommentLabel:
						case ApplicationLabel:
							break;
						default:
							ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2266 ), (int)label );
							break;
					}
					// Extensions between image frame-1 and image frame belong to the requested
					// frame. All others are skipped without being parsed.
					if (frameIndex == frame)
					{
						this.ReadExtension( stream, pageInfo.Metadata, extensions, label, readMetadata, loadOptions.ParseXMP );
					}
					else
					{
						SkipExtension( stream, label );
					}
				}
				else
				{
					// Any byte other than ';', ',' or '!' at block level is treated as invalid
					// data.
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2307 ), (int)blockType );
				}
			}
			if (found)
			{
				ReadImageDescriptor( stream, pageInfo );
				if (readMetadata)
				{
					pageInfo.AddImageMetadata( pageInfo.Metadata );
					if ((pageInfo.Image.PackedFields & ColorTableFlag) == ColorTableFlag && pageInfo.Image.LocalColorTable != null)
					{
						pageInfo.Metadata.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagLocalColorTable, pageInfo.Image.LocalColorTable, ImGearNativeDataTypes.ULong, true ) );
					}
				}
				// Palette choice: the local table wins, then the global table, and otherwise a
				// built-in palette picked by BitsPerPixel. Depths outside 1 to 8 leave the palette
				// null, so no Palette is set.
				byte[] palette = null;
				if ((pageInfo.Image.PackedFields & ColorTableFlag) == ColorTableFlag)
				{
					palette = pageInfo.Image.LocalColorTable;
				}
				else if ((pageInfo.Screen.PackedFields & ColorTableFlag) == ColorTableFlag)
				{
					palette = pageInfo.Screen.GlobalColorTable;
				}
				else
				{
					switch (pageInfo.BitsPerPixel)
					{
						case 1:
							palette = BlackWhitePalette;
							break;
						case 2:
						case 3:
						case 4:
							palette = Ega16Palette;
							break;
						case 5:
						case 6:
						case 7:
						case 8:
							palette = Generic256Palette;
							break;
					}
				}
				// Only the first graphic control block collected for this frame is used for
				// transparency. Later ones are ignored.
				foreach (object block in extensions)
				{
					if (block is GraphicControlBlock)
					{
						pageInfo.HasGraphicControl = true;
						pageInfo.GraphicControl = (GraphicControlBlock)block;
						break;
					}
				}
				if (palette != null)
				{
					int colorCount = PaletteUtils.GetColorCount( pageInfo.BitsPerPixel );
					pageInfo.Palette = new ImGearRGBQuad[colorCount];
					// Copies triples until colorCount entries are filled or the source runs out.
					// Any remaining entries keep their default values.
					for (int i = 0; i < colorCount && i * 3 + 2 < palette.Length; i++)
					{
						int index = i * 3;
						pageInfo.Palette[i].Red = palette[index];
						pageInfo.Palette[i].Green = palette[index + 1];
						pageInfo.Palette[i].Blue = palette[index + 2];
					}
				}
			}
			else
			{
				// Reached when the trailer comes before the requested frame, that is, when the
				// file has frame or fewer images.
				ImGearException.ThrowError( ImGearErrorCodes.LOAD_NO_DATA );
			}
			return pageInfo;
		}

		/// <summary>
		/// Convenience overload that uses default load options, so ParseXmp takes the default value
		/// of ImGearLoadOptions.
		/// </summary>
		public override ImGearPageInfo SetupPageInfo( DataStream stream, int frame, bool readMetadata, ControlParameters loadParameters )
		{
			return this.SetupPageInfo( stream, frame, readMetadata, loadParameters, null, new ImGearLoadOptions() );
		}

		/// <summary>
		/// Copies a sub-block chain byte for byte, including every size byte and the zero
		/// terminator, so the target keeps the original framing.
		/// </summary>
		private void CopySubBlocks( DataStream source, DataStream target )
		{
			byte blockSize = source.ReadByte();
			target.Write( blockSize );
			while (blockSize != 0)
			{
				byte[] data = source.ReadBytes( blockSize );
				ByteArrayUtils.GetString( data );
				target.Write( data );
				blockSize = source.ReadByte();
				target.Write( blockSize );
			}
		}

		/// <summary>
		/// Copies one image verbatim: 8 bytes of position and size, the packed byte, the local
		/// table if flagged, the LZW code size byte and the data sub-blocks. For example, packed
		/// 0x85 has exponent 5, so the table is 3 * 2^6 = 192 bytes.
		/// </summary>
		private void CopyImage( DataStream source, DataStream target )
		{
			target.Write( source.ReadBytes( 8 ) );
			byte packedFields = source.ReadByte();
			target.Write( packedFields );
			if ((packedFields & ColorTableFlag) == ColorTableFlag)
			{
				long tableSize = 3 * (1 << ((packedFields & ColorTableSizeMask) + 1));
				target.Write( source.ReadBytes( (int)tableSize ) );
			}
			target.Write( source.ReadByte() );
			this.CopySubBlocks( source, target );
		}

		/// <summary>
		/// Copies the label and then treats the body as sub-blocks. This works for all four labels
		/// because each one's fixed part starts with its own size byte.
		/// </summary>
		private void CopyExtension( DataStream source, DataStream target )
		{
			byte label = source.ReadByte();
			target.Write( label );
			switch (label)
			{
				case PlainTextLabel:
				case GraphicControlLabel:
				case CommentLabel:
				case ApplicationLabel:
					this.CopySubBlocks( source, target );
					return;
			}
			ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2266 ), (int)label );
		}

		/// <summary>
		/// Rewrites a GIF into target with the extensions around one frame replaced by blocks built
		/// from metadata. The header and all image data are copied unchanged. On early end of data
		/// it only warns, leaving target holding what was written so far.
		/// </summary>
		public override void ReplaceMetadata( DataStream source, DataStream target, ImGearMetadataHead metadata, int frame )
		{
			long startPosition = target.Position;
			source.ByteOrder = ByteOrder.LittleEndian;
			target.ByteOrder = ByteOrder.LittleEndian;
			try
			{
				GifPageInfo header = ReadHeader( source );
				this.WriteHeader( target, header );
				int frameIndex = -1;
				byte blockType = source.ReadByte();
				target.Write( blockType );
				// While selected is true, source extensions are dropped. For frame 0 this covers
				// the extensions before the first image. For any selected frame it also covers the
				// extensions after it, up to the next image.
				bool selected = frame == 0;
				while (blockType != Trailer)
				{
					switch (blockType)
					{
						case ExtensionIntroducer:
							if (!selected)
							{
								this.CopyExtension( source, target );
							}
							else
							{
								SkipExtension( source, source.ReadByte() );
								// Steps back over the '!' already written to target, so the next
								// write overwrites it and the dropped extension leaves no trace.
								target.Seek( -1L, StreamSeekOrigin.Current );
							}
							break;
						case ImageSeparator:
							++frameIndex;
							selected = frameIndex == frame || (frame == 0 && frameIndex == -1);
							if (selected)
							{
								ArrayList beforeImage = new ArrayList();
								ArrayList afterImage = new ArrayList();
								this.CollectExtensionBlocks( metadata, beforeImage, afterImage );
								// Steps back over the ',' just written so the new extensions go
								// ahead of the image. The separator is then written again.
								target.Seek( -1L, StreamSeekOrigin.Current );
								this.WriteExtensions( target, beforeImage );
								target.Write( blockType );
								this.CopyImage( source, target );
								this.WriteExtensions( target, afterImage );
							}
							else
							{
								this.CopyImage( source, target );
							}
							break;
					}
					blockType = source.ReadByte();
					target.Write( blockType );
				}
				// frameIndex ends as the index of the last image. A larger requested frame means
				// the frame was missing, so target is rewound and an error is raised.
				if (frame > frameIndex)
				{
					target.Seek( startPosition, StreamSeekOrigin.Begin );
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_NO_DATA );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2358 ) );
			}
		}

		/// <summary>
		/// Writes one page as a GIF frame. When frame &gt; 0 and the stream already holds a GIF
		/// with images, the new image replaces the old trailer and no header is written. Otherwise
		/// a new header with a global palette from formatInfo is written. Extensions are written
		/// only when Version is 89.
		/// </summary>
		public override void Save( ImGearRasterPage page, DataStream stream, int frame, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, ControlParameters parameters )
		{
			using (ImGearFormatInfo formatInfo = this.PrepareSaving( page, parameters, compression, saveOptions, true ))
			{
				if (formatInfo == null)
				{
					ImGearException.ThrowError( ImGearErrorCodes.CORE_COMPRESSIONNOTSUPPORTED, StringTable.Get( 1434 ), (int)ImGearFormats.GIF, (int)compression );
				}
				GifControlParameters gifParameters = (GifControlParameters)parameters;
				stream.ByteOrder = ByteOrder.LittleEndian;
				GifPageInfo pageInfo;
				bool appending = false;
				if (frame > 0)
				{
					pageInfo = ReadHeader( stream );
					if (pageInfo.Signature[0] == (byte)'G' && pageInfo.Signature[1] == (byte)'I' && pageInfo.Signature[2] == (byte)'F' && pageInfo.Version[0] == (byte)'8' && (pageInfo.Version[1] == (byte)'7' || pageInfo.Version[1] == (byte)'9') && pageInfo.Version[2] == (byte)'a')
					{
						stream.Seek( 0L, StreamSeekOrigin.Begin );
						if (this.CountFrames( stream ) > 0)
						{
							appending = true;
							// CountFrames stops just after reading the ';' trailer. Stepping back
							// one byte puts the new image where the trailer was.
							stream.Seek( -1L, StreamSeekOrigin.Current );
						}
					}
				}
				else
				{
					pageInfo = new GifPageInfo();
				}
				GifExtensionBlocks blocks = this.CollectExtensionBlocks( page, formatInfo );
				if (!appending)
				{
					pageInfo.Signature = ByteArrayUtils.GetBytes( StringTable.Get( 2138 ) );
					// Version 87 picks one version string, and any other value picks the other
					// one.
					if (gifParameters.Version == 87)
					{
						pageInfo.Version = ByteArrayUtils.GetBytes( StringTable.Get( 2447 ) );
					}
					else
					{
						pageInfo.Version = ByteArrayUtils.GetBytes( StringTable.Get( 2454 ) );
					}
					pageInfo.Screen.Width = (ushort)page.DIB.Width;
					pageInfo.Screen.Height = (ushort)page.DIB.Height;
					pageInfo.Screen.BackgroundColorIndex = 0;
					pageInfo.Screen.AspectRatio = 0;
					// Encodes the bit depth as the size exponent with the global table flag set.
					// For example, 8 bits gives 7 | 0x80 = 0x87, which ReadHeader reads back as a
					// 3 * 2^8 = 768-byte table.
					pageInfo.Screen.PackedFields = (byte)(formatInfo.BitsPerPixel[0] - 1 | ColorTableFlag);
					ImGearRGBQuad[] palette = formatInfo.Palette.Entries;
					pageInfo.Screen.GlobalColorTable = new byte[palette.Length * 3];
					for (int i = 0; i < palette.Length; i++)
					{
						int index = i * 3;
						pageInfo.Screen.GlobalColorTable[index] = palette[i].Red;
						pageInfo.Screen.GlobalColorTable[index + 1] = palette[i].Green;
						pageInfo.Screen.GlobalColorTable[index + 2] = palette[i].Blue;
					}
					this.WriteHeader( stream, pageInfo );
				}
				if (gifParameters.Version == 89)
				{
					this.WriteExtensions( stream, blocks.BeforeImage );
				}
				pageInfo.Image.Left = 0;
				pageInfo.Image.Top = 0;
				pageInfo.Image.Width = (ushort)page.DIB.Width;
				pageInfo.Image.Height = (ushort)page.DIB.Height;
				if (gifParameters.Interlaced)
				{
					// Without interlacing, PackedFields keeps whatever value pageInfo already had.
					// When appending, that is the value ReadHeader left, which is 0 because
					// ReadHeader does not set Image.
					pageInfo.Image.PackedFields = InterlaceFlag;
				}
				this.WriteImageDescriptor( stream, pageInfo.Image );
				this.WriteImageData( page, stream, pageInfo, formatInfo );
				if (gifParameters.Version == 89)
				{
					this.WriteExtensions( stream, blocks.AfterImage );
				}
				stream.Write( Trailer );
			}
		}

		/// <summary>
		/// Gathers all rows into one byte-per-pixel buffer in file order, LZW-encodes it, and
		/// writes it as sub-blocks of at most 255 bytes, followed by a zero terminator.
		/// </summary>
		private void WriteImageData( ImGearRasterPage page, DataStream stream, GifPageInfo pageInfo, ImGearFormatInfo formatInfo )
		{
			ImGearDIB dib = page.DIB;
			int bitsPerPixel = formatInfo.BitsPerPixel[0];
			GifEncoder encoder = new GifEncoder( bitsPerPixel, true );
			DataStream compressed = DataStream.CreateMemoryStream();
			bool interlaced = (pageInfo.Image.PackedFields & InterlaceFlag) == InterlaceFlag;
			int lineLength = GetLineLength( dib.Width, 1 );
			byte[] line = new byte[lineLength];
			byte[] pixels = new byte[dib.Width * dib.Height];
			int pass = 0;
			// Interlace order starts at row 0 in steps of 8, then row 4 in steps of 8, row 2 in
			// steps of 4, and row 1 in steps of 2. For height 10 the rows are 0, 8, 4, 2, 6, 1, 3,
			// 5, 7, 9. The while loop cascades through passes when a pass starts past the last
			// row.
			int row = -8;
			int step = 8;
			for (int i = 0; i < dib.Height; i++)
			{
				int offset = dib.Width * i;
				if (interlaced)
				{
					row += step;
					while (row >= dib.Height)
					{
						switch (++pass)
						{
							case 1:
								row = 4;
								step = 8;
								break;
							case 2:
								row = 2;
								step = 4;
								break;
							case 3:
								row = 1;
								step = 2;
								break;
						}
					}
				}
				else
				{
					row = i;
				}
				ImGearArrayRef raster = formatInfo.GetRaster( dib, row, formatInfo );
				// A 1-bit DIB stores packed bits in ints, so the row is converted to bytes and
				// then expanded to one byte per pixel before encoding.
				if (dib.BitDepth == 1)
				{
					BitUtils.IntsToBytes( (int[])raster.Content, line, 0, lineLength );
					BitUtils.ExpandBits( line, 0, pixels, offset, dib.Width );
				}
				else
				{
					Array.Copy( (byte[])raster.Content, raster.Offset, pixels, offset, dib.Width );
				}
			}
			encoder.Encode( pixels, compressed );
			// The minimum code size is never below 2, which is why 1-bit images are written with
			// code size 2.
			byte codeSize = (byte)((bitsPerPixel == 1) ? 2 : bitsPerPixel);
			stream.Write( codeSize );
			int remaining = (int)compressed.Position;
			byte blockSize = byte.MaxValue;
			compressed.Seek( 0L, StreamSeekOrigin.Begin );
			// For example, 600 compressed bytes are written as blocks of 255, 255 and 90.
			// blockSize stays at 255 until fewer than 255 bytes remain.
			while (remaining != 0)
			{
				if (remaining < 255)
				{
					blockSize = (byte)remaining;
				}
				stream.Write( blockSize );
				byte[] buffer = compressed.ReadBytes( blockSize );
				stream.Write( buffer, 0, blockSize );
				remaining -= blockSize;
			}
			stream.Write( BlockTerminator );
		}

		/// <summary>
		/// Expects the stream positioned at the LZW code size byte, as SetupPageInfo leaves it. It
		/// concatenates the data sub-blocks, decodes them, and then stores pixels row by row,
		/// de-interlacing when the descriptor says so. A truncated chain only warns, and decoding
		/// proceeds with what was read.
		/// </summary>
		public override void ReadImageData( ImGearRasterPage page, DataStream stream, ImGearPageInfo pageInfo )
		{
			ImGearDIB dib = page.DIB;
			GifPageInfo gifInfo = (GifPageInfo)pageInfo;
			GifDecoder decoder = new GifDecoder( stream.ReadByte(), true );
			DataStream compressed = DataStream.CreateMemoryStream();
			try
			{
				for (byte blockSize = stream.ReadByte(); blockSize != 0; blockSize = stream.ReadByte())
				{
					compressed.Write( stream.ReadBytes( blockSize ) );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.READ_UNEXPECTED_END, StringTable.Get( 2461 ) );
			}
			compressed.Seek( 0L, StreamSeekOrigin.Begin );
			byte[] pixels = decoder.Decode( compressed, 0u );
			bool interlaced = (gifInfo.Image.PackedFields & InterlaceFlag) == InterlaceFlag;
			int lineLength = GetLineLength( dib.Width, 1 );
			byte[] line = new byte[lineLength];
			int[] packedLine = BitUtils.CreateIntRow( dib.Width );
			int pass = 0;
			int row = -8;
			int step = 8;
			for (int i = 0; i < dib.Height; i++)
			{
				// offset walks the decoded buffer in file order, while row is the destination row,
				// which differs from i only for interlaced images.
				int offset = dib.Width * i;
				if (interlaced)
				{
					row += step;
					while (row >= dib.Height)
					{
						switch (++pass)
						{
							case 1:
								row = 4;
								step = 8;
								break;
							case 2:
								row = 2;
								step = 4;
								break;
							case 3:
								row = 1;
								step = 2;
								break;
						}
					}
				}
				else
				{
					row = i;
				}
				if (dib.BitDepth == 1)
				{
					MonoDIB monoDib = (MonoDIB)page.DIB;
					// A 1-bit row needs a full width of decoded pixels. If fewer remain, loading
					// stops and the remaining rows stay as allocated.
					if (pixels.Length - offset < dib.Width)
					{
						ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_IMAGE_DATA, StringTable.Get( 2572 ) );
						break;
					}
					BitUtils.PackPixels( pixels, offset, line, lineLength, dib.Width );
					BitUtils.BytesToInts( line, 0, packedLine, dib.Width );
					monoDib.DataBits[row] = BitUtils.CopyInts( packedLine );
				}
				else
				{
					ImGearArrayRef raster = dib.GetRaster( row );
					// Other depths accept a partial last row, copying min(width, remaining) pixels
					// before stopping at the next row.
					if (pixels.Length - offset > 0)
					{
						Array.Copy( pixels, offset, (byte[])raster.Content, raster.Offset, Math.Min( dib.Width, pixels.Length - offset ) );
					}
					else
					{
						ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_IMAGE_DATA, StringTable.Get( 2572 ) );
						break;
					}
				}
			}
			// With metadata requested, extensions directly after the image are parsed into a
			// separate Extensions node. Save and ReplaceMetadata write that node's children after
			// the image again.
			if (gifInfo.Metadata != null)
			{
				ArrayList extensions = new ArrayList();
				ImGearMetadataTree extensionsTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagExtensions );
				try
				{
					while (true)
					{
						byte blockType = stream.ReadByte();
						// Stops at the first byte that is not '!'. That byte has been consumed,
						// which is harmless because nothing reads the stream after this loop.
						if (blockType == Trailer || blockType == ImageSeparator || blockType != ExtensionIntroducer)
						{
							break;
						}
						byte label = stream.ReadByte();
						switch (label)
						{
							case PlainTextLabel:
							case GraphicControlLabel:
							case CommentLabel:
							case ApplicationLabel:
								break;
							default:
								ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2266 ), (int)label );
								break;
						}
						this.ReadExtension( stream, extensionsTree, extensions, label, true, gifInfo.ParseXmp );
					}
				}
				catch (EndOfStreamException)
				{
					ImGearWarning.Warn( ImGearErrorCodes.LOAD_INVALID_DATA, StringTable.Get( 2639 ) );
				}
				if (extensionsTree.Children.Count > 0)
				{
					gifInfo.Metadata.Children.Add( extensionsTree );
				}
			}
		}

		/// <summary>
		/// Reads the 6-byte signature and version and the 7-byte screen descriptor, then the global
		/// table if it is flagged. BitsPerPixel is derived from the size bits even when no table
		/// follows. Every caller sets little-endian order first.
		/// </summary>
		private static GifPageInfo ReadHeader( DataStream stream )
		{
			GifPageInfo result = new GifPageInfo();
			result.Signature = stream.ReadBytes( SignatureLength );
			result.Version = stream.ReadBytes( VersionLength );
			result.Screen.Width = (ushort)stream.ReadInt16();
			result.Screen.Height = (ushort)stream.ReadInt16();
			result.Screen.PackedFields = stream.ReadByte();
			result.Screen.BackgroundColorIndex = stream.ReadByte();
			result.Screen.AspectRatio = stream.ReadByte();
			result.BitsPerPixel = (byte)((result.Screen.PackedFields & ColorTableSizeMask) + 1);
			if ((result.Screen.PackedFields & ColorTableFlag) == ColorTableFlag)
			{
				if (result.BitsPerPixel == 0)
				{
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_WRONG_BITSPERPIXEL, StringTable.Get( 2740 ), (int)result.BitsPerPixel );
				}
				// For example, exponent bits 7 give BitsPerPixel 8 and a table of 3 * 256 = 768
				// bytes.
				int tableSize = 3 * (1 << result.BitsPerPixel);
				result.Screen.GlobalColorTable = stream.ReadBytes( tableSize );
			}
			return result;
		}

		/// <summary>
		/// Assumes the ',' has already been read. Skips the 8 bytes of position and size, then the
		/// local table if the packed byte flags one.
		/// </summary>
		private static void SkipImageDescriptor( DataStream stream )
		{
			stream.Seek( 8L, StreamSeekOrigin.Current );
			byte packedFields = stream.ReadByte();
			if ((packedFields & ColorTableFlag) == ColorTableFlag)
			{
				long tableSize = 3 * (1 << ((packedFields & ColorTableSizeMask) + 1));
				stream.Seek( tableSize, StreamSeekOrigin.Current );
			}
		}

		/// <summary>
		/// Follows the size bytes until the zero terminator, which is consumed as well.
		/// </summary>
		private static void SkipSubBlocks( DataStream stream )
		{
			for (byte blockSize = stream.ReadByte(); blockSize != 0; blockSize = stream.ReadByte())
			{
				stream.Seek( blockSize, StreamSeekOrigin.Current );
			}
		}

		/// <summary>
		/// Assumes the '!' and the label have already been read. Labels outside the four known ones
		/// consume nothing more.
		/// </summary>
		private static void SkipExtension( DataStream stream, byte label )
		{
			switch (label)
			{
				case PlainTextLabel:
					SkipPlainText( stream );
					return;
				case GraphicControlLabel:
					SkipGraphicControl( stream );
					return;
				case CommentLabel:
					SkipComment( stream );
					return;
				case ApplicationLabel:
					SkipApplication( stream );
					return;
			}
		}

		/// <summary>
		/// Six bytes: the size byte (4), the packed byte, the 2-byte delay, the transparent index
		/// and the terminator.
		/// </summary>
		private static void SkipGraphicControl( DataStream stream )
		{
			stream.Seek( 6L, StreamSeekOrigin.Current );
		}

		/// <summary>
		/// Thirteen bytes, the size byte plus the 12-byte fixed part, then the text sub-blocks.
		/// </summary>
		private static void SkipPlainText( DataStream stream )
		{
			try
			{
				stream.Seek( 13L, StreamSeekOrigin.Current );
				SkipSubBlocks( stream );
			}
			catch
			{
				SkipSubBlocks( stream );
			}
		}

		private static void SkipComment( DataStream stream )
		{
			SkipSubBlocks( stream );
		}

		/// <summary>
		/// The application header length comes from its own size byte, so identifiers and codes of
		/// any length are skipped correctly.
		/// </summary>
		private static void SkipApplication( DataStream stream )
		{
			byte blockSize = stream.ReadByte();
			stream.Seek( blockSize, StreamSeekOrigin.Current );
			SkipSubBlocks( stream );
		}

		/// <summary>
		/// Parses one extension body by label and appends the resulting struct to blocks. An
		/// unknown label appends null, which later type checks such as 'is GraphicControlBlock'
		/// simply pass over.
		/// </summary>
		private void ReadExtension( DataStream stream, ImGearMetadataTree parent, ArrayList blocks, byte label, bool readMetadata, bool parseXmp )
		{
			object block = null;
			switch (label)
			{
				case GraphicControlLabel:
					block = this.ReadGraphicControl( stream, parent, readMetadata );
					break;
				case CommentLabel:
					block = this.ReadComment( stream, parent, readMetadata );
					break;
				case ApplicationLabel:
					block = this.ReadApplication( stream, parent, readMetadata, parseXmp );
					break;
				case PlainTextLabel:
					block = this.ReadPlainText( stream, parent, readMetadata );
					break;
			}
			blocks.Add( block );
		}

		/// <summary>
		/// Parses a graphic control body. When readMetadata is set, it adds the unpacked flags,
		/// delay and transparent index to a node under parent. A missing zero terminator raises an
		/// error. Early end of data only warns, and the fields read so far are kept.
		/// </summary>
		private object ReadGraphicControl( DataStream stream, ImGearMetadataTree parent, bool readMetadata )
		{
			GraphicControlBlock result = default(GraphicControlBlock);
			ImGearMetadataTree controlTree = null;
			ImGearMetadataTree packedTree = null;
			if (readMetadata)
			{
				controlTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagGraphicControl );
				packedTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagGraphicControlPackedFields );
			}
			try
			{
				// The size byte is read and ignored. The field layout is assumed to be fixed.
				stream.ReadByte();
				result.PackedFields = stream.ReadByte();
				if (readMetadata)
				{
					// Disposal method is bits 2 to 4. For example, packed 0x09 gives (0x09 >> 2) &
					// 7 = 2, with transparency bit 0 set.
					byte disposalMethod = (byte)(result.PackedFields >> 2 & 7);
					packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagDisposalMethod, disposalMethod, ImGearNativeDataTypes.Byte, false ) );
					bool flag = (result.PackedFields & UserInputFlag) == UserInputFlag;
					packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagUserInput, flag, ImGearNativeDataTypes.Boolean, false ) );
					flag = (result.PackedFields & TransparencyFlag) == TransparencyFlag;
					packedTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagTransparentFlag, flag, ImGearNativeDataTypes.Boolean, false ) );
				}
				result.DelayTime = (ushort)stream.ReadInt16();
				if (readMetadata)
				{
					controlTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagDelayTime, result.DelayTime, ImGearNativeDataTypes.Short, false ) );
				}
				result.TransparentIndex = stream.ReadByte();
				if (readMetadata)
				{
					controlTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagTransparentIndex, result.TransparentIndex, ImGearNativeDataTypes.Byte, false ) );
				}
				if (stream.ReadByte() != 0)
				{
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 2777 ) );
			}
			// Empty nodes are not attached, so a block cut off before its packed byte adds nothing
			// to the tree.
			if (readMetadata)
			{
				if (packedTree.Children.Count > 0)
				{
					controlTree.Children.Add( packedTree );
				}
				if (controlTree.Children.Count > 0)
				{
					parent.Children.Add( controlTree );
				}
			}
			return result;
		}

		/// <summary>
		/// Parses the plain text fixed fields and text. Each leaf is added right after its field is
		/// read, so a truncated block still contributes the fields that arrived before the end.
		/// </summary>
		private object ReadPlainText( DataStream stream, ImGearMetadataTree parent, bool readMetadata )
		{
			PlainTextBlock result = default(PlainTextBlock);
			ImGearMetadataTree textTree = null;
			if (readMetadata)
			{
				textTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagPlainText );
			}
			try
			{
				// The size byte is read and ignored. The 12 fixed bytes follow.
				stream.ReadByte();
				result.Left = (ushort)stream.ReadInt16();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextLeft, result.Left, ImGearNativeDataTypes.Short, false ) );
				}
				result.Top = (ushort)stream.ReadInt16();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextTop, result.Top, ImGearNativeDataTypes.Short, false ) );
				}
				result.Width = (ushort)stream.ReadInt16();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextWidth, result.Width, ImGearNativeDataTypes.Short, false ) );
				}
				result.Height = (ushort)stream.ReadInt16();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextHeight, result.Height, ImGearNativeDataTypes.Short, false ) );
				}
				result.CellWidth = stream.ReadByte();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextCellWidth, result.CellWidth, ImGearNativeDataTypes.Byte, false ) );
				}
				result.CellHeight = stream.ReadByte();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextCellHeight, result.CellHeight, ImGearNativeDataTypes.Byte, false ) );
				}
				result.ForegroundIndex = stream.ReadByte();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextForegroundIndex, result.ForegroundIndex, ImGearNativeDataTypes.Byte, false ) );
				}
				result.BackgroundIndex = stream.ReadByte();
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextBackgroundIndex, result.BackgroundIndex, ImGearNativeDataTypes.Byte, false ) );
				}
				result.Text = this.ReadSubBlocks( stream );
				if (readMetadata)
				{
					textTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagPlainTextData, ByteArrayUtils.GetString( result.Text.Length, result.Text, 0 ), ImGearNativeDataTypes.CharString, false ) );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 2777 ) );
			}
			if (readMetadata)
			{
				if (textTree.Children.Count > 0)
				{
					parent.Children.Add( textTree );
				}
			}
			return result;
		}

		/// <summary>
		/// Comment data is the concatenated sub-blocks, stored as a single string leaf directly
		/// under parent.
		/// </summary>
		private object ReadComment( DataStream stream, ImGearMetadataTree parent, bool readMetadata )
		{
			CommentBlock result = default(CommentBlock);
			try
			{
				result.Data = this.ReadSubBlocks( stream );
				if (readMetadata)
				{
					parent.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagComment, ByteArrayUtils.GetString( result.Data.Length, result.Data, 0 ), ImGearNativeDataTypes.CharString, false ) );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 2913 ) );
			}
			return result;
		}

		/// <summary>
		/// Takes the XMP bytes to be data minus its final 257 bytes, the same amount BuildXmpPacket
		/// appends. For example, 1257 bytes yield 1000 bytes of XMP. Data of 257 bytes or fewer
		/// gives a warning and an empty XMP node.
		/// </summary>
		private ImGearMetadataTree ParseXmpData( byte[] data )
		{
			ImGearMetadataTree xmpTree = null;
			int length = data.Length - 257;
			if (length > 0)
			{
				xmpTree = MetadataUtils.ReadXmp( new MemoryStream( data, 0, length, false ) );
				xmpTree.Format = ImGearMetadataFormats.GIF;
				xmpTree.Tag = TagXmp;
				xmpTree.Name = StringTable.Get( 3047 );
			}
			else
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 3054 ) );
				xmpTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagXmp, StringTable.Get( 3047 ) );
			}
			return xmpTree;
		}

		/// <summary>
		/// Parses an application extension. The size byte must be at least 8: the first 8 bytes are
		/// the identifier and the rest is the authentication code. For example, size 11 gives a
		/// 3-byte code. When XMP parsing is on and both the identifier and the code match, the data
		/// is parsed as an XMP tree instead of being kept as raw bytes.
		/// </summary>
		private object ReadApplication( DataStream stream, ImGearMetadataTree parent, bool readMetadata, bool parseXmp )
		{
			ApplicationBlock result = default(ApplicationBlock);
			ImGearMetadataTree applicationTree = null;
			if (readMetadata)
			{
				applicationTree = new ImGearMetadataTree( ImGearMetadataFormats.GIF, TagApplication );
			}
			try
			{
				byte blockSize = stream.ReadByte();
				if (blockSize < ApplicationIdLength)
				{
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_INVALID_DATA );
				}
				// The identifier stays empty unless metadata is read, so the XMP comparison below
				// can only succeed when readMetadata is true, which that branch also requires.
				string identifier = string.Empty;
				result.Identifier = stream.ReadBytes( ApplicationIdLength );
				if (readMetadata)
				{
					identifier = ByteArrayUtils.GetString( result.Identifier );
					applicationTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagApplicationId, identifier, ImGearNativeDataTypes.CharString, false ) );
				}
				result.AuthenticationCode = stream.ReadBytes( blockSize - ApplicationIdLength );
				if (readMetadata)
				{
					applicationTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagAuthenticationCode, result.AuthenticationCode, ImGearNativeDataTypes.Byte, false ) );
				}
				result.Data = this.ReadSubBlocks( stream );
				if (readMetadata)
				{
					if (parseXmp && identifier == StringTable.Get( 3127 ) && result.AuthenticationCode.Length == AuthenticationCodeLength
						&& result.AuthenticationCode[0] == (byte)'X' && result.AuthenticationCode[1] == (byte)'M' && result.AuthenticationCode[2] == (byte)'P')
					{
						// For XMP blocks the identifier and code leaves are replaced by copies
						// whose last constructor argument is true instead of false.
						applicationTree.Children.Replace( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagApplicationId, identifier, ImGearNativeDataTypes.CharString, true ) );
						applicationTree.Children.Replace( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagAuthenticationCode, result.AuthenticationCode, ImGearNativeDataTypes.Byte, true ) );
						applicationTree.Children.Add( this.ParseXmpData( result.Data ) );
					}
					else
					{
						applicationTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.GIF, TagApplicationData, result.Data, ImGearNativeDataTypes.ULong, false ) );
					}
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 2913 ) );
			}
			if (readMetadata && applicationTree.Children.Count > 0)
			{
				parent.Children.Add( applicationTree );
			}
			return result;
		}

		/// <summary>
		/// Concatenates every sub-block payload into one array. For example, sizes 3, 2 and 0 yield
		/// 5 bytes. On early end of data it warns and returns what was gathered.
		/// </summary>
		private byte[] ReadSubBlocks( DataStream stream )
		{
			DataStream buffer = DataStream.CreateMemoryStream();
			try
			{
				byte blockSize = 0;
				while ((blockSize = stream.ReadByte()) > 0)
				{
					byte[] data = stream.ReadBytes( blockSize );
					buffer.Write( data );
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Warn( ImGearErrorCodes.LOAD_CORRUPTED_BLOCK, StringTable.Get( 3144 ) );
			}
			int count = (int)buffer.Position;
			buffer.Seek( 0L, StreamSeekOrigin.Begin );
			return buffer.ReadBytes( count );
		}

		/// <summary>
		/// Assumes the ',' has been read. A local table replaces the BitsPerPixel taken from the
		/// header, and it is read with the same 3 * 2^(n+1) sizing.
		/// </summary>
		private static void ReadImageDescriptor( DataStream stream, GifPageInfo pageInfo )
		{
			pageInfo.Image.Left = (ushort)stream.ReadInt16();
			pageInfo.Image.Top = (ushort)stream.ReadInt16();
			pageInfo.Image.Width = (ushort)stream.ReadInt16();
			pageInfo.Image.Height = (ushort)stream.ReadInt16();
			pageInfo.Image.PackedFields = stream.ReadByte();
			if ((pageInfo.Image.PackedFields & ColorTableFlag) == ColorTableFlag)
			{
				pageInfo.BitsPerPixel = (byte)((pageInfo.Image.PackedFields & ColorTableSizeMask) + 1);
				if (pageInfo.BitsPerPixel == 0)
				{
					ImGearException.ThrowError( ImGearErrorCodes.LOAD_WRONG_BITSPERPIXEL, StringTable.Get( 2740 ), (int)pageInfo.BitsPerPixel );
				}
				int tableSize = 3 * (1 << pageInfo.BitsPerPixel);
				pageInfo.Image.LocalColorTable = stream.ReadBytes( tableSize );
			}
		}

		/// <summary>
		/// Counts images by scanning from the current position, which must be at the start of the
		/// GIF because Load reads the header first. The stream is left after the trailer, and Save
		/// relies on that.
		/// </summary>
		public int CountFrames( DataStream stream )
		{
			GifDocumentInfo info = new GifDocumentInfo();
			info.Load( stream );
			return info.PageCount;
		}

		/// <summary>
		/// Builds document info with header metadata and restores the stream position afterwards.
		/// </summary>
		public override ImGearDocumentInfo GetDocumentInfo( DataStream stream, bool readMetadata, ControlParameters parameters )
		{
			stream.ByteOrder = ByteOrder.LittleEndian;
			long position = stream.Position;
			GifDocumentInfo info = new GifDocumentInfo();
			info.Load( stream );
			info.BuildMetadata();
			stream.Seek( position, StreamSeekOrigin.Begin );
			return info;
		}

		/// <summary>
		/// For a root tree that is not GIF, extracts any XMP it contains and wraps it in an
		/// application block with the XMP identifier and the code 'XMP'.
		/// </summary>
		private void AddForeignXmp( ImGearMetadataHead metadata, ArrayList blocks, ImGearPage page, ImGearFormatInfo formatInfo )
		{
			if (metadata.Format != ImGearMetadataFormats.GIF)
			{
				ImGearMetadataTree xmpTree = MetadataUtils.ExtractXmp( metadata );
				if (xmpTree != null)
				{
					ApplicationBlock block = default(ApplicationBlock);
					block.Data = this.BuildXmpPacket( xmpTree, page, formatInfo );
					block.Identifier = ByteArrayUtils.GetBytes( StringTable.Get( 3127 ) );
					block.AuthenticationCode = new byte[]
					{
						(byte)'X',
						(byte)'M',
						(byte)'P'
					};
					blocks.Add( block );
				}
			}
		}

		/// <summary>
		/// Turns a page's metadata into extension blocks for Save. A GIF root tree is walked in
		/// order and stops at the first node that is not GIF or the first leaf with null data.
		/// Other roots contribute only XMP. Transparency from the page is always merged in at the
		/// end.
		/// </summary>
		private GifExtensionBlocks CollectExtensionBlocks( ImGearRasterPage page, ImGearFormatInfo formatInfo )
		{
			GifExtensionBlocks blocks = new GifExtensionBlocks();
			ImGearMetadataNode metadata = page.Metadata != null ? page.Metadata.Child : null;
			ImGearMetadataTree tree = metadata as ImGearMetadataTree;
			if (tree != null)
			{
				if (tree.Format == ImGearMetadataFormats.GIF && tree.Tag == TagRoot)
				{
					foreach (ImGearMetadataNode node in tree.Children)
					{
						if (node.Format != ImGearMetadataFormats.GIF)
						{
							break;
						}
						ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
						if (leaf != null)
						{
							if (leaf.Data == null)
							{
								break;
							}
							if (leaf.Tag == TagComment)
							{
								CommentBlock comment = default(CommentBlock);
								comment.Data = ByteArrayUtils.GetBytes( (string)leaf.Data );
								blocks.BeforeImage.Add( comment );
							}
						}
						else
						{
							ImGearMetadataTree child = node as ImGearMetadataTree;
							if (child != null)
							{
								switch (child.Tag)
								{
									case TagPlainText:
										this.ReadPlainTextMetadata( child, blocks.BeforeImage );
										break;
									case TagGraphicControl:
										this.ReadGraphicControlMetadata( child, blocks.BeforeImage );
										break;
									case TagApplication:
										this.ReadApplicationMetadata( child, blocks.BeforeImage, page, formatInfo );
										break;
									// The Extensions node holds blocks that followed the image
									// when the file was read, so they go to AfterImage.
									case TagExtensions:
										this.CollectNestedExtensions( child, blocks.AfterImage, page, formatInfo );
										break;
								}
							}
						}
					}
				}
				else
				{
					this.AddForeignXmp( page.Metadata, blocks.AfterImage, page, formatInfo );
				}
			}
			this.ApplyTransparency( ref blocks, page, formatInfo );
			return blocks;
		}

		/// <summary>
		/// Variant used by ReplaceMetadata. It takes only a GIF root tree, passes no page or format
		/// info (so XMP is serialized without conversion), and adds neither foreign XMP nor
		/// transparency.
		/// </summary>
		private void CollectExtensionBlocks( ImGearMetadataHead metadata, ArrayList beforeImage, ArrayList afterImage )
		{
			ImGearMetadataTree tree = metadata.Child as ImGearMetadataTree;
			if (tree != null)
			{
				if (tree.Format == ImGearMetadataFormats.GIF && tree.Tag == TagRoot)
				{
					foreach (ImGearMetadataNode node in tree.Children)
					{
						if (node.Format != ImGearMetadataFormats.GIF)
						{
							return;
						}
						ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
						if (leaf != null)
						{
							if (leaf.Data == null)
							{
								return;
							}
							if (leaf.Tag == TagComment)
							{
								CommentBlock comment = default(CommentBlock);
								comment.Data = ByteArrayUtils.GetBytes( (string)leaf.Data );
								beforeImage.Add( comment );
							}
						}
						else
						{
							ImGearMetadataTree child = node as ImGearMetadataTree;
							if (child != null)
							{
								switch (child.Tag)
								{
									case TagPlainText:
										this.ReadPlainTextMetadata( child, beforeImage );
										break;
									case TagGraphicControl:
										this.ReadGraphicControlMetadata( child, beforeImage );
										break;
									case TagApplication:
										this.ReadApplicationMetadata( child, beforeImage, null, null );
										break;
									case TagExtensions:
										this.CollectNestedExtensions( child, afterImage, null, null );
										break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Points a graphic control block at the palette entry matching the page's transparent
		/// display color. It searches from the last entry, so with duplicate colors the highest
		/// index wins. If no color matches, nothing changes.
		/// </summary>
		private void ApplyTransparency( ref GifExtensionBlocks blocks, ImGearRasterPage page, ImGearFormatInfo formatInfo )
		{
			if (page.Transparency == null || page.Transparency.DisplayColor == null)
			{
				return;
			}
			// The palette chosen for saving is preferred over the DIB's own palette.
			ImGearRGBQuad[] palette = (formatInfo.Palette.Entries != null) ? formatInfo.Palette.Entries : page.DIB.Palette;
			if (palette == null)
			{
				return;
			}
			// Looks for the last graphic control block already collected before the image, so a
			// block taken from metadata is updated rather than duplicated.
			int blockIndex = blocks.BeforeImage.Count - 1;
			while (blockIndex >= 0)
			{
				if (blocks.BeforeImage[blockIndex] is GraphicControlBlock)
				{
					break;
				}
				blockIndex--;
			}
			int colorIndex = palette.Length - 1;
			while (colorIndex >= 0 && (palette[colorIndex].Red != page.Transparency.DisplayColor.Red || palette[colorIndex].Green != page.Transparency.DisplayColor.Green || palette[colorIndex].Blue != page.Transparency.DisplayColor.Blue))
			{
				colorIndex--;
			}
			if (colorIndex >= 0 && colorIndex < palette.Length)
			{
				if (blockIndex >= 0)
				{
					GraphicControlBlock existing = (GraphicControlBlock)blocks.BeforeImage[blockIndex];
					existing.TransparentIndex = (byte)colorIndex;
					existing.PackedFields = (byte)(existing.PackedFields | TransparencyFlag);
					// GraphicControlBlock is a struct, so the modified copy must be stored back
					// into the list, or the change would be lost.
					blocks.BeforeImage[blockIndex] = existing;
					return;
				}
				// With no existing block, a new one is added with only the transparency bit set,
				// zero delay and disposal 0.
				GraphicControlBlock created = default(GraphicControlBlock);
				created.DelayTime = 0;
				created.TransparentIndex = (byte)colorIndex;
				created.PackedFields = TransparencyFlag;
				blocks.BeforeImage.Add( created );
			}
		}

		/// <summary>
		/// Children of an Extensions node become blocks in list order. Leaves, including comment
		/// leaves, are not handled at this level.
		/// </summary>
		private void CollectNestedExtensions( ImGearMetadataTree tree, ArrayList blocks, ImGearPage page, ImGearFormatInfo formatInfo )
		{
			foreach (ImGearMetadataNode node in tree.Children)
			{
				ImGearMetadataTree child = node as ImGearMetadataTree;
				if (child != null)
				{
					switch (child.Tag)
					{
						case TagGraphicControl:
							this.ReadGraphicControlMetadata( child, blocks );
							break;
						case TagPlainText:
							this.ReadPlainTextMetadata( child, blocks );
							break;
						case TagApplication:
							this.ReadApplicationMetadata( child, blocks, page, formatInfo );
							break;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds a graphic control block from its node. The unboxing casts require leaf data of
		/// exactly ushort or byte, as ReadGraphicControl stores it, and any other boxed type
		/// throws. A null leaf stops reading the remaining children at that level.
		/// </summary>
		private void ReadGraphicControlMetadata( ImGearMetadataTree tree, ArrayList blocks )
		{
			GraphicControlBlock block = default(GraphicControlBlock);
			foreach (ImGearMetadataNode node in tree.Children)
			{
				ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
				if (leaf != null)
				{
					if (leaf.Data == null)
					{
						break;
					}
					switch (leaf.Tag)
					{
						case TagDelayTime:
							block.DelayTime = (ushort)leaf.Data;
							break;
						case TagTransparentIndex:
							block.TransparentIndex = (byte)leaf.Data;
							break;
					}
				}
				else
				{
					ImGearMetadataTree packedTree = node as ImGearMetadataTree;
					if (packedTree != null && packedTree.Tag == TagGraphicControlPackedFields)
					{
						foreach (ImGearMetadataNode packedNode in packedTree.Children)
						{
							ImGearMetadataLeaf packedLeaf = packedNode as ImGearMetadataLeaf;
							if (packedLeaf != null)
							{
								if (packedLeaf.Data == null)
								{
									break;
								}
								switch (packedLeaf.Tag)
								{
									case TagDisposalMethod:
										// Disposal is masked to 3 bits and shifted into bits 2 to
										// 4. For example, disposal 2 with transparency gives (2 <<
										// 2) | 1 = 9.
										block.PackedFields |= (byte)(((byte)packedLeaf.Data & 7) << 2);
										break;
									case TagUserInput:
										if ((bool)packedLeaf.Data)
										{
											block.PackedFields |= UserInputFlag;
										}
										break;
									case TagTransparentFlag:
										if ((bool)packedLeaf.Data)
										{
											block.PackedFields |= TransparencyFlag;
										}
										break;
								}
							}
						}
					}
				}
			}
			blocks.Add( block );
		}

		/// <summary>
		/// Rebuilds a plain text block from leaves, with the same exact-type unboxing rule as
		/// ReadGraphicControlMetadata. Fields without a leaf stay 0, and Text stays null.
		/// </summary>
		private void ReadPlainTextMetadata( ImGearMetadataTree tree, ArrayList blocks )
		{
			PlainTextBlock block = default(PlainTextBlock);
			foreach (ImGearMetadataNode node in tree.Children)
			{
				ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
				if (leaf != null)
				{
					if (leaf.Data == null)
					{
						break;
					}
					switch (leaf.Tag)
					{
						case TagPlainTextLeft:
							block.Left = (ushort)leaf.Data;
							break;
						case TagPlainTextTop:
							block.Top = (ushort)leaf.Data;
							break;
						case TagPlainTextWidth:
							block.Width = (ushort)leaf.Data;
							break;
						case TagPlainTextHeight:
							block.Height = (ushort)leaf.Data;
							break;
						case TagPlainTextCellWidth:
							block.CellWidth = (byte)leaf.Data;
							break;
						case TagPlainTextCellHeight:
							block.CellHeight = (byte)leaf.Data;
							break;
						case TagPlainTextForegroundIndex:
							block.ForegroundIndex = (byte)leaf.Data;
							break;
						case TagPlainTextBackgroundIndex:
							block.BackgroundIndex = (byte)leaf.Data;
							break;
						case TagPlainTextData:
							block.Text = ByteArrayUtils.GetBytes( (string)leaf.Data );
							break;
					}
				}
			}
			blocks.Add( block );
		}

		/// <summary>
		/// Serializes a clone of the XMP tree, so the caller's tree is not changed. Conversion to
		/// GIF and consistency with the page happen only when both page and formatInfo are given.
		/// The packet is the XMP bytes followed by 257 bytes: 1, then 255 down to 0.
		/// </summary>
		private byte[] BuildXmpPacket( ImGearMetadataTree tree, ImGearPage page, ImGearFormatInfo formatInfo )
		{
			ImGearMetadataTree copy = (ImGearMetadataTree)tree.Clone();
			if (page != null)
			{
				if (formatInfo != null)
				{
					MetadataUtils.ConvertToFormat( copy, ImGearFormats.GIF );
					MetadataUtils.MakeConsistent( copy, page, formatInfo );
				}
			}
			byte[] xmp = MetadataUtils.WriteXmp( copy );
			if (xmp == null)
			{
				xmp = new byte[0];
			}
			byte[] packet = new byte[xmp.Length + 257];
			Array.Copy( xmp, packet, xmp.Length );
			packet[xmp.Length] = 1;
			for (int i = 1; i < 257; i++)
			{
				packet[xmp.Length + i] = (byte)(256 - i);
			}
			return packet;
		}

		/// <summary>
		/// Rebuilds an application block from leaves, cloning the byte arrays so the block does not
		/// share them with the tree. An XMP child replaces the data with a fresh packet and forces
		/// the XMP identifier and authentication code.
		/// </summary>
		private void ReadApplicationMetadata( ImGearMetadataTree tree, ArrayList blocks, ImGearPage page, ImGearFormatInfo formatInfo )
		{
			ApplicationBlock block = default(ApplicationBlock);
			bool hasXmp = false;
			foreach (ImGearMetadataNode node in tree.Children)
			{
				ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
				if (leaf != null)
				{
					if (leaf.Data == null)
					{
						break;
					}
					switch (leaf.Tag)
					{
						case TagApplicationId:
							block.Identifier = ByteArrayUtils.GetBytes( (string)leaf.Data );
							break;
						case TagAuthenticationCode:
							block.AuthenticationCode = (byte[])((byte[])leaf.Data).Clone();
							break;
						case TagApplicationData:
							block.Data = (byte[])((byte[])leaf.Data).Clone();
							break;
					}
				}
				else
				{
					ImGearMetadataTree child = node as ImGearMetadataTree;
					if (child != null && child.Tag == TagXmp)
					{
						block.Data = this.BuildXmpPacket( child, page, formatInfo );
						hasXmp = true;
					}
				}
			}
			if (hasXmp)
			{
				block.Identifier = ByteArrayUtils.GetBytes( StringTable.Get( 3127 ) );
				block.AuthenticationCode = new byte[]
				{
					(byte)'X',
					(byte)'M',
					(byte)'P'
				};
			}
			blocks.Add( block );
		}

		/// <summary>
		/// Writes the fields in the order ReadHeader reads them. The global table is written only
		/// when it is both flagged and present.
		/// </summary>
		private void WriteHeader( DataStream stream, GifPageInfo pageInfo )
		{
			stream.Write( pageInfo.Signature );
			stream.Write( pageInfo.Version );
			stream.Write( pageInfo.Screen.Width );
			stream.Write( pageInfo.Screen.Height );
			stream.Write( pageInfo.Screen.PackedFields );
			stream.Write( pageInfo.Screen.BackgroundColorIndex );
			stream.Write( pageInfo.Screen.AspectRatio );
			if ((pageInfo.Screen.PackedFields & ColorTableFlag) == ColorTableFlag && pageInfo.Screen.GlobalColorTable != null)
			{
				stream.Write( pageInfo.Screen.GlobalColorTable );
			}
		}

		/// <summary>
		/// Writes the blocks in list order. Entries of any other type, including null, are skipped.
		/// </summary>
		private void WriteExtensions( DataStream stream, ArrayList blocks )
		{
			foreach (object block in blocks)
			{
				if (block is GraphicControlBlock)
				{
					this.WriteGraphicControl( stream, (GraphicControlBlock)block );
				}
				else if (block is PlainTextBlock)
				{
					this.WritePlainText( stream, (PlainTextBlock)block );
				}
				else if (block is CommentBlock)
				{
					this.WriteComment( stream, (CommentBlock)block );
				}
				else if (block is ApplicationBlock)
				{
					this.WriteApplication( stream, (ApplicationBlock)block );
				}
			}
		}

		/// <summary>
		/// Writes the ',' separator itself, unlike ReadImageDescriptor, which expects it already
		/// consumed.
		/// </summary>
		private void WriteImageDescriptor( DataStream stream, ImageDescriptor descriptor )
		{
			stream.Write( ImageSeparator );
			stream.Write( descriptor.Left );
			stream.Write( descriptor.Top );
			stream.Write( descriptor.Width );
			stream.Write( descriptor.Height );
			stream.Write( descriptor.PackedFields );
			if ((descriptor.PackedFields & ColorTableFlag) == ColorTableFlag && descriptor.LocalColorTable != null)
			{
				stream.Write( descriptor.LocalColorTable );
			}
		}

		/// <summary>
		/// Always writes size 4 and a zero terminator, matching the six bytes SkipGraphicControl
		/// skips after the label.
		/// </summary>
		private void WriteGraphicControl( DataStream stream, GraphicControlBlock block )
		{
			stream.Write( ExtensionIntroducer );
			stream.Write( GraphicControlLabel );
			stream.Write( GraphicControlBlockSize );
			stream.Write( block.PackedFields );
			stream.Write( block.DelayTime );
			stream.Write( block.TransparentIndex );
			stream.Write( BlockTerminator );
		}

		private void WritePlainText( DataStream stream, PlainTextBlock block )
		{
			stream.Write( ExtensionIntroducer );
			stream.Write( PlainTextLabel );
			stream.Write( PlainTextBlockSize );
			stream.Write( block.Left );
			stream.Write( block.Top );
			stream.Write( block.Width );
			stream.Write( block.Height );
			stream.Write( block.CellWidth );
			stream.Write( block.CellHeight );
			stream.Write( block.ForegroundIndex );
			stream.Write( block.BackgroundIndex );
			this.WriteSubBlocks( stream, block.Text );
		}

		private void WriteComment( DataStream stream, CommentBlock block )
		{
			stream.Write( ExtensionIntroducer );
			stream.Write( CommentLabel );
			this.WriteSubBlocks( stream, block.Data );
		}

		/// <summary>
		/// Writes the fixed size 11, which is 8 identifier bytes plus 3 code bytes. The identifier
		/// is written as given, so it must be 8 bytes long for the size to hold. The code is padded
		/// with zeros or cut to 3 bytes.
		/// </summary>
		private void WriteApplication( DataStream stream, ApplicationBlock block )
		{
			stream.Write( ExtensionIntroducer );
			stream.Write( ApplicationLabel );
			stream.Write( ApplicationBlockSize );
			stream.Write( block.Identifier );
			byte[] authenticationCode = new byte[AuthenticationCodeLength];
			Array.Copy( block.AuthenticationCode, 0, authenticationCode, 0, Math.Min( block.AuthenticationCode.Length, authenticationCode.Length ) );
			stream.Write( authenticationCode );
			this.WriteSubBlocks( stream, block.Data );
		}

		/// <summary>
		/// Splits data into sub-blocks of at most 255 bytes, followed by a zero terminator. Empty
		/// data writes only the terminator.
		/// </summary>
		private void WriteSubBlocks( DataStream stream, byte[] data )
		{
			int remaining = data.Length;
			byte blockSize = byte.MaxValue;
			int offset = 0;
			while (remaining != 0)
			{
				if (remaining < 255)
				{
					blockSize = (byte)remaining;
				}
				stream.Write( blockSize );
				stream.Write( data, offset, blockSize );
				remaining -= blockSize;
				offset += blockSize;
			}
			stream.Write( BlockTerminator );
		}

		/// <summary>
		/// Offers palette formats from 1 to 8 bits and lets the selector choose one for the page.
		/// When validating, a chosen format without palette entries is rejected, because Save
		/// writes those entries as the global table.
		/// </summary>
		public override ImGearFormatInfo PrepareSaving( ImGearRasterPage page, ControlParameters parameters, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool validate )
		{
			ArrayList candidates = new ArrayList();
			for (int bits = 1; bits <= 8; bits++)
			{
				candidates.Add( new FormatCandidate( ImGearColorSpaceIDs.PALETTE, bits, 0, null ) );
			}
			ImGearFormatInfo result = FormatSelector.Select( page, candidates, saveOptions, validate );
			if (validate && result != null && result.Palette.Entries == null)
			{
				ImGearException.ThrowError( ImGearErrorCodes.SAVE_EMPTY_PALETTE, StringTable.Get( 3274 ) );
			}
			return result;
		}
	}
}
