using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Recognises drawing exchange (DXF) files by their first group: code 0 starting a SECTION. The drawing
    /// opens as a DWG page, whose engine reads both.
    /// </summary>
    internal class DXFFormatFilter : CADFormatFilter
    {
        internal DXFFormatFilter()
        {
            IQ();
        }

        public override bool JP(VDB vdb)
        {
            byte[] buf = new byte[64];
            int read = vdb.NB(buf, 0, buf.Length);
            string[] lines = System.Text.Encoding.ASCII.GetString(buf, 0, read).Split('\n');
            return lines.Length > 2 && lines[0].Trim() == "0" && lines[1].Trim() == "SECTION";
        }

        protected override ImGearPage KP(VDB vdb, CADSettings cqd)
        {
            return new ImageGear.Formats.CAD.ImGearDWGPage(vdb, cqd);
        }

        protected override void IQ()
        {
            A = ImGearFormats.DXF;
            B = "DXF";
            C = "dxf";
            D = "image/vnd.dxf";
            F = "Drawing Exchange Format";
        }
    }
}
