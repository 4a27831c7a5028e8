/*
 * Converts Photoshop image resource blocks, which are records signed "8BIM", to and from metadata
 * trees. Create8BIMTag walks a big-endian buffer of such records and builds one PHOTOSHOP subtree
 * per record, holding an optional name leaf (tag 1008), a length leaf (tag 2) and a data child.
 * The CreateTag_* and Create8BIMTag_* helpers each decode a single resource payload into leaves,
 * and they use bw.Length as the payload size. CreateResolution builds the 16-byte resolution
 * resource, and RTagList writes subtrees back using the same tag 2, 4 and 1008 leaves that
 * Create8BIMTag produces, so the reader and writer must keep that layout in step.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.Common
{
	/// <summary>
	/// Static helper class that holds no instance state; every member is static or nested.
	/// </summary>
	class ImGear8BIM
	{
		/// <summary>
		/// Compared against each 4-byte block read by Create8BIMTag. RTagList writes the same four
		/// characters as literal bytes instead of using this constant.
		/// </summary>
		private const string c_szSignature = "8BIM";
		internal const string PhotoshopImageResource = "PhotoshopImageResource";

		/// <summary>
		/// Tag of the leaf that holds a resource's payload size. RTagList reads the size from this
		/// leaf, so each subtree meant for writing needs one with a positive value.
		/// </summary>
		private const int c_iResourceDataLengthTag = 2;
		/// <summary>
		/// Tag of the leaf that holds a resource's raw payload bytes; RTagList writes its array as
		/// the record body.
		/// </summary>
		private const int c_iResourceDataTag = 4;
		/// <summary>
		/// Tag given to the IPTC-IIM tree imported from a resource 1060 payload.
		/// </summary>
		private const int c_iIPTCTreeTag = 2200;
		/// <summary>
		/// Tag looked up among a record's children in the EPS branch of Create8BIMTag before the
		/// parsed URL-list tree is added.
		/// </summary>
		private const int c_iTIFFIPTCTag = 33723;

		/// <summary>
		/// Private constructor, so the class cannot be instantiated.
		/// </summary>
		private ImGear8BIM()
		{
		}

        /// <summary>
        /// Builds a resolution resource tree whose children are a length leaf (value 16) and a
        /// 16-byte payload leaf, the shape RTagList expects.
        /// </summary>
        public static ImGearMetadataTree CreateResolution(IImGearResolution resolution)
        {
            var tagTree = new ImGearMetadataTree(ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.RESOLUTIONINFO, "Resolution Info");
            var data = new Byte[16];
            var bw = ByteWriter.Create(data, 0, data.Length, ByteAccess.Write);
            bw.ByteOrder = ByteOrder.BigEndian;
            // The resolution is converted to inches first, so the factors written below are pixels
            // per inch.
            resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            ResolutionInfo h;
            // Rounds the ratio to the nearest whole number, then shifts it into the high 16 bits
            // as 16.16 fixed point. For example, 300/1 becomes 300.5, truncates to 300, and is
            // stored as 300 << 16 = 19660800. Any fractional part is lost.
            h.dwXResoFactor = (uint)(resolution.XNumerator / (double)resolution.XDenominator + 0.5) << 16;
            h.iXResoUnit = 1;
            h.iUnitPrinted1 = 2;
            h.dwYResoFactor = (uint)(resolution.YNumerator / (double)resolution.YDenominator + 0.5) << 16;
            h.iYResoUnit = 1; 	// PSD is always stored as ppi.
            h.iUnitPrinted2 = 2;

            // Six writes of 4+2+2+4+2+2 bytes fill exactly the 16 bytes of the buffer, in
            // big-endian order.
            bw.Write((int)h.dwXResoFactor);
            bw.Write((short)h.iXResoUnit);
            bw.Write((short)h.iUnitPrinted1);
            bw.Write((int)h.dwYResoFactor);
            bw.Write((short)h.iYResoUnit);
            bw.Write((short)h.iUnitPrinted2);

            // The size is stored as the int data.Length. RTagList later unboxes it as an int, so
            // its stored type has to stay int even though the leaf is marked UnsignedShort.
            int index = tagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, c_iResourceDataLengthTag, data.Length, ImGearNativeDataTypes.UnsignedShort, false, "Image Resource Data Length")));
            tagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, c_iResourceDataTag, data, ImGearNativeDataTypes.Bytes, false)));
            return tagTree;
        }

        /// <summary>
        /// Replaces any existing resolution resource in tagTree with one built from resolution.
        /// Removing the old one first keeps a single copy; the new one is appended at the end
        /// rather than in the old position.
        /// </summary>
        public static void Add8BIMResolution( ImGearMetadataTree tagTree, IImGearResolution resolution )
        {
            var PSPresolution = (ImGearMetadataTree)tagTree.Children.LookUp( ImGearPHOTOSHOPTagIDs.ResolutionInfo );
            if( (object)PSPresolution != null )
            {
                tagTree.Children.Remove( PSPresolution );
            }

            PSPresolution = ImGear8BIM.CreateResolution( resolution );

            int index = tagTree.Children.Add( PSPresolution );
        }

		/// <summary>
		/// Imports an IPTC-IIM block whose 32-bit size the caller has just read. Returns null when
		/// the size is negative or runs past the buffer.
		/// </summary>
		private static ImGearMetadataTree CreateTag_IPTC_IIM( ByteWriter bw )
		{
			// Steps back over the 4-byte size that Create8BIMTag has already consumed, so it can
			// be read again here.
			bw.Seek( -4, ByteSeekOrigin.Current );
			var iSize = bw.ReadInt32();
			ImGearMetadataTree tagIPTC = null;
			// CheckPosition confirms the whole block lies inside the buffer before any bytes are
			// read.
			if( iSize >= 0 && bw.CheckPosition( bw.Position + iSize ) )
			{
                // After this read the reader sits just past the payload, which is where the
                // caller's padding seek expects it.
                using( Stream stream = new MemoryStream( bw.ReadBytes( iSize ), false ) )
				{
					tagIPTC = ImGearIPTCIIMMetadataAPI.Import( stream );

					if( tagIPTC != null )
					{
                        // The imported tree is retagged so it is identified as IPTC-IIM under tag
                        // 2200, whatever Import assigned.
                        tagIPTC.Format = ImGearMetadataFormats.IPTCIIM;
                        tagIPTC.Tag = c_iIPTCTreeTag;
					}
				}
			}
			return tagIPTC;
		}

		/// <summary>
		/// Parses the records in the next length bytes of bw into subtrees of a new tree tagged
		/// format/tag. Each record is a signature, a 16-bit ID, a Pascal name padded to even
		/// length, a 32-bit size and a payload padded to even length.
		/// </summary>
		public static ImGearMetadataTree Create8BIMTag( ByteWriter bw, ImGearMetadataFormats format, int tag, int length )
		{
			var tagTree = new ImGearMetadataTree( format, tag );

			string signature;
			Byte[] signatureData = new Byte[4];

			bw.ByteOrder = ByteOrder.BigEndian;
			// endPosition marks the end of the region. The loop only starts a record while more
			// than 4 bytes remain before it, so a trailing block of 4 bytes or fewer is ignored.
			long endPosition = bw.Position + length;
			while( bw.Position + signatureData.Length < endPosition )
			{
				bw.ReadBytes( signatureData, 0, signatureData.Length );
				signature = TextConverter.GetString( signatureData.Length, signatureData, 0 );
				// When the 4 bytes are not the signature, nothing else is read. The next pass then
				// tries the following 4 bytes, so the scan moves forward in 4-byte steps until it
				// finds a signature.
				if( String.Compare( signature, 0, ImGear8BIM.c_szSignature, 0, signature.Length ) == 0 )
				{
                    ushort tagType = (ushort)bw.ReadInt16();
                    // The dictionary is expected to return an entry with the same tag for known
                    // IDs. Known IDs get a null name, which presumably lets the tree use its
                    // default name; any other ID is labelled "Private Tag".
                    string szTagName = ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.PHOTOSHOP, tagType).Tag == tagType ? null : "Private Tag";

                    byte imageResourceDataLength = (byte)bw.ReadByte();
                    int sourcePosition = imageResourceDataLength;
                    // The name's length byte plus its text must total an even count. A length of 5
                    // reads 5 bytes (1+5=6); a length of 4 reads 5 bytes, the extra one being
                    // padding; a length of 0 reads the single pad byte.
                    int pad = (sourcePosition % 2 == 0) ? sourcePosition + 1 : sourcePosition;
                    byte[] data = bw.ReadBytes(pad);
                    var subTagTree = new ImGearMetadataTree(ImGearMetadataFormats.PHOTOSHOP, tagType, szTagName);
					// sourcePosition is reused here to hold the payload size.
					sourcePosition = bw.ReadInt32();

					// Records with a zero, negative or overflowing size are not added. The reader
					// is then left just after the size field, and scanning continues from there.
					if (sourcePosition > 0 && bw.Position + sourcePosition <= bw.Length)
					{
                        if (imageResourceDataLength > 0)
                        {
                            // The name leaf is built from the whole array read above, including
                            // the pad byte when there is one.
                            subTagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.IPTCDATA1008, TextConverter.GetString( data ), ImGearNativeDataTypes.ASCII, false, "Image Resource Name")));
                        }
                        subTagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, c_iResourceDataLengthTag, sourcePosition, ImGearNativeDataTypes.UnsignedShort, false, "Image Resource Data Length" )));
                        switch (tagType)
						{
							case ResourceConstants.EPS:
								{
                                    var data8BIMURL = bw.ReadBytes(sourcePosition);
                                    // The EPS payload is parsed as a URL list through a separate
                                    // reader over a copy of its bytes, so the outer reader has
                                    // already moved past the payload.
                                    ImGearMetadataTree url8BIMDataTree = ImGearTIFFMetadataAPI.Read8BIMUrlListData(ByteWriter.Create(data8BIMURL, 0, data8BIMURL.Length, ByteAccess.Read), ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.EPS);
                                    if (url8BIMDataTree != null)
                                    {
                                        ImGearMetadataNode field = (ImGearMetadataLeaf)subTagTree.Children.LookUp(c_iTIFFIPTCTag);
                                        if (field == null)
                                        {
                                            subTagTree.Children.Add(url8BIMDataTree);
                                        }
                                        else if( field is ImGearMetadataLeaf )
                                        {
                                            subTagTree.Children.Remove(field);
                                            subTagTree.Children.Add(url8BIMDataTree);
                                        }
                                        else
                                        {
                                            subTagTree.Children.Add(url8BIMDataTree.Clone());
                                        }
                                    }
                                    // Odd-sized payloads are followed by one pad byte. A size of 7
                                    // skips 1 byte, so the next record starts on an even offset.
                                    bw.Seek((sourcePosition % 2 == 0) ? 0 : 1, ByteSeekOrigin.Current);
                                    break;
								}
							case ResourceConstants.EXIF:
                                // CreateTag_IPTC_IIM reads the size again and the payload itself.
                                // When the size is invalid it returns null, and that null is still
                                // added as a child.
                                subTagTree.Children.Add(CreateTag_IPTC_IIM(bw));
                                bw.Seek((sourcePosition % 2 == 0) ? 0 : 1, ByteSeekOrigin.Current);
								break;
                            default:
                                var byteData = bw.ReadBytes(sourcePosition);
								subTagTree.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.PHOTOSHOP, c_iResourceDataTag, byteData, ImGearNativeDataTypes.Bytes, false ) );
                                bw.Seek((sourcePosition % 2 == 0) ? 0 : 1, ByteSeekOrigin.Current);
								break;
						}
						// Subtrees are appended in the order their records appear in the buffer.
						tagTree.Children.Add( subTagTree );
					}
				}
			}
			return tagTree;
		}

        /// <summary>
        /// Reads the 16-byte resolution layout that CreateResolution writes into six leaves tagged
        /// 0 to 5. Nothing is rescaled, so 300 ppi stays as the 16.16 value 19660800. No length
        /// check is made before reading.
        /// </summary>
        public static ImGearMetadataTree CreateTag_ZREF_FileInfo(ByteWriter bw, ImGearMetadataFormats format, int tag)
		{
			bw.ByteOrder = ByteOrder.BigEndian;
			ResolutionInfo fileInfoResource;

            fileInfoResource.dwXResoFactor = (uint)bw.ReadInt32();
            fileInfoResource.iXResoUnit = (ushort)bw.ReadInt16();
            fileInfoResource.iUnitPrinted1 = (ushort)bw.ReadInt16();
            fileInfoResource.dwYResoFactor = (uint)bw.ReadInt32();
            fileInfoResource.iYResoUnit = (ushort)bw.ReadInt16();
            fileInfoResource.iUnitPrinted2 = (ushort)bw.ReadInt16();
            var tagTree = new ImGearMetadataTree(format, tag);

            // Each leaf is typed UnsignedLong, including the 16-bit fields, which are widened into
            // it.
            tagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 0, fileInfoResource.dwXResoFactor, ImGearNativeDataTypes.UnsignedLong, false)));
			tagTree.Children.Add((new ImGearMetadataLeaf( ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 1, fileInfoResource.iXResoUnit, ImGearNativeDataTypes.UnsignedLong, false)));
            tagTree.Children.Add((new ImGearMetadataLeaf(ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 2, fileInfoResource.iUnitPrinted1, ImGearNativeDataTypes.UnsignedLong, false)));
			tagTree.Children.Add((new ImGearMetadataLeaf( ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 3, fileInfoResource.dwYResoFactor, ImGearNativeDataTypes.UnsignedLong, false)));
			tagTree.Children.Add((new ImGearMetadataLeaf( ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 4, fileInfoResource.iYResoUnit, ImGearNativeDataTypes.UnsignedLong, false)));
			tagTree.Children.Add((new ImGearMetadataLeaf( ImGearMetadataFormats.FILEINFOIMAGERESOURCES, 5, fileInfoResource.iUnitPrinted2, ImGearNativeDataTypes.UnsignedLong, false)));
			return tagTree;
		}

		/// <summary>
		/// Decodes a border-style resource and returns null when the buffer is 28 bytes or shorter,
		/// or when either string length fails its check.
		/// </summary>
		public static ImGearMetadataTree CreateTag_ZREF_Layer ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataTree tagTree = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 28 );
			if( isIsAvailable )
			{
				var borderResource = new BorderResource();
				borderResource.dwVersion = ( uint )bw.ReadInt32();
				borderResource.bBorderInformation = bw.ReadByte();
				// Each string is prefixed with a 32-bit count of UTF-16 characters, not bytes, so
				// the read below takes twice that many bytes.
				int stringLength = bw.ReadInt32();
				if( !IsUnicodeLengthAvailable( bw, stringLength ) )
				{
					return tagTree;
				}
				byte[] stringData = bw.ReadBytes( stringLength * 2 );
				// The strings are decoded as big-endian UTF-16, matching the reader's byte order,
				// even though the leaves below mark them as ASCII.
				Encoding encoding = Encoding.GetEncoding( "utf-16BE" );
				borderResource.strBorderColorSpace = encoding.GetString( stringData, 0, stringData.Length );
				stringLength = bw.ReadInt32();
				if( !IsUnicodeLengthAvailable( bw, stringLength ) )
				{
					return tagTree;
				}
				stringData = bw.ReadBytes( stringLength * 2 );
				borderResource.strReserved = encoding.GetString( stringData, 0, stringData.Length );
				borderResource.dwXOffset = ( uint )bw.ReadInt32();

				tagTree = new ImGearMetadataTree ( format, tag );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.BORDERIMAGERESOURCES, 0, borderResource.dwVersion, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.BORDERIMAGERESOURCES, 1, borderResource.bBorderInformation, ImGearNativeDataTypes.UnsignedByte, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.BORDERIMAGERESOURCES, 2, borderResource.strBorderColorSpace, ImGearNativeDataTypes.ASCII, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.BORDERIMAGERESOURCES, 3, borderResource.strReserved, ImGearNativeDataTypes.ASCII, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.BORDERIMAGERESOURCES, 4, borderResource.dwXOffset, ImGearNativeDataTypes.UnsignedLong, false ) ) );
			}
			return tagTree;
		}

		/// <summary>
		/// True when charCount is non-negative and charCount two-byte characters fit in the bytes
		/// left. Dividing the remaining bytes by 2, instead of multiplying charCount, avoids
		/// overflow. For example, with 9 bytes left at most 4 characters pass.
		/// </summary>
		private static bool IsUnicodeLengthAvailable( ByteWriter bw, int charCount )
		{
			return charCount >= 0 && charCount <= ( bw.Length - bw.Position ) / 2;
		}

		/// <summary>
		/// Decodes a 28-byte header of six 32-bit and two 16-bit fields into leaves tagged 0 to 8.
		/// It requires more than 28 bytes, so the header always fits.
		/// </summary>
		public static ImGearMetadataTree CreateTag_ZREF_LastSaved ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataTree tagTree = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 28 );
			ThumbnailResource thumbnailResource;
			if( isIsAvailable )
			{
				thumbnailResource.dwVersion = ( uint )bw.ReadInt32();
				thumbnailResource.dwWidth = ( uint )bw.ReadInt32();
				thumbnailResource.dwHeight = ( uint )bw.ReadInt32();
				thumbnailResource.dwWidthBytes = ( uint )bw.ReadInt32();
				thumbnailResource.dwBitsPerPixel = ( uint )bw.ReadInt32();
				thumbnailResource.dwPlanes = ( uint )bw.ReadInt32();
				thumbnailResource.wBitsPerPixel = ( ushort )bw.ReadInt16();
				thumbnailResource.wPlanes = ( ushort )bw.ReadInt16();
				// dwPixels is the reader's position after the header, which is 28 when reading
				// starts at 0. It records where the pixel bytes begin rather than holding any
				// pixel data.
				thumbnailResource.dwPixels = ( int )bw.Position;
				tagTree = new ImGearMetadataTree ( format, tag );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 0, thumbnailResource.dwVersion, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 1, thumbnailResource.dwWidth, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 2, thumbnailResource.dwHeight, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 3, thumbnailResource.dwWidthBytes, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 4, thumbnailResource.dwBitsPerPixel, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 5, thumbnailResource.dwPlanes, ImGearNativeDataTypes.UnsignedLong, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 6, thumbnailResource.wBitsPerPixel, ImGearNativeDataTypes.UnsignedShort, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 7, thumbnailResource.wPlanes, ImGearNativeDataTypes.UnsignedShort, false ) ) );
				tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.THUMBIMAGERESOURCES, 8, thumbnailResource.dwPixels, ImGearNativeDataTypes.Long, false ) ) );
			}
			return tagTree;
		}

        /// <summary>
        /// Reads bw.Length bytes from the current position, which is the whole payload when the
        /// reader starts at 0, and parses them as a list of Unicode strings. The leaf uses the
        /// fixed TITLENAME tag, not the tag argument.
        /// </summary>
        public static ImGearMetadataLeaf CreateTag_ZREF_TitleName(ByteWriter bw, ImGearMetadataFormats format, int tag)
		{
			ImGearMetadataLeaf tagLeaf = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 0 );
			if( isIsAvailable )
			{
				var titlename = ResourceStrings.Reader.ReadUnicodeList( bw.ReadBytes( (int)bw.Length ) );
				tagLeaf = new ImGearMetadataLeaf( ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.TITLENAME, titlename, ImGearNativeDataTypes.ASCII, false, "Title Name" );
			}
			return tagLeaf;
		}

		/// <summary>
		/// Parses the payload as a list of Pascal strings and stores the list under ID 1006 rather
		/// than 1036. An empty buffer returns null.
		/// </summary>
		public static ImGearMetadataLeaf Create8BIMTag_CAPTIONDIGEST ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataLeaf tagLeaf = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 0 );
			if( isIsAvailable )
			{
				var captionDigest = ResourceStrings.Reader.ReadPascalList( bw.ReadBytes( (int)bw.Length ) );
                tagLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.IPTCDATA1006, captionDigest, ImGearNativeDataTypes.ASCII, false, "Caption Digest");
			}
			return tagLeaf;
		}

		/// <summary>
		/// Stores the payload's first 16-bit big-endian value as a Short leaf; an empty buffer
		/// returns null.
		/// </summary>
		public static ImGearMetadataLeaf Create8BIMTag_PSPIXRAINFORMATION ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataLeaf tagLeaf = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 0 );
			if( isIsAvailable )
			{
				short value = bw.ReadInt16();
				tagLeaf = new ImGearMetadataLeaf( ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.PSPIXRAINFORMATION, value, ImGearNativeDataTypes.Short, false, "PSPIXRA Information" );
			}
			return tagLeaf;
		}

		/// <summary>
		/// Reads the payload as big-endian 32-bit ints into one array leaf. count truncates, so a
		/// 10-byte payload yields 2 values and its last 2 bytes are not read. Payloads under 4
		/// bytes return null.
		/// </summary>
		public static ImGearMetadataTree Create8BIMTag_THUMBNAILRESOURCE ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataTree tagTree = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			if( bw.Length >= 4 )
			{
				int count = (int)bw.Length / 4;
				if( count > 0 )
				{
					int[] values = new int[ count ];
					for( int i = 0; i < count; i++ )
					{
						values[ i ] = bw.ReadInt32();
					}
					tagTree = new ImGearMetadataTree( format, tag );
					tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.THUMBNAILRESOURCE, values, ImGearNativeDataTypes.Long, false, "Thumbnail Resource" ) ) );
				}
			}
			return tagTree;
		}

        /// <summary>
        /// Copies the payload unchanged into a length leaf (tag 0) and a bytes leaf (tag 1). With
        /// no empty check, a zero-length payload gives a tree with length 0 and an empty array.
        /// </summary>
        public static ImGearMetadataTree CreateTag_ZREF_Plates(ByteWriter bw, ImGearMetadataFormats format, int tag)
		{
			bw.ByteOrder = ByteOrder.BigEndian;
			var tagData = bw.ReadBytes( (int)bw.Length );
			var tagTree = new ImGearMetadataTree ( format, tag );
			tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.PRINTINFOIMAGERESOURCES, 0, tagData.Length, ImGearNativeDataTypes.Long, false ) ) );
			tagTree.Children.Add( ( new ImGearMetadataLeaf( ImGearMetadataFormats.PRINTINFOIMAGERESOURCES, 1, tagData, ImGearNativeDataTypes.Bytes, false ) ) );
			return tagTree;
		}

		/// <summary>
		/// Of the Pascal strings in the payload, only the first is kept, as an "Image Resource
		/// Name" leaf under 1008. When the list is empty the result is null.
		/// </summary>
		public static ImGearMetadataLeaf Create8BIMTag_EPS ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataLeaf tagLeaf = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 0 );
			if( isIsAvailable )
			{
                string[] clippingPath = ResourceStrings.Reader.ReadPascalList(bw.ReadBytes((int)bw.Length));

                if (clippingPath.Length > 0)
                {
                    tagLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.IPTCDATA1008, clippingPath[0], ImGearNativeDataTypes.ASCII, false, "Image Resource Name");
				}
			}
			return tagLeaf;
		}

		public static ImGearMetadataLeaf Create8BIMTag_ICCProfile ( ByteWriter bw, ImGearMetadataFormats format, int tag )
		{
			ImGearMetadataLeaf tagLeaf = null;
			bw.ByteOrder = ByteOrder.BigEndian;
			bool isIsAvailable = ( bw.Length > 0 );
			if( isIsAvailable )
			{
				var profile = bw.ReadBytes( (int)bw.Length );
				//Just check the profile
				var colorProfile = new ImGearColorProfile( profile );
				// The leaf stores the raw profile bytes; the ImGearColorProfile built above serves
				// only the check noted there and is not kept.
				tagLeaf = new ImGearMetadataLeaf( ImGearMetadataFormats.PHOTOSHOP, ResourceConstants.ICCPROFILE, profile, ImGearNativeDataTypes.Bytes, false, "ICC Profile" );
			}
			return tagLeaf;
		}

        /// <summary>
        /// Returns null for a null tree. A tree with no writable subtrees gives an empty array.
        /// </summary>
        public static byte[] SaveTiff(ImGearMetadataTree tagTree)
        {
            byte[] tagData = null;
            if (tagTree != null)
            {
                tagData = RTagList(tagTree);
            }
            return tagData;
        }

        /// <summary>
        /// Serializes each direct child subtree of nodeCollection as one 8BIM record. Leaves at the
        /// top level are skipped.
        /// </summary>
        private static byte[] RTagList ( ImGearMetadataTree nodeCollection )
        {
            byte[] data = new byte[0];
            ImGearMetadataNode node = null;
            short nodeTag = 0;
            int nodeLength = 0;

            for (int index = 0; index < nodeCollection.Children.Count; index++)
            {
                node = nodeCollection.Children[index];
                if( node is ImGearMetadataTree )
                {
                    ImGearMetadataTree nodeList = ( ImGearMetadataTree )node;
                    ImGearMetadataNode subNode = null;

				    // The tag is narrowed to short. IDs above 32767 become negative and fail the
				    // tag > 0 test below, so they are not written.
				    nodeTag = ( short )node.Tag;
				    nodeLength = 0;
				    byte[] nodeData = new byte[0];
				    string nodeName = null;

				    // Scans the subtree's children for its body (bytes leaf tag 4), size (short
				    // leaf tag 2) and name (ASCII leaf tag 1008). When a tag repeats, the later
				    // child wins.
				    for( int subIndex = 0; subIndex < nodeList.Children.Count; subIndex++ )
				    {
					    subNode = nodeList.Children[ subIndex ];
					    if( subNode is ImGearMetadataLeaf )
					    {
						    ImGearMetadataLeaf subLeaf = ( ImGearMetadataLeaf )subNode;
                            if (subLeaf.NativeType is ImGearNativeDataTypes)
						    {
                                ImGearNativeDataTypes type = (ImGearNativeDataTypes)subLeaf.NativeType;
							    switch( type )
							    {
								    case ImGearNativeDataTypes.Bytes:
									    {
                                            if (subNode.Tag == c_iResourceDataTag)
										    {
											    nodeData = ( byte[] )subLeaf.Data;
										    }
										    break;
									    }
								    case ImGearNativeDataTypes.UnsignedShort:
								    case ImGearNativeDataTypes.Short:
									    {
                                            if (subNode.Tag == c_iResourceDataLengthTag)
										    {
											    // Unboxing to int requires the leaf data to be a
											    // boxed int, which is how CreateResolution and
											    // Create8BIMTag store it.
											    nodeLength = ( int )( ( ImGearMetadataLeaf )subNode ).Data;
										    }
										    break;
									    }
								    case ImGearNativeDataTypes.ASCII:
									    {
                                            if (subNode.Tag == ResourceConstants.IPTCDATA1008)
										    {
											    nodeName = ( string )( ( ImGearMetadataLeaf )subNode ).Data;
											    // Capped at 254 characters so the name's length fits
											    // in its single length byte.
											    if( nodeName.Length > 254 )
											    {
												    nodeName = nodeName.Substring( 0, 254 );
											    }
										    }
										    break;
									    }
							    }
						    }
					    }
                        else
                        {
                            // A child subtree tagged 1028 is serialized as a URL list, and its
                            // size replaces any size taken from a tag 2 leaf.
                            if (subNode.Tag == ResourceConstants.EPS)
                            {
                                nodeData = ImGearTIFFMetadataAPI.Write8BIMUrlListData(((ImGearMetadataTree)subNode));
                                nodeLength = nodeData.Length;
                            }
                        }
                    }

				    // Subtrees with no positive tag or no positive size produce no bytes.
				    if( ( nodeTag > 0 ) && ( nodeLength > 0 ) )
				    {
					    // This lists Tag IDs and their lengths as we will write them to the file
					    int[] lengths = new int[ 1 ];
					    lengths[ 0 ] = nodeLength;
					    short[] tagIDs = new short[ 1 ];
					    tagIDs[ 0 ] = nodeTag;
                        byte[] tempData = new byte[0];


					    // Now write out the Image Resource to the file

					    // Save the 8BIM Header/Signature
						data = ( byte[] )ArrayHelper.Resize( data, data.Length + 4 );
						Array.Copy(new[] { (byte)'8', (byte)'B', (byte)'I', (byte)'M' }, 0, data, data.Length - 4, 4);

						// Save the 8BIM Tag info
						data = ( byte[] )ArrayHelper.Resize( data, data.Length + 2 );
						// The 2-byte ID is written big-endian, as Create8BIMTag reads it.
						tempData = ArrayHelper.ToBytes( 2, tagIDs, 0, ByteOrder.BigEndian );
						data[ data.Length - 2 ] = tempData[ 0 ];
						data[ data.Length - 1 ] = tempData[ 1 ];

						if( nodeName != null )
						{
							// Save the 8BIM Tag Name
							byte[] tempName = TextConverter.GetBytes( nodeName );
							// Adds one pad byte when the name is an even length, so the length
							// byte plus text is even. "abc" takes 1+3=4 bytes, and "ab" takes
							// 1+2+1=4.
							int nameLength = 1 - tempName.Length % 2;
							data = ( byte[] )ArrayHelper.Resize( data, data.Length + 1 + tempName.Length + nameLength );
							// The length byte goes just before the text; the pad slot, when
							// present, comes last.
							data[ data.Length - 1 - tempName.Length - nameLength ] = ( byte )tempName.Length;
							for( int i = 0; i < tempName.Length; i++ )
							{
								data[ data.Length - tempName.Length + i - nameLength ] = tempName[ i ];
							}
						}
						else
						{
							// Save the 8BIM Default Tag Name
							data = ( byte[] )ArrayHelper.Resize( data, data.Length + 2 );
							// A missing name is written as a zero length byte plus one pad byte,
							// the 2 bytes Create8BIMTag reads for length 0.
							data[ data.Length - 2 ] = 0; // Size
							data[ data.Length - 1 ] = 0; // Name
						}


						// Save the 8BIM Tag Length
						data = ( byte[] )ArrayHelper.Resize( data, data.Length + 4 );
						// The 32-bit size comes from nodeLength, not from nodeData.Length; the two
						// come from separate leaves unless the EPS path set both.
						tempData = ArrayHelper.ToBytes( 4, lengths, 0, ByteOrder.BigEndian );
						data[ data.Length - 4 ] = tempData[ 0 ];
						data[ data.Length - 3 ] = tempData[ 1 ];
						data[ data.Length - 2 ] = tempData[ 2 ];
						data[ data.Length - 1 ] = tempData[ 3 ];

						// Save the 8BIM Tag Data
						data = ( byte[] )ArrayHelper.Resize( data, data.Length + nodeData.Length );
						// Copies backwards so the body's last byte lands at the buffer's end,
						// which places it right after the size field.
						for( int i = nodeData.Length - 1, j = data.Length - 1; i >= 0; i--, j-- )
						{
							data[ j ] = nodeData[ i ];
						}
						// Pad the buffer
						if( ( nodeLength % 2 ) > 0 )
						{
                            // Odd sizes get one trailing pad byte so the next record starts on an
                            // even offset, matching the skip Create8BIMTag performs.
                            data = ( byte[] )ArrayHelper.Resize( data, data.Length + 1 );
						}
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Shared numeric IDs and signature bytes. The 8BIM data tags below are the resource IDs
        /// matched against the 16-bit ID read in Create8BIMTag and used as leaf tags.
        /// </summary>
        internal class ResourceConstants
        {
            public const int FirstIFDOffset			= 1;
            public const int SecondIFDOffset		= 2;

            public const int IFDSize				= 0;
            public const int InfoField              = 1;
            public const int DataType				= 2;
            public const int DataCount				= 3;
            public const int DataValue				= 4;
            public const int DataValueExtra         = 5;
            public const int SubIFDOffset           = 6;
            public const int SubIFDCount            = 7;
            public const int IFDEntryEnd            = 8;
            public const int NextIFDOffset			= 9;

            public const int BufferSize             = 1024;

            public const int OrderIntel             = 0;
            public const int OrderMotorola          = 1;

            public const int UnitNone               = 0;
            public const int UnitInches             = 1;
            public const int UnitCentimeters        = 2;

            public const int ModeBitmap             = 0;
            public const int ModeGrayscale          = 1;
            public const int ModeIndexed            = 2;
            public const int ModeRGB                = 3;

            public const int ChannelRed             = 0;
            public const int ChannelGreen           = 1;
            public const int ChannelBlue            = 2;

            public const int TransparencyMask       = 65535;
            public const int UserMask               = 65534;
            public const int HeaderSize             = 26;
            public const int ResolutionInfoSize     = 16;

            // 8BIM Data Tags
            public const int RESOLUTIONINFO         = 1005;
            public const int IPTCDATA1006           = 1006;
            public const int DISPLAYINFO            = 1007;
            public const int IPTCDATA1008           = 1008;
            public const int EPS                    = 1028;
            public const int PRINTFLAGSINFORMATION  = 1033;
            public const int CAPTIONDIGEST          = 1036;
            public const int ICCPROFILE             = 1039;
            public const int TITLENAME              = 1045;
            public const int PSPIXRAINFORMATION     = 1047;
            public const int THUMBNAILRESOURCE      = 1053;
            public const int GLOBALAGLE             = 1057;
            public const int EXIF                   = 1060;

            public const int ThumbnailRaw           = 1;
            public const int ThumbnailJpeg          = 2;

            public const int SectionHeader          = 1;
            public const int SectionColorMode       = 2;
            public const int SectionImageResources  = 3;
            public const int SectionLayers          = 4;
            public const int SectionImageData       = 5;
            public const int LastChannelIndex       = 65534;

            public static byte[] byteTIFF = TextConverter.GetBytes( "\0\0\0\0" );
            public static byte[] byte8BIM = TextConverter.GetBytes( "8BIM" );
			public static byte[] byte8BPS = TextConverter.GetBytes( "8BPS" );
			public static byte[] byte8BPSB = TextConverter.GetBytes( "8BPSB" );
            public static byte[] byteMM = TextConverter.GetBytes( "MM" );

            /// <summary>
            /// Swaps the two bytes of a 16-bit value. For 0x1234, data &lt;&lt; 8 gives 0x123400 as
            /// an int, OR-ing with 0x12 gives 0x123412, and the cast keeps 0x3412.
            /// </summary>
            public static ushort UnsignedShortSWAP ( ushort data )
			{
				return ( ushort )( ( data << 8 ) | ( data >> 8 ) );
			}
        }

        /// <summary>
        /// Fields follow the order of the 16-byte resolution layout that CreateResolution writes
        /// and CreateTag_ZREF_FileInfo reads.
        /// </summary>
        internal struct ResolutionInfo
		{
            public uint dwXResoFactor;
            public ushort iXResoUnit;
            public ushort iUnitPrinted1;
            public uint dwYResoFactor;
            public ushort iYResoUnit;
            public ushort iUnitPrinted2;
        }

        /// <summary>
        /// Fields follow the read order of the 28-byte header in CreateTag_ZREF_LastSaved. dwPixels
        /// holds a reader offset rather than pixel data.
        /// </summary>
        internal struct ThumbnailResource
        {
            public uint dwVersion;
            public uint dwWidth;
            public uint dwHeight;
            public uint dwWidthBytes;
            public uint dwBitsPerPixel;
            public uint dwPlanes;
            public ushort wBitsPerPixel;
            public ushort wPlanes;
            public int dwPixels;
        }
        
        /// <summary>
        /// Holds the decoded border fields in the order CreateTag_ZREF_Layer reads them; the two
        /// strings are UTF-16BE text.
        /// </summary>
        internal class BorderResource
		{
            public uint dwVersion;
            public byte bBorderInformation;
            public string strBorderColorSpace;
            public string strReserved;
            public uint dwXOffset;
		}
	}
}
