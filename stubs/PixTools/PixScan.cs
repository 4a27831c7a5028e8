// Stand-in for the absent scanning SDK (namespace PixTools.PixScan) and for the scanner device behind it:
// a flatbed that always has a sheet on the glass, or a document feeder loaded with sheets (pages, job
// separators, a page that jams once).
// It hands out small pages it draws itself; only the members the scan-loop library 066 calls.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PixTools.PixCore;

namespace PixTools.PixScan
{
    /// <summary>The scan-mode dial of a feeder scanner (the FlipFlop tag).</summary>
    public enum PixScanType
    {
        SingleSidedSimplex,
        Double
    }

    /// <summary>A sheet loaded into the stand-in's feeder.</summary>
    public enum FeederSheet
    {
        Page,
        /// <summary>A job separator sheet.</summary>
        Separator,
        /// <summary>A page that jams once; fed again after the jam, it scans.</summary>
        Jam
    }

    /// <summary>A scanner driver, as a page source.</summary>
    public class ScanDriver : DriverWrapper
    {
        private readonly bool m_Feeder;
        private readonly List<FeederSheet> m_Sheets = new List<FeederSheet>();
        private int m_PagesScanned;

        /// <summary>A flatbed scanner: every run scans the sheet on the glass.</summary>
        public ScanDriver() : base(DriverType.Scan) { }

        /// <summary>A feeder scanner loaded with the given number of sheets; its dial is at single-sided.</summary>
        public ScanDriver(int sheetsInFeeder) : this(Enumerable.Repeat(FeederSheet.Page, sheetsInFeeder).ToArray()) { }

        /// <summary>A feeder scanner loaded with the given sheets, in feeding order.</summary>
        public ScanDriver(params FeederSheet[] sheets) : base(DriverType.Scan)
        {
            m_Feeder = true;
            m_Sheets.AddRange(sheets);
            SetTag(new Tag<PixScanType>(TagId.FlipFlop, PixScanType.SingleSidedSimplex));
        }

        internal override PageSide ReadPage()
        {
            bool separator = false;
            if (m_Feeder)
            {
                if (m_Sheets.Count == 0)
                {
                    throw new PixFeederEmptyException("The feeder is empty.");
                }
                if (m_Sheets[0] == FeederSheet.Jam)
                {
                    // once the jam is cleared the sheet is fed again as a page
                    m_Sheets[0] = FeederSheet.Page;
                    throw new PixPaperJamException("Paper jam.");
                }
                separator = m_Sheets[0] == FeederSheet.Separator;
                m_Sheets.RemoveAt(0);
            }
            m_PagesScanned++;
            PageSide page = new PageSide(new PixImage(DrawPage(m_PagesScanned), ColorFormat.Rgb24),
                m_Feeder ? SideSource.ADF : SideSource.FlatbedSingleSided);
            page.HWSeparator = separator;
            return page;
        }

        /// <summary>A small white page with a black band whose place tells the page number.</summary>
        private static Bitmap DrawPage(int number)
        {
            Bitmap page = new Bitmap(85, 110, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 5, 5 + (number * 10) % 95, 75, 8);
            }
            return page;
        }
    }
}
