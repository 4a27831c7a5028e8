/*
 * Adds a trial mode to the watermark handler: at the start of an operation a modal evaluation
 * dialog is shown, at most once per repeat interval unless the operation involves a shape. A
 * thread-pool timer sets m_bIsTimeToShow. OnOperationStart shows the dialog, clears the flag and
 * restarts the timer. Setting the mode to Watermark through this class sets the flag and stops the
 * timer.
 */
using System;
using System.Threading;
using ImageGear.Core;

namespace ImageGear.Evaluation
{
    class CImGearEvaluationTrialDialogMode : CImGearEvaluationHandler, IDisposable
    {
        /// <summary>
        /// Created with no due time or period in Init, so it does not fire until ChangeTimer arms
        /// it.
        /// </summary>
        System.Threading.Timer m_oTimer;
        bool m_bIsTimeToShow;
        CImGearEvaluationDialog m_oDialog = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CImGearEvaluationTrialDialogMode()
        {
            Init();
        }

        /// <summary>
        /// Gets and sets evaluation mode
        /// </summary>
        public new ImGearEvaluationMode EvaluationMode
        {
            get { return base.EvaluationMode; }
            // This hides the base property with new, so only calls made through this type run this
            // setter. Init uses it with TrialDialog before the timer exists, which is safe because
            // only Watermark touches the timer.
            set
            {
                base.EvaluationMode = value;
                if (value == ImGearEvaluationMode.Watermark)
                {
                    m_bIsTimeToShow = true;
                    // A period of -1 is Timeout.Infinite, which stops the timer.
                    ChangeTimer(-1);
                }
            }
        }

        /// <summary>
        /// Number of miliseconds between evaluation dialog appearance
        /// </summary>
        public long EvaluationDialogRepeatInterval
        {
            // 300000 ms is five minutes.
            get { return 300000; }
        }

        /// <summary>
        /// Gets underlying dialog
        /// </summary>
        public CImGearEvaluationDialog EvaluationDialog
        {
            get { return m_oDialog; }
        }

        /// <summary>
        /// Called on new operation start
        /// </summary>
        /// <param name="isOperationWithShape">Indicates if operation is with shape</param>
        public override void OnOperationStart(bool isOperationWithShape)
        {
            if (this.EvaluationMode != ImGearEvaluationMode.TrialDialog) return;
            // Outside of shape operations, the dialog appears only after the timer has set the
            // flag.
            if (m_bIsTimeToShow == false && isOperationWithShape == false) return;
            if (m_oDialog != null)
            {
                // lockObj stays held while the modal dialog is open, so watermark work and slot
                // polling in the base class wait until it closes.
                lock (lockObj)
                {
                    ShowEvaluationServicesDialog();
                }
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_INVALIDPARAMETER, "@Evaluation dialog creation error@@@@@Errors@@ImGearException");
            }

            m_bIsTimeToShow = false;

            // The first callback comes one interval from now and then repeats every interval.
            ChangeTimer(EvaluationDialogRepeatInterval);
        }

        void ShowEvaluationServicesDialog()
        {
            // Skips ShowDialog when the form is already visible; calling ShowDialog on a visible
            // form throws.
            if (!m_oDialog.Visible)
            {
                System.Windows.Forms.DialogResult eResult = m_oDialog.ShowDialog();
            }
        }

        void ChangeTimer(Int64 p_lTime)
        {
            m_oTimer.Change(p_lTime, p_lTime);
        }

        void TimerFunc(Object p_oObject)
        {
            // Runs on a thread-pool thread and does nothing except set the flag that
            // OnOperationStart reads.
            m_bIsTimeToShow = true;
        }

        /// <summary>
        /// Performs object cleanup in a deterministic manner
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called by user or finalizer to clean up object
        /// </summary>
        protected virtual void Dispose(Boolean p_bDisposing)
        {
            if (p_bDisposing)
            {
                if (m_oTimer != null) m_oTimer.Dispose();
            }
            // The reference is dropped whether or not disposing is true; the timer itself is
            // disposed only on the disposing path.
            m_oTimer = null;
        }

        void Init()
        {
            this.EvaluationMode = ImGearEvaluationMode.TrialDialog;
            m_oDialog = new CImGearEvaluationDialog();
            m_bIsTimeToShow = true;
            m_oTimer = new System.Threading.Timer(new TimerCallback(TimerFunc));
        }
    }
}
