/*
 * Converts between Photoshop image-resource bytes and ImGear metadata trees.
 * ReadImageResourceBlocks walks a run of signed blocks and turns each into a subtree of an
 * optional name leaf (tag 1008), a size leaf (tag 2) and either raw bytes (tag 4), a parsed IPTC
 * tree, or for XMP both a parsed tree and raw bytes. WriteImageResources reads those same tags
 * back to rebuild the blocks, so the tag numbers are a contract between the two directions. The
 * other Read methods each decode one resource payload from a stream holding just that payload.
 * Each of them sets the stream to DrawMode.DrawAlt, the order the writer packs ids and sizes with.
 * CreateResolutionResource builds a resolution subtree in the writer's tag layout so it can be
 * serialized like any read block.
 */
using System;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;
using App.ByteConversion;
using PngCodec;
using Resources;

namespace App.Core
{
  /// <summary>
  /// Stateless: every member is static or a nested type, and each public Read method sets the
  /// stream byte order itself instead of relying on an earlier call.
  /// </summary>
  internal class PhotoshopResourceCodec
  {
    #region Resources Resolution Info
    /// <summary>
    /// Mirrors the 16-byte resolution payload in stream order (4+2+2+4+2+2 bytes);
    /// CreateResolutionResource writes and ReadResolutionInfo reads the fields in exactly this
    /// sequence.
    /// </summary>
    internal struct ResolutionInfoStruct
    {
      /// <summary>
      /// The whole number sits in the upper 16 bits as written by CreateResolutionResource, for
      /// example 72 is stored as 72 &lt;&lt; 16 = 4718592.
      /// </summary>
      public UInt32 HorizontalResolution;
      public UInt16 HorizontalUnit;
      public UInt16 WidthUnit;
      public UInt32 VerticalResolution;
      public UInt16 VerticalUnit;
      public UInt16 HeightUnit;
    }
    #endregion

    #region Resources Version Info
    /// <summary>
    /// Holds the decoded version payload only while ReadVersionInfo copies it into leaves tagged 0
    /// to 4.
    /// </summary>
    internal class PhotoshopVersionInfo
    {
      public UInt32 Version;
      public byte HasRealMergedData;
      public String WriterName;
      public String ReaderName;
      public UInt32 FileVersion;
    }
    #endregion

    #region Resources Thumbnail Info
    /// <summary>
    /// The first eight fields are the 28-byte header read by ReadThumbnailInfo (six 4-byte and two
    /// 2-byte values); DataPosition is not read from the stream but records where the bytes after
    /// that header start.
    /// </summary>
    internal struct ThumbnailInfoStruct
    {
      public UInt32 Format;
      public UInt32 Width;
      public UInt32 Height;
      public UInt32 WidthBytes;
      public UInt32 TotalSize;
      public UInt32 CompressedSize;
      public UInt16 BitsPerPixel;
      public UInt16 Planes;
      public Int32 DataPosition;
    }
    #endregion

    private const string s_PhotoshopHeader = "8BIM";
    internal const string PhotoshopImageResourceName = "PhotoshopImageResource";

    /// <summary>
    /// Several ids here equal literals used below, for example ResolutionInfoId matches the 1005
    /// passed in CreateResolutionResource.
    /// </summary>
    internal class PhotoshopConstants
    {
      public const int SeedOne = 1;
      public const int SeedTwo = 2;
      public const int ZeroIndex = 0;
      public const int OneIndex = 1;
      public const int TwoIndex = 2;
      public const int ThreeIndex = 3;
      public const int FourIndex = 4;
      public const int FiveIndex = 5;
      public const int SixIndex = 6;
      public const int SevenIndex = 7;
      public const int EightIndex = 8;
      public const int NineIndex = 9;
      public const int BlockSize1024 = 1024;
      public const int ZeroFlag = 0;
      public const int OneFlag = 1;
      public const int ZeroMode = 0;
      public const int OneMode = 1;
      public const int TwoMode = 2;
      public const int ZeroKind = 0;
      public const int OneKind = 1;
      public const int TwoKind = 2;
      public const int ThreeKind = 3;
      public const int ZeroType = 0;
      public const int OneType = 1;
      public const int TwoType = 2;
      public const int MaxUShort = 65535;
      public const int MaxUShortMinusOne = 65534;
      public const int ResourceDataOffset26 = 26;
      public const int Sixteen = 16;
      public const int ResolutionInfoId = 1005;
      public const int AlphaChannelNamesId = 1006;
      public const int ImageResourceId1007 = 1007;
      public const int CaptionDigestId = 1008;
      public const int LeafIdTag1028 = 1028;
      public const int ImageResourceId1033 = 1033;
      public const int ImageResourceId1036 = 1036;
      public const int IccProfileId = 1039;
      public const int UnicodeAlphaNamesId = 1045;
      public const int PrintScaleId = 1047;
      public const int GridGuidesId = 1053;
      public const int ImageResourceId1057 = 1057;
      public const int ImageResourceId1060 = 1060;
      public const int OneValue = 1;
      public const int TwoValue = 2;
      public const int OneWidth = 1;
      public const int TwoWidth = 2;
      public const int ThreeValue = 3;
      public const int FourValue = 4;
      public const int FiveValue = 5;
      public const int MaxUShortMinusTwo = 65534;

