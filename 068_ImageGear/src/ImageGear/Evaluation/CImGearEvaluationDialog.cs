/*
 * Handlers for the evaluation dialog whose controls and event wiring are set up by
 * InitializeComponent in the designer part. The guide link passes its own label text to
 * Process.Start. The phone and email links put a string read from NativeString in front of their
 * label text before launching it. The purchase button launches a NativeString string, and the
 * register button shows a message box.
 */
using System.Windows.Forms;

namespace ImageGear.Evaluation
{
    partial class CImGearEvaluationDialog : Form
    {
        public CImGearEvaluationDialog()
        {
            InitializeComponent();
        }

        private void linkLabelEvaluationServicesGuide_LinkClicked(object p_oSender, LinkLabelLinkClickedEventArgs p_oEventArgs)
        {
            System.Diagnostics.Process oProcess = System.Diagnostics.Process.Start( linkLabelEvaluationServicesGuide.Text );
        }

        private void linkLabelPhoneSales_LinkClicked(object p_oSender, LinkLabelLinkClickedEventArgs p_oEventArgs)
        {
            // The phone and email handlers read the same string id as a prefix, so whatever text
            // either label shows is appended to that same prefix.
            System.Diagnostics.Process.Start(NativeString.Get(1361) + linkLabelPhoneSales.Text);
        }

        private void linkLabelEmailSales_LinkClicked(object p_oSender, LinkLabelLinkClickedEventArgs p_oEventArgs)
        {
            System.Diagnostics.Process oProcess = System.Diagnostics.Process.Start(NativeString.Get(1361) + linkLabelEmailSales.Text);
        }

        private void m_oButtonPurchaseImageGear_Click(object p_oSender, System.EventArgs p_oEventArgs)
        {
            System.Diagnostics.Process oProcess = System.Diagnostics.Process.Start(NativeString.Get(1376));
        }

        private void m_oButtonRegisterImageGear_Click(object p_oSender, System.EventArgs p_oEventArgs)
        {
            string sCaption = this.Text;
            // The message box takes the form's title as its caption, so changing the form's Text
            // also changes this caption.
            MessageBox.Show(NativeString.Get(1449), sCaption, MessageBoxButtons.OK);
        }
    }
}
