using System;

using PixTools.PixCore;
using PixTools.PixScan;

namespace PixTools.PixSimpleScan
{
    /// <summary>
    /// This class implements bulding block that allows you to easily
    /// create such applications that use PixTools.PixScan functionality.
    /// This block is created when one needs to support a page event only.
    /// </summary>
    public class SimpleScanner : ScannerBase
    {
        #region events

        /// <summary>
        /// This event occurs after processing of a next scanned page.
        /// </summary>
        public event EventHandler<PageEventArgs> OnPage;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of SimpleScanner class with a specified scan driver.
        /// </summary>
        /// <param name="scanner">The scan driver to use while scanning.</param>
        public SimpleScanner(ScanDriver scanner) : base(scanner) { }

        /// <summary>
        /// Initializes a new instance of SimpleScanner class with a specified file driver.
        /// </summary>
        /// <param name="fileDriver">The file driver to use while scanning.</param>
        public SimpleScanner(ReadFileDriver fileDriver) : base(fileDriver) { }

        #endregion

        #region interfaces

        /// <summary>Use this function go scan with the default pipe.</summary>
        public void Scan()
        {
            // Refuses to scan without a page handler, because ProcessScannedPage raises OnPage
            // directly.
            if (OnPage != null)
            {
                this.ScanBase();
            }
            else
            {
                // Thrown before any driver is used, so no pages are consumed.
                throw new PixSSNoSubscribersException();
            }
        }

        /// <summary>
        /// Here we implement event raising functionallity
        /// </summary>
        /// <param name="pageSide">The scanned page.</param>
        /// <returns>Value indicating whether to continue scanning.</returns>
        public override ScanFlowType ProcessScannedPage(PageSide pageSide)
        {
            // ScanControl starts at ContinueScan, so a handler that never sets it keeps scanning.
            PageEventArgs eventArgs = new PageEventArgs(pageSide);

            // Not null-checked here; Scan makes sure a subscriber exists, and removing the handler
            // during a scan would fail here.
            OnPage(this, eventArgs);
            // With several handlers the value left by the last one wins.
            return eventArgs.ScanControl;
        }

        #endregion
    }
}
