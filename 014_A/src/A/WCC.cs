/*
 * Row-level strip readers and writers for TIFF-style image data, built through paired factory
 * classes: each factory's A builds one worker over the image, the SCC.HCC layout data and the
 * stream, and its B reports an SCC.LCC tag. The decoders (ZCC, FDC, JDC, KDC) override X, which
 * reads one strip beginning at a given row, stores the rows into the ImGearDIB and returns the row
 * after the last one handled. The encoders (CDC, GDC, MDC) override AB to write one strip from a
 * start row and column range, and BB to reset them between images. Some workers carry state across
 * calls: ZCC walks the strip offsets in info.DJ through a counter that only moves forward, and
 * CDC's currentRow grows through AB calls until BB sets it back to zero. NDC chooses among five
 * other decoders by the type and depth of the image.
 */
using System;
using System.Linq;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Factory whose A ignores context and builds a ZCC reading rows from the given stream; it
    /// shares the SCC.LCC.C tag with XCC, which builds the matching writer.
    /// </summary>
    internal class WCC : SCC.MCC
    {
        public WCC()
            : base()
        {
        }

        public override SCC.NCC A(ImGearDIB dib, SCC.HCC info, VDB stream, TZ context)
        {
            return new ZCC(dib, info, stream);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.C;
            }
        }
    }

    /// <summary>
    /// Factory for CDC writers; stream, settings and options are not forwarded, and CDC receives a
    /// new SCC.RCC in its settings slot together with the bands.
    /// </summary>
    internal class XCC : SCC.PCC
    {
        public XCC()
            : base()
        {
        }

        public override SCC.QCC A(ImGearDIB img, SCC.HCC tob, VDB stream, XY bands, WZ settings, ImageGear.Formats.ImGearSaveOptions options)
        {
            return new CDC(img, tob, new SCC.RCC(), bands);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.C;
            }
        }
    }

    /// <summary>
    /// Reads zlib-framed strips row by row: X fetches the next strip offset, BeginStrip checks the
    /// two header bytes and sets up lzwState, DecodeRow fills rowBuffer once per row, and the
    /// storeRow delegate picked from the channel depth copies that row into the image.
    /// </summary>
    internal class ZCC : SCC.NCC
    {
        /// <summary>
        /// Rebuilt by BeginStrip at the start of each strip and released at the end of X; DecodeRow
        /// throws unless its A field equals SVB.EVB.B.
        /// </summary>
        private SVB.RVB lzwState;
        private byte[] rowBuffer;
        /// <summary>
        /// Either the same array as rowBuffer or a smaller array sized from lzwState.G; DecodeRow
        /// compares references to tell the two cases apart.
        /// </summary>
        private byte[] chunkBuffer;
        private SCC.HCC info;
        private ImGearDIB dib;
        private int rowsPerStrip;
        private long stripOffset;
        private VDB stream;
        /// <summary>
        /// Index into info.DJ that each X call advances and nothing resets, so one instance has to
        /// be asked for strips in order, one call per strip.
        /// </summary>
        private int stripIndex;
        private int rowBytes;
        private bool isPlanar;
        /// <summary>
        /// Starts as SCC.BCC.A and is replaced by info.OJ in the constructor.
        /// </summary>
        private SCC.BCC predictor = SCC.BCC.A;
        private SVB codec = new SVB();

        private delegate void RowStore(ImageGear.Core.ImGearDIB dib, int row, byte[] lp_raster, int plane);
        /// <summary>
        /// Chosen once in the constructor from the first channel depth and called once per decoded
        /// row.
        /// </summary>
        private RowStore storeRow;

        public ZCC(ImGearDIB dib, SCC.HCC info, VDB stream)
            : base()
        {
            this.info = info;
            this.isPlanar = this.info.FJ == SCC.VBC.A;
            this.dib = dib;

            // Depths 4 and 8 share the byte path; any depth other than 1, 4, 8, 12 or 16 ends
            // construction through ThrowError.
            switch (this.dib.ChannelDepths[0])
            {
                case 1:
                    this.storeRow = this.StoreBilevelRow;
                    break;
                case 4:
                case 8:
                    this.storeRow = this.StoreByteRow;
                    break;
                case 12:
                    this.storeRow = this.StoreTwelveBitRow;
                    break;
                case 16:
                    this.storeRow = this.StoreSixteenBitRow;
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.InvalidImageStructure, GFC.B(32910));
                    break;
            }
            this.rowsPerStrip = info.CJ;
            this.stream = stream;

            // Overwrites the field initializer, so the value from info always wins.
            this.predictor = info.OJ;
            this.rowBytes = HCB.F(dib.Width * info.AJ * info.JE[0], 8);
            // Planar layout sizes the buffer for one channel and interleaved layout for all
            // channels, rounding bits up to bytes; with E of 100, BitDepth 24 and ChannelCount 3,
            // planar gives (800+7)>>3 = 100 bytes and interleaved gives (2400+7)>>3 = 300 bytes.
            this.rowBuffer = new byte[info.FJ == SCC.VBC.A ? ((this.info.E * this.dib.BitDepth / this.dib.ChannelCount) + 7) >> 3 : ((this.info.E * this.dib.BitDepth / 1) + 7) >> 3];
        }

        private void StoreBilevelRow(ImageGear.Core.ImGearDIB target, int row, byte[] data, int plane)
        {
            // The cast throws InvalidCastException when the target is not a KBB, so the depth-1
            // path relies on the image being built as that type.
            KBB kdib = (KBB)target;
            int[] buffer = GDB.O(target.Width);
            // The row is converted into a per-pixel int buffer of image width before being stored,
            // so one decoded row fills exactly one entry of kdib.D.
            GDB.R(data, 0, buffer, target.Width);

            // Replaces the whole entry for this row rather than writing into an existing one.
            kdib.D[row] = GDB.P(buffer);
        }

        private void StoreByteRow(ImageGear.Core.ImGearDIB target, int row, byte[] data, int plane)
        {
            LBB ldib = (LBB)target;
            ImageGear.Core.ImGearArrayRef ar = ldib.GetRaster(row);
            byte[] raster = (byte[])ar.Content;

            // Planar data goes to SCC.YMB with the plane index; interleaved data goes to SCC.TMB
            // over the full buffer, and that call takes no plane.
            if (this.isPlanar)
            {
                SCC.YMB(this.info, ldib, data, row, this.stream.BC, plane);
            }
            else
            {
                SCC.TMB(this.info, ldib, data, 0, data.Length, row, this.stream.BC);
            }
        }

        /// <summary>
        /// Follows the byte path: the decoded bytes reach SCC.YMB or SCC.TMB unchanged, without the
        /// short conversion used for sixteen bits.
        /// </summary>
        private void StoreTwelveBitRow(ImageGear.Core.ImGearDIB target, int row, byte[] data, int plane)
        {
            LBB ldib = (LBB)target;
            ImageGear.Core.ImGearArrayRef ar = ldib.GetRaster(row);
            short[] raster = (short[])ar.Content;

            if (this.isPlanar)
            {
                SCC.YMB(this.info, ldib, data, row, this.stream.BC, plane);
            }
            else
            {
                SCC.TMB(this.info, ldib, data, 0, data.Length, row, this.stream.BC);
            }
        }

        private void StoreSixteenBitRow(ImageGear.Core.ImGearDIB target, int row, byte[] data, int plane)
        {
            LBB ldib = (LBB)target;
            ImageGear.Core.ImGearArrayRef ar = ldib.GetRaster(row);
            // Sixteen-bit rows are rebuilt as shorts using the stream's byte order, so the sample
            // count is half the byte count.
            short[] raster = RAB.C(data.Length / 2, data, 0, this.stream.BC);

            // Set the values
            if (this.isPlanar)
            {
                // Passes the sample count, not the byte count; a 600-byte row becomes 300 shorts.
                SCC.YMB(this.info, ldib, raster, 0, data.Length / 2, row, this.stream.BC, plane);
            }
            else
            {
                SCC.TMB(this.info, ldib, raster, 0, data.Length / 2, row, this.stream.BC);
            }
        }

        private void EndRow(ImageGear.Core.ImGearDIB target, int row)
        {
        }

        /// <summary>
        /// Starts decoding a strip: reads the two zlib header bytes from source, checks the
        /// compression method and derives the window size before the state is initialized for
        /// decoding.
        /// </summary>
        private void BeginStrip(VDB source, long offset)
        {
            byte slope;
            byte flag;
            int windowsize = 0;

            this.lzwState = new SVB.RVB();
            this.lzwState.A = SVB.EVB.C;

            slope = source.LB();
            flag  = source.LB();

            // A low nibble of 8 is the deflate method in a zlib header; any other value throws
            // CorruptDataFormat.
            if ((slope & 0x0f) != 8)
            {
                ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.CorruptDataFormat, GFC.B(32786));
            }
            else
            {
                // The high nibble holds the window size as a power of two minus 8; a first byte of
                // 0x78 gives 7 + 8 = 15.
                windowsize = (slope >> 4) + 8;
                // The strip offset is stored in the state only once the header passes the method
                // check.
                this.lzwState.OB = offset;
            }

            int error = SVB.Z(ref this.lzwState, source, SVB.EVB.B, 0, (SVB.FVB)(short)windowsize, 16384, 0);
            // When lzwState.G is smaller than a row, rows are decoded through a smaller chunk
            // array and copied across; otherwise decoding goes straight into rowBuffer.
            if (this.lzwState.G < this.rowBuffer.Length)
            {
                this.chunkBuffer = new byte[this.lzwState.G];
            }
            else
            {
                this.chunkBuffer = this.rowBuffer;
            }
        }

        /// <summary>
        /// Fills one row of decoded bytes, splitting the work into several passes when chunkBuffer
        /// is smaller than rowBuffer and copying each pass into its place in the row.
        /// </summary>
        private void DecodeRow()
        {
            int bytesInputArray = 0, count;
            long pos = 0, total;

            // Checked before any output is produced, so a state left wrong by the previous row
            // stops decoding at once.
            if (this.lzwState.A != SVB.EVB.B)
            {
                ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.CorruptDataFormat,
                    GFC.B(32843));
            }

            total = this.chunkBuffer.Length;
            int 执行次数 = 1;
            byte[] DestArray = this.chunkBuffer; //临时引用
            // With a separate chunk array the row takes several passes; an empty chunk array keeps
            // a single pass of zero bytes.
            if (this.chunkBuffer != this.rowBuffer)
            {
                if (this.chunkBuffer.Length != 0)
                {
                    // A 10000-byte row with a 4096-byte chunk array needs ceil(10000/4096) = 3
                    // passes.
                    执行次数 = (int)System.Math.Ceiling((double)this.rowBuffer.Length / (double)this.chunkBuffer.Length);
                }
            }

            for (int i = 0; i < 执行次数; i++)
            {
                if (执行次数 > 1)
                {
                    if (i == 执行次数 - 1)
                    {
                        // Only the final pass shrinks: 10000 % 4096 = 1808 bytes, while a zero
                        // remainder keeps a full chunk.
                        int tail = this.rowBuffer.Length % this.chunkBuffer.Length;
                        total = tail == 0 ? this.chunkBuffer.Length : tail;
                    }
                }

                bytesInputArray = SVB.KB(ref this.lzwState, total, ref pos);

                // When pos is below total, output is produced in pieces: count moves forward by
                // pos after each call until count + pos reaches total, and the last call starts at
                // count.
                if (pos < total)
                {
                    count = 0;

                    while (count + pos < total)
                    {
                        SVB.LB(ref this.lzwState, DestArray, count, total);

                        count += (int)pos;

                        // The state is checked after every partial call, so a broken stream throws
                        // in the middle of a row instead of returning a partly filled one.
                        if (this.lzwState.A != SVB.EVB.B)
                        {
                            ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.CorruptDataFormat, GFC.B(32843));
                        }

                        bytesInputArray = SVB.KB(ref this.lzwState, total, ref pos);
                    }

                    SVB.LB(ref this.lzwState, DestArray, count, total); // Decompress the rest that's left ... relative to last decompress
                }
                else
                {
                    SVB.LB(ref this.lzwState, DestArray, 0, total); // Decompress

                }
                if (执行次数 > 1)
                {
                    // Pass i lands at i times the chunk length; in the 10000-byte example the
                    // passes copy to offsets 0, 4096 and 8192, the last one 1808 bytes long.
                    int Scount = i * this.chunkBuffer.Length;
                    int Lens = i == 执行次数 - 1 ? (int)total : this.chunkBuffer.Length;
                    Array.Copy(this.chunkBuffer, 0, this.rowBuffer, Scount, Lens);
                }
            }
        }

        /// <summary>
        /// Decodes one whole strip starting at baseRow and returns the row after the last row
        /// stored.
        /// </summary>
        public override int X(VDB stream, int baseRow, int plane)
        {
            // Get the file slice
            this.stripOffset = this.info.DJ[this.stripIndex++];
            // The strip offset from info.DJ is passed to BeginStrip, which stores it in the new
            // state before decoding starts.
            this.BeginStrip(stream, this.stripOffset);

            int row = baseRow;

            // Decompress and save the row
            for (int i = 0; (i < this.rowsPerStrip) && (row < this.dib.Height); ++i, row++)
            {
                this.DecodeRow();

                // SCC.ZMB runs over the whole decoded row before storeRow reads it, so the stored
                // row is the adjusted one.
                SCC.ZMB(this.info, this.rowBuffer, 0, this.rowBuffer.Length);

                // Shove the bytes into the image
                this.storeRow(this.dib, row, this.rowBuffer, plane);
            }

            // Releasing here lets the next X build its state from scratch in BeginStrip.
            SVB.AB(ref this.lzwState);

            // With height 100, rowsPerStrip 16 and baseRow 96 the loop stores 4 rows and returns
            // 100.
            return row;
        }
    }

    /// <summary>
    /// Writes one zlib-framed strip per AB call: CompressStrip sets up the state, writes the two
    /// header bytes, and rows are pulled through WriteRowCallback into the fetchRow delegate, which
    /// reads from the image using xStart, xCount, plane and currentRow.
    /// </summary>
    internal class CDC : SCC.QCC
    {
        private ImGearDIB dib;
        private SCC.HCC info;
        private int rowsPerStrip;
        private bool isPlanar;
        private int rowBytes;
        /// <summary>
        /// Bytes in one full strip; it is handed to CallbackContext.Init and to SVB.MB.
        /// </summary>
        private int stripBytes;
        /// <summary>
        /// Set to 1000 by AB and passed to state.UC.
        /// </summary>
        private int blockRows;

        private delegate int RowFetch(byte[] lpData, int nOffset, int dwBufSize, int row);
        private RowFetch fetchRow;
        private byte[] rowBuffer;

        private ABB byteOrder;
        /// <summary>
        /// xStart, xCount and plane are stored by AB before compression starts, because the fetch
        /// methods read them from inside the callback and have no other way to receive them.
        /// </summary>
        private int xStart;
        private int xCount;
        private int plane;
        /// <summary>
        /// Advanced by CheckRowBoundary as rows are fetched and returned by AB; only BB sets it
        /// back to zero.
        /// </summary>
        private int currentRow;

        public CDC(ImGearDIB dib, SCC.HCC info, WZ settings, XY bands)
        {
            this.dib = dib;
            this.info = info;

            this.rowsPerStrip = info.CJ;
            this.isPlanar = this.info.FJ == SCC.VBC.A;
            // Picks the fetch method from bands.C[0]; a value other than 1, 4, 8, 12 or 16 throws
            // InvalidImageStructure.
            switch (bands.C[0])
            {
                case 1:
                    {
                        this.fetchRow = this.FetchBilevelRow;
                        break;
                    }

                case 4:
                    {
                        this.fetchRow = this.FetchFourBitRow;
                        break;
                    }

                case 8:
                    {
                        this.fetchRow = this.FetchByteRow;
                        break;
                    }

                case 12:
                    {
                        this.fetchRow = this.FetchTwelveBitRow;
                        break;
                    }

                case 16:
                    {
                        this.fetchRow = this.FetchSixteenBitRow;
                        break;
                    }

                default:
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.InvalidImageStructure);
                        break;
                    }
            }

            System.Array ByteArray = SCC.QMB(this.info.RJ,
                                this.dib, this.info.JJ, this.info.JE[0], this.info.AJ,
                                this.isPlanar);

            // A short[] result is turned into bytes at twice its length, so rowBuffer is a byte
            // array in both cases.
            if (ByteArray is byte[])
            {
                this.rowBuffer = (byte[])ByteArray;
            }
            else if (ByteArray is short[])
            {
                this.rowBuffer = RAB.A(ByteArray.Length * 2, (short[])ByteArray, 0, this.byteOrder);
            }

            this.rowBytes = this.rowBuffer.Length;
            // With a 300-byte row and info.CJ of 8 the strip is 2400 bytes.
            this.stripBytes = this.rowBytes * info.CJ;
        }

        /// <summary>
        /// Checks to make sure we are on the right boundary for writing out to file
        /// </summary>
        private void CheckRowBoundary(int dibRow, int row)
        {
            // currentRow moves only when the column range reaches the right edge of the image, so
            // a row written in several horizontal pieces is counted once.
            if (this.xStart + this.xCount >= this.dib.Width)
            {
                // When info.HJ is set the fetch methods add row to currentRow themselves, so
                // currentRow changes only at the last row of the strip, where it takes that row's
                // number.
                if (this.info.HJ)
                {
                    if (row == this.rowsPerStrip - 1)
                    {
                        this.currentRow = dibRow;
                        return;
                    }
                }
                else
                {
                    // Without info.HJ each completed row advances currentRow by one; the fetchers
                    // use it directly as the image row.
                    this.currentRow++;
                }
            }
        }

        private int FetchBilevelRow(byte[] output, int offset, int size, int row)
        {
            // Each fetch method derives the image row the same way: currentRow, plus row when
            // info.HJ is set.
            int dibRow = this.currentRow;
            if (this.info.HJ)
            {
                dibRow += row;
            }

            // Rows at or past the image height write nothing and leave that part of output as it
            // was.
            if (dibRow < this.dib.Height)
            {
                ImageGear.Core.ImGearArrayRef ar = this.info.RJ.L(this.dib, dibRow, this.xStart, this.xCount, this.info.RJ);

                int[] pixels = (int[])ar.Content;
                // The per-pixel ints are packed into rowBuffer, and SCC.ANB then works on that
                // buffer for dibRow before it is copied out.
                GDB.S(pixels, this.rowBuffer, 0, this.rowBuffer.Length);
                SCC.ANB(this.info, this.dib, this.rowBuffer, dibRow, this.byteOrder);

                Array.Copy(this.rowBuffer, 0, output, offset, this.rowBuffer.Length);

                this.CheckRowBoundary(dibRow, row);
            }

            return this.currentRow;
        }

        private int FetchFourBitRow(byte[] output, int offset, int size, int row)
        {
            int dibRow = this.currentRow;
            if (this.info.HJ)
            {
                dibRow += row;
            }

            if (dibRow < this.dib.Height)
            {
                ImageGear.Core.ImGearArrayRef _ar = this.info.RJ.L(this.dib, dibRow, this.xStart, this.xCount, this.info.RJ);

                byte[] r = (byte[])_ar.Content;
                int r_pos = _ar.Offset;
                // The source data starts at the reference's Offset, not at index 0, so that offset
                // is passed along with the array.
                GDB.FB(r, r_pos, this.rowBuffer, this.rowBuffer.Length, this.xCount);
                SCC.XMB(this.info, this.dib, this.rowBuffer, dibRow, this.byteOrder, this.xStart, this.xCount);
                Array.Copy(this.rowBuffer, 0, output, offset, this.rowBuffer.Length);

                this.CheckRowBoundary(dibRow, row);
            }

            return this.currentRow;
        }

        private int FetchTwelveBitRow(byte[] output, int offset, int size, int row)
        {
            int dibRow = this.currentRow;
            if (this.info.HJ)
            {
                dibRow += row;
            }

            if (dibRow < this.dib.Height)
            {
                ImageGear.Core.ImGearArrayRef _ar = this.info.RJ.L(this.dib, dibRow, this.xStart, this.xCount, this.info.RJ);
                short[] r = (short[])_ar.Content;
                int r_pos = _ar.Offset;

                // A fresh array comes from SCC.QMB on every call instead of reusing rowBuffer;
                // only rowBuffer.Length bytes of it are copied out.
                byte[] ZData = (byte[])SCC.QMB(this.info.RJ,
                                this.dib, this.info.JJ, this.info.JE[0], this.info.AJ,
                                this.isPlanar);

                // The sample count is xCount times info.AJ.
                GDB.CB(r, r_pos, ZData, ZData.Length, this.xCount * this.info.AJ);

                Array.Copy(ZData, 0, output, offset, this.rowBuffer.Length);

                this.CheckRowBoundary(dibRow, row);
            }

            return this.currentRow;
        }

        private int FetchSixteenBitRow(byte[] output, int offset, int size, int row)
        {
            int dibRow = this.currentRow;
            if (this.info.HJ)
            {
                dibRow += row;
            }

            if (dibRow < this.dib.Height)
            {
                ImageGear.Core.ImGearArrayRef ar = this.info.RJ.L(this.dib, dibRow, this.xStart, this.xCount, this.info.RJ);
                short[] r = (short[])ar.Content;
                int r_pos = ar.Offset;
                int counter2 = 0;

                // Ten pixels with three bands give 30 samples and 60 bytes, and the loop also
                // stops once rowBuffer.Length bytes have been written.
                for (int i = 0; i < this.xCount * this.info.RJ.C.Length && counter2 < this.rowBuffer.Length; i++)
                {
                    // Sixteen-bit samples are written in the byte order the stream uses.
                    byte[] sample = RAB.A(2, new short[] { r[r_pos + i] }, 0, this.byteOrder);
                    // Bytes go straight into output at offset, skipping rowBuffer.
                    output[offset + counter2++] = sample[0];
                    output[offset + counter2++] = sample[1];
                }

                this.CheckRowBoundary(dibRow, row);
            }

            return this.currentRow;
        }

        private int FetchByteRow(byte[] output, int offset, int size, int row)
        {
            int dibRow = this.currentRow;
            if (this.info.HJ)
            {
                dibRow += row;
            }

            if (dibRow < this.dib.Height)
            {
                // Interleaved rows go through SCC.XMB; planar rows go through SCC.VMB with the
                // plane stored by AB.
                if (!this.isPlanar)
                {
                    SCC.XMB(this.info, this.dib, this.rowBuffer, dibRow, this.byteOrder, this.xStart, this.xCount);
                }
                else
                {
                    SCC.VMB(this.info, this.dib, this.rowBuffer, dibRow, this.byteOrder, this.xStart, this.xCount, this.plane);
                }
                Array.Copy(this.rowBuffer, 0, output, offset, this.rowBuffer.Length);

                this.CheckRowBoundary(dibRow, row);
            }

            return this.currentRow;
        }

        /// <summary>
        /// Static entry point handed to state.UC; it recovers the owning CDC from the context in
        /// state.N and lets that instance's fetchRow fill data.
        /// </summary>
        private static int WriteRowCallback(ref SVB.PVB state, int row, byte[] data, int offset, int size)
        {
            CDC owner = ((CallbackContext)state.N).Owner;
            if (state != null)
            {
                owner.fetchRow(data, offset, size, row);
            }

            // The value from fetchRow is discarded and the callback always reports 0.
            return 0;
        }

        /// <summary>
        /// Builds a new state for one strip, attaches the row callback, writes the zlib header,
        /// runs SVB.MB over stripBytes, then releases the state and detaches the callback.
        /// </summary>
        private void CompressStrip(VDB output, int start, ref int position)
        {
            VDB stream = output;
            int bytesWritten = 0;
            ushort zlibHeader = 0;

            SVB.RVB state = new SVB.RVB();
            SVB.Z(ref state, stream, SVB.EVB.A, 6, SVB.FVB.A, 65536, 5);

            CallbackContext context = new CallbackContext();
            SVB.PVB callbackState = new SVB.PVB();
            // Init fills the context before state.UC receives it, since WriteRowCallback reads
            // Owner from the copy held in state.N.
            bool initialized = context.Init(output, this, this.stripBytes, this.info.RJ);
            state.V = callbackState;

            state.UC(this.rowBytes,
                                this.blockRows,
                                this.rowsPerStrip,
                                this.xCount,
                                context,
                                new SVB.LVB(CDC.WriteRowCallback),
                                null, 0);
            // position records the stream position before the header bytes are written.
            position = (int)state.C.GB;
            // zlib requires the two header bytes, read as a 16-bit number, to be a multiple of 31:
            // 0x78C0 is 30912, 30912 % 31 = 5, adding 26 gives 0x78DA.
            zlibHeader = 0x78C0;
            zlibHeader += (ushort)(31 - zlibHeader % 31);

            // High byte first, as zlib requires: 0x78, then 0xDA.
            bool retVal = state.NC((byte)(zlibHeader >> 8));
            retVal = state.NC((byte)(zlibHeader & 0xFF));

            int result = SVB.MB(ref state, this.stripBytes, ref bytesWritten);

            state.OC(state.V.O);

            Int64 endPosition = state.C.GB;
            // The state is released before the context and the callback links are cleared, and
            // state.V is nulled last.
            SVB.AB(ref state);
            context.Release();
            state.IC(null, null);
            state.V = null;

        }

        /// <summary>
        /// Stores the column range, plane and the stream's byte order for the fetch methods, then
        /// compresses one strip.
        /// </summary>
        public override int AB(VDB stream, int startRow, int xStart, int xCount, int plane)
        {
            int j = 0;
            this.xStart = xStart;
            this.xCount = xCount;
            this.plane = plane;
            this.byteOrder = stream.BC;
            this.blockRows = 1000;

            // j serves as both the start and the ref position argument, and its new value is not
            // used afterwards.
            this.CompressStrip(stream, j, ref j);

            // The result is currentRow as left by the fetch methods, not a value computed from
            // startRow.
            return this.currentRow;
        }

        /// <summary>
        /// Puts currentRow back to zero, so the next AB reads from the first image row again.
        /// </summary>
        public override void BB()
        {
            this.currentRow = 0;
        }

        /// <summary>
        /// Carries the owner, stream, strip size and band format through state.UC to
        /// WriteRowCallback.
        /// </summary>
        private struct CallbackContext
        {
            public VDB Stream;
            public CDC Owner;
            public int Size;
            public XY Format;

            /// <summary>
            /// Always returns true.
            /// </summary>
            public bool Init(VDB stream, CDC owner, int size, XY format)
            {
                this.Stream = stream;
                this.Owner = owner;
                this.Size = size;
                this.Format = format;

                return true;
            }


            public void Release()
            {
            }
        }
    }

    /// <summary>
    /// Factory for FDC readers; stream and context are not passed on, and the SCC.LCC.B tag is
    /// shared with EDC.
    /// </summary>
    internal class DDC : SCC.MCC
    {
        public DDC()
            : base()
        {
        }

        public override SCC.NCC A(ImGearDIB dib, SCC.HCC info, VDB stream, TZ context)
        {
            return new FDC(dib, info);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.B;
            }
        }
    }

    /// <summary>
    /// Factory for GDC writers; it forwards the stream, while bands, settings and options are left
    /// unused.
    /// </summary>
    internal class EDC : SCC.PCC
    {
        public EDC()
            : base()
        {
        }

        public override SCC.QCC A(ImGearDIB img, SCC.HCC tob, VDB stream, XY bands, WZ settings, ImageGear.Formats.ImGearSaveOptions options)
        {
            return new GDC(img, tob, stream);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.B;
            }
        }
    }

    /// <summary>
    /// Reads bilevel strips by sending each one to a decoder method chosen from info.NJ: L for CCC
    /// values A, B and C, P for D and E, M for F.
    /// </summary>
    internal class FDC : SCC.NCC
    {
        private ImGearDIB dib;
        private SCC.CCC compression;
        private int rowsPerStrip;
        /// <summary>
        /// Both flags are set to false in the constructor and are passed unchanged to every L call.
        /// </summary>
        private bool flagOne;
        private bool flagTwo;
        private VZ decoder;

        public FDC(ImGearDIB dib, SCC.HCC info)
        {
            this.dib = dib;
            this.compression = info.NJ;
            this.rowsPerStrip = info.CJ;
            this.flagOne = false;
            this.flagTwo = false;
            // msb2Lsb is false only when info.VI is SCC.YBC.A, and blackIsOne is false only for
            // WhiteIsZero images.
            this.decoder = this.CreateDecoder((info.VI == SCC.YBC.A) ? false : true, (info.BJ == ImageGear.Formats.TIF.ImGearPhotoInterpretations.WhiteIsZero) ? false : true);
        }

        public override int X(VDB stream, int startRow, int plane)
        {
            // With height 50, rowsPerStrip 16 and startRow 48 only 2 rows are decoded.
            int count = System.Math.Min(this.rowsPerStrip, this.dib.Height - startRow);

            // CCC.A passes true as the sixth argument of L where B and C pass false; other values
            // decode nothing, yet the return still moves past count rows.
            switch (this.compression)
            {
                case SCC.CCC.A:
                    this.decoder.L(stream, 0, this.dib, count, startRow, true, this.flagOne, this.flagTwo);
                    break;
                case SCC.CCC.B:
                    this.decoder.L(stream, 0, this.dib, count, startRow, false, this.flagOne, this.flagTwo);
                    break;
                case SCC.CCC.C:
                    this.decoder.L(stream, 0, this.dib, count, startRow, false, this.flagOne, this.flagTwo);
                    break;
                case SCC.CCC.D:
                case SCC.CCC.E:
                    this.decoder.P(stream, 0, this.dib, count, startRow);
                    break;
                case SCC.CCC.F:
                    this.decoder.M(stream, 0, this.dib, count, startRow);
                    break;
            }

            return startRow + count;
        }

        private VZ CreateDecoder(bool msb2Lsb, bool blackIsOne)
        {
            return new GWB(msb2Lsb, blackIsOne);
        }
    }

    /// <summary>
    /// Writes bilevel strips: the constructor picks an encoder from info.NJ and AB feeds it one int
    /// row per strip row, then finishes the strip with an R overload that depends on the
    /// compression.
    /// </summary>
    internal class GDC : SCC.QCC
    {
        private SCC.HCC info;
        private ImGearDIB dib;
        private YZ encoder;
        private int rows;
        private int tileWidth;
        private bool tiled;
        private VDB stream;

        public GDC(ImGearDIB dib, SCC.HCC info, VDB stream)
            : base()
        {
            this.info = info;
            this.stream = stream;
            bool isTiled;
            bool isSigned;

            // Only CCC.B and CCC.C turn on isTiled, and for them isSigned is the inverse of
            // info.MJ; every other value leaves both false.
            switch (info.NJ)
            {
                case SCC.CCC.B:
                case SCC.CCC.C:
                    isTiled = true;

                    if (!info.MJ)
                    {
                        isSigned = true;
                    }
                    else
                    {
                        isSigned = false;
                    }

                    break;

                default:
                    isTiled = false;
                    isSigned = false;
                    break;
            }
            bool msb2Lsb = (info.VI == SCC.YBC.A) ? false : true;
            // Byte order is taken as most-significant first unless info.VJ is set.
            bool bytOrderMSBfirst = !this.info.VJ;
            // A CCC value outside A to F leaves encoder null.
            switch (info.NJ)
            {
                case SCC.CCC.A:
                    {
                        this.encoder = this.CreateFaxEncoder(this.stream, msb2Lsb, bytOrderMSBfirst, dib.Width, ZZ.A, isTiled, isSigned);
                        break;
                    }
                case SCC.CCC.B:
                    {
                        this.encoder = this.CreateFaxEncoder(this.stream, msb2Lsb, bytOrderMSBfirst, dib.Width, ZZ.B, isTiled, isSigned);
                        break;
                    }
                case SCC.CCC.C:
                    {
                        this.encoder = this.CreateFaxEncoder(this.stream, msb2Lsb, bytOrderMSBfirst, dib.Width, ZZ.C, isTiled, isSigned);
                        break;
                    }
                case SCC.CCC.F:
                    {
                        // With info.HJ set the row width passed on is info.JJ, otherwise the image
                        // width.
                        int temp = info.HJ ? info.JJ : dib.Width;

                        this.encoder = this.CreateRowEncoder(this.stream, msb2Lsb, bytOrderMSBfirst, temp);
                        break;
                    }
                case SCC.CCC.D:
                case SCC.CCC.E:
                    {
                        // The end length stays -1 unless info.PF.FC is false, in which case it is
                        // the length of info.XG.
                        int RleEofLen = -1;
                        if (!this.info.PF.FC)
                        {
                            RleEofLen = info.XG.Length;
                        }

                        this.encoder = this.CreateRunLengthEncoder(this.stream, ZZ.E, msb2Lsb, bytOrderMSBfirst, dib.Width, RleEofLen);

                        break;
                    }
            }

            this.dib = dib;
            this.tiled = info.HJ;
            // Tiled output takes its row count from info.KJ, strip output from info.CJ.
            if (this.tiled)
            {
                this.rows = info.KJ;
            }
            else
            {
                this.rows = info.CJ;
            }

            this.tileWidth = info.JJ;
        }

        /// <summary>
        /// Encodes exactly rows rows every call, repeating the last image row past the bottom, and
        /// returns startRow plus the rows that really exist.
        /// </summary>
        public override int AB(VDB output, int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;
            int[] rowData;

            int count = System.Math.Min(this.rows, this.dib.Height - startRow);
            // For strips it is true only when fewer than rows rows remain: height 100, rows 16,
            // startRow 96 leaves 4, so true, while startRow 80 leaves 20, so false; for tiles it
            // is always true.
            bool endOfTile = (!this.tiled ? ((this.dib.Height - startRow) >= this.rows) ? false : true : true);

            // Q is called on the encoder before the first row of every strip.
            this.encoder.Q();

            for (int i = 0; i < this.rows; ++i, row++)
            {
                ImageGear.Core.ImGearArrayRef ar;
                if (row < this.dib.Height)
                {
                     ar = this.info.RJ.L(this.dib, row, xStart, xCount, this.info.RJ);
                }
                else
                {
                     // Rows below the image repeat the bottom row so the encoder still receives a
                     // full block.
                     ar = this.info.RJ.L(this.dib, (this.dib.Height - 1), xStart, xCount, this.info.RJ);
                }

                rowData = (int[])ar.Content;

                // An empty row reference is replaced with GDB.M sized to the image width.
                if (rowData == null)
                {
                    rowData = GDB.M(this.dib.Width);
                }

                if (!this.tiled)
                {
                    this.encoder.S(output, rowData, this.dib.Width, (i == (this.rows - 1)));
                }
                else
                {
                    // A tile piece narrower than tileWidth has GDB.W applied with tileWidth before
                    // encoding.
                    if (xCount < this.tileWidth)
                    {
                        GDB.W(rowData, this.tileWidth);
                    }

                    // The last argument is true only for the final row of the block.
                    this.encoder.S(output, rowData, this.tileWidth, (i == (this.rows - 1)));
                }
            }

            // CCC.A always finishes with R(false), B and C finish with R(endOfTile), and D, E and
            // F use R with no argument.
            switch (this.info.NJ)
            {
                case SCC.CCC.A:
                    {
                        this.encoder.R(false);
                        break;
                    }
                case SCC.CCC.B:
                case SCC.CCC.C:
                    {
                        this.encoder.R(endOfTile);
                        break;
                    }
                case SCC.CCC.D:
                case SCC.CCC.E:
                    {
                        this.encoder.R();
                        break;
                    }       
                case SCC.CCC.F:
                    {
                        this.encoder.R();
                        break;
                    }
            }

            // Returns startRow + count even though rows rows were encoded; with height 100, rows
            // 16 and startRow 96 it returns 100.
            return startRow + count;
        }

        public override void BB()
        {
        }

        private YZ CreateRowEncoder(VDB output, bool msb2Lsb, bool msbFirst, int width)
        {
            return new JWB(output, msb2Lsb, msbFirst, width);
        }

        private YZ CreateDefaultEncoder(VDB output, bool msb2Lsb, bool msbFirst, int leftFill)
        {
            return new KWB(output, msb2Lsb, msbFirst, leftFill);
        }

        private YZ CreateRunLengthEncoder(VDB output, ZZ mode, bool msb2Lsb, bool msbFirst, int width, int eofLength)
        {
            return new LWB(output, mode, msb2Lsb, msbFirst, width, eofLength);
        }


        private YZ CreateFaxEncoder(VDB output, bool msb2Lsb, bool msbFirst, int width, ZZ mode, bool isTiled, bool isSigned)
        {
            return new MWB(output, msb2Lsb, msbFirst, width, mode, isTiled, isSigned);
        }

    }

    /// <summary>
    /// Factory choosing between the two LzwDecoder-based readers: KDC when the image is an LBB, JDC
    /// otherwise.
    /// </summary>
    internal class HDC : SCC.MCC
    {
        public HDC()
            : base()
        {
        }

        public override SCC.NCC A(ImGearDIB dib, SCC.HCC info, VDB stream, TZ context)
        {
            if (dib is LBB)
            {
                return new KDC(dib, info, stream);
            }

            return new JDC(dib, info, stream);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.D;
            }
        }
    }

    /// <summary>
    /// Factory for MDC writers; only the image, info and bands are forwarded.
    /// </summary>
    internal class IDC : SCC.PCC
    {
        public IDC()
            : base()
        {
        }

        public override SCC.QCC A(ImGearDIB img, SCC.HCC tob, VDB stream, XY bands, WZ settings, ImageGear.Formats.ImGearSaveOptions options)
        {
            return new MDC(img, tob, bands);
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.D;
            }
        }
    }

    /// <summary>
    /// Decodes one strip with LzwDecoder for KBB images, turning each decoded row into per-pixel
    /// ints stored one entry of dib.D per row.
    /// </summary>
    internal class JDC : SCC.NCC
    {
        private SCC.HCC info;
        private KBB dib;

        private int rowsPerStrip;
        private LzwDecoder decoder;
        private int[] pixels;

        private int rowBytes;

        /// <summary>
        /// Reads two bytes at info.XG[0] to set the decoder's flag, then steps the stream back by
        /// two bytes.
        /// </summary>
        public JDC(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            this.dib = (KBB)dib;
            this.info = info;
            int spp = 8;
            bool grayandPaletted = false;
            long PaletteOffset = stream.OB((long)info.XG[0], RDB.A);
            // The two bytes combine low byte first and only the low nine bits are compared; bytes
            // 0x00 and 0x01 give 0x100 and set grayandPaletted.
            if (((stream.LB() | (stream.LB() << 8)) & 0x1ff) == 0x100)
            {
                grayandPaletted = true;
            }
            long StripOffset = stream.OB(-2L, RDB.B);

            this.rowsPerStrip = info.CJ;
            // The decoder is built once here and reused for every strip.
            this.decoder = new LzwDecoder(spp, grayandPaletted);
            this.pixels = GDB.O(dib.Width);

            this.rowBytes = SCC.PMB(dib.BitsPerChannel, dib.Width, info.JE[0], info.AJ, false);
        }

        /// <summary>
        /// Decodes count rows in one call and stores them; if fewer bytes come back, only the
        /// complete rows are stored.
        /// </summary>
        public override int X(VDB stream, int startRow, int plane)
        {
            var num = startRow;
            var count = System.Math.Min(this.rowsPerStrip, this.dib.Height - startRow);
            // Asks for rowBytes times count bytes in one call; 125-byte rows in a strip of 8 ask
            // for 1000.
            var ReadData = this.decoder.Decode(stream, (uint)this.rowBytes * (uint)count, this.info.VI);
            int buffer_len = ReadData.Length;

            // Go through and save each row
            for (int row = 0, position = 0; row < count && ((position + this.rowBytes) <= buffer_len); ++row, ++num)
            {
                // See if their is a linear lut to deal with
                SCC.ZMB(this.info, ReadData, position, this.rowBytes);

                // The same pixels array is refilled for each row, and GDB.P turns it into the
                // stored entry.
                GDB.R(ReadData, position, this.pixels, this.dib.Width);

                this.dib.D[num] = GDB.P(this.pixels);

                position += this.rowBytes;
            }

            // Returns startRow + count even when a short buffer stored fewer rows: in the example,
            // 900 decoded bytes store only 7 rows.
            return startRow + count;
        }
    }

    /// <summary>
    /// Decodes one strip with LzwDecoder for LBB images, building a new decoder each strip and
    /// sending rows to SCC.YMB for planar data or SCC.TMB for interleaved data.
    /// </summary>
    internal class KDC : SCC.NCC
    {
        private SCC.HCC info;
        private ImGearDIB dib;

        private int rowsPerStrip;
        private LzwDecoder decoder;
        private int rowBytes;

        private bool isPlanar;

        public KDC(ImGearDIB dib, SCC.HCC info, VDB stream)
        {
            this.dib = dib;
            this.info = info;
            this.isPlanar = (this.info.FJ == SCC.VBC.A);

            this.rowsPerStrip = info.CJ;

            // Three 4-bit samples per pixel get a row size of 12 bits per pixel rounded up to
            // bytes; width 5 gives (60+7)/8 = 8 bytes.
            if ((this.info.JE.Length == 3) && (this.info.JE[0] == 4) &&
                (this.info.JE[1] == 4) && (this.info.JE[2] == 4))
            {
                this.rowBytes = (3 * 4 * this.dib.Width + 7) / 8;
            }
            else
            {
                this.rowBytes = SCC.PMB(this.dib.BitsPerChannel, this.dib.Width, this.info.JE[0], this.info.AJ, this.isPlanar);
            }
        }

        /// <summary>
        /// Reads two bytes at the strip start, sets the flag as JDC does and steps back two bytes,
        /// so decoding starts at the strip start.
        /// </summary>
        private void PrepareDecoder(VDB stream)
        {
            int spp = 8;
            bool grayandPaletted = false;

            if (((stream.LB() | (stream.LB() << 8)) & 0x1ff) == 0x100)
            {
                grayandPaletted = true;
            }
            long StripOffset = stream.OB(-2L, RDB.B);

            this.decoder = new LzwDecoder(spp, grayandPaletted);
        }

        public override int X(VDB stream, int startRow, int plane)
        {
            this.PrepareDecoder(stream);
            // Depths above 8, except 12, take the short path; a depth of 16 does, 8 and 12 do not.
            bool IsSigned = (this.dib.ChannelDepths[0] > 8 && this.dib.ChannelDepths[0] != 12);
            var num = startRow;
            var count = System.Math.Min(this.rowsPerStrip, this.dib.Height - startRow);
            // On the short path twice the bytes are requested: 300-byte rows in a strip of 4 ask
            // for 2400.
            var ReadData = this.decoder.Decode(stream, (uint)(this.rowBytes * count) * (uint)(IsSigned ? 2 : 1), this.info.VI);
            int buffer_len = ReadData.Length;

            // Go through and save each row
            if (IsSigned)
            {
                for (int row = 0, position = 0; row < count && ((position + (this.rowBytes * 2)) <= buffer_len); ++row, ++num)
                {
                    // Each row takes rowBytes * 2 bytes of input, rebuilt into rowBytes shorts in
                    // the stream's byte order.
                    short[] raster = RAB.C(this.rowBytes, ReadData, position, stream.BC);
                    if (this.isPlanar)
                    {
                        SCC.YMB(this.info, this.dib, raster, 0, this.rowBytes, num, stream.BC, plane);
                    }
                    else
                    {
                        SCC.TMB(this.info, this.dib, raster, 0,  this.rowBytes, num, stream.BC);
                    }

                    position += this.rowBytes * 2;
                }
            }
            else
            {
                for (int row = 0, position = 0; row < count && ((position + this.rowBytes) <= buffer_len); ++row, ++num)
                {
                    if (this.isPlanar)
                    {
                        SCC.YMB(this.info, this.dib, ReadData, position, this.rowBytes, num, stream.BC, plane);
                    }
                    else
                    {
                        SCC.TMB(this.info, this.dib, ReadData, position, this.rowBytes, num, stream.BC);
                    }
                    position += this.rowBytes;
                }
            }

            // Like JDC, returns startRow + count however many rows the buffer really held.
            return startRow + count;
        }
    }

    /// <summary>
    /// Writes one LzwEncoder strip per AB call: a fill method chosen from bands.C[0] copies rows
    /// into stripBuffer, differencing them when info.OJ is SCC.BCC.B, and the whole buffer is then
    /// encoded and written to the stream.
    /// </summary>
    internal class MDC : SCC.QCC
    {
        private ImGearDIB dib;
        private SCC.HCC info;

        private int rowsPerStrip;
        private bool isPlanar;

        private LzwEncoder compressor;
        private ABB byteOrder;
        private byte[] rowBuffer;
        private VDB output;
        private byte[] stripBuffer;

        private delegate int StripFill(int startRow, int xStart, int xCount, int plane);
        private StripFill fillStrip;

        /// <summary>
        /// Leaves every field unset, including fillStrip, so AB needs an instance from the
        /// three-argument constructor.
        /// </summary>
        public MDC()
            : base()
        {
        }

        public MDC(ImGearDIB dib, SCC.HCC info, XY bands)
            : base()
        {
            this.dib = dib;
            this.info = info;
            this.rowsPerStrip = info.CJ;
            this.isPlanar = (this.info.FJ == SCC.VBC.A);

            System.Array ByteArray = SCC.QMB(this.info.RJ,
                                this.dib, this.info.JJ, this.info.JE[0], this.info.AJ,
                                this.isPlanar);

            if (ByteArray is byte[])
            {
                this.rowBuffer = (byte[])ByteArray;
            }
            else if (ByteArray is short[])
            {
                this.rowBuffer = RAB.A(ByteArray.Length * 2, (short[])ByteArray, 0, this.byteOrder);
            }
            // With a 300-byte row and 8 rows per strip the strip buffer holds 2400 bytes,
            // allocated once and reused by every AB call.
            this.stripBuffer = new byte[this.rowBuffer.Length * this.rowsPerStrip];

            // Values 8 and 12 share FillByteStrip; 16 picks FillLuvStrip for CieLuv bands and
            // FillSixteenBitStrip otherwise; any value other than 1, 4, 8, 12 or 16 throws.
            switch (bands.C[0])
            {
                case 1:
                    this.fillStrip = this.FillBilevelStrip;
                    break;
                case 4:
                    this.fillStrip = this.FillFourBitStrip;
                    break;
                case 8:
                case 12:
                    this.fillStrip = this.FillByteStrip;
                    break;
                case 16:
                    if (bands.A.Value == ImGearColorSpaceIDs.CieLuv)
                    {
                        this.fillStrip = this.FillLuvStrip;
                    }
                    else
                    {
                        this.fillStrip = this.FillSixteenBitStrip;
                    }
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImGearErrorCodes.InvalidImageStructure);
                    break;
            }
        }

        /// <summary>
        /// Replaces each sample in rowBuffer with its difference from the sample info.AJ positions
        /// to its left, working from the right end so every subtraction uses a value not yet
        /// changed; the first pixel's samples stay as they are.
        /// </summary>
        private void ApplyDifferencing()
        {
            int start;

            byte[] sampleRow = this.rowBuffer;
            int bps = this.info.JE[0];
            int subSpp = this.info.AJ;
            int SampleCount = this.rowBuffer.Length;

            switch (bps)
            {
                case 8:
                    {
                        // With three samples per pixel, 8-bit samples 10,20,30,12,22,33 become
                        // 10,20,30,2,2,3; start begins at 5 and the loop stops once start drops
                        // below 5.
                        for (start = SampleCount - 1; start >= subSpp * 2 - 1; start -= subSpp)
                        {
                            for (int col = 0; col < subSpp; ++col)
                            {
                                // Byte subtraction wraps around: 5 minus 10 stores 251.
                                sampleRow[start - col] -= sampleRow[(start - col) - subSpp];
                            }
                        }
                        break;
                    }
                case 16:
                    {
                        // Sixteen-bit rows are read as shorts in byteOrder, differenced, then
                        // written back into rowBuffer in the same order.
                        short[] tempRow = RAB.C(sampleRow.Length / 2, sampleRow, 0, this.byteOrder);

                        for (start = (SampleCount / 2) - 1; start >= subSpp * 2 - 1; start -= subSpp)
                        {
                            for (int col = 0; col < subSpp; ++col)
                            {
                                tempRow[start - col] -= tempRow[(start - col) - subSpp];
                            }
                        }
                        byte[] differenced = RAB.A(tempRow.Length * 2, tempRow, 0, this.byteOrder);
                        Array.Copy(differenced, 0, this.rowBuffer, 0, differenced.Length);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills stripBuffer with rowsPerStrip packed bilevel rows; rows past the image keep
        /// whatever their slot already held.
        /// </summary>
        private int FillBilevelStrip(int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;

            for (int i = 0; i < this.rowsPerStrip; ++i)
            {
                if (row < this.dib.Height)
                {
                    int[] buffer = (int[])this.info.RJ.L(this.dib, row, xStart, xCount, this.info.RJ).Content;

                    GDB.S(buffer, this.rowBuffer, 0, this.rowBuffer.Length);
                    SCC.ANB(this.info, this.dib, this.rowBuffer, row, this.byteOrder);

                    Array.Copy(this.rowBuffer, 0, this.stripBuffer, i * this.rowBuffer.Length, this.rowBuffer.Length);
                }

                ++row;
            }

            // Always startRow + rowsPerStrip, even past the image height: height 10, 4 rows per
            // strip, startRow 8 returns 12.
            return row;
        }

        /// <summary>
        /// Fills the strip through SCC.VMB for planar data or SCC.XMB for interleaved data; row
        /// slots past the image are left unchanged.
        /// </summary>
        private int FillFourBitStrip(int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;

            for (int i = 0; i < this.rowsPerStrip; ++i)
            {
                if (row < this.dib.Height)
                {
                    if (this.isPlanar)
                    {
                        SCC.VMB(this.info, this.dib, this.rowBuffer, row, this.byteOrder, xStart, xCount, plane);
                    }
                    else
                    {
                        SCC.XMB(this.info, this.dib, this.rowBuffer, row, this.byteOrder, xStart, xCount);
                    }

                    Array.Copy(this.rowBuffer, 0, this.stripBuffer, i * this.rowBuffer.Length, this.rowBuffer.Length);
                }

                ++row;
            }

            return row;
        }

        private int FillByteStrip(int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;

            for (int i = 0; i < this.rowsPerStrip; ++i)
            {
                if (row < this.dib.Height)
                {
                    if (this.isPlanar)
                    {
                        SCC.VMB(this.info, this.dib, this.rowBuffer, row, this.byteOrder, xStart, xCount, plane);
                    }
                    else
                    {
                        SCC.XMB(this.info, this.dib, this.rowBuffer, row, this.byteOrder, xStart, xCount);
                    }

                    // Differencing runs on rowBuffer before the copy, so each stored row is
                    // differenced on its own.
                    if (this.info.OJ.Equals(SCC.BCC.B))
                    {
                        this.ApplyDifferencing();
                    }

                    Array.Copy(this.rowBuffer, 0, this.stripBuffer, i * this.rowBuffer.Length, this.rowBuffer.Length);
                }

                ++row;
            }

            return row;
        }

        /// <summary>
        /// Packs sixteen-bit samples pixel by pixel, band by band, into rowBuffer, then differences
        /// and copies as the byte path does.
        /// </summary>
        private int FillSixteenBitStrip(int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;

            for (int i = 0; i < this.rowsPerStrip; ++i)
            {
                if (row < this.dib.Height)
                {
                    int counter = 0;
                    {
                        ImageGear.Core.ImGearArrayRef _ar = this.info.RJ.L(this.dib, row, xStart, xCount, this.info.RJ);
                        short[] raster = (short[])_ar.Content;
                        int raster_pos = _ar.Offset;

                        for (int j = 0; j < xCount && counter < this.stripBuffer.Length; ++j)
                        {
                            for (int k = 0, bandCount = this.info.RJ.C.Length; k < bandCount; ++k)
                            {
                                // Low byte first whatever byteOrder is; 0x1234 is stored as 0x34,
                                // 0x12.
                                this.rowBuffer[counter++] = (byte)(raster[raster_pos + j * bandCount + k] & 0xFF);
                                this.rowBuffer[counter++] = (byte)(raster[raster_pos + j * bandCount + k] >> 8 & 0xFF);

                            }
                        }
                    }

                    if (this.info.OJ.Equals(SCC.BCC.B))
                    {
                        this.ApplyDifferencing();
                    }

                    Array.Copy(this.rowBuffer, 0, this.stripBuffer, i * this.rowBuffer.Length, this.rowBuffer.Length);
                }

                ++row;
            }

            return row;
        }

        /// <summary>
        /// Same packing as the sixteen-bit fill, but every band after the first is shifted by 32768
        /// before its bytes are written.
        /// </summary>
        private int FillLuvStrip(int startRow, int xStart, int xCount, int plane)
        {
            int row = startRow;

            for (int i = 0; i < this.rowsPerStrip; ++i)
            {
                if (row < this.dib.Height)
                {
                    int counter = 0;
                    {
                        ImageGear.Core.ImGearArrayRef _ar = this.info.RJ.L(this.dib, row, xStart, xCount, this.info.RJ);
                        short[] raster = (short[])_ar.Content;
                        int raster_pos = _ar.Offset;

                        for (int j = 0; j < xCount && counter < this.stripBuffer.Length; ++j)
                        {
                            for (int k = 0, bandCount = this.info.RJ.C.Length; k < bandCount; ++k)
                            {
                                short val;

                                val = raster[raster_pos + j * bandCount + k];

                                if (k > 0) //Chroma原本是-127到127 这里的短整型是-32768到32767，要偏移一下对齐
                                {
                                    // -5 becomes 32763, stored as 0xFB, 0x7F; 0 becomes 32768,
                                    // stored as 0x00, 0x80.
                                    int offOut = (int)val + 32768;
                                    val = (short)((ushort)offOut);
                                }

                                this.rowBuffer[counter++] = (byte)(val & 0xFF);
                                this.rowBuffer[counter++] = (byte)(val >> 8 & 0xFF);
                            }
                        }
                    }

                    if (this.info.OJ.Equals(SCC.BCC.B))
                    {
                        this.ApplyDifferencing();
                    }

                    Array.Copy(this.rowBuffer, 0, this.stripBuffer, i * this.rowBuffer.Length, this.rowBuffer.Length);
                }

                ++row;
            }

            return row;
        }

        /// <summary>
        /// Takes the byte order from the stream, builds a new encoder and memory output, fills and
        /// encodes the full strip buffer, and copies the encoded bytes into stream.
        /// </summary>
        public override int AB(VDB stream, int startRow, int xStart, int xCount, int plane)
        {
            // byteOrder must be set before fillStrip runs, since the fill methods and the
            // differencing read it.
            this.byteOrder = stream.BC;

            this.compressor = null;
            this.output = null;
            this.compressor = new LzwEncoder(8, false);
            this.output = VDB.ZB();

            int row = this.fillStrip(startRow, xStart, xCount, plane);

            // The whole buffer is encoded, including row slots past the image bottom.
            this.compressor.Encode(this.stripBuffer, this.output);

            // GetBuffer can return an array longer than the data written, so the count passed
            // below comes from output.JB rather than the array's length.
            byte[] DestBuf = ((System.IO.MemoryStream)this.output.FB).GetBuffer();

            stream.IB(DestBuf, 0, (int)this.output.JB);

            // Returns the row after the strip, the value the fill method produced.
            return row;
        }

        public override void BB()
        {
        }
    }

    /// <summary>
    /// Picks a decoder from the image type: for LBB images a channel depth of 12 is checked first,
    /// then 8 and 32 bits per channel; non-LBB images always get PDC.
    /// </summary>
    internal class NDC : SCC.MCC
    {
        public NDC()
            : base()
        {
        }

        public override SCC.NCC A(ImGearDIB dib, SCC.HCC info, VDB stream, TZ context)
        {
            SCC.NCC dec = null;

            if (dib is LBB)
            {
                // The depth-12 test comes first, so a 12-bit image never reaches the
                // bits-per-channel checks.
                if (dib.ChannelDepths[0] == 12)
                {
                    dec = new RDC(dib, info, context);
                }
                else if (dib.BitsPerChannel == 8)
                {
                    dec = new QDC(dib, info, context);
                }
                else if (dib.BitsPerChannel == 32)
                {
                    dec = new SDC(dib, info, context);
                }
                else
                {
                    // Any LBB bits-per-channel value other than 8 or 32 that is not caught by the
                    // depth-12 test ends up with TDC.
                    dec = new TDC(dib, info, context);
                }
            }
            else
            {
                dec = new PDC(dib, info, context);
            }

            return dec;
        }

        public override SCC.LCC B
        {
            get
            {
                return SCC.LCC.A;
            }
        }
    }
}
