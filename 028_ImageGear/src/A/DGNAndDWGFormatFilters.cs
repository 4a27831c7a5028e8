/*
 * Two CAD format filters, one for DGN and one for DWG, live here. Each one recognizes its format
 * from the data in a VDB, fills in its format identity and strings through IQ when it is
 * constructed, and builds the matching page object in KP. The DGN check first tries an OLE storage
 * test and then five fixed byte signatures. The DWG check compares four bytes against the text
 * "AC10".
 */
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    internal class DGNFormatFilter : CADFormatFilter
    {
        internal DGNFormatFilter()
        {
            IQ();
        }

        static readonly byte[][] Signatures = new byte[][]{
            new byte[]{ 8,  9, 254, 2, 1, 8},   // DGN
            new byte[]{200,  9, 254, 2, 1, 8},  // DGN
            new byte[]{200,  9, 254, 2, 8, 1},  // DGN
            new byte[]{  8,  5,  23, 0, 0, 0},
            new byte[]{200,  5,  23, 0, 0, 0}
        };

        public override bool JP(VDB vdb)
        {
            // A positive OleStorageInspector result accepts the data at once; otherwise the fixed
            // signatures are tried in order.
            if (OleStorageInspector.B(vdb.FB, KSD.B(35048)))
                return true;

            for (int i = 0; i < Signatures.Length; i++)
            {
                // The stream is rewound to offset 0 before every attempt, so each signature is
                // compared against the first bytes, not against bytes after an earlier read.
                vdb.OB(0L, RDB.Begin);
                byte[] buf = new byte[Signatures[i].Length];
                vdb.MB(buf, 0, buf.Length);
                if (MatchesSignature(Signatures[i], buf))
                    return true;
            }
            return false;
        }

        protected override ImGearPage KP(VDB vdb, CADSettings cqd)
        {
            return new ImageGear.Formats.CAD.ImGearDGNPage(vdb, cqd);
        }

        protected override void IQ()
        {
            A = ImGearFormats.DGN;
            B = KSD.B(32580);
            C = KSD.B(35067);
            D = KSD.B(35116);
            F = KSD.B(35127);
        }

        /// <summary>
        /// Only the first buf1.Length bytes are compared. For example, read bytes 200,9,254,2,8,1
        /// fail the first two signatures and match the third.
        /// </summary>
        bool MatchesSignature(byte[] buf1, byte[] buf2)
        {
            for (int i = 0; i < buf1.Length; i++)
            {
                if (buf1[i] != buf2[i])
                    return false;
            }
            return true;
        }
    }
    internal class DWGFormatFilter : CADFormatFilter
    {
        internal DWGFormatFilter()
        {
            IQ();
            // Two control parameters are registered: one defaults to an empty string and one
            // defaults to false.
            G.B(new ImGearControlParameter(KSD.B(35226), ""));
            G.B(new ImGearControlParameter(KSD.B(35243), false));
        }

        public override bool JP(VDB vdb)
        {
            // The bytes are read from the current position, and && stops reading at the first byte
            // that does not match.
            return
                vdb.LB() == (int)'A' &&
                vdb.LB() == (int)'C' &&
                vdb.LB() == (int)'1' &&
                vdb.LB() == (int)'0';
        }

        protected override ImGearPage KP(VDB vdb, CADSettings cqd)
        {
            return new ImageGear.Formats.CAD.ImGearDWGPage(vdb, cqd);
        }

        protected override void IQ()
        {
            A = ImGearFormats.DWG;
            B = KSD.B(35158);
            C = KSD.B(35165);
            D = KSD.B(35188);
            F = KSD.B(35199);
        }
    }
}
