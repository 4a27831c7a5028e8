/*
 * Reads and writes CLP files: a 16-bit signature (50000) and entry count, then 89-byte entry
 * records, one of which, with format id 8, points at a bitmap handled by BmpFormat. Saving writes
 * the header and a single entry, hands the bitmap to BmpFormat, then back-patches the entry's data
 * size. Reading scans the entries for id 8, seeks to its data and lets BmpFormat read it, wrapping
 * the result in ClpSaveState. ApplyHeader and CreatePage unwrap that state again.
 */
using System;
using App.ByteConversion;
using App.Core;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace PngCodec
{
	internal class ClpFormatHandler : RasterCodecBase
	{
		/// <summary>
		/// Carries the BmpFormat instance and bitmap page that do the real work, plus the two
		/// header fields. Compression is read from the payload.
		/// </summary>
		private class ClpSaveState : ImageDataBase
		{
			public ClpResolution Resolution;
			public BmpFormat Bitmap;
			public ImageDataBase Payload;
			public override ImGearCompressions Compression
			{
				get
				{
					return this.Payload.Compression;
				}
			}
		}
		private class BitmapTagInfo
		{
			public object BitCount;
			public object Compression;
		}
		private class ClpHeader
		{
			public ushort Signature;
			public ushort EntryCount;
			/// <summary>
			/// The signature comes first in the stream, then the entry count.
			/// </summary>
			public static ClpFormatHandler.ClpHeader Read(BinaryStream stream)
			{
				return new ClpFormatHandler.ClpHeader
				{
					Signature = (ushort)stream.ReadInt16(),
					EntryCount = (ushort)stream.ReadInt16()
				};
			}
			public static void Write(BinaryStream stream, ClpFormatHandler.ClpHeader header)
			{
				stream.WriteUInt16(header.Signature);
				stream.WriteUInt16(header.EntryCount);
			}
		}
		private class ClpEntry
		{
			public short Type;
			public uint DataSize;
			public uint Offset;
			public byte[] Data;
			/// <summary>
			/// Each entry record is 89 bytes: a 2-byte format id, 4-byte size, 4-byte offset and 79
			/// name bytes, matching what Read and Write move.
			/// </summary>
			public static uint RecordSize
			{
				get
				{
					return 89u;
				}
			}
			public static ClpFormatHandler.ClpEntry Read(BinaryStream stream)
			{
				return new ClpFormatHandler.ClpEntry
				{
					Type = stream.ReadInt16(),
					DataSize = (uint)stream.ReadInt32(),
					Offset = (uint)stream.ReadInt32(),
					Data = stream.ReadBytes(79)
				};
			}
			public static void Write(BinaryStream stream, ClpFormatHandler.ClpEntry entry)
			{
				stream.WriteInt16(entry.Type);
				stream.WriteUInt32(entry.DataSize);
				stream.WriteUInt32(entry.Offset);
				stream.WriteBytes(entry.Data);
			}
		}
		private const int ClpSignature = 50000;
		private const int EntryNameLength = 79;
		private const int DibFormatId = 8;
		private const int FormatIdLength = 2;
		private const int DataSizeLength = 4;
		private const int DataOffsetLength = 4;
		private const int EntryLength = 89;
		/// <summary>
		/// The data size field sits after the 4-byte header and the entry's 2-byte format id.
		/// </summary>
		private const int DataSizePosition = 6;
		private const int DataOffsetPosition = 10;
		/// <summary>
		/// A 4-byte header plus one 89-byte entry; a saved file places its bitmap at this offset.
		/// </summary>
		private const int HeaderLength = 93;
		private struct ClpResolution
		{
			public int Horizontal;
			public int Vertical;
		}
		private struct ClpPaletteHeader
		{
			public int HeaderSize;
			public long Reserved;
			public long Length;
			public byte[] Bytes;
		}
		/// <summary>
		/// Saving uses a bottom-up, header-version-1 BmpFormat writer; an unset compression becomes
		/// NONE first.
		/// </summary>
		public override ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters state, ImGearCompressions compression, ImGearSaveOptions options, bool flag)
		{
			BmpFormat bitmap = new BmpFormat();
			BmpFormat.BitmapOptions bitmapOptions = new BmpFormat.BitmapOptions
			{
				IsTopDown = false,
				HeaderVersion = 1
			};
			if (compression == default(ImGearCompressions))
			{
				compression = ImGearCompressions.NONE;
			}
			return bitmap.CreateWriter(page, bitmapOptions, compression, options, flag);
		}
		public ClpFormatHandler()
		{
			this.Initialize();
		}
		private void Initialize()
		{
			base.formatId = ImGearFormats.CLP;
			base.formatName = Resources.ResourceStrings.ClpFormatName();
			base.fullFormatName = Resources.ResourceStrings.ClpFullFormatName();
			base.defaultExtension = Resources.ResourceStrings.ClpExtension();
			base.mimeType = Resources.ResourceStrings.ClpMimeType();
		}
		/// <summary>
		/// No load state: ReadHeader receives null and passes it on as the bitmap options.
		/// </summary>
		public override LoadParameters CreateLoadState()
		{
			return null;
		}
		/// <summary>
		/// One page is reported whatever the entry count.
		/// </summary>
		public override int GetPageCount(BinaryStream stream, LoadParameters state)
		{
			return 1;
		}
		public override void SavePage(ImGearRasterPage page, BinaryStream stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, LoadParameters state)
		{
			stream.ByteOrder(DrawMode.DrawNone);
			_ = page.DIB;
			// A null writer means this page or compression cannot be saved, and an error is
			// raised.
			using (ConversionContext context = this.CreateWriter(page, state, compression, options))
			{
				if (context == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, Resources.ResourceStrings.CannotSaveFormat(), 19, (int)compression);
				}
				ClpFormatHandler.ClpSaveState saveState = new ClpFormatHandler.ClpSaveState();
				saveState.Bitmap = new BmpFormat();
				BmpFormat.BitmapOptions bitmapOptions = new BmpFormat.BitmapOptions
				{
					IsTopDown = false,
					HeaderVersion = 1
				};
				_ = (BmpFormat.SaveContext)context.Tag;
				long headerEnd;
				this.WriteClpHeader(page, stream, context, saveState, bitmapOptions, out headerEnd);
				saveState.Bitmap.WriteRasterData(page, stream, bitmapOptions, context);
				// The bitmap starts at byte 93, so its size is the end position minus 93. For
				// example, ending at 1093 stores 1000 at offset 6 over the zero placeholder.
				uint dataSize = (uint)stream.Position() - 93u;
				stream.Seek(6L, Palettes.Compression.Begin);
				stream.WriteUInt32(dataSize);
				stream.Seek(0L, Palettes.Compression.Begin);
			}
		}
		/// <summary>
		/// Probes with TryLoad, then rereads the header with metadata and returns the payload's
		/// metadata, which ReadHeader replaced with a CLP tree, under a CLP head. A warning is
		/// raised when that metadata is missing or no header comes back, and the stream is rewound
		/// when probing fails.
		/// </summary>
		public override ImGearMetadataHead ReadPageMetadata(BinaryStream stream, int pageIndex, ImGearLoadOptions loadOptions)
		{
			ImGearMetadataHead result = null;
			if (loadOptions == null)
			{
				loadOptions = new ImGearLoadOptions();
			}
			MetadataHeadHolder holder = new MetadataHeadHolder();
			long position = stream.Position();
			if (this.TryLoad(stream, loadOptions, ref holder))
			{
				stream.Seek(position, Palettes.Compression.Begin);
				ImageDataBase data = this.ReadHeaderWithState(stream, pageIndex, true, this.CreateLoadState(), holder, loadOptions);
				if (data != null)
				{
					if (data is ClpFormatHandler.ClpSaveState)
					{
						ClpFormatHandler.ClpSaveState saveState = (ClpFormatHandler.ClpSaveState)data;
						if (saveState.Payload.GetMetadata() != null)
						{
							result = new ImGearMetadataHead(ImGearMetadataFormats.CLP);
							result.Child = saveState.Payload.GetMetadata();
						}
						else
						{
							ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.MissingClpMetadata());
						}
					}
				}
				else
				{
					ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.InvalidClpHeader());
				}
			}
			else
			{
				stream.Seek(position, Palettes.Compression.Begin);
			}
			return result;
		}
		private void WriteClpHeader(ImGearRasterPage page, BinaryStream stream, ConversionContext context, ClpFormatHandler.ClpSaveState saveState, BmpFormat.BitmapOptions bitmapOptions, out long headerEnd)
		{
			// The fields default to the 50000 signature and one entry. Leaves 1701 and 1702 of a
			// CLP tree with tag 3, the shape ReadHeader builds, can override them, and any other
			// signature stops the save.
			headerEnd = 0L;
			saveState.Resolution.Horizontal = 50000;
			saveState.Resolution.Vertical = 1;
			ImGearMetadataNode node = (page.Metadata != null) ? page.Metadata.Child : null;
			if (node != null && node is ImGearMetadataTree)
			{
				ImGearMetadataTree tree = (ImGearMetadataTree)node;
				if (tree.Format == ImGearMetadataFormats.CLP && tree.Tag == 3)
				{
					ImGearMetadataNode child = tree.Children.LookUp(1701);
					if (child != null && child is ImGearMetadataLeaf)
					{
						saveState.Resolution.Horizontal = (int)((ImGearMetadataLeaf)child).Data;
					}
					child = tree.Children.LookUp(1702);
					if (child != null && child is ImGearMetadataLeaf)
					{
						saveState.Resolution.Vertical = (int)((ImGearMetadataLeaf)child).Data;
					}
				}
			}
			if (saveState.Resolution.Horizontal != 50000)
			{
				ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, Resources.ResourceStrings.UnsupportedClpSignature(), saveState.Resolution.Horizontal, 0);
			}
			stream.WriteUInt16((ushort)saveState.Resolution.Horizontal);
			stream.WriteUInt16((ushort)saveState.Resolution.Vertical);
			// The single entry record holds format id 8, a zero size that SavePage patches later,
			// offset 93 and 79 zero name bytes.
			ClpFormatHandler.ClpPaletteHeader entry = default(ClpFormatHandler.ClpPaletteHeader);
			entry.HeaderSize = 8;
			entry.Reserved = 0L;
			entry.Length = 93L;
			entry.Bytes = new byte[79];
			stream.WriteInt16((short)entry.HeaderSize);
			stream.WriteInt32((int)entry.Reserved);
			stream.WriteInt32((int)entry.Length);
			stream.WriteBytes(entry.Bytes);
			// The bitmap's info header and palette follow at offset 93, written by BmpFormat with
			// a new BitmapPage as the payload.
			ImGearRGBQuad[] palette = context.Profile.Palette;
			BmpFormat.BitmapPage bitmapPage = new BmpFormat.BitmapPage();
			saveState.Payload = bitmapPage;
			BmpFormat.MetadataFields fields = saveState.Bitmap.GetMetadataFields(page, ImGearMetadataFormats.CLP, 3);
			BmpFormat.SaveContext saveContext = (BmpFormat.SaveContext)context.Tag;
			saveState.Bitmap.WriteInfoHeader(stream, bitmapOptions, fields, bitmapPage, saveContext, page, context, palette, out headerEnd);
		}
		/// <summary>
		/// True only when a BMP tree with tag 1 has a COMPRESSION leaf of 3 and a BITCOUNT leaf of
		/// 32. Missing leaves count as 0, and BITCOUNT is unboxed as a short.
		/// </summary>
		private bool IsBitfields32(ImGearMetadataNode node)
		{
			int bitCount = 0;
			ClpFormatHandler.BitmapTagInfo info = new ClpFormatHandler.BitmapTagInfo();
			if (node != null && node is ImGearMetadataTree)
			{
				ImGearMetadataTree tree = (ImGearMetadataTree)node;
				if (tree.Format == ImGearMetadataFormats.BMP && tree.Tag == 1)
				{
					foreach (ImGearMetadataNode current in tree.Children)
					{
						if (current is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)current;
							switch ((ImGearBMPTagIDs)leaf.Tag)
							{
							case ImGearBMPTagIDs.BITCOUNT:
								info.BitCount = leaf.Data;
								break;
							case ImGearBMPTagIDs.COMPRESSION:
								info.Compression = leaf.Data;
								break;
							}
						}
					}
				}
			}
			int compression;
			if (info.Compression == null)
			{
				compression = 0;
			}
			else
			{
				compression = (int)info.Compression;
			}
			int bits;
			if (info.BitCount != null)
			{
				bits = (short)info.BitCount;
			}
			else
			{
				bits = 0;
			}
			bitCount = bits;
			return compression == 3 && bitCount == 32;
		}
		/// <summary>
		/// Copies the header, then each entry record, shifting its offset by the gap between the
		/// two streams' record positions so its data lands at the same relative place in the
		/// target.
		/// </summary>
		public override void CopyPageMetadata(BinaryStream source, BinaryStream target, ImGearMetadataHead head, int pageIndex)
		{
			source.ByteOrder(DrawMode.DrawNone);
			target.ByteOrder(DrawMode.DrawNone);
			ClpFormatHandler.ClpHeader header = ClpFormatHandler.ClpHeader.Read(source);
			ClpFormatHandler.ClpHeader.Write(target, header);
			for (ushort i = 0; i < header.EntryCount; i += 1)
			{
				long sourcePosition = source.Position();
				long targetPosition = target.Position();
				long delta = targetPosition - sourcePosition;
				ClpFormatHandler.ClpEntry entry = ClpFormatHandler.ClpEntry.Read(source);
				entry.Offset = (uint)(entry.Offset + delta);
				ClpFormatHandler.ClpEntry.Write(target, entry);
				source.Seek(entry.Offset - delta, Palettes.Compression.Begin);
				target.Seek((long)entry.Offset, Palettes.Compression.Begin);
				// Bitmap entries are rewritten with the new metadata by BmpFormat; other entries
				// have their DataSize bytes copied unchanged.
				if ((int)entry.Type == 8)
				{
					BmpFormat.WriteMetadata(source, target, head);
				}
				else
				{
					target.WriteBytes(source.ReadBytes((int)entry.DataSize));
				}
				// Both streams return to the next record, since copying the data moved them.
				source.Seek(sourcePosition + ClpFormatHandler.ClpEntry.RecordSize, Palettes.Compression.Begin);
				target.Seek(targetPosition + ClpFormatHandler.ClpEntry.RecordSize, Palettes.Compression.Begin);
			}
		}
		public override ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool readMetadata, LoadParameters state)
		{
			stream.Seek(0L, Palettes.Compression.Begin);
			ClpFormatHandler.ClpSaveState result = new ClpFormatHandler.ClpSaveState();
			result.Resolution.Horizontal = (int)((ushort)stream.ReadInt16());
			result.Resolution.Vertical = stream.ReadInt16();
			ClpFormatHandler.ClpPaletteHeader entry = default(ClpFormatHandler.ClpPaletteHeader);
			entry.HeaderSize = 0;
			entry.Length = 0L;
			entry.Bytes = new byte[79];
			// Scans up to the entry count for the first entry with format id 8; HeaderSize holds
			// the format id and Length the data offset. Without such an entry, the result has no
			// bitmap or payload.
			for (int i = 0; i < result.Resolution.Vertical; i++)
			{
				entry.HeaderSize = (int)((ushort)stream.ReadInt16());
				entry.Reserved = stream.ReadInt32();
				entry.Length = stream.ReadInt32();
				entry.Bytes = stream.ReadBytes(79);
				if (entry.HeaderSize == 8)
				{
					break;
				}
			}
			if (entry.HeaderSize == 8)
			{
				BmpFormat bitmap = new BmpFormat();
				stream.Seek(entry.Length, Palettes.Compression.Begin);
				BmpFormat.BitmapOptions bitmapOptions = (BmpFormat.BitmapOptions)state;
				result.Bitmap = bitmap;
				result.Payload = (BmpFormat.BitmapPage)bitmap.ReadHeader(stream, pageIndex, true, bitmapOptions);
				ImGearMetadataNode node = result.Payload.GetMetadata();
				// For a 32-bit bitmap with compression 3, the stream moves back 12 bytes from
				// where BmpFormat's header read left it.
				if (this.IsBitfields32(node))
				{
					stream.Seek(-12L, Palettes.Compression.Current);
				}
				if (readMetadata)
				{
					// The metadata becomes a CLP tree with tag 3. Leaves 1701 and 1702 hold the
					// signature and entry count, followed by clones of the bitmap tree's leaves
					// from index 1 onward, except tags 1 and 117.
					ImGearMetadataTree tree = new ImGearMetadataTree(ImGearMetadataFormats.CLP, 3);
					tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.CLP, 1701, result.Resolution.Horizontal, ImGearNativeDataTypes.UINT16, true));
					tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.CLP, 1702, result.Resolution.Vertical, ImGearNativeDataTypes.UINT16, true));
					ImGearMetadataTree bitmapTree = (ImGearMetadataTree)result.Payload.GetMetadata();
					for (int i = 1; i < bitmapTree.Children.Count; i++)
					{
						if (bitmapTree.Children[i] is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)bitmapTree.Children[i];
							if (leaf.Tag != 1 && leaf.Tag != 117)
							{
								tree.Children.Add(leaf.Clone());
							}
						}
					}
					result.Payload.SetMetadata(tree);
				}
			}
			return result;
		}
		/// <summary>
		/// Matches when the first two bytes, read as an unsigned 16-bit value, equal 50000; streams
		/// shorter than two bytes are rejected before reading.
		/// </summary>
		public override bool IsFormat(BinaryStream stream)
		{
			stream.ByteOrder(DrawMode.DrawNone);
			stream.Seek(0L, Palettes.Compression.Begin);
			if (!stream.HasAtLeast(2L))
			{
				return false;
			}
			return 50000 == (int)((ushort)stream.ReadInt16());
		}
		public override void ApplyHeader(ImGearRasterPage page, BinaryStream stream, ImageDataBase data)
		{
			ClpFormatHandler.ClpSaveState saveState = (ClpFormatHandler.ClpSaveState)data;
			saveState.Bitmap.ApplyHeader(page, stream, saveState.Payload);
		}
		/// <summary>
		/// BmpFormat builds the page from the payload, and the payload's palette is copied onto the
		/// wrapper.
		/// </summary>
		public override ImGearRasterPage CreatePage(ImageDataBase data)
		{
			ClpFormatHandler.ClpSaveState saveState = (ClpFormatHandler.ClpSaveState)data;
			ImGearRasterPage page = saveState.Bitmap.CreatePage(saveState.Payload);
			saveState.SetPalette(saveState.Payload.GetPalette());
			return page;
		}
	}
}
