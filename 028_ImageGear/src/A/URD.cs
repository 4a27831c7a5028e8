/*
 * Turns a binary element stream read from a VDB into vector entities built through JPD calls on
 * the handle in the inherited field A. Each element starts with a 16-bit header. Its upper eleven
 * bits give class and id, and its low five bits give the data length; 31 means long-form data
 * split into chunks of at most 32767 bytes linked by a continuation bit. VC drives a load: it
 * opens a block, lets ReadElements pass every element to its handler, then sizes the page from the
 * resulting extent. Handlers share inherited attribute state; K sends attribute writes to G
 * instead of F, and ReadBits keeps a bit cursor in I.
 */
namespace A
{
    using System;
    using System.Collections;
    using ImageGear.Core;
    using ImageGear.Vector;

    /// <summary>
    /// Handlers return nothing. Each one adds entities under the parent handle it receives or
    /// updates inherited fields, so the order of elements in the stream decides which attributes
    /// each entity gets.
    /// </summary>
    internal class URD : TRD
    {
        /// <summary>
        /// Color-space codes for the page. VC uses ColorPageSpace when a color table was read (AB)
        /// and the highest color index EB is below 256, and MonochromePageSpace otherwise. ReadTile
        /// also builds its 1-bit tile pages with ColorPageSpace.
        /// </summary>
        private const ImGearColorSpaceIDs ColorPageSpace = (ImGearColorSpaceIDs)3;
        private const ImGearColorSpaceIDs MonochromePageSpace = (ImGearColorSpaceIDs)1;
        /// <summary>
        /// Close types chosen from the 16-bit close flag of closed arcs: a flag of 0 selects SECTOR
        /// and any other value selects SEGMENT.
        /// </summary>
        private const ImGearVectArcCloseType ArcClosePie = ImGearVectArcCloseType.SECTOR;
        private const ImGearVectArcCloseType ArcCloseChord = ImGearVectArcCloseType.SEGMENT;

        /// <summary>
        /// Colors registered by ReadTransparentColor. RC searches this list, and ReadCellArray
        /// gives matching cells an alpha of 0. ReadTransparentColor tests with RC before adding, so
        /// the list holds no duplicates.
        /// </summary>
        public ArrayList CC = new ArrayList();

        /// <summary>
        /// Adds nothing to the TRD constructor; the list initializer above is the only state set
        /// here, and IC assigns the parsing defaults.
        /// </summary>
        public URD(IntPtr A, int B) : base(A, B)
        {
        }

