using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using Tests.WinForms;
using Xunit;

namespace Tests.PDFPrograms;

// The PDF WinForms programs (051, 062, 018, 001) over the stand-in for the native PDF engine (stubs/igpdfnu), which
// holds documents and pages but parses, renders and writes no PDF. Each test makes the program's main form, as its
// Main does, in an application domain of its own (each program registers the PDF filters once), and runs a job
// through the handler or worker method its menu calls. Documents are made with the engine (the programs' own Open
// goes through a file dialog and a PDF the stand-in does not parse). Message boxes a handler shows are closed.
public class PdfFormProgramTests
{
    public sealed class FormRunner : MarshalByRefObject
    {
        private Form form;

        public void Create(string assembly, string type, bool show)
        {
            form = (Form)Activator.CreateInstance(Assembly.Load(assembly).GetType(type, true), true);
            if (show)
            {
                form.Show();
                Application.DoEvents();
            }
        }

        private object Field(string name) => form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        private void SetField(string name, object value) => form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);

        private object Call(string method, params object[] args)
        {
            // a message box the handler shows is closed at once
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open != form && open.Modal)
                        open.Close();
            };
            closer.Start();
            try
            {
                return form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                throw new ApplicationException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            finally
            {
                closer.Stop();
                closer.Dispose();
            }
        }

        private static ImGearPDFDocument Document(params int[] pageWidths)
        {
            ImGearPDFDocument document = new ImGearPDFDocument();
            foreach (int width in pageWidths)
            {
                ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
                rect.Right = ImGearPDF.IntToFixed(width);
                rect.Top = ImGearPDF.IntToFixed(792);
                document.CreateNewPage(document.Pages.Count - 1, rect);
            }
            return document;
        }

        private static int Width(ImGearPage page) => ((ImGearPDFPage)page).MediaRect.Right;

        // 051: File > Merge PDF To: the first document's pages, then the second's, in a new document
        public string Merge()
        {
            using (ImGearPDFDocument first = Document(100, 200))
            using (ImGearPDFDocument second = Document(300, 400, 500))
            {
                ImGearPDFDocument merged = (ImGearPDFDocument)Call("MergePdfDocuments", first, second);
                string widths = "";
                for (int i = 0; i < merged.Pages.Count; i++)
                    widths += (i > 0 ? "," : "") + Width(merged.Pages[i]);
                merged.Dispose();
                return widths + "|" + first.Pages.Count + "," + second.Pages.Count;
            }
        }

        public void Close()
        {
            form.Close();
            form.Dispose();
        }
    }

    private static T InProgram<T>(string assembly, string type, bool show, Func<FormRunner, T> job)
    {
        AppDomain domain = AppDomain.CreateDomain(assembly, null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            FormRunner runner = (FormRunner)domain.CreateInstanceAndUnwrap(typeof(FormRunner).Assembly.FullName, typeof(FormRunner).FullName);
            runner.Create(assembly, type, show);
            try
            {
                return job(runner);
            }
            finally
            {
                runner.Close();
            }
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    [DisplayFact]
    public void PDFMerge_puts_the_pages_of_the_first_document_before_those_of_the_second()
    {
        string result = InProgram("051_PDFMerge", "PDFMerge.MainForm", true, runner => runner.Merge());

        Assert.Equal("100,200,300,400,500|2,3", result);
    }
}
