/*
 * Reads and writes IPTC metadata, a run of datasets that each hold a marker byte, a record number,
 * a dataset id, a big-endian two-byte length (with an extended form for long data) and the
 * payload. ReadTags parses a stream into a tree with one subtree per record and one leaf per
 * dataset, using _tagMap to decide how each payload is decoded. ToBytes walks such a tree back
 * into bytes through InterpretGetTagRec and Transform. Both directions keep a text-encoding state
 * that starts at the CP1252 conversion and switches to UTF-8 once record 1 dataset 90 ends with
 * CoreDefs.CodePage2022JP, so that dataset must come before the text it governs. GetIptcMetaInfo
 * and SetIptcMetaInfo find, replace or remove the IPTC subtree inside a TIFF, EXIF or JPEG
 * metadata tree.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Formats {
   /// <summary>
   /// Holds only static members; the private constructor keeps it from being instantiated.
   /// </summary>
   internal class ImGearIPTC {
      /// <summary>
      /// Every dataset starts with this byte. ReadTags stops at the first byte that differs, and
      /// GetBytes writes it ahead of each dataset it emits.
      /// </summary>
      private const int _recordMarker = 0x1C;
      /// <summary>
      /// Lookup table keyed by (record, dataset id) that gives the native type used to decode or
      /// encode the payload, plus an extra value that GetTagRecDecode passes out. Lookup is a
      /// linear scan and the first matching entry wins. Pairs not listed fall back to type Unknown,
      /// which passes raw bytes through. IPTCUnknown entries have their type inferred from the data
      /// length on read, or from the value's array type on write.
      /// </summary>
      private static _TagMap[] _tagMap = new _TagMap[] {
                new _TagMap(1, 0x00, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(1, 0x05, ImGearNativeDataTypes.ByteArray, 1024),
                new _TagMap(1, 0x14, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(1, 0x16, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(1, 0x1E, ImGearNativeDataTypes.ByteArray, 10),
                new _TagMap(1, 0x28, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(1, 0x32, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(1, 0x3C, ImGearNativeDataTypes.ByteArray, 1),
                new _TagMap(1, 0x46, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(1, 0x50, ImGearNativeDataTypes.ByteArray, 11),
                new _TagMap(1, 0x5A, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(1, 0x64, ImGearNativeDataTypes.ByteArray, 80),
                new _TagMap(1, 0x78, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(1, 0x7A, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(2, 0,  ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(2, 3,  ImGearNativeDataTypes.ByteArray, 67),
                new _TagMap(2, 4,  ImGearNativeDataTypes.ByteArray, 68),
                new _TagMap(2, 5,  ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 7,  ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 8,  ImGearNativeDataTypes.ByteArray, 2),
                new _TagMap(2, 0x0A, ImGearNativeDataTypes.ByteArray, 1),
                new _TagMap(2, 0x0C, ImGearNativeDataTypes.ByteArray, 236),
                new _TagMap(2, 0x0F, ImGearNativeDataTypes.ByteArray, 3),
                new _TagMap(2, 0x14, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x16, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x19, ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 0x1A, ImGearNativeDataTypes.ByteArray, 3),
                new _TagMap(2, 0x1B, ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 0x1E, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x23, ImGearNativeDataTypes.ByteArray, 11),
                new _TagMap(2, 0x25, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x26, ImGearNativeDataTypes.ByteArray, 11),
                new _TagMap(2, 0x28, ImGearNativeDataTypes.ByteArray, 256),
                new _TagMap(2, 0x2A, ImGearNativeDataTypes.ByteArray, 2),
                new _TagMap(2, 0x2D, ImGearNativeDataTypes.ByteArray, 10),
                new _TagMap(2, 0x2F, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x32, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x37, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x3C, ImGearNativeDataTypes.ByteArray, 11),
                new _TagMap(2, 0x3E, ImGearNativeDataTypes.ByteArray, 8),
                new _TagMap(2, 0x3F, ImGearNativeDataTypes.ByteArray, 11),
                new _TagMap(2, 0x41, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x46, ImGearNativeDataTypes.ByteArray, 10),
                new _TagMap(2, 0x4B, ImGearNativeDataTypes.ByteArray, 1),
                new _TagMap(2, 0x50, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x55, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x5A, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x5C, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x5F, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x64, ImGearNativeDataTypes.ByteArray, 3),
                new _TagMap(2, 0x65, ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 0x67, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x69, ImGearNativeDataTypes.ByteArray, 256),
                new _TagMap(2, 0x6E, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x73, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x74, ImGearNativeDataTypes.ByteArray, 128),
                new _TagMap(2, 0x76, ImGearNativeDataTypes.ByteArray, 128),
                new _TagMap(2, 0x78, ImGearNativeDataTypes.ByteArray, 2000),
                new _TagMap(2, 0x7A, ImGearNativeDataTypes.ByteArray, 32),
                new _TagMap(2, 0x7D, ImGearNativeDataTypes.Unknown, 7360),
                new _TagMap(2, 0x82, ImGearNativeDataTypes.ByteArray, 2),
                new _TagMap(2, 0x83, ImGearNativeDataTypes.ByteArray, 1),
                new _TagMap(2, 0x87, ImGearNativeDataTypes.ByteArray, 3),
                new _TagMap(2, 0x96, ImGearNativeDataTypes.ByteArray, 2),
                new _TagMap(2, 0x97, ImGearNativeDataTypes.ByteArray, 6),
                new _TagMap(2, 0x98, ImGearNativeDataTypes.ByteArray, 2),
                new _TagMap(2, 0x99, ImGearNativeDataTypes.ByteArray, 6),
                new _TagMap(2, 0x9A, ImGearNativeDataTypes.ByteArray, 64),
                new _TagMap(2, 0xC8, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(2, 0xC9, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(2, 0xCA, ImGearNativeDataTypes.Unknown, 0),
                new _TagMap(3, 0,  ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x0A, ImGearNativeDataTypes.Unknown, 16),
                new _TagMap(3, 0x14, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x1E, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x28, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x32, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x37, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x3C, ImGearNativeDataTypes.Byte, 2),
                new _TagMap(3, 0x40, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x41, ImGearNativeDataTypes.Byte, 4),
                new _TagMap(3, 0x42, ImGearNativeDataTypes.Unknown, 0),
                new _TagMap(3, 0x46, ImGearNativeDataTypes.Unknown, 0),
                new _TagMap(3, 0x50, ImGearNativeDataTypes.Unknown, 131072),
                new _TagMap(3, 0x54, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x55, ImGearNativeDataTypes.Unknown, 0),
                new _TagMap(3, 0x56, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x5A, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x64, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x66, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x6E, ImGearNativeDataTypes.Unknown, 4),
                new _TagMap(3, 0x78, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x7D, ImGearNativeDataTypes.Byte, 0),
                new _TagMap(3, 0x82, ImGearNativeDataTypes.Byte, 1),
                new _TagMap(3, 0x87, ImGearNativeDataTypes.Byte, 0),
                new _TagMap(3, 0x8C, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(3, 0x91, ImGearNativeDataTypes.UInt16, 1),
                new _TagMap(7, 0x0A, ImGearNativeDataTypes.SByte, 1),
                new _TagMap(7, 0x14, ImGearNativeDataTypes.IPTCUnknown, 0),
                new _TagMap(7, 0x5A, ImGearNativeDataTypes.IPTCUnknown, 0),
                new _TagMap(7, 0x5F, ImGearNativeDataTypes.IPTCUnknown, 0),
                new _TagMap(8, 0x0A, ImGearNativeDataTypes.Unknown, 0),
                new _TagMap(9, 0x0A, ImGearNativeDataTypes.IPTCUnknown, 0),
            };

      private ImGearIPTC() {
      }

      /// <summary>
      /// Returns the child subtree of parent for the given record number, creating and appending
      /// one if none exists. Record numbers outside the switch all map to
      /// ImGearIPTCRecordTags.Unknown, so they share a single subtree.
      /// </summary>
      private static ImGearMetadataTree FindTagFormatNode(ImGearMetadataTree parent, int recordTag) {
         ImGearIPTCRecordTags t = ImGearIPTCRecordTags.Unknown;
         switch (recordTag) {
            case 0x01: t = ImGearIPTCRecordTags.Record_1_Envelope; break;
            case 0x02: t = ImGearIPTCRecordTags.Record_2_Application; break;
            case 0x03: t = ImGearIPTCRecordTags.Record_3_NewsPhoto; break;
            case 0x07: t = ImGearIPTCRecordTags.Record_7_PreObject; break;
            case 0x08: t = ImGearIPTCRecordTags.Record_8_ObjectData; break;
            case 0x09: t = ImGearIPTCRecordTags.Record_9_PostObject; break;
         }
         ImGearMetadataTree node = null;
         for (int i = 0; i < parent.Children.Count; i++) {
            ImGearMetadataNode child = parent.Children[i];
            // The loop does not break, so if several children carry the same tag, the last one
            // found is used.
            if (child is ImGearMetadataTree && child.Tag == (int)t) {
               node = (ImGearMetadataTree)child;
            }
         }
         if (node == null) {
            node = new ImGearMetadataTree(ImGearMetadataFormats.IPTC, (int)t);
            int index = parent.Children.Add(node);
         }
         return node;
      }

      /// <summary>Guesses the native type from the length of the tag data.</summary>
      private static ImGearNativeDataTypes InterpretTagNativeType(IPTCTag tag) {
         ImGearNativeDataTypes retval = ImGearNativeDataTypes.Unknown;
         // Length 1 gives Byte and length 2 gives UInt16; 3, 4 and every other length (including
         // 0) give UInt32. ReadTags only calls this for table entries typed IPTCUnknown.
         switch (tag.Data.Length) {
            case 1:  retval = ImGearNativeDataTypes.Byte; break;
            case 2:  retval = ImGearNativeDataTypes.UInt16; break;
            case 3:  retval = ImGearNativeDataTypes.UInt32; break;
            case 4:
            default: retval = ImGearNativeDataTypes.UInt32; break;
         }
         return retval;
      }

      /// <summary>Gets the native type from the array type of the value.</summary>
      private static ImGearNativeDataTypes InterpretTagNativeType(IPTCTag tag, object value) {
         // Used on the write path. It accepts only byte, short or int arrays (signed or unsigned)
         // and reports PARAMDATATYPEUNSUPPORTED for anything else, such as a string.
         ImGearNativeDataTypes retval = ImGearNativeDataTypes.Unknown;
         if (value is byte[] || value is sbyte[]) {
            retval = ImGearNativeDataTypes.Byte;
         } else if (value is short[] || value is ushort[]) {
            retval = ImGearNativeDataTypes.UInt16;
         } else if (value is int[] || value is uint[]) {
            retval = ImGearNativeDataTypes.UInt32;
         } else {
            ImGearException.ThrowError(ImGearErrorCodes.PARAMDATATYPEUNSUPPORTED);
         }
         return retval;
      }

      /// <summary>GetTagRecDecode given the retrieved record # and tag, get the reconciled record # and tag.  The values may be modified if the tag
      /// is a bucket.</summary>
      private static void GetTagRecDecode(IPTCTag tag, out int record, out int tagModified, out ImGearNativeDataTypes nativeType) {
         // When no table entry matches, record is the dataset's own tag id, nativeType stays
         // Unknown and tagModified is the data length. When an entry matches, the out parameter
         // named record receives the tag id, not the record number.
         record = tag.TagId;
         nativeType = ImGearNativeDataTypes.Unknown;
         tagModified = tag.Data.Length;
         // First match wins. Because the scan compares both rec and tagid, the same dataset id in
         // a different record falls through to the defaults set above.
         for (int i = 0; i < _tagMap.Length; ++i) {
            if ((_tagMap[i].rec == tag.Rec) && (_tagMap[i].tagid == tag.TagId)) {
               record = _tagMap[i].tagid;
               nativeType = _tagMap[i].datatype;
               tagModified = _tagMap[i].extra;
               break;
            }
         }
      }

      /// <summary>
      /// Maps a record subtree's numeric tag (1, 2, 3, 7, 8 or 9) to its per-record format, which
      /// ReadTags stamps on each leaf; any other tag keeps the node's own format.
      /// </summary>
      private static ImGearMetadataFormats GetMetaFormat(ImGearMetadataTree node) {
         ImGearMetadataFormats retval = node.Format;
         switch (node.Tag) {
            case 1: retval = ImGearMetadataFormats.IPTC_Record_1_Envelope; break;
            case 2: retval = ImGearMetadataFormats.IPTC_Record_2_Application; break;
            case 3: retval = ImGearMetadataFormats.IPTC_Record_3_NewsPhoto; break;
            case 7: retval = ImGearMetadataFormats.IPTC_Record_7_PreObject; break;
            case 8: retval = ImGearMetadataFormats.IPTC_Record_8_ObjectData; break;
            case 9: retval = ImGearMetadataFormats.IPTC_Record_9_PostObject; break;
         }
         return retval;
      }

      /// <summary>
      /// Turns raw payload bytes into the value stored in a leaf. UInt16 and Int16 become short[],
      /// UInt32 becomes int[], ByteArray becomes a string, and every other type (Byte, SByte,
      /// Unknown) leaves the byte array as is. Transform expects these same value types back when
      /// writing.
      /// </summary>
      private static object IPTCTagDataTypeToObjectType(byte[] data, ImGearNativeDataTypes nativeDataType, TranslationFormatType translationType) {
         object value;

         switch (nativeDataType) {
            case ImGearNativeDataTypes.Int16:
            case ImGearNativeDataTypes.UInt16: {
                  // Rounds up to whole shorts, so 5 bytes gives 3 entries: two big-endian pairs,
                  // then the last byte.
                  short[] buffer = new short[(data.Length + 1) >> 1];
                  int tagOffset = 0;
                  for (int i = 0; i < data.Length / 2; ++i) {
                     buffer[i] = EndianConverter.ConvertToInt16(data, tagOffset, Endian.BigEndian);
                     tagOffset += 2;
                  }
                  if ((data.Length & 1) == 1) {
                     // An odd trailing byte is stored as the plain value of the last short, not
                     // shifted into its high byte; 5 bytes ending in 0x07 leave 7 in the third
                     // entry.
                     buffer[buffer.Length - 1] = data[data.Length - 1];
                  }
                  value = buffer;
                  break;
               }
            case ImGearNativeDataTypes.UInt32: {
                  // Rounds up to whole ints, so 6 bytes gives 2 entries.
                  int[] buffer = new int[(data.Length + 3) >> 2];
                  int tagOffset = 0;
                  for (int i = 0; i < data.Length / 4; ++i) {
                     buffer[i] = EndianConverter.ConvertToInt32(data, tagOffset, Endian.BigEndian);
                     tagOffset += 4;
                  }
                  // The leftover 1 to 3 bytes are copied into the front of a zeroed 4-byte array
                  // and read big-endian, so trailing bytes AB CD become 0xABCD0000.
                  if ((data.Length & 3) > 0) {
                     byte[] bytes = new byte[4];
                     int j = 0;
                     for (; tagOffset < data.Length; ++tagOffset) {
                        bytes[j] = data[tagOffset];
                        j++;
                     }
                     buffer[buffer.Length - 1] = EndianConverter.ConvertToInt32(bytes, 0, Endian.BigEndian);
                  }
                  value = buffer;
                  break;
               }
            case ImGearNativeDataTypes.ByteArray:
               switch (translationType) {
                  // Which text decoding applies depends on the state ReadTags passes in, not on
                  // the table entry.
                  case TranslationFormatType.UTF16: value = System.Text.Encoding.Unicode.GetString(data);
                     break;
                  case TranslationFormatType.UTF8: value = System.Text.Encoding.UTF8.GetString(data);
                     break;
                  default:
                  case TranslationFormatType.Unknown: value = UnicodeUTF8.CP1252Conv2String(data.Length, data, 0);
                     break;
               }
               break;
            default:
               value = data;
               break;
         }
         return value;
      }

      /// <summary>
      /// Parses datasets from the reader's current position into a new tree tagged tagId. Each
      /// record gets its own subtree (via FindTagFormatNode), and each dataset becomes a leaf whose
      /// tag is its dataset id.
      /// </summary>
      public static ImGearMetadataTree ReadTags(ImGearStreamIO reader, ImGearMetadataFormats iptcformat, int tagId) {
         int bytesRead = 0, i, record, extra;
         ImGearNativeDataTypes nativeDataType;
         ImGearMetadataTree ret = null;
         TranslationFormatType translationType = TranslationFormatType.Unknown;
         // Dataset headers are big-endian, so the caller's byte order is saved here and restored
         // in the finally block, even when reading throws.
         Endian save = reader.ByteOrder;
         reader.ByteOrder = Endian.BigEndian;

         // A single header object is reused for every dataset; Read overwrites Rec, TagId and
         // DataLen on each pass.
         IPTCTag iptc = new IPTCTag();
         try {
            ret = new ImGearMetadataTree(iptcformat, tagId);
            // The marker byte is consumed by the check, and any other byte ends the loop. Reaching
            // the end of the stream also ends it.
            while ((reader.Position < reader.Length) && (reader.ReadByte() == _recordMarker)) {
               iptc.Read(reader);
               // DataLen is a signed short, so the mask removes sign extension; a field of 0x8004
               // reads as 32772 here, not a negative number.
               int dataLen = iptc.DataLen & 0xFFFF;
               bytesRead = -1;
               // A set high bit in the length marks an extended length field.
               if ((dataLen & 0x8000) == 0) {
                  bytesRead = dataLen;
               } else {
                  // In the extended form, the low 15 bits give how many following bytes hold the
                  // real length.
                  int lenCount = dataLen & 0x7FFF;
                  // If the length bytes would reach the end of the stream, bytesRead stays -1. No
                  // leaf is added, and the loop continues with the next byte.
                  if (reader.Position + lenCount < reader.Length) {
                     iptc.Data = null;
                     byte[] lenArray = reader.ReadByteArray(lenCount);
                     bytesRead = 0;
                     // Builds the length big-endian, so the 4 bytes 00 00 9C 40 give 40000.
                     for (i = 0; i < lenCount; ++i) bytesRead = (bytesRead << 8) + lenArray[i];
                  }
               }

               if (bytesRead >= 0) {
                  ImGearMetadataTree iptcNode = FindTagFormatNode(ret, iptc.Rec);
                  // A length that runs past the end of the stream is cut down to the bytes that
                  // remain, so a truncated dataset still yields a shorter leaf.
                  if (reader.Position + bytesRead > reader.Length) bytesRead = (int)(reader.Length - reader.Position);
                  iptc.Data = reader.ReadByteArray(bytesRead);
                  GetTagRecDecode(iptc, out record, out extra, out nativeDataType);
                  // Only IPTCUnknown table entries get a type from the payload length; entries
                  // that are Unknown, or missing from the table, keep Unknown and stay raw bytes.
                  if (nativeDataType == ImGearNativeDataTypes.IPTCUnknown) nativeDataType = InterpretTagNativeType(iptc);
                  object value;
                  // The current text encoding applies only to records 2 through 6 and record 8.
                  // Records 1, 7 and 9 are always decoded with the default conversion.
                  if (((iptc.Rec >= (int)ImGearIPTCRecordTags.Record_2_Application) && 
                     (iptc.Rec <= (int)ImGearIPTCRecordTags.Record_6_News)) ||
                     (iptc.Rec == (int)ImGearIPTCRecordTags.Record_8_ObjectData)) {
                     value = IPTCTagDataTypeToObjectType(iptc.Data, nativeDataType, translationType);
                  } else {
                     value = IPTCTagDataTypeToObjectType(iptc.Data, nativeDataType, TranslationFormatType.Unknown);
                  }

                  // Record 1 dataset 90 is in the table as ByteArray, so its value is a string
                  // here. If it ends with CoreDefs.CodePage2022JP, UTF-8 is used for text in the
                  // later datasets of the records listed above, but not for any dataset already
                  // read.
                  if (iptc.Rec == (int)ImGearIPTCRecordTags.Record_1_Envelope && record == 90) {
                     string str = value as string;
                     if (str != null) {
                        if (str.EndsWith(CoreDefs.CodePage2022JP)) translationType = TranslationFormatType.UTF8;
                     }
                  }

                  // The leaf's tag is the dataset id taken from GetTagRecDecode, its format comes
                  // from its record subtree, and its native type is the one used to decode it.
                  int index = iptcNode.Children.Add(new ImGearMetadataLeaf(GetMetaFormat(iptcNode), record, value, nativeDataType, false));
               }
            }
         } finally {
            reader.ByteOrder = save;
         }
         return ret;
      }

      /// <summary>
      /// Serialises every leaf under each record subtree whose tag lies between Record_1_Envelope
      /// and Record_9_PostObject, in child order. Other children and deeper subtrees are skipped,
      /// so a tree with no records gives an empty array.
      /// </summary>
      private static byte[] GetBytes(ImGearMetadataTree iptcMeta) {
         byte[] buffer = new byte[0];
         ImGearMetadataNode node = null;
         IPTCTag iptc = new IPTCTag();
         TranslationFormatType translationType = TranslationFormatType.Unknown;

         for (int i = 0; i < iptcMeta.Children.Count; ++i) {
            node = iptcMeta.Children[i];
            if (node is ImGearMetadataTree) {
               if (node.Tag >= (int)ImGearIPTCRecordTags.Record_1_Envelope &&
                   node.Tag <= (int)ImGearIPTCRecordTags.Record_9_PostObject) {
                  ImGearMetadataNode child = null;
                  for (int j = 0; j < ((ImGearMetadataTree)node).Children.Count; ++j) {
                     child = ((ImGearMetadataTree)node).Children[j];
                     if (child is ImGearMetadataLeaf) {
                        ImGearMetadataLeaf childLeaf = (ImGearMetadataLeaf)child;
                        // Data is emptied before encoding so that Transform builds the payload
                        // (and any extended length prefix) from scratch for this leaf.
                        iptc.Data = new byte[0];
                        buffer = (byte[])Util.SetSizeOfArray(buffer, buffer.Length + 1);
                        buffer[buffer.Length - 1] = _recordMarker;
                        // The record number and dataset id are truncated to a byte each, as the
                        // header allows.
                        iptc.Rec = (byte)(node).Tag;
                        iptc.TagId = (byte)((childLeaf).Tag);
                        // Encodes the leaf value into iptc.Data and sets iptc.DataLen, using the
                        // text encoding chosen by earlier leaves.
                        InterpretGetTagRec(iptc, childLeaf.Data, translationType);
                        buffer = (byte[])Util.SetSizeOfArray(buffer, buffer.Length + 4);
                        buffer[buffer.Length - 4] = iptc.Rec;
                        buffer[buffer.Length - 3] = iptc.TagId;
                        // Header layout after the marker: record, dataset id, then DataLen as two
                        // big-endian bytes. A 5-byte value in record 2 dataset 0x19 is written as
                        // 1C 02 19 00 05 followed by the 5 bytes.
                        short[] temp = new short[1] { iptc.DataLen };
                        byte[] temp2 = Util.ToByteArray(2, temp, 0, Endian.BigEndian);
                        buffer[buffer.Length - 2] = temp2[0];
                        buffer[buffer.Length - 1] = temp2[1];
                        buffer = (byte[])Util.SetSizeOfArray(buffer, buffer.Length + iptc.Data.Length);
                        // Fills the newly added tail from the back, so the payload lands right
                        // after the header just written.
                        for (int k = iptc.Data.Length - 1, m = buffer.Length - 1; k >= 0; --k, --m) {
                           buffer[m] = iptc.Data[k];
                        }
                        // Mirrors ReadTags: after a record 1 dataset 90 string ending with
                        // CoreDefs.CodePage2022JP, ByteArray values in all later leaves are
                        // encoded as UTF-8. The leaf itself has already been encoded by this
                        // point.
                        if ((node.Tag == (int)ImGearIPTCRecordTags.Record_1_Envelope) &&
                            (childLeaf.Tag == 90)) {
                           if ((childLeaf.Data is string) && (((string)childLeaf.Data).EndsWith(CoreDefs.CodePage2022JP))) {
                              translationType = TranslationFormatType.UTF8;
                           }
                        }
                     }
                  }
               }
            }
         }
         return buffer;
      }

      /// <summary>
      /// Text encoding state shared between datasets; ReadTags and GetBytes start from Unknown,
      /// which means the CP1252 conversion.
      /// </summary>
      private enum TranslationFormatType {
         Unknown = 0,
         UTF16 = 1,
         UTF8 = 2,
      }

      /// <summary>
      /// One row of _tagMap: record number, dataset id, native type and the extra value.
      /// </summary>
      private class _TagMap {
         public int rec;
         public int tagid;
         public ImGearNativeDataTypes datatype;
         public int extra;

         public _TagMap(int recI, int tagI, ImGearNativeDataTypes typeI, int extraI) {
            rec = recI;
            tagid = tagI;
            datatype = typeI;
            extra = extraI;
         }
      }

      /// <summary>
      /// Header and payload of one dataset. DataLen holds the raw two-byte length field, including
      /// the extended-form flag bit.
      /// </summary>
      private class IPTCTag {
         public byte Rec;
         public byte TagId;
         public short DataLen;
         public byte[] Data;

         public IPTCTag() {
         }
         /// <summary>
         /// Reads the 4 bytes that follow the marker. The length is read in the reader's current
         /// byte order, which ReadTags sets to big-endian.
         /// </summary>
         public void Read(ImGearStreamIO reader) {
            this.Rec = reader.ReadByte();
            this.TagId = reader.ReadByte();
            this.DataLen = reader.ReadShort();
         }
      }

      /// <summary>Encodes the value into the data of the tag.</summary>
      private static void InterpretGetTagRec(IPTCTag iptc, object value, TranslationFormatType translationType) {
         int maxTags, bucketTags;
         ImGearNativeDataTypes type;
         // Only the table's type is used here. The table match is on the header's Rec and TagId,
         // which GetBytes sets before calling.
         GetTagRecDecode(iptc, out maxTags, out bucketTags, out type);
         // IPTCUnknown entries take their type from the value's array type. Unlisted datasets stay
         // Unknown, so Transform expects them to hold a byte[].
         if (type == ImGearNativeDataTypes.IPTCUnknown) {
            type = InterpretTagNativeType(iptc, value);
         }
         Transform(iptc, type, bucketTags, value, translationType);
      }
      /// <summary>
      /// Encodes value according to type, then writes the length field and payload into iptc.
      /// iptc.Data must be empty on entry, because the payload is appended after whatever Data
      /// already holds.
      /// </summary>
      private static void Transform(IPTCTag iptc, ImGearNativeDataTypes type, int bucketTags, object value, TranslationFormatType translationType) {
         byte[] bArray = new byte[10];
         const Endian byteOrder = Endian.BigEndian;
         // The cast in each case must match what ReadTags stores: short[] for 16-bit types, int[]
         // for 32-bit types, a string for ByteArray and byte[] otherwise. Any other value type
         // throws InvalidCastException.
         switch (type) {
            case ImGearNativeDataTypes.Int16: {
                  short[] sValue = (short[])value;
                  bArray = Util.ToByteArray(sValue.Length * 2, sValue, 0, byteOrder);
                  break;
               }
            case ImGearNativeDataTypes.UInt16: {
                  short[] sValue = (short[])value;
                  bArray = Util.ToByteArray(sValue.Length * 2, sValue, 0, byteOrder);
                  break;
               }
            case ImGearNativeDataTypes.Int32: {
                  int[] iValue = (int[])value;
                  bArray = Util.ToByteArray(iValue.Length * 4, iValue, 0, byteOrder);
                  break;
               }
            case ImGearNativeDataTypes.UInt32: {
                  int[] iValue = (int[])value;
                  bArray = Util.ToByteArray(iValue.Length * 4, iValue, 0, byteOrder);
                  break;
               }
            case ImGearNativeDataTypes.ByteArray: {
                  switch (translationType) {
                     case TranslationFormatType.UTF16:
                        bArray = UnicodeUTF8.String2UTF16BE((string)value, byteOrder);
                        break;
                     case TranslationFormatType.UTF8:
                        bArray = UnicodeUTF8.String2UTF8((string)value);
                        break;
                     default:
                        bArray = UnicodeUTF8.String2CP1252Conv((string)value);
                        break;
                  }
                  break;
               }
            // Byte, SByte, Unknown and other types pass through as raw bytes.
            default:
               bArray = (byte[])value;
               break;
         }

         // Lengths below 0x8000 fit the two-byte length field as they are. Larger data gets the
         // extended form: the length field is set to 0x8004 and a 4-byte big-endian length is put
         // ahead of the data, so a 40000-byte value is written as a length field of 0x8004, then
         // 00 00 9C 40, then the data.
         if (bArray.Length < 0x8000) {
            iptc.DataLen = (short)(bArray.Length);
         } else {
            int[] st = new int[1] { (int)(bArray.Length) };
            iptc.DataLen = unchecked((short)0x8004);
            // This makes room for the 4-byte length at the front of Data; the payload is appended
            // after it below.
            iptc.Data = (byte[])Util.SetSizeOfArray(iptc.Data, 4);
            byte[] temp = Util.ToByteArray(4, st, 0, Endian.BigEndian);
            Array.Copy(temp, 0, iptc.Data, 0, temp.Length);
         }
         // Grows Data by the payload size, then copies the payload into the tail from the back.
         // This puts it after the extended length when one is present.
         iptc.Data = (byte[])Util.SetSizeOfArray(iptc.Data, iptc.Data.Length + bArray.Length);
         for (int k = bArray.Length - 1, m = iptc.Data.Length - 1; k >= 0; --k, --m) {
            iptc.Data[m] = bArray[k];
         }
      }

      /// <summary>Given the meta-tree, get the bytes of the tag.</summary>
      public static byte[] ToBytes(ImGearMetadataTree meta) {
         byte[] retVal = null;

         // A null tree gives null, not an empty array.
         if (meta != null) {
            retVal = ImGearIPTC.GetBytes(meta);
         }
         return retVal;
      }

      /// <summary>Gets the IPTC Metadata subtree if it exists.</summary>
      /// <param name="tiffMeta">the head tree</param>
      /// <returns>null if not found</returns>
      internal static ImGearMetadataTree GetIptcMetaInfo(ImGearMetadataHead tiffMeta) {
         ImGearMetadataTree iptcMeta = null;
         Enum[] path = null;
         // Which lookup applies depends on the format of the head's first child; any other format
         // returns null. The head must have a child, because its Format is read here.
         switch (tiffMeta.Child.Format) {
            case ImGearMetadataFormats.TIFF:
               var tiffTree = tiffMeta.Child as ImGearMetadataTree;
               // In TIFF, the IPTC subtree is a direct child tagged with the TIFF IPTC id.
               iptcMeta = tiffTree.Children.Find(ImGearTIFTagIDs.ImGearTIFTagIDs_IPTC) as ImGearMetadataTree;
               break;
            case ImGearMetadataFormats.EXIF:
               path = new Enum[] { ImGearTIFTagIDs.ImGearTIFTagIDs_TIFF, ImGearTIFTagIDs.ImGearTIFTagIDs_IPTC };
               iptcMeta = tiffMeta.Find(path) as ImGearMetadataTree;
               break;
            case ImGearMetadataFormats.JPEG:
               // In JPEG, the search goes through the two APP13 levels to the IPTC node, then one
               // level further to the IPTC child below it. This matches the wrapper node that
               // SetIptcMetaInfo adds.
               path = new Enum[] { ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag1, ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag2,
                                   ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC };
               ImGearMetadataTree psTree = (ImGearMetadataTree)tiffMeta.Find(path);
               if (psTree != null) {
                  iptcMeta = psTree.Children.Find(ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC) as ImGearMetadataTree;
               }
               break;
         }
         return iptcMeta;
      }

      /// <summary>Given the existing metadata tree node, add or change the IPTC node.</summary>
      /// <param name="tiffMeta">the head tree</param>
      /// <param name="iptcMeta">the IPTC subtree.  if null, will remove the IPTC subtree</param>
      internal static void SetIptcMetaInfo(ImGearMetadataHead tiffMeta, ImGearMetadataTree iptcMeta) {
         // Replaces or removes the IPTC subtree. Any existing IPTC entry is removed first, so
         // repeated calls leave at most one copy at the locations this method touches.
         if (tiffMeta.Child == null) {
            ImGearException.ThrowError(ImGearErrorCodes.NODATA, "TIFF");
         }
         var tiffTree = (ImGearMetadataTree)tiffMeta.Child;
         ImGearMetadataTree exifTree = null;
         switch (tiffMeta.Child.Format) {
            case ImGearMetadataFormats.TIFF:
            case ImGearMetadataFormats.EXIF:
               ImGearMetadataTree newExifTree = null;
               // In TIFF the root itself holds the tags. In EXIF, a TIFF subtree is found or
               // created under the root.
               if (tiffMeta.Child.Format == ImGearMetadataFormats.TIFF) {
                  newExifTree = tiffTree;
               } else {
                  newExifTree = tiffTree.Children.Find(ImGearMetadataFormats.TIFF) as ImGearMetadataTree;
                  if (newExifTree == null) {
                     newExifTree = new ImGearMetadataTree(ImGearMetadataFormats.TIFF, (int)ImGearTIFTagIDs.ImGearTIFTagIDs_TIFF);
                     int index = tiffTree.Children.Add(newExifTree);
                  }
               }
               if (newExifTree != null) {
                  // Both the plain TIFF IPTC tag and any IPTC entry inside the IPTR subtree are
                  // removed, so the new tree is the only copy left.
                  newExifTree.Children.Remove((int)ImGearTIFTagIDs.ImGearTIFTagIDs_IPTC);   // in TIFF, remove the tag.
                  exifTree = newExifTree.Children.Find(ImGearTIFTagIDs.ImGearTIFTagIDs_IPTR) as ImGearMetadataTree;   // Photoshop Res Meta
                  if (exifTree != null) {
                     exifTree.Children.Remove((int)ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC);
                  }
                  // When iptcMeta is null, the removals above are the whole effect.
                  if (iptcMeta != null) {   // set new tree
                     newExifTree.Children.Add(iptcMeta);
                     // The caller's tree is relabelled in place, taking the TIFF format and the
                     // TIFF IPTC tag id, so its old format and tag are lost.
                     iptcMeta.Format = ImGearMetadataFormats.TIFF;
                     iptcMeta.Tag = (int)ImGearTIFTagIDs.ImGearTIFTagIDs_IPTC;
                  }
               }
               break;
            case ImGearMetadataFormats.JPEG:
               var psTree = (ImGearMetadataTree)tiffMeta.Child;
               Enum[] psFormatTree = new Enum[] { ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag1, ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag2 };
               // The first assignment is replaced at once; the APP13 Tag1 to Tag2 subtree is
               // searched from the root.
               psTree = tiffTree.Children.Find(psFormatTree) as ImGearMetadataTree;
               if (psTree != null) {
                  psTree.Children.Remove((int)ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC);
               }
               if (iptcMeta != null) {
                  if (psTree == null) {
                     // When no APP13 subtree exists, FindOrAdd creates the Tag1 node. Its ID leaf
                     // is then replaced with the fixed "Photoshop 3.0" string before the Tag2 node
                     // is added under it.
                     ImGearMetadataTree photoshopNode = tiffTree.FindOrAdd(new MetadataPathEntry[] {
                        new MetadataPathEntry(ImGearMetadataFormats.JPEG, ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag1) });
                     photoshopNode.Children.Remove((int)ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_ID);
                     photoshopNode.Children.AddOrdered(new ImGearMetadataLeaf(ImGearMetadataFormats.JPEG, (int)ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_ID,
                                                                             "Photoshop 3.0", ImGearNativeDataTypes.ByteArray, false));
                     psTree = photoshopNode.FindOrAdd(new MetadataPathEntry[] {
                        new MetadataPathEntry(ImGearMetadataFormats.JPEG, ImGearJPEGTagIDs.ImGearJPEGTagIDs_APP13_PhotoshopTag2) });
                  }
                  // iptcMeta is wrapped in a new IPTC node in the 8BIM format, giving the two IPTC
                  // levels that GetIptcMetaInfo walks for JPEG.
                  ImGearMetadataTree newNode = new ImGearMetadataTree(ImGearMetadataFormats.PHOTOSHOP_8BIM, (int)ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC);
                  psTree.Children.AddOrdered(newNode);
                  newNode.Children.Add(iptcMeta);
                  // As in the TIFF branch, the caller's tree is relabelled in place, here with the
                  // 8BIM format and the IPTC id.
                  iptcMeta.Format = ImGearMetadataFormats.PHOTOSHOP_8BIM;
                  iptcMeta.Tag = (int)ImGearPHOTOSHOPTagIDs.ImGearPHOTOSHOPTagIDs_IPTC;
               }
               break;
         }
      }
   }
}
