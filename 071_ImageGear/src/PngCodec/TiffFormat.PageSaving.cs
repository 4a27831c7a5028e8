/*
 * Writes TIFF pages and rewrites TIFF directory chains. SavePage sets up or reopens the file
 * header and calls WritePage to encode one raster page with its tag, Exif and XMP trees. It then
 * links the new directory and keeps multi-page progress in the stream's Metadata dictionary
 * between calls. CopyPageMetadata walks a source stream's directory chain into a target, copying
 * each directory through WriteIfd except the selected image page, which WriteTreeIfd rebuilds from
 * a metadata tree. Both directory writers reserve the entry table, append the out-of-line values
 * and strip bytes after it, then seek back to fill the table with offsets measured from the base
 * passed in. BuildResolution separately turns the resolution tags of a metadata tree into an
 * ImGearResolution.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using App.ByteConversion;
using Palettes;
using ColorTransforms;
using AnnotationModels;

#nullable disable

namespace PngCodec
{

#nullable enable

internal partial class TiffFormat : RasterCodecBase
{
  /// <summary>
  /// Reads the unit, X and Y resolution leaves of a tag tree into a resolution value; tags that are
  /// absent leave the defaults of 0/1 ratios in place.
  /// </summary>
  public static ImGearResolution BuildResolution(ImGearMetadataTree tree, ImGearResolutionUnits defaultUnits)
  {
    ImGearResolution imGearResolution = new ImGearResolution(ImGearResolutionUnits.NO_ABS);
    // Stays at the default enum value when RES_UNIT is missing or has an unrecognised shape, which
    // the mapping below turns into defaultUnits unless that default equals one of the three mapped
    // kinds.
    TiffFormat.SampleKind unitKind = default(TiffFormat.SampleKind);
    ImGearMetadataLeaf imGearMetadataLeaf = FindTagLeaf(tree, ImGearTIFTagIDs.RES_UNIT);
    if (imGearMetadataLeaf != null)
    {
      // The unit leaf may hold a boxed short, a boxed int or an array; only the first array
      // element is used, and an empty array leaves unitKind at its default.
      if (imGearMetadataLeaf.Data is short)
      {
        unitKind = (TiffFormat.SampleKind) (ushort) (short) imGearMetadataLeaf.Data;
      }
      else
      {
        int[] numArray;
        if (imGearMetadataLeaf.Data is int)
        {
          unitKind = (TiffFormat.SampleKind) (ushort) (short) (int) imGearMetadataLeaf.Data;
        }
        else
        {
          if (imGearMetadataLeaf.Data is Array && (numArray = ToIntArray(imGearMetadataLeaf.Data, (object) null)) != null)
          {
            if (numArray.Length != 0)
              unitKind = (TiffFormat.SampleKind) (ushort) (short) numArray[0];
          }
        }
      }
    }
    // Maps the parsed kind to units: Planar gives CENTIMETERS, Packed gives INCHES, Raw gives
    // NO_ABS, and any other value falls back to the caller's defaultUnits.
    imGearResolution.Units = unitKind != TiffFormat.SampleKind.Planar ? (unitKind != TiffFormat.SampleKind.Packed ? (unitKind != TiffFormat.SampleKind.Raw ? defaultUnits : ImGearResolutionUnits.NO_ABS) : ImGearResolutionUnits.INCHES) : ImGearResolutionUnits.CENTIMETERS;
    // Starts both axes at 0/1 so a missing X_RES or Y_RES leaves a zero ratio with a valid
    // denominator.
    imGearResolution.XNumerator = imGearResolution.YNumerator = 0;
    imGearResolution.XDenominator = imGearResolution.YDenominator = 1;
    imGearMetadataLeaf = FindTagLeaf(tree, ImGearTIFTagIDs.X_RES);
    if (imGearMetadataLeaf != null)
    {
      // The value may be a single rational, an array whose first element is a rational, or an
      // array holding numerator then denominator as ints, e.g. {300, 1} gives 300/1.
      if (imGearMetadataLeaf.Data is ImGearRationalInt)
      {
        ImGearRationalInt imGearRationalInt = (ImGearRationalInt) imGearMetadataLeaf.Data;
        imGearResolution.XNumerator = imGearRationalInt.Numerator;
        imGearResolution.XDenominator = imGearRationalInt.Denominator;
      }
      else if (imGearMetadataLeaf.Data is Array)
      {
        Array data = (Array) imGearMetadataLeaf.Data;
        if (data.GetValue(0) is ImGearRationalInt)
        {
          ImGearRationalInt imGearRationalInt = (ImGearRationalInt) data.GetValue(0);
          imGearResolution.XNumerator = imGearRationalInt.Numerator;
          imGearResolution.XDenominator = imGearRationalInt.Denominator;
        }
        else
        {
          imGearResolution.XNumerator = (int) data.GetValue(0);
          imGearResolution.XDenominator = (int) data.GetValue(1);
        }
      }
    }
    imGearMetadataLeaf = FindTagLeaf(tree, ImGearTIFTagIDs.Y_RES);
    if (imGearMetadataLeaf != null)
    {
      if (imGearMetadataLeaf.Data is ImGearRationalInt)
      {
        ImGearRationalInt imGearRationalInt = (ImGearRationalInt) imGearMetadataLeaf.Data;
        imGearResolution.YNumerator = imGearRationalInt.Numerator;
        imGearResolution.YDenominator = imGearRationalInt.Denominator;
      }
      else if (imGearMetadataLeaf.Data is Array)
      {
        Array data = (Array) imGearMetadataLeaf.Data;
        if (data.GetValue(0) is ImGearRationalInt)
        {
          ImGearRationalInt imGearRationalInt = (ImGearRationalInt) data.GetValue(0);
          imGearResolution.YNumerator = imGearRationalInt.Numerator;
          imGearResolution.YDenominator = imGearRationalInt.Denominator;
        }
        else
        {
          imGearResolution.YNumerator = (int) data.GetValue(0);
          imGearResolution.YDenominator = (int) data.GetValue(1);
        }
      }
    }
    // A zero denominator on either axis discards both ratios and the units, so callers never
    // divide by zero; e.g. X 300/1 with Y 72/0 becomes 0/1, 0/1, NO_ABS.
    if (imGearResolution.YDenominator == 0 || imGearResolution.XDenominator == 0)
    {
      imGearResolution.XNumerator = imGearResolution.YNumerator = 0;
      imGearResolution.XDenominator = imGearResolution.YDenominator = 1;
      imGearResolution.Units = ImGearResolutionUnits.NO_ABS;
    }
    return imGearResolution;
  }

  /// <summary>
  /// Array.BinarySearch is only correct when KnownTags is sorted ascending; a non-negative result
  /// means the tag is in the list.
  /// </summary>
  private static bool IsPointerTag(ImGearTIFTagIDs tagId)
  {
    return Array.BinarySearch<ImGearTIFTagIDs>(TiffFormat.KnownTags, tagId) >= 0;
  }

  /// <summary>
  /// Same sorted-array requirement as IsPointerTag, applied to ExcludedTags.
  /// </summary>
  private static bool IsMetadataTag(ImGearTIFTagIDs tagId)
  {
    return Array.BinarySearch<ImGearTIFTagIDs>(TiffFormat.ExcludedTags, tagId) >= 0;
  }

  /// <summary>
  /// Measures the stream by seeking to its end and then restores the caller's position, so it can
  /// be called mid-read without disturbing later reads.
  /// </summary>
  private static long GetStreamLength(BinaryStream stream)
  {
    long position = stream.Position();
    stream.Seek(0L, Compression.End);
    long length = stream.Position();
    stream.Seek(position, Compression.Begin);
    return length;
  }

  /// <summary>
  /// Copies one directory entry from source to target. Values of four bytes or fewer travel inside
  /// ValueOrOffset unchanged; larger values are copied byte for byte to the target's current
  /// position and the entry is pointed there.
  /// </summary>
  private TiffFormat.IfdEntry WriteOffsetEntry(
    long sourceBase,
    long targetBase,
    TiffFormat.IfdEntry entry,
    BinaryStream source,
    BinaryStream target)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = entry.Tag2;
    result.Type = entry.Type;
    result.Count = entry.Count;
    if (entry.ValueByteSize <= 4)
    {
      result.ValueOrOffset = entry.ValueOrOffset;
    }
    else
    {
      int valueSize = entry.ValueByteSize;
      long valueStart = (long) entry.ValueOrOffset + sourceBase;
      // Rejects a value block that would start before the source or run past its end, e.g. offset
      // 900 plus size 200 in a 1000-byte stream, before any bytes are read.
      if (valueSize < 0 || valueStart < 0L || valueStart + (long) valueSize > TiffFormat.GetStreamLength(source))
        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.InconsistentTagCounts());
      // The new offset is relative to targetBase, the header start in the target, not an absolute
      // stream position.
      result.ValueOrOffset = (int) (target.Position() - targetBase);
      long position = source.Position();
      source.Seek(valueStart, Compression.Begin);
      target.WriteBytes(source.ReadBytes(valueSize));
      // Pads with one zero byte when the written block ends at an odd relative offset, so the next
      // value or directory starts on an even offset; e.g. a 5-byte value written at relative 100
      // ends at 105 and gets one pad byte.
      if ((target.Position() - targetBase & 1L) == 1L)
        target.WriteByte((byte) 0);
      // Restores the source position because callers keep reading from where they were.
      source.Seek(position, Compression.Begin);
    }
    return result;
  }

  /// <summary>
  /// Builds a string entry of type 2 from a string leaf. A node that is not a string leaf yields an
  /// entry with Count 1 and ValueOrOffset left as the new entry holds it.
  /// </summary>
  private TiffFormat.IfdEntry BuildAsciiEntry(
    ImGearTIFTagIDs tagId,
    long baseOffset,
    ImGearMetadataNode node,
    BinaryStream stream)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = (ushort) tagId;
    result.Count = 1;
    result.Type = 2;
    ImGearMetadataLeaf info_object = node as ImGearMetadataLeaf;
    if (info_object != null && info_object.Data != null && info_object.Data is string)
    {
      string strValue = (string) info_object.Data;
      // Appends the terminator resource string when the text is empty or its last character is not
      // zero; Count is then taken from the encoded bytes including that terminator.
      if (strValue.Length == 0 || (int) strValue[strValue.Length - 1] != 0)
        strValue += Resources.ResourceStrings.StringTerminator();
      byte[] bytes = ByteStringCodec.GetBytes(strValue);
      result.Count = bytes.Length;
      // Values of up to four bytes are zero-padded to four and read as an int in the stream's byte
      // order, so writing that int back in the same order reproduces the bytes in sequence inside
      // the entry.
      if (bytes.Length <= 4)
      {
        if (bytes.Length < 4)
        {
          byte[] numArray = new byte[4];
          for (int index = 0; index < bytes.Length; ++index)
            numArray[index] = bytes[index];
          bytes = numArray;
        }
        result.ValueOrOffset = EndianConverter.ReadInt32(bytes, 0, stream.ByteOrder());
      }
      else
      {
        // Longer strings are written at the current target position and the entry records that
        // position relative to baseOffset, followed by a pad byte when the end is odd.
        result.ValueOrOffset = (int) (stream.Position() - baseOffset);
        stream.WriteBytes(bytes);
        if ((stream.Position() - baseOffset & 1L) == 1L)
          stream.WriteByte((byte) 0);
      }
    }
    return result;
  }

  /// <summary>
  /// Serialises an XMP tree to bytes and stores them inline or at the current position with the
  /// same four-byte rule as strings; no pad byte is added after an out-of-line block here.
  /// </summary>
  private TiffFormat.IfdEntry BuildXmpEntry(long baseOffset, ImGearMetadataNode node, BinaryStream stream)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = (ushort) 700;
    result.Count = 1;
    result.Type = 1;
    ImGearMetadataTree imGearMetadataTree = node as ImGearMetadataTree;
    if (imGearMetadataTree != null)
    {
      byte[] data = XmpCodec.ToXmlBytes(imGearMetadataTree);
      result.Count = data.Length;
      if (data.Length <= 4)
      {
        if (data.Length < 4)
        {
          byte[] numArray = new byte[4];
          for (int index = 0; index < data.Length; ++index)
            numArray[index] = data[index];
          data = numArray;
        }
        result.ValueOrOffset = EndianConverter.ReadInt32(data, 0, stream.ByteOrder());
      }
      else
      {
        result.ValueOrOffset = (int) (stream.Position() - baseOffset);
        stream.WriteBytes(data);
      }
    }
    return result;
  }

  /// <summary>
  /// Same inline-or-appended layout as BuildXmpEntry, with the payload produced by IptcSerializer
  /// from the tree.
  /// </summary>
  private TiffFormat.IfdEntry BuildIptcEntry(long baseOffset, ImGearMetadataNode node, BinaryStream stream)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = (ushort) 33723;
    result.Count = 1;
    result.Type = 1;
    ImGearMetadataTree imGearMetadataTree = node as ImGearMetadataTree;
    if (imGearMetadataTree != null)
    {
      byte[] data = IptcSerializer.GetBytes(imGearMetadataTree);
      result.Count = data.Length;
      if (data.Length <= 4)
      {
        if (data.Length < 4)
        {
          byte[] numArray = new byte[4];
          for (int index = 0; index < data.Length; ++index)
            numArray[index] = data[index];
          data = numArray;
        }
        result.ValueOrOffset = EndianConverter.ReadInt32(data, 0, stream.ByteOrder());
      }
      else
      {
        result.ValueOrOffset = (int) (stream.Position() - baseOffset);
        stream.WriteBytes(data);
      }
    }
    return result;
  }

  /// <summary>
  /// Writes the tree as a chain of directories at the current target position and returns an entry
  /// of type 4 pointing at the first of them.
  /// </summary>
  private TiffFormat.IfdEntry BuildExifPointerEntry(long baseOffset, ImGearMetadataNode node, BinaryStream stream)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = (ushort) 34665;
    result.Type = 4;
    result.Count = 1;
    // The pointer is taken before anything is written, so it addresses the header tree serialised
    // just below.
    result.ValueOrOffset = (int) (stream.Position() - baseOffset);
    ImGearMetadataTree imGearMetadataTree = node as ImGearMetadataTree;
    if (imGearMetadataTree != null)
    {
      int num = (int) (stream.Position() - baseOffset);
      ImGearMetadataTree exifIfd = (ImGearMetadataTree) null;
      ImGearMetadataTree mpfIfd = (ImGearMetadataTree) null;
      ImGearMetadataTree interopIfd = (ImGearMetadataTree) null;
      ImGearMetadataTree headerToSave = TiffMetadataWriter.CloneTree(imGearMetadataTree, ImGearMetadataFormats.EXIF, 20);
      // Assigns offsets to the cloned tree's sub-directories starting from the current relative
      // position, and hands back the Exif, MPF and interop subtrees it finds, any of which may
      // stay null.
      TiffMetadataWriter.AssignSubIfdOffsets(headerToSave, ref num, ref exifIfd, ref mpfIfd, ref interopIfd);
      // The last argument to each Serialize call is zero when no further directory follows, and
      // otherwise is advanced by the size of the directory just written so it lands on the next
      // one.
      if (exifIfd != null || interopIfd != null)
        num = (int) ((long) TiffFormat.Ifd.GetSize(exifIfd) - baseOffset + stream.Position());
      else
        num = 0;
      TiffFormat.Ifd.Serialize(headerToSave, stream, (int) baseOffset, num);
      // The MPF and interop directories are only written inside this block, so without an Exif
      // subtree neither of them is emitted.
      if (exifIfd != null)
      {
        if (mpfIfd != null || interopIfd != null)
          num += TiffFormat.Ifd.GetSize(exifIfd);
        else
          num = 0;
        TiffFormat.Ifd.Serialize(exifIfd, stream, (int) baseOffset, num);
        if (mpfIfd != null)
        {
          if (interopIfd != null)
            num += TiffFormat.Ifd.GetSize(mpfIfd);
          else
            num = 0;
          TiffFormat.Ifd.Serialize(mpfIfd, stream, (int) baseOffset, num);
        }
        if (interopIfd != null)
          TiffFormat.Ifd.Serialize(interopIfd, stream, (int) baseOffset, num);
      }
    }
    return result;
  }

  /// <summary>
  /// Serialises Photoshop resources; a null or empty result leaves Count 1 and ValueOrOffset 0,
  /// otherwise the bytes go inline or at the current position as for the other binary payloads.
  /// </summary>
  private TiffFormat.IfdEntry BuildPhotoshopEntry(long baseOffset, ImGearMetadataNode node, BinaryStream stream)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = (ushort) 34377;
    result.Count = 1;
    result.Type = 1;
    result.ValueOrOffset = 0;
    ImGearMetadataTree imGearMetadataTree = node as ImGearMetadataTree;
    if (imGearMetadataTree != null)
    {
      byte[] data = PhotoshopResourceCodec.SerializeResourceTree(imGearMetadataTree);
      if (data != null && data.Length != 0)
      {
        result.Count = data.Length;
        if (data.Length <= 4)
        {
          if (data.Length < 4)
          {
            byte[] numArray = new byte[4];
            for (int index = 0; index < data.Length; ++index)
              numArray[index] = data[index];
            data = numArray;
          }
          result.ValueOrOffset = EndianConverter.ReadInt32(data, 0, stream.ByteOrder());
        }
        else
        {
          result.ValueOrOffset = (int) (stream.Position() - baseOffset);
          stream.WriteBytes(data);
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Chooses how one rebuilt entry is produced: tags found in KnownTags are regenerated from the
  /// pair's metadata node, and all other tags are copied from the source entry held in First.
  /// </summary>
  private TiffFormat.IfdEntry WriteTreeEntry(
    long sourceBase,
    long targetBase,
    TiffFormat.MetadataPair pair,
    BinaryStream source,
    BinaryStream target)
  {
    TiffFormat.IfdEntry result;
    if (TiffFormat.IsPointerTag(pair.Second.Tag))
    {
      switch (pair.Second.Tag)
      {
        case ImGearTIFTagIDs.IPTC_NAA:
          result = this.BuildIptcEntry(targetBase, pair.Metadata, target);
          break;
        case ImGearTIFTagIDs.PHOTOSHOP_RESOURCES:
          result = this.BuildPhotoshopEntry(targetBase, pair.Metadata, target);
          break;
        // Tag value 1100 takes the same path as EXIF_IFDPOINTER.
        case (ImGearTIFTagIDs) 1100:
        case ImGearTIFTagIDs.EXIF_IFDPOINTER:
          result = this.BuildExifPointerEntry(targetBase, pair.Metadata, target);
          break;
        case ImGearTIFTagIDs.XMP:
          result = this.BuildXmpEntry(targetBase, pair.Metadata, target);
          break;
        // Any other known tag is written as a string entry built from its metadata leaf.
        default:
          result = this.BuildAsciiEntry(pair.Second.Tag, targetBase, pair.Metadata, target);
          break;
      }
    }
    else
      result = this.WriteOffsetEntry(sourceBase, targetBase, pair.First, source, target);
    return result;
  }

  /// <summary>
  /// Copies a sub-directory: the entry is pointed at the target's current position, the directory
  /// is read from the source at its stored offset and written there with WriteIfd. isLast is true,
  /// so the copy's next-directory link is zero.
  /// </summary>
  private TiffFormat.IfdEntry WriteSubIfdEntry(
    long sourceBase,
    long targetBase,
    TiffFormat.IfdEntry entry,
    BinaryStream source,
    BinaryStream target)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = entry.Tag2;
    result.Type = entry.Type;
    result.Count = entry.Count;
    result.ValueOrOffset = (int) (target.Position() - targetBase);
    long position = source.Position();
    // Source offsets are relative to sourceBase, so the base is added before seeking; the saved
    // position is restored after the copy.
    source.Position((long) entry.ValueOrOffset + sourceBase);
    TiffFormat.Ifd tagList = new TiffFormat.Ifd((int) sourceBase);
    tagList.Read(source);
    this.WriteIfd(targetBase, tagList, source, target, true);
    source.Position(position);
    return result;
  }

  /// <summary>
  /// Reserves Count four-byte zero slots at the current target position and forces type 4 so every
  /// slot is four bytes wide. WriteStripOffsets later fills these slots with the real strip
  /// positions.
  /// </summary>
  private TiffFormat.IfdEntry WritePlaceholderEntry(
    long sourceBase,
    long targetBase,
    TiffFormat.IfdEntry entry,
    BinaryStream source,
    BinaryStream target)
  {
    TiffFormat.IfdEntry result = new TiffFormat.IfdEntry();
    result.Tag2 = entry.Tag2;
    result.Type = 4;
    result.Count = entry.Count;
    result.ValueOrOffset = (int) (target.Position() - targetBase);
    for (int index = 0; index < entry.Count; ++index)
      target.WriteInt32(0);
    return result;
  }

  /// <summary>
  /// Copies each strip or tile from source to target in order, writing the target position of each
  /// copy into the placeholder entry passed as result.
  /// </summary>
  private TiffFormat.IfdEntry WriteStripOffsets(
    long sourceBase,
    long targetBase,
    TiffFormat.IfdEntry byteCounts,
    TiffFormat.IfdEntry offsets,
    TiffFormat.IfdEntry result,
    BinaryStream source,
    BinaryStream target)
  {
    // Offsets and byte counts must pair one to one; e.g. 10 offsets against 9 counts is rejected
    // before any data is copied.
    if (byteCounts.Count != offsets.Count)
      ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.InconsistentTagCounts());
    long position = source.Position();
    long sourceLength = TiffFormat.GetStreamLength(source);
    for (int index = 0; index < offsets.Count; ++index)
    {
      uint byteCount = byteCounts.ReadValue(source, sourceBase, index);
      uint offset = offsets.ReadValue(source, sourceBase, index);
      long stripStart = (long) offset + sourceBase;
      // Each strip must start inside the source and fit in what remains; e.g. a strip at 8 with
      // 100 bytes in a 50-byte stream fails the second check. The int.MaxValue limit keeps the
      // cast to int for ReadBytes from overflowing.
      if (stripStart < 0L || stripStart > sourceLength)
        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripOffsets());
      if ((long) byteCount > sourceLength - stripStart || byteCount > (uint) int.MaxValue)
        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripByteCount());
      source.Seek(stripStart, Compression.Begin);
      // The slot receives the position relative to targetBase taken before the copy, which is
      // exactly where this strip's bytes begin.
      result.WriteValue(target, targetBase, index, (uint) (target.Position() - targetBase));
      target.WriteBytes(source.ReadBytes((int) byteCount));
    }
    source.Seek(position, Compression.Begin);
    return result;
  }

  /// <summary>
  /// Fills entries with one rebuilt entry per source entry, in the same order as ifd.Entries.
  /// Ordinary values are written as they are met, and strip data is appended last, after every
  /// other value.
  /// </summary>
  private void WriteEntries(
    long targetBase,
    TiffFormat.Ifd ifd,
    TiffFormat.IfdEntry[] entries,
    BinaryStream source,
    BinaryStream target)
  {
    int byteCountIndex = -1;
    int offsetIndex = -1;
    for (int index = 0; index < ifd.Entries.Length; ++index)
    {
      switch ((ImGearTIFTagIDs) ifd.Entries[index].Tag2)
      {
        // Only the first byte-count tag is used for the strip copy; later ones raise a warning and
        // are still copied as ordinary values. The counts themselves can be copied unchanged
        // because the strips are copied unchanged.
        case ImGearTIFTagIDs.STRIP_BYTE_COUNT:
        case ImGearTIFTagIDs.TILE_BYTE_COUNT:
          if (byteCountIndex < 0)
            byteCountIndex = index;
          else
            ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripByteCount());
          entries[index] = this.WriteOffsetEntry(ifd.StartOffset, targetBase, ifd.Entries[index], source, target);
          break;
        // Offsets cannot be copied as they are, since strips move in the target, so a zero-filled
        // placeholder is written now and patched after the loop.
        case ImGearTIFTagIDs.STRIP_OFFSETS:
        case ImGearTIFTagIDs.TILE_OFFSETS:
          if (offsetIndex < 0)
            offsetIndex = index;
          else
            ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripOffsets());
          entries[index] = this.WritePlaceholderEntry(ifd.StartOffset, targetBase, ifd.Entries[index], source, target);
          break;
        case ImGearTIFTagIDs.EXIF_IFDPOINTER:
          entries[index] = this.WriteSubIfdEntry(ifd.StartOffset, targetBase, ifd.Entries[index], source, target);
          break;
        default:
          entries[index] = this.WriteOffsetEntry(ifd.StartOffset, targetBase, ifd.Entries[index], source, target);
          break;
      }
    }
    // Without both a count tag and an offset tag, no strip data is copied and any offset
    // placeholder stays zero.
    if (byteCountIndex < 0 || offsetIndex < 0)
      return;
    entries[offsetIndex] = this.WriteStripOffsets(ifd.StartOffset, targetBase, ifd.Entries[byteCountIndex], ifd.Entries[offsetIndex], entries[offsetIndex], source, target);
  }

  /// <summary>
  /// Writes a directory at the target's current position: the entry count, a zeroed table of
  /// 12-byte slots and a 4-byte next link, then the entry values after it. It then returns to fill
  /// the table; e.g. 3 entries reserve 2 + 36 + 4 = 42 bytes.
  /// </summary>
  private void WriteIfd(long targetBase, TiffFormat.Ifd ifd, BinaryStream source, BinaryStream target, bool isLast)
  {
    target.WriteUInt16((ushort) ifd.Entries.Length);
    long position = target.Position();
    byte[] buffer = new byte[12];
    for (int index = 0; index < ifd.Entries.Length; ++index)
      target.WriteBytes(buffer);
    target.WriteUInt32(0U);
    TiffFormat.IfdEntry[] entries = new TiffFormat.IfdEntry[ifd.Entries.Length];
    this.WriteEntries(targetBase, ifd, entries, source, target);
    // endPosition is the end of all data written for this directory; the cursor is left there on
    // return.
    long endPosition = target.Position();
    target.Seek(position, Compression.Begin);
    foreach (TiffFormat.IfdEntry entry in entries)
    {
      target.WriteUInt16(entry.Tag2);
      target.WriteInt16(entry.Type);
      target.WriteUInt32((uint) entry.Count);
      target.WriteUInt32((uint) entry.ValueOrOffset);
    }
    // A non-last directory links to endPosition, which relies on the caller writing the next
    // directory immediately after this one, as WriteIfdChain does.
    target.WriteUInt32(isLast ? 0U : (uint) (endPosition - targetBase));
    target.Seek(endPosition, Compression.Begin);
  }

  /// <summary>
  /// Pairs each source entry with the metadata to write for it. Known tags from the file are kept
  /// only when the tree has a node for them, so known tags missing from the tree are dropped. Other
  /// entries are kept with no metadata.
  /// </summary>
  private TiffFormat.MetadataPair[] BuildTreeEntries(TiffFormat.Ifd ifd, ImGearMetadataTree tree)
  {
    List<TiffFormat.MetadataPair> pairList = new List<TiffFormat.MetadataPair>();
    for (int index1 = 0; index1 < ifd.Entries.Length; ++index1)
    {
      if (TiffFormat.IsPointerTag(ifd.Entries[index1].Tag))
      {
        ImGearMetadataNode imGearMetadataNode = tree.Children.LookUp((Enum) ifd.Entries[index1].Tag);
        if (imGearMetadataNode != null)
        {
          TiffFormat.MetadataPair pair = default(TiffFormat.MetadataPair);
          pair.First = ifd.Entries[index1];
          pair.Second = ifd.Entries[index1];
          pair.Metadata = imGearMetadataNode;
          pairList.Add(pair);
        }
      }
      else
      {
        TiffFormat.MetadataPair pair = default(TiffFormat.MetadataPair);
        pair.First = ifd.Entries[index1];
        pair.Second = ifd.Entries[index1];
        pairList.Add(pair);
      }
    }
    // Known tags present in the tree but not in the file are added at the end, in KnownTags order,
    // with only Tag2 set; WriteTreeEntry sends them down the metadata path, so their empty First
    // is never read.
    for (int index2 = 0; index2 < TiffFormat.KnownTags.Length; ++index2)
    {
      ImGearMetadataNode imGearMetadataNode = tree.Children.LookUp((Enum) TiffFormat.KnownTags[index2]);
      if (imGearMetadataNode != null)
      {
        bool flag = false;
        for (int index3 = 0; index3 < ifd.Entries.Length; ++index3)
        {
          if (ifd.Entries[index3].Tag == TiffFormat.KnownTags[index2])
          {
            flag = true;
            break;
          }
        }
        if (!flag)
        {
          TiffFormat.MetadataPair pair = default(TiffFormat.MetadataPair);
          pair.Second = new TiffFormat.IfdEntry();
          pair.Second.Tag2 = (ushort) TiffFormat.KnownTags[index2];
          pair.Metadata = imGearMetadataNode;
          pairList.Add(pair);
        }
      }
    }
    return pairList.ToArray();
  }

  /// <summary>
  /// Works like WriteIfd but over the pairs from BuildTreeEntries, so the rewritten page can gain,
  /// lose or replace known tags while its image data is copied from the source.
  /// </summary>
  private void WriteTreeIfd(
    long targetBase,
    TiffFormat.Ifd ifd,
    BinaryStream source,
    BinaryStream target,
    ImGearMetadataTree tree,
    bool isLast)
  {
    TiffFormat.MetadataPair[] pairs = this.BuildTreeEntries(ifd, tree);
    // The entry count is the number of pairs, which can differ from the source directory's count.
    target.WriteUInt16((ushort) pairs.Length);
    long position = target.Position();
    byte[] buffer = new byte[12];
    for (int index = 0; index < pairs.Length; ++index)
      target.WriteBytes(buffer);
    target.WriteUInt32(0U);
    int byteCountIndex = -1;
    int offsetIndex = -1;
    for (int index = 0; index < pairs.Length; ++index)
    {
      switch (pairs[index].Second.Tag)
      {
        case ImGearTIFTagIDs.STRIP_BYTE_COUNT:
        case ImGearTIFTagIDs.TILE_BYTE_COUNT:
          if (byteCountIndex < 0)
            byteCountIndex = index;
          else
            ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripByteCount());
          pairs[index].Second = this.WriteOffsetEntry(ifd.StartOffset, targetBase, pairs[index].First, source, target);
          break;
        case ImGearTIFTagIDs.STRIP_OFFSETS:
        case ImGearTIFTagIDs.TILE_OFFSETS:
          if (offsetIndex < 0)
            offsetIndex = index;
          else
            ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifStripOffsets());
          pairs[index].Second = this.WritePlaceholderEntry(ifd.StartOffset, targetBase, pairs[index].First, source, target);
          break;
        default:
          pairs[index].Second = this.WriteTreeEntry(ifd.StartOffset, targetBase, pairs[index], source, target);
          break;
      }
    }
    // The source counts and offsets come from First, and the placeholder just written in Second
    // receives the new strip positions.
    if (byteCountIndex >= 0 && offsetIndex >= 0)
      pairs[offsetIndex].Second = this.WriteStripOffsets(ifd.StartOffset, targetBase, pairs[byteCountIndex].First, pairs[offsetIndex].First, pairs[offsetIndex].Second, source, target);
    long endPosition = target.Position();
    target.Seek(position, Compression.Begin);
    foreach (TiffFormat.MetadataPair pair in pairs)
    {
      TiffFormat.IfdEntry entry = pair.Second;
      target.WriteUInt16(entry.Tag2);
      target.WriteInt16(entry.Type);
      target.WriteUInt32((uint) entry.Count);
      target.WriteUInt32((uint) entry.ValueOrOffset);
    }
    target.WriteUInt32(isLast ? 0U : (uint) (endPosition - targetBase));
    target.Seek(endPosition, Compression.Begin);
  }

  /// <summary>
  /// Rewrites a whole TIFF into target, replacing the metadata of the image page numbered pageIndex
  /// with tree; with a null tree, every directory is copied.
  /// </summary>
  private void WriteIfdChain(
    BinaryStream source,
    BinaryStream target,
    ImGearMetadataTree tree,
    int pageIndex)
  {
    TiffFormat.TiffDirectoryReader reader = new TiffFormat.TiffDirectoryReader((int) source.Position());
    reader.ReadHeader(source);
    // The value returned by GetPageCount must equal 42, otherwise the header is rejected.
    if (reader.GetPageCount() != 42)
      ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.TifIdentificationFailed());
    uint nextOffset = (uint) source.ReadInt32();
    // uintList holds every directory offset seen so far, kept sorted for BinarySearch. A next link
    // that points back at a visited offset ends the walk, e.g. a directory at 8 whose link is 8
    // stops after one read.
    List<uint> uintList = new List<uint>();
    List<TiffFormat.Ifd> ifdList = new List<TiffFormat.Ifd>();
    TiffFormat.Ifd ifd = (TiffFormat.Ifd) null;
    uintList.Add(nextOffset);
    do
    {
      source.Seek((long) nextOffset + (long) reader.GetBaseOffset(), Compression.Begin);
      ifd = new TiffFormat.Ifd(reader.GetBaseOffset());
      ifd.Read(source);
      ifdList.Add(ifd);
      int index = uintList.BinarySearch(ifd.NextIfdOffset);
      if (index >= 0)
      {
        nextOffset = 0U;
      }
      else
      {
        nextOffset = ifd.NextIfdOffset;
        uintList.Insert(~index, nextOffset);
      }
    }
    while (nextOffset > 0U);
    // Directory offsets in the target are measured from this header start.
    long position = target.Position();
    target.ByteOrder(source.ByteOrder());
    target.WriteInt16(reader.GetPageMetadata());
    target.WriteInt16(reader.GetPageCount());
    // Writes the first-directory link; the value is 8 because the two 16-bit fields and this
    // 32-bit field occupy the header's first eight bytes, and the first directory follows at once.
    target.WriteUInt32((uint) (target.Position() + 4L - position));
    int pageCounter = -1;
    int index1 = 0;
    for (; index1 < ifdList.Count; ++index1)
    {
      // The counter only advances for directories that can produce an image; e.g. for [image,
      // non-image, image] and pageIndex 1 the loop stops at the third directory, and the first two
      // are copied unchanged.
      if (TiffFormat.Ifd.CanEmitImage(ifdList[index1], false, false) && ++pageCounter == pageIndex)
        break;
      this.WriteIfd(position, ifdList[index1], source, target, index1 == ifdList.Count - 1);
    }
    // Running off the end means the requested page does not exist.
    if (index1 == ifdList.Count && tree != null)
      ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, Resources.ResourceStrings.TifPageNotPresent());
    if (tree == null)
      this.WriteIfd(position, ifdList[index1], source, target, index1 == ifdList.Count - 1);
    else
      this.WriteTreeIfd(position, ifdList[index1], source, target, tree, index1 == ifdList.Count - 1);
    // Directories after the replaced page are copied unchanged; the final one gets a zero next
    // link.
    ++index1;
    for (; index1 < ifdList.Count; ++index1)
      this.WriteIfd(position, ifdList[index1], source, target, index1 == ifdList.Count - 1);
  }

  /// <summary>
  /// Accepts only a TIF metadata head whose child is a tree, then copies the source into target
  /// with that tree replacing the metadata of page pageIndex.
  /// </summary>
  public override void CopyPageMetadata(
    BinaryStream source,
    BinaryStream target,
    ImGearMetadataHead head,
    int pageIndex)
  {
    if (head.Format != ImGearMetadataFormats.TIF || head.Child == null || !(head.Child is ImGearMetadataTree))
      ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT, Resources.ResourceStrings.WrongMetadata());
    this.WriteIfdChain(source, target, (ImGearMetadataTree) head.Child, pageIndex);
  }

  public override void SavePage(
    ImGearRasterPage page,
    BinaryStream stream,
    int pageIndex,
    ImGearCompressions compression,
    ImGearSavingModes mode,
    ImGearSaveOptions saveOptions,
    LoadParameters options)
  {
    // The three -1 values mean no saved multi-page state, and stay unless ReadPageState finds
    // stored values.
    TiffFormat.FormatOptions formatOptions = (TiffFormat.FormatOptions) options;
    int pageCount = 0;
    int newPageCount = 0;
    int savedPageCount = -1;
    int lastIfdOffset = -1;
    int pagesRemaining = -1;
    bool multiPage = false;
    if (compression == ImGearCompressions.DEFAULT)
      compression = ImGearCompressions.NONE;
    MetadataHeadHolder holder = new MetadataHeadHolder();
    multiPage = this.ReadPageState(stream, ref savedPageCount, ref lastIfdOffset, ref pagesRemaining);
    // Outside OVERWRITE mode, a stream that already holds this format is extended: the page count
    // comes from saved state when positive, else from the file, and writing continues at the end.
    // Otherwise a fresh header is written.
    if (mode != ImGearSavingModes.OVERWRITE && ((FormatBase) this).DetectFormat(stream, ref holder))
    {
      pageCount = savedPageCount > 0 ? savedPageCount : ((FormatBase) this).GetPageCount(stream, options);
      stream.Seek(0L, Compression.End);
    }
    else
    {
      new TiffFormat.TiffDirectoryReader(formatOptions.IncludeThumbnail ? DrawMode.DrawAlt : DrawMode.DrawNone).WriteHeader(stream);
    }
    // APPEND always places the page after the existing ones, whatever pageIndex the caller passed.
    if (mode == ImGearSavingModes.APPEND)
      pageIndex = pageCount;
    // REPLACE keeps the page count; every other mode adds one page, e.g. 3 existing pages appended
    // to give 4.
    newPageCount = mode != ImGearSavingModes.REPLACE ? pageCount + 1 : pageCount;
    int ifdOffset = this.WritePage(page, stream, pageIndex, newPageCount, compression, options, 0, true, saveOptions);
    this.LinkIfd(stream, pageIndex, pageCount, ifdOffset, mode, lastIfdOffset);
    // Page-number tags are updated only when EnableTiling is set, and in multi-page mode only on
    // the call where pagesRemaining is 1.
    if (formatOptions.EnableTiling && (!multiPage || pagesRemaining == 1))
      this.UpdatePageNumbers(stream, pageIndex, pageCount, mode);
    // A thumbnail is added only when metadata is being written and the file holds a single page
    // after this save.
    if (this.ShouldWriteMetadata(formatOptions, page.Metadata) && newPageCount == 1)
    {
      ImGearRasterPage thumb = (ImGearRasterPage) null;
      if (saveOptions != null)
        thumb = RasterCodecBase.CreateThumbnail((ImGearPage) page, saveOptions.Thumbnail);
      if (thumb != null)
      {
        stream.Seek(0L, Compression.End);
        ++pageIndex;
        ++pageCount;
        ++newPageCount;
        // The thumbnail is written as a further uncompressed page without page tags and linked as
        // an append.
        ifdOffset = this.WritePage(thumb, stream, pageIndex, newPageCount, ImGearCompressions.NONE, (LoadParameters) formatOptions, 0, false, ImGearSaveOptions.defaultOptions);
        this.LinkIfd(stream, pageIndex, pageCount, ifdOffset, ImGearSavingModes.APPEND, -1);
      }
    }
    // Stores the new page count, the last directory offset and one fewer remaining page for the
    // next SavePage call on this stream.
    if (multiPage)
      this.WritePageState(stream, newPageCount, ifdOffset, pagesRemaining - 1);
  }

  /// <summary>
  /// Multi-page state is only read when the multi-page flag is present and true. Each value is read
  /// only if its key exists, otherwise the caller's value is kept. The return value tells whether
  /// multi-page mode is active.
  /// </summary>
  private bool ReadPageState(
    BinaryStream stream,
    ref int pageCount,
    ref int lastIfdOffset,
    ref int pagesRemaining)
  {
    if (stream.Metadata.ContainsKey(Resources.ResourceStrings.TiffMultiPageKey()))
    {
      if ((bool) stream.Metadata[Resources.ResourceStrings.TiffMultiPageKey()])
      {
        if (stream.Metadata.ContainsKey(Resources.ResourceStrings.TiffIfdPositionKey()))
          pageCount = (int) stream.Metadata[Resources.ResourceStrings.TiffIfdPositionKey()];
        if (stream.Metadata.ContainsKey(Resources.ResourceStrings.TiffNextIfdPositionKey()))
          pagesRemaining = (int) stream.Metadata[Resources.ResourceStrings.TiffNextIfdPositionKey()];
        if (stream.Metadata.ContainsKey(Resources.ResourceStrings.TiffLastIfdPositionKey()))
          lastIfdOffset = (int) stream.Metadata[Resources.ResourceStrings.TiffLastIfdPositionKey()];
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Writes the same three keys that ReadPageState reads, and only while the multi-page flag is set
  /// to true.
  /// </summary>
  private void WritePageState(BinaryStream stream, int pageCount, int lastIfdOffset, int pagesRemaining)
  {
    if (stream.Metadata.ContainsKey(Resources.ResourceStrings.TiffMultiPageKey()) && (bool) stream.Metadata[Resources.ResourceStrings.TiffMultiPageKey()])
    {
      stream.Metadata[Resources.ResourceStrings.TiffIfdPositionKey()] = (object) pageCount;
      stream.Metadata[Resources.ResourceStrings.TiffLastIfdPositionKey()] = (object) lastIfdOffset;
      stream.Metadata[Resources.ResourceStrings.TiffNextIfdPositionKey()] = (object) pagesRemaining;
    }
  }

  /// <summary>
  /// Encodes one page and its directories at the stream's current position and returns the even
  /// stream offset where its directory block starts, for LinkIfd to link.
  /// </summary>
  public int WritePage(
    ImGearRasterPage page,
    BinaryStream stream,
    int pageIndex,
    int pageCount,
    ImGearCompressions compression,
    LoadParameters options,
    int offsetAdjustment,
    bool writePageTags,
    ImGearSaveOptions saveOptions)
  {
    ImGearDIB dib = page.DIB;
    TiffFormat.FormatOptions formatOptions = (TiffFormat.FormatOptions) options;
    ConversionContext context;
    // JPEG compression uses the JPG filter's encoder, and a JPG filter in saveOptions.Filters
    // takes priority over the global one. All other compressions use this format's own writer.
    if (compression == ImGearCompressions.JPEG)
    {
      FormatBase jpegFormat = (FormatBase) ImGearFileFormats.Filters.Get(ImGearFormats.JPG);
      if (saveOptions != null && saveOptions.Filters != null)
      {
        FormatBase customFormat = saveOptions.Filters.Get(ImGearFormats.JPG) as FormatBase;
        if (customFormat != null)
          jpegFormat = customFormat;
      }
      JpegCodec.JpegEncodeOptions encodeOptions = new JpegCodec.JpegEncodeOptions((JpegFormat.JpegOptions) jpegFormat.CreateLoadState());
      encodeOptions.ForceRSTMarkers = false;
      context = JpegCodec.CreateWriter((ImGearPage) page, encodeOptions, true, saveOptions);
    }
    else
      context = this.CreateWriter(page, options, compression, saveOptions);
    if (context == null)
      ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, Resources.ResourceStrings.CantSaveFormat(), new object[2]
      {
        (object) 20,
        (object) (int) compression
      });
    // The writer context is disposed when the page is done, including when an exception is thrown.
    using (context)
    {
      TiffFormat.TagWriter tagWriter = new TiffFormat.TagWriter();
      tagWriter.Options = formatOptions;
      tagWriter.Configure(page, compression, formatOptions, context);
      tagWriter.GetExtraMetadata();
      bool flag = this.ShouldWriteMetadata(formatOptions, page.Metadata);
      if (writePageTags)
      {
        tagWriter.WritePageTags(page, pageIndex, pageCount, formatOptions);
        tagWriter.WriteMetadata(page.Metadata, formatOptions);
      }
      tagWriter.SetExtraMetadata(page.Metadata != null ? (ImGearMetadataTree) page.Metadata.Child : (ImGearMetadataTree) null);
      tagWriter.WriteImageTags(context);
      tagWriter.WritePaletteTags(page, context);
      ImGearMetadataTree exifIfd = (ImGearMetadataTree) null;
      ImGearMetadataTree mpfIfd = (ImGearMetadataTree) null;
      ImGearMetadataTree interopIfd = (ImGearMetadataTree) null;
      int num = 0;
      // Untiled output drops any TILE_WIDTH and TILE_HEIGHT tags so the directory does not
      // describe tiles that are not there.
      if (!tagWriter.IsTiled)
      {
        ImGearMetadataNode imGearMetadataNode = ((ImageDataBase) tagWriter).GetMetadata().Children.LookUp((Enum) ImGearTIFTagIDs.TILE_WIDTH);
        if (imGearMetadataNode != null)
          ((ImageDataBase) tagWriter).GetMetadata().Children.Remove(imGearMetadataNode);
        imGearMetadataNode = ((ImageDataBase) tagWriter).GetMetadata().Children.LookUp((Enum) ImGearTIFTagIDs.TILE_HEIGHT);
        if (imGearMetadataNode != null)
          ((ImageDataBase) tagWriter).GetMetadata().Children.Remove(imGearMetadataNode);
      }
      if (flag)
      {
        ImGearMetadataTree imGearMetadataTree1 = page.Metadata != null ? (ImGearMetadataTree) page.Metadata.Child : (ImGearMetadataTree) null;
        ImGearMetadataTree imGearMetadataTree2 = (ImGearMetadataTree) null;
        // Starts from a cached TIF tree when the cache is enabled: either the page's own TIF tree,
        // the TIF tree nested in a VPG tree, or the one under a JPEG APP1 node. It is cloned so
        // the page's metadata is not changed.
        if (page.Metadata != null && page.Metadata.Child != null && formatOptions.EnableCache)
        {
          ImGearMetadataTree imGearMetadataTree3 = (ImGearMetadataTree) null;
          if (imGearMetadataTree1.Format == ImGearMetadataFormats.TIF)
            imGearMetadataTree3 = imGearMetadataTree1;
          else if (imGearMetadataTree1.Format == ImGearMetadataFormats.VPG)
            imGearMetadataTree3 = imGearMetadataTree1.Children.LookUpTree((Enum) ImGearTIFTagIDs.FORMAT);
          else if (imGearMetadataTree1.Format == ImGearMetadataFormats.JPG)
            imGearMetadataTree3 = imGearMetadataTree1.Children.LookUpTree(new Enum[] { (Enum) ImGearJPEGTagIDs.APP1, (Enum) ImGearTIFTagIDs.FORMAT });
          if (imGearMetadataTree3 != null)
            imGearMetadataTree2 = (ImGearMetadataTree) imGearMetadataTree3.Clone();
        }
        if (imGearMetadataTree2 == null)
          imGearMetadataTree2 = TiffMetadataWriter.CreateTiffHeaderTree();
        ImGearMetadataTree node = imGearMetadataTree2.Children.LookUpTree((Enum) ImGearEXIFTagIDs.FORMAT);
        if (node == null)
        {
          node = TiffMetadataWriter.CreateExifTree();
          imGearMetadataTree2.Children.Add(node);
        }
        TiffMetadataWriter.WriteExifTags(node, page.DIB, compression, context);
        // num starts at 0, so the offsets assigned here are provisional.
        TiffMetadataWriter.AssignSubIfdOffsets(imGearMetadataTree2, ref num, ref exifIfd, ref mpfIfd, ref interopIfd);
      }
      if (page.Metadata != null)
      {
        ImGearMetadataTree imGearMetadataTree = XmpCodec.FindXmpNode(page.Metadata);
        if (imGearMetadataTree != null)
        {
          // XMP is rebuilt from a clone with the TIFF mime type, the current TIFF tags and, when
          // present, the Exif directory, then replaces any existing XMP leaf.
          ImGearMetadataTree clone = imGearMetadataTree.Clone() as ImGearMetadataTree;
          XmpCodec.SetMimeType(clone, ImGearFormats.TIF);
          XmpCodec.SetTiffProperties(clone, ((ImageDataBase) tagWriter).GetMetadata());
          if (exifIfd != null)
            XmpCodec.SetExifProperties(clone, exifIfd);
          byte[] data = XmpCodec.ToXmlBytes(clone);
          ((ImageDataBase) tagWriter).GetMetadata().Children.Remove((int) ImGearTIFTagIDs.XMP);
          if (data != null)
          {
            ImGearMetadataLeaf xmpLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int) ImGearTIFTagIDs.XMP, (object) data, (object) ImGearNativeDataTypes.UINT8, false);
            ((ImageDataBase) tagWriter).GetMetadata().Children.AddOrdered(xmpLeaf);
          }
        }
      }
      ((ImageDataBase) tagWriter).GetMetadata().Children.Sort();
      int ifdOffset;
      // When IncludeXmp is off, the directories come before the image data: space for them is
      // skipped, the image is written, then the cursor returns to fill the gap and finally goes
      // back to the end.
      if (!formatOptions.IncludeXmp)
      {
        long position = stream.Position();
        // Adds the low bit of position to round it up to even, e.g. 1001 becomes 1002 and 1000
        // stays 1000.
        long offset = position + (position - (position >> 1 << 1));
        stream.Seek(offset, Compression.Begin);
        ifdOffset = (int) offset;
        // The returned size is how far to skip so the image data starts after the directory block.
        int imageDataOffset = TiffMetadataWriter.ComputeMetadataSize(((ImageDataBase) tagWriter).GetMetadata(), exifIfd, mpfIfd, interopIfd, (int) offset);
        stream.Seek((long) imageDataOffset, Compression.Current);
        this.WriteImageData(page, stream, tagWriter, context, saveOptions);
        long endPosition = stream.Position();
        tagWriter.AdjustOffsets(offsetAdjustment);
        stream.Seek(offset, Compression.Begin);
        this.WriteMetadataTrees(stream, ((ImageDataBase) tagWriter).GetMetadata(), exifIfd, mpfIfd, interopIfd, offsetAdjustment);
        stream.Seek(endPosition, Compression.Begin);
      }
      else
      {
        // When IncludeXmp is on, the image data comes first and the directory block follows at the
        // next even offset.
        this.WriteImageData(page, stream, tagWriter, context, saveOptions);
        uint position = (uint) stream.Position();
        uint alignedPosition = position + (position - (position >> 1 << 1));
        stream.Seek((long) alignedPosition, Compression.Begin);
        TiffMetadataWriter.ComputeMetadataSize(((ImageDataBase) tagWriter).GetMetadata(), exifIfd, mpfIfd, interopIfd, (int) alignedPosition);
        tagWriter.AdjustOffsets(offsetAdjustment);
        ifdOffset = (int) alignedPosition;
        this.WriteMetadataTrees(stream, ((ImageDataBase) tagWriter).GetMetadata(), exifIfd, mpfIfd, interopIfd, offsetAdjustment);
      }
      return ifdOffset;
    }
  }

  /// <summary>
  /// Metadata is written when the Exif directory is requested, or when the cache is on and the page
  /// metadata holds Exif or GPS data.
  /// </summary>
  private bool ShouldWriteMetadata(TiffFormat.FormatOptions options, ImGearMetadataHead head)
  {
    return options.WriteExifIfd || options.EnableCache && TiffMetadataWriter.HasExifOrGps(head);
  }

  /// <summary>
  /// Serialises the main directory, then the Exif directory, the MPF directory (only together with
  /// Exif) and the interop directory (even without Exif), each with a zero next link.
  /// </summary>
  private void WriteMetadataTrees(
    BinaryStream stream,
    ImGearMetadataTree tree,
    ImGearMetadataTree exifIfd,
    ImGearMetadataTree mpfIfd,
    ImGearMetadataTree interopIfd,
    int baseOffset)
  {
    if (tree == null)
      return;
    TiffFormat.Ifd.Serialize(tree, stream, baseOffset, 0);
    if (exifIfd != null)
    {
      TiffFormat.Ifd.Serialize(exifIfd, stream, baseOffset, 0);
      if (mpfIfd != null)
        TiffFormat.Ifd.Serialize(mpfIfd, stream, baseOffset, 0);
    }
    if (interopIfd == null)
      return;
    TiffFormat.Ifd.Serialize(interopIfd, stream, baseOffset, 0);
  }
}
}
