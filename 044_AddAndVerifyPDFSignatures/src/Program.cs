/*
 * Builds a one-page letter-size PDF, adds a form with a signature field, and attaches a PKCS#7
 * approval signature made from a PFX certificate. It saves the file, then reopens it and verifies
 * its signatures against a trusted certificate. Main sets the order: parse arguments, start the
 * engine and format filters, start the PDF component, create, sign and save, import the trusted
 * certificate, reload and verify, then terminate. The static paths and settings are shared by
 * every step. An exception prints its message and skips termination, while the exit prompt still
 * runs unless silent.
 */
using System;
using System.Drawing;
using System.IO;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.Signatures;
using System.Security.Cryptography.X509Certificates;


namespace AddAndVerifyPDFSignatures
{
    class Program
    {

        /// <summary>
        /// This example adds a digital signature to a PDF, then shows how to verify
        /// the signature exists and is valid, along with any modification verification
        /// </summary>
        private const int letterBoxWidth = 612; //72 DPI * 8.5in
        private const int letterBoxHeight = 792; //72 DPI * 11in
        //point to images, certificates, and where to put the saved file
        static string commonImagesPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\Images"));
        /// <summary>
        /// Both certificate files live in the Images folder two levels above the executable; the
        /// trusted one is used only at verification, the user one only at signing.
        /// </summary>
        static string trustedCertificateFile = Path.Combine(commonImagesPath, "SampleTrustedCertificate.der");
        static string userCertificateFile = Path.Combine(commonImagesPath, "SampleUserCertificate.pfx");
        /// <summary>
        /// Unlocks the PFX file when the signing handler is built in AddSignatureToField.
        /// </summary>
        static string userCertificatePassword = "password";
        /// <summary>
        /// The same path is written by SaveSignedDocument and reopened for verification, so the
        /// second half always checks the file just produced.
        /// </summary>
        static string signedPDFFilePath = Path.Combine(commonImagesPath, "pdfsignature-signed.pdf");

        /// <summary>
        /// Initializes the ImageGear engine.
        /// </summary>
        public static void InitializeImageGear()
        {
            ImGearEvaluationManager.Initialize();
            ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
            ImGearCommonFormats.Initialize();
            // Inserting at index 0 puts the PDF filter at the front of the filter list that
            // LoadDocument uses when the signed file is read back.
            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
        }

        public static void InitializeImageGearComponents()
        {
            // Main calls this after InitializeImageGear and before creating any PDF document, and
            // pairs it with TerminateImageGearComponents.
            ImGearPDF.Initialize();
        }

        public static void TerminateImageGearComponents()
        {
            ImGearPDF.Terminate();
        }

        /// <summary>
        /// Creates a new blank page in PDF.
        /// </summary>
        /// <returns>Returns created PDF document.</returns>
        private static ImGearPDFDocument CreateDocument()
        {
            ImGearPDFDocument pdfDocument = new ImGearPDFDocument();

            // PDF space has its origin at the bottom-left, so Bottom 0 and Top 792 with Right 612
            // give an 8.5 by 11 inch page in points.
            ImGearPDFFixedRect pageDimensions =
                new ImGearPDFFixedRect
                {
                    Left = ImGearPDF.IntToFixed(0),
                    Top = ImGearPDF.IntToFixed(letterBoxHeight),
                    Right = ImGearPDF.IntToFixed(letterBoxWidth),
                    Bottom = ImGearPDF.IntToFixed(0)
                };
            pdfDocument.CreateNewPage(-1, pageDimensions);

            return pdfDocument;
        }

        /// <summary>
        /// Creates a signature field in the existing AcroForm.
        /// </summary>
        /// <param name="pdfDocument">PDF document.</param>        
        /// <returns>Signature field.</returns>
        private static SignatureField CreateSignatureField(ImGearPDFDocument pdfDocument)
        {
            // CreateDocument added exactly one page, so index 0 is that page.
            ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

            string signatureFieldName = "signature";
            // The field is 260 points wide (40 to 300) and 40 points tall (712 to 752), sitting 40
            // points in from the left edge and 40 points down from the top (792 - 752).
            ImGearPDFFixedRect fieldRectangle = new ImGearPDFFixedRect(){  Left = ImGearPDF.IntToFixed(40), Top = ImGearPDF.IntToFixed(752),
                                                                           Right = ImGearPDF.IntToFixed(300), Bottom = ImGearPDF.IntToFixed(712)  };

            // Uses pdfDocument.Form, which exists only because Main calls CreateForm before this
            // method.
            SignatureField signatureField = pdfDocument.Form.CreateSignatureField(signatureFieldName, page, fieldRectangle);

            // Widgets[0] is the field's visible annotation; these colours change only its
            // appearance.
            signatureField.Widgets[0].BorderColor = Color.Gray;
            signatureField.Widgets[0].FillColor = Color.AliceBlue;

            return signatureField;
        }

