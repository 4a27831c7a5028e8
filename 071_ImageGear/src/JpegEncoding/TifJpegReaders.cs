/*
 * Decodes JPEG-compressed TIFF image data into an AlignedDib. CreateDecoder looks at the tags and
 * the stream to choose a reader. Each reader parses JPEG marker segments into a JpegDecoderState
 * when it is constructed. ProcessRow is then called once per strip with the next row offset and
 * returns the row after that strip. Readers with a strip buffer decode each strip into it and copy
 * its raster bytes into the target. The single-strip reader decodes the whole image in one call,
 * from the scan data offset captured at construction.
 */
namespace JpegEncoding
{
    internal abstract class TifJpegReaderBase : PngCodec.TiffFormat.RowProcessor
    {
        /// <summary>
        /// Readers are tried in order. If there is a JPEG_INTERCHANGE tag or JPEG data at the first
        /// strip, and exactly one strip, TifJpegStripReader is used. Otherwise, a positive
        /// JpegInterchangeOffset that points at the marker selects TifJpegInterchangeReader.
        /// Anything else gets JpegStripWriter. A multi-strip image that passes the first test still
        /// falls through to the later checks.
        /// </summary>
        public static TifJpegReaderBase CreateDecoder(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, global::Palettes.BinaryStream stream)
        {
            if (imageInfo.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_INTERCHANGE) != null || PngCodec.TiffFormat.IsJpegStream(stream, imageInfo.StripOffsets[0]))
            {
                if (imageInfo.StripOffsets.Length == 1)
                {
                    return new TifJpegStripReader(imGearDib, imageInfo, stream);
                }
            }
            if (imageInfo.JpegInterchangeOffset > 0 && HasJpegMarker(stream, imageInfo.JpegInterchangeOffset))
            {
                return new TifJpegInterchangeReader(imGearDib, imageInfo, stream);
            }
            return new JpegStripWriter(imGearDib, imageInfo, stream);
        }
        /// <summary>
        /// 65496 is 0xFFD8, the start-of-image bytes FF D8 read as one 16-bit value, so a match
        /// depends on the stream's current byte order. On a match the stream steps back two bytes
        /// to sit on the marker. On a miss it is left two bytes past offset.
        /// </summary>
        private static bool HasJpegMarker(global::Palettes.BinaryStream stream, int offset)
        {
            stream.Seek((long)offset, global::Palettes.Compression.Begin);
            if ((ushort)stream.ReadInt16() == 65496)
            {
                stream.Seek(-2L, global::Palettes.Compression.Current);
                return true;
            }
            return false;
        }
    }
    internal class TifJpegStripReader : TifJpegReaderBase
    {
        /// <summary>
        /// Target image. The constructor casts the incoming DIB, so only an AlignedDib is accepted.
        /// </summary>
        private global::Annotations.Model.AlignedDib dib;
        private PngCodec.TiffFormat.TagWriter imageInfo;
        /// <summary>
        /// Scratch image one strip tall, created only when there is more than one strip offset.
        /// When it is null, ProcessRow decodes the whole image straight into dib.
        /// </summary>
        private global::Annotations.Model.AlignedDib stripDib;
        /// <summary>
        /// Holds the frame, scan and tables parsed from the header. ReadEmbeddedHeader replaces it
        /// when a strip starts with its own header.
        /// </summary>
        private global::App.Core.JpegScanDecoder.JpegDecoderState decoderState;
        public TifJpegStripReader(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, global::Palettes.BinaryStream stream)
        {
            dib = (global::Annotations.Model.AlignedDib)imGearDib;
            this.imageInfo = imageInfo;
            int offset;
            // Header parsing starts at the interchange offset when that is set, and otherwise at
            // the first strip.
            if (imageInfo.JpegInterchangeOffset != 0)
            {
                offset = imageInfo.JpegInterchangeOffset;
            }
            else
            {
                offset = imageInfo.StripOffsets[0];
            }
            stream.Seek((long)offset, global::Palettes.Compression.Begin);
            decoderState = ReadHeader(stream, imageInfo);
            // Applies when an application segment was parsed, the header left the transform
            // neither 0 nor Cmyk, and the colour space is known. The transform is then forced to
            // YCbCr, overriding the photometric choice that ReadHeader made.
            if (decoderState.AppData != null && decoderState.Frame.Transform != 0 && decoderState.Frame.Transform != global::App.Core.JpegScanDecoder.ColorTransform.Cmyk && decoderState.ColorSpace != global::App.Core.JpegScanDecoder.JpegColorSpace.Unknown)
            {
                decoderState.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.YCbCr;
            }
            if (this.imageInfo.StripOffsets.Length > 1)
            {
                // The ROWS_PER_STRIP tag value, when present, is written back into imageInfo
                // itself before the strip buffer is sized from RowsPerStrip.
                ImageGear.Core.ImGearMetadataLeaf leaf = this.imageInfo.FindTag(ImageGear.Formats.ImGearTIFTagIDs.ROWS_PER_STRIP);
                if (leaf != null)
                {
                    this.imageInfo.RowsPerStrip = PngCodec.TiffFormat.ReadInt(leaf.Data);
                }
                this.stripDib = new global::Annotations.Model.AlignedDib(imageInfo.ImageWidth, imageInfo.RowsPerStrip, imGearDib.ColorSpace, imGearDib.ChannelDepths, true);
            }
        }
        /// <summary>
        /// Reads marker segments into state until a start-of-scan or end-of-image marker.
        /// ReadHeader relies on these reads to fill state.Frame and state.Scan.
        /// </summary>
        private void SkipToScan(global::Palettes.BinaryStream stream, global::App.Core.JpegScanDecoder.JpegDecoderState state)
        {
            global::App.Core.JpegScanDecoder.JpegMarker marker;
            do
            {
                marker = state.ReadMarker(stream);
            }
            while (marker.Code != global::App.Core.KeyCode.StartOfScan && marker.Code != global::App.Core.KeyCode.EndOfImage);
        }
        private void ReadTables(global::Palettes.BinaryStream stream, PngCodec.TiffFormat.TagWriter imageInfo, global::App.Core.JpegScanDecoder.JpegDecoderState state)
        {
            // Table data from the JPEG_TABLES tag is parsed first, from its own stream over the
            // tag bytes. Its tables are therefore in state before the image stream's markers are
            // read.
            ImageGear.Core.ImGearMetadataLeaf leaf = PngCodec.TiffFormat.FindTagLeaf(((global::App.Core.ImageDataBase)this.imageInfo).GetMetadata(), ImageGear.Formats.ImGearTIFTagIDs.JPEG_TABLES);
            if (leaf != null && leaf.Data is System.Array)
            {
                byte[] array = leaf.Data as byte[];
                global::Palettes.BinaryStream stream2 = global::Palettes.BinaryStream.FromBuffer(array, 0, array.Length, global::Palettes.Interpolation.Default);
                stream2.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
                SkipToScan(stream2, state);
            }
            // Both the tag stream and the image stream use the same byte order before markers are
            // read from them.
            stream.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
            SkipToScan(stream, state);
        }
        /// <summary>
        /// Builds a fresh state from the current stream position, so callers must seek to the
        /// header first. It throws INVALID_HEADER_FOR_FORMAT when no frame or scan header was seen,
        /// and NOT_IMPLEMENTED_YET for a lossless frame.
        /// </summary>
        public global::App.Core.JpegScanDecoder.JpegDecoderState ReadHeader(global::Palettes.BinaryStream stream, PngCodec.TiffFormat.TagWriter imageInfo)
        {
            global::App.Core.JpegScanDecoder.JpegDecoderState state = new global::App.Core.JpegScanDecoder.JpegDecoderState();
            state.Metadata = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.JPG, 46);
            ReadTables(stream, imageInfo, state);
            if (state.Frame == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, global::Resources.ResourceStrings.MissingFrameHeader());
            }
            if (state.Frame.Code == global::App.Core.KeyCode.Lossless)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, global::Resources.ResourceStrings.UnsupportedJpegProcess());
            }
            if (state.Scan == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, global::Resources.ResourceStrings.MissingScanHeader());
            }
            // ForceYCbCr takes priority over the photometric tag. Otherwise RGB, YCbCr and CMYK
            // map to the matching transform, and any other interpretation keeps the transform the
            // header parse set.
            if (imageInfo.Options.ForceYCbCr)
            {
                state.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.YCbCr;
            }
            else
            {
                switch (imageInfo.PhotoInterpretation)
                {
                    case ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB:
                        state.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.Rgb;
                        break;
                    case ImageGear.Formats.TIF.ImGearPhotoInterpretations.YCBCR:
                        state.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.YCbCr;
                        break;
                    case ImageGear.Formats.TIF.ImGearPhotoInterpretations.CMYK:
                        state.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.Cmyk;
                        break;
                }
            }
            return state;
        }
        /// <summary>
        /// Checks whether the current strip begins with the bytes FF D8. If it does, the header is
        /// parsed again from this strip and the stream moves to that strip's scan data. The
        /// constructor's AppData rule is then applied without its colour-space condition. If it
        /// does not, the stream returns to its starting position and the previous decoderState is
        /// reused.
        /// </summary>
        private void ReadEmbeddedHeader(global::Palettes.BinaryStream stream)
        {
            long offset = stream.Position();
            byte num3 = stream.ReadByte();
            byte num4 = stream.ReadByte();
            if (num3 == 255 && num4 == 216)
            {
                decoderState = ReadHeader(stream, imageInfo);
                stream.Seek((long)decoderState.Scan.DataOffset, global::Palettes.Compression.Begin);
                if (decoderState.AppData != null && decoderState.Frame.Transform != 0 && decoderState.Frame.Transform != global::App.Core.JpegScanDecoder.ColorTransform.Cmyk)
                {
                    decoderState.Frame.Transform = global::App.Core.JpegScanDecoder.ColorTransform.YCbCr;
                }
            }
            else
            {
                stream.Seek(offset, global::Palettes.Compression.Begin);
            }
        }
        #region RowProcessor Members
        public override int ProcessRow(global::Palettes.BinaryStream stream, int offset, int height)
        {
            // Example: RowsPerStrip 16, Height 100 and offset 96 give 4 rows. At offset 100 the
            // result is 0, and the same offset is returned without reading the stream.
            int stripHeight = System.Math.Min(imageInfo.RowsPerStrip, dib.Height - offset);
            if (stripHeight == 0)
            {
                return offset ;
            }
            if (stripDib != null)
            {
                ReadEmbeddedHeader(stream);
                global::App.Core.JpegScanDecoder.Decode(stripDib, stream, decoderState);
                byte[] content = (byte[])stripDib.GetRaster(0).Content;
                ImageGear.Core.ImGearArrayRef ofs = dib.GetRaster(offset);
                byte[] content2 = (byte[])ofs.Content;
                // The copy is limited three ways: to the strip's rows in the target, to the strip
                // buffer's size, and to the space left after the target raster offset. Example: a
                // stride of 300 with 16 rows copies 4800 bytes, and a final 4-row strip copies
                // 1200.
                int count = System.Math.Min(dib.GetStride() * stripHeight, System.Math.Min(content.Length, content2.Length - ofs.Offset));
                System.Array.Copy(content, (long)0, content2, (long)ofs.Offset, (long)count);
            }
            else
            {
                // With a single strip the whole image is one JPEG stream. It is decoded into dib
                // in one call, starting from the scan data offset.
                stream.Seek((long)decoderState.Scan.DataOffset, global::Palettes.Compression.Begin);
                global::App.Core.JpegScanDecoder.Decode(dib, stream, decoderState);
            }
            return offset + stripHeight;
        }
        #endregion
    }
    /// <summary>
    /// Decodes a JPEG interchange stream found at JpegInterchangeOffset, one strip at a time, into
    /// a one-strip buffer, then copies each strip into the target.
    /// </summary>
    internal class TifJpegInterchangeReader : TifJpegReaderBase
    {
        private global::Annotations.Model.AlignedDib dib;
        private PngCodec.TiffFormat.TagWriter imageInfo;
        private global::Annotations.Model.AlignedDib stripDib;
        private global::App.Core.JpegScanDecoder.JpegDecoderState decoderState;
        public TifJpegInterchangeReader(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, global::Palettes.BinaryStream stream)
        {
            dib = (global::Annotations.Model.AlignedDib)imGearDib;
            this.imageInfo = imageInfo;
            // This class's ReadHeader does not validate what it parses, so the frame, lossless and
            // scan checks are made here.
            decoderState = ReadHeader(stream, imageInfo);
            if (decoderState.Frame == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, global::Resources.ResourceStrings.MissingFrameHeader());
            }
            if (decoderState.Frame.Code == global::App.Core.KeyCode.Lossless)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, global::Resources.ResourceStrings.UnsupportedJpegProcess());
            }
            if (decoderState.Scan == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, global::Resources.ResourceStrings.MissingScanHeader());
            }
            ImageGear.Core.ImGearMetadataLeaf leaf = this.imageInfo.FindTag(ImageGear.Formats.ImGearTIFTagIDs.ROWS_PER_STRIP);
            if (leaf != null)
            {
                this.imageInfo.RowsPerStrip = PngCodec.TiffFormat.ReadInt(leaf.Data);
            }
            // The strip buffer is always created here, sized ImageWidth by RowsPerStrip after the
            // tag value is applied.
            stripDib = new global::Annotations.Model.AlignedDib(imageInfo.ImageWidth, imageInfo.RowsPerStrip, imGearDib.ColorSpace, imGearDib.ChannelDepths, true);
        }
        public override int ProcessRow(global::Palettes.BinaryStream stream, int offset, int height)
        {
            int stripHeight = System.Math.Min(imageInfo.RowsPerStrip, dib.Height - offset);
            if (stripHeight == 0)
            {
                return offset;
            }
            // Only the first call positions the stream. It compares up to eight bytes with a fixed
            // table, steps back over them when they differ, and then moves to the scan data
            // offset. Later calls continue from wherever the previous Decode left the stream,
            // using the same decoderState.
            if (offset == 0)
            {
                byte[] expectedStream = new byte[]
				    {
					    228,
					    157,
					    7,
					    0,
					    228,
					    157,
					    7,
					    0
				    };
                byte[] array = stream.ReadBytes(expectedStream.Length);
                bool flag = true;
                for (int i = 0; i < expectedStream.Length; i++)
                {
                    flag &= (expectedStream[i] == array[i]);
                }
                if (!flag)
                {
                    stream.Seek((long)(-(long)expectedStream.Length), global::Palettes.Compression.Current);
                }
                stream.Seek((long)decoderState.Scan.DataOffset, global::Palettes.Compression.Begin);
            }
            global::App.Core.JpegScanDecoder.Decode(stripDib, stream, decoderState);
            // The same clamped copy as in TifJpegStripReader moves the decoded strip into dib at
            // the raster for offset.
            byte[] content = (byte[])stripDib.GetRaster(0).Content;
            ImageGear.Core.ImGearArrayRef ofs = dib.GetRaster(offset);
            byte[] content2 = (byte[])ofs.Content;
            int count = System.Math.Min(dib.GetStride() * stripHeight, System.Math.Min(content.Length, content2.Length - ofs.Offset));
            System.Array.Copy(content, (long)0, content2, (long)ofs.Offset, (long)count);
            return offset + stripHeight;
        }
        /// <summary>
        /// Parses from the current position: ReadStart first, then markers until start-of-scan or
        /// end-of-image. If no scan header was found, one more marker is read from readOffset,
        /// which ReadHeader passes as the first strip offset.
        /// </summary>
        private global::App.Core.JpegScanDecoder.JpegDecoderState ReadScanHeader(global::Palettes.BinaryStream stream, int readOffset)
        {
            stream.ByteOrder(global::App.ByteConversion.DrawMode.DrawAlt);
            global::App.Core.JpegScanDecoder.JpegDecoderState state = new global::App.Core.JpegScanDecoder.JpegDecoderState();
            state.Metadata = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.JPG, 46);
            state.ReadStart(stream);
            global::App.Core.JpegScanDecoder.JpegMarker marker;
            do
            {
                marker = state.ReadMarker(stream);
            }
            while (marker.Code != global::App.Core.KeyCode.StartOfScan && marker.Code != global::App.Core.KeyCode.EndOfImage);
            if (state.Scan == null)
            {
                stream.Seek((long)readOffset, global::Palettes.Compression.Begin);
                marker = state.ReadMarker(stream);
            }
            return state;
        }
        public global::App.Core.JpegScanDecoder.JpegDecoderState ReadHeader(global::Palettes.BinaryStream stream, PngCodec.TiffFormat.TagWriter imageInfo)
        {
            // The stream must be at the interchange offset before ReadScanHeader starts reading.
            stream.Seek((long)imageInfo.JpegInterchangeOffset, global::Palettes.Compression.Begin);
            new global::App.Core.JpegScanDecoder();
            return this.ReadScanHeader(stream, imageInfo.StripOffsets[0]);
        }
    }
}
