using System;
using System.IO;
using System.Reflection;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using Xunit;

namespace Tests.PDFPrograms;

// The PDF console programs (006, 040, 044) started through their own Main with -s, as a user runs them,
// over the stand-in for the native PDF engine (stubs/igpdfnu), which parses and writes no PDF: each test
// checks what the program itself does with the engine's refusal. Each program runs in an application domain
// of its own, as in a process of its own (each registers the PDF filter once); its console output is captured.
public class PdfProgramTests
{
    public sealed class ProgramRunner : MarshalByRefObject
    {
        public string RunMain(string assembly, string type, string[] args)
        {
            MethodInfo main = Assembly.Load(assembly).GetType(type, true)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static object Call(Type type, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);

        private static object Member(object owner, string name) => owner.GetType().GetField(name).GetValue(owner);

        private static string Text(object owner, string name) => Tests.PDF.PdfText.Sent((string)Member(owner, name));

        // 040's fields built as its Main builds them (up to the save, which the engine refuses), then each field read
        // back through 006's extraction (fields it cannot extract are passed over, as when it extracts them all)
        public string ExtractCreatedForm()
        {
            Type create = Assembly.Load("040_CreatePDFForm").GetType("CreatePDFForm.Program", true);
            Type extract = Assembly.Load("006_ExtractFormFieldData").GetType("ExtractFormFieldData.Program", true);
            Call(create, "InitializeImageGear");
            Call(create, "InitializeImageGearComponents");
            ImGearPDFDocument document = (ImGearPDFDocument)Call(create, "CreateDocument");
            document.CreateForm();
            // the content's top left and each example's offset below it, as in Main
            foreach (var (example, offset) in new[] { ("CreateComboBoxExample", 0), ("CreateListBoxExample", 60), ("CreateTextFieldExample", 180),
                ("CreateRadioButtonExample", 300), ("CreateCheckBoxExample", 400), ("CreateSignatureFieldExample", 460), ("CreatePushButtonExample", 560) })
                Call(create, example, document, 30, 762 - offset);
            string result = "";
            foreach (Field field in document.Form.Fields)
            {
                object information = Call(extract, "ExtractDataFromFormField", field);
                if (information == null)
                    continue;
                result += Text(information, "Name") + ":";
                if (Member(information, "Data") is string[] values)
                    result += string.Join(",", Array.ConvertAll(values, Tests.PDF.PdfText.Sent));
                else
                    foreach (object option in (Array)Member(information, "Data"))
                        result += Text(option, "Label") + "=" + Text(option, "Value") + ((bool)Member(option, "IsSelected") ? "*" : "") + ",";
                result += "|";
            }
            return result;
        }
    }

    private static string RunMain(string assembly, string type, params string[] args)
    {
        AppDomain domain = AppDomain.CreateDomain(assembly, null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            ProgramRunner runner = (ProgramRunner)domain.CreateInstanceAndUnwrap(
                typeof(ProgramRunner).Assembly.FullName, typeof(ProgramRunner).FullName);
            return runner.RunMain(assembly, type, args);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    [Fact]
    public void ExtractFormFieldData_reports_the_refused_PDF_and_writes_no_output_file()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ExtractFormFieldData." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            string pdf = Path.Combine(folder, "form.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            string outFile = Path.Combine(folder, "ExtractedData.txt");

            string output = RunMain("006_ExtractFormFieldData", "ExtractFormFieldData.Program",
                "-s", "-f", pdf, "-n", "name", "-o", outFile);

            // the engine's refusal is printed as the message, with no field lines; the output file is made
            // only after a successful extraction
            Assert.Contains("parses no PDF", output);
            Assert.DoesNotContain("Field ", output);
            Assert.DoesNotContain("Press any key", output);
            Assert.False(File.Exists(outFile));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CreatePDFForm_builds_the_seven_fields_and_reaches_the_save_which_the_engine_refuses()
    {
        string output = RunMain("040_CreatePDFForm", "CreatePDFForm.Program", "-s");

        // every field was created; the failure comes from the stand-in at the save, reported by Main
        Assert.StartsWith("An exception occurred: ", output);
        Assert.Contains("the igpdfnu stand-in renders, parses and writes no PDF", output);
        Assert.DoesNotContain("File saved to", output);
    }

    [Fact]
    public void CreatePDFForm_fields_read_back_through_ExtractFormFieldData_with_their_labels_values_and_check_state()
    {
        AppDomain domain = AppDomain.CreateDomain("040_CreatePDFForm", null, AppDomain.CurrentDomain.SetupInformation);
        string result;
        try
        {
            ProgramRunner runner = (ProgramRunner)domain.CreateInstanceAndUnwrap(typeof(ProgramRunner).Assembly.FullName, typeof(ProgramRunner).FullName);
            result = runner.ExtractCreatedForm();
        }
        finally
        {
            AppDomain.Unload(domain);
        }

        // field: label=export value, * selected (a radio button's label is not set by 040); the text field has no value
        // yet; the checkbox's one option is its export value, unchecked
        Assert.Equal("role:Please Select...=not_selected*,CEO=ceo,Manager=manager,Software Developer=developer,"
            + "Technical Writer=technical_writer,Other=other,|"
            + "products:PrizmDoc=prizmdoc*,ImageGear=imagegear,ImagXpress=imagxpress,OnTask=ontask,Barcode Xpress=barcodexpress,"
            + "PDF Xpress=pdfxpress,|"
            + "comments:|payment:=check*,=creditcard,|agree_to_terms:Yes=Yes,|", result);
    }

    [Fact]
    public void AddAndVerifyPDFSignatures_announces_the_signed_file_then_reports_the_refused_signature()
    {
        string output = RunMain("044_AddAndVerifyPDFSignatures", "AddAndVerifyPDFSignatures.Program", "-s");

        string[] lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("Creating signed PDF document: ", lines[0]);
        Assert.EndsWith("pdfsignature-signed.pdf", lines[0]);
        // the approval signature is refused by the stand-in before anything is saved or verified
        Assert.StartsWith("CPDFSignature_CreateApprovalSignature: ", lines[1]);
        Assert.DoesNotContain("Verifying", output);
    }
}