        /// <summary>
        /// Add PKCS#7 signature to the field.
        /// </summary>
        private static void AddSignatureToField(ImGearPDFDocument pdfDocument, SignatureField signatureField)
        {
            SignatureField field = signatureField;
            // The signature is built against the same document that owns the field it is assigned
            // to below.
            ApprovalSignature signature = new ApprovalSignature(pdfDocument);

            signature.SignerName = "John Doe";
            signature.SigningReason = "I have read and agree to this document";
            // The handler is given the PFX path and its password, so a wrong password or missing
            // file surfaces as an exception caught in Main.
            signature.Handler = new PKCS7SignatureHandler(userCertificateFile, userCertificatePassword);

            field.Signature = signature;
        }

        private static void SaveSignedDocument(ImGearPDFDocument pdfDocument, string fileName)
        {
            // OVERWRITE replaces any file left by an earlier run.
            pdfDocument.Save(fileName, ImGearSavingFormats.PDF, 0, 0, pdfDocument.Pages.Count, ImGearSavingModes.OVERWRITE);
        }

        private static void ParseCommandLine(string[] args, out bool silent)
        {
            // Initialize
            silent = false;

            // Loop through all arguments
            foreach (string argument in args)
            {
                // Arguments are read in order, so -s only suppresses this prompt if it comes
                // first: "-s -h" prints usage and exits at once, while "-h -s" waits for a key
                // before exiting with code 0.
                if ((argument == "-h") || (argument == "--help") || (argument == "/h"))
                {
                    Console.WriteLine(string.Join(Environment.NewLine,
                                                         "Usage: AddAndVerifyPDFSignatures [-h | --help | /h] [-s | --silent | /s]",
                                                         "",
                                                         "Creates a new PDF with a signed signature field.",
                                                         "",
                                                         "Optional Arguments:",
                                                         "  -h, --help, /h          Show this message and exit.",
                                                         "  -s, --silent, /s        Runs the sample silently (no user prompts)",
                                                         "",
                                                         "The saved PDF is written to:",
                                                         signedPDFFilePath) );

                    ExitPrompt(silent);
                    Environment.Exit(0);
                }
                else if ((argument == "-s") || (argument == "--silent") || (argument == "/s"))
                {
                    // Any argument that matches neither option is ignored.
                    silent = true;
                }
            }
        }


        /// <summary>
        /// If the application is not silent, provide a prompt message and read a key press.
        /// </summary>
        /// <param name="silent">If true, this prompt will not be displayed.</param>
        private static void ExitPrompt(bool silent)
        {
            // If the application is not silent, prompt the user to press any key to exit
            if (!silent)
            {
                Console.WriteLine("Press any key to exit sample...");
                Console.ReadKey();
            }
        }

        private static void Main(string[] args)
        {
            // Whether the console application will exit silently
            bool silent = false;

            // Because silent is an out parameter, it keeps the parsed value even if a later step
            // throws, so the final ExitPrompt still honours it.
            try
            {
                ParseCommandLine(args, out silent);

                //MAIN APPLICATION
                InitializeImageGear();
                InitializeImageGearComponents();


                Console.WriteLine("Creating signed PDF document: " + signedPDFFilePath);

                // Disposing the in-memory document before the file is reopened below keeps writing
                // and reading separate.
                using (ImGearPDFDocument pdfDocument = CreateDocument())
                {
                    pdfDocument.CreateForm();

                    SignatureField signatureField = CreateSignatureField(pdfDocument);

                    AddSignatureToField(pdfDocument, signatureField);

                    SaveSignedDocument(pdfDocument, signedPDFFilePath);
                }

                // The trusted certificate is added to the PDF component's shared collection before
                // loading, so it is in place when the signatures are verified.
                X509Certificate2Collection coll = ImGearPDF.TrustedCertificates;

                coll.Import(trustedCertificateFile);

                // The stream stays open for the whole life of the loaded document; the nested
                // usings dispose the document first, then the stream.
                using (Stream s = new FileStream(signedPDFFilePath, FileMode.Open, FileAccess.Read))
                {
                    using (ImGearPDFDocument doc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(s))
                    {
                        SignatureVerificationResult r;

                        // Reports one result per signature found in the reloaded file.
                        foreach(Signature signature in doc.Signatures)
                        {
                            Console.Write("Verifying single signature: ");
                            r = signature.Verify();
                            Console.WriteLine(r.ToString());
                        }

                        Console.Write("Verifying all signatures at once: ");
                        // Gives a single result covering every signature in the document.
                        r = doc.VerifySignatures();
                        Console.WriteLine(r.ToString());
                    }
                }

                // Only reached when nothing above threw.
                TerminateImageGearComponents();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }

            ExitPrompt(silent);
        }
    }
}
