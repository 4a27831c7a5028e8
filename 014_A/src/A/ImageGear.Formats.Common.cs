/*
 * Builds and runs the strip readers and strip writers used when loading and saving strip-organised
 * raster data, including JPEG-compressed strips. Factory classes pick an implementation: ODC picks
 * a writer from format.C, YDC picks a JPEG reader from info.RG, ZDC always returns EEC, and AEC.HB
 * chooses among BEC, CEC and DEC. Each reader's X and each writer's AB handles one strip starting
 * at the given row and returns the next row index, which the caller passes back in for the
 * following strip. Every reader and writer takes its strip height from CJ of the shared header.
 * BEC and CEC may overwrite header.CJ from the RowsPerStrip tag, and EEC writes header.XG[0] while
 * saving.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using ImageGear.Formats.EXIF;
namespace A
{
    /// <summary>
    /// Writer factory whose B property reports SCC.LCC.A.
    /// </summary>
    internal class ODC : SCC.PCC
    {
        public ODC()
        {
        }
        public override SCC.QCC A(ImGearDIB dib, SCC.HCC info, VDB stream, XY format, WZ compressor, ImGearSaveOptions options)
        {
            SCC.QCC writer = null;
            // When GDB.H gives 0 for format.C, UDC handles the rows. Otherwise the first entry of
            // format.C selects the writer: 2, 4 and 8 share VDC, 12 gives WDC and 16 gives XDC.
            if (GDB.H(format.C) == 0)
            {
                writer = new UDC(dib, info, compressor);
            }
            else
            {
                switch (format.C[0])
                {
                    case 2:
                    case 4:
                    case 8:
                    {
                        writer = new VDC(dib, info, compressor);
                        break;
                    }

                    case 12:
                    {
                        writer = new WDC(dib, info, compressor);
                        break;
                    }

                    case 16:
                    {
                        writer = new XDC(dib, info, compressor);
                        break;
                    }

                    default:
                    {
                        // Any first entry other than 2, 4, 8, 12 or 16 ends here; if ThrowError
                        // returned, writer would still be null and null would be returned.
                        ImGearException.ThrowError(ImGearErrorCodes.JPEGHierarchcalNotSupported);
                        break;
                    }
                }
            }

            return writer;
        }
        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.A;
            }
        }
    }
    /// <summary>
    /// Reader that requires the DIB to be a KBB and stores each converted row through image.D
    /// rather than a raster.
    /// </summary>
    internal class PDC : SCC.NCC
    {
        private KBB image;

        private SCC.HCC header;

        private byte[] buffer;

        private TZ decompressor;

        private int rowsPerStrip;

        private int[] pixels;
        public PDC(ImGearDIB dib, SCC.HCC info, TZ decompressor)
        {
            image = (KBB)dib;
            header = info;
            this.decompressor = decompressor;
            rowsPerStrip = info.CJ;
            pixels = GDB.O(dib.Width);
            // Passes false for the planar argument, so this reader always sizes its buffer for
            // interleaved rows.
            buffer = (byte[])SCC.RMB(image, header.JJ, header.JE[0], header.AJ, false);
        }
        /// <summary>
        /// Each pass decompresses one buffer-length row, applies SCC.ZMB, converts it through GDB.R
        /// into pixels and stores GDB.P(pixels) at image.D[current]. The loop stops after
        /// rowsPerStrip rows or at the image height: with CJ 8, height 20 and row 16 it covers rows
        /// 16 to 19 and returns 20.
        /// </summary>
        public override int X(VDB stream, int row, int mode)
        {
            int length = buffer.Length;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip && current < image.Height)
            {
                decompressor.DB(stream, buffer, 0, length);
                SCC.ZMB(header, buffer, 0, length);
                GDB.R(buffer, 0, pixels, image.Width);
                image.D[current] = GDB.P(pixels);
                count++;
                current++;
            }

            return current;
        }
    }
    internal class QDC : SCC.NCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private byte[] buffer;

        private TZ decompressor;

        private int rowsPerStrip;

        private bool planar;
        public QDC(ImGearDIB dib, SCC.HCC info, TZ decompressor)
        {
            image = dib;
            header = info;
            this.decompressor = decompressor;
            rowsPerStrip = info.CJ;
            // Planar when FJ equals SCC.VBC.A; this flag changes both the buffer size from RMB and
            // how each row is stored.
            planar = header.FJ == SCC.VBC.A;
            buffer = (byte[])SCC.RMB(image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int X(VDB stream, int row, int mode)
        {
            int length = buffer.Length;
            int current = row;
            for (int count = 0; count < rowsPerStrip && current < image.Height; count++, current++)
            {
                decompressor.DB(stream, buffer, 0, length);
                // Planar rows go to SCC.YMB together with mode, which SDC uses as the channel
                // index. Interleaved rows are spread by SCC.TMB using the stream's BC setting.
                if (planar)
                {
                    SCC.YMB(header, image, buffer, current, stream.BC, mode);
                }
                else
                {
                    SCC.TMB(header, image, buffer, 0, length, current, stream.BC);
                }
            }

            return current;
        }
    }
    internal class RDC : SCC.NCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private byte[] buffer;

        private TZ decompressor;

        private int rowsPerStrip;

        private bool planar;
        public RDC(ImGearDIB dib, SCC.HCC info, TZ decompressor)
        {
            image = dib;
            header = info;
            this.decompressor = decompressor;
            rowsPerStrip = info.CJ;
            // Here planar only affects the buffer that RMB allocates; X sends every row through
            // TMB.
            planar = header.FJ == SCC.VBC.A;
            buffer = (byte[])SCC.RMB(image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int X(VDB stream, int row, int mode)
        {
            int length = buffer.Length;
            int current = row;
            for (int count = 0; count < rowsPerStrip && current < image.Height; count++, current++)
            {
                decompressor.DB(stream, buffer, 0, length);
                SCC.TMB(header, image, buffer, 0, length, current, stream.BC);
            }

            return current;
        }
    }
    internal class SDC : SCC.NCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private int[] buffer;

        private TZ decompressor;

        private int rowsPerStrip;

        private bool planar;
        public SDC(ImGearDIB dib, SCC.HCC info, TZ decompressor)
        {
            image = dib;
            header = info;
            this.decompressor = decompressor;
            rowsPerStrip = info.CJ;
            planar = header.FJ == SCC.VBC.A;
            // RMB must return an int array for this cast, so this reader is only chosen where the
            // sample type matches.
            buffer = (int[])SCC.RMB(image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int X(VDB stream, int row, int mode)
        {
            int length = buffer.Length;
            // Read from the header on every call rather than from the planar field.
            bool isPlanar = header.FJ == SCC.VBC.A;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip && current < image.Height)
            {
                decompressor.DB(stream, buffer, 0, length);
                if (isPlanar)
                {
                    // One plane's row: its samples go to that channel of each pixel.
                    ImGearArrayRef raster = image.GetRaster(current);
                    // Bounded by both buffer length and image width. Each sample goes to slot x*AJ
                    // + mode, so with AJ 3 and mode 1, sample 2 lands at raster.Offset + 7.
                    for (int x = 0; x < length && x < image.Width; x++)
                    {
                        ((int[])raster.Content)[raster.Offset + x * header.AJ + mode] = buffer[x];
                    }
                }
                else
                {
                    SCC.TMB(header, image, buffer, 0, length, current, stream.BC);
                }

                count++;
                current++;
            }

            return current;
        }
    }
    internal class TDC : SCC.NCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private short[] buffer;

        private TZ decompressor;

        private int rowsPerStrip;

        private bool planar;
        public TDC(ImGearDIB dib, SCC.HCC info, TZ decompressor)
        {
            image = dib;
            header = info;
            this.decompressor = decompressor;
            rowsPerStrip = info.CJ;
            planar = header.FJ == SCC.VBC.A;
            // Same pattern as QDC but with a short buffer. TDC uses the YMB overload that takes an
            // offset and a length.
            buffer = (short[])SCC.RMB(image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int X(VDB stream, int row, int mode)
        {
            int length = buffer.Length;
            bool isPlanar = header.FJ == SCC.VBC.A;
            int current = row;
            for (int count = 0; count < rowsPerStrip && current < image.Height; count++, current++)
            {
                decompressor.DB(stream, buffer, 0, length);
                if (isPlanar)
                {
                    // Unlike QDC, the whole buffer range 0..length is passed here, along with
                    // mode.
                    SCC.YMB(header, image, buffer, 0, length, current, stream.BC, mode);
                }
                else
                {
                    SCC.TMB(header, image, buffer, 0, length, current, stream.BC);
                }
            }

            return current;
        }
    }
    internal class UDC : SCC.QCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private int rowSize;

        private byte[] buffer;

        private int rowsPerStrip;

        private WZ compressor;
        public UDC(ImGearDIB dib, SCC.HCC info, WZ compressor)
        {
            image = dib;
            header = info;
            this.compressor = compressor;
            rowsPerStrip = info.CJ;
            // The bit count is width × AJ × first JE entry, passed with 8 to HCB.F. The width is
            // dib.Width unless HJ is set, in which case JJ is used; EEC chooses between JJ and E
            // in the same way.
            if (!info.HJ)
            {
                rowSize = HCB.F(dib.Width * info.AJ * info.JE[0], 8);
            }
            else
            {
                rowSize = HCB.F(info.JJ * info.AJ * info.JE[0], 8);
            }

            buffer = new byte[rowSize];
        }
        /// <summary>
        /// Always loops rowsPerStrip times. Rows past the image height are not refilled, so
        /// whatever the buffer last held is compressed again. The last strip is therefore padded to
        /// full height, and the return value is always row + rowsPerStrip, even past the end.
        /// </summary>
        public override int AB(VDB stream, int row, int left, int width, int flags)
        {
            int length = buffer.Length;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip)
            {
                if (current < image.Height)
                {
                    // The row segment from left, width pixels long, comes from header.RJ.L and
                    // must be an int array for this cast. GDB.S then fills the byte buffer from
                    // it, and SCC.ANB is applied with the stream's BC.
                    GDB.S((int[])header.RJ.L(image, current, left, width, header.RJ).Content, buffer, 0, length);
                    SCC.ANB(header, image, buffer, current, stream.BC);
                }

                compressor.P(stream, buffer, 0, length);
                count++;
                current++;
            }

            return current;
        }
        public override void BB()
        {
        }
    }
    internal class VDC : SCC.QCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private byte[] buffer;

        private WZ compressor;

        private int rowsPerStrip;

        private bool planar;
        public VDC(ImGearDIB dib, SCC.HCC info, WZ compressor)
        {
            image = dib;
            header = info;
            this.compressor = compressor;
            rowsPerStrip = info.CJ;
            planar = header.FJ == SCC.VBC.A;
            // Writers get their buffers from SCC.QMB, which also receives header.RJ, unlike the
            // readers' RMB.
            buffer = (byte[])SCC.QMB(header.RJ, image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int AB(VDB stream, int row, int left, int width, int flags)
        {
            int length = buffer.Length;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip)
            {
                if (current < image.Height)
                {
                    // Planar output goes through VMB, which is the only call that receives flags.
                    // Interleaved rows use XMB.
                    if (planar)
                    {
                        SCC.VMB(header, image, buffer, current, stream.BC, left, width, flags);
                    }
                    else
                    {
                        SCC.XMB(header, image, buffer, current, stream.BC, left, width);
                    }
                }

                // VDC is the only writer here that checks for a null compressor. With none, rows
                // are still formatted into the buffer but nothing is written to the stream.
                if (compressor != null)
                {
                    compressor.P(stream, buffer, 0, length);
                }

                count++;
                current++;
            }

            return current;
        }
        public override void BB()
        {
        }
    }
    internal class WDC : SCC.QCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private byte[] buffer;

        private WZ compressor;

        private int rowsPerStrip;

        private bool planar;
        public WDC(ImGearDIB dib, SCC.HCC info, WZ compressor)
        {
            image = dib;
            header = info;
            this.compressor = compressor;
            rowsPerStrip = info.CJ;
            planar = header.FJ == SCC.VBC.A;
            buffer = (byte[])SCC.QMB(header.RJ, image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int AB(VDB stream, int row, int left, int width, int flags)
        {
            int length = buffer.Length;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip)
            {
                if (current < image.Height)
                {
                    // WDC ignores the planar flag and always formats rows as interleaved through
                    // XMB.
                    SCC.XMB(header, image, buffer, current, stream.BC, left, width);
                }

                compressor.P(stream, buffer, 0, length);
                count++;
                current++;
            }

            return current;
        }
        public override void BB()
        {
        }
    }
    internal class XDC : SCC.QCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private short[] buffer;

        private WZ compressor;

        private int rowsPerStrip;

        private bool planar;
        public XDC(ImGearDIB dib, SCC.HCC info, WZ compressor)
        {
            image = dib;
            header = info;
            this.compressor = compressor;
            rowsPerStrip = info.CJ;
            planar = header.FJ == SCC.VBC.A;
            // Like VDC but with a short buffer, and compressor must be non-null.
            buffer = (short[])SCC.QMB(header.RJ, image, header.JJ, header.JE[0], header.AJ, planar);
        }
        public override int AB(VDB stream, int row, int left, int width, int flags)
        {
            int length = buffer.Length;
            int current = row;
            int count = 0;
            while (count < rowsPerStrip)
            {
                if (current < image.Height)
                {
                    if (planar)
                    {
                        SCC.VMB(header, image, buffer, current, stream.BC, left, width, flags);
                    }
                    else
                    {
                        SCC.XMB(header, image, buffer, current, stream.BC, left, width);
                    }
                }

                compressor.P(stream, buffer, 0, length);
                count++;
                current++;
            }

            return current;
        }
        public override void BB()
        {
        }
    }
    internal class YDC : SCC.MCC
    {
        public YDC()
        {
        }
        public override SCC.NCC A(ImGearDIB dib, SCC.HCC info, VDB stream, TZ decompressor)
        {
            SCC.NCC reader = null;
            // Sets stream.BC to ABB.B before any reader is built, so every JPEG reader parses with
            // that setting.
            stream.BC = ABB.B;
            ImGearTIFFCompression compression = info.RG;
            // JPEG goes through AEC.HB, which picks among three readers. JPEG_2 always uses BEC.
            // Any other compression throws TIFUnsupportedCompression.
            if (compression == ImGearTIFFCompression.JPEG)
            {
                reader = AEC.HB(dib, info, stream);
            }
            else if (compression == ImGearTIFFCompression.JPEG_2)
            {
                reader = new BEC(dib, info, stream);
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.TIFUnsupportedCompression);
            }

            return reader;
        }
        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.E;
            }
        }
    }
    internal class ZDC : SCC.PCC
    {
        public ZDC()
        {
        }
        public override SCC.QCC A(ImGearDIB dib, SCC.HCC info, VDB stream, XY format, WZ compressor, ImGearSaveOptions options)
        {
            // Every strip is written by EEC regardless of the stream and compressor passed in.
            return new EEC(dib, info, format, options);
        }
        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.E;
            }
        }
    }
    internal abstract class AEC : SCC.NCC
    {
        protected AEC()
        {
        }
        public static AEC HB(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            // BEC is chosen only when there is exactly one strip and either the
            // JPEGInterchangeFormat tag exists or SCC.NMB accepts the data at the first strip
            // offset. With several strips this test falls through to the checks below.
            if (info.SO(ImGearTIFTagIDs.JPEGInterchangeFormat) != null || SCC.NMB(stream, info.XG[0]))
            {
                if (info.XG.Length == 1)
                {
                    return new BEC(dib, info, stream);
                }
            }

            // A positive EJ whose location starts with XZB.A selects CEC. DEC is the fallback,
            // building its decoder from TIFF tags alone.
            if (info.EJ > 0 && StartsWithImageMarker(stream, info.EJ))
            {
                return new CEC(dib, info, stream);
            }

            return new DEC(dib, info, stream);
        }
        /// <summary>
        /// Seeks to offset and reads a 16-bit value. On a match the stream moves back 2 relative
        /// (RDB.B), so the caller's parser sees the value again; on a mismatch the stream stays
        /// after it.
        /// </summary>
        private static bool StartsWithImageMarker(VDB stream, int offset)
        {
            stream.OB((long)offset, RDB.A);
            if ((ushort)stream.DC() == (ushort)XZB.A)
            {
                stream.OB(-2L, RDB.B);
                return true;
            }

            return false;
        }
    }
    internal class BEC : AEC
    {
        private LBB image;

        private SCC.HCC header;

        private LBB strip;

        private MBC.EBC jpeg;
        public BEC(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            image = (LBB)dib;
            header = info;
            int offset;
            // The header is read from EJ when it is nonzero, otherwise from the first strip
            // offset.
            if (info.EJ != 0)
            {
                offset = info.EJ;
            }
            else
            {
                offset = info.XG[0];
            }

            stream.OB((long)offset, RDB.A);
            jpeg = LB(stream, info);
            // When F is set, A.I is neither 0 nor AAC.I, and N is not ZZB.B, A.I is forced to
            // AAC.C. This overrides the value LB chose from the photometric interpretation.
            if (jpeg.F != null)
            {
                if (jpeg.A.I != 0 && jpeg.A.I != MBC.AAC.I && jpeg.N != MBC.ZZB.B)
                {
                    jpeg.A.I = MBC.AAC.C;
                }
            }

            // Multi-strip data gets a reusable strip image of width E and height CJ, after CJ is
            // refreshed from RowsPerStrip. With one strip, strip stays null and X decodes straight
            // into the image.
            if (header.XG.Length > 1)
            {
                ImGearMetadataLeaf rowsPerStrip = header.SO(ImGearTIFTagIDs.RowsPerStrip);
                if (rowsPerStrip != null)
                {
                    header.CJ = SCC.WEB(rowsPerStrip.Data);
                }

                strip = new LBB(info.E, info.CJ, dib.ColorSpace, dib.ChannelDepths, true);
            }
        }
        private void ReadMarkers(VDB stream, MBC.EBC decoder)
        {
            while (true)
            {
                // Stops at the first marker whose code is XZB.B or XZB.R, leaving the rest of the
                // stream for the decode step.
                MBC.BAC marker = decoder.CB(stream);
                if (marker.A == XZB.B || marker.A == XZB.R)
                {
                    break;
                }
            }
        }
        private void ReadHeaders(VDB stream, SCC.HCC info, MBC.EBC decoder)
        {
            ImGearMetadataLeaf tables = SCC.JY(header.AL, ImGearTIFTagIDs.JPEGTables);
            if (tables != null)
            {
                // Tables stored as an array are parsed first from their own stream with the same
                // BC setting, so the decoder already holds them when the strip's own markers are
                // read.
                if (tables.Data is Array)
                {
                    byte[] data = tables.Data as byte[];
                    VDB tableStream = VDB.YB(data, 0, data.Length, TDB.B);
                    tableStream.BC = ABB.B;
                    ReadMarkers(tableStream, decoder);
                }
            }

            stream.BC = ABB.B;
            ReadMarkers(stream, decoder);
        }
        public MBC.EBC LB(VDB stream, SCC.HCC info)
        {
            MBC.EBC decoder = new MBC.EBC();
            decoder.M = new ImGearMetadataTree(ImGearMetadataFormats.TIF, (int)ImGearFormats.TIF);
            ReadHeaders(stream, info, decoder);
            // TIFBadDataStream is raised when the markers left A or E unset, and
            // JPEGHierarchcalNotSupported is raised when A.A equals XZB.E.
            if (decoder.A == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TIFBadDataStream, GFC.B(27690));
            }

            if (decoder.A.A == XZB.E)
            {
                ImGearException.ThrowError(ImGearErrorCodes.JPEGHierarchcalNotSupported, GFC.B(32981));
            }

            if (decoder.E == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TIFBadDataStream, GFC.B(27796));
            }

            // When PF.CC is set, A.I is always AAC.C. Otherwise BJ decides: RGB gives AAC.D, YCbCr
            // gives AAC.C and CMYK gives AAC.I, and any other interpretation keeps what the
            // markers set.
            if (info.PF.CC)
            {
                decoder.A.I = MBC.AAC.C;
            }
            else
            {
                switch (info.BJ)
                {
                    case ImGearPhotoInterpretations.RGB:
                    {
                        decoder.A.I = MBC.AAC.D;
                        break;
                    }

                    case ImGearPhotoInterpretations.YCbCr:
                    {
                        decoder.A.I = MBC.AAC.C;
                        break;
                    }

                    case ImGearPhotoInterpretations.CMYK:
                    {
                        decoder.A.I = MBC.AAC.I;
                        break;
                    }
                }
            }

            return decoder;
        }
        private void ReadInlineHeader(VDB stream)
        {
            // Saves the position and compares the next two bytes with 255 and 216. On a match,
            // this strip's own header replaces jpeg and the stream seeks to jpeg.E.CB. Otherwise
            // the position is restored and the previous jpeg settings are reused.
            long position = stream.GB;
            byte first = stream.LB();
            byte second = stream.LB();
            if (first == 255 && second == 216)
            {
                jpeg = LB(stream, header);
                stream.OB((long)jpeg.E.CB, RDB.A);
                // Unlike the check in the constructor, this one does not look at N.
                if (jpeg.F != null && jpeg.A.I != 0 && jpeg.A.I != MBC.AAC.I)
                {
                    jpeg.A.I = MBC.AAC.C;
                }
            }
            else
            {
                stream.OB(position, RDB.A);
            }
        }
        public override int X(VDB stream, int row, int mode)
        {
            // The strip height is clamped to the remaining rows. With CJ 16, height 40 and row 32
            // it gives 8, and 0 rows returns row unchanged.
            int rows = System.Math.Min(header.CJ, image.Height - row);
            if (rows == 0)
            {
                return row;
            }

            if (strip != null)
            {
                // Each strip is decoded into the strip image, then image.X() × rows elements are
                // copied from its start to the target row's offset.
                ReadInlineHeader(stream);
                MBC.BB(strip, stream, jpeg);
                ImGearArrayRef source = strip.GetRaster(0);
                byte[] sourceData = (byte[])source.Content;
                ImGearArrayRef target = image.GetRaster(row);
                byte[] targetData = (byte[])target.Content;
                int size = image.X() * rows;
                Array.Copy(sourceData, 0, targetData, target.Offset, size);
            }
            else
            {
                // Single-strip case: seeks to jpeg.E.CB and decodes directly into the image.
                stream.OB((long)jpeg.E.CB, RDB.A);
                MBC.BB(image, stream, jpeg);
            }

            return row + rows;
        }
    }
    internal class CEC : AEC
    {
        private LBB image;

        private SCC.HCC header;

        private LBB strip;

        private MBC.EBC jpeg;
        public CEC(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            image = (LBB)dib;
            header = info;
            // CEC.LB does no validation itself, so the constructor repeats the null and XZB.E
            // checks that BEC.LB performs.
            jpeg = LB(stream, info);
            if (jpeg.A == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TIFBadDataStream, GFC.B(27690));
            }

            if (jpeg.A.A == XZB.E)
            {
                ImGearException.ThrowError(ImGearErrorCodes.JPEGHierarchcalNotSupported, GFC.B(32981));
            }

            if (jpeg.E == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.TIFBadDataStream, GFC.B(27796));
            }

            ImGearMetadataLeaf rowsPerStrip = header.SO(ImGearTIFTagIDs.RowsPerStrip);
            if (rowsPerStrip != null)
            {
                header.CJ = SCC.WEB(rowsPerStrip.Data);
            }

            // CEC always decodes through a strip buffer, even when there is only one strip.
            strip = new LBB(info.E, info.CJ, dib.ColorSpace, dib.ChannelDepths, true);
        }
        public override int X(VDB stream, int row, int mode)
        {
            int rows = System.Math.Min(header.CJ, image.Height - row);
            if (rows == 0)
            {
                return row;
            }

            ImGearArrayRef target;
            byte[] targetData;
            int size;
            // Only before the first strip, eight bytes are compared with a fixed signature and the
            // stream is moved back eight when they differ. It then seeks to jpeg.E.CB in either
            // case.
            if (row == 0)
            {
                byte[] signature = new byte[]{228, 157, 7, 0, 228, 157, 7, 0};
                byte[] read = stream.LC(signature.Length);
                bool matches = true;
                for (int i = 0; i < signature.Length; i++)
                {
                    matches &= signature[i] == read[i];
                }

                if (!matches)
                {
                    stream.OB((long)(-signature.Length), RDB.B);
                }

                stream.OB((long)jpeg.E.CB, RDB.A);
            }

            // Later strips start wherever the previous decode left the stream.
            MBC.BB(strip, stream, jpeg);
            byte[] stripData = (byte[])strip.GetRaster(0).Content;
            target = image.GetRaster(row);
            targetData = (byte[])target.Content;
            size = image.X() * rows;
            Array.Copy(stripData, 0, targetData, target.Offset, size);
            return row + rows;
        }
        private MBC.EBC ReadJpegHeader(VDB stream, int scanOffset)
        {
            stream.BC = ABB.B;
            MBC.EBC decoder = new MBC.EBC();
            decoder.M = new ImGearMetadataTree(ImGearMetadataFormats.TIF, (int)ImGearFormats.TIF);
            // decoder.Z is called on the stream before any marker is read.
            decoder.Z(stream);
            MBC.BAC marker;
            while (true)
            {
                marker = decoder.CB(stream);
                if (marker.A == XZB.B || marker.A == XZB.R)
                {
                    break;
                }
            }

            // When the markers gave no E, one more marker is read at scanOffset, which LB passes
            // as the first strip offset.
            if (decoder.E == null)
            {
                stream.OB((long)scanOffset, RDB.A);
                marker = decoder.CB(stream);
            }

            return decoder;
        }
        public MBC.EBC LB(VDB stream, SCC.HCC info)
        {
            // Parsing starts at EJ, which HB has already checked is positive before choosing CEC.
            stream.OB((long)info.EJ, RDB.A);
            new MBC();
            return ReadJpegHeader(stream, info.XG[0]);
        }
    }
    internal class DEC : AEC
    {
        private LBB image;

        private SCC.HCC header;

        private LBB strip;

        private MBC.EBC jpeg;
        public DEC(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            image = (LBB)dib;
            header = info;
            jpeg = LB(stream, info);
            // strip exists only with more than one strip offset; X uses it only for rows after 0.
            if (header.XG.Length > 1)
            {
                strip = new LBB(info.E, info.CJ, dib.ColorSpace, dib.ChannelDepths, true);
            }
        }
        public override int X(VDB stream, int row, int mode)
        {
            int rows = System.Math.Min(header.CJ, image.Height - row);
            if (rows == 0)
            {
                return row;
            }

            // Row 0 decodes straight into the image; later strips decode into strip and are copied
            // as in BEC.
            if (row > 0)
            {
                MBC.BB(strip, stream, jpeg);
                byte[] stripData = (byte[])strip.GetRaster(0).Content;
                ImGearArrayRef target = image.GetRaster(row);
                byte[] targetData = (byte[])target.Content;
                int size = image.X() * rows;
                Array.Copy(stripData, 0, targetData, target.Offset, size);
            }
            else
            {
                byte[] signature = new byte[]{228, 157, 7, 0, 228, 157, 7, 0};
                byte[] read = stream.LC(signature.Length);
                bool matches = true;
                for (int i = 0; i < signature.Length; i++)
                {
                    matches &= signature[i] == read[i];
                }

                // Unlike CEC, no seek follows. On a match the eight bytes stay consumed and
                // decoding begins after them.
                if (!matches)
                {
                    stream.OB((long)(-signature.Length), RDB.B);
                }

                MBC.BB(image, stream, jpeg);
            }

            return row + rows;
        }
        public MBC.EBC LB(VDB stream, SCC.HCC info)
        {
            MBC.EBC decoder = new MBC.EBC();
            MBC.EAC.DAC[] components = new MBC.EAC.DAC[header.AJ];
            int horizontal = 1;
            int vertical = 1;
            ImGearMetadataLeaf leaf = header.SO(ImGearTIFTagIDs.YCbCrSubSampling);
            int[] dcOffsets;
            int[] acOffsets;
            MBC.HAC.GAC[] dcTables;
            MBC.HAC.GAC[] acTables;
            int componentCount;
            MBC.LAC.KAC[] scanComponents;
            // YCbCrSubSampling supplies the factors only when it has at least two values;
            // otherwise both stay 1.
            if (leaf != null)
            {
                int[] subSampling = SCC.FMB(leaf.Data, null);
                if (subSampling != null && subSampling.Length >= 2)
                {
                    horizontal = subSampling[0];
                    vertical = subSampling[1];
                }
            }

            // Component ids run from 1 and C from 0. Only component 0 gets the subsampling
            // factors: subsampling 2,2 with AJ 3 gives (2,2), (1,1), (1,1).
            for (int m = 0; m < header.AJ; m++)
            {
                components[m].A = (byte)(m + 1);
                if (m == 0)
                {
                    components[m].B = MBC.EAC.DAC.H(horizontal, vertical);
                }
                else
                {
                    components[m].B = MBC.EAC.DAC.H(1, 1);
                }

                components[m].C = (byte)m;
            }

            decoder.A = new MBC.EAC(XZB.C, 0, (byte)header.JE[0], (ushort)header.F, (ushort)header.E, components);
            leaf = header.SO(ImGearTIFTagIDs.JPEGQTables);
            if (leaf != null)
            {
                int[] offsets = SCC.FMB(leaf.Data, null);
                if (offsets != null)
                {
                    // Each JPEGQTables entry is an offset to 64 single bytes forming one table, so
                    // n offsets give n tables in tag order.
                    int[][] tables = new int[offsets.Length][];
                    for (int p = 0; p < offsets.Length; p++)
                    {
                        tables[p] = new int[64];
                        stream.OB((long)offsets[p], RDB.A);
                        for (int q = 0; q < 64; q++)
                        {
                            tables[p][q] = stream.LB();
                        }
                    }

                    decoder.B = new MBC.JAC(tables);
                }
            }

            // DC tables use class 0 and AC tables use class 1. A missing tag leaves that array
            // null, and HAC receives the null.
            dcOffsets = null;
            acOffsets = null;
            dcTables = null;
            acTables = null;
            leaf = header.SO(ImGearTIFTagIDs.JPEGDCTables);
            if (leaf != null)
            {
                dcOffsets = SCC.FMB(leaf.Data, null);
                if (dcOffsets != null)
                {
                    dcTables = ReadHuffmanTables(stream, dcOffsets, 0);
                }
            }

            leaf = header.SO(ImGearTIFTagIDs.JPEGACTables);
            if (leaf != null)
            {
                acOffsets = SCC.FMB(leaf.Data, null);
                if (acOffsets != null)
                {
                    acTables = ReadHuffmanTables(stream, acOffsets, 1);
                }
            }

            decoder.C = new MBC.HAC(dcTables, acTables);
            // D is set only when the JPEGRestartInterval tag exists.
            leaf = header.SO(ImGearTIFTagIDs.JPEGRestartInterval);
            if (leaf != null)
            {
                int interval = SCC.WEB(leaf.Data);
                decoder.D = new MBC.MAC(XZB.S, 0, (ushort)interval);
            }

            componentCount = header.AJ;
            scanComponents = new MBC.LAC.KAC[componentCount];
            // Scan component s gets id s + 1, matching the frame ids above, and selectors from
            // KAC.K(s, s).
            for (int s = 0; s < componentCount; s++)
            {
                scanComponents[s] = new MBC.LAC.KAC();
                scanComponents[s].A = (byte)(s + 1);
                scanComponents[s].B = MBC.LAC.KAC.K(s, s);
            }

            decoder.E = new MBC.LAC(scanComponents, (byte)0, (byte)63, (byte)0);
            return decoder;
        }
        /// <summary>
        /// Seeks to each offset in turn, and the position in the offsets array becomes the table's
        /// index.
        /// </summary>
        private MBC.HAC.GAC[] ReadHuffmanTables(VDB stream, int[] offsets, byte tableClass)
        {
            MBC.HAC.GAC[] tables = new MBC.HAC.GAC[offsets.Length];
            for (int index = 0; index < offsets.Length; index++)
            {
                stream.OB((long)offsets[index], RDB.A);
                tables[index] = MBC.HAC.AD(stream, tableClass, index);
            }

            return tables;
        }
    }
    internal class EEC : SCC.QCC
    {
        private ImGearDIB image;

        private SCC.HCC header;

        private LBB strip;

        private MBC.YZB jpegOptions;

        private int rowsPerStrip;

        private int stripWidth;

        private MBC.EBC jpeg;
        public EEC(ImGearDIB dib, SCC.HCC info, XY format, ImGearSaveOptions options)
        {
            image = dib;
            header = info;
            // Strip width is JJ when HJ is set, otherwise E, matching UDC's choice.
            stripWidth = (info.HJ ? info.JJ : info.E);
            // The registered TIF filter is used, or ImGearCommonFormats.B when none is registered.
            // A TIF filter in the save options takes precedence when it is an HY.
            IImGearFormat filter = ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
            if (filter == null)
            {
                filter = ImGearCommonFormats.B();
            }

            HY tifFormat = (HY)filter;
            if (options != null)
            {
                if (options.Filters != null)
                {
                    HY custom = options.Filters.Get(ImGearFormats.TIF) as HY;
                    if (custom != null)
                    {
                        tifFormat = custom;
                    }
                }
            }

            // Encoder settings come from the chosen filter's PP, with E and F switched off for
            // strips.
            WZB.UZB settings = (WZB.UZB)tifFormat.PP();
            jpegOptions = new MBC.YZB(settings);
            jpegOptions.E = false;
            jpegOptions.F = false;
            rowsPerStrip = info.CJ;
            // The strip buffer is built once and reused for every strip written.
            strip = new LBB(stripWidth, info.CJ, format.A, format.C, true);
        }
        private void EncodeStrip(ImGearRasterPage page, VDB stream, XY format)
        {
            if (format == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.ValueIsNull, GFC.B(1434), 46, 0);
            }

            // Encoding runs with BC set to ABB.B, and the caller's setting is restored afterwards.
            ABB byteOrder = stream.BC;
            stream.BC = ABB.B;
            jpeg = new MBC.EBC();
            jpeg.GB(page, format, jpegOptions);
            stream.IB((ushort)XZB.A);
            MBC.LD(jpeg, stream, null);
            // For JPEG compression, the position after the header written by LD is stored as the
            // first strip offset.
            if (header.RG == ImGearTIFFCompression.JPEG)
            {
                header.XG[0] = (int)stream.GB;
            }

            MBC.OD(jpeg, stream, strip);
            stream.IB((ushort)XZB.B);
            stream.BC = byteOrder;
        }
        private void WriteStrip(VDB stream)
        {
            ImGearRasterPage page = new ImGearRasterPage();
            page.VC = strip;
            // The format from MBC.KD is disposed in the finally block, even when encoding throws.
            XY format = MBC.KD(page, jpegOptions, true, null);
            try
            {
                EncodeStrip(page, stream, format);
            }
            finally
            {
                if (format != null)
                {
                    ((IDisposable)format).Dispose();
                }
            }
        }
        public override void BB()
        {
        }
        public override int AB(VDB stream, int row, int left, int width, int flags)
        {
            int current = row;
            ImGearArrayRef target = strip.GetRaster(0);
            ABB byteOrder = stream.BC;
            long start = stream.GB;
            int sourceOffset = 0;
            int index = 0;
            // Copies width × AJ elements per row, starting at element left × AJ of the source row.
            // Rows past the image height are not copied, so they keep the previous strip's
            // content, and the return value is always row + rowsPerStrip.
            while (index < rowsPerStrip)
            {
                if (current < image.Height)
                {
                    target = strip.GetRaster(index);
                    ImGearArrayRef source = header.RJ.K(image, row + index, header.RJ);
                    sourceOffset = source.Offset + left * header.AJ;
                    Array.Copy(source.Content, sourceOffset, target.Content, target.Offset, width * header.AJ);
                }

                index++;
                current++;
            }

            WriteStrip(stream);
            // For JPEG compression, AQ receives the encoder state, the strip start and its byte
            // length; starting at 1000 and ending at 5096 gives 4096.
            if (header.RG == ImGearTIFFCompression.JPEG)
            {
                header.AQ(jpeg, start, stream.GB - start);
            }

            stream.BC = byteOrder;
            return current;
        }
    }
    /// <summary>
    /// Members take implicit values 0 through 13 in declaration order.
    /// </summary>
    internal enum KZB : int {
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
    }
    /// <summary>
    /// 16-bit codes compared with the A field of markers returned by decoder.CB and written with
    /// stream.IB. All values lie between 65281 and 65534 and are not listed in numeric order.
    /// </summary>
    internal enum XZB : ushort {
        A = 65496,
        B = 65497,
        C = 65472,
        D = 65473,
        E = 65474,
        F = 65475,
        G = 65477,
        H = 65478,
        I = 65479,
        J = 65481,
        K = 65482,
        L = 65483,
        M = 65485,
        N = 65486,
        O = 65487,
        P = 65499,
        Q = 65476,
        R = 65498,
        S = 65501,
        T = 65504,
        U = 65505,
        V = 65506,
        W = 65507,
        X = 65508,
        Y = 65509,
        Z = 65510,
        AB = 65511,
        BB = 65512,
        CB = 65513,
        DB = 65514,
        EB = 65515,
        FB = 65516,
        GB = 65517,
        HB = 65518,
        IB = 65519,
        JB = 65534,
        KB = 65484,
        LB = 65502,
        MB = 65500,
        NB = 65503,
        OB = 65480,
        PB = 65488,
        QB = 65489,
        RB = 65490,
        SB = 65491,
        TB = 65492,
        UB = 65493,
        VB = 65494,
        WB = 65495,
        XB = 65281,
    }
}
