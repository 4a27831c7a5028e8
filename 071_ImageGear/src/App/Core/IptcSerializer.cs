/*
 * Converts IPTC metadata between a raw dataset byte stream and a tree of ImGear metadata nodes,
 * and finds or replaces that tree inside TIF, Photoshop and JPEG metadata heads. ReadIptc walks
 * the stream one dataset at a time. It looks each record/tag pair up in a static definition table
 * to pick a native type, decodes the bytes with ByteDataToValue and files the value as a leaf
 * under one subtree per record. GetBytes runs the reverse path: SerializeIPTCRecord visits the
 * leaves, ValueToByteData encodes each one through the same table, and each dataset is appended as
 * marker, record, tag, size and data. In both directions a record 1, dataset 90 string can switch
 * strings to UTF-8 for the datasets after it, so dataset order matters.
 */
using System;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using App.ByteConversion;
using Palettes;
using Resources;

namespace App.Core
{
	/// <summary>
	/// Static-only helper; the private instance constructor keeps it from being instantiated.
	/// </summary>
	internal class IptcSerializer
	{
		/// <summary>
		/// Marker byte that must come before each dataset header. ReadIptc stops at the first byte
		/// that differs, and SerializeIPTCRecord writes the same value as a literal.
		/// </summary>
		private const int IPTC_STARTING_TAG = 0x1c;

		/// <summary>
		/// Definition table, filled once by the static constructor and only read afterwards;
		/// PopulateIPTCTypeInfo scans it linearly.
		/// </summary>
		static private DatasetDefinition[] allDataSetsInfo;

		private IptcSerializer()
		{
		}

