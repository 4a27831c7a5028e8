using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using Tests.WinForms;
using Xunit;

namespace Tests.CADPrograms;

/// <summary>
/// Closes the message boxes a form shows while a handler runs, answering each with the given result, and keeps the
/// caption of the last one. A WinForms timer ticks inside the message box's own modal loop.
/// </summary>
internal sealed class MessageBoxCloser : IDisposable
{
    private readonly Timer timer = new Timer { Interval = 50 };
    private readonly Form owner;

    public string Caption;
    public int Count;

    public MessageBoxCloser(Form owner, DialogResult answer)
    {
        this.owner = owner;
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form != owner && form.Visible && form.Modal)
                {
                    Caption = form.Text;
                    Count++;
                    form.DialogResult = answer;
                    break;
                }
            }
        };
        timer.Start();
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}

// 010 and 019 started under Xvfb as a user starts them: their forms are built by their own constructors and their
// buttons' handlers are called. The CAD engine behind their pages is the stand-in (stubs/Teigha), which refuses
// activation, so a CAD page stops there; the tests check what each program does with that refusal. Both programs
// append the CAD formats to the filter list and set the evaluation mode: the tests take them off again.
public class CadProgramTests
{
    private static void Invoke(object target, string handler)
    {
        target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(target, new object[] { target, EventArgs.Empty });
    }

    private static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    private static void RunProgram(Action run)
    {
        ImGearEvaluationMode mode = ImGearEvaluationManager.Mode;
        try
        {
            run();
        }
        finally
        {
            ImGearFileFormats.Filters.Remove(ImGearFormats.DWG);
            ImGearFileFormats.Filters.Remove(ImGearFormats.DXF);
            ImGearFileFormats.Filters.Remove(ImGearFormats.DGN);
            ImGearWinForms.UnRegisterExceptionHandler();
            ImGearEvaluationManager.Mode = mode;
        }
    }

    // one LINE in the ENTITIES section: the smallest drawing a DXF reader takes
    private const string Dxf = "0\nSECTION\n2\nENTITIES\n0\nLINE\n8\n0\n10\n-5.0\n20\n0.0\n30\n0.0\n11\n5.0\n21\n0.0\n31\n0.0\n0\nENDSEC\n0\nEOF\n";

    [DisplayFact]
    public void CreateCADEntity_stops_at_start_with_the_engines_refused_activation()
    {
        // the form makes its on-screen DWG page in its constructor, before it is shown; the program catches
        // nothing there, so the refusal ends the start (Add Entity and Remove Entities are never reached)
        RunProgram(() =>
        {
            ImGearException refused = Assert.Throws<ImGearException>(() => new global::CreateCADEntity.CreateCADEntity());
            Assert.Equal(ImGearErrorCodes.RT_SHARPVECT_FAILED, refused.ErrorCode);
        });
    }

    [DisplayFact]
    public void ConvertCADtoPDF_reports_the_refused_drawing_and_writes_no_PDF()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ConvertCADtoPDF." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            string input = Path.Combine(folder, "line.dxf");
            File.WriteAllText(input, Dxf);
            string output = Path.Combine(folder, "line.pdf");
            RunProgram(() =>
            {
                using (ConvertCADtoPDF.MainForm form = new ConvertCADtoPDF.MainForm())
                {
                    form.Show();
                    // Load picks PDF 1.5 and the 2D export
                    Assert.Equal(2, Field<ComboBox>(form, "comboBoxPDFVersion").SelectedIndex);
                    Assert.Equal(0, Field<ComboBox>(form, "comboBoxModelExport").SelectedIndex);
                    // the CAD formats were registered: the initialisation showed no error
                    Assert.Equal(ImGearFormats.DXF, ImGearFileFormats.Detect(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(Dxf))).FormatId);

                    Field<TextBox>(form, "textBoxInputFilePath").Text = input;
                    Field<TextBox>(form, "textBoxOutputFilePath").Text = output;
                    using (MessageBoxCloser closer = new MessageBoxCloser(form, DialogResult.OK))
                    {
                        Invoke(form, "ButtonConvert_Click");
                        Assert.Equal(1, closer.Count);
                        Assert.Equal("Error During Conversion", closer.Caption);
                    }
                    // the drawing is found to be DXF and its page stops at the engine's activation: the load
                    // fails before the output file is opened
                    // the engine error's text is a hidden string (a token here)
                    Assert.Equal("Conversion failed: #36598", Field<ToolStripStatusLabel>(form, "statusLabel").Text);
                    Assert.False(File.Exists(output));
                    Assert.True(Field<Button>(form, "buttonConvert").Enabled);
                }
            });
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [DisplayFact]
    public void ConvertCADtoPDF_checks_its_paths_and_asks_before_overwriting()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ConvertCADtoPDF." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            string drawing = Path.Combine(folder, "line.dxf");
            File.WriteAllText(drawing, Dxf);
            string existing = Path.Combine(folder, "old.pdf");
            File.WriteAllText(existing, "kept");
            RunProgram(() =>
            {
                using (ConvertCADtoPDF.MainForm form = new ConvertCADtoPDF.MainForm())
                {
                    form.Show();
                    TextBox input = Field<TextBox>(form, "textBoxInputFilePath");
                    TextBox output = Field<TextBox>(form, "textBoxOutputFilePath");
                    ToolStripStatusLabel status = Field<ToolStripStatusLabel>(form, "statusLabel");

                    // a file that is not a drawing, and an output that is not a PDF
                    input.Text = existing;
                    output.Text = Path.Combine(folder, "out.txt");
                    using (MessageBoxCloser closer = new MessageBoxCloser(form, DialogResult.OK))
                    {
                        Invoke(form, "ButtonConvert_Click");
                        Assert.Equal("Invalid Export Options", closer.Caption);
                    }
                    Assert.Equal("Conversion failed: Failed to validate parameters.", status.Text);

                    // a drawing and a PDF named in capitals pass: the conversion goes on to the drawing (which the
                    // engine refuses)
                    input.Text = Path.Combine(folder, "LINE.DXF");
                    File.WriteAllText(input.Text, Dxf);
                    output.Text = Path.Combine(folder, "LINE.PDF");
                    using (MessageBoxCloser closer = new MessageBoxCloser(form, DialogResult.OK))
                    {
                        Invoke(form, "ButtonConvert_Click");
                        Assert.Equal("Error During Conversion", closer.Caption);
                    }

                    // an existing output: declining the overwrite cancels, and the file stays as it was
                    input.Text = drawing;
                    output.Text = existing;
                    using (MessageBoxCloser closer = new MessageBoxCloser(form, DialogResult.No))
                    {
                        Invoke(form, "ButtonConvert_Click");
                        Assert.Equal(1, closer.Count);
                        Assert.Equal("Confirm Conversion Overwrite", closer.Caption);
                    }
                    Assert.Equal("Conversion failed: Cancelled.", status.Text);
                    Assert.Equal("kept", File.ReadAllText(existing));
                    Assert.True(Field<Button>(form, "buttonConvert").Enabled);
                }
            });
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
