using System;

using PixTools.PixCore;
using PixTools.PixScan;

namespace PixTools.PixSimpleScan
{
    /// <summary>
    /// This class implements simple building blocks that allow you to easily
    /// create applications that use PixTools.PixScan functionality. All it 
    /// needs is your suggestions how to process a page from ProcessScannedPage.
    /// </summary>
    public abstract class ScannerBase
    {
        #region events

        /// <summary>
        /// Optional; with no subscribers each service event returns its default flow.
        /// </summary>
        public event EventHandler<ServiceEventArgs> OnService;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of ScannerBase class with a specified scan driver.
        /// </summary>
        /// <param name="scanner">The scan driver to use while scanning.</param>
        public ScannerBase(ScanDriver scanner)
        {
            // The same field holds either driver kind; DoScan checks the driver type before
            // reading the FlipFlop tag.
            m_Scanner = scanner;
        }

        /// <summary>
        /// Initializes a new instance of ScannerBase class with a specified file driver.
        /// </summary>
        /// <param name="fileDriver">The file driver to use while scanning.</param>
        public ScannerBase(ReadFileDriver fileDriver)
        {
            m_Scanner = fileDriver;
        }

        #endregion

        #region interfaces

        /// <summary>
        /// You shoud override this function to define how a scanned page should be
        /// processed, e.g. save it to a file, or create a new document, or whatever.
        /// </summary>
        /// <param name="pageSide">The scanned page</param>
        /// <returns>Value indicating whether to continue scanning.</returns>
        public abstract ScanFlowType ProcessScannedPage(PageSide pageSide);

        #endregion

        /// <summary>Use this function to create default pipe.</summary>
        public void ScanBase()
        {
            // The pipe is disposed when scanning ends, including when the loop throws.
            using (PipeProcess process = new PipeProcess(CurrentDriver, new ToPixImageDriver()))
            {
                DoScan(process);
            }
        }

        /// <summary>
        /// Runs pages until a handler or a service event yields StopScan. A single-sided simplex
        /// dial is changed to Double during ADF scanning and is set back at feeder-empty and in the
        /// finally block.
        /// </summary>
        private void DoScan(PipeProcess process)
        {
            // We need to return this value from this function.
            // We set default value ScanFlowType.Continue,
            // because that we want to scan until an error.
            ScanFlowType returnFlow = ScanFlowType.ContinueScan;

            // Getting scan type. It is used for the single sided ADF copier driver
            // only, where the user sets the "dial" for the scanner itself. So, we 
            // should save it here, because it can be overwritten with the 
            // SED driver during the scanning.
            int flipDial = -1;
            // Only scan drivers that expose FlipFlop are read; otherwise flipDial stays at -1 and
            // nothing is restored.
            if (m_Scanner.IsisDriver.DriverInfo.DriverType == DriverType.Scan &&
                m_Scanner.TagExists(TagId.FlipFlop))
            {
                flipDial = (int)m_Scanner.GetTag(TagId.FlipFlop).Value;
            }

            // The finally block restores the dial even when an invalid-parameter exception or an
            // unexpected exception leaves the loop.
            try
            {
                // Every branch below assigns returnFlow, so each run must end with a handler
                // decision.
                while (returnFlow == ScanFlowType.ContinueScan)
                {
                    try
                    {
                        // Running the device
                        PageSide pageSide = process.Run();

                        // After the first ADF page the driver is switched from SingleSidedSimplex
                        // to Double; the user's setting is held in flipDial for restoring.
                        if ((pageSide.SideSource == SideSource.ADF) &&
                            m_Scanner.TagExists(TagId.FlipFlop) &&
                            (PixScanType)m_Scanner.GetTag(TagId.FlipFlop).Value == PixScanType.SingleSidedSimplex)
                        {
                            m_Scanner.SetTag(new Tag<PixScanType>(TagId.FlipFlop, PixScanType.Double));
                        }

                        // Check if we are encountering a HW separator
                        if (pageSide.HWSeparator)
                        {
                            // Separators are not passed to ProcessScannedPage; the default is to
                            // continue past them.
                            returnFlow = ProcessServiceEvent(ServiceEventType.HWJobSeparator, null, ScanFlowType.ContinueScan);
                        }
                        else
                            returnFlow = ProcessScannedPage(pageSide);

                        // Skipped when the page handler already asked to stop, so a stop request
                        // is not overridden by the event's default.
                        if (pageSide.SideSource == SideSource.FlatbedSingleSided && returnFlow == ScanFlowType.ContinueScan)
                        {
                            returnFlow = ProcessServiceEvent(ServiceEventType.FeederEmpty, null, ScanFlowType.StopScan);
                        }
                    }
                    catch (PixPaperJamException ppje)
                    {
                        // Defaults to StopScan; a handler may set ContinueScan to retry after
                        // clearing the jam.
                        returnFlow = ProcessServiceEvent(ServiceEventType.PaperJam, ppje, ScanFlowType.StopScan);
                    }
                    catch (PixFeederEmptyException pfee)
                    {
                        // Restores the user's dial before the event, so a handler that continues
                        // scanning starts from the original mode.
                        if (flipDial == (int)PixScanType.SingleSidedSimplex)
                        {
                            m_Scanner.SetTag(new Tag<PixScanType>(TagId.FlipFlop, (PixScanType)flipDial));
                        }
                        returnFlow = ProcessServiceEvent(ServiceEventType.FeederEmpty, pfee, ScanFlowType.StopScan);
                    }
                    catch (PixException pe)
                    {
                        // Invalid parameters are rethrown to the caller instead of being reported
                        // as a ScanError. The new exception has no message or inner exception.
                        if (pe is PixInvalidParameterException)
                        {
                            throw new PixInvalidParameterException();
                        }
                        // Any other PixException stops by default unless a handler chooses to
                        // continue.
                        returnFlow = ProcessServiceEvent(ServiceEventType.ScanError, pe, ScanFlowType.StopScan);
                    }
                }
            }
            finally
            {
                // If we were using single-sided feeder, then set the scan mode value
                // which the user wanted.
                if (flipDial == (int)PixScanType.SingleSidedSimplex &&
                    (PixScanType)m_Scanner.GetTag(TagId.FlipFlop).Value != PixScanType.SingleSidedSimplex)
                {
                    m_Scanner.SetTag(new Tag<PixScanType>(TagId.FlipFlop, (PixScanType)flipDial));
                }
            }
        }


        /// <summary>
        /// Returns the default flow when nobody subscribes; otherwise it returns whatever the last
        /// handler left in ScanControl.
        /// </summary>
        private ScanFlowType ProcessServiceEvent(ServiceEventType eventType, Exception currentException, ScanFlowType defaultScanFlowType)
        {
            ServiceEventArgs seArgs = new ServiceEventArgs(eventType, currentException);
            // Set before raising so handlers can read the default and change it only when they
            // need to.
            seArgs.ScanControl = defaultScanFlowType;

            // Checked because raising an event with no subscribers would throw
            // NullReferenceException.
            if (OnService != null)
            {
                OnService(this, seArgs);
            }

            return seArgs.ScanControl;
        }
        
        /// <summary>The driver that is scanning at this moment.</summary>
        /// <value>The associated DriverWrapper instance.</value>
        public DriverWrapper CurrentDriver { get { return m_Scanner; } }


        #region private members
        private DriverWrapper m_Scanner;
        #endregion
    }
}