      /// <summary>
      /// Exchanges the two bytes of a 16-bit value: for 0x1234 the left shift gives 0x123400, OR
      /// with 0x12 gives 0x123412, and the ushort cast keeps 0x3412.
      /// </summary>
      public static ushort SwapBytes(ushort wBOrder)
      {
        return (ushort)((wBOrder << 8) | (wBOrder >> 8));
      }

      /// <summary>
      /// These arrays are built once during type initialization from ResourceStrings values.
      /// </summary>
      public static byte[] FileHeaderBytes = ByteStringCodec.GetBytes(ResourceStrings.Rp());
      public static byte[] ResourceSignatureBytes = ByteStringCodec.GetBytes(ResourceStrings.Bm());
      public static byte[] NameFieldBytes = ByteStringCodec.GetBytes(ResourceStrings.RQ());
      public static byte[] PaddingBytes = ByteStringCodec.GetBytes(ResourceStrings.Rq());
      public static byte[] EndMarkerBytes = ByteStringCodec.GetBytes(ResourceStrings.RR());
    }

    /// <summary>
    /// Builds a resolution subtree in the layout WriteImageResources expects: a size leaf (tag 2)
    /// holding 16 and a raw-data leaf (tag 4) holding the 16 encoded bytes.
    /// </summary>
    public static ImGearMetadataTree CreateResolutionResource(IImGearResolution resolution)
    {
      ImGearMetadataTree resolutionInfo = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources, 1005, ResourceStrings.Bl());

      // Sixteen bytes hold exactly the six fields below: two 4-byte resolutions and four 2-byte
      // unit values.
      byte[] w = new byte[16];
      BinaryStream innerStream = BinaryStream.FromBuffer(w, 0, w.Length, Interpolation.ReadWrite);

      // need to switch for correct behavior
      innerStream.ByteOrder(DrawMode.DrawAlt);

      // Inch units are requested before the ratios are read, so the stored values follow that
      // conversion whatever unit the caller supplied.
      resolution.ConvertUnits(ImGearResolutionUnits.INCHES);

      ResolutionInfoStruct resInfo = new ResolutionInfoStruct();
      // The cast rounds the ratio to the nearest whole number before the shift, so the low 16 bits
      // stay zero: 300/1 gives 300.5, truncated to 300, then 300 << 16 = 19660800; 2999/10 gives
      // 300.4 and also 300.
      resInfo.HorizontalResolution = (UInt32)(((double)resolution.XNumerator / (double)resolution.XDenominator) + 0.5) << 16;
      resInfo.VerticalResolution = (UInt32)(((double)resolution.YNumerator / (double)resolution.YDenominator) + 0.5) << 16;
      // The four unit fields are fixed constants and are not taken from the resolution object.
      resInfo.HorizontalUnit = 1;
      resInfo.VerticalUnit = 1;
      resInfo.WidthUnit = 2;
      resInfo.HeightUnit = 2;

      // The write order must match ReadResolutionInfo, which reads the same six values back in
      // this sequence.
      innerStream.WriteInt32((int)resInfo.HorizontalResolution);
      innerStream.WriteInt16((short)resInfo.HorizontalUnit);
      innerStream.WriteInt16((short)resInfo.WidthUnit);
      innerStream.WriteInt32((int)resInfo.VerticalResolution);
      innerStream.WriteInt16((short)resInfo.VerticalUnit);
      innerStream.WriteInt16((short)resInfo.HeightUnit);

