/*
 * Reads and writes a 1-bit image format made of fields. Each field opens with an 8-byte header: a
 * length that counts the header itself, a 32-bit id and a sequence value. JP and PT (detection),
 * WO (page counting) and SJB.P (offset collection) walk the fields the same way, stopping at a
 * length below 8. RP finds the descriptor and image-data field of the requested page and fills an
 * RJB with size, resolution, palette and optional metadata; TP then picks a JWB decoder from the
 * compression byte. EQ writes header fields, image data through PWB, MWB or NWB, and closing
 * fields, calling PrepareAppend first when appending.
 */
using ImageGear.Core;
using ImageGear.Formats;
namespace A
{
    /// <summary>
    /// LY-derived handler whose overrides receive a YDB stream plus the RJB and TJB objects that RP
    /// and PP create.
    /// </summary>
    internal class UJB : LY
    {
        /// <summary>
        /// Per-page state built by RP. D holds values from the descriptor and data fields, VB holds
        /// the result of OJB.NT read at the start of the page data, and ZK passes on VB's
        /// compression.
        /// </summary>
        public class RJB : IY
        {
            public QJB D;
            public OJB.MJB VB;
            public RJB()
            {
                // A new struct field is already 0. TP's first JWB flag for codes 128, 129 and 1 is
                // D.G == 1, so it stays false unless D.G is set elsewhere.
                this.D.G = 0;
            }
            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get
                {
                    return this.VB.ZK;
                }
            }
        }
        /// <summary>
        /// Metadata object built by CQ. P fills B from the stream and Q then sets N.
        /// </summary>
        public class SJB : KY
        {
            public SJB()
            {
            }
            /// <summary>
            /// Stores in B one GB value for each C field, in file order, taken right after that
            /// field's 8-byte header. A stream with no C field gives an empty array.
            /// </summary>
            public void P(YDB stream)
            {
                // Holds boxed ints until the scan ends, then they are copied into the int array B.
                System.Collections.ArrayList offsets = new System.Collections.ArrayList();
                stream.OB(0, (UDB)0);
                stream.BC = (DBB)1;
                new UJB.RJB();
                try
                {
                    while (true)
                    {
                        UJB.PJB fieldId;
                        ushort length = (ushort)stream.DC();
                        fieldId = (UJB.PJB)stream.FC();
                        short sequence = stream.DC();
                        // A length under 8 cannot cover its own header, so the scan ends here. It
                        // also ends at end of stream through the catch below.
                        if (length < 8)
                        {
                            break;
                        }
                        if (fieldId == UJB.PJB.C)
                        {
                            // The value is recorded before OB receives the body size, so it marks
                            // where the C field's body begins. The (int) cast narrows GB.
                            offsets.Add((int)stream.GB);
                            long skipped = stream.OB((long)(length - 8), (UDB)1);
                        }
                        else
                        {
                            long skipped = stream.OB((long)(length - 8), (UDB)1);
                        }
                    }
                }
                catch (System.IO.EndOfStreamException endOfStreamException)
                {
                }
                this.B = new int[offsets.Count];
                for (int i = 0; i < offsets.Count; i++)
                {
                    this.B[i] = (int)offsets[i];
                }
                // The same call with 0 and mode 0 that opened the method, made again once the
                // offsets are collected.
                stream.OB(0, (UDB)0);
            }
            public void Q()
            {
                // Q does not read B, so calling it before or after P gives the same tree.
                base.N = new ImageGear.Core.ImGearMetadataTree((ImageGear.Formats.ImGearMetadataFormats)6, 6);
            }
        }
        public class TJB : BY
        {
            public TJB()
            {
            }
        }
        /// <summary>
        /// Size of the length, id and sequence header that opens every field. The literal 8 in the
        /// scans and length checks is this value.
        /// </summary>
        private const ushort FieldHeaderLength = 8;
        /// <summary>
        /// Fixed byte runs written by WritePageHeader. The first two follow the 10-byte name in the
        /// F field (8 + 10 + 6 + 5 = 29, the F length written). The last two sit inside the Q
        /// field.
        /// </summary>
        private static byte[] DocumentHeaderData1;
        private static byte[] DocumentHeaderData2;
        private static byte[] DescriptorPrefix;
        private static byte[] DescriptorSuffix;
        /// <summary>
        /// Ids compared with the 32-bit id of each field header. The writers use the same values as
        /// literals; for example, 3551111168 is G and 3551066880 is C.
        /// </summary>
        internal enum PJB : uint
        {
            A = 3551059712u,
            B = 3551125248u,
            C = 3551066880u,
            D = 3551132416u,
            E = 3550935808u,
            F = 3551045632u,
            G = 3551111168u,
            H = 3551047424u,
            I = 3551112960u,
            J = 3551054080u,
            K = 3551119616u,
            L = 3555654400u,
            M = 3550916352u,
            N = 3551632128u,
            O = 3551053568u,
            P = 3551119104u,
            Q = 3550898944u,
            R = 3551292160u,
            S = 3551042304u,
            T = 3555629824u,
            U = 3551234560u,
            V = 201491456u
        }
        /// <summary>
        /// RP fills A (passed to GetResolutionUnits), B and C (resolution), D and E (size, later
        /// replaced from OJB.NT), F (data byte count) and H. TP reads G.
        /// </summary>
        internal struct QJB
        {
            public byte A;
            public short B;
            public short C;
            public short D;
            public short E;
            public ushort F;
            public byte G;
            public ImageGear.Core.ImGearResolution H;
        }
        static UJB()
        {
            byte[] headerData1 = new byte[] { 6, 1, 3, 212, 3, 82 };
            UJB.DocumentHeaderData1 = headerData1;
            byte[] headerData2 = new byte[] { 5, 24, 1, 12, 0 };
            UJB.DocumentHeaderData2 = headerData2;
            byte[] prefix = new byte[] { 3, 67, 1 };
            UJB.DescriptorPrefix = prefix;
            byte[] suffix = new byte[] { 9, 76, 2 };
            UJB.DescriptorSuffix = suffix;
        }
        public UJB()
        {
            // Every instance sets its format identity through InitializeFormat before use.
            this.InitializeFormat();
        }
        private void InitializeFormat()
        {
            // Fields A to D are set, B to D from POB.B with fixed ids.
            this.A = (ImageGear.Formats.ImGearFormats)7;
            this.B = POB.B(5705);
            this.C = POB.B(5716);
            this.D = POB.B(5729);
        }
        /// <summary>
        /// Counts C fields; WritePageHeader emits one C field per page. Unlike PT and SJB.P, this
        /// method makes no OB(0, mode 0) call before scanning. Any exception, not only end of
        /// stream, ends the count and returns the total so far.
        /// </summary>
        public override int WO(YDB stream, BY options)
        {
            int pageCount = 0;
            stream.BC = (DBB)1;
            new UJB.RJB();
            try
            {
                while (true)
                {
                    UJB.PJB fieldId;
                    ushort length = (ushort)stream.DC();
                    fieldId = (UJB.PJB)stream.FC();
                    short sequence = stream.DC();
                    if (length < 8)
                    {
                        break;
                    }
                    // The body size length - 8 goes to OB with mode 1 for every field; only C
                    // fields add to the count.
                    if (fieldId != UJB.PJB.C)
                    {
                        long skipped = stream.OB((long)(length - 8), (UDB)1);
                    }
                    else
                    {
                        pageCount++;
                        long skipped = stream.OB((long)(length - 8), (UDB)1);
                    }
                }
            }
            catch (System.Exception exception)
            {
            }
            return pageCount;
        }
        /// <summary>
        /// Chooses a decoder from VB.D.F, the compression byte OJB.NT read in RP, so info must come
        /// from RP. Codes 128, 129, 130 and 1 decode into page.DIB using height D.E and byte count
        /// D.F. Codes 131, 3, 6, 8, 10 and 11 each throw with their own message id. Any other value
        /// throws with a general one.
        /// </summary>
        public override void TP(ImageGear.Core.ImGearRasterPage page, YDB stream, IY info)
        {
            UJB.RJB pageInfo = (UJB.RJB)info;
            ImageGear.Core.ImGearPage rasterPage = page;
            byte compression = pageInfo.VB.D.F;
            switch (compression)
            {
                case 128:
                    {
                        JWB decoder = new JWB(pageInfo.D.G == 1, false);
                        // Each decoding branch calls OB with -4 and mode 1 before wrapping
                        // stream.FB in a KJB bounded by D.F, the data bytes left after OJB.NT.
                        stream.OB(-4, (UDB)1);
                        KJB dataStream = new KJB(stream.FB, stream.BC, false, 65535, pageInfo.D.F);
                        decoder.L(dataStream, 0, rasterPage.DIB, (int)pageInfo.D.E, 0, false, false, false);
                        return;
                    }
                case 129:
                    {
                        JWB decoder = new JWB(pageInfo.D.G == 1, false);
                        stream.OB(-4, (UDB)1);
                        KJB dataStream = new KJB(stream.FB, stream.BC, false, 65535, pageInfo.D.F);
                        decoder.P(dataStream, 0, rasterPage.DIB, (int)pageInfo.D.E, 0);
                        return;
                    }
                case 130:
                    {
                        // Unlike the other codes, this first JWB flag comes from VB.D.K and is
                        // true whenever K is not 1.
                        JWB decoder = new JWB((pageInfo.VB.D.K == 1 ? 0 : 1) != 0, false);
                        stream.OB(-4, (UDB)1);
                        KJB dataStream = new KJB(stream.FB, stream.BC, false, 65535, pageInfo.D.F);
                        decoder.M(dataStream, 0, rasterPage.DIB, (int)pageInfo.D.E, 0);
                        return;
                    }
                case 131:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(4893));
                        return;
                    }
                case 1:
                    {
                        JWB decoder = new JWB(pageInfo.D.G == 1, false);
                        stream.OB(-4, (UDB)1);
                        KJB dataStream = new KJB(stream.FB, stream.BC, false, 65535, pageInfo.D.F);
                        decoder.O(dataStream, 0, rasterPage.DIB, (int)pageInfo.D.E, 0);
                        return;
                    }
                case 3:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5740));
                        return;
                    }
                case 6:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5861));
                        return;
                    }
                case 8:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5150));
                        return;
                    }
                case 10:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5308));
                        return;
                    }
                case 11:
                    {
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5440));
                        return;
                    }
            }
            // Reached only by compression bytes that have no case above.
            ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)2, POB.B(5582));
        }
        /// <summary>
        /// Calls OB with 0 and mode 0, then returns true at the first C or L field. Returns false
        /// when a length under 8 is met or the scan throws, including at end of stream.
        /// </summary>
        internal bool PT(YDB stream)
        {
            long position = stream.OB(0, (UDB)0);
            stream.BC = (DBB)1;
            new UJB.RJB();
            try
            {
                while (true)
                {
                    UJB.PJB fieldId;
                    ushort length = (ushort)stream.DC();
                    fieldId = (UJB.PJB)stream.FC();
                    short sequence = stream.DC();
                    if (length < 8)
                    {
                        break;
                    }
                    if (fieldId == UJB.PJB.C)
                    {
                        return true;
                    }
                    if (fieldId == UJB.PJB.L)
                    {
                        return true;
                    }
                    long skipped = stream.OB((long)(length - 8), (UDB)1);
                }
            }
            catch (System.Exception exception)
            {
            }
            return false;
        }
        public override KY CQ(YDB stream, bool option, BY options)
        {
            // P must run on the stream before the object is returned; Q adds the tree afterwards.
            UJB.SJB metadata = new UJB.SJB();
            metadata.P(stream);
            metadata.Q();
            return metadata;
        }
        /// <summary>
        /// Width and height come from D.D and D.E, which RP overwrote with the OJB.NT values rather
        /// than the descriptor's. The single component of depth 1 matches the two-entry palette RP
        /// builds.
        /// </summary>
        public override ImageGear.Core.ImGearRasterPage UP(IY info)
        {
            UJB.RJB pageInfo = (UJB.RJB)info;
            int[] bitDepths = new int[] { 1 };
            ImageGear.Core.ImGearRasterPage imGearRasterPage = new ImageGear.Core.ImGearRasterPage((int)pageInfo.D.D, (int)pageInfo.D.E, new ImageGear.Core.ImGearColorSpace((ImageGear.Core.ImGearColorSpaceIDs)2), bitDepths, false);
            imGearRasterPage.DIB.ImageResolution = pageInfo.D.H;
            // info.AL is null unless RP was called with readMetadata set.
            imGearRasterPage.Metadata.Child = info.AL;
            return imGearRasterPage;
        }
        /// <summary>
        /// Looks for the closing G field of an existing stream. Returns false for an empty stream
        /// or one without G, which makes EQ fall back to OB(0, mode 0).
        /// </summary>
        private bool PrepareAppend(YDB stream)
        {
            // OB is called with mode 2 so that GB can be tested; a result of 0 means the stream
            // has no bytes to append to.
            stream.OB(0, (UDB)2);
            if (stream.GB == 0)
            {
                return false;
            }
            long position = stream.OB(0, (UDB)0);
            uint fieldId = 0;
            // Scans until a G field is read (3551111168 is PJB.G) or KB returns false for GB + 8,
            // so a header needing 8 more bytes is not read.
            while (stream.KB(stream.GB + 8) && fieldId != 3551111168)
            {
                ushort length = (ushort)stream.DC();
                fieldId = (uint)stream.FC();
                short sequence = stream.DC();
                if (fieldId == 3551111168)
                {
                    // -8 is the size of the header just read, so GB is left at the start of the G
                    // field that WriteDocumentEnd writes last.
                    long back = stream.OB(-8, (UDB)1);
                }
                else
                {
                    long skipped = stream.OB((long)(length - 8), (UDB)1);
                }
            }
            if (fieldId != 3551111168)
            {
                return false;
            }
            // Eight 255 bytes are written at offset 8. In a stream begun by WritePageHeader, that
            // offset is the name after the F field's 8-byte header, whose first eight bytes were
            // also written as 255.
            byte[] emptyName = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                emptyName[i] = 255;
            }
            long endPosition = stream.GB;
            stream.OB(8, (UDB)0);
            stream.IB(emptyName);
            // GB is restored to its value after the G search, so EQ's writes continue from there.
            long restored = stream.OB(endPosition, (UDB)0);
            return true;
        }
        /// <summary>
        /// Saves one page. The order is: optionally prepare for append, write the header fields,
        /// encode rows with the chosen compression, then write the end fields. The stream is set to
        /// BC 1 first, as the readers do.
        /// </summary>
        public override void EQ(ImageGear.Core.ImGearRasterPage page, YDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY options)
        {
            stream.BC = (DBB)1;
            UJB.TJB writeOptions = (UJB.TJB)options;
            using (XY converter = base.GQ(page, options, compression, saveOptions))
            {
                if (converter == null)
                {
                    // Throws with code 21, passing 6 and the requested compression as arguments,
                    // when base.GQ returns no converter.
                    ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)21, POB.B(31), new object[] { 6, (int)compression });
                }
                if (savingMode != (ImageGear.Formats.ImGearSavingModes)0)
                {
                    // The || short-circuits, so PrepareAppend runs only when JP accepts the
                    // stream. If either fails, OB(0, mode 0) is called, and GB then decides in
                    // WritePageHeader whether the F header is written.
                    if (!this.JP(stream) || !this.PrepareAppend(stream))
                    {
                        long position = stream.OB(0, (UDB)0);
                    }
                }
                this.WritePageHeader(page, stream, writeOptions, converter, compression);
                switch (compression)
                {
                    // Compressions 0 and 3 share PWB with ZZ 5. Compression 4 uses MWB, and 14
                    // uses NWB with a KJB size from OJB.MT() rather than 8153. Each encoder gets
                    // one converted row per loop pass from converter.K.
                    case (ImageGear.Formats.ImGearCompressions)0:
                    case (ImageGear.Formats.ImGearCompressions)3:
                        {
                            KJB dataStream = new KJB(stream.FB, stream.BC, false, 8153, page, stream, compression);
                            PWB encoder = new PWB(dataStream, false, false, page.DIB.Width, (ZZ)5, false, false);
                            encoder.Q();
                            for (int i = 0; i < page.DIB.Height; i++)
                            {
                                ImageGear.Core.ImGearArrayRef row = converter.K(page.DIB, i, converter);
                                int[] content = (int[])row.Content;
                                // A row whose Content is null is replaced by JDB.M(Width), so the
                                // encoder still gets Width entries.
                                if (content == null)
                                {
                                    content = JDB.M(page.DIB.Width);
                                }
                                // The last argument is true only for the final row; on a 100-row
                                // page that is i = 99.
                                encoder.S(stream, content, page.DIB.Width, (i == page.DIB.Height - 1 ? true : false));
                            }
                            // The encoder's R call comes before dataStream.NC(true), and the same
                            // order is kept in every branch.
                            encoder.R(true);
                            dataStream.NC(true);
                            break;
                        }
                    case (ImageGear.Formats.ImGearCompressions)4:
                        {
                            KJB dataStream = new KJB(stream.FB, stream.BC, false, 8153, page, stream, compression);
                            MWB encoder = new MWB(dataStream, false, false, page.DIB.Width);
                            encoder.Q();
                            for (int j = 0; j < page.DIB.Height; j++)
                            {
                                ImageGear.Core.ImGearArrayRef row = converter.K(page.DIB, j, converter);
                                int[] content = (int[])row.Content;
                                if (content == null)
                                {
                                    content = JDB.M(page.DIB.Width);
                                }
                                encoder.S(stream, content, page.DIB.Width, (j == page.DIB.Height - 1 ? true : false));
                            }
                            encoder.R();
                            dataStream.NC(true);
                            break;
                        }
                    case (ImageGear.Formats.ImGearCompressions)14:
                        {
                            KJB dataStream = new KJB(stream.FB, stream.BC, false, OJB.MT(), page, stream, compression);
                            NWB encoder = new NWB(dataStream, false, false, page.DIB.Width);
                            encoder.Q();
                            for (int k = 0; k < page.DIB.Height; k++)
                            {
                                ImageGear.Core.ImGearArrayRef row = converter.K(page.DIB, k, converter);
                                int[] content = (int[])row.Content;
                                if (content == null)
                                {
                                    content = JDB.M(page.DIB.Width);
                                }
                                encoder.S(stream, content, page.DIB.Width, (k == page.DIB.Height - 1 ? true : false));
                            }
                            encoder.R();
                            dataStream.NC(true);
                            break;
                        }
                    // Compressions 1 and 2, like any value with no case, write nothing between the
                    // header fields and the end fields.
                    case (ImageGear.Formats.ImGearCompressions)1:
                        break;
                    case (ImageGear.Formats.ImGearCompressions)2:
                        break;
                }
                // The end fields are written after the data in every case, including when no data
                // was encoded.
                this.WriteDocumentEnd(stream);
            }
        }
        public override BY PP()
        {
            return new UJB.TJB();
        }
        /// <summary>
        /// Offers the converter one supported layout: color space 3, one component, depth 1. GZ.U
        /// receives that list with the page and save options.
        /// </summary>
        public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool option)
        {
            System.Collections.ArrayList supported = new System.Collections.ArrayList();
            int index = supported.Add(new EZ((ImageGear.Core.ImGearColorSpaceIDs)3, 1, 0, null));
            return GZ.U(page, supported, saveOptions, option);
        }
        /// <summary>
        /// Accepts the stream only if KB allows 5 bytes, bytes 2 to 4 match one of three triplets,
        /// and PT then finds a C or L field.
        /// </summary>
        public override bool JP(YDB stream)
        {
            if (!stream.KB(5))
            {
                return false;
            }
            byte[] header = stream.LC(5);
            // The three triplets are the top three bytes of the ids PJB.E, PJB.F and PJB.A, taken
            // high byte first. Bytes 0 and 1 are not checked.
            if (!((header[2] == 211 && header[3] == 166 && header[4] == 251) || (header[2] == 211 && header[3] == 168 && header[4] == 168) || (header[2] == 211 && header[3] == 168 && header[4] == 223)) || !this.PT(stream))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Walks fields from the start to the image-data field (L) of page pageIndex, keeping the
        /// latest descriptor (E) seen on the way. Unlike the scans, it throws on bad lengths and
        /// has no catch, so end of stream propagates to the caller.
        /// </summary>
        public override IY RP(YDB stream, int pageIndex, bool readMetadata, BY options)
        {
            // Each C field adds one. After the first C, currentPage is 0; for pageIndex 2, the
            // first L field after the third C is the one used.
            int currentPage = -1;
            stream.BC = (DBB)1;
            UJB.RJB pageInfo = new UJB.RJB();
            long position = stream.OB(0, (UDB)0);
            // Only a starting value; each pass overwrites it with the id just read.
            UJB.PJB fieldId = UJB.PJB.E;
            bool searching = true;
            do
            {
                ushort length = (ushort)stream.DC();
                fieldId = (UJB.PJB)stream.FC();
                stream.DC();
                // A field must cover its own header, and a descriptor must also cover its 9-byte body.
                if (length < 8 || (fieldId == UJB.PJB.E && length < 17))
                {
                    throw new System.IO.InvalidDataException();
                }
                if (fieldId != UJB.PJB.E)
                {
                    if (fieldId != UJB.PJB.C)
                    {
                        if (fieldId != UJB.PJB.L)
                        {
                            long skipped = stream.OB((long)(length - 8), (UDB)1);
                        }
                        else
                        {
                            // Page 0 takes the first L field, whatever number of C fields came
                            // before it.
                            if (pageIndex == 0)
                            {
                                pageInfo.D.F = (ushort)(length - 8);
                            }
                            if (pageIndex == 0 || pageIndex == currentPage)
                            {
                                // Keeps the L body size in D.F and ends the loop. The body itself
                                // stays unread, so GB is left just after this field's header.
                                pageInfo.D.F = (ushort)(length - 8);
                                searching = false;
                            }
                            else
                            {
                                if (currentPage < pageIndex)
                                {
                                    long skipped = stream.OB((long)(length - 8), (UDB)1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The C body size goes to OB with mode 1 after counting.
                        currentPage++;
                        long skipped = stream.OB((long)(length - 8), (UDB)1);
                    }
                }
                else
                {
                    // The descriptor body is one byte followed by four shorts, 9 bytes. With the
                    // header that makes the 17 checked above, and length - 17 covers any extra
                    // bytes.
                    pageInfo.D.A = stream.LB();
                    pageInfo.D.B = stream.DC();
                    pageInfo.D.C = stream.DC();
                    pageInfo.D.D = stream.DC();
                    pageInfo.D.E = stream.DC();
                    // Resolution values are stored as whole numbers with denominator 1; the unit
                    // comes from the descriptor's first byte.
                    pageInfo.D.H.XNumerator = (int)pageInfo.D.B;
                    pageInfo.D.H.XDenominator = 1;
                    pageInfo.D.H.YNumerator = (int)pageInfo.D.C;
                    pageInfo.D.H.YDenominator = 1;
                    pageInfo.D.H.Units = this.GetResolutionUnits(pageInfo.D.A);
                    long skipped = stream.OB((long)(length - 17), (UDB)1);
                }
            }
            while (searching);
            // OJB.NT reads from the start of the L body. The difference between GB after and
            // before the call is the number of bytes it took.
            long dataStart = stream.GB;
            pageInfo.VB = OJB.NT(stream);
            // Width and height from OJB.NT replace the descriptor's values, so UP and TP use
            // these.
            pageInfo.D.D = pageInfo.VB.D.D;
            pageInfo.D.E = pageInfo.VB.D.E;
            long dataEnd = stream.GB;
            // Leaves in D.F the data bytes after what NT read. For example, an L length of 1008
            // gives 1000; if NT took 40, 960 remain. If nothing remains, VB.D.J is used instead.
            if ((long)pageInfo.D.F - (dataEnd - dataStart) <= 0)
            {
                pageInfo.D.F = pageInfo.VB.D.J;
            }
            else
            {
                pageInfo.D.F = (ushort)((long)pageInfo.D.F - (dataEnd - dataStart));
            }
            // Two-entry palette: index 0 is black and index 1 is white, both with Reserved set to
            // 0.
            pageInfo.CL = new ImageGear.Core.ImGearRGBQuad[2];
            pageInfo.CL[1].Blue = pageInfo.CL[1].Green = pageInfo.CL[1].Red = 255;
            pageInfo.CL[0].Blue = pageInfo.CL[0].Green = pageInfo.CL[0].Red = 0;
            ref ImageGear.Core.ImGearRGBQuad white = ref pageInfo.CL[1];
            ref ImageGear.Core.ImGearRGBQuad black = ref pageInfo.CL[0];
            byte reserved = 0;
            black.Reserved = reserved;
            white.Reserved = reserved;
            if (readMetadata)
            {
                // Nine leaves with ids 1001 to 1009. They mix OJB.NT values (D, E, I, H, F, K)
                // with descriptor values (resolutions B and C, and unit byte A).
                pageInfo.AL = new ImageGear.Core.ImGearMetadataTree((ImageGear.Formats.ImGearMetadataFormats)6, 6);
                int widthIndex = pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1001, pageInfo.VB.D.D, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
                pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1002, pageInfo.VB.D.E, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
                int thirdIndex = pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1003, pageInfo.VB.D.I, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
                pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1004, pageInfo.D.B, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
                int yResolutionIndex = pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1005, pageInfo.D.C, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
                pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1006, pageInfo.VB.D.H, (ImageGear.Formats.ImGearNativeDataTypes)2, false));
                pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1007, pageInfo.D.A, (ImageGear.Formats.ImGearNativeDataTypes)2, false));
                int compressionIndex = pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1008, pageInfo.VB.D.F, (ImageGear.Formats.ImGearNativeDataTypes)2, false));
                pageInfo.AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf((ImageGear.Formats.ImGearMetadataFormats)6, 1009, pageInfo.VB.D.K, (ImageGear.Formats.ImGearNativeDataTypes)4, false));
            }
            return pageInfo;
        }
        /// <summary>
        /// Maps the descriptor unit byte to resolution units: 0 gives 4, 1 gives 5, anything else
        /// gives 0. WritePageHeader writes 1 for units 3, 5 and 1, and 0 for units 2 and 4. Units 3
        /// therefore read back as 5, and a page saved with base 2 reads back as units 0.
        /// </summary>
        private ImageGear.Core.ImGearResolutionUnits GetResolutionUnits(byte unitBase)
        {
            ImageGear.Core.ImGearResolutionUnits units = (ImageGear.Core.ImGearResolutionUnits)0;
            switch (unitBase)
            {
                case 0:
                    {
                        units = (ImageGear.Core.ImGearResolutionUnits)4;
                        break;
                    }
                case 1:
                    {
                        units = (ImageGear.Core.ImGearResolutionUnits)5;
                        break;
                    }
                default:
                    {
                        units = (ImageGear.Core.ImGearResolutionUnits)0;
                        break;
                    }
            }
            return units;
        }
        private void WriteDocumentEnd(YDB stream)
        {
            stream.IB((ushort)8);
            stream.IB(3551132416);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB(3551112960);
            stream.IB((ushort)0);
            stream.IB((ushort)16);
            stream.IB(3551111168);
            stream.IB((ushort)0);
            byte[] emptyName = new byte[8];
            UAB.O(emptyName, 255);
            stream.IB(emptyName);
        }
        /// <summary>
        /// Writes every field that goes before the image data. Their lengths match the bytes
        /// written: a bodyless field is 8, and each other length is 8 plus its body.
        /// </summary>
        private void WritePageHeader(ImageGear.Core.ImGearRasterPage page, YDB stream, UJB.TJB options, XY converter, ImageGear.Formats.ImGearCompressions compression)
        {
            // Only when GB is 0 does the F field come first; it holds 10 name bytes and the two
            // DocumentHeaderData runs (8 + 10 + 6 + 5 = 29). Appended pages skip it.
            if (stream.GB == 0)
            {
                UJB.RJB pageInfo = new UJB.RJB();
                stream.IB((ushort)29);
                stream.IB(3551045632);
                stream.IB((ushort)0);
                byte[] documentName = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0, 0 };
                stream.IB(documentName);
                stream.IB(UJB.DocumentHeaderData1);
                stream.IB(UJB.DocumentHeaderData2);
            }
            // H and J are header-only fields of length 8.
            stream.IB((ushort)8);
            stream.IB(3551047424);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB(3551054080);
            stream.IB((ushort)0);
            // M field of 23 bytes: 8 header, 2 unit bytes, 4 for the two 14400 values, 3 + 3 for
            // width and height, and 3 zero bytes.
            stream.IB((ushort)23);
            stream.IB(3550916352);
            stream.IB((ushort)0);
            ImageGear.Core.ImGearResolution imageResolution = (ImageGear.Core.ImGearResolution)page.DIB.ImageResolution;
            byte unitBase = 5;
            byte descriptorUnitBase = 5;
            // Units 3, 5 and 1 are converted to 5 and written as base 1. Units 2 and 4 are
            // converted to 4 and written as base 0. Any other unit is written as base 2 and left
            // unconverted.
            if (imageResolution.Units == (ImageGear.Core.ImGearResolutionUnits)3 || imageResolution.Units == (ImageGear.Core.ImGearResolutionUnits)5 || imageResolution.Units == (ImageGear.Core.ImGearResolutionUnits)1)
            {
                unitBase = 1;
                descriptorUnitBase = 1;
                imageResolution.ConvertUnits((ImageGear.Core.ImGearResolutionUnits)5);
            }
            else if (imageResolution.Units == (ImageGear.Core.ImGearResolutionUnits)2 || imageResolution.Units == (ImageGear.Core.ImGearResolutionUnits)4)
            {
                unitBase = 0;
                descriptorUnitBase = 0;
                imageResolution.ConvertUnits((ImageGear.Core.ImGearResolutionUnits)4);
            }
            else
            {
                unitBase = 2;
                descriptorUnitBase = 2;
            }
            stream.IB(unitBase);
            stream.IB(unitBase);
            // Width and height are also written scaled to 14400 per resolution unit.
            ushort unitsPerBase = 14400;
            stream.IB(unitsPerBase);
            stream.IB(unitsPerBase);
            // A zero XNumerator is treated as 1 so the division cannot fail. For example, 1728
            // pixels at 200 gives 14400 × 1728 / 200 = 124416.
            int width = (unitsPerBase * page.DIB.Width) / (imageResolution.XNumerator == 0 ? 1 : imageResolution.XNumerator);
            byte[] widthBytes = new byte[4];
            FBB.O((uint)width, widthBytes, 0, (DBB)1);
            // Of the four bytes FBB.O fills with byte order DBB 1, only indices 1 to 3 are
            // written, so the value takes 3 bytes.
            stream.IB(widthBytes, 1, 3);
            int height = (unitsPerBase * page.DIB.Height) / (imageResolution.YNumerator == 0 ? 1 : imageResolution.YNumerator);
            byte[] heightBytes = new byte[4];
            FBB.O((uint)height, heightBytes, 0, (DBB)1);
            stream.IB(heightBytes, 1, 3);
            byte[] zeros = new byte[3];
            stream.IB(zeros);
            // K, C and O are header-only fields. C is the one WO counts and that SJB.P, PT and RP
            // use to mark a page.
            stream.IB((ushort)8);
            stream.IB(3551119616);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB(3551066880);
            stream.IB((ushort)0);
            stream.IB((ushort)8);
            stream.IB(3551053568);
            stream.IB((ushort)0);
            // Q field of 28 bytes: 8 header, 3 prefix, 2 for 2123, 2 unit bytes, 4 for the two
            // 14400 values, 3 suffix, and 3 + 3 for the scaled size.
            stream.IB((ushort)28);
            stream.IB(3550898944);
            stream.IB((ushort)0);
            stream.IB(UJB.DescriptorPrefix);
            stream.IB((ushort)2123);
            stream.IB(descriptorUnitBase);
            stream.IB(descriptorUnitBase);
            stream.IB(unitsPerBase);
            stream.IB(unitsPerBase);
            stream.IB(UJB.DescriptorSuffix);
            stream.IB(widthBytes, 1, 3);
            stream.IB(heightBytes, 1, 3);
            // R field of 32 bytes: 8 header plus a 24-byte body of fixed values.
            stream.IB((ushort)32);
            stream.IB(3551292160);
            stream.IB((ushort)0);
            stream.IB((byte)1);
            stream.IB((byte)23);
            stream.IB(zeros);
            stream.IB(zeros);
            stream.IB((ushort)0);
            stream.IB((ushort)11520);
            stream.IB((byte)0);
            stream.IB(zeros);
            stream.IB(zeros);
            stream.IB((ushort)0);
            stream.IB((ushort)11520);
            stream.IB((byte)1);
            // E descriptor of 17 bytes, the minimum RP accepts. Its layout (unit byte, X and Y
            // resolution, width, height) is the one RP reads back. Each ushort cast keeps only the
            // low 16 bits.
            stream.IB((ushort)17);
            stream.IB(3550935808);
            stream.IB((ushort)0);
            stream.IB(descriptorUnitBase);
            stream.IB((ushort)imageResolution.XNumerator);
            stream.IB((ushort)imageResolution.YNumerator);
            stream.IB((ushort)page.DIB.Width);
            stream.IB((ushort)page.DIB.Height);
            // P is the last header-only field; EQ's encoding branch writes next.
            stream.IB((ushort)8);
            stream.IB(3551119104);
            stream.IB((ushort)0);
        }
    }
}
