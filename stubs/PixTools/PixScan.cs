// Stand-in for the absent scanning SDK (namespace PixTools.PixScan) and for the scanner device behind it:
// a flatbed that always has a sheet on the glass, or a document feeder loaded with a number of sheets.
// It hands out small pages it draws itself; only the members the scan-loop library 066 calls.
using System.Drawing;
using System.Drawing.Imaging;
using PixTools.PixCore;

namespace PixTools.PixScan
{
    /// <summary>The scan-mode dial of a feeder scanner (the FlipFlop tag).</summary>
    public enum PixScanType
    {
        SingleSidedSimplex,
        Double
    }

    /// <summary>A scanner driver, as a page source.</summary>
    public class ScanDriver : DriverWrapper
    {
        private readonly bool m_Feeder;
        private int m_SheetsInFeeder;
        private int m_PagesScanned;

        /// <summary>A flatbed scanner: every run scans the sheet on the glass.</summary>
        public ScanDriver() : base(DriverType.Scan) { }

        /// <summary>A feeder scanner loaded with the given number of sheets; its dial is at single-sided.</summary>
        public ScanDriver(int sheetsInFeeder) : base(DriverType.Scan)
        {
            m_Feeder = true;
            m_SheetsInFeeder = sheetsInFeeder;
            SetTag(new Tag<PixScanType>(TagId.FlipFlop, PixScanType.SingleSidedSimplex));
        }

        internal override PageSide ReadPage()
        {
            if (m_Feeder)
            {
                if (m_SheetsInFeeder == 0)
                {
                    throw new PixFeederEmptyException("The feeder is empty.");
                }
                m_SheetsInFeeder--;
            }
            m_PagesScanned++;
            return new PageSide(new PixImage(DrawPage(m_PagesScanned), ColorFormat.Rgb24),
                m_Feeder ? SideSource.ADF : SideSource.FlatbedSingleSided);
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