        /// <summary>
        /// Returns the position in CC of the first color equal to B, or -1 when there is none. An A
        /// of 0 compares palette indexes (field B); any other A compares only the red, green and
        /// blue of field A, so alpha plays no part. Callers pass the color selection mode FB as A,
        /// so the test matches the way the color was read. With A 1, CC holding (255,0,0) and
        /// (0,0,255), and B (0,0,255) with any alpha, the result is 1.
        /// </summary>
        public int RC(int A, ref TRD.IRD B)
        {
            int index = 0;
            if (A == 0)
            {
                foreach (TRD.IRD color in this.CC)
                {
                    if (B.B == color.B)
                    {
                        return index;
                    }
                    index++;
                }
            }
            else
            {
                foreach (TRD.IRD color in this.CC)
                {
                    if (B.A.m_r == color.A.m_r && B.A.m_g == color.A.m_g && B.A.m_b == color.A.m_b)
                    {
                        return index;
                    }
                    index++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Multiplies two 4×4 matrices stored column-major in 16-element arrays and writes A·B into
        /// C. Element (row i, column j) sits at index i + 4j, so each output is the sum over k of
        /// A[i+4k]·B[k+4j]; for example array[i+4] combines row i of A with column 1 of B, which is
        /// B[4..7].
        /// </summary>
        public static void SC(float[] A, float[] B, float[] C)
        {
            // The product is built in a scratch array and copied at the end, so C may be the same
            // array as A or B. CopySegment relies on this by passing its transform as both A and
            // C.
            float[] array = new float[16];
            for (int i = 0; i < 4; i++)
            {
                array[i] = A[i] * B[0] + A[i + 4] * B[1] + A[i + 8] * B[2] + A[i + 12] * B[3];
                array[i + 4] = A[i] * B[4] + A[i + 4] * B[5] + A[i + 8] * B[6] + A[i + 12] * B[7];
                array[i + 8] = A[i] * B[8] + A[i + 4] * B[9] + A[i + 8] * B[10] + A[i + 12] * B[11];
                array[i + 12] = A[i] * B[12] + A[i + 4] * B[13] + A[i + 8] * B[14] + A[i + 12] * B[15];
            }
            Array.Copy(array, 0, C, 0, array.Length);
        }

        public override void IC()
        {
            base.IC();
            this.CB = 1;
            this.R = 0;
            this.DB = 1;
            this.EB = 63;
            this.U = 1;
            this.W = 0;
            this.V = 1;
            this.X = 0;
            this.G.C.A = 1;
            this.G.C.B = 1;
            this.G.C.H = 1;
            this.G.C.F = 0;
            this.G.C.E = 4;
            this.G.B.A = 1;
            this.G.D.B = 1;
            this.G.D.A = 0f;
            this.G.D.E = 0;
            this.G.D.N = -1;
            this.G.D.O = 0f;
            this.G.D.C.A.m_a = byte.MaxValue;
            this.G.E.A = 1;
            this.G.E.B = 3;
            this.M = 2;
            this.N = 16;
            this.O = 8;
            this.P = 8;
            this.Q = 16;
            this.T = 2;
            this.S = 16;
            this.I = 7;
            // The extent and color resets run last because they read R, U, V, W and DB, which are
            // assigned above.
            this.F = this.G;
            this.ResetVdcExtent();
            this.ResetColors();
        }

        /// <summary>
        /// Checks whether the stream opens with the expected element and a plausible second one,
        /// and reports the answer without moving the stream. The header bytes go into fields B then
        /// A of a PRD, as in ReadInt16, and are read as C.
        /// </summary>
        public static bool TC(VDB A)
        {
            TRD.PRD header;
            long start = A.GB;
            bool result = false;
            header.C = 0;
            header.B = A.LB();
            header.A = A.LB();
            // The top eleven bits must equal 32, that is class 0 and id 1; the low five bits give
            // the length of the first element's data.
            if ((int)(header.C & 65504) == 32)
            {
                ushort length = (ushort)(header.C & 31);
                // A long-form first element is accepted without checking the header that follows
                // it.
                if (length == 31)
                {
                    result = true;
                }
                else
                {
                    // Data is padded to an even byte count, so a length of 3 skips 4 bytes before
                    // the second header.
                    length += (ushort)(length % 2);
                    A.OB((long)((ulong)length), RDB.E);
                    header.B = A.LB();
                    header.A = A.LB();
                    // Class comes from bits 12–15 and id from bits 5–11. Header 0x1026 gives class
                    // 1, id 1 and is accepted; class 6 accepts only id 1, and class 7 accepts ids
                    // 1 and 2.
                    ushort elementClass = (ushort)((header.C & 61440) >> 12);
                    ushort elementId = (ushort)((header.C & 4064) >> 5);
                    if (elementClass == 1 && elementId >= 1 && elementId <= 24 || (elementClass == 6 && elementId == 1 || elementClass == 7 && elementId >= 1 && elementId <= 2))
                    {
                        result = true;
                    }
                }
            }
            // Every path returns to the starting position, so the check leaves the stream where it
            // found it.
            A.OB(start, RDB.D);
            return result;
        }

        /// <summary>
        /// Counts how many elements with header value 96 (class 0, id 3) the stream holds by
        /// walking every element without interpreting it.
        /// </summary>
        public int UC(VDB A)
        {
            int start = (int)A.GB;
            int pictureCount = 0;
            ushort chunk;
            for (; ; )
            {
                ushort length = 0;
                ushort element = this.ReadElementHeader(A, ref length);
                int dataStart = (int)A.GB;
                // Header values 0 and 64 (class 0, id 2) end the walk; every other element is
                // skipped whole.
                if ((int)element == 0 || (int)element == 64)
                {
                    break;
                }
                length += (ushort)((int)length % 2);
                // Short form: the padded data is skipped in one step from its start.
                if (length < 31)
                {
                    A.OB((long)(dataStart + length), RDB.D);
                }
                else
                {
                    // Long form: the data is a chain of chunks. Each chunk is led by a 16-bit word
                    // whose low 15 bits are its byte count and whose top bit says another chunk
                    // follows, and only the total is padded to even. Chunk words 0x8003 then
                    // 0x0002 skip 3 and 2 bytes, and the odd total of 5 adds one pad byte.
                    A.OB((long)dataStart, RDB.D);
                    uint total = 0U;
                    do
                    {
                        chunk = (ushort)this.ReadInt16(A);
                        int chunkLength = (int)(chunk & 32767);
                        A.OB((long)chunkLength, RDB.E);
                        total += (uint)chunkLength;
                    }
                    while ((chunk & 32768) != 0);
                    if ((total & 1U) != 0U)
                    {
                        A.OB(1L, RDB.E);
                    }
                }
                if (element == 96)
                {
                    pictureCount++;
                }
            }
            // The position is restored before returning, so counting does not disturb the read
            // that follows.
            A.OB((long)start, RDB.D);
            return pictureCount;
        }

        /// <summary>
        /// Loads picture number B into a new block of the drawing behind A, then sets the page
        /// height D and color space E from the result. It throws when no layout handle is available
        /// after XO.
        /// </summary>
        public void VC(VDB A, int B, UQD C)
        {
            IntPtr block = IntPtr.Zero;
            IntPtr layout = IntPtr.Zero;
            // MB is the zero-based number of the header-96 element that SeekPicture stops after.
            this.MB = B;
            JPD.BN(this.A, ref layout);
            JPD.GN(this.A, 0);
            JPD.FO(this.A, ref block);
            JPD.WL(layout, block);
            // All elements are read into the block with no byte limit, so parsing stops only at an
            // element that ends the loop.
            this.ReadElements(A, block, -1);
            ImGearVectorMinMax extent;
            // The extent passed on is taken from F.A, with A and C as the x range and B and D as
            // the y range; z stays flat.
            extent.m_xmin = (float)this.F.A.A;
            extent.m_xmax = (float)this.F.A.C;
            extent.m_ymin = (float)this.F.A.B;
            extent.m_ymax = (float)this.F.A.D;
            extent.m_zmin = 0f;
            extent.m_zmax = 0f;
            JPD.FN(this.A, ref layout);
            if (layout != IntPtr.Zero)
            {
                JPD.YL(layout, ref extent);
                // GM receives the color in B, which ResetColors sets to opaque white and
                // ReadBackgroundColor may replace.
                JPD.GM(layout, this.B);
            }
            JPD.XO(this.A);
            JPD.FN(this.A, ref layout);
            if (layout != IntPtr.Zero)
            {
                JPD.XL(layout, ref extent);
                // The height D follows from the width C and the extent's aspect. An extent of 2000
                // by 1000 with C of 800 gives aspect 2 and D of 400. A zero-height extent gives an
                // infinite aspect; D then rounds to 0 and is raised to 1.
                float aspect = (extent.m_xmax - extent.m_xmin) / (extent.m_ymax - extent.m_ymin);
                this.D = (int)((float)this.C / aspect + 0.5);
                if (this.D <= 0)
                {
                    this.D = 1;
                }
                // The color space depends on whether a color table was read (AB) and whether the
                // palette index EB stays below 256.
                if (this.AB && this.EB < 256)
                {
                    this.E = ColorPageSpace;
                    return;
                }
                this.E = MonochromePageSpace;
                return;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Builds a BLOCK holding one marker shape centred on the origin for the current marker
        /// attributes; ReadPolymarker places this block at every point.
        /// </summary>
        private IntPtr CreateMarkerSymbol()
        {
            IntPtr block = IntPtr.Zero;
            IntPtr entity = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            ImGearVectorPoint3D point;
            point.m_z = 0f;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_flags = 0U;
            vertex.m_point.m_z = 0f;
            float lineWidth = 0f;
            int vertexIndex = 0;
            JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
            JPD.GF(block, ref entityList);
            // A bundle entry is usable only when the marker index F.E.A lies in [0, LB.D), where
            // LB.D is the count that ReadMarkerBundle sets.
            bool hasBundle = this.F.E.A >= 0 && this.F.E.A < this.LB.D;
            // Type, size and color are each picked by their own aspect flag in OB (3, 4 and 5). A
            // flag of 0 takes the individual value in F.E. Otherwise the bundle entry is used;
            // without one the code falls back to the index itself for the type and to the G.E
            // defaults for size and color.
            int markerType = this.OB[3] != 0 ? (hasBundle ? (int)this.LB.C[this.F.E.A].B : this.F.E.A) : this.F.E.B;
            float markerSize = this.OB[4] != 0 ? (hasBundle ? this.LB.C[this.F.E.A].A : this.G.E.C) : this.F.E.C;
            ImGearVectorColorEx color = this.OB[5] != 0 ? (hasBundle ? this.ToColorEx(ref this.LB.C[this.F.E.A].C) : this.ToColorEx(ref this.G.E.D)) : this.ToColorEx(ref this.F.E.D);
            // Size is adjusted by the marker size mode W. Mode 0 halves it, mode 1 scales it by
            // half the extent width over C, and modes 2 and 3 leave it unchanged. With W 1, an
            // extent of 0 to 1999 and C 500, a size of 3 becomes 3 × 2000 / 500 / 2 = 6.
            switch (this.W)
            {
                case 0:
                    markerSize /= 2f;
                    break;
                case 1:
                    markerSize *= (this.F.A.C - this.F.A.A + 1f) / (float)this.C / 2f;
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }
            // A type outside 1–5 leaves entity at zero, so an empty block is returned.
            switch (markerType)
            {
                case 1:
                    // Type 1 is one segment from -s to s along x, given a line width of 2s below.
                    JPD.HN(this.A, ImGearVectEntities.EASYLINE, "", ref entity);
                    point.m_x = -markerSize;
                    point.m_y = 0f;
                    JPD.GQ(entity, ref point);
                    point.m_x = markerSize;
                    point.m_y = 0f;
                    JPD.IQ(entity, ref point);
                    lineWidth = markerSize * 2f;
                    break;
                // Type 2 is a horizontal and a vertical stroke. EQ is called with -1 on the second
                // vertex, as ReadPolyline does after each disjoint pair, before the vertical pair
                // is added.
                case 2:
                    JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref entity);
                    JPD.PF(entity, ref vertexList);
                    vertex.m_point.m_x = -markerSize;
                    vertex.m_point.m_y = 0f;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = markerSize;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    JPD.EQ(vertexList, vertexIndex, -1);
                    vertex.m_point.m_x = 0f;
                    vertex.m_point.m_y = -markerSize;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_y = markerSize;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    break;
                // Type 3 adds two strokes at ±60 degrees to the horizontal one; with s of 4 their
                // ends are at (±2, ±3.46).
                case 3:
                    JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref entity);
                    JPD.PF(entity, ref vertexList);
                    float starX = markerSize * (float)Math.Cos(1.0471975511965976);
                    float starY = markerSize * (float)Math.Sin(1.0471975511965976);
                    vertex.m_point.m_x = -markerSize;
                    vertex.m_point.m_y = 0f;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = markerSize;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    JPD.EQ(vertexList, vertexIndex, -1);
                    vertex.m_point.m_x = starX;
                    vertex.m_point.m_y = starY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = -starX;
                    vertex.m_point.m_y = -starY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    JPD.EQ(vertexList, vertexIndex, -1);
                    vertex.m_point.m_x = starX;
                    vertex.m_point.m_y = -starY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = -starX;
                    vertex.m_point.m_y = starY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    break;
                // Type 4 is an ellipse whose two radii are both s.
                case 4:
                    JPD.HN(this.A, ImGearVectEntities.ELLIPSE, "", ref entity);
                    JPD.UF(entity, markerSize);
                    JPD.WF(entity, markerSize);
                    break;
                // Type 5 is two diagonals at 45 degrees; with s of 4 their ends are at (±2.83,
                // ±2.83).
                case 5:
                    JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref entity);
                    JPD.PF(entity, ref vertexList);
                    float crossX = markerSize * (float)Math.Cos(0.78539816339744828);
                    float crossY = markerSize * (float)Math.Sin(0.78539816339744828);
                    vertex.m_point.m_x = crossX;
                    vertex.m_point.m_y = crossY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = -crossX;
                    vertex.m_point.m_y = -crossY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    JPD.EQ(vertexList, vertexIndex, -1);
                    vertex.m_point.m_x = crossX;
                    vertex.m_point.m_y = -crossY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    vertex.m_point.m_x = -crossX;
                    vertex.m_point.m_y = crossY;
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    break;
            }
            // Color and line type 1 are applied only when a shape was made; lineWidth stays 0
            // except for type 1.
            if (entity != IntPtr.Zero)
            {
                JPD.YO(entity, ref color);
                this.ApplyLineStyle(entity, lineWidth, 1);
                JPD.CF(entityList, entity);
            }
            return block;
        }

        /// <summary>
        /// Reads one coordinate pair from chunked data and returns false once the data is
        /// exhausted; callers loop on it to read point lists.
        /// </summary>
        private bool ReadPoint(VDB reader, int size, ref int chunk, ref int consumed, ref float x, ref float y)
        {
            // chunk holds the current chunk word, and consumed holds the bytes already used from
            // that chunk. For short-form data the chunk word is the plain length, whose top bit is
            // clear.
            int remaining = (int)((long)chunk & 32767L) - consumed;
            // If a coordinate would cross the chunk end, the leftover bytes are skipped and the
            // next chunk word is read. Without a continuation bit, false is returned. With chunk
            // 0x8006, consumed 4 and size 4, the 2 leftover bytes are skipped and reading resumes
            // in the next chunk.
            while (remaining < size)
            {
                reader.OB((long)remaining, RDB.E);
                if ((chunk & 32768) == 0)
                {
                    return false;
                }
                chunk = (ushort)this.ReadInt16(reader);
                consumed = 0;
                remaining = (int)((long)chunk & 32767L);
            }
            // size must match the bytes ReadVdc consumes; callers pass the result of KC. x and y
            // are checked separately, so one point may be split across two chunks.
            x = this.ReadVdc(reader);
            consumed = consumed + size;
            remaining -= size;
            while (remaining < size)
            {
                reader.OB((long)remaining, RDB.E);
                if ((chunk & 32768) == 0)
                {
                    return false;
                }
                chunk = (ushort)this.ReadInt16(reader);
                consumed = 0;
                remaining = (int)((long)chunk & 32767L);
            }
            y = this.ReadVdc(reader);
            consumed = consumed + size;
            remaining -= size;
            // chunk and consumed are passed by reference so that the caller's next call continues
            // in the same chunk.
            return true;
        }

        /// <summary>
        /// Mode 0 passes the width through, and every other mode yields 0. ApplyLineStyle then sets
        /// no width, because 0 fails its width² &gt; 1e-12 test.
        /// </summary>
        private float ScaleWidth(int mode, float width)
        {
            float result = 0f;
            switch (mode)
            {
                case 0:
                    result = width;
                    break;
                case 1:
                    result = 0f;
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Applies a width and a line pattern to entity. The pattern comes either from the IB table
        /// for negative types or from a built-in 16-bit mask for the others.
        /// </summary>
        private void ApplyLineStyle(IntPtr entity, float width, int lineType)
        {
            int styleId = 0;
            // A width whose square is below 1e-12, such as the 0 from ScaleWidth, is not passed to
            // CP.
            if ((double)(width * width) > 1E-12)
            {
                JPD.CP(entity, width);
            }
            // Negative types are looked up among the first HB entries of IB by field A. The first
            // match supplies pattern C and length B to NN; with no match, no style is set.
            if (lineType < 0)
            {
                for (int i = 0; i < this.HB; i++)
                {
                    if (this.IB[i].A == lineType)
                    {
                        JPD.NN(this.A, this.IB[i].C, (float)this.IB[i].B, ref styleId);
                        JPD.AP(entity, styleId);
                        return;
                    }
                }
                return;
            }
            // The repeat length is 16 times the extent width over C; an extent of 0 to 999 with C
            // 1000 gives 16.
            float patternLength = (float)((float)(this.F.A.C - this.F.A.A + 1f) / this.C * 16f);
            int pattern;
            // Types 1–5 map to the masks 0xFFFF, 0xF0F0, 0xCCCC, 0xFF88 and 0xFF24; any other
            // non-negative type gets mask 0.
            switch (lineType)
            {
                default:
                    pattern = 0;
                    break;
                case 1:
                    pattern = 65535;
                    break;
                case 2:
                    pattern = 61680;
                    break;
                case 3:
                    pattern = 52428;
                    break;
                case 4:
                    pattern = 65416;
                    break;
                case 5:
                    pattern = 65316;
                    break;
            }
            JPD.NN(this.A, pattern, patternLength, ref styleId);
            JPD.AP(entity, styleId);
        }

        /// <summary>
        /// Converts a stored color to the entity color form, setting m_flags to -1 in every case.
        /// </summary>
        private ImGearVectorColorEx ToColorEx(ref TRD.IRD color)
        {
            ImGearVectorColorEx result = default(ImGearVectorColorEx);
            // Index mode (FB 0) looks the index up in the palette BB. An index that is negative,
            // above EB or past the end of BB yields opaque black.
            if (this.FB == 0)
            {
                if ((int)color.B >= 0 && (int)color.B <= this.EB && (int)color.B < this.BB.Length)
                {
                    result.m_color.m_r = this.BB[(int)color.B].Red;
                    result.m_color.m_g = this.BB[(int)color.B].Green;
                    result.m_color.m_b = this.BB[(int)color.B].Blue;
                    result.m_color.m_a = byte.MaxValue;
                }
                else
                {
                    result.m_color.m_r = 0;
                    result.m_color.m_g = 0;
                    result.m_color.m_b = 0;
                    result.m_color.m_a = byte.MaxValue;
                }
            }
            else
            {
                // Direct mode copies the stored RGBA, including the alpha that ReadColor set.
                result.m_color = color.A;
            }
            result.m_flags = -1;
            return result;
        }

        /// <summary>
        /// Applies edge type, width and color to entity. Nothing is applied while the edge
        /// visibility F.C.F is 0.
        /// </summary>
        private void ApplyEdgeAttributes(IntPtr entity)
        {
            if (this.F.C.F != 0)
            {
                // Aspect flags 15, 16 and 17 take type, width and color from the edge bundle LB.G
                // when F.C.B lies in [0, LB.H). Without a bundle, the type falls back to F.C.B
                // itself and color and width fall back to the G.C defaults.
                bool hasBundle = this.F.C.B >= 0 && this.LB.H > this.F.C.B;
                int edgeType = this.OB[15] != 0 ? (hasBundle ? this.LB.G[this.F.C.B].B : this.F.C.B) : this.F.C.H;
                ImGearVectorColorEx color = this.OB[17] != 0 ? (hasBundle ? this.ToColorEx(ref this.LB.G[this.F.C.B].C) : this.ToColorEx(ref this.G.C.I)) : this.ToColorEx(ref this.F.C.I);
                float width = this.OB[16] != 0 ? (hasBundle ? this.LB.G[this.F.C.B].A : this.G.C.G) : this.F.C.G;
                // The edge width passes through ScaleWidth with the edge width mode V, so only
                // mode 0 sets a width.
                this.ApplyLineStyle(entity, this.ScaleWidth(this.V, width), edgeType);
                JPD.YO(entity, ref color);
            }
        }

        /// <summary>
        /// Gives entity a solid or hatched fill in the resolved color; interior styles other than
        /// 1–3 leave it unfilled.
        /// </summary>
        private void ApplyFillAttributes(IntPtr entity)
        {
            bool filled = false;
            // Aspect flags 11, 12 and 13 take style, color and hatch from the fill bundle LB.E
            // when F.C.A lies in [0, LB.F). Without a bundle, flagged values fall back to style 3,
            // to the index F.C.A itself as the hatch, and to the G.C.C color.
            bool hasBundle = this.F.C.A >= 0 && this.LB.F > this.F.C.A;
            short style = this.OB[11] != 0 ? (hasBundle ? this.LB.E[this.F.C.A].A : (short)3) : (short)this.F.C.E;
            int hatchIndex = this.OB[13] != 0 ? (hasBundle ? this.LB.E[this.F.C.A].C : this.F.C.A) : this.F.C.D;
            ImGearVectorColorEx color = this.OB[12] != 0 ? (hasBundle ? this.ToColorEx(ref this.LB.E[this.F.C.A].B) : this.ToColorEx(ref this.G.C.C)) : this.ToColorEx(ref this.F.C.C);
            ImGearVectFillPattern pattern = ImGearVectFillPattern.SOLID;
            switch ((int)style)
            {
                case 1:
                    filled = true;
                    break;
                case 2:
                    filled = true;
                    break;
                case 3:
                    filled = true;
                    // Hatch indexes 0–6 map to hatch patterns, with 0 and 1 both horizontal. Any
                    // other index keeps SOLID, so style 3 with hatch 9 fills solid.
                    switch (hatchIndex)
                    {
                        case 0:
                        case 1:
                            pattern = ImGearVectFillPattern.HATCH_HORIZONTAL;
                            break;
                        case 2:
                            pattern = ImGearVectFillPattern.HATCH_VERTICAL;
                            break;
                        case 3:
                            pattern = ImGearVectFillPattern.HATCH_BDIAGONAL;
                            break;
                        case 4:
                            pattern = ImGearVectFillPattern.HATCH_FDIAGONAL;
                            break;
                        case 5:
                            pattern = ImGearVectFillPattern.HATCH_CROSS;
                            break;
                        case 6:
                            pattern = ImGearVectFillPattern.HATCH_DIAGCROSS;
                            break;
                    }
                    break;
            }
            if (filled)
            {
                int patternId = 0;
                // The id that PN returns is passed to BP, and the color then goes to ZO.
                JPD.PN(this.A, pattern, 0, ref patternId);
                JPD.BP(entity, patternId);
                JPD.ZO(entity, ref color);
            }
        }

        /// <summary>
        /// Reads a color in the current selection mode FB into color, touching only the fields that
        /// mode uses.
        /// </summary>
        private void ReadColor(VDB reader, ref TRD.IRD color)
        {
            // Index mode reads one index of P bits into B and leaves the RGBA in A as it was.
            if (this.FB == 0)
            {
                color.B = this.ReadInteger(reader, this.P);
                return;
            }
            // Direct mode reads three components of O bits each into A and forces alpha to 255.
            int red = this.ReadInteger(reader, this.O);
            int green = this.ReadInteger(reader, this.O);
            int blue = this.ReadInteger(reader, this.O);
            color.A.m_r = (byte)red;
            color.A.m_g = (byte)green;
            color.A.m_b = (byte)blue;
            color.A.m_a = byte.MaxValue;
        }

        /// <summary>
        /// Appends a zero-terminated name to the font list JB and increases the count KB.
        /// </summary>
        private void AddFontName(byte[] name)
        {
            // JB grows in steps of 16, only when KB is a multiple of 16. Adding the 17th name
            // copies 16 names into a new 32-slot array.
            if ((this.KB & 15) == 0)
            {
                string[] array = new string[this.KB + 16];
                if (this.JB != null)
                {
                    Array.Copy(this.JB, 0, array, 0, this.KB);
                }
                this.JB = array;
            }
            this.JB[this.KB] = new string(TRD.QC(name));
            this.KB++;
        }

        /// <summary>
        /// Resets the five attribute colors (B.D, C.I, C.C, D.C and E.D) of both G and F for the
        /// current selection mode, and resets the background B.
        /// </summary>
        private void ResetColors()
        {
            // Index mode points all five colors at palette index 1.
            if (this.FB == 0)
            {
                this.G.B.D.B = (this.F.B.D.B = 1);
                this.G.C.I.B = (this.F.C.I.B = 1);
                this.G.C.C.B = (this.F.C.C.B = 1);
                this.G.D.C.B = (this.F.D.C.B = 1);
                this.G.E.D.B = (this.F.E.D.B = 1);
            }
            else
            {
                // Direct mode copies the color of GB into the same five slots only when the color
                // model DB is 1; any other model leaves them unchanged.
                switch (this.DB)
                {
                    case 1:
                        this.F.B.D.A = (this.G.B.D.A = this.GB.m_color);
                        this.F.C.I.A = (this.G.C.I.A = this.GB.m_color);
                        this.F.C.C.A = (this.G.C.C.A = this.GB.m_color);
                        this.F.D.C.A = (this.G.D.C.A = this.GB.m_color);
                        this.F.E.D.A = (this.G.E.D.A = this.GB.m_color);
                        break;
                }
            }
            // The background B becomes opaque white in every mode.
            this.B.m_r = (this.B.m_g = (this.B.m_b = (this.B.m_a = byte.MaxValue)));
        }

        /// <summary>
        /// Integer VDC (R 0) gets a default extent of 0 to 32767 on both axes, and real VDC gets 0
        /// to 1. The dependent default sizes are recomputed from that extent.
        /// </summary>
        private void ResetVdcExtent()
        {
            if (this.R == 0)
            {
                this.G.A.A = 0f;
                this.G.A.B = 0f;
                this.G.A.C = 32767f;
                this.G.A.D = 32767f;
            }
            else
            {
                this.G.A.A = 0f;
                this.G.A.B = 0f;
                this.G.A.C = 1f;
                this.G.A.D = 1f;
            }
            this.UpdateDefaultSizes(true);
        }

        /// <summary>
        /// Recomputes default line width, edge width, marker size and character height from the
        /// default extent G.A or the current extent F.A, and writes each result into both G and F.
        /// </summary>
        private void UpdateDefaultSizes(bool useDefaults)
        {
            float width;
            float height;
            if (useDefaults)
            {
                width = this.G.A.C - this.G.A.A;
                height = this.G.A.D - this.G.A.B;
            }
            else
            {
                width = this.F.A.C - this.F.A.A;
                height = this.F.A.D - this.F.A.B;
            }
            // Both dimensions take the larger value, so sizes scale with the longer side of the
            // extent.
            if ((double)width < (double)height)
            {
                width = height;
            }
            height = width;
            int mode = this.U;
            // Line width mode U: modes 0 and 1 give 0.1% of the side, mode 2 gives a fixed 0.001
            // and mode 3 a fixed 0.35. Other values keep the previous default. For a side of
            // 32767, modes 0 and 1 give about 32.77.
            switch (mode)
            {
                case 0:
                    this.G.B.B = (float)((double)height * 0.001);
                    break;
                case 1:
                    this.G.B.B = (float)((double)height * 0.001);
                    break;
                case 2:
                    this.G.B.B = 0.001f;
                    break;
                case 3:
                    this.G.B.B = 0.35f;
                    break;
            }
            // Each default is copied into F, so current values follow the new extent.
            this.F.B.B = this.G.B.B;
            mode = this.V;
            switch (mode)
            {
                case 0:
                    this.G.C.G = (float)((double)height * 0.001);
                    break;
                case 1:
                    this.G.C.G = (float)((double)height * 0.001);
                    break;
                case 2:
                    this.G.C.G = 0.001f;
                    break;
                case 3:
                    this.G.C.G = 0.35f;
                    break;
            }
            this.F.C.G = this.G.C.G;
            // Marker size mode W differs from the width modes: mode 0 gives 1% of the side, mode 1
            // gives 0.1%, and mode 2 gives 0.01.
            mode = this.W;
            switch (mode)
            {
                case 0:
                    this.G.E.C = (float)((double)height * 0.01);
                    break;
                case 1:
                    this.G.E.C = (float)((double)height * 0.001);
                    break;
                case 2:
                    this.G.E.C = 0.01f;
                    break;
                case 3:
                    this.G.E.C = 0.35f;
                    break;
            }
            // The character height is 1% of the side whatever the modes; the default integer
            // extent gives about 327.67.
            this.F.D.D = (this.G.D.D = (float)(0.01 * (double)height));
            this.F.E.C = this.G.E.C;
        }

        /// <summary>
        /// Reads a signed integer of the given bit width from the bit-packed stream.
        /// </summary>
        private int ReadInteger(VDB reader, int bits)
        {
            byte[] buffer = new byte[4];
            int result = 0;
            if (bits <= 16)
            {
                // Widths 0, 1, 2, 4 and 8 come from a single buffer byte through ReadBits. Width
                // 16 uses ReadInt16, whose short result is sign-extended.
                switch (bits)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 4:
                    case 8:
                        this.ReadBits(reader, bits, buffer);
                        result = buffer[0];
                        break;
                    case 16:
                        result = (int)this.ReadInt16(reader);
                        break;
                }
            }
            else
            {
                switch (bits)
                {
                    // For 24 bits, three bytes fill the low 24 bits of a QRD and are sign-extended
                    // by hand; 0xFFFFFE reads as 16777214 and becomes -2.
                    case 24:
                        {
                            TRD.QRD value;
                            value.E = 0U;
                            this.ReadBits(reader, bits, buffer);
                            value.C = buffer[0];
                            value.B = buffer[1];
                            value.A = buffer[2];
                            value.D = buffer[3];
                            result = (int)value.E;
                            if (result >= 8388608)
                            {
                                result -= 16777216;
                            }
                            break;
                        }
                    case 32:
                        result = this.ReadInt32(reader);
                        break;
                }
            }
            // Any width not listed reads nothing and yields 0.
            return result;
        }

        /// <summary>
        /// Reads a real number in one of four encodings chosen by precision; any other precision
        /// reads nothing and returns 0.
        /// </summary>
        private float ReadReal(VDB reader, int precision)
        {
            float result = 0f;
            switch (precision)
            {
                // Precision 0 reinterprets a 32-bit word as an IEEE single through the RRD
                // overlay.
                case 0:
                    {
                        TRD.RRD single;
                        single.B = 0f;
                        single.A = (uint)this.ReadInt32(reader);
                        result = single.B;
                        break;
                    }
                // Precision 1 assembles two 32-bit words into an IEEE double through SRD and
                // narrows it to float.
                case 1:
                    {
                        TRD.SRD twin;
                        twin.C = 0.0;
                        twin.A = (uint)this.ReadInt32(reader);
                        twin.B = (uint)this.ReadInt32(reader);
                        result = (float)twin.C;
                        break;
                    }
                // Precision 2 is 16.16 fixed point; a whole part of -2 with fraction 0x8000 gives
                // -2 + 0.5 = -1.5.
                case 2:
                    {
                        short whole = this.ReadInt16(reader);
                        ushort fraction = (ushort)this.ReadInt16(reader);
                        result = (float)((float)whole + (float)fraction / 65536f);
                        break;
                    }
                // Precision 3 is 32.32 fixed point, with the fraction divided by 2^32.
                case 3:
                    {
                        int whole = this.ReadInt32(reader);
                        uint fraction = (uint)this.ReadInt32(reader);
                        result = (float)((float)whole + (float)fraction / 4.2949673E+09f);
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// VDC type R 0 reads an integer of S bits, and any other type reads a real of precision T.
        /// Both are returned as float, so integers above 2^24 lose their low bits.
        /// </summary>
        private float ReadVdc(VDB reader)
        {
            float result = 0f;
            int vdcType = this.R;
            if (vdcType == 0)
            {
                result = this.ReadInteger(reader, this.S);
            }
            else
            {
                result = this.ReadReal(reader, this.T);
            }
            return result;
        }

        private int ReadBits(VDB reader, int bits, byte[] buffer)
        {
            int bitOffset = this.I;
            // totalBits spans from the top of the current byte to the end of the field, and
            // byteCount rounds it up to whole bytes. Those bytes are placed in the tail of H,
            // ending at index 11.
            int totalBits = 7 - bitOffset + bits;
            int byteCount = totalBits >> 3;
            if (totalBits % 8 != 0)
            {
                byteCount++;
            }
            int position = (int)reader.GB;
            reader.MB(this.H, 12 - byteCount, byteCount);
            // bitOffset becomes the number of unused low bits in the last byte. When it is
            // nonzero, each byte is shifted right by it and refilled with the low bits of the byte
            // before. With I 3 and 16 bits, 20 bits span 3 bytes with an offset of 4, and the
            // result holds the low nibble of byte 1, all of byte 2 and the high nibble of byte 3.
            bitOffset = (byteCount << 3) - totalBits;
            int copied = byteCount;
            if (bitOffset != 0)
            {
                int fullMask = 255;
                int shift;
                if (8 - bitOffset > bits)
                {
                    shift = 8 - bits;
                }
                else
                {
                    shift = bitOffset;
                }
                byte mask = (byte)(fullMask >> shift);
                int index = 11;
                for (; ; )
                {
                    this.H[index] = (byte)(this.H[index] >> bitOffset);
                    this.H[index] = (byte)(this.H[index] & mask);
                    if (index <= 12 - byteCount)
                    {
                        break;
                    }
                    this.H[index] = (byte)(this.H[index] | (byte)((int)this.H[index - 1] << 8 - bitOffset));
                    if (index - 1 <= 12 - byteCount)
                    {
                        copied--;
                        break;
                    }
                    index--;
                }
            }
            else
            {
                // With no unused bits the field ends on a byte boundary, and only the
                // already-consumed top bits of the first byte are masked off.
                if (bits % 8 != 0)
                {
                    this.H[12 - byteCount] = (byte)(this.H[12 - byteCount] & (byte)(ushort)((int)byte.MaxValue >> 8 - bits % 8));
                }
            }
            Array.Copy(this.H, 12 - copied, buffer, 0, copied);
            bitOffset--;
            if (bitOffset < 0)
            {
                bitOffset = 7;
            }
            else
            {
                byteCount--;
            }
            reader.OB((long)(position + byteCount), RDB.D);
            this.I = bitOffset;
            return copied;
        }

        /// <summary>
        /// Reads 16 bits through ReadBits, so a pending bit cursor is honored. The first byte
        /// becomes field B and the second field A of a PRD, which yields the signed result.
        /// </summary>
        private short ReadInt16(VDB reader)
        {
            TRD.PRD value;
            value.C = 0;
            byte[] array = new byte[2];
            this.ReadBits(reader, 16, array);
            value.B = array[0];
            value.A = array[1];
            return (short)value.C;
        }

        /// <summary>
        /// Reads 32 bits through ReadBits and places the bytes into fields D, C, B and A of a QRD
        /// in that order, so the first byte is the most significant.
        /// </summary>
        private int ReadInt32(VDB reader)
        {
            TRD.QRD value;
            value.E = 0U;
            byte[] array = new byte[4];
            this.ReadBits(reader, 32, array);
            value.D = array[0];
            value.C = array[1];
            value.B = array[2];
            value.A = array[3];
            return (int)value.E;
        }

        /// <summary>
        /// Splits a header word: the return value keeps class and id with the length bits cleared,
        /// and length receives the low five bits. Header 0x1026 returns 0x1020 with length 6.
        /// </summary>
        private ushort ReadElementHeader(VDB reader, ref ushort length)
        {
            ushort header = (ushort)this.ReadInt16(reader);
            length = (ushort)(header & 31);
            return (ushort)(header & 65504);
        }

        /// <summary>
        /// Reads elements in sequence and hands each to a handler chosen by its header, adding
        /// entities under parent. With limit -1 it runs until an element ends the loop. With a
        /// non-negative limit it also stops once consumed reaches limit; ReadDefaultsReplacement
        /// uses this to bound its nested elements.
        /// </summary>
        private void ReadElements(VDB reader, IntPtr parent, int limit)
        {
            ushort element;
            ushort length = 0;
            int dataStart;
            int consumed = 0;
            bool reading = true;
            bool advance;
            bool stop = false;
            while (reading)
            {
                advance = true;
                element = this.ReadElementHeader(reader, ref length);
                // dataStart marks where the element's data begins. After the handler returns, the
                // loop moves from here to the end of the data, so a handler may read less than the
                // element holds.
                dataStart = (int)reader.GB;
                switch ((TRD.YQD)element)
                {
                    case TRD.YQD.F:
                        this.ReadFontList(reader, length, parent);
                        break;
                    case TRD.YQD.C:
                        this.ReadMetafileVersion(reader, length, parent);
                        break;
                    case TRD.YQD.W:
                        this.ReadColorSelectionMode(reader, length, parent);
                        break;
                    case TRD.YQD.X:
                        this.ReadBackgroundColor(reader, length, parent);
                        break;
                    case TRD.YQD.IB:
                        // The handler may replace parent with a mirrored block, so entities later
                        // in this call land inside it.
                        this.ReadVdcExtent(reader, length, ref parent);
                        break;
                    case TRD.YQD.JB:
                        // Z is cleared here; ReadBackgroundColor and ReadSegment test it, and
                        // EndPicture clears it as well.
                        this.Z = false;
                        break;
                    case TRD.YQD.Y:
                        this.ReadClipIndicator(reader, length, parent);
                        break;
                    case TRD.YQD.Z:
                        this.ReadLineTypeDefinition(reader, length, parent);
                        break;
                    case TRD.YQD.AB:
                        this.ReadEdgeWidthMode(reader, length, parent);
                        break;
                    case TRD.YQD.BB:
                        this.ReadLineWidthMode(reader, length, parent);
                        break;
                    case TRD.YQD.CB:
                        this.ReadMarkerSizeMode(reader, length, parent);
                        break;
                    case TRD.YQD.DB:
                        this.ReadLineBundle(reader, length, parent);
                        break;
                    case TRD.YQD.EB:
                        this.ReadMarkerBundle(reader, length, parent);
                        break;
                    case TRD.YQD.FB:
                        this.ReadTextBundle(reader, length, parent);
                        break;
                    case TRD.YQD.GB:
                        this.ReadFillBundle(reader, length, parent);
                        break;
                    case TRD.YQD.HB:
                        this.ReadEdgeBundle(reader, length, parent);
                        break;
                    case TRD.YQD.I:
                        this.ReadRealPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.L:
                        this.ReadColorIndexPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.J:
                        this.ReadIndexPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.P:
                        this.ReadVdcIntegerPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.Q:
                        this.ReadVdcRealPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.R:
                        this.ReadTransparentColor(reader, length, parent);
                        break;
                    case TRD.YQD.K:
                        this.ReadColorPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.M:
                        this.ReadMaximumColorIndex(reader, length, parent);
                        break;
                    case TRD.YQD.G:
                        this.ReadVdcType(reader, length, parent);
                        break;
                    case TRD.YQD.H:
                        this.ReadIntegerPrecision(reader, length, parent);
                        break;
                    case TRD.YQD.O:
                        this.ReadColorModel(reader, length, parent);
                        break;
                    case TRD.YQD.N:
                        this.ReadDefaultsReplacement(reader, length, parent);
                        break;
                    case TRD.YQD.S:
                        // SeekPicture positions the stream itself, so advance is cleared; a false
                        // result ends the loop.
                        reading = this.SeekPicture(reader, length, parent);
                        advance = false;
                        break;
                    case TRD.YQD.T:
                        this.ReadIgnoredValue(reader, length, ref parent);
                        break;
                    case TRD.YQD.U:
                        this.BeginFigure(reader, length, parent);
                        break;
                    case TRD.YQD.V:
                        this.EndFigure(reader, length, parent);
                        break;
                    case TRD.YQD.ID:
                        this.ReadColorTable(reader, length, parent);
                        break;
                    case TRD.YQD.JD:
                        this.ReadAspectSourceFlags(reader, length, parent);
                        break;
                    case TRD.YQD.ED:
                        this.ReadLineWidth(reader, length, parent);
                        break;
                    case TRD.YQD.CD:
                        this.ReadLineBundleIndex(reader, length, parent);
                        break;
                    case TRD.YQD.DD:
                        this.ReadLineType(reader, length, parent);
                        break;
                    case TRD.YQD.FD:
                        this.ReadLineColor(reader, length, parent);
                        break;
                    case TRD.YQD.GD:
                        this.ReadPolyline(reader, length, parent, false);
                        break;
                    case TRD.YQD.HD:
                        this.ReadPolyline(reader, length, parent, true);
                        break;
                    case TRD.YQD.BD:
                        this.AddFigureConnection(reader, length, parent);
                        break;
                    case TRD.YQD.KB:
                        // ReadViewport sets J before its nested read. When that nested loop meets
                        // the next element of this kind, it steps back over the header and
                        // returns. The outer loop then reads the header again, so consecutive
                        // viewports become siblings instead of being nested.
                        if (this.J)
                        {
                            this.J = false;
                            reader.OB(-2L, RDB.E);
                            stop = true;
                        }
                        else
                        {
                            this.ReadViewport(reader, length, parent);
                            advance = false;
                        }
                        break;
                    case TRD.YQD.LB:
                        this.CloseFigure(reader, length, parent);
                        break;
                    case TRD.YQD.MB:
                        this.ReadTextBundleIndex(reader, length, parent);
                        break;
                    case TRD.YQD.NB:
                        this.ReadTextColor(reader, length, parent);
                        break;
                    case TRD.YQD.OB:
                        this.ReadCharacterHeight(reader, length, parent);
                        break;
                    case TRD.YQD.PB:
                        this.ReadTextFontIndex(reader, length, parent);
                        break;
                    case TRD.YQD.RB:
                        this.ReadCharacterSpacing(reader, length, parent);
                        break;
                    case TRD.YQD.QB:
                        this.ReadCharacterExpansion(reader, length, parent);
                        break;
                    case TRD.YQD.VB:
                        this.ReadTextMode(reader, length, parent);
                        break;
                    case TRD.YQD.UB:
                        this.ReadTextAlignment(reader, length, parent);
                        break;
                    case TRD.YQD.TB:
                        this.ReadTextPath(reader, length, parent);
                        break;
                    case TRD.YQD.SB:
                        this.ReadCharacterOrientation(reader, length, parent);
                        break;
                    case TRD.YQD.WB:
                    case TRD.YQD.XB:
                    case TRD.YQD.YB:
                        this.ReadText(reader, length, parent, element);
                        break;
                    case TRD.YQD.IC:
                        this.SkipElement(reader, length, parent);
                        break;
                    case TRD.YQD.HC:
                        this.ReadEdgeVisibility(reader, length, parent);
                        break;
                    case TRD.YQD.FC:
                        this.ReadEdgeWidth(reader, length, parent);
                        break;
                    case TRD.YQD.DC:
                        this.ReadEdgeBundleIndex(reader, length, parent);
                        break;
                    case TRD.YQD.EC:
                        this.ReadEdgeType(reader, length, parent);
                        break;
                    case TRD.YQD.GC:
                        this.ReadEdgeColor(reader, length, parent);
                        break;
                    case TRD.YQD.ZB:
                        this.ReadFillBundleIndex(reader, length, parent);
                        break;
                    case TRD.YQD.AC:
                        this.ReadInteriorStyle(reader, length, parent);
                        break;
                    case TRD.YQD.BC:
                        this.ReadFillColor(reader, length, parent);
                        break;
                    case TRD.YQD.CC:
                        this.ReadHatchIndex(reader, length, parent);
                        break;
                    case TRD.YQD.OC:
                        this.ReadPolygon(reader, length, parent);
                        break;
                    case TRD.YQD.PC:
                        this.ReadPolygonSet(reader, length, parent);
                        break;
                    case TRD.YQD.RC:
                        this.ReadRectangle(reader, length, parent);
                        break;
                    case TRD.YQD.SC:
                        this.ReadCircle(reader, length, parent);
                        break;
                    case TRD.YQD.TC:
                    case TRD.YQD.UC:
                        this.ReadThreePointArc(reader, length, parent, element);
                        break;
                    case TRD.YQD.VC:
                    case TRD.YQD.WC:
                    case TRD.YQD.AD:
                        this.ReadCenterArc(reader, length, parent, element);
                        break;
                    case TRD.YQD.XC:
                        this.ReadEllipse(reader, length, parent);
                        break;
                    case TRD.YQD.YC:
                    case TRD.YQD.ZC:
                        this.ReadEllipticalArc(reader, length, parent, element);
                        break;
                    case TRD.YQD.JC:
                        this.ReadMarkerBundleIndex(reader, length, parent);
                        break;
                    case TRD.YQD.KC:
                        this.ReadMarkerType(reader, length, parent);
                        break;
                    case TRD.YQD.LC:
                        this.ReadMarkerSize(reader, length, parent);
                        break;
                    case TRD.YQD.MC:
                        this.ReadMarkerColor(reader, length, parent);
                        break;
                    case TRD.YQD.NC:
                        this.ReadPolymarker(reader, length, parent);
                        break;
                    case TRD.YQD.KD:
                        this.ReadCellArray(reader, length, parent);
                        break;
                    case TRD.YQD.ND:
                        this.BeginTileArray(reader, length, parent);
                        break;
                    case TRD.YQD.LD:
                        this.ReadTile(reader, length, parent, element);
                        break;
                    case TRD.YQD.MD:
                        this.ReadTile(reader, length, parent, element);
                        break;
                    case TRD.YQD.OD:
                        this.EndTileArray(reader, length, parent);
                        break;
                    case TRD.YQD.PD:
                        this.ReadSegment(reader, length, parent);
                        advance = false;
                        break;
                    case TRD.YQD.QD:
                        this.ReadSegmentPriority(reader, length, parent);
                        break;
                    case TRD.YQD.SD:
                        this.CopySegment(reader, length, parent);
                        break;
                    case TRD.YQD.WD:
                        this.ReadPolybezier(reader, length, parent);
                        break;
                    case TRD.YQD.UD:
                    case TRD.YQD.VD:
                        this.ReadNurbs(reader, length, parent, element);
                        break;
                    case TRD.YQD.XD:
                        // EndPicture places the stored segments before the loop ends.
                        this.EndPicture(reader, length, parent);
                        reading = false;
                        break;
                    case TRD.YQD.YD:
                    case TRD.YQD.TD:
                        reading = false;
                        break;
                    // Element QC needs no handler; its data is skipped below like that of any
                    // element the switch does not list.
                    case TRD.YQD.QC:
                        break;
                }
                if (stop)
                {
                    break;
                }
                // consumed counts the two header bytes plus the data. Short data is padded to
                // even, so a length of 5 moves 6 bytes past dataStart.
                if (advance)
                {
                    consumed += 2;
                    length += (ushort)((int)length % 2);
                    if ((int)length < 31)
                    {
                        reader.OB((long)(dataStart + (int)length), RDB.D);
                        consumed += (int)length;
                    }
                    else
                    {
                        // Long data is walked again chunk by chunk from dataStart, because the
                        // handler may have stopped anywhere inside it; an odd total gets one pad
                        // byte.
                        ushort chunk;
                        int total = 0;
                        reader.OB((long)dataStart, RDB.D);
                        do
                        {
                            chunk = (ushort)this.ReadInt16(reader);
                            int chunkLength = (int)(chunk & 32767);
                            reader.OB((long)chunkLength, RDB.E);
                            total += chunkLength;
                        }
                        while ((chunk & 32768) != 0);
                        consumed += total;
                        if ((total & 1) != 0)
                        {
                            reader.OB(1L, RDB.E);
                            consumed++;
                        }
                    }
                }
                else
                {
                    // For handlers that moved the stream themselves, consumed grows by how far the
                    // position advanced.
                    consumed += (int)(reader.GB - (long)dataStart);
                }
                if (limit >= 0 && consumed >= limit)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the font list with the names in this element, each a count byte followed by
        /// that many bytes; zero counts add nothing. In long form the length becomes the first
        /// chunk word, as in every handler below that tests for 31.
        /// </summary>
        private void ReadFontList(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            byte[] name = new byte[256];
            if (this.JB != null)
            {
                // Any earlier list is dropped first, so a second font list replaces the first
                // instead of extending it.
                this.JB = null;
                this.KB = 0;
            }
            long start = reader.GB;
            while ((long)length > reader.GB - start)
            {
                int nameLength = (int)reader.LB();
                if (nameLength != 0)
                {
                    reader.MB(name, 0, nameLength);
                    name[nameLength] = 0;
                    this.AddFontName(name);
                }
            }
        }

        /// <summary>
        /// Stores the 16-bit value in CB, which IC initializes to 1; this class reads it nowhere
        /// else.
        /// </summary>
        private void ReadMetafileVersion(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.CB = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// FB decides how colors are read and resolved: 0 means palette indexes and any other value
        /// means direct RGB. Inside a defaults replacement, the default colors are reset to match
        /// the new mode.
        /// </summary>
        private void ReadColorSelectionMode(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.FB = (ushort)this.ReadInt16(reader);
            if (this.K)
            {
                this.ResetColors();
            }
        }

        /// <summary>
        /// Reads three components of O bits regardless of FB. The color is kept only while Y is
        /// false or Z is set, and L is set in every case.
        /// </summary>
        private void ReadBackgroundColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int red = this.ReadInteger(reader, this.O);
            int green = this.ReadInteger(reader, this.O);
            int blue = this.ReadInteger(reader, this.O);
            if (!this.Y || this.Z)
            {
                this.B.m_r = (byte)red;
                this.B.m_g = (byte)green;
                this.B.m_b = (byte)blue;
                this.B.m_a = byte.MaxValue;
            }
            this.L = true;
        }

        /// <summary>
        /// Reads the four extent values, in the order A, B, C, D, into G inside a defaults
        /// replacement or into F otherwise, then recomputes the default sizes.
        /// </summary>
        private void ReadVdcExtent(VDB reader, int length, ref IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.A.A = this.ReadVdc(reader);
                this.G.A.B = this.ReadVdc(reader);
                this.G.A.C = this.ReadVdc(reader);
                this.G.A.D = this.ReadVdc(reader);
                this.UpdateDefaultSizes(true);
                return;
            }
            this.F.A.A = this.ReadVdc(reader);
            this.F.A.B = this.ReadVdc(reader);
            this.F.A.C = this.ReadVdc(reader);
            this.F.A.D = this.ReadVdc(reader);
            // A reversed extent, such as x running from 1000 down to 0, gets a new block passed to
            // XE with -1 for that axis. The block is attached under the old parent and becomes the
            // parent for the rest of this ReadElements call through the ref parameter; F.A keeps
            // the reversed order.
            if (this.F.A.A > this.F.A.C || this.F.A.B > this.F.A.D)
            {
                IntPtr block = IntPtr.Zero;
                IntPtr entityList = IntPtr.Zero;
                JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
                if (this.F.A.A > this.F.A.C)
                {
                    JPD.XE(block, -1f, 1f, 1f, 0);
                }
                if (this.F.A.B > this.F.A.D)
                {
                    JPD.XE(block, 1f, -1f, 1f, 0);
                }
                JPD.GF(parent, ref entityList);
                JPD.CF(entityList, block);
                parent = block;
            }
            // The defaults are recomputed from the current extent and written to both G and F.
            this.UpdateDefaultSizes(false);
        }

        /// <summary>
        /// Stores the 16-bit value in X, which IC sets to 0; this class reads it nowhere else.
        /// </summary>
        private void ReadClipIndicator(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.X = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Builds a 16-bit mask from a dash list and passes it to LC with the type number and
        /// repeat length. Up to 16 dash values are read, and a 0 counts as 1. Each dash takes a
        /// share of the 16 bits in proportion to its value, at least one bit, starting from the top
        /// bit; even-indexed dashes set their bits and odd-indexed ones leave them clear.
        /// </summary>
        private void ReadLineTypeDefinition(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            // The continuation bit is cleared, so only the first chunk's byte count bounds the
            // dash list.
            length &= -32769;
            long start = reader.GB;
            int lineType = this.ReadInteger(reader, this.Q);
            float dashLength = this.ReadVdc(reader);
            int[] dashes = new int[16];
            int count = 0;
            int total = 0;
            while (reader.GB - start < (long)length && count < 16)
            {
                int dash = this.ReadInteger(reader, this.N);
                if (dash == 0)
                {
                    dash = 1;
                }
                total += dash;
                dashes[count] = dash;
                count++;
            }
            // Dashes 3 and 1 total 4, giving a scale of 4, so 12 set bits then 4 clear bits make
            // 0xFFF0. Once bit has shifted out, further positions add nothing, so the mask holds
            // at most 16 positions. With no dashes the mask stays 0.
            float scale = 16f / (float)total;
            ushort pattern = 0;
            ushort bit = 32768;
            for (int i = 0; i < count; i++)
            {
                int bitCount = (int)((float)dashes[i] * scale);
                if (bitCount == 0)
                {
                    bitCount = 1;
                }
                for (int j = 0; j < bitCount; j++)
                {
                    if ((i & 1) == 0)
                    {
                        pattern |= bit;
                    }
                    bit >>= 1;
                }
            }
            this.LC(lineType, dashLength, pattern);
        }

        /// <summary>
        /// Edge width mode V is used by ApplyEdgeAttributes through ScaleWidth and by
        /// UpdateDefaultSizes. The defaults are not recomputed here, so a change reaches them only
        /// when UpdateDefaultSizes next runs.
        /// </summary>
        private void ReadEdgeWidthMode(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.V = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Line width mode U is used through ScaleWidth for polylines, open arcs and curves, and by
        /// UpdateDefaultSizes.
        /// </summary>
        private void ReadLineWidthMode(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.U = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Marker size mode W scales marker sizes in CreateMarkerSymbol and is used by
        /// UpdateDefaultSizes.
        /// </summary>
        private void ReadMarkerSizeMode(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.W = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Stores a line bundle entry at an index read with Q bits: type, width and color, in that
        /// order. Negative indexes are ignored. The array grows to index+1 and keeps earlier
        /// entries, and the count LB.B becomes index+1, the bound that ReadPolyline checks before
        /// using an entry.
        /// </summary>
        private void ReadLineBundle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = this.ReadInteger(reader, this.Q);
            if (index < 0)
            {
                return;
            }
            if (this.LB.A == null || this.LB.A.Length <= index)
            {
                TRD.BRD[] array = new TRD.BRD[index + 1];
                if (this.LB.A != null)
                {
                    Array.Copy(this.LB.A, 0, array, 0, this.LB.A.Length);
                }
                this.LB.A = array;
            }
            this.LB.A[index].B = this.ReadInteger(reader, this.Q);
            this.LB.A[index].A = this.ReadVdc(reader);
            this.ReadColor(reader, ref this.LB.A[index].C);
            this.LB.B = index + 1;
        }

        /// <summary>
        /// Uses the same layout as line bundles, written to LB.C with the count LB.D that
        /// CreateMarkerSymbol checks; entries hold type, size and color.
        /// </summary>
        private void ReadMarkerBundle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = this.ReadInteger(reader, this.Q);
            if (index < 0)
            {
                return;
            }
            if (this.LB.C == null || this.LB.C.Length <= index)
            {
                TRD.CRD[] array = new TRD.CRD[index + 1];
                if (this.LB.C != null)
                {
                    Array.Copy(this.LB.C, 0, array, 0, this.LB.C.Length);
                }
                this.LB.C = array;
            }
            this.LB.C[index].B = this.ReadInteger(reader, this.Q);
            this.LB.C[index].A = this.ReadVdc(reader);
            this.ReadColor(reader, ref this.LB.C[index].C);
            this.LB.D = index + 1;
        }

        /// <summary>
        /// Text bundle entries in LB.I hold a font number (Q bits), a 16-bit value, two reals of
        /// precision M and a color. ReadText uses font number A, real C as the expansion and color
        /// E, provided the index is below LB.J.
        /// </summary>
        private void ReadTextBundle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = this.ReadInteger(reader, this.Q);
            if (index < 0)
            {
                return;
            }
            if (this.LB.I == null || this.LB.I.Length <= index)
            {
                TRD.FRD[] array = new TRD.FRD[index + 1];
                if (this.LB.I != null)
                {
                    Array.Copy(this.LB.I, 0, array, 0, this.LB.I.Length);
                }
                this.LB.I = array;
            }
            this.LB.I[index].A = this.ReadInteger(reader, this.Q);
            this.LB.I[index].B = this.ReadInt16(reader);
            this.LB.I[index].D = this.ReadReal(reader, this.M);
            this.LB.I[index].C = this.ReadReal(reader, this.M);
            this.ReadColor(reader, ref this.LB.I[index].E);
            this.LB.J = index + 1;
        }

        /// <summary>
        /// Fill bundle entries in LB.E hold a 16-bit interior style, a color and two indexes of Q
        /// bits. ApplyFillAttributes takes style A, color B and hatch C when the index is below
        /// LB.F.
        /// </summary>
        private void ReadFillBundle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = this.ReadInteger(reader, this.Q);
            if (index < 0)
            {
                return;
            }
            if (this.LB.E == null || this.LB.E.Length <= index)
            {
                TRD.DRD[] array = new TRD.DRD[index + 1];
                if (this.LB.E != null)
                {
                    Array.Copy(this.LB.E, 0, array, 0, this.LB.E.Length);
                }
                this.LB.E = array;
            }
            this.LB.E[index].A = this.ReadInt16(reader);
            this.ReadColor(reader, ref this.LB.E[index].B);
            this.LB.E[index].C = this.ReadInteger(reader, this.Q);
            this.LB.E[index].D = this.ReadInteger(reader, this.Q);
            this.LB.F = index + 1;
        }

        /// <summary>
        /// Edge bundle entries in LB.G hold type, width and color in the same order as line
        /// bundles; ApplyEdgeAttributes reads them.
        /// </summary>
        private void ReadEdgeBundle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = this.ReadInteger(reader, this.Q);
            if (index < 0)
            {
                return;
            }
            if (this.LB.G == null || this.LB.G.Length <= index)
            {
                TRD.ERD[] array = new TRD.ERD[index + 1];
                if (this.LB.G != null)
                {
                    Array.Copy(this.LB.G, 0, array, 0, this.LB.G.Length);
                }
                this.LB.G = array;
            }
            this.LB.G[index].B = this.ReadInteger(reader, this.Q);
            this.LB.G[index].A = this.ReadVdc(reader);
            this.ReadColor(reader, ref this.LB.G[index].C);
        }

        /// <summary>
        /// Maps the precision triple to the selector M used by ReadReal. Form 0 with 9 and 23 gives
        /// 0, and with 12 and 52 gives 1; any other form with 16 and 16 gives 2, and with 32 and 32
        /// gives 3. Other combinations leave M unchanged, so later reals keep the previous
        /// encoding.
        /// </summary>
        private void ReadRealPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ushort form = (ushort)this.ReadInt16(reader);
            int exponentBits = (int)((ushort)this.ReadInt16(reader));
            int fractionBits = (int)((ushort)this.ReadInt16(reader));
            if (form == 0)
            {
                if (exponentBits == 9 && fractionBits == 23)
                {
                    this.M = 0;
                    return;
                }
                if (exponentBits == 12 && fractionBits == 52)
                {
                    this.M = 1;
                    return;
                }
            }
            else
            {
                if (exponentBits == 16 && fractionBits == 16)
                {
                    this.M = 2;
                    return;
                }
                if (exponentBits == 32 && fractionBits == 32)
                {
                    this.M = 3;
                }
            }
        }

        /// <summary>
        /// Sets P, the bit width of color indexes read by ReadColor, ReadMaximumColorIndex and
        /// ReadColorTable; the width itself is read with N bits.
        /// </summary>
        private void ReadColorIndexPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.P = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Sets Q, the bit width used for bundle numbers, line, edge and marker types, hatch
        /// indexes, curve continuity and segment priorities.
        /// </summary>
        private void ReadIndexPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.Q = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Sets S, the bit width of integer VDC values, which applies to every coordinate read
        /// after this element.
        /// </summary>
        private void ReadVdcIntegerPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.S = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Uses the same mapping as ReadRealPrecision but sets T. ReadVdc uses T for real VDC, and
        /// BeginTileArray uses it for its two scale factors.
        /// </summary>
        private void ReadVdcRealPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ushort form = (ushort)this.ReadInt16(reader);
            int exponentBits = (int)((ushort)this.ReadInt16(reader));
            int fractionBits = (int)((ushort)this.ReadInt16(reader));
            if (form == 0)
            {
                if (exponentBits == 9 && fractionBits == 23)
                {
                    this.T = 0;
                    return;
                }
                if (exponentBits == 12 && fractionBits == 52)
                {
                    this.T = 1;
                    return;
                }
            }
            else
            {
                if (exponentBits == 16 && fractionBits == 16)
                {
                    this.T = 2;
                    return;
                }
                if (exponentBits == 32 && fractionBits == 32)
                {
                    this.T = 3;
                }
            }
        }

        /// <summary>
        /// Adds one color to CC or removes it; the 16-bit mode comes first, then the color in the
        /// current selection mode. Mode 0 removes a matching entry if there is one. Any other mode
        /// adds the color only when RC finds no match.
        /// </summary>
        private void ReadTransparentColor(VDB reader, int length, IntPtr parent)
        {
            TRD.IRD color = default(TRD.IRD);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ushort mode = (ushort)this.ReadInt16(reader);
            this.ReadColor(reader, ref color);
            int index = this.RC(this.FB, ref color);
            if (mode == 0)
            {
                if (index >= 0)
                {
                    this.CC.RemoveAt(index);
                    return;
                }
            }
            else if (index < 0)
            {
                this.CC.Add(color);
                return;
            }
        }

        /// <summary>
        /// Sets O, the bit width of each direct color component, including background and
        /// color-table components.
        /// </summary>
        private void ReadColorPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.O = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Grows the palette BB when the new maximum index exceeds EB; a smaller or equal value is
        /// ignored, so the palette never shrinks. Entries 0–EB are kept, indexes up to 255 are
        /// filled three bytes each from TRD.UB starting at (EB+1)·3, and higher indexes are zeroed.
        /// With EB 63 and a maximum of 300, 64 entries are copied, entries 64–255 come from UB
        /// starting at byte 192, entries 256–300 are cleared, and EB ends at 300.
        /// </summary>
        private void ReadMaximumColorIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int maximum = this.ReadInteger(reader, this.P);
            if (maximum > this.EB)
            {
                ImGearRGBQuad[] palette = new ImGearRGBQuad[maximum + 1];
                // The copy needs BB to hold at least EB+1 entries.
                Array.Copy(this.BB, 0, palette, 0, this.EB + 1);
                if (this.EB < 255)
                {
                    int last = (maximum < 255) ? maximum : 255;
                    int source = (this.EB + 1) * 3;
                    for (int index = this.EB + 1; index <= last; index++)
                    {
                        palette[index].Red = TRD.UB[source++];
                        palette[index].Green = TRD.UB[source++];
                        palette[index].Blue = TRD.UB[source++];
                    }
                    this.EB = last;
                }
                if (this.EB < maximum)
                {
                    Array.Clear(palette, this.EB + 1, maximum - this.EB);
                }
                this.BB = palette;
                this.EB = maximum;
            }
        }

        /// <summary>
        /// Changing the VDC type also resets the default extent and default sizes, replacing any
        /// default extent set earlier.
        /// </summary>
        private void ReadVdcType(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.R = (ushort)this.ReadInt16(reader);
            this.ResetVdcExtent();
        }

        /// <summary>
        /// The new N is read with the old N, so the new width applies only to later values.
        /// </summary>
        private void ReadIntegerPrecision(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.N = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Stores the color model in DB; ResetColors and ReadColorTable act only when it is 1.
        /// Inside a defaults replacement the colors are reset for the new model.
        /// </summary>
        private void ReadColorModel(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.DB = (ushort)this.ReadInt16(reader);
            if (this.K)
            {
                this.ResetColors();
            }
        }

        /// <summary>
        /// Reads the nested elements in this element's data with K set, so their attribute handlers
        /// write into G. The byte count limits the nested loop, and the outer loop afterwards moves
        /// to the end of the data by its own length.
        /// </summary>
        private void ReadDefaultsReplacement(VDB reader, int length, IntPtr parent)
        {
            this.K = true;
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.ReadElements(reader, parent, length);
            this.K = false;
        }

        /// <summary>
        /// Skips forward to picture number MB, counting from 0. F is reset from G, Y is set, and
        /// the stream steps back two bytes so the header that triggered the call is scanned as
        /// well. On the MB-th header 96 the scan stops just past its data and returns true; a
        /// header of 0 returns false, which ends ReadElements. With MB 1, the first 96 raises the
        /// counter to 1 and the scan stops after the second.
        /// </summary>
        private bool SeekPicture(VDB reader, int length, IntPtr parent)
        {
            this.F = this.G;
            reader.OB(-2L, RDB.E);
            int picture = 0;
            this.Y = true;
            for (; ; )
            {
                ushort elementLength = 0;
                ushort element = this.ReadElementHeader(reader, ref elementLength);
                long dataStart = reader.GB;
                if (element == 0)
                {
                    return false;
                }
                elementLength += (ushort)((int)elementLength % 2);
                if (elementLength < 31)
                {
                    reader.OB(dataStart + (long)((ulong)elementLength), RDB.D);
                }
                else
                {
                    reader.OB(dataStart, RDB.D);
                    int total = 0;
                    ushort chunk;
                    do
                    {
                        chunk = (ushort)this.ReadInt16(reader);
                        int chunkLength = (int)(chunk & 32767);
                        reader.OB((long)chunkLength, RDB.E);
                        total += chunkLength;
                    }
                    while ((chunk & 32768) != 0);
                    if ((total & 1) != 0)
                    {
                        reader.OB(1L, RDB.E);
                    }
                }
                if (element == 96)
                {
                    if (picture == this.MB)
                    {
                        break;
                    }
                    picture++;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one 16-bit value and discards it, and the outer loop skips the rest; parent is
        /// passed by reference but left unchanged.
        /// </summary>
        private void ReadIgnoredValue(VDB reader, int length, ref IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            this.ReadInt16(reader);
        }

        /// <summary>
        /// Appends a FIGURE entity with the current fill and edge attributes to parent and keeps it
        /// in NB. While NB is set, polylines, polygons, shapes, arcs and curves go into the
        /// figure's list obtained through UJ instead of parent.
        /// </summary>
        private void BeginFigure(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            JPD.HN(this.A, ImGearVectEntities.FIGURE, "", ref figure);
            this.ApplyFillAttributes(figure);
            this.ApplyEdgeAttributes(figure);
            JPD.GF(parent, ref entityList);
            JPD.CF(entityList, figure);
            this.NB = figure;
        }

        /// <summary>
        /// Clearing NB sends later geometry back to the parent list.
        /// </summary>
        private void EndFigure(VDB reader, int length, IntPtr parent)
        {
            this.NB = IntPtr.Zero;
        }

        /// <summary>
        /// Writes palette entries from a start index followed by RGB triples, and does nothing
        /// unless the color model DB is 1. The start index (P bits) is read once, then triples of O
        /// bits follow until the chunk's byte count is used; the next chunk word is read while the
        /// continuation bit is set. With P and O of 8 and a short length of 7, the index and two
        /// triples set entries index and index+1.
        /// </summary>
        private void ReadColorTable(VDB reader, int length, IntPtr parent)
        {
            if (this.DB != 1)
            {
                return;
            }
            int chunk;
            int chunkLength;
            long start;
            int index = -1;
            do
            {
                if (length >= 31)
                {
                    chunk = (int)((ushort)this.ReadInt16(reader));
                }
                else
                {
                    chunk = length;
                }
                chunkLength = chunk & 32767;
                start = reader.GB;
                if (index == -1)
                {
                    index = this.ReadInteger(reader, this.P);
                }
                while (reader.GB - start < (long)chunkLength)
                {
                    // An index outside 0–EB or beyond the end of BB ends the element at once, and
                    // the outer loop skips whatever remains.
                    if (index < 0 || index > this.EB || index >= this.BB.Length)
                    {
                        return;
                    }
                    int red = this.ReadInteger(reader, this.O);
                    int green = this.ReadInteger(reader, this.O);
                    int blue = this.ReadInteger(reader, this.O);
                    this.BB[index].Red = (byte)red;
                    this.BB[index].Green = (byte)green;
                    this.BB[index].Blue = (byte)blue;
                    index++;
                }
            }
            while ((chunk & 32768) != 0);
            // AB records that a table was read, which lets VC choose the color page space.
            if (index != -1)
            {
                this.AB = true;
            }
        }

        /// <summary>
        /// Reads 16-bit pairs of flag number and value until the byte count is used; numbers of 18
        /// and above are ignored. This class reads flags 0–2 for lines, 3–5 for markers, 6, 8 and
        /// 10 for text, 11–13 for fills and 15–17 for edges. A nonzero value sends that attribute
        /// to its bundle.
        /// </summary>
        private void ReadAspectSourceFlags(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            long start = reader.GB;
            while (reader.GB - start < (long)length)
            {
                ushort flag = (ushort)this.ReadInt16(reader);
                ushort flagValue = (ushort)this.ReadInt16(reader);
                if (flag < 18)
                {
                    this.OB[(int)flag] = flagValue;
                }
            }
        }

        /// <summary>
        /// Attribute handlers like this one write G inside a defaults replacement (K) and F
        /// otherwise, returning early in the first case so only one copy changes. ReadPolyline uses
        /// this width when aspect flag 1 is 0.
        /// </summary>
        private void ReadLineWidth(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.B.B = this.ReadVdc(reader);
                return;
            }
            this.F.B.B = this.ReadVdc(reader);
        }

        /// <summary>
        /// Line bundle index, checked against LB.B before a bundle entry is used.
        /// </summary>
        private void ReadLineBundleIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.B.A = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.B.A = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Line type, used directly by arcs and curves, and by polylines when aspect flag 0 is 0;
        /// negative values select an IB entry in ApplyLineStyle.
        /// </summary>
        private void ReadLineType(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.B.C = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.B.C = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Line color, read in the current selection mode FB.
        /// </summary>
        private void ReadLineColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.ReadColor(reader, ref this.G.B.D);
                return;
            }
            this.ReadColor(reader, ref this.F.B.D);
        }

        /// <summary>
        /// Reads a point list into a POLYLINE added to the open figure NB, or to parent when no
        /// figure is open. When disjoint is true, each odd-numbered point is passed to EQ with -1,
        /// so points 0–1 and 2–3 of four points form separate pairs.
        /// </summary>
        private void ReadPolyline(VDB reader, int length, IntPtr parent, bool disjoint)
        {
            IntPtr figure = this.NB;
            IntPtr polyline = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            vertex.m_flags = 0U;
            vertex.m_point.m_z = 0f;
            JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref polyline);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, polyline);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int pointIndex = 0;
            int pointSize = this.KC();
            float x = 0f;
            float y = 0f;
            int consumed = 0;
            int vertexIndex = 0;
            JPD.PF(polyline, ref vertexList);
            // Points are read until ReadPoint reports the data exhausted; passing length as the
            // chunk word lets the list span several chunks.
            while (this.ReadPoint(reader, pointSize, ref length, ref consumed, ref x, ref y))
            {
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = y;
                JPD.CQ(vertexList, ref vertexIndex);
                JPD.BQ(vertexList, vertexIndex, ref vertex);
                if (disjoint && (pointIndex & 1) != 0)
                {
                    JPD.EQ(vertexList, vertexIndex, -1);
                }
                pointIndex++;
            }
            // Aspect flags 0, 1 and 2 take type, color and width from line bundle LB.A when F.B.A
            // lies in [0, LB.B); otherwise the individual F.B values apply.
            bool hasBundle = this.F.B.A >= 0 && this.LB.B > this.F.B.A;
            int lineType = this.OB[0] != 0 ? (hasBundle ? this.LB.A[this.F.B.A].B : this.F.B.A) : this.F.B.C;
            ImGearVectorColorEx color = this.OB[2] != 0 ? (hasBundle ? this.ToColorEx(ref this.LB.A[this.F.B.A].C) : this.ToColorEx(ref this.G.B.D)) : this.ToColorEx(ref this.F.B.D);
            float width = this.OB[1] != 0 ? (hasBundle ? this.LB.A[this.F.B.A].A : this.G.B.B) : this.F.B.B;
            // Inside a figure, the edge attributes are applied instead of the resolved line
            // attributes.
            if (figure != IntPtr.Zero)
            {
                this.ApplyEdgeAttributes(polyline);
                return;
            }
            this.ApplyLineStyle(polyline, this.ScaleWidth(this.U, width), lineType);
            JPD.YO(polyline, ref color);
        }

        /// <summary>
        /// Acts only inside an open figure, where it appends a CONNECTION entity carrying the edge
        /// attributes.
        /// </summary>
        private void AddFigureConnection(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr connection = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            if (figure != IntPtr.Zero)
            {
                JPD.HN(this.A, ImGearVectEntities.CONNECTION, "", ref connection);
                JPD.UJ(figure, ref entityList);
                JPD.CF(entityList, connection);
                this.ApplyEdgeAttributes(connection);
            }
        }

        /// <summary>
        /// Adds a VIEWPORT with its own BLOCK to parent and reads the following elements into that
        /// block. If either side of the two corner points is shorter than 1e-6 (its square below
        /// 1e-12), the current extent F.A is used instead, so corners (10,10) and (10,50) give the
        /// whole extent. The same two corners go to KQ and MQ and again to OQ and QQ.
        /// </summary>
        private void ReadViewport(VDB reader, int length, IntPtr parent)
        {
            IntPtr viewport = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr block = IntPtr.Zero;
            ImGearVectorPoint3D corner1;
            ImGearVectorPoint3D corner2;
            corner1.m_z = (corner2.m_z = 0f);
            JPD.HN(this.A, ImGearVectEntities.VIEWPORT, "", ref viewport);
            JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
            JPD.VK(viewport, block);
            JPD.GF(parent, ref entityList);
            JPD.CF(entityList, viewport);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            corner1.m_x = this.ReadVdc(reader);
            corner1.m_y = this.ReadVdc(reader);
            corner2.m_x = this.ReadVdc(reader);
            corner2.m_y = this.ReadVdc(reader);
            if ((double)((corner2.m_x - corner1.m_x) * (corner2.m_x - corner1.m_x)) < 1E-12 || (double)((corner2.m_y - corner1.m_y) * (corner2.m_y - corner1.m_y)) < 1E-12)
            {
                corner1.m_x = this.F.A.A;
                corner1.m_y = this.F.A.B;
                corner2.m_x = this.F.A.C;
                corner2.m_y = this.F.A.D;
            }
            JPD.KQ(viewport, ref corner1);
            JPD.MQ(viewport, ref corner2);
            JPD.OQ(viewport, ref corner1);
            JPD.QQ(viewport, ref corner2);
            // J makes the nested ReadElements return at the next element of this kind, which is
            // then handled at the outer level.
            this.J = true;
            this.ReadElements(reader, block, -1);
        }

        /// <summary>
        /// Passes the index that VJ reports for the open figure to WJ, the same pair the
        /// closed-shape handlers run after each shape; nothing happens without an open figure.
        /// </summary>
        private void CloseFigure(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            int index = 0;
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
            }
        }

        /// <summary>
        /// Text bundle index, read with N bits. ReadText uses it to pick a bundle entry and, when
        /// flag 6 is set and no bundle exists, as the font number.
        /// </summary>
        private void ReadTextBundleIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.B = this.ReadInteger(reader, this.N);
                return;
            }
            this.F.D.B = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Text color, used when aspect flag 10 is 0.
        /// </summary>
        private void ReadTextColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.ReadColor(reader, ref this.G.D.C);
                return;
            }
            this.ReadColor(reader, ref this.F.D.C);
        }

