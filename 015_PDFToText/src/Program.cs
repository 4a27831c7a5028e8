/*
 * Converts a PDF into a plain text file by rasterizing each page and running OCR on it. Main sets
 * up ImageGear and default paths, then lets ParseCommandLine replace those paths from the
 * arguments. Pages are processed in document order, and each page's recognized text is appended to
 * one shared output stream. Exceptions are reported by their message, and ExitPrompt waits for a
 * key unless silent mode was requested.
 */
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using System;
using System.IO;
using Microsoft.Win32;
using ImageGear.OCR;

namespace PDFToText
{
    static class Program
    {
        /// <summary>
        /// Main sets both paths to defaults before parsing, so any -i or -o argument overrides
        /// them.
        /// </summary>
        private static string inputFilePath;
        private static string outputFilePath;
        /// <summary>
        /// Scans the arguments left to right, so a repeated flag keeps its last value.
        /// </summary>
        private static void ParseCommandLine(string[] args, out bool silent)
        {
            silent = false;

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];

                if (arg == "-h" || arg == "--help" || arg == "/h")
                {
                    Console.WriteLine(
                        string.Join(Environment.NewLine,
                            "PDFToText [-h | --help | /h] [-s | --silent | /s]",
                            "",
                            "Extracts text from PDF.",
                            "",
                            "Optional Arguments:",
                            "  -h, --help, /h          Show this message and exit.",
                            "  -s, --silent, /s        Runs the sample silently (no user prompts)",
                            "  -i, --input, /i         Full path to an input PDF file",
                            "  -o, --output, /o        Full path to an output text file", "",
                            "The saved text is written to: ", outputFilePath
                            ));

                    // Whether this prompts depends on argument order: "-s -h" exits at once, while
                    // "-h -s" prompts, because the loop has not yet reached -s.
                    ExitPrompt(silent);
                    Environment.Exit(0);
                }

                if (arg == "-s" || arg == "--silent" || arg == "/s")
                {
                    silent = true;
                }

                if (arg == "-i" || arg == "--input" || arg == "/i")
                {
                    // The pre-increment consumes the following argument as the value, so "-i
                    // a.pdf" stores "a.pdf" and the loop resumes after it; a trailing flag with no
                    // value indexes past the array, and Main's catch reports the result.
                    inputFilePath = args[++i];
                }

                if (arg == "-o" || arg == "--output" || arg == "/o")
                {
                    outputFilePath = args[++i];
                }
            }
        }

        /// <summary>
        /// Main calls this after both success and failure, and the help branch calls it before
        /// exiting.
        /// </summary>
        private static void ExitPrompt(bool silent)
        {
            if (!silent)
            {
                Console.WriteLine("Press any key to exit sample...");
                Console.ReadKey();
            }
        }

        static void Main(string[] args)
        {
            bool silent = false;

            try
            {
                // Initialize ImageGear.
                ImGearEvaluationManager.Initialize();
                ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
                // ImageGear's common formats and PDF support must be initialized before
                // LoadDocument can read the input.
                ImGearCommonFormats.Initialize();

                // Create PDF format.
                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
                ImGearPDF.Initialize();

                // The defaults resolve against the executable's folder, two levels up, into an
                // Images directory.
                inputFilePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\Images", @"multi-page.pdf"));
                outputFilePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\Images", @"PDFToText.txt"));

                // Check for command line arguments
                ParseCommandLine(args, out silent);

                // Create an OCR component.
                using (var ocr = ImGearOCR.Create(""))
                {
                    using (FileStream inputStream = File.OpenRead(inputFilePath))
                    {

                        // Load a PDF document.
                        using (ImGearPDFDocument document = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(inputStream))
                        {
                            // FileMode.Create truncates any existing output, and the single stream
                            // makes every page's text land in one file.
                            using (FileStream fileStream = new FileStream(outputFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                // Extract and save text to a text file
                                for (int i = 0; i < document.Pages.Count; i++)
                                {
                                    // Convert a vector page to a raster one.
                                    using (ImGearPDFPage vectorPage = (ImGearPDFPage)document.Pages[i])
                                    {
                                        // Rasterizes at the page's own bit depth and 300 by 300
                                        // resolution, producing a bitmap for OCR.
                                        ImGearRasterPage page = vectorPage.Rasterize(vectorPage.DIB.BitDepth, 300, 300);
                                        // Import a page for recognizing.
                                        using (ImGearOCRPage ocrPage = ocr.ImportPage(page))
                                        {
                                            // Improve image quality
                                            ocrPage.Image.Preprocess();

                                            // Recognize text on the page.
                                            ocrPage.Recognize();

                                            // Perform direct text output.
                                            ocr.Settings.DirectTextFormat = ImGearOCRDirectTextFormat.PlainText;
                                            // Writes this page's text at the stream's current
                                            // position, right after the previous page's text.
                                            ocr.WriteDirectText(ocrPage, fileStream);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Free resources.
                ImGearPDF.Terminate();

                // This line runs only when every page was written without an exception.
                Console.WriteLine("Text saved to " + outputFilePath);

            }
            catch (Exception ex)
            {
                Console.WriteLine("An exception occurred: " + ex.Message);
            }

            // Runs whether processing succeeded or the catch block handled an exception.
            ExitPrompt(silent);
        }
    }
}