      // Tag 2 carries the payload length, which WriteImageResources writes as the block size.
      resolutionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 2, w.Length, ImGearNativeDataTypes.UINT16, false, ResourceStrings.BM()));

      // Tag 4 carries the payload; WriteImageResources skips a resource whose size or data is
      // empty, so both leaves are needed for it to be saved.
      resolutionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 4, w, ImGearNativeDataTypes.RAW_DATA, false));
      return resolutionInfo;
    }

    /// <summary>
    /// Replaces rather than edits: the child found by the lookup is removed first, then a fresh
    /// subtree is appended at the end of the child list.
    /// </summary>
    public static void UpdateResolutionInfo(ImGearMetadataTree metadata, IImGearResolution resolution)
    {
      // Remove any existing ResolutionInfo
      //
      ImGearMetadataTree badResolutionInfo = (ImGearMetadataTree)metadata.Children.LookUp((Enum)ImGearPHOTOSHOPTagIDs.ResolutionInfo);

      if(badResolutionInfo != null)
      {
        metadata.Children.Remove(badResolutionInfo);
      }

      // Build new ResolutionInfo
      //

      badResolutionInfo = CreateResolutionResource(resolution);

      // Set metadata
      //
      metadata.Children.Add(badResolutionInfo);
    }

    /// <summary>
    /// Private because every member is static and no instance is needed.
    /// </summary>
    private PhotoshopResourceCodec()
    {
    }

    /// <summary>
    /// Expects the stream just after the block's 4-byte size field, as ReadImageResourceBlocks
    /// leaves it; it steps back to reread that size and parses that many bytes as XMP. Returns null
    /// when the size is negative, fails the HasAtLeast test, or the parser yields nothing.
    /// </summary>
    private static ImGearMetadataTree ReadXmpResource(BinaryStream klsStream)
    {
      // seek back to 4 bytes beside beginning of data
      //
      klsStream.Seek(-4L, Compression.Current);

      // now we can read a size of data
      //
      int dataSize = klsStream.ReadInt32();

      ImGearMetadataTree watermark = null;

      // Reads only when the size is non-negative and HasAtLeast accepts the end offset
      // Position()+dataSize; otherwise nothing past the size field is consumed.
      if (dataSize >= 0 && klsStream.HasAtLeast(klsStream.Position() + dataSize))
      {
        // The memory stream is opened non-writable over the block bytes and disposed once XmpCodec
        // returns.
        using (Stream memoryStream = new MemoryStream(klsStream.ReadBytes(dataSize), false))
        {
          watermark = XmpCodec.ReadMetadata(memoryStream);

          if (null != watermark)
          {
            // Format and tag are overwritten so the tree carries these values (16 and 2200)
            // whatever XmpCodec assigned.
            watermark.Format = (ImGearMetadataFormats)PhotoshopConstants.Sixteen;
            watermark.Tag = 2200;
          }
        }
      }

      return watermark;
    }


    /// <summary>
    /// Reads blocks from the current position up to dataSize bytes further on. Each block is a
    /// signature, a 2-byte id, a Pascal name padded to even length, a 4-byte size and data padded
    /// to even length; accepted blocks become children tagged with their id. The byte order set
    /// here stays on the stream after return.
    /// </summary>
    public static ImGearMetadataTree ReadImageResourceBlocks(BinaryStream klsStream, ImGearMetadataFormats format, int nTag, int dataSize)
    {
      ImGearMetadataTree imageResources = new ImGearMetadataTree(format, nTag);
      string header;
      byte[] headerArray = new byte[4];
      klsStream.ByteOrder(DrawMode.DrawAlt);
      UInt16 id;
      string name;
      Byte nameSize;
      Byte padding;
      byte[] rawData;
      // endPosition is fixed before the loop, so reusing dataSize for each block's own size below
      // does not move the loop limit.
      long endPosition = klsStream.Position() + dataSize;

      // Stops once fewer than five bytes remain before endPosition; a trailing run of exactly four
      // bytes is not read.
      while (klsStream.Position() + headerArray.Length < endPosition)
      {
        klsStream.ReadFully(headerArray, 0, headerArray.Length);
        // When the four bytes are not the signature, nothing more is read for them, so the scan
        // moves on in 4-byte steps.
        header = ByteStringCodec.GetString(headerArray.Length, headerArray, 0);

        // Check the specific header
        //
        if (String.Compare(header, 0, ResourceStrings.Bm(), 0, header.Length) == 0)
        {
          // Read the ID
          //
          id = (ushort)klsStream.ReadInt16();

          // 'Id' is resource type

          var tag = ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.PhotoshopResources, id);

          // This name only labels the subtree; the Pascal name read next is stored separately as a
          // tag 1008 leaf.
          if (tag.Tag != id)
          {
            // 'name' is resource name
            //
            name = ResourceStrings.BN();
          }
          else
          {
            name = null;
          }

          // Pascal string
          //
          padding = (byte)(nameSize = klsStream.ReadByte());

          // read name
          rawData = klsStream.ReadBytes(((padding % 2) == 0) ? padding + 1 : padding);

          // rawData holds the name bytes plus, for an even length, the pad byte: length 0 reads 1
          // byte and length 3 reads 3, so length byte plus name totals an even count (2 and 4).
          ImGearMetadataTree resMetadata = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources, (int)id, name);

          // Overwrites the parameter with this block's own size; the loop limit already lives in
          // endPosition.
          dataSize = klsStream.ReadInt32();

          // Blocks with a zero or negative size, or whose data would pass the stream end, are not
          // added and their data is not skipped, so the next iteration reads from just after the
          // size field.
          if ((dataSize > 0) && (klsStream.Position() + dataSize <= klsStream.Length()))
          {
            // if name is not empty add it
            if (nameSize > 0)
            {
              // Tag 1008 is the leaf WriteImageResources reads back as the block name.
              resMetadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1008, ByteStringCodec.GetString(rawData), ImGearNativeDataTypes.STRING, false, ResourceStrings.Bn()));
            }

            // The size leaf holds the int block size under a UINT16 type tag; the writer casts its
            // Data back to int.
            resMetadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 2, dataSize, ImGearNativeDataTypes.UINT16, false, ResourceStrings.BM()));

            switch (id)
            {
              // IPTC block: parsed into a tree and stored without a raw tag 4 leaf; the writer
              // re-serializes a non-leaf child tagged 1028 with IptcSerializer.GetBytes.
              case 1028:
                {
                  rawData = klsStream.ReadBytes(dataSize);
                  ImGearMetadataTree iptc = IptcSerializer.ReadIptc(BinaryStream.FromBuffer(rawData, 0, rawData.Length, Interpolation.ReadOnly), ImGearMetadataFormats.PhotoshopResources, 1028);

                  if (iptc != null)
                  {
                    // A child found under 33723 is removed before the new IPTC tree is added, so
                    // the subtree does not hold both.
                    ImGearMetadataNode oldIptc = (ImGearMetadataLeaf)resMetadata.Children.LookUp(33723);

                    if (oldIptc == null)
                    {
                      resMetadata.Children.Add(iptc);
                    }
                    else if (oldIptc is ImGearMetadataLeaf)
                    {
                      resMetadata.Children.Remove(oldIptc);
                      resMetadata.Children.Add(iptc);
                    }
                    else
                    {
                      resMetadata.Children.Add(iptc.Clone());
                    }
                  }

                  // Seek to the (desired position) if we did not read all data
                  klsStream.Seek((dataSize % 2) == 0 ? 0 : 1, Compression.Current);
                }
                break;

              // XMP block: both the parsed tree and the raw bytes are stored as children.
              case 1060:
                {
                  // ReadXmpResource may return null, and then no child is added. The raw bytes are
                  // kept too, so the block is written back with its data.
                  long start = klsStream.Position();
                  ImGearMetadataTree xmp = ReadXmpResource(klsStream);
                  if (xmp != null)
                  {
                    resMetadata.Children.Add(xmp);
                  }
                  // ReadXmpResource moves the stream, seeking back over the size field and, on
                  // success, ending after the data, so the raw reread must restart from the saved
                  // data offset.
                  klsStream.Seek(start, Compression.Begin);
                  rawData = klsStream.ReadBytes(dataSize);
                  resMetadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 4, rawData, ImGearNativeDataTypes.RAW_DATA, false));

                  // Seek to the (desired position) if we did not read all data
                  klsStream.Seek((dataSize % 2) == 0 ? 0 : 1, Compression.Current);
                }
                break;

              // Every other id keeps its payload unparsed as a tag 4 leaf, which the writer copies
              // back byte for byte.
              default:
                {
                  // An odd size is followed by one pad byte that is skipped after reading, for
                  // example size 5 reads 5 bytes and skips 1.
                  rawData = klsStream.ReadBytes(dataSize);
                  resMetadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 4, rawData, ImGearNativeDataTypes.RAW_DATA, false));

                  // Seek to the (desired position) if we did not read all data
                  klsStream.Seek((dataSize % 2) == 0 ? 0 : 1, Compression.Current);

                }//end: default
                break;
            }

            // Add tree to image resources
            imageResources.Children.Add(resMetadata);
          }
        }
      }

      return imageResources;
    }

    /// <summary>
    /// Decodes the 16-byte payload written by CreateResolutionResource into six leaves tagged 0 to
    /// 5 in field order; no length check is made before reading.
    /// </summary>
    public static ImGearMetadataTree ReadResolutionInfo(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      klsStream.ByteOrder();
      // need to switch for correct behavior
      klsStream.ByteOrder(DrawMode.DrawAlt);

      ResolutionInfoStruct ri = new ResolutionInfoStruct();

      // copy to structure array
      //
      ri.HorizontalResolution = (uint)klsStream.ReadInt32();
      ri.HorizontalUnit = (ushort)klsStream.ReadInt16();
      ri.WidthUnit = (ushort)klsStream.ReadInt16();
      ri.VerticalResolution = (uint)klsStream.ReadInt32();
      ri.VerticalUnit = (ushort)klsStream.ReadInt16();
      ri.HeightUnit = (ushort)klsStream.ReadInt16();

      return new ImGearMetadataTree(format, nTag)
      {
        Children = 
        {			
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 0, ri.HorizontalResolution, ImGearNativeDataTypes.UINT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 1, ri.HorizontalUnit, ImGearNativeDataTypes.UINT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 2, ri.WidthUnit, ImGearNativeDataTypes.UINT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 3, ri.VerticalResolution, ImGearNativeDataTypes.UINT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 4, ri.VerticalUnit, ImGearNativeDataTypes.UINT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.ResolutionInfo, 5, ri.HeightUnit, ImGearNativeDataTypes.UINT32, false)        
        }
      };
    }

    /// <summary>
    /// Reads a 4-byte version, one flag byte, two count-prefixed strings of 2-byte characters and a
    /// 4-byte file version. Returns null when the stream is 28 bytes or shorter, or when either
    /// count fails HasUnicodeChars.
    /// </summary>
    public static ImGearMetadataTree ReadVersionInfo(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataTree versionInfo = null;

      klsStream.ByteOrder();
      // Set byte order to most significant for correct reading of values from stream
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 28)
      {
        PhotoshopVersionInfo ri = new PhotoshopVersionInfo();

        ri.Version = (uint)klsStream.ReadInt32();
        ri.HasRealMergedData = klsStream.ReadByte();
        int iSize = klsStream.ReadInt32();
        // Checked before ReadBytes so a bad count returns null; for a count of 5 at least 10 bytes
        // must remain.
        if (!HasUnicodeChars(klsStream, iSize))
        {
          return null;
        }
        // Each character takes two bytes, so a count of 5 reads 10 bytes, decoded with the
        // encoding named by ResourceStrings.
        byte[] bt = klsStream.ReadBytes(iSize * 2);
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding(ResourceStrings.BO());
        ri.WriterName = enc.GetString(bt, 0, bt.Length);
        iSize = klsStream.ReadInt32();
        if (!HasUnicodeChars(klsStream, iSize))
        {
          return null;
        }
        bt = klsStream.ReadBytes(iSize * 2);
        ri.ReaderName = enc.GetString(bt, 0, bt.Length);
        ri.FileVersion = (uint)klsStream.ReadInt32();

        versionInfo = new ImGearMetadataTree(format, nTag);
        // Leaves 0 to 4 follow field order; the flag is typed UINT8 and the names STRING.
        versionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopVersionInfo, 0, ri.Version, ImGearNativeDataTypes.UINT32, false));
        versionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopVersionInfo, 1, ri.HasRealMergedData, ImGearNativeDataTypes.UINT8, false));
        versionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopVersionInfo, 2, ri.WriterName, ImGearNativeDataTypes.STRING, false));
        versionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopVersionInfo, 3, ri.ReaderName, ImGearNativeDataTypes.STRING, false));
        versionInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopVersionInfo, 4, ri.FileVersion, ImGearNativeDataTypes.UINT32, false));
      }

      return versionInfo;
    }

    /// <summary>
    /// True when charCount is non-negative and that many 2-byte characters fit in what is left of
    /// the stream. The long cast stops the doubling from overflowing: 0x40000000 * 2 would wrap
    /// negative as int but is 2147483648 as long.
    /// </summary>
    private static bool HasUnicodeChars(BinaryStream klsStream, int charCount)
    {
      return charCount >= 0 && (long)charCount * 2 <= klsStream.Length() - klsStream.Position();
    }

    /// <summary>
    /// Reads the 28-byte thumbnail header into leaves tagged 0 to 8 and returns null when the
    /// stream is 28 bytes or shorter, so at least one byte must follow the header. The pixel bytes
    /// are not read; tag 8 holds the position where they begin, 28 when the stream starts at zero.
    /// </summary>
    public static ImGearMetadataTree ReadThumbnailInfo(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataTree thumbnailInfo = null;

      klsStream.ByteOrder();
      // Set byte order to most significant for correct reading of values from stream
      klsStream.ByteOrder(DrawMode.DrawAlt);

      // copy to structure array
      ThumbnailInfoStruct ri = new ThumbnailInfoStruct();

      if (klsStream.Length() > 28)
      {
        ri.Format = (uint)klsStream.ReadInt32();
        ri.Width = (uint)klsStream.ReadInt32();
        ri.Height = (uint)klsStream.ReadInt32();

        ri.WidthBytes = (uint)klsStream.ReadInt32();
        ri.TotalSize = (uint)klsStream.ReadInt32();
        ri.CompressedSize = (uint)klsStream.ReadInt32();

        ri.BitsPerPixel = (ushort)klsStream.ReadInt16();
        ri.Planes = (ushort)klsStream.ReadInt16();

        // Position() is narrowed to int for the INT32 leaf.
        ri.DataPosition = (int)klsStream.Position();

        thumbnailInfo = new ImGearMetadataTree(format, nTag);
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 0, ri.Format, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 1, ri.Width, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 2, ri.Height, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 3, ri.WidthBytes, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 4, ri.TotalSize, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 5, ri.CompressedSize, ImGearNativeDataTypes.UINT32, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 6, ri.BitsPerPixel, ImGearNativeDataTypes.UINT16, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 7, ri.Planes, ImGearNativeDataTypes.UINT16, false));
        thumbnailInfo.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ThumbnailInfo, 8, ri.DataPosition, ImGearNativeDataTypes.INT32, false));

      }

      return thumbnailInfo;
    }

    /// <summary>
    /// Parses the whole payload as length-prefixed strings into one STRING leaf tagged 1045; an
    /// empty stream gives null.
    /// </summary>
    public static ImGearMetadataLeaf ReadUnicodeAlphaNames(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataLeaf metadata = null;

      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 0)
      {
        // Length() is narrowed to int and the whole payload is read in one call.
        string[] names = TiffFormat.TagWriter.ReadLengthPrefixedStrings(klsStream.ReadBytes((int)klsStream.Length()));
        metadata = new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1045, names, ImGearNativeDataTypes.STRING, false, ResourceStrings.Bo());
      }

      return metadata;
    }

    /// <summary>
    /// Works like ReadUnicodeAlphaNames except the bytes are parsed as Pascal strings and the leaf
    /// tag is 1006.
    /// </summary>
    public static ImGearMetadataLeaf ReadAlphaChannelNames(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataLeaf metadata = null;

      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 0)
      {
        string[] names = TiffFormat.TagWriter.ReadPascalStrings(klsStream.ReadBytes((int)klsStream.Length()));
        metadata = new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1006, names, ImGearNativeDataTypes.STRING, false, ResourceStrings.BP());
      }

      return metadata;
    }

    /// <summary>
    /// Reads a single 16-bit value into a leaf tagged 1047; bytes after the first two are ignored
    /// and an empty stream gives null.
    /// </summary>
    public static ImGearMetadataLeaf ReadInt16Leaf(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataLeaf metadata = null;

      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 0)
      {
        short sAngle = klsStream.ReadInt16();
        metadata = new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1047, sAngle, ImGearNativeDataTypes.INT16, false, ResourceStrings.Bp());
      }

      return metadata;
    }

    /// <summary>
    /// Reads Length()/4 32-bit values into one INT32 array leaf tagged 1053, wrapped in a tree with
    /// the caller's format and tag. Trailing bytes are dropped: a 10-byte stream gives 2 values and
    /// leaves 2 bytes unread. Streams under 4 bytes give null.
    /// </summary>
    public static ImGearMetadataTree ReadIntArrayResource(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataTree metadata = null;

      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() >= 4)
      {
        int iSize = (int)klsStream.Length() / 4;

        if (iSize > 0)
        {
          int[] pArray = new int[iSize];
          for (int i = 0; i < iSize; i++)
          {
            pArray[i] = klsStream.ReadInt32();
          }

          metadata = new ImGearMetadataTree(format, nTag);
          metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1053, pArray, ImGearNativeDataTypes.INT32, false, ResourceStrings.BQ()));
        }
      }

      return metadata;
    }

    /// <summary>
    /// Keeps the payload opaque as a tree of its byte count (tag 0) and raw bytes (tag 1); unlike
    /// the other readers there is no length check, so the tree is built for any stream length.
    /// </summary>
    public static ImGearMetadataTree ReadDisplayInfo(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      byte[] displayData = klsStream.ReadBytes((int)klsStream.Length());

      return new ImGearMetadataTree(format, nTag)
      {
        Children = 
        {			
          new ImGearMetadataLeaf(ImGearMetadataFormats.DisplayInfo, 0, displayData.Length, ImGearNativeDataTypes.INT32, false),
          new ImGearMetadataLeaf(ImGearMetadataFormats.DisplayInfo, 1, displayData, ImGearNativeDataTypes.RAW_DATA, false)          
        }
      };
    }

    /// <summary>
    /// Parses the payload as Pascal strings and keeps only the first as a STRING leaf; null when
    /// the stream is empty or no string comes back. Its tag 1008 is the same one
    /// ReadImageResourceBlocks uses for block names.
    /// </summary>
    public static ImGearMetadataLeaf ReadCaptionDigest(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataLeaf metadata = null;

      klsStream.ByteOrder();
      // Set byte order to most significant for correct reading of values from stream
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 0)
      {
        string[] captionDigest = TiffFormat.TagWriter.ReadPascalStrings(klsStream.ReadBytes((int)klsStream.Length()));

        if( captionDigest != null && captionDigest.Length > 0 )
          metadata = new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1008, captionDigest[0], ImGearNativeDataTypes.STRING, false, ResourceStrings.Bn());
      }

      return metadata;
    }

    /// <summary>
    /// Stores the whole payload as a RAW_DATA leaf tagged 1039; an empty stream gives null.
    /// </summary>
    public static ImGearMetadataLeaf ReadColorProfile(BinaryStream klsStream, ImGearMetadataFormats format, int nTag)
    {
      ImGearMetadataLeaf metadata = null;

      klsStream.ByteOrder();
      klsStream.ByteOrder(DrawMode.DrawAlt);

      if (klsStream.Length() > 0)
      {
        byte[] data = klsStream.ReadBytes((int)klsStream.Length());

        // The profile object is discarded; only its construction matters, and any exception from
        // the constructor leaves the method before the leaf is created.
        new ImGearColorProfile(data);

        metadata = new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 1039, data, ImGearNativeDataTypes.RAW_DATA, false, ResourceStrings.Bq());
      }

      return metadata;
    }

    #region Save Metadata
    #region Save methods
    /// <summary>
    /// Returns null for a null tree; otherwise the concatenated blocks, an empty array when no
    /// child qualifies.
    /// </summary>
    public static byte[] SerializeResourceTree(ImGearMetadataTree pMetadata)
    {
      if (pMetadata != null)
      {
        return WriteImageResources(pMetadata);
      }
      return null;
    }
    #endregion

    #region Save internal methods
    /// <summary>
    /// Turns each subtree child into one block; leaf children of pMetadata are passed over. Within
    /// a subtree the last matching child wins for each field. A block is written only when id, size
    /// and data are all positive, so a raw resource without a tag 2 leaf produces nothing.
    /// </summary>
    static byte[] WriteImageResources(ImGearMetadataTree pMetadata)
    {
      byte[] result = new byte[0];

      ImGearMetadataNode pNode = null;

      short wID = 0;
      int dataSize = 0;

      for (int i = 0; i < pMetadata.Children.Count; i++)
      {
        pNode = pMetadata.Children[i];

        // Check if resource is a "branch"
        if (pNode is ImGearMetadataTree)
        {
          ImGearMetadataTree eChild = (ImGearMetadataTree)pNode;
          ImGearMetadataNode pResNode = null;
          // Tags above 32767 turn negative in the short cast, for example 40000 becomes -25536,
          // and are then dropped by the wID > 0 test.
          wID = (short)pNode.Tag;
          dataSize = 0;

          byte[] data = new byte[0];
          String name = null;

          for (int j = 0; j < eChild.Children.Count; j++)
          {
            pResNode = eChild.Children[j];
            if (pResNode is ImGearMetadataLeaf)
            {
              ImGearMetadataLeaf pLeaf = (ImGearMetadataLeaf)pResNode;

              if (pLeaf.NativeType is ImGearNativeDataTypes)
              {
                ImGearNativeDataTypes NativeType = (ImGearNativeDataTypes)pLeaf.NativeType;
                if (NativeType == ImGearNativeDataTypes.RAW_DATA && pLeaf.Tag == 4)
                {
                  data = (byte[])pLeaf.Data;
                  continue;
                }

                // Tag 2 is the declared size; it is written as the size field without being
                // compared to data.Length.
                if ((NativeType == ImGearNativeDataTypes.UINT16 || NativeType == ImGearNativeDataTypes.INT16) &&
                  pResNode.Tag == 2)
                {
                  dataSize = (int)((ImGearMetadataLeaf)pResNode).Data;

                  continue;
                }

                if (NativeType == ImGearNativeDataTypes.STRING &&
                  pResNode.Tag == 1008)
                {
                  name = (string)((ImGearMetadataLeaf)pResNode).Data;

                  // Names are capped at 0xFE (254) characters.
                  if (name.Length > 0xFE)
                  {
                    name = name.Substring(0, 0xFE);
                  }
                }
              }
            }
            else
            {
              // A non-leaf child tagged 1028 is taken as an IPTC tree; its serialized bytes become
              // the data and also set the size.
              if (pResNode.Tag == 1028)
              {
                data = IptcSerializer.GetBytes((ImGearMetadataTree)pResNode);
                dataSize = data.Length;
              }
            }
          }

          // Skip items without an id or without data; there is nothing to save for them.

          if (wID > 0 && dataSize > 0 && data.Length > 0)
          {
            int[] sizeValues = new int[] { dataSize };
            short[] idValues = new short[] { wID };
            byte[] packed;
            string signature = ResourceStrings.Bm();

            // Signature
            result = (byte[])ArrayCodec.ResizeArray(result, result.Length + signature.Length);
            for (int j = 0; j < signature.Length; j++)
            {
              // Each character is cast to one byte and placed at the end of the grown array.
              result[result.Length - signature.Length + j] = (byte)signature[j];
            }

            // ID
            result = (byte[])ArrayCodec.ResizeArray(result, result.Length + 2);
            // Packed in the same DrawMode.DrawAlt order the readers set on the stream, so the id
            // round-trips through ReadImageResourceBlocks.
            packed = ArrayCodec.PackShorts(2, idValues, 0, DrawMode.DrawAlt);
            result[result.Length - 2] = packed[0];
            result[result.Length - 1] = packed[1];

            // Write name as a Pascal string padded to an even size; an empty name still takes two zero bytes
            //
            if (name != null)
            {
              byte[] stringData = ByteStringCodec.GetBytes(name);
              // nPadding is 1 when the byte count is even: a 4-byte name takes 1+4+1 = 6 bytes, a
              // 3-byte name 1+3 = 4.
              int nPadding = 1 - ((stringData.Length) % 2);
              result = (byte[])ArrayCodec.ResizeArray(result, result.Length + 1 + stringData.Length + nPadding);
              // The length byte goes at the start of the newly added region, the name bytes
              // follow, and the pad, if any, is the last byte.
              result[result.Length - 1 - stringData.Length - nPadding] = (byte)stringData.Length;
              for (int j = 0; j < stringData.Length; j++)
              {
                result[result.Length - (stringData.Length + nPadding) + j] = stringData[j];
              }
            }
            else
            {
              result = (byte[])ArrayCodec.ResizeArray(result, result.Length + 2);
              result[result.Length - 2] = (byte)0x00;
              result[result.Length - 1] = (byte)0x00;
            }

            // Store size of "dataSize", FOUR bytes
            //
            result = (byte[])ArrayCodec.ResizeArray(result, result.Length + 4);
            // The size field is dataSize from the tag 2 leaf or the IPTC length, not data.Length.
            packed = ArrayCodec.PackInts(4, sizeValues, 0, DrawMode.DrawAlt);
            result[result.Length - 4] = packed[0];
            result[result.Length - 3] = packed[1];
            result[result.Length - 2] = packed[2];
            result[result.Length - 1] = packed[3];

            // Write data
            result = (byte[])ArrayCodec.ResizeArray(result, result.Length + data.Length);
            for (int j = 0; j < data.Length; j++)
            {
              result[result.Length - data.Length + j] = data[j];
            }

            // Make sure that backed out to a even offset
            if ((dataSize % 2) > 0)
            {
              // One extra byte after odd-sized data matches the pad skip in
              // ReadImageResourceBlocks, for example size 5 is followed by 1 byte.
              result = (byte[])ArrayCodec.ResizeArray(result, result.Length + 1);
            }
          }
        }
      }

      return result;
    }

    #endregion
    #endregion
  }
}