		/// <summary>
		/// Each entry's Record is the int value of an ImGearIPTCRecordTags member, and the lookup
		/// compares it with the record byte taken from the stream, so an entry only matches when
		/// the two are equal. Entries typed VARIABLE_UINT get their real width later: from the data
		/// length when reading, or from the value's array type when writing.
		/// </summary>
		static IptcSerializer()
		{
			// Lookup stops at the first entry matching record and tag, so a duplicate pair added
			// to this list would never be reached.
			allDataSetsInfo = new DatasetDefinition[]
			{
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 0, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 5, ImGearNativeDataTypes.STRING, 1024),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 20, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 22, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 30, ImGearNativeDataTypes.STRING, 10),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 40, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 50, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 60, ImGearNativeDataTypes.STRING, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 70, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 80, ImGearNativeDataTypes.STRING, 11),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 90, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 100, ImGearNativeDataTypes.STRING, 80),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 120, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.ENVELOPE_RECORD, 122, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 0, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 3, ImGearNativeDataTypes.STRING, 67),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 4, ImGearNativeDataTypes.STRING, 68),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 5, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 7, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 8, ImGearNativeDataTypes.STRING, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 10, ImGearNativeDataTypes.STRING, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 12, ImGearNativeDataTypes.STRING, 236),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 15, ImGearNativeDataTypes.STRING, 3),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 20, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 22, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 25, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 26, ImGearNativeDataTypes.STRING, 3),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 27, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 30, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 35, ImGearNativeDataTypes.STRING, 11),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 37, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 38, ImGearNativeDataTypes.STRING, 11),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 40, ImGearNativeDataTypes.STRING, 256),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 42, ImGearNativeDataTypes.STRING, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 45, ImGearNativeDataTypes.STRING, 10),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 47, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 50, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 55, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 60, ImGearNativeDataTypes.STRING, 11),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 62, ImGearNativeDataTypes.STRING, 8),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 63, ImGearNativeDataTypes.STRING, 11),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 65, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 70, ImGearNativeDataTypes.STRING, 10),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 75, ImGearNativeDataTypes.STRING, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 80, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 85, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 90, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 92, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 95, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 100, ImGearNativeDataTypes.STRING, 3),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 101, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 103, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 105, ImGearNativeDataTypes.STRING, 256),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 110, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 115, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 116, ImGearNativeDataTypes.STRING, 128),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 118, ImGearNativeDataTypes.STRING, 128),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 120, ImGearNativeDataTypes.STRING, 2000),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 122, ImGearNativeDataTypes.STRING, 32),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 125, ImGearNativeDataTypes.RAW_DATA, 7360),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 130, ImGearNativeDataTypes.STRING, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 131, ImGearNativeDataTypes.STRING, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 135, ImGearNativeDataTypes.STRING, 3),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 150, ImGearNativeDataTypes.STRING, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 151, ImGearNativeDataTypes.STRING, 6),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 152, ImGearNativeDataTypes.STRING, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 153, ImGearNativeDataTypes.STRING, 6),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 154, ImGearNativeDataTypes.STRING, 64),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 200, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 201, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.APPLICATION_RECORD, 202, ImGearNativeDataTypes.RAW_DATA, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 0, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 10, ImGearNativeDataTypes.RAW_DATA, 16),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 20, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 30, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 40, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 50, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 55, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 60, ImGearNativeDataTypes.UINT8, 2),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 64, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 65, ImGearNativeDataTypes.UINT8, 4),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 66, ImGearNativeDataTypes.RAW_DATA, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 70, ImGearNativeDataTypes.RAW_DATA, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 80, ImGearNativeDataTypes.RAW_DATA, 131072),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 84, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 85, ImGearNativeDataTypes.RAW_DATA, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 86, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 90, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 100, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 102, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 110, ImGearNativeDataTypes.RAW_DATA, 4),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 120, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 125, ImGearNativeDataTypes.UINT8, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 130, ImGearNativeDataTypes.UINT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 135, ImGearNativeDataTypes.UINT8, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 140, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD, 145, ImGearNativeDataTypes.UINT16, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.PREOBJ_DESC_RECORD, 10, ImGearNativeDataTypes.INT8, 1),
				new DatasetDefinition((int)ImGearIPTCRecordTags.PREOBJ_DESC_RECORD, 20, ImGearNativeDataTypes.VARIABLE_UINT, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.PREOBJ_DESC_RECORD, 90, ImGearNativeDataTypes.VARIABLE_UINT, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.PREOBJ_DESC_RECORD, 95, ImGearNativeDataTypes.VARIABLE_UINT, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.OBJECT_RECORD, 10, ImGearNativeDataTypes.RAW_DATA, 0),
				new DatasetDefinition((int)ImGearIPTCRecordTags.POSTOBJ_DESC_RECORD, 10, ImGearNativeDataTypes.VARIABLE_UINT, 0)
			};
		}

		/// <summary>
		/// Returns the child tree for a record number, creating and appending it when absent.
		/// Numbers other than 1, 2, 3, 7, 8 and 9 keep the UNDEFINED tag, so datasets from records
		/// 4, 5, 6 or any other number all share one UNDEFINED subtree.
		/// </summary>
		private static ImGearMetadataTree GetIPTCRecordTreeNode(ImGearMetadataTree iptcRecord, int recordNumber)
		{
			ImGearIPTCRecordTags recordTag = ImGearIPTCRecordTags.UNDEFINED;
			switch(recordNumber)
			{
				case 1:
					recordTag = ImGearIPTCRecordTags.ENVELOPE_RECORD;
					break;
				case 2:
					recordTag = ImGearIPTCRecordTags.APPLICATION_RECORD;
					break;
				case 3:
					recordTag = ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD;
					break;
				case 7:
					recordTag = ImGearIPTCRecordTags.PREOBJ_DESC_RECORD;
					break;
				case 8:
					recordTag = ImGearIPTCRecordTags.OBJECT_RECORD;
					break;
				case 9:
					recordTag = ImGearIPTCRecordTags.POSTOBJ_DESC_RECORD;
					break;
			}
			ImGearMetadataTree recordTree = null;
			// The loop never breaks, so if several children carry the same tag the last one wins.
			for(int i = 0; i < iptcRecord.Children.Count; i++)
			{
				ImGearMetadataNode child = iptcRecord.Children[i];
				if(child is ImGearMetadataTree && child.Tag == (int)recordTag)
					recordTree = (ImGearMetadataTree)child;
			}
			if(recordTree == null)
			{
				// New record trees are appended, so records appear in the order they are first
				// seen in the stream.
				recordTree = new ImGearMetadataTree(ImGearMetadataFormats.IPTC_Record, (int)recordTag);
				iptcRecord.Children.Add(recordTree);
			}
			return recordTree;
		}

		/// <summary>
		/// Turns raw dataset bytes into the value stored in a leaf. 16-bit types become short[],
		/// UINT32 becomes int[] and STRING becomes string. Every other type (UINT8, INT8, INT32,
		/// RAW_DATA and so on) keeps the byte array itself. Multi-byte reads use EndianConverter
		/// with the DrawAlt order.
		/// </summary>
		private static object ByteDataToValue(byte[] data, ImGearNativeDataTypes dataType, StringEncoding charSet)
		{
			object val;
			int offset;
			switch(dataType)
			{
				case ImGearNativeDataTypes.INT16:
				case ImGearNativeDataTypes.UINT16:
				{
					// Rounds up so an odd trailing byte gets a slot. With 5 bytes there are 3
					// shorts: offsets 0 and 2 are decoded as pairs, and the last slot gets data[4]
					// as a plain value 0..255, not shifted into a high byte.
					short[] shortBuff = new short[(data.Length + 1) >> 1];
					offset = 0;
					for(int i = 0; i < data.Length / 2; i++, offset += 2)
						shortBuff[i] = EndianConverter.ReadInt16(data, offset, DrawMode.DrawAlt);
					if((data.Length & 1) == 1)
						shortBuff[shortBuff.Length - 1] = data[data.Length - 1];
					val = shortBuff;
					break;
				}
				case ImGearNativeDataTypes.UINT32:
				{
					// With 6 bytes, (6+3)>>2 gives 2 ints. The first comes from offsets 0–3. The
					// two leftover bytes are copied to the front of a zeroed 4-byte buffer and
					// decoded in the same byte order, so zeros fill the missing positions.
					int[] intBuff = new int[(data.Length + 3) >> 2];
					offset = 0;
					for(int i = 0; i < data.Length / 4; i++, offset += 4)
						intBuff[i] = EndianConverter.ReadInt32(data, offset, DrawMode.DrawAlt);
					if((data.Length & 3) > 0)
					{
						byte[] lastBytes = new byte[4];
						int pos = 0;
						for(; offset < data.Length; offset++, pos++)
							lastBytes[pos] = data[offset];
						intBuff[intBuff.Length - 1] = EndianConverter.ReadInt32(lastBytes, 0, DrawMode.DrawAlt);
					}
					val = intBuff;
					break;
				}
				case ImGearNativeDataTypes.STRING:
				{
					// The charset only affects STRING. Unicode and Utf8 use the .NET encoders;
					// anything else goes through the ASCII codec over the whole buffer.
					switch(charSet)
					{
						case StringEncoding.Unicode:
							val = Encoding.Unicode.GetString(data);
							break;
						case StringEncoding.Utf8:
							val = Encoding.UTF8.GetString(data);
							break;
						default:
							val = ByteStringCodec.ByteBufferToStringASCII(data.Length, data, 0);
							break;
					}
					break;
				}
				default:
					val = data;
					break;
			}
			return val;
		}

		/// <summary>
		/// Parses datasets until the stream ends or a non-marker byte appears. It returns a tree
		/// tagged with format and tag whose children are per-record trees of leaves. The reader's
		/// byte order is switched to DrawAlt for the header's 16-bit size and restored in finally,
		/// even when parsing throws.
		/// </summary>
		public static ImGearMetadataTree ReadIptc(BinaryStream reader, ImGearMetadataFormats format, int tag)
		{
			int dataSetTag;
			int dataSetLength = 0;
			int definedLength;
			ImGearNativeDataTypes dataSetType;
			ImGearMetadataTree iptcRecord = null;
			// Starts at Default and can only ever become Utf8; once set, it stays for every
			// remaining dataset.
			StringEncoding charset = StringEncoding.Default;
			DrawMode order = reader.ByteOrder();
			reader.ByteOrder(DrawMode.DrawAlt);
			// One DatasetField is reused for every dataset; its header fields and Data are
			// overwritten on each pass.
			DatasetField dataSet = new DatasetField();
			try
			{
				ImGearMetadataTree recordParent = null;
				iptcRecord = new ImGearMetadataTree(format, tag);
				while(reader.Position() < reader.Length())
				{
					// A wrong byte ends parsing quietly with what has been collected so far, not
					// with an error.
					if(reader.ReadByte() != IPTC_STARTING_TAG)
						return iptcRecord;
					dataSet.ReadHeader(reader);
					// Size is signed. If the top bit is clear, Size is the length directly
					// (0..32767). If it is set, the low 15 bits count how many length bytes
					// follow, most significant first.
					int lengthCount = dataSet.Size & 0x7FFF;
					if((dataSet.Size & 0x8000) == 0)
						dataSetLength = dataSet.Size;
					else if(reader.Position() + lengthCount < reader.Length())
					{
						dataSet.Data = null;
						byte[] lengthBytes = reader.ReadBytes(lengthCount);
						dataSetLength = 0;
						// Example: Size 0x8004 followed by 00 01 38 80 gives 0x013880, which is
						// 80000.
						for(int i = 0; i < lengthCount; i++)
							dataSetLength = (dataSetLength << 8) + lengthBytes[i];
					}
					// A count of four whose first length byte is 0x80 or more overflows int to a
					// negative value. Such a dataset is not added, and its data bytes are not read
					// before the next marker check.
					if(dataSetLength < 0)
						continue;
					// The record tree is fetched before the data is read, so even a zero-length
					// dataset creates its record subtree.
					recordParent = GetIPTCRecordTreeNode(iptcRecord, dataSet.Record);
					// Truncated input clamps the length to the remaining bytes: a dataset claiming
					// 100 bytes with 60 left gets 60, and the loop then ends.
					if(reader.Position() + dataSetLength > reader.Length())
					{
						dataSetLength = (int)(reader.Length() - reader.Position());
					}
					dataSet.Data = reader.ReadBytes(dataSetLength);
					// Unknown record/tag pairs come back with their own tag number and RAW_DATA.
					PopulateIPTCTypeInfo(dataSet, out dataSetTag, out definedLength, out dataSetType);
					// For VARIABLE_UINT entries the width is chosen from the actual byte count,
					// using the overload that takes only the dataset.
					if(dataSetType == ImGearNativeDataTypes.VARIABLE_UINT) 
					{
						dataSetType = GetVariableIPTCDataType(dataSet);
					}
					object val;
					// Only records 2–6 and 8 decode strings with the detected charset. All other
					// records, including record 1 itself, always use Default.
					if(dataSet.Record >= 2 && dataSet.Record <= 6 || dataSet.Record == 8)
					{
						val = ByteDataToValue(dataSet.Data, dataSetType, charset);
					}
					else
					{
						val = ByteDataToValue(dataSet.Data, dataSetType, StringEncoding.Default);
					}
					// This check runs after decoding, so the switch to UTF-8 applies from the next
					// dataset on, not to dataset 90 itself.
					if(dataSet.Record == 1 && dataSetTag == 90)
					{  
						string charSet = val as string;
						if(charSet != null && charSet.EndsWith(ResourceStrings.Utf8CharsetSuffix()))
							charset = StringEncoding.Utf8;
					}

					// The leaf format comes from the record tree's tag, for example
					// APPLICATION_RECORD gives IPTC_AppDataset. Leaves are appended in stream
					// order, so a repeated dataset gets one leaf per occurrence.
					recordParent.Children.Add(new ImGearMetadataLeaf(GetGroupMetadataFormat(recordParent), dataSetTag, val,
						dataSetType, false));

				}
			}
			finally
			{
				reader.ByteOrder(order);
			}
			return iptcRecord;
		}

		/// <summary>
		/// Flattens the tree back into dataset bytes. Only direct child trees whose tag lies
		/// between ENVELOPE_RECORD and POSTOBJ_DESC_RECORD are visited, and only their leaf
		/// children are written, in child order; other nodes are skipped. The output array grows
		/// through ArrayCodec.ResizeArray, adding 1 + 4 + encoded-data bytes per dataset.
		/// </summary>
		static byte[] SerializeIPTCRecord(ImGearMetadataTree iptcRecord)
		{
			byte[] serializedIPTCRecord = new byte[0];

			ImGearMetadataNode node = null;
			DatasetField iptcDataSet = new DatasetField();
			StringEncoding charSet = StringEncoding.Default;

			for (int recordNum = 0; recordNum < iptcRecord.Children.Count; recordNum++)
			{
				node = iptcRecord.Children[recordNum];
				if (node is ImGearMetadataTree && node.Tag >= (int)ImGearIPTCRecordTags.ENVELOPE_RECORD && node.Tag <= (int)ImGearIPTCRecordTags.POSTOBJ_DESC_RECORD)
				{
					ImGearMetadataNode subNode = null;
					for (int dataSetNum = 0; dataSetNum < ((ImGearMetadataTree)node).Children.Count; dataSetNum++)
					{
						subNode = ((ImGearMetadataTree)node).Children[dataSetNum];
						if (subNode is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf dataSetNode = (ImGearMetadataLeaf)subNode;

							// Reset because ValueToByteData appends to Data, and its long-value
							// path resizes whatever Data already holds.
							iptcDataSet.Data = new byte[0];

							//allocate a new byte for the starting tag
							serializedIPTCRecord = (byte[])ArrayCodec.ResizeArray(serializedIPTCRecord, serializedIPTCRecord.Length + 1);
							serializedIPTCRecord[serializedIPTCRecord.Length - 1] = 0x1C;

							// Record and Tag must be set before ValueToByteData, which looks them
							// up in the definition table to pick the encoding. The byte casts keep
							// only the low 8 bits of each tag.
							iptcDataSet.Record = (byte)node.Tag;
							iptcDataSet.Tag = (byte)dataSetNode.Tag;
							ValueToByteData(iptcDataSet, dataSetNode.Data, charSet);

							//allocate 4 bytes for recordID, dataSetTag, dataSetLength
							serializedIPTCRecord = (byte[])ArrayCodec.ResizeArray(serializedIPTCRecord, serializedIPTCRecord.Length + 4);
							
							serializedIPTCRecord[serializedIPTCRecord.Length - 4] = iptcDataSet.Record;
							serializedIPTCRecord[serializedIPTCRecord.Length - 3] = iptcDataSet.Tag;
							// Size is packed as two bytes in DrawAlt order, matching how ReadIptc
							// reads it. When Size is 0x8004, Data already begins with the four
							// length bytes.
							byte[] dataSetBytes = ArrayCodec.PackShorts(2, new short[]{iptcDataSet.Size}, 0, DrawMode.DrawAlt);

							serializedIPTCRecord[serializedIPTCRecord.Length - 2] = dataSetBytes[0];
							serializedIPTCRecord[serializedIPTCRecord.Length - 1] = dataSetBytes[1];

							//save space for dataset
							serializedIPTCRecord = (byte[])ArrayCodec.ResizeArray(serializedIPTCRecord,
								serializedIPTCRecord.Length + iptcDataSet.Data.Length); 

							// Copies backward from the end so the dataset lands in the newly added
							// tail.
							for(int pos = iptcDataSet.Data.Length -1, oldPos = serializedIPTCRecord.Length-1;pos >=0; pos--,oldPos--)
							{
								serializedIPTCRecord[oldPos] = iptcDataSet.Data[pos];
							}
							// The charset change takes effect only for datasets written after this
							// one, so a UTF-8 marker placed later in the tree does not affect
							// strings before it. Unlike ReadIptc, the charset here applies to
							// strings in every record.
							if(node.Tag == (int)ImGearIPTCRecordTags.ENVELOPE_RECORD && dataSetNode.Tag == 90 && dataSetNode.Data is string && ((string)dataSetNode.Data).EndsWith(ResourceStrings.Utf8CharsetMarker()))
							{
								//for UTF8 charset, all upcoming strings are encoded in UTF8
								charSet = StringEncoding.Utf8;
							}
						}
					}
				}
			}
			return serializedIPTCRecord;
		}

		/// <summary>
		/// Defaults when no definition matches: the dataset's own tag, RAW_DATA and the actual data
		/// length.
		/// </summary>
		private static void PopulateIPTCTypeInfo(DatasetField ids, out int tagID, out int length, out ImGearNativeDataTypes dataType)
		{
			tagID = ids.Tag;
			dataType = ImGearNativeDataTypes.RAW_DATA;
			length = ids.Data.Length;
			//look up the appropriate tagID, length and type
			for (int i = 0; i < allDataSetsInfo.Length; i++)
			{
				// The first match wins. The Record comparison needs the entry's enum int value to
				// equal the record byte.
				if (allDataSetsInfo[i].Record == ids.Record && allDataSetsInfo[i].Tag == ids.Tag)
				{
					tagID = allDataSetsInfo[i].Tag;
					dataType = allDataSetsInfo[i].DataType;
					length = allDataSetsInfo[i].Length;
					break;
				}
			}
		}

		/// <summary>
		/// Maps a record tree to the format given to its leaves. Tags outside the six records, such
		/// as UNDEFINED, fall back to the tree's own format.
		/// </summary>
		private static ImGearMetadataFormats GetGroupMetadataFormat(ImGearMetadataTree tree)
		{
			ImGearMetadataFormats format = tree.Format;
			switch(tree.Tag)
			{
				case (int)ImGearIPTCRecordTags.ENVELOPE_RECORD	:
					format = ImGearMetadataFormats.IPTC_EnvDataset;
					break;
				case (int)ImGearIPTCRecordTags.APPLICATION_RECORD: 
					format = ImGearMetadataFormats.IPTC_AppDataset;
					break;
				case (int)ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD:
					format = ImGearMetadataFormats.IPTC_PhotoDataset;
					break;
				case (int)ImGearIPTCRecordTags.PREOBJ_DESC_RECORD:
					format = ImGearMetadataFormats.IPTC_PreObjDataset;
					break;
				case (int)ImGearIPTCRecordTags.OBJECT_RECORD:
					format = ImGearMetadataFormats.IPTC_ObjDataset;
					break;
				case (int)ImGearIPTCRecordTags.POSTOBJ_DESC_RECORD:
					format = ImGearMetadataFormats.IPTC_PostObjDataset;
					break;
			}
			return format;
		}

		/// <summary>
		/// Reading side: the width follows the data length. 1 byte gives UINT8, 2 bytes give
		/// UINT16, and 0, 3 or more bytes give UINT32. A 3-byte value therefore becomes one int
		/// through the padding path of ByteDataToValue.
		/// </summary>
		private static ImGearNativeDataTypes GetVariableIPTCDataType(DatasetField iptcDataset)
		{
			ImGearNativeDataTypes dataType = ImGearNativeDataTypes.RAW_DATA;

			switch(iptcDataset.Data.Length)
			{
				case 1:
					dataType = ImGearNativeDataTypes.UINT8;
					break;
				case 2:
					dataType = ImGearNativeDataTypes.UINT16;
					break;
				case 3:
					dataType = ImGearNativeDataTypes.UINT32;
					break;
				case 4:
				default:
					dataType = ImGearNativeDataTypes.UINT32;
					break;
			}
			return dataType;
		}

		
		/// <summary>
		/// Writing side: the width follows the array type of the leaf value, with signed and
		/// unsigned arrays mapping alike. Any other value reports WRONG_METADATA_FORMAT through
		/// ImGearException.ThrowError.
		/// </summary>
		private static ImGearNativeDataTypes GetVariableIPTCDataType(DatasetField iptcDataset, object val)
		{
			ImGearNativeDataTypes dataType = ImGearNativeDataTypes.RAW_DATA;
			if(val is byte[] || val is sbyte[])
			{
				dataType = ImGearNativeDataTypes.UINT8;
			}
			else if(val is short[] || val is ushort[])
			{
				dataType = ImGearNativeDataTypes.UINT16;	
			}
			else if(val is int[] || val is uint[])
			{
				dataType = ImGearNativeDataTypes.UINT32;
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT);
			}
			return dataType;

		}

		/// <summary>
		/// Resolves the type for ids.Record and ids.Tag, then encodes. A pair missing from the
		/// table resolves to RAW_DATA, so its value must be a byte array.
		/// </summary>
		private static void ValueToByteData(DatasetField ids, object value, StringEncoding charSet)
		{
			int tagID;
			int length;
			ImGearNativeDataTypes dataType;
			PopulateIPTCTypeInfo(ids, out tagID, out length, out dataType);
			if(dataType == ImGearNativeDataTypes.VARIABLE_UINT)
			{
				dataType = GetVariableIPTCDataType(ids, value);
			}
			ValueToByteData(ids, dataType, length, value, charSet);
		}

		/// <summary>
		/// Encodes value to bytes by type, sets ids.Size and appends the bytes to ids.Data. The
		/// value must be the CLR type matching dataType: short[] for 16-bit types, int[] for 32-bit
		/// types, string for STRING, and a byte array otherwise. A mismatch makes the cast fail.
		/// </summary>
		private static void ValueToByteData(DatasetField ids, ImGearNativeDataTypes dataType, int length, object value, StringEncoding charSet)
		{
			byte[] byteBuff = new byte[10];
			DrawMode order = DrawMode.DrawAlt;

			switch (dataType)
			{
				case ImGearNativeDataTypes.INT16:
				{
					short[] int16Buff = (short[])value;
					byteBuff = ArrayCodec.PackShorts(int16Buff.Length * sizeof(short), int16Buff, 0, order);                  
					break;
				}

				case ImGearNativeDataTypes.UINT16:
				{
					short[] uint16Buff = (short[])value;
					byteBuff = ArrayCodec.PackShorts(uint16Buff.Length * sizeof(ushort), uint16Buff, 0, order);
					break;
				}

				case ImGearNativeDataTypes.INT32:
				{
					int[] int32Buff = (int[])value;
					byteBuff = ArrayCodec.PackInts(int32Buff.Length * sizeof(int), int32Buff, 0, order);
					break;
				}

				case ImGearNativeDataTypes.UINT32:
				{
					int[] uint32Buff = (int[])value;
					byteBuff = ArrayCodec.PackInts(uint32Buff.Length * sizeof(int), uint32Buff, 0, order);
					break;
				}

				case ImGearNativeDataTypes.STRING:
				{
					switch(charSet)
					{
						case StringEncoding.Unicode:
							byteBuff = ByteStringCodec.StringToByteBufferEncoded((string)value, order);
							break;
						case StringEncoding.Utf8:
							byteBuff = ByteStringCodec.UTF8BufferEncode((string)value);
							break;
						default:
							byteBuff = ByteStringCodec.StringToByteBufferASCII((string)value);
							break;
					}
					break;
				}
              
				default:
				{
					byteBuff = (byte[])value;
					break;
				}
			}

			// Values below 0x8000 bytes take the short size directly. Larger ones set Size to 0x8004
			// (top bit: the low bits count the length bytes) and store a four-byte big-endian
			// length in front of the data.
			if (byteBuff.Length < 0x8000)
			{
				// Example: a 300-byte string gives Size 300 and Data holding just those 300 bytes.
				ids.Size = (short)byteBuff.Length;
			}
			else
			{
				int[] lengthInt = new int[]{byteBuff.Length};
				// Example: a 40000-byte value gives Size 0x8004 and Data of 40004 bytes (4 length
				// bytes, then the value), which ReadIptc decodes back to a length of 40000.
				ids.Size = unchecked((short)0x8004);
				ids.Data = (byte[])ArrayCodec.ResizeArray(ids.Data, 4);
				ArrayCodec.PackInts(4, lengthInt, 0, DrawMode.DrawAlt).CopyTo(ids.Data, 0);
			}
            
			// Appends after whatever Data holds: nothing for short values, the 4 length bytes for
			// long ones. The bytes are copied backward into the new tail.
			ids.Data = (byte[])ArrayCodec.ResizeArray(ids.Data, ids.Data.Length + byteBuff.Length);
			for(int pos = byteBuff.Length -1, oldPos = ids.Data.Length-1;pos >=0; pos--,oldPos--)
				ids.Data[oldPos] = byteBuff[pos];
		}

		/// <summary>
		/// Serialize the IPTC metadata tree as an array of bytes
		/// </summary>
		/// <param name="iptcRecord">IPTC metadata tree to serialize</param>
		/// <returns>array of bytes holding metadata tree</returns>
		public static byte[] GetBytes(ImGearMetadataTree iptcRecord)
		{
			// A null tree gives null. A tree with no qualifying record trees gives an empty array.
			byte[] buffer = null;
			if(iptcRecord != null)
				buffer = SerializeIPTCRecord(iptcRecord);
			return buffer;
		}

		/// <summary>
		/// Finds the IPTC tree from the head's top-level format; other formats yield null.
		/// head.Child must be non-null, because its Format is read directly.
		/// </summary>
		static internal ImGearMetadataTree GetIptcTree(ImGearMetadataHead head)
		{
			ImGearMetadataTree iptcRecord = null;
			Enum[] treeVector = null;

			//find where the IPTC tree is based on what the file's top metadata is
			switch(head.Child.Format)
			{
				case ImGearMetadataFormats.TIF: 
					// In TIF the record sits directly under the top tree as the IPTC_NAA child.
					iptcRecord = ((ImGearMetadataTree)head.Child).Children.Get(ImGearTIFTagIDs.IPTC_NAA);
					break;
				case ImGearMetadataFormats.PHOTOSHOP3: 
					treeVector = new Enum[] {ImGearTIFTagIDs.FORMAT, ImGearTIFTagIDs.IPTC_NAA};
					// The as cast yields null when the path ends at a node that is not a tree.
					iptcRecord = head.LookUpByPath(treeVector) as ImGearMetadataTree;
					break;
				case ImGearMetadataFormats.JPG:
					// For JPG the path ends at the Photoshop IPTC resource tree, and the record is
					// that tree's IPTC-tagged child. This is the two-level nesting SetIptcTree
					// builds.
					treeVector = new Enum[] {ImGearJPEGTagIDs.APP13, ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES, ImGearPHOTOSHOPTagIDs.IPTC};
					// This is a direct cast, so a non-tree node at this path would throw
					// InvalidCastException.
					ImGearMetadataTree resourceTree =(ImGearMetadataTree)head.LookUpByPath(treeVector);
					if(resourceTree != null)
						iptcRecord = resourceTree.Children.Get(ImGearPHOTOSHOPTagIDs.IPTC);
					break;
			}
			return iptcRecord;
		}
		/// <summary>
		/// Replaces or removes the IPTC tree in the head; a null iptcRecord only removes it. The
		/// passed tree is changed in place: its Format and Tag are rewritten to fit the new parent.
		/// A head without a child is reported as PARAMETER_HAS_INVALID_VALUE.
		/// </summary>
		static internal void SetIptcTree(ImGearMetadataHead head, ImGearMetadataTree iptcRecord)
		{
			if(head.Child == null)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.MetadataParameter());
			ImGearMetadataTree fileLevelTree = (ImGearMetadataTree)head.Child;
			ImGearMetadataTree resourceTree = null;
			switch(head.Child.Format)
			{
				case ImGearMetadataFormats.TIF:
				case ImGearMetadataFormats.PHOTOSHOP3:
				{
					ImGearMetadataTree tifTree = null;
					if(head.Child.Format == ImGearMetadataFormats.TIF)
						tifTree = fileLevelTree;
					else
					{
						// For PHOTOSHOP3 a TIF subtree is created when missing, so a removal-only
						// call can still add an empty TIF tree.
						tifTree = fileLevelTree.Children.Get(ImGearMetadataFormats.TIF);
						if(tifTree == null)
						{
							tifTree = new ImGearMetadataTree(ImGearMetadataFormats.TIF, 20);
							fileLevelTree.Children.Add(tifTree);
						}
					}
					if(tifTree == null)
						break;
					// The IPTC_NAA entry and any IPTC entry under Photoshop resources are both
					// removed first, so after the call the record exists at most once in this TIF
					// tree.
					tifTree.Children.Remove((int)ImGearTIFTagIDs.IPTC_NAA);
					resourceTree = tifTree.Children.Get(ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
					if(resourceTree != null)
						resourceTree.Children.Remove((int)ImGearPHOTOSHOPTagIDs.IPTC);
					if(iptcRecord != null)
					{
						tifTree.Children.Add(iptcRecord);
						iptcRecord.Format = ImGearMetadataFormats.TIF;
						iptcRecord.Tag = (int)ImGearTIFTagIDs.IPTC_NAA;
					}
					break;
				}
				case ImGearMetadataFormats.JPG:
				{
					ImGearMetadataTree resLevelTree = (ImGearMetadataTree)head.Child; 
					Enum[] treeVector = {ImGearJPEGTagIDs.APP13, ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES};
					// Any existing IPTC resource is removed before adding, so a second one is not
					// created.
					resourceTree = resLevelTree.Children.Get(treeVector);
					if(resourceTree != null)
						resourceTree.Children.Remove((int)ImGearPHOTOSHOPTagIDs.IPTC);
					if(iptcRecord != null)
					{
						if(resourceTree == null)
						{
							// With no resource tree present, APP13 is fetched or created, and leaf
							// 390 is replaced by the Photoshop identifier string. The resource
							// tree is then created under APP13.
							ImGearMetadataTree app13 = resLevelTree.GetOrCreateNode(new MetadataKey[] { new MetadataKey(ImGearMetadataFormats.JPG, ImGearJPEGTagIDs.APP13) });
							app13.Children.Remove(390);
							app13.Children.AddOrdered(new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 
								390, 
								ResourceStrings.PhotoshopIdentifier(), 
								(object)ImGearNativeDataTypes.STRING, false));
							resourceTree = app13.GetOrCreateNode(new MetadataKey[] { new MetadataKey(ImGearMetadataFormats.JPG,
								ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES) });
						} 
						// A wrapper tree tagged IPTC holds the record, matching the two-level path
						// GetIptcTree reads back.
						ImGearMetadataTree photoshopTree = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources, (int)ImGearPHOTOSHOPTagIDs.IPTC);
						resourceTree.Children.AddOrdered(photoshopTree);
						photoshopTree.Children.Add(iptcRecord);
						iptcRecord.Format = ImGearMetadataFormats.PhotoshopResources;
						iptcRecord.Tag = (int)ImGearPHOTOSHOPTagIDs.IPTC;
					}
					break;
				}
			}
		}

		/// <summary>
		/// One table entry: record, dataset number, native type, and the length
		/// PopulateIPTCTypeInfo returns for that pair.
		/// </summary>
		private class DatasetDefinition
		{
			public int Record;
			public int Tag;
			public ImGearNativeDataTypes DataType;
			public int Length;

			public DatasetDefinition(int record, int tag, ImGearNativeDataTypes dataType, int length)
			{
				this.Record = record;
				this.Tag = tag;
				this.DataType = dataType;
				this.Length = length;
			}
		}

		/// <summary>
		/// Working copy of one dataset: header fields plus bytes. When writing, Data can start with
		/// the four length bytes of a long value.
		/// </summary>
		private class DatasetField
		{
			public byte Record;
			public byte Tag;
			public short Size;
			public byte[] Data;

			public DatasetField()
			{
			}

			/// <summary>
			/// Reads record, tag and a signed 16-bit size in the reader's current byte order, which
			/// ReadIptc sets to DrawAlt beforehand.
			/// </summary>
			public void ReadHeader(BinaryStream reader)
			{
				Record = reader.ReadByte();
				Tag = reader.ReadByte();
				Size = reader.ReadInt16();
			}
		}

		/// <summary>
		/// Character-set state carried from one dataset to the next in both reading and writing.
		/// </summary>
		private enum StringEncoding
		{
			Default = 0,
			Unicode = 1,
			Utf8 = 2
		}
	}	
}
