using System;
using PixTools.PixCore;
using PixTools.PixScan;

namespace PixTools.PixSimpleScan
{
    /// <summary>
    /// The type of the return value that a scan flow expects from an event
    /// handler.
    /// </summary>
    public enum ScanFlowType
    {
        /// <summary>
        /// Ends the scan loop in ScannerBase after the current handler returns.
        /// </summary>
        StopScan,
        /// <summary>
        /// Keeps the loop running; the loop goes on only while the flow is this value.
        /// </summary>
        ContinueScan
    }

    /// <summary>
    /// Event arguments for the OnPage event.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        ///<summary>Creates a PageEventArgs instance.</summary>
        public PageEventArgs(PageSide page) { m_Page = page; }

        /// <summary>The scanned page.</summary>
        public PageSide Page { get { return m_Page; } }

        //ScanControl property
        #region ScanControl property
        private ScanFlowType m_ReturnValue = ScanFlowType.ContinueScan;

        /// <summary>Contains the awaited by scanner functions return value.</summary>
        public ScanFlowType ScanControl
        {
            // Defaults to ContinueScan, so a handler that never sets it keeps scanning.
            get { return m_ReturnValue; }
            // Written by the OnPage handler; the value is returned to the loop as the result of
            // ProcessScannedPage.
            set { m_ReturnValue = value; }
        }
        #endregion //ScanControl property

        /// <summary>Data members.</summary>
        private PageSide m_Page;        
    }


    /// <summary>
    /// Non-page situations reported through ScannerBase.OnService.
    /// </summary>
    public enum ServiceEventType
    {
        /// <summary>
        /// Raised both when the feeder reports empty and after each flatbed page, since a flatbed
        /// yields one page per run.
        /// </summary>
        FeederEmpty,
        PaperJam,
        HWJobSeparator,
        /// <summary>
        /// Covers any PixException other than paper jam, feeder empty or invalid parameter.
        /// </summary>
        ScanError
    }

    /// <summary>
    /// The loop sets ScanControl to an event-specific default before raising the event, so the
    /// field initializer is always overwritten there.
    /// </summary>
    public class ServiceEventArgs : EventArgs
    {
        ///<summary>Creates a ServiceEventArgs instance.</summary>
        public ServiceEventArgs(ServiceEventType type, Exception exception)
        {
            // Type and exception are fixed at creation; only ScanControl is meant to change.
            m_Type = type;
            // Null for separator and flatbed feeder-empty events, which have no exception behind
            // them.
            m_Exception = exception;
        }

        /// <summary>The type of the service event.</summary>
        public ServiceEventType Type { get { return m_Type; } }

        /// <summary>The exception that caused the event, if any.</summary>
        public Exception Exception { get { return m_Exception; } }

        //ScanControl property
        #region ScanControl property
        private ScanFlowType m_ReturnValue = ScanFlowType.ContinueScan;

        /// <summary>Contains the awaited by scanner functions return value.</summary>
        public ScanFlowType ScanControl
        {
            get { return m_ReturnValue; }
            set { m_ReturnValue = value; }
        }
        #endregion //ScanControl property

        /// <summary>Data members.</summary>
        private ServiceEventType m_Type;
        private Exception m_Exception;
    }

}
