using System;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;
using Tests.WinForms;
using TWAINScanning;
using Xunit;

namespace Tests.Devices;

/// <summary>
/// The program 021 (TWAINScanning) under Xvfb: its main form is made as Program.Main makes it (unlicensed), and
/// its menu items' handlers are called as their clicks call them, against the TWAIN stand-in (one sheet-fed
/// scanner, 2 pages a scan, 3 x 4 inches at the set resolution). Saving is not tested: every save of the form
/// leaves the format to the file name (UNKNOWN), and the core finds the extension by a hidden string.
/// </summary>
public class TWAINScanningTests
{
    private static T Field<T>(object form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    private static void Click(object form, string handler) =>
        form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });

    private static string Status(MainForm form) => Field<ToolStripStatusLabel>(form, "toolStripStatusLabel").Text;

    /// <summary>
    /// Starts the program's form, runs the job on it, and closes it as the window's close does. Each start is in
    /// an application domain of its own, as in a process of its own: the form's constructor registers the PDF
    /// filter, which a second registration in one process refuses.
    /// </summary>
    private static void WithMainForm(Action<MainForm> job)
    {
        AppDomain domain = AppDomain.CreateDomain("TWAINScanning", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            FormRunner runner = (FormRunner)domain.CreateInstanceAndUnwrap(typeof(FormRunner).Assembly.FullName, typeof(FormRunner).FullName);
            runner.Run(job);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    public sealed class FormRunner : MarshalByRefObject
    {
        public void Run(Action<MainForm> job)
        {
            MainForm form = new MainForm();
            try
            {
                job(form);
            }
            finally
            {
                form.GetType().GetMethod("MainForm_FormClosing", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, new FormClosingEventArgs(CloseReason.UserClosing, false) });
                form.Dispose();
            }
        }
    }

    /// <summary>File, Select Source..., then File, Acquire, With Scanner GUI: the source is opened first.</summary>
    private static ImGearDocument ScanWithScannerGUI(MainForm form)
    {
        Click(form, "selectDataSourceToolStripMenuItem_Click");
        Click(form, "withScannerGUIToolStripMenuItem_Click");
        return Field<ImGearDocument>(form, "igDocument");
    }

    [DisplayFact]
    public void SelectSourceOpensTheOneSourceOverTheTWAIN2ManagerAndEnablesAcquire()
    {
        WithMainForm(form =>
        {
            ToolStripMenuItem twain2 = Field<ToolStripMenuItem>(form, "tWAINToolStripMenuItem");
            // a 64-bit process is held to TWAIN 2.0: its menu item stays checked and can't be clicked
            Assert.Equal(8, IntPtr.Size);
            Assert.True(twain2.Checked);
            Assert.False(twain2.Enabled);
            Assert.False(Field<ToolStripMenuItem>(form, "acquireToolStripMenuItem").Enabled);

            Click(form, "selectDataSourceToolStripMenuItem_Click");

            Assert.True(form.imGearTWAIN.DataSourceOpen);
            Assert.Equal(2, form.imGearTWAIN.DriverVersionMajor);
            Assert.True(Field<ToolStripMenuItem>(form, "acquireToolStripMenuItem").Enabled);
            Assert.Equal("Successfully opened connection to TWAIN Data Source", Status(form));
        });
    }

    [DisplayFact]
    public void AcquireWithScannerGUIShowsTheFirstOfTheFeedersPages()
    {
        WithMainForm(form =>
        {
            ImGearDocument document = ScanWithScannerGUI(form);

            Assert.Equal(2, document.Pages.Count);
            Assert.Equal(3 * document.Pages[0].DIB.Height, 4 * document.Pages[0].DIB.Width);
            Assert.Same(document.Pages[0], Field<ImGearPageView>(form, "igPageView1").Display.Page);
            Assert.Equal("Successfully acquired document. Displaying page 1 of 2.", Status(form));
            Assert.True(Field<ToolStripMenuItem>(form, "rotateToolStripMenuItem").Enabled);
            Assert.True(Field<ToolStripMenuItem>(form, "saveAsToolStripMenuItem").Enabled);
            Assert.True(Field<ToolStripMenuItem>(form, "nextPageToolStripMenuItem").Enabled);
            Assert.False(Field<ToolStripMenuItem>(form, "previousPageToolStripMenuItem").Enabled);
            Assert.True(form.imGearTWAIN.UseUI);
        });
    }

    [DisplayFact]
    public void AcquireWithoutScannerGUIScansAtThePixelTypeAndResolutionChosenInTheOptions()
    {
        WithMainForm(form =>
        {
            Click(form, "selectDataSourceToolStripMenuItem_Click");
            // File, Acquire, Without Scanner GUI...: the options dialog lists the source's choices when it loads
            using (GUIOptions options = new GUIOptions(form))
            {
                Click(options, "GUIOptions_Load");
                ComboBox pixelType = Field<ComboBox>(options, "pixelTypeComboBox");
                ComboBox resolution = Field<ComboBox>(options, "resolutionComboBox");
                Assert.Equal(new[] { "Gray", "RGB" }, new[] { pixelType.Items[0].ToString(), pixelType.Items[1].ToString() });
                Assert.Equal(5, resolution.Items.Count);
                pixelType.SelectedIndex = 0;
                resolution.SelectedItem = resolution.Items[2];
                Assert.Equal("150", resolution.Text);

                Click(options, "scanButton_Click");
                Assert.Equal(DialogResult.OK, options.DialogResult);
            }

            ImGearDocument document = Field<ImGearDocument>(form, "igDocument");
            Assert.Equal(2, document.Pages.Count);
            foreach (ImGearPage page in document.Pages)
            {
                Assert.Equal(450, page.DIB.Width);
                Assert.Equal(600, page.DIB.Height);
                Assert.Equal(8, page.DIB.BitDepth);
            }
            Assert.Equal("Successfully acquired document. Displaying page 1 of 2.", Status(form));
            // the scanner's window setting is put back for the next scan
            Assert.True(form.imGearTWAIN.UseUI);
        });
    }

    [DisplayFact]
    public void RotateRightTurnsThePageOnDisplayOnly()
    {
        WithMainForm(form =>
        {
            ImGearDocument document = ScanWithScannerGUI(form);
            int width = document.Pages[0].DIB.Width, height = document.Pages[0].DIB.Height;

            // Rotate, Right
            Click(form, "rightToolStripMenuItem1_Click");

            Assert.Equal(height, document.Pages[0].DIB.Width);
            Assert.Equal(width, document.Pages[0].DIB.Height);
            Assert.Equal(width, document.Pages[1].DIB.Width);
        });
    }

    [DisplayFact]
    public void GoToNextPageShowsTheSecondPageAndOnlyPreviousStaysOpen()
    {
        WithMainForm(form =>
        {
            ImGearDocument document = ScanWithScannerGUI(form);

            // Go to, Next Page
            Click(form, "nextPageToolStripMenuItem_Click");

            Assert.Same(document.Pages[1], Field<ImGearPageView>(form, "igPageView1").Display.Page);
            Assert.Equal("Successfully acquired document. Displaying page 2 of 2.", Status(form));
            Assert.False(Field<ToolStripMenuItem>(form, "nextPageToolStripMenuItem").Enabled);
            Assert.True(Field<ToolStripMenuItem>(form, "previousPageToolStripMenuItem").Enabled);
        });
    }

    [DisplayFact]
    public void AFailedAcquireWithScannerGUIDisablesGoTo()
    {
        WithMainForm(form =>
        {
            ScanWithScannerGUI(form);
            // what File, TWAIN does after its OK: the source is closed, so the next acquire fails
            form.imGearTWAIN.CloseSource();
            Click(form, "withScannerGUIToolStripMenuItem_Click");

            Assert.Equal("Operation Canceled.", Status(form));
            Assert.False(Field<ToolStripMenuItem>(form, "goToToolStripMenuItem").Enabled);
        });
    }
}