        /// <summary>
        /// Character height, which ReadText uses for the item height and, multiplied by the
        /// expansion and JC, for its width.
        /// </summary>
        private void ReadCharacterHeight(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.D = this.ReadVdc(reader);
                return;
            }
            this.F.D.D = this.ReadVdc(reader);
        }

        /// <summary>
        /// Font number counted from 1; ReadText subtracts 1 to index JB.
        /// </summary>
        private void ReadTextFontIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.E = this.ReadInteger(reader, this.N);
                return;
            }
            this.F.D.E = this.ReadInteger(reader, this.N);
        }

        /// <summary>
        /// Character spacing, a real of precision M passed to WG for each text item.
        /// </summary>
        private void ReadCharacterSpacing(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.O = this.ReadReal(reader, this.M);
                return;
            }
            this.F.D.O = this.ReadReal(reader, this.M);
        }

        /// <summary>
        /// Character expansion; ReadText replaces values below 1e-6 with 1.
        /// </summary>
        private void ReadCharacterExpansion(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.A = this.ReadReal(reader, this.M);
                return;
            }
            this.F.D.A = this.ReadReal(reader, this.M);
        }

        /// <summary>
        /// A 16-bit value that ReadText uses as the shift for alignment flag 512 on element 16544.
        /// </summary>
        private void ReadTextMode(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.N = this.ReadInt16(reader);
                return;
            }
            this.F.D.N = this.ReadInt16(reader);
        }

        /// <summary>
        /// Horizontal and vertical alignment codes, plus two reals used as continuous offsets when
        /// the codes are 4 and 6.
        /// </summary>
        private void ReadTextAlignment(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.J = (ushort)this.ReadInt16(reader);
                this.G.D.K = (ushort)this.ReadInt16(reader);
                this.G.D.L = this.ReadReal(reader, this.M);
                this.G.D.M = this.ReadReal(reader, this.M);
                return;
            }
            this.F.D.J = (ushort)this.ReadInt16(reader);
            this.F.D.K = (ushort)this.ReadInt16(reader);
            this.F.D.L = this.ReadReal(reader, this.M);
            this.F.D.M = this.ReadReal(reader, this.M);
        }

        /// <summary>
        /// Text path 0–3, which ReadText turns into a rotation and uses to resolve the alignment
        /// codes of 0.
        /// </summary>
        private void ReadTextPath(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.P = (ushort)this.ReadInt16(reader);
                return;
            }
            this.F.D.P = (ushort)this.ReadInt16(reader);
        }

        private void ReadCharacterOrientation(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.D.F = this.ReadVdc(reader);
                this.G.D.G = this.ReadVdc(reader);
                this.G.D.H = this.ReadVdc(reader);
                this.G.D.I = this.ReadVdc(reader);
                return;
            }
            this.F.D.F = this.ReadVdc(reader);
            this.F.D.G = this.ReadVdc(reader);
            this.F.D.H = this.ReadVdc(reader);
            this.F.D.I = this.ReadVdc(reader);
        }

        /// <summary>
        /// Builds a TEXT entity, or extends the one kept in PB, with a string, font, color and size
        /// resolved from the text attributes and bundles.
        /// </summary>
        private void ReadText(VDB reader, int length, IntPtr parent, ushort element)
        {
            byte[] text = new byte[256];
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            // The bundle applies only when F.D.B lies in [0, LB.J).
            bool hasBundle = this.F.D.B >= 0 && this.LB.J > this.F.D.B;
            float orientation = (float)Math.Atan2((double)this.F.D.I, (double)this.F.D.H);
            int fontIndex;
            // Font numbers start at 1, so a bundle font of 2 picks JB[1]. With flag 6 set and no
            // bundle, the bundle index itself serves as the font number while it is at most KB;
            // otherwise the default G.D.E is used.
            if (this.OB[6] != 0)
            {
                if (hasBundle)
                {
                    fontIndex = this.LB.I[this.F.D.B].A - 1;
                }
                else if (this.F.D.B <= this.KB)
                {
                    fontIndex = this.F.D.B - 1;
                }
                else
                {
                    fontIndex = this.G.D.E - 1;
                }
            }
            else
            {
                fontIndex = this.F.D.E - 1;
            }
            ImGearVectorColorEx color = (this.OB[10] != 0) ? (hasBundle ? this.ToColorEx(ref this.LB.I[this.F.D.B].E) : this.ToColorEx(ref this.G.D.C)) : this.ToColorEx(ref this.F.D.C);
            // The expansion comes from the bundle only when both flag 8 and a bundle exist; values
            // below 1e-6 become 1.
            float expansion = (this.OB[8] != 0 & hasBundle) ? this.LB.I[this.F.D.B].C : this.F.D.A;
            if ((double)expansion < 1E-06)
            {
                expansion = 1f;
            }
            float rotation = 0f;
            // Path 0 keeps a rotation of 0, path 1 turns by π, path 2 by π/2 and path 3 by -π/2.
            switch (this.F.D.P)
            {
                case 0:
                    rotation = 0f;
                    break;
                case 1:
                    rotation = 3.14159274f;
                    break;
                case 2:
                    rotation = 1.57079637f;
                    break;
                case 3:
                    rotation = -1.57079637f;
                    break;
            }
            int alignment = 0;
            float alignX = 0f;
            float alignY = 0f;
            float extentX = 0f;
            float extentY = 0f;
            float positionX = 0f;
            float positionY = 0f;
            // Elements 16512 (class 4, id 4) and 16544 (class 4, id 5) carry alignment and a
            // position; 16576 (class 4, id 6) carries only the flag and the string.
            if (element == 16512 || element == 16544)
            {
                // Horizontal code 0 depends on the path: 0 gives flag 1, 1 gives 4, and 2 and 3
                // give 2. Codes 1–3 give 1, 2 and 4 directly, and code 4 gives 128 with alignX
                // taken from the continuous offset.
                switch (this.F.D.J)
                {
                    case 0:
                        switch (this.F.D.P)
                        {
                            case 0:
                                alignment |= 1;
                                break;
                            case 1:
                                alignment |= 4;
                                break;
                            case 2:
                            case 3:
                                alignment |= 2;
                                break;
                        }
                        break;
                    case 1:
                        alignment |= 1;
                        break;
                    case 2:
                        alignment |= 2;
                        break;
                    case 3:
                        alignment |= 4;
                        break;
                    case 4:
                        alignment |= 128;
                        alignX = this.F.D.L;
                        break;
                }
                // Vertical code 0 gives 64 for paths 0–2 and 8 for path 3. Codes 1 and 2 give 8, 3
                // gives 16, 4 gives 64, 5 gives 32, and 6 gives 256 with alignY taken from the
                // continuous offset.
                switch (this.F.D.K)
                {
                    case 0:
                        switch (this.F.D.P)
                        {
                            case 0:
                            case 1:
                            case 2:
                                alignment |= 64;
                                break;
                            case 3:
                                alignment |= 8;
                                break;
                        }
                        break;
                    case 1:
                    case 2:
                        alignment |= 8;
                        break;
                    case 3:
                        alignment |= 16;
                        break;
                    case 4:
                        alignment |= 64;
                        break;
                    case 5:
                        alignment |= 32;
                        break;
                    case 6:
                        alignment |= 256;
                        alignY = this.F.D.M;
                        break;
                }
                // Element 16544 reads its extent before the position and adds flag 512 shifted by
                // the text mode F.D.N.
                if (element == 16544)
                {
                    extentX = this.ReadVdc(reader);
                    extentY = this.ReadVdc(reader);
                    alignment |= 512 << this.F.D.N;
                }
                positionX = this.ReadVdc(reader);
                positionY = this.ReadVdc(reader);
            }
            // A zero flag means more text follows, so the new entity is kept in PB for later 16576
            // elements.
            short finalFlag = this.ReadInt16(reader);
            int textLength = (int)reader.LB();
            reader.MB(text, 0, textLength);
            text[textLength] = 0;
            IntPtr textEntity = IntPtr.Zero;
            IntPtr textItem = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            ImGearVectorPoint3D point;
            point.m_z = 0f;
            JPD.GF(parent, ref entityList);
            if (element != 16576)
            {
                float cos = (float)Math.Cos((double)rotation);
                float sin = (float)Math.Sin((double)rotation);
                JPD.HN(this.A, ImGearVectEntities.TEXT, "", ref textEntity);
                JPD.DH(textEntity, 0, ref textItem);
                JPD.MH(textEntity, rotation);
                point.m_x = positionX;
                point.m_y = positionY;
                JPD.WE(textEntity, point.m_x, point.m_y, point.m_z, 0);
                JPD.IH(textEntity, alignment);
                ImGearVectorPoint2D offset;
                offset.m_x = alignX;
                offset.m_y = alignY;
                JPD.SQ(textEntity, ref offset);
                // The extent is turned by -rotation into the text's own frame and made positive;
                // for path 2 an extent of (10, 4) becomes (4, 10).
                float previousX = extentX;
                extentX = previousX * cos + extentY * sin;
                extentY = -previousX * sin + extentY * cos;
                if (extentX < 0f)
                {
                    extentX = -extentX;
                }
                if (extentY < 0f)
                {
                    extentY = -extentY;
                }
                offset.m_x = extentX;
                offset.m_y = extentY;
                JPD.UQ(textEntity, ref offset);
                if (finalFlag == 0)
                {
                    this.PB = textEntity;
                }
                // YE receives the base-vector angle only when MC(orientation) is false.
                if (!this.MC(orientation))
                {
                    JPD.YE(textEntity, orientation, 0f, 0f, 1f, -1);
                }
                JPD.CF(entityList, textEntity);
            }
            else
            {
                // A follow-up string with no kept entity is dropped. Otherwise EH appends a new
                // item to the kept entity.
                if (this.PB == IntPtr.Zero)
                {
                    return;
                }
                textEntity = this.PB;
                JPD.EH(textEntity, -1, ref textItem);
            }
            int weight = 400;
            IntPtr font = IntPtr.Zero;
            string fontName;
            // A font number within KB uses the font name uppercased, with weight 700 when it
            // contains ISD.B(38883) and 400 otherwise. An out-of-range number uses the name
            // ISD.B(20435) at weight 400.
            if (fontIndex >= 0 && fontIndex < this.KB)
            {
                fontName = this.JB[fontIndex].ToUpper();
                if (fontName.IndexOf(ISD.B(38883)) > -1)
                {
                    weight = 700;
                }
                else
                {
                    weight = 400;
                }
            }
            else
            {
                fontName = ISD.B(20435);
            }
            JPD.YN(this.A, fontName, weight, 0, 0, ref font);
            JPD.MG(textItem, font);
            // The item angle adds the angle of the up vector, atan2 of F.D.F over F.D.G, to the
            // base angle; an up vector of (0, 1) adds 0.
            JPD.UG(textItem, (float)Math.Atan2((double)this.F.D.F, (double)this.F.D.G) + orientation);
            JPD.YG(textItem, color);
            JPD.QG(textItem, this.F.D.D);
            // The item width is height × expansion × JC(fontName, weight).
            JPD.OG(textItem, this.F.D.D * expansion * this.JC(fontName, weight));
            JPD.WG(textItem, this.F.D.O);
            JPD.KG(textItem, text);
            // A nonzero flag ends the string, so PB is released.
            if (finalFlag != 0)
            {
                this.PB = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Consumes only the chunk word of long-form data; the outer loop skips the rest, so the
        /// element has no effect.
        /// </summary>
        private void SkipElement(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
        }

        /// <summary>
        /// Edge visibility, which ApplyEdgeAttributes requires to be nonzero before it applies
        /// anything.
        /// </summary>
        private void ReadEdgeVisibility(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.F = (ushort)this.ReadInt16(reader);
                return;
            }
            this.F.C.F = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Edge width, used when aspect flag 16 is 0.
        /// </summary>
        private void ReadEdgeWidth(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.G = this.ReadVdc(reader);
                return;
            }
            this.F.C.G = this.ReadVdc(reader);
        }

        /// <summary>
        /// Edge bundle index, compared with LB.H in ApplyEdgeAttributes.
        /// </summary>
        private void ReadEdgeBundleIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.B = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.C.B = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Edge type, used when aspect flag 15 is 0.
        /// </summary>
        private void ReadEdgeType(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.H = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.C.H = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Edge color, used when aspect flag 17 is 0.
        /// </summary>
        private void ReadEdgeColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.ReadColor(reader, ref this.G.C.I);
                return;
            }
            this.ReadColor(reader, ref this.F.C.I);
        }

        /// <summary>
        /// Fill bundle index, checked against LB.F in ApplyFillAttributes.
        /// </summary>
        private void ReadFillBundleIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.A = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.C.A = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Interior style as a 16-bit value; ApplyFillAttributes fills only for styles 1, 2 and 3.
        /// </summary>
        private void ReadInteriorStyle(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.E = (ushort)this.ReadInt16(reader);
                return;
            }
            this.F.C.E = (ushort)this.ReadInt16(reader);
        }

        /// <summary>
        /// Fill color, used when aspect flag 12 is 0.
        /// </summary>
        private void ReadFillColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.ReadColor(reader, ref this.G.C.C);
                return;
            }
            this.ReadColor(reader, ref this.F.C.C);
        }

        /// <summary>
        /// Hatch index, used when aspect flag 13 is 0; values 0–6 select hatch patterns.
        /// </summary>
        private void ReadHatchIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.C.D = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.C.D = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Reads a polygon into a POLYLINEEX entity and closes it by repeating the first point, so
        /// a triangle becomes four vertices; with no points at all, a single (0, 0) vertex is
        /// added. Outside a figure, edge and fill attributes both apply. Inside one, only edge
        /// attributes apply, followed by VJ and WJ on the figure.
        /// </summary>
        private void ReadPolygon(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr polygon = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            int index = 0;
            int isClosed = 0;
            vertex.m_point.m_z = 0f;
            vertex.m_flags = 0U;
            JPD.HN(this.A, ImGearVectEntities.POLYLINEEX, "", ref polygon);
            // Inside a figure, when BF reports a nonzero value for the figure's current list, VJ
            // and WJ run first and UJ fetches the list again before the polygon is appended.
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                JPD.BF(entityList, ref isClosed);
                if (isClosed != 0)
                {
                    JPD.VJ(figure, ref index);
                    JPD.WJ(figure, index);
                    JPD.UJ(figure, ref entityList);
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, polygon);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            // SF receives 0 before QF supplies the vertex list the points go into.
            JPD.SF(polygon, 0);
            JPD.QF(polygon, ref vertexList);
            int consumed = 0;
            int pointSize = this.KC();
            float x = 0f;
            float y = 0f;
            float firstX = 0f;
            float firstY = 0f;
            int pointIndex = 0;
            int vertexIndex = 0;
            while (this.ReadPoint(reader, pointSize, ref length, ref consumed, ref x, ref y))
            {
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = y;
                JPD.CQ(vertexList, ref vertexIndex);
                JPD.BQ(vertexList, vertexIndex, ref vertex);
                if (pointIndex == 0)
                {
                    firstX = x;
                    firstY = y;
                }
                pointIndex++;
            }
            vertex.m_point.m_x = firstX;
            vertex.m_point.m_y = firstY;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            this.ApplyEdgeAttributes(polygon);
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
                return;
            }
            this.ApplyFillAttributes(polygon);
        }

        /// <summary>
        /// Works like ReadPolygon, but each point is followed by a 16-bit edge flag that shapes the
        /// sub-paths. Flags 0 and 2 pass the vertex to EQ with -1. Flags 2 and 3 also repeat the
        /// sub-path's first vertex and move to the next sub-path through RF, SF and QF. Flag 1 just
        /// continues. A square given with flags 1, 1, 1, 3 ends with five vertices.
        /// </summary>
        private void ReadPolygonSet(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr polygon = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            int index = 0;
            int subPathIndex = 0;
            int vertexCount = 0;
            int isClosed = 0;
            vertex.m_flags = 0U;
            vertex.m_point.m_z = 0f;
            JPD.HN(this.A, ImGearVectEntities.POLYLINEEX, "", ref polygon);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                JPD.BF(entityList, ref isClosed);
                if (isClosed != 0)
                {
                    JPD.VJ(figure, ref index);
                    JPD.WJ(figure, index);
                    JPD.UJ(figure, ref entityList);
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, polygon);
            JPD.SF(polygon, 0);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            JPD.QF(polygon, ref vertexList);
            int consumed = 0;
            int pointSize = this.KC();
            float x = 0f;
            float y = 0f;
            int vertexIndex = 0;
            for (; ; )
            {
                if (!this.ReadPoint(reader, pointSize, ref length, ref consumed, ref x, ref y))
                {
                    break;
                }
                vertex.m_point.m_x = x;
                vertex.m_point.m_y = y;
                JPD.CQ(vertexList, ref vertexIndex);
                JPD.BQ(vertexList, vertexIndex, ref vertex);
                // The flag may lie in the next chunk: when fewer than two bytes remain, the
                // leftover is skipped and the next chunk word is read, or the loop ends if no
                // chunk follows.
                int remaining = (length & 32767) - consumed;
                if (remaining < 2)
                {
                    reader.OB((long)remaining, RDB.E);
                    if ((length & 32768) == 0)
                    {
                        break;
                    }
                    length = (ushort)this.ReadInt16(reader);
                    consumed = 0;
                }
                ushort edgeFlag = (ushort)this.ReadInt16(reader);
                consumed += 2;
                if (edgeFlag == 0 || edgeFlag == 2)
                {
                    JPD.EQ(vertexList, vertexIndex, -1);
                }
                if (edgeFlag != 2)
                {
                    if (edgeFlag != 3)
                    {
                        continue;
                    }
                }
                JPD.LC(vertexList, ref vertexCount);
                if (vertexCount != 0)
                {
                    ImGearVectorVertex firstVertex = default(ImGearVectorVertex);
                    JPD.AQ(vertexList, 0, ref firstVertex);
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref firstVertex);
                    JPD.RF(polygon, ref subPathIndex);
                    JPD.SF(polygon, subPathIndex);
                    JPD.QF(polygon, ref vertexList);
                }
            }
            this.ApplyEdgeAttributes(polygon);
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
                return;
            }
            this.ApplyFillAttributes(polygon);
        }

        /// <summary>
        /// Turns two opposite corners into a closed five-vertex polyline; corners (0,0) and (4,2)
        /// give (0,0), (0,2), (4,2), (4,0), (0,0). Attributes and figure handling follow
        /// ReadPolygon.
        /// </summary>
        private void ReadRectangle(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr rectangle = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            int index = 0;
            int isClosed = 0;
            int vertexIndex = 0;
            vertex.m_flags = 0U;
            vertex.m_point.m_z = 0f;
            JPD.HN(this.A, ImGearVectEntities.POLYLINE, "", ref rectangle);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                JPD.BF(entityList, ref isClosed);
                if (isClosed != 0)
                {
                    JPD.VJ(figure, ref index);
                    JPD.WJ(figure, index);
                    JPD.UJ(figure, ref entityList);
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, rectangle);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            float left = this.ReadVdc(reader);
            float bottom = this.ReadVdc(reader);
            float right = this.ReadVdc(reader);
            float top = this.ReadVdc(reader);
            JPD.PF(rectangle, ref vertexList);
            vertex.m_point.m_x = left;
            vertex.m_point.m_y = bottom;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            vertex.m_point.m_x = left;
            vertex.m_point.m_y = top;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            vertex.m_point.m_x = right;
            vertex.m_point.m_y = top;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            vertex.m_point.m_x = right;
            vertex.m_point.m_y = bottom;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            vertex.m_point.m_x = left;
            vertex.m_point.m_y = bottom;
            JPD.CQ(vertexList, ref vertexIndex);
            JPD.BQ(vertexList, vertexIndex, ref vertex);
            this.ApplyEdgeAttributes(rectangle);
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
                return;
            }
            this.ApplyFillAttributes(rectangle);
        }

        /// <summary>
        /// Reads a centre and one radius into an ELLIPSE whose two radii are equal; attributes and
        /// figure handling follow ReadPolygon.
        /// </summary>
        private void ReadCircle(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr circle = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int index = 0;
            int isClosed = 0;
            JPD.HN(this.A, ImGearVectEntities.ELLIPSE, "", ref circle);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                JPD.BF(entityList, ref isClosed);
                if (isClosed != 0)
                {
                    JPD.VJ(figure, ref index);
                    JPD.WJ(figure, index);
                    JPD.UJ(figure, ref entityList);
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, circle);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ImGearVectorPoint3D center;
            center.m_x = this.ReadVdc(reader);
            center.m_y = this.ReadVdc(reader);
            center.m_z = 0f;
            JPD.WE(circle, center.m_x, center.m_y, center.m_z, 0);
            float radius = this.ReadVdc(reader);
            JPD.UF(circle, radius);
            JPD.WF(circle, radius);
            this.ApplyEdgeAttributes(circle);
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
                return;
            }
            this.ApplyFillAttributes(circle);
        }

        /// <summary>
        /// Reads start, middle and end points, derives the circle through them, and sets the
        /// centre, start and end angles, radius and direction of an ARC. Element 16832 (class 4, id
        /// 14) also reads a close type and is handled as a closed shape; the other element of the
        /// pair is an open arc.
        /// </summary>
        private void ReadThreePointArc(VDB reader, int length, IntPtr parent, ushort element)
        {
            IntPtr figure = this.NB;
            IntPtr arc = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int index = 0;
            int isClosed = 0;
            JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                if (element == 16832)
                {
                    JPD.BF(entityList, ref isClosed);
                    if (isClosed != 0)
                    {
                        JPD.VJ(figure, ref index);
                        JPD.WJ(figure, index);
                        JPD.UJ(figure, ref entityList);
                    }
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, arc);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ImGearVectorPoint3D center;
            center.m_z = 0f;
            float startX = this.ReadVdc(reader);
            float startY = this.ReadVdc(reader);
            float midX = this.ReadVdc(reader);
            float midY = this.ReadVdc(reader);
            float endX = this.ReadVdc(reader);
            float endY = this.ReadVdc(reader);
            float slope1;
            float slope2;
            float centerX;
            float centerY;
            float deltaA = startX - midX;
            float deltaB = midX - endX;
            // The centre lies where the perpendicular bisectors of the chords start–mid and
            // mid–end meet, and slope1 and slope2 are the bisectors' x-per-y slopes. When MC holds
            // for a chord's x difference, that chord's bisector is taken as horizontal and centerY
            // is the mean of its y values. The same mean is used when NC holds for the two slopes.
            if (this.MC(deltaA))
            {
                centerY = (startY + midY) / 2f;
            }
            else if (this.MC(deltaB))
            {
                centerY = (midY + endY) / 2f;
            }
            else
            {
                slope1 = -(startY - midY) / (startX - midX);
                slope2 = -(midY - endY) / (midX - endX);
                if (this.NC(slope1, slope2))
                {
                    centerY = (startY + midY) / 2f;
                }
                else
                {
                    // For start (1,0), mid (0,1) and end (-1,0), the slopes are 1 and -1 and
                    // centerY is (-2 + 1 + 1) / 4 = 0. The matching step below gives centerX 0, so
                    // the centre is (0,0) and the radius is 1.
                    centerY = (endX - startX - (midY + endY) * slope2 + (startY + midY) * slope1) / (2f * (slope1 - slope2));
                }
            }
            deltaA = startY - midY;
            deltaB = midY - endY;
            if (this.MC(deltaA))
            {
                centerX = (startX + midX) / 2f;
            }
            else if (this.MC(deltaB))
            {
                centerX = (midX + endX) / 2f;
            }
            else
            {
                slope1 = -(startX - midX) / (startY - midY);
                slope2 = -(midX - endX) / (midY - endY);
                if (this.NC(slope1, slope2))
                {
                    centerX = (startX + midX) / 2f;
                }
                else
                {
                    centerX = (endY - startY - (endX + midX) * slope2 + (startX + midX) * slope1) / (2f * (slope1 - slope2));
                }
            }
            center.m_x = centerX;
            center.m_y = centerY;
            JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
            deltaA = startX - centerX;
            deltaB = startY - centerY;
            JPD.CG(arc, (float)TRD.PC(deltaB, deltaA));
            JPD.EG(arc, (float)TRD.PC(endY - centerY, endX - centerX));
            float radius = (float)Math.Sqrt((double)(deltaA * deltaA + deltaB * deltaB));
            JPD.AG(arc, radius);
            float startAngle = (float)Math.Atan2((double)(startY - centerY), (double)(startX - centerX));
            float midAngle = (float)Math.Atan2((double)(midY - centerY), (double)(midX - centerX));
            float endAngle = (float)Math.Atan2((double)(endY - centerY), (double)(endX - centerX));
            // The mid and end angles are raised by 2π until each follows the one before, so the
            // sweep passes through the middle point. Start (1,0), mid (0,-1) and end (-1,0) give
            // 0, 3π/2 and 3π, a sweep above 2π, so GG receives -1. The example above sweeps π and
            // gets no GG call.
            while (midAngle < startAngle)
            {
                midAngle += 6.28318548f;
            }
            while (endAngle < midAngle)
            {
                endAngle += 6.28318548f;
            }
            if ((double)(endAngle - startAngle) > 6.2831853071795862)
            {
                JPD.GG(arc, -1);
            }
            JPD.YF(arc, radius);
            if (element == 16832)
            {
                // A close flag of 0 gives a pie close, and anything else gives a chord.
                ushort closeType = (ushort)this.ReadInt16(reader);
                JPD.IG(arc, (closeType == 0) ? ArcClosePie : ArcCloseChord);
                this.ApplyEdgeAttributes(arc);
                if (figure == IntPtr.Zero)
                {
                    this.ApplyFillAttributes(arc);
                    return;
                }
            }
            else if (figure != IntPtr.Zero)
            {
                this.ApplyEdgeAttributes(arc);
            }
            else
            {
                // An open arc outside a figure uses the individual line attributes in F.B
                // directly, without bundles or aspect flags.
                this.ApplyLineStyle(arc, this.ScaleWidth(this.U, this.F.B.B), this.F.B.C);
                ImGearVectorColorEx color = this.ToColorEx(ref this.F.B.D);
                JPD.YO(arc, ref color);
            }
            // A closed arc inside a figure ends with VJ and WJ, like other closed shapes.
            if (figure != IntPtr.Zero && element == 16832)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
            }
        }

        /// <summary>
        /// Reads a centre, start and end vectors relative to it, and a radius. Element 16896 (class
        /// 4, id 16) also reads a close type, and element 17024 (class 4, id 20) passes -1 to GG.
        /// The start and end angles are the atan2 of the vectors, so (0,1) gives π/2.
        /// </summary>
        private void ReadCenterArc(VDB reader, int length, IntPtr parent, ushort element)
        {
            IntPtr figure = this.NB;
            IntPtr arc = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int index = 0;
            int isClosed = 0;
            JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                if (element == 16896)
                {
                    JPD.BF(entityList, ref isClosed);
                    if (isClosed != 0)
                    {
                        JPD.VJ(figure, ref index);
                        JPD.WJ(figure, index);
                        JPD.UJ(figure, ref entityList);
                    }
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, arc);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ImGearVectorPoint3D center;
            center.m_z = 0f;
            center.m_x = this.ReadVdc(reader);
            center.m_y = this.ReadVdc(reader);
            JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
            float startX = this.ReadVdc(reader);
            float startY = this.ReadVdc(reader);
            float endX = this.ReadVdc(reader);
            float endY = this.ReadVdc(reader);
            JPD.CG(arc, (float)Math.Atan2((double)startY, (double)startX));
            JPD.EG(arc, (float)Math.Atan2((double)endY, (double)endX));
            float radius = this.ReadVdc(reader);
            JPD.AG(arc, radius);
            JPD.YF(arc, radius);
            if (element == 17024)
            {
                JPD.GG(arc, -1);
            }
            if (element == 16896)
            {
                ushort closeType = (ushort)this.ReadInt16(reader);
                JPD.IG(arc, (closeType == 0) ? ArcClosePie : ArcCloseChord);
            }
            // Inside a figure only edge attributes apply, and no VJ or WJ call follows. Outside a
            // figure, the closed form is filled and every form gets the individual line
            // attributes.
            if (figure != IntPtr.Zero)
            {
                this.ApplyEdgeAttributes(arc);
                return;
            }
            if (element == 16896)
            {
                this.ApplyFillAttributes(arc);
            }
            this.ApplyLineStyle(arc, this.ScaleWidth(this.U, this.F.B.B), this.F.B.C);
            ImGearVectorColorEx color = this.ToColorEx(ref this.F.B.D);
            JPD.YO(arc, ref color);
        }

        /// <summary>
        /// Reads a centre and the end points of two conjugate diameters, and turns them into the
        /// two radii and the rotation passed to the ELLIPSE. Both end points are made relative to
        /// the centre first.
        /// </summary>
        private void ReadEllipse(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr ellipse = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int index = 0;
            int isClosed = 0;
            JPD.HN(this.A, ImGearVectEntities.ELLIPSE, "", ref ellipse);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                JPD.BF(entityList, ref isClosed);
                if (isClosed != 0)
                {
                    JPD.VJ(figure, ref index);
                    JPD.WJ(figure, index);
                    JPD.UJ(figure, ref entityList);
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, ellipse);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ImGearVectorPoint3D center;
            center.m_z = 0f;
            center.m_x = this.ReadVdc(reader);
            center.m_y = this.ReadVdc(reader);
            float axis1X = this.ReadVdc(reader);
            float axis1Y = this.ReadVdc(reader);
            float axis2X = this.ReadVdc(reader);
            float axis2Y = this.ReadVdc(reader);
            axis1X -= center.m_x;
            axis1Y -= center.m_y;
            axis2X -= center.m_x;
            axis2Y -= center.m_y;
            float cosB;
            float sinB;
            float cosA;
            float sinA;
            float dot = axis1X * axis2X + axis1Y * axis2Y;
            // When MC holds for the dot product, the diameters are used as they are; u = (2,0) and
            // v = (0,1) give radii 2 and 1 and a rotation of 0.
            if (this.MC(dot))
            {
                cosB = 1f;
                sinB = 0f;
                cosA = 0f;
                sinA = 1f;
            }
            else
            {
                // Otherwise the axes lie at the parameter values t where tan t solves tan²t +
                // ratio·tan t − 1 = 0. The two roots multiply to −1, so angleA and angleB are 90
                // degrees apart, and each yields one axis vector.
                float ratio = (axis1X * axis1X + axis1Y * axis1Y - axis2X * axis2X - axis2Y * axis2Y) / dot;
                float root = (float)Math.Sqrt((double)(ratio * ratio / 4f + 1f));
                float angleA = (float)Math.Atan((double)(-ratio / 2f + root));
                float angleB = (float)Math.Atan((double)(-ratio / 2f - root));
                cosA = (float)Math.Cos((double)angleA);
                sinA = (float)Math.Sin((double)angleA);
                cosB = (float)Math.Cos((double)angleB);
                sinB = (float)Math.Sin((double)angleB);
            }
            float majorX = axis1X * cosB + axis2X * sinB;
            float majorY = axis1Y * cosB + axis2Y * sinB;
            float minorX = axis1X * cosA + axis2X * sinA;
            float minorY = axis1Y * cosA + axis2Y * sinA;
            // The vector from angleB gives the UF radius and the rotation, and the vector from
            // angleA gives the WF radius; the rotation is passed before the centre.
            JPD.UF(ellipse, (float)Math.Sqrt((double)(majorX * majorX + majorY * majorY)));
            JPD.WF(ellipse, (float)Math.Sqrt((double)(minorX * minorX + minorY * minorY)));
            float rotation = (float)Math.Atan2((double)majorY, (double)majorX);
            JPD.YE(ellipse, rotation, 0f, 0f, 1f, 0);
            JPD.WE(ellipse, center.m_x, center.m_y, center.m_z, 0);
            this.ApplyEdgeAttributes(ellipse);
            if (figure != IntPtr.Zero)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
                return;
            }
            this.ApplyFillAttributes(ellipse);
        }

        /// <summary>
        /// Repeats the axis computation of ReadEllipse in double precision, but passes the two
        /// lengths to YF and AG. It then reads start and end vectors whose angles, less the
        /// rotation, go to CG and EG. Element 16992 (class 4, id 19) also reads a close type.
        /// </summary>
        private void ReadEllipticalArc(VDB reader, int length, IntPtr parent, ushort element)
        {
            IntPtr figure = this.NB;
            IntPtr arc = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int index = 0;
            int isClosed = 0;
            JPD.HN(this.A, ImGearVectEntities.ARC, "", ref arc);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
                if (element == 16992)
                {
                    JPD.BF(entityList, ref isClosed);
                    if (isClosed != 0)
                    {
                        JPD.VJ(figure, ref index);
                        JPD.WJ(figure, index);
                        JPD.UJ(figure, ref entityList);
                    }
                }
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, arc);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            ImGearVectorPoint3D center;
            center.m_z = 0f;
            center.m_x = this.ReadVdc(reader);
            center.m_y = this.ReadVdc(reader);
            float axis1X = this.ReadVdc(reader);
            float axis1Y = this.ReadVdc(reader);
            float axis2X = this.ReadVdc(reader);
            float axis2Y = this.ReadVdc(reader);
            axis1X -= center.m_x;
            axis1Y -= center.m_y;
            axis2X -= center.m_x;
            axis2Y -= center.m_y;
            double startVectorX = (double)this.ReadVdc(reader);
            double startVectorY = (double)this.ReadVdc(reader);
            double endVectorX = (double)this.ReadVdc(reader);
            double endVectorY = (double)this.ReadVdc(reader);
            double dot = axis1X * axis2X + axis1Y * axis2Y;
            double cosB;
            double sinB;
            double cosA;
            double sinA;
            if (this.MC((float)dot))
            {
                cosB = 1.0;
                sinB = 0.0;
                cosA = 0.0;
                sinA = 1.0;
            }
            else
            {
                double ratio = (axis1X * axis1X + axis1Y * axis1Y - axis2X * axis2X - axis2Y * axis2Y) / dot;
                double root = Math.Sqrt(ratio * ratio / 4.0 + 1.0);
                double angleA = Math.Atan(-ratio / 2.0 + root);
                double angleB = Math.Atan(-ratio / 2.0 - root);
                cosA = Math.Cos(angleA);
                sinA = Math.Sin(angleA);
                cosB = Math.Cos(angleB);
                sinB = Math.Sin(angleB);
            }
            double majorX = (double)axis1X * cosB + (double)axis2X * sinB;
            double majorY = (double)axis1Y * cosB + (double)axis2Y * sinB;
            double minorX = (double)axis1X * cosA + (double)axis2X * sinA;
            double minorY = (double)axis1Y * cosA + (double)axis2Y * sinA;
            JPD.YF(arc, (float)Math.Sqrt(majorX * majorX + majorY * majorY));
            JPD.AG(arc, (float)Math.Sqrt(minorX * minorX + minorY * minorY));
            double rotation = Math.Atan2(majorY, majorX);
            JPD.YE(arc, (float)rotation, 0f, 0f, 1f, 0);
            JPD.WE(arc, center.m_x, center.m_y, center.m_z, 0);
            double axis1Angle = TRD.PC(axis1Y, axis1X);
            double axis2Angle = TRD.PC(axis2Y, axis2X);
            double endAngle = TRD.PC(endVectorY, endVectorX);
            double startAngle = TRD.PC(startVectorY, startVectorX);
            // The direction comes from the angles TRD.PC gives for the two diameters. GG receives
            // -1 when the second angle is more than π above the first or less than π below it, and
            // 0 otherwise.
            if ((axis2Angle > axis1Angle && axis2Angle - axis1Angle > 3.141592653589793) || (axis2Angle < axis1Angle && axis1Angle - axis2Angle < 3.141592653589793))
            {
                JPD.GG(arc, -1);
            }
            else
            {
                JPD.GG(arc, 0);
            }
            JPD.CG(arc, (float)(startAngle - rotation));
            JPD.EG(arc, (float)(endAngle - rotation));
            if (element == 16992)
            {
                ushort closeType = (ushort)this.ReadInt16(reader);
                JPD.IG(arc, (closeType == 0) ? ArcClosePie : ArcCloseChord);
                this.ApplyEdgeAttributes(arc);
                if (figure == IntPtr.Zero)
                {
                    this.ApplyFillAttributes(arc);
                    return;
                }
            }
            else if (figure != IntPtr.Zero)
            {
                this.ApplyEdgeAttributes(arc);
            }
            else
            {
                this.ApplyLineStyle(arc, this.ScaleWidth(this.U, this.F.B.B), this.F.B.C);
                ImGearVectorColorEx color = this.ToColorEx(ref this.F.B.D);
                JPD.YO(arc, ref color);
            }
            if (figure != IntPtr.Zero && element == 16992)
            {
                JPD.VJ(figure, ref index);
                JPD.WJ(figure, index);
            }
        }

        /// <summary>
        /// Marker bundle index, checked against LB.D in CreateMarkerSymbol.
        /// </summary>
        private void ReadMarkerBundleIndex(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.E.A = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.E.A = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Marker type; values 1–5 select a shape in CreateMarkerSymbol.
        /// </summary>
        private void ReadMarkerType(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.E.B = this.ReadInteger(reader, this.Q);
                return;
            }
            this.F.E.B = this.ReadInteger(reader, this.Q);
        }

        /// <summary>
        /// Outside a defaults replacement, a size larger than the extent width plus one is replaced
        /// by the default; with an extent of 0 to 999, a size of 1500 falls back to G.E.C.
        /// </summary>
        private void ReadMarkerSize(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.G.E.C = this.ReadVdc(reader);
                return;
            }
            this.F.E.C = this.ReadVdc(reader);
            if (this.F.E.C > this.F.A.C - this.F.A.A + 1f)
            {
                this.F.E.C = this.G.E.C;
            }
        }

        /// <summary>
        /// Marker color, used when aspect flag 5 is 0.
        /// </summary>
        private void ReadMarkerColor(VDB reader, int length, IntPtr parent)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            if (this.K)
            {
                this.ReadColor(reader, ref this.G.E.D);
                return;
            }
            this.ReadColor(reader, ref this.F.E.D);
        }

        /// <summary>
        /// Builds one marker symbol block and places it at every point. Each point gets its own
        /// BLOCK holding that shared symbol, positioned through WE and appended to parent, whether
        /// or not a figure is open. Points are read in chunks while the continuation bit is set.
        /// </summary>
        private void ReadPolymarker(VDB reader, int length, IntPtr parent)
        {
            IntPtr symbol = this.CreateMarkerSymbol();
            IntPtr insert = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            IntPtr insertList = IntPtr.Zero;
            ImGearVectorPoint3D point;
            point.m_z = 0f;
            JPD.GF(parent, ref entityList);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            long start;
            int chunkLength;
            for (; ; )
            {
                start = reader.GB;
                chunkLength = length & 32767;
                while (reader.GB - start < (long)chunkLength)
                {
                    JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref insert);
                    JPD.GF(insert, ref insertList);
                    JPD.CF(insertList, symbol);
                    point.m_x = this.ReadVdc(reader);
                    point.m_y = this.ReadVdc(reader);
                    JPD.WE(insert, point.m_x, point.m_y, point.m_z, 0);
                    JPD.CF(entityList, insert);
                }
                if ((length & 32768) == 0)
                {
                    break;
                }
                length = (ushort)this.ReadInt16(reader);
            }
        }

        /// <summary>
        /// Reads a grid of cell colors into a RASTER appended to parent. Corners P, Q and R are
        /// read, and the fourth corner is S = Q − (R − P); P (0,0), Q (4,3) and R (4,0) give S
        /// (0,3).
        /// </summary>
        private void ReadCellArray(VDB reader, int length, IntPtr parent)
        {
            IntPtr raster = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            ImGearVectorColor cellColor;
            ImGearVectorColor[] cells;
            ImGearVectorPoint3D point;
            point.m_z = 0f;
            JPD.GF(parent, ref entityList);
            JPD.HN(this.A, ImGearVectEntities.RASTER, "", ref raster);
            JPD.CF(entityList, raster);
            bool transparent = false;
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            long chunkStart = reader.GB;
            float pX = this.ReadVdc(reader);
            float pY = this.ReadVdc(reader);
            float qX = this.ReadVdc(reader);
            float qY = this.ReadVdc(reader);
            float rX = this.ReadVdc(reader);
            float rY = this.ReadVdc(reader);
            float sX = qX - (rX - pX);
            float sY = qY - (rY - pY);
            int columns = this.ReadInteger(reader, this.N);
            int rows = this.ReadInteger(reader, this.N);
            // Negative sizes, or more than int.MaxValue cells, end the element early; the raster
            // has already been added without a size.
            if (columns < 0 || rows < 0 || (long)columns * (long)rows > int.MaxValue)
            {
                return;
            }
            cells = new ImGearVectorColor[columns * rows];
            JPD.ZJ(raster, columns, rows);
            point.m_x = pX;
            point.m_y = pY;
            JPD.WQ(raster, ref point);
            point.m_x = rX;
            point.m_y = rY;
            JPD.YQ(raster, ref point);
            point.m_x = qX;
            point.m_y = qY;
            JPD.CR(raster, ref point);
            point.m_x = sX;
            point.m_y = sY;
            JPD.AR(raster, ref point);
            int cellCount = columns * rows;
            int localPrecision = this.ReadInteger(reader, this.N);
            int savedColorPrecision = this.O;
            int savedIndexPrecision = this.P;
            // A nonzero local precision temporarily replaces P or O, depending on FB; both are
            // restored after the cells are read.
            if (localPrecision != 0)
            {
                if (this.FB == 0)
                {
                    this.P = localPrecision;
                }
                else
                {
                    this.O = localPrecision;
                }
            }
            ushort representation = (ushort)this.ReadInt16(reader);
            int chunkLength = length & 32767;
            int colorSize = (this.FB == 0) ? this.P : this.O;
            colorSize /= 8;
            if (colorSize < 1)
            {
                colorSize = 1;
            }
            // Representation 0 is run-length: each run is a 16-bit count followed by one color.
            // Any other representation reads one color per cell.
            int runHeaderSize = (representation == 0) ? 2 : 0;
            int runLength = 0;
            TRD.IRD color = default(TRD.IRD);
            int cell = 0;
            int column = 0;
            while (cell < cellCount)
            {
                int offset = (int)(reader.GB - chunkStart);
                if (runHeaderSize != 0)
                {
                    if (offset >= chunkLength - runHeaderSize)
                    {
                        reader.OB(chunkStart + (long)chunkLength, RDB.D);
                        if ((length & 32768) == 0)
                        {
                            break;
                        }
                        length = (ushort)this.ReadInt16(reader);
                        chunkStart = reader.GB;
                        offset = 0;
                        chunkLength = length & 32767;
                    }
                    runLength = (ushort)this.ReadInt16(reader);
                }
                else
                {
                    runLength = 1;
                }
                // If a color would cross the chunk end, the next chunk word is read first; the
                // loop stops when no chunk follows.
                if (offset > chunkLength - colorSize)
                {
                    if ((length & 32768) == 0)
                    {
                        break;
                    }
                    length = (ushort)this.ReadInt16(reader);
                    chunkStart = reader.GB;
                    chunkLength = length & 32767;
                    chunkLength += chunkLength % 2;
                }
                this.ReadColor(reader, ref color);
                int transparentIndex = this.RC(this.FB, ref color);
                cellColor = this.ToColorEx(ref color).m_color;
                // A color found in CC gives the cell an alpha of 0 and causes a zero-alpha color
                // to be passed to ZO afterwards.
                if (transparentIndex >= 0)
                {
                    transparent = true;
                    cellColor.m_a = 0;
                }
                for (int i = 0; i < runLength && cell < cellCount; i++, cell++)
                {
                    cells[cell] = cellColor;
                }
                column += runLength;
                // At the end of each row, the offset within the chunk is padded to even; runs of 3
                // and 1 in a 4-column grid fill one row and trigger that padding.
                if (column >= columns)
                {
                    column = 0;
                    offset = (int)(reader.GB - chunkStart);
                    if ((offset & 1) != 0)
                    {
                        reader.OB(1L, RDB.E);
                    }
                }
            }
            JPD.ER(raster, cells);
            this.O = savedColorPrecision;
            this.P = savedIndexPrecision;
            if (transparent)
            {
                ImGearVectorColorEx clearColor = default(ImGearVectorColorEx);
                clearColor.m_color.m_a = 0;
                JPD.ZO(raster, ref clearColor);
            }
        }

        /// <summary>
        /// Starts a tile array. A BLOCK wrapped in an INSERTION is appended to parent, and TB.A
        /// keeps the block so that ReadTile adds each tile to it. The insertion is placed at the
        /// point read first and rotated by the direction code.
        /// </summary>
        private void BeginTileArray(VDB reader, int length, IntPtr parent)
        {
            IntPtr block = IntPtr.Zero;
            IntPtr insertion = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
            JPD.HN(this.A, ImGearVectEntities.INSERTION, "", ref insertion);
            JPD.KF(insertion, block);
            JPD.GF(parent, ref entityList);
            JPD.CF(entityList, insertion);
            this.TB.A = block;
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int pointSize = this.KC();
            int consumed = 0;
            float x = 0f;
            float y = 0f;
            this.ReadPoint(reader, pointSize, ref length, ref consumed, ref x, ref y);
            JPD.WE(insertion, x, y, 0f, 0);
            ushort direction = (ushort)this.ReadInt16(reader);
            float rotation;
            // Direction 0 gives 0, 1 gives π/2, 2 gives π, and any other value gives 3π/2.
            switch (direction)
            {
                default:
                    rotation = (direction == 2) ? 3.14159274f : 4.71238899f;
                    break;
                case 1:
                    rotation = 1.57079637f;
                    break;
                case 0:
                    rotation = 0f;
                    break;
            }
            JPD.YE(insertion, rotation, 0f, 0f, 1f, -1);
            this.TB.B = (ushort)this.ReadInt16(reader);
            // Flag 1 passes -1 as the y factor to XE.
            if (this.TB.B == 1)
            {
                JPD.XE(insertion, 1f, -1f, 1f, -1);
            }
            // As ReadTile uses them, TB.C and TB.D count tiles across and down, and TB.E and TB.F
            // are a tile's pixel size. TB.G and TB.H divide pixel positions into drawing units.
            // TB.I and TB.J are the pixel offsets of the first column and row, and TB.K and TB.L
            // are the covered width and height. TB.M counts the tiles read.
            this.TB.C = this.ReadInteger(reader, this.N);
            this.TB.D = this.ReadInteger(reader, this.N);
            this.TB.E = this.ReadInteger(reader, this.N);
            this.TB.F = this.ReadInteger(reader, this.N);
            this.TB.G = this.ReadReal(reader, this.T);
            this.TB.H = this.ReadReal(reader, this.T);
            this.TB.I = this.ReadInteger(reader, this.N);
            this.TB.J = this.ReadInteger(reader, this.N);
            this.TB.K = this.ReadInteger(reader, this.N);
            this.TB.L = this.ReadInteger(reader, this.N);
            this.TB.M = 0;
        }

        /// <summary>
        /// Adds the next tile as a RASTER under TB.A, with its column and row taken from the
        /// counter TB.M. Edge tiles are trimmed so the array covers TB.K by TB.L pixels from offset
        /// (TB.I, TB.J); with C 2, E 100, I 10 and K 150, column 0 is 90 pixels wide and column 1
        /// is 60.
        /// </summary>
        private void ReadTile(VDB reader, int length, IntPtr parent, ushort element)
        {
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int compression = this.ReadInteger(reader, this.N);
            this.ReadInteger(reader, this.N);
            // Element 17280 (class 4, id 28) carries two colors, which are read and not used; the
            // other tile element carries one integer instead.
            if (element == 17280)
            {
                TRD.IRD foreground = default(TRD.IRD);
                TRD.IRD background = default(TRD.IRD);
                this.ReadColor(reader, ref foreground);
                this.ReadColor(reader, ref background);
            }
            else
            {
                this.ReadInteger(reader, this.N);
            }
            int width = this.TB.E;
            int height = this.TB.F;
            int offsetX = 0;
            int offsetY = 0;
            // TB.C must be nonzero, because it divides the counter.
            int column = this.TB.M % this.TB.C;
            int row = this.TB.M / this.TB.C;
            int fullWidth = this.TB.E * this.TB.C;
            int fullHeight = this.TB.F * this.TB.D;
            if (column == 0)
            {
                offsetX = this.TB.I;
                width -= offsetX;
            }
            if (column == this.TB.C - 1)
            {
                width -= fullWidth - this.TB.K - this.TB.I;
            }
            if (row == 0)
            {
                offsetY = this.TB.J;
                height -= offsetY;
            }
            if (row >= this.TB.D - 1)
            {
                height -= fullHeight - this.TB.L - this.TB.J;
            }
            ImGearPage page = null;
            // For compression codes 2, 3 and 4, one byte is read and dropped, and a 1-bit page is
            // handed to the GWB method M, L or P; its palette maps 0 to black and 1 to white. Code
            // 6 reads one integer. Code 6, like 0, 1 and any other code, leaves the raster with a
            // size only.
            switch (compression)
            {
                case 2:
                case 3:
                case 4:
                    {
                        reader.LB();
                        GWB decoder = new GWB(false, false);
                        int[] depths = new int[]
                        {
                            1
                        };
                        page = new ImGearRasterPage(width, height, new ImGearColorSpace(ColorPageSpace), depths, true);
                        page.DIB.Palette = new ImGearRGBQuad[2];
                        page.DIB.Palette[0].Red = (page.DIB.Palette[0].Green = (page.DIB.Palette[0].Blue = 0));
                        page.DIB.Palette[1].Red = (page.DIB.Palette[1].Green = (page.DIB.Palette[1].Blue = byte.MaxValue));
                        if (compression == 2)
                        {
                            decoder.M(reader, 0, page.DIB, height, 0);
                        }
                        else if (compression == 3)
                        {
                            decoder.L(reader, 0, page.DIB, height, 0, true, true, false);
                        }
                        else
                        {
                            decoder.P(reader, 0, page.DIB, height, 0);
                        }
                        break;
                    }
                case 6:
                    {
                        this.ReadInteger(reader, this.N);
                        break;
                    }
                case 0:
                case 1:
                    break;
            }
            IntPtr raster = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            JPD.HN(this.A, ImGearVectEntities.RASTER, "", ref raster);
            JPD.GF(this.TB.A, ref entityList);
            JPD.CF(entityList, raster);
            if (page != null)
            {
                ImGearVectorData.J(raster, page);
            }
            else
            {
                JPD.ZJ(raster, width, height);
            }
            ImGearVectorPoint3D corner1 = default(ImGearVectorPoint3D);
            ImGearVectorPoint3D corner2 = default(ImGearVectorPoint3D);
            ImGearVectorPoint3D corner3 = default(ImGearVectorPoint3D);
            ImGearVectorPoint3D corner4 = default(ImGearVectorPoint3D);
            // Corners are pixel positions divided by TB.G and TB.H; column 1 with E 100 and G 10
            // starts at x 10, and a width of 60 pixels ends at 16.
            corner1.m_x = (float)(column * this.TB.E + offsetX) / this.TB.G;
            corner1.m_y = (float)(row * this.TB.F + offsetY) / this.TB.H;
            corner2.m_x = corner1.m_x + (float)width / this.TB.G;
            corner2.m_y = corner1.m_y;
            corner4.m_x = corner1.m_x;
            corner4.m_y = corner1.m_y + (float)height / this.TB.H;
            corner3.m_x = corner2.m_x;
            corner3.m_y = corner4.m_y;
            JPD.HK(raster, ref corner1);
            JPD.JK(raster, ref corner2);
            JPD.LK(raster, ref corner3);
            JPD.NK(raster, ref corner4);
            this.TB.M++;
        }

        /// <summary>
        /// Clears TB.A, ending the array that BeginTileArray opened.
        /// </summary>
        private void EndTileArray(VDB reader, int length, IntPtr parent)
        {
            this.TB.A = IntPtr.Zero;
        }

        /// <summary>
        /// Opens a named segment: a BLOCK is created, its name is recorded in QB, and the following
        /// elements are read into it. QB grows 16 entries at a time. Each entry keeps the raw name
        /// in B and the block name in A, which is the raw name, or ISD.B(38892) formatted with the
        /// segment number when the name is empty. It also gets a priority C of -1.
        /// </summary>
        private void ReadSegment(VDB reader, int length, IntPtr parent)
        {
            IntPtr block = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
            byte[] name = new byte[256];
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            // The continuation bit is cleared and the length padded to even, so the element's own
            // data is skipped before nested reading starts.
            length &= -32769;
            length += length % 2;
            long start = reader.GB;
            int nameLength = (int)reader.LB();
            reader.MB(name, 0, nameLength);
            name[nameLength] = 0;
            int index = this.RB;
            if ((index & 15) == 0)
            {
                TRD.ARD[] segments = new TRD.ARD[index + 16];
                if (index != 0)
                {
                    Array.Copy(this.QB, 0, segments, 0, index);
                }
                this.QB = segments;
            }
            this.QB[index].B = new string(TRD.QC(name));
            if (name[0] != 0)
            {
                this.QB[index].A = new string(TRD.QC(name));
            }
            else
            {
                this.QB[index].A = string.Format(ISD.B(38892), this.RB);
            }
            JPD.CE(block, this.QB[index].A);
            this.QB[index].C = -1;
            this.RB++;
            reader.OB(start + (long)length, RDB.D);
            this.ReadElements(reader, block, -1);
            // The block goes straight under parent only when Z is set and no priority was
            // assigned. Otherwise EndPicture and CopySegment find it through its name A with
            // JPD.IN.
            if (this.Z && this.QB[index].C == -1)
            {
                JPD.GF(parent, ref entityList);
                JPD.CF(entityList, block);
            }
        }

        /// <summary>
        /// Gives the first segment whose raw name matches a priority read with Q bits, after
        /// padding the name to even; unknown names change nothing. EndPicture adds segments in
        /// descending priority.
        /// </summary>
        private void ReadSegmentPriority(VDB reader, int length, IntPtr parent)
        {
            byte[] name = new byte[256];
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            length &= -32769;
            length += length % 2;
            int nameLength = (int)reader.LB();
            reader.MB(name, 0, nameLength);
            name[nameLength] = 0;
            if (nameLength % 2 != 0)
            {
                reader.OB(1L, RDB.E);
            }
            int priority = this.ReadInteger(reader, this.Q);
            for (int i = 0; i < this.RB; i++)
            {
                if (new string(TRD.QC(name)) == this.QB[i].B)
                {
                    this.QB[i].C = priority;
                    return;
                }
            }
        }

        /// <summary>
        /// Finds a stored segment by raw name and places it, transformed, under parent inside a new
        /// BLOCK. The four reals form the 2×2 part of a column-major 4×4 matrix (m11 at 0, m21 at
        /// 1, m12 at 4, m22 at 5, with 1 on the rest of the diagonal). SC multiplies it from the
        /// left onto the segment's current matrix, and the offset goes to WE. With no match, the
        /// transform data is left for the outer loop to skip.
        /// </summary>
        private void CopySegment(VDB reader, int length, IntPtr parent)
        {
            IntPtr segment = IntPtr.Zero;
            IntPtr block = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int segmentId = 0;
            byte[] name = new byte[256];
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            length &= -32769;
            length += length % 2;
            int nameLength = (int)reader.LB();
            reader.MB(name, 0, nameLength);
            name[nameLength] = 0;
            int index = 0;
            for (; index < this.RB; index++)
            {
                if (new string(TRD.QC(name)) == this.QB[index].B)
                {
                    break;
                }
            }
            if (nameLength % 2 != 0)
            {
                reader.OB(1L, RDB.E);
            }
            if (index < this.RB)
            {
                JPD.IN(this.A, this.QB[index].A, 0, ref segmentId);
                JPD.JN(this.A, segmentId, ref segment);
                if (segment != IntPtr.Zero)
                {
                    ImGearVectorPoint3D point;
                    point.m_z = 0f;
                    float m11 = this.ReadReal(reader, this.M);
                    float m12 = this.ReadReal(reader, this.M);
                    float m21 = this.ReadReal(reader, this.M);
                    float m22 = this.ReadReal(reader, this.M);
                    float offsetX = this.ReadVdc(reader);
                    float offsetY = this.ReadVdc(reader);
                    JPD.HN(this.A, ImGearVectEntities.BLOCK, "", ref block);
                    point.m_x = offsetX;
                    point.m_y = offsetY;
                    float[] transform = new float[16];
                    float[] current = new float[16];
                    Array.Clear(transform, 0, 16);
                    transform[0] = m11;
                    transform[4] = m12;
                    transform[1] = m21;
                    transform[5] = m22;
                    transform[10] = (transform[15] = 1f);
                    JPD.VE(segment, current);
                    SC(transform, current, transform);
                    JPD.UE(segment, transform);
                    JPD.WE(segment, point.m_x, point.m_y, point.m_z, 0);
                    JPD.GF(block, ref entityList);
                    JPD.CF(entityList, segment);
                    JPD.GF(parent, ref entityList);
                    JPD.CF(entityList, block);
                }
            }
        }

        /// <summary>
        /// Reads Bézier control points after a continuity flag of Q bits. The flag's Q&gt;&gt;3
        /// bytes (2 for Q 16) are counted in consumed so that ReadPoint's chunk accounting includes
        /// them. A BEZIER_CURVE with the current attributes is created whenever pointIndex is 0.
        /// With flag 1, every four points form their own curve, so eight points make two; any other
        /// flag sends all points to one curve.
        /// </summary>
        private void ReadPolybezier(VDB reader, int length, IntPtr parent)
        {
            IntPtr figure = this.NB;
            IntPtr curve = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            ImGearVectorPoint3D point = default(ImGearVectorPoint3D);
            point.m_z = 0f;
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int pointIndex = 0;
            int continuity = this.ReadInteger(reader, this.Q);
            int pointSize = this.KC();
            int consumed = this.Q >> 3;
            float x = 0f;
            float y = 0f;
            while (this.ReadPoint(reader, pointSize, ref length, ref consumed, ref x, ref y))
            {
                if (pointIndex == 0)
                {
                    JPD.HN(this.A, ImGearVectEntities.BEZIER_CURVE, "", ref curve);
                    JPD.CF(entityList, curve);
                    JPD.FI(curve, 3);
                    JPD.BI(curve, 10);
                    if (figure != IntPtr.Zero)
                    {
                        this.ApplyEdgeAttributes(curve);
                    }
                    else
                    {
                        this.ApplyLineStyle(curve, this.ScaleWidth(this.U, this.F.B.B), this.F.B.C);
                        ImGearVectorColorEx color = this.ToColorEx(ref this.F.B.D);
                        JPD.YO(curve, ref color);
                    }
                }
                point.m_x = x;
                point.m_y = y;
                JPD.WH(curve, ref point);
                pointIndex++;
                if (continuity == 1 && pointIndex == 4)
                {
                    pointIndex = 0;
                }
            }
        }

        /// <summary>
        /// Reads a NURBS curve in this order: order and point count (N bits), the control points,
        /// order + count knots, two more reals that are read and not kept, and, for element 17184
        /// (class 4, id 25), one weight per point. Order 4 with 6 points therefore expects 10
        /// knots. Each list may continue into the next chunk while the continuation bit is set.
        /// </summary>
        private void ReadNurbs(VDB reader, int length, IntPtr parent, ushort element)
        {
            ImGearVectorVertex vertex = default(ImGearVectorVertex);
            IntPtr curve = IntPtr.Zero;
            IntPtr figure = this.NB;
            IntPtr entityList = IntPtr.Zero;
            IntPtr vertexList = IntPtr.Zero;
            IntPtr knotList = IntPtr.Zero;
            vertex.m_flags = 0U;
            vertex.m_point.m_z = 0f;
            JPD.HN(this.A, ImGearVectEntities.NURBS_CURVE, "", ref curve);
            if (figure != IntPtr.Zero)
            {
                JPD.UJ(figure, ref entityList);
            }
            else
            {
                JPD.GF(parent, ref entityList);
            }
            JPD.CF(entityList, curve);
            if (length >= 31)
            {
                length = (ushort)this.ReadInt16(reader);
            }
            int index = 0;
            int vertexIndex = 0;
            int order = this.ReadInteger(reader, this.N);
            int pointCount = this.ReadInteger(reader, this.N);
            JPD.LI(curve, order);
            JPD.GI(curve, ref vertexList);
            long chunkStart;
            int chunkLength;
            for (; ; )
            {
                chunkStart = reader.GB;
                chunkLength = length & 32767;
                while (reader.GB - chunkStart < (long)chunkLength && index < pointCount)
                {
                    vertex.m_point.m_x = this.ReadVdc(reader);
                    vertex.m_point.m_y = this.ReadVdc(reader);
                    JPD.CQ(vertexList, ref vertexIndex);
                    JPD.BQ(vertexList, vertexIndex, ref vertex);
                    index++;
                }
                if (index >= pointCount || (length & 32768) == 0)
                {
                    break;
                }
                length = (ushort)this.ReadInt16(reader);
            }
            int knotCount = pointCount + order;
            JPD.HI(curve, ref knotList);
            index = 0;
            for (; ; )
            {
                while (reader.GB - chunkStart < (long)chunkLength && index < knotCount)
                {
                    float knot = this.ReadReal(reader, this.M);
                    JPD.H(knotList, knot);
                    index++;
                }
                if (index >= pointCount || (length & 32768) == 0)
                {
                    break;
                }
                length = (ushort)this.ReadInt16(reader);
                chunkStart = reader.GB;
                chunkLength = length & 32767;
            }
            // The next chunk word is read only when the current chunk is used up and another chunk
            // follows.
            if (reader.GB - chunkStart >= (long)chunkLength && (length & 32768) != 0)
            {
                length = (ushort)this.ReadInt16(reader);
                chunkStart = reader.GB;
                chunkLength = length & 32767;
            }
            float value = this.ReadReal(reader, this.M);
            if (reader.GB - chunkStart >= (long)chunkLength && (length & 32768) != 0)
            {
                length = (ushort)this.ReadInt16(reader);
                chunkStart = reader.GB;
                chunkLength = length & 32767;
            }
            value = this.ReadReal(reader, this.M);
            if (element == 17184)
            {
                index = 0;
                for (; ; )
                {
                    while (reader.GB - chunkStart < (long)chunkLength && index < pointCount)
                    {
                        value = this.ReadReal(reader, this.M);
                        JPD.OC(vertexList, index, ImGearVectVertexData.WEIGHT, value);
                        index++;
                    }
                    if (index >= pointCount || (length & 32768) == 0)
                    {
                        break;
                    }
                    length = (ushort)this.ReadInt16(reader);
                    chunkStart = reader.GB;
                    chunkLength = length & 32767;
                }
            }
            if (figure != IntPtr.Zero)
            {
                this.ApplyEdgeAttributes(curve);
                return;
            }
            this.ApplyLineStyle(curve, this.ScaleWidth(this.U, this.F.B.B), this.F.B.C);
            ImGearVectorColorEx color = this.ToColorEx(ref this.F.B.D);
            JPD.YO(curve, ref color);
        }

        /// <summary>
        /// Adds stored segments under parent from the highest priority down. Each pass finds the
        /// largest priority below the previous one and adds every segment with exactly that
        /// priority in stored order. Priorities of -1, or of 65535 and above, are never added. With
        /// priorities 5, 2, 5, -1 it adds segments 0 and 2, then segment 1. Y and Z are cleared at
        /// the end.
        /// </summary>
        private void EndPicture(VDB reader, int length, IntPtr parent)
        {
            IntPtr segment = IntPtr.Zero;
            IntPtr entityList = IntPtr.Zero;
            int segmentId = 0;
            int upperPriority = 65535;
            JPD.GF(parent, ref entityList);
            for (; ; )
            {
                bool found = false;
                int priority = -1;
                int index = 0;
                int selected = 0;
                while (index < this.RB)
                {
                    if (this.QB[index].C > priority && this.QB[index].C < upperPriority)
                    {
                        selected = index;
                        priority = this.QB[index].C;
                        found = true;
                    }
                    index++;
                }
                if (!found)
                {
                    break;
                }
                for (selected = 0; selected < this.RB; selected++)
                {
                    if (this.QB[selected].C != priority)
                    {
                        continue;
                    }
                    segment = IntPtr.Zero;
                    JPD.IN(this.A, this.QB[selected].A, 0, ref segmentId);
                    JPD.JN(this.A, segmentId, ref segment);
                    if (segment != IntPtr.Zero)
                    {
                        JPD.CF(entityList, segment);
                    }
                }
                upperPriority = priority;
            }
            this.Y = false;
            this.Z = false;
        }
    }
}
