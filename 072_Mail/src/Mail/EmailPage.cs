using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;
using ImageGear.Core;
using ImageGear.Formats;
using C;
using b;
using ImageGear.Processing;
using Resources;
using Palettes;

namespace Mail
{
    internal class EmailPage : ImGearVectorPage, IPageConverter
    {
        /// <summary>
        /// Shared with the owning document and with every clone of this page; this class never
        /// disposes it.
        /// </summary>
        private readonly IHeaderReader m_Adapter;
        /// <summary>
        /// The resolution Rasterize() passes for both axes, and the value Convert treats as no
        /// override.
        /// </summary>
        private const double DefaultResolution = 1.26;

        public EmailPage(IHeaderReader adapter)
        {
            m_Adapter = adapter;
        }
        /// <summary>
        /// Converts the email to a document
        /// </summary>
        /// <returns>Converted document</returns>
        ImGearDocument IPageConverter.ToDocument()
        {
            // A new GUID-named folder under the temp path gives each conversion its own working
            // directory, where the HTML is saved and the converter runs.
            var email = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string tempPath = email + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tempPath);
            if (!Directory.Exists(tempPath))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString0());
                // never executed
            }

            // All the steps after the folder is created run inside try, so the folder and its
            // files are deleted even when reading, conversion or loading throws.
            try
            {
                bool useUTF8;
                // preprocess the file so it is readable by PrinceXML
                string result;
                // The HTML goes to tempPath and the converter runs there.
                m_Adapter.TryRead(tempPath, out useUTF8, out result);
                result = FixPrinceXmlLimitation(result);

                // Write output file to disk as HTML
                string outputFile = StringTable.GetString1();
                // Saved as UTF-8, which matches the useUTF8 value that both readers return.
                File.WriteAllText(Path.Combine(tempPath, outputFile), result, Encoding.UTF8);

                // The values are in millimetres: 215.9 x 279.4 is 8.5 x 11 inches, and 12.7 mm,
                // half an inch, is passed for each of the four margin options.
                double height = 279.4; //Letter height
                double width = 215.9; //Letter width
                double side = 12.7; //Half inch margin size
                double resolution = 1.26; 
                // The numbers are formatted with the invariant culture, so the decimal separator
                // does not change with the current culture.
                var parameters = new List<string>
                    {
                        StringTable.GetString2(),
                        StringTable.GetString3(),
                        StringTable.GetString4(),
                        StringTable.GetString5(),
                        width.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString7(),
                        height.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString8(),
                        side.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString9(),
                        side.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString10(),
                        side.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString11(),
                        side.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                        StringTable.GetString12(),
                        resolution.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture)
                    };

                // Yields the converter's standard output, or null when it failed, timed out or
                // exited with an unexpected code.
                var ms = InvokePrinceXml(GetProgramName(StringTable.GetString13()), tempPath, outputFile, parameters);
                
                if (ms == null)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString14());

                var loadOptions = new ImGearLoadOptions { Format = ImGearFormats.Pdf };
                return ImGearFileFormats.LoadDocument(ms, 0, -1, loadOptions);
            }
            finally
            {
                // Delete the temporary files
                Directory.Delete(tempPath, true);
            }
        }

        internal override ImGearPageKind GetKind()
        {
            return ImGearPageKind.Vector;
        }

        /// <summary>
        /// Converts the email to an image bitmap.
        /// </summary>
        /// <param name="bitDepth">The bit depth</param>
        /// <param name="resolutionX">The resolution x</param>
        /// <param name="resolutionY">The resolution y</param>
        /// <returns>The converted email in the form of a bitmap</returns>
        private ImGearRasterPage Convert(int bitDepth, double resolutionX, double resolutionY, List<string> parameters) 
        {
            var email = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string tempPath = email + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tempPath);
            if (!Directory.Exists(tempPath))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString0());
                // never executed
            }

            try
            {
                bool useUTF8;
                // preprocess the file so it is readable by PrinceXML
                string result;
                m_Adapter.TryRead(tempPath, out useUTF8, out result);
                result = FixPrinceXmlLimitation(result);

                // Write output file to disk as HTML
                string outputFile = StringTable.GetString1();
                File.WriteAllText(Path.Combine(tempPath, outputFile), result, Encoding.UTF8);
                
                // Calculate background size
                const int defaultSize = 1024;
                // Each axis overrides on its own: resolutionY becomes the resolution option and
                // resolutionX scales the 1024 size option. For Convert(8, 2.0, 2.0, null),
                // resolution is 2.0 and size is (int)(1024 * 2.0) = 2048; Rasterize() passes 1.26
                // twice and keeps 1024 and 1.26.
                double resolution = DefaultResolution;
                int size = defaultSize;

                if (resolutionY != DefaultResolution)
                    resolution = resolutionY;
                if (resolutionX != DefaultResolution)
                    size = (int)(size * resolutionX);

                // The built-in options come first and the caller's parameters are appended after
                // them; every caller in this class passes null.
                var tempParameters = new List<string>
                {
                    StringTable.GetString15(),
                    StringTable.GetString16(),
                    StringTable.GetString2(),
                    StringTable.GetString4(),
                    StringTable.GetString17(),
                    StringTable.GetString18(),
                    size.ToString(),
                    StringTable.GetString12(),
                    resolution.ToString(StringTable.GetString6(), CultureInfo.InvariantCulture),
                };
                if (parameters != null)
                    tempParameters.AddRange(parameters);

                var ms = InvokePrinceXml(GetProgramName(StringTable.GetString19()), tempPath, outputFile, tempParameters);

                if (ms == null)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString20());

                // The output is loaded as one page and then reduced in place to the requested bit
                // depth.
                var imgPage = ImGearFileFormats.LoadPage(ms) as ImGearRasterPage;
                // 24 keeps the page as loaded; 1 is reduced with Bayer dithering, and 4 and 8 with
                // the SCALE method, all in the RGB color space; any other depth is returned
                // unreduced.
                switch (bitDepth)
                {
                    case 24:
                        break;
                    case 1:
                        ImGearRasterProcessing.Reduce(imgPage, new ImGearColorSpace(ImGearColorSpaceIDs.IG_CS_RGB),
                                                      new[] { 1 }, ImGearReductionMethods.BAYER,
                                                      null);
                        break;
                    case 4:
                        ImGearRasterProcessing.Reduce(imgPage, new ImGearColorSpace(ImGearColorSpaceIDs.IG_CS_RGB),
                                                      new[] { 4 }, ImGearReductionMethods.SCALE,
                                                      null);
                        break;
                    case 8:
                        ImGearRasterProcessing.Reduce(imgPage, new ImGearColorSpace(ImGearColorSpaceIDs.IG_CS_RGB),
                                                      new[] { 8 }, ImGearReductionMethods.SCALE,
                                                      null);
                        break;
                }
                return imgPage;
            }
            finally
            {
                // Delete the temporary files
                Directory.Delete(tempPath, true);
            }
        }

        public override ImGearRasterPage Rasterize()
        {
            return Convert(24, 1.26, 1.26, null);

        }

        internal override ImGearRasterPage RasterizeAt(int bitDepth, double resolutionX, double resolutionY)
        {
            return Convert(bitDepth, resolutionX, resolutionY, null);
        }

        /// <summary>
        /// The integer resolutions are widened to double. No integer equals 1.26, so both always
        /// count as overrides: 96 gives size 98304 and resolution 96.
        /// </summary>
        public override ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
        {
            return Convert(bitDepth, resolutionX, resolutionY, null);
        }

        /// <summary>
        /// The converter lays the message out on a Letter page of its own, so bounds, options and
        /// resolution set from outside change nothing.
        /// </summary>
        internal override void SetBounds(IRectangleSource bounds)
        {
        }

        internal override void ApplyOptions(IRectangleProperties options)
        {
        }

        internal override void SetResolution(IFloatProperties resolution)
        {
        }

        /// <summary>
        /// A message page is only rendered: it grants no editing capabilities.
        /// </summary>
        internal override Permissions Capabilities()
        {
            return 0;
        }

        /// <summary>
        /// Shares the adapter instead of copying the message, so the clone renders the same content
        /// and depends on the owner keeping that adapter alive.
        /// </summary>
        public override ImGearPage Clone()
        {
            return new EmailPage(m_Adapter);
        }

        /// <summary>
        /// Applies one fixed regex replacement again and again until the pattern no longer matches,
        /// because a single Regex.Replace pass does not rescan text its own replacements produced.
        /// </summary>
        private static string FixPrinceXmlLimitation(string content)
        {
            var regex = StringTable.GetString21();
            var replacement = StringTable.GetString22();
            var replaceContent = content;

            while (Regex.IsMatch(replaceContent, regex))
            {
                replaceContent = Regex.Replace(replaceContent, regex, replacement, RegexOptions.Multiline);
            }

            return replaceContent;
        }

        /// <summary>
        /// On Windows, returns a full path built from the executing assembly's folder. On other
        /// platforms, returns a program name found in the output of a helper command, not a path.
        /// </summary>
        private static string GetProgramName(string name)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string fileName;
                // The framework description picks the layout: on a match, the executable sits next
                // to the assembly; otherwise it is three folder levels below it.
                if (RuntimeInformation.FrameworkDescription.Contains(StringTable.GetString23()))
                {
                    fileName = Path.Combine(folder, StringTable.GetString24() + name + StringTable.GetString25());
                }
                else
                {
                    fileName = Path.Combine(folder, StringTable.GetString26(), StringTable.GetString27(), StringTable.GetString28(), StringTable.GetString24() + name + StringTable.GetString25());
                }

                if (!File.Exists(fileName))
                {
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString29() + fileName + StringTable.GetString30() + name + StringTable.GetString31());
                }
                return fileName;
            }

            // The helper command gets the program name in its arguments. Both of its output
            // streams are redirected and read to the end, but only standard output is checked.
            var process = new Process
                {
                    StartInfo =
                        {
                            FileName = StringTable.GetString32(),
                            CreateNoWindow = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            Arguments = StringTable.GetString33() + name + StringTable.GetString34()
                        }
                };
            process.Start();
            process.WaitForExit();
            var getFilePath = process.StandardOutput.ReadToEnd();
            process.StandardError.ReadToEnd();
            var programFileName = StringTable.GetString35();
            // Success needs the expected name to appear in the output; the returned value is that
            // name, not whatever the command printed.
            if (getFilePath.Contains(StringTable.GetString24() + name))
            {
                programFileName = StringTable.GetString24() + name;
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNABLE_TO_CREATE_FILE, StringTable.GetString36() + name + StringTable.GetString37());
            }
            return programFileName;
        }

        /// <summary>
        /// Runs the program in workingDirectory and returns its standard output in a MemoryStream
        /// rewound to the start. It returns null if copying the output takes over 60 seconds, if
        /// the exit code is neither 0 nor 1, or if anything throws, and callers turn null into
        /// IG_ERROR_UNABLE_TO_CREATE_FILE.
        /// </summary>
        private static MemoryStream InvokePrinceXml(string convertProgram, string workingDirectory, string outFileName, List<string> parameters)
        {
            try
            {
                // Execute the conversion in a different process

                using (var process = new Process())
                {
                    var buffer = new ProcessOutputCollector();

                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.RedirectStandardInput = false;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = convertProgram;
                    process.StartInfo.WorkingDirectory = workingDirectory;

                    buffer.ErrorText = string.Empty;
                    process.ErrorDataReceived += buffer.AppendErrorLine;
                    string argument = string.Empty;
                    // Each parameter is wrapped in the same fixed string on both sides and
                    // appended; the output file name goes last, with a different closing string.
                    foreach (var parameter in parameters)
                    {
                        argument = argument + StringTable.GetString38() + parameter + StringTable.GetString38();
                    }
                    process.StartInfo.Arguments = argument + StringTable.GetString38() + outFileName + StringTable.GetString39();
                    process.Start();
                    // Standard error is read asynchronously into the collector, so the child
                    // cannot block on a full error pipe while standard output is being copied.
                    process.BeginErrorReadLine();
                    var ms = new MemoryStream();
                    var copy = process.StandardOutput.BaseStream.CopyToAsync(ms);
                    // On timeout the process is killed and null is returned; the using block still
                    // disposes it.
                    if (!copy.Wait(60000))
                    {
                        process.Kill();
                        return null;
                    }
                    ms.Seek(0, SeekOrigin.Begin);
                    // After the output has been copied, waits up to 60 more seconds for the
                    // process to exit. If it has not exited by then, reading ExitCode throws and
                    // the catch returns null.
                    process.WaitForExit(60000);
                    const int successfulValue1 = 0;
                    const int successfulValue2 = 1;
                    var exitCode = process.ExitCode;
                    process.Close();
                    if (exitCode == successfulValue1 || exitCode == successfulValue2)
                        return ms;
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Receives the standard error lines from the event handler and joins them with no
        /// separator.
        /// </summary>
        private sealed class ProcessOutputCollector //class for capturing stderror stream in the process.
        {
            public string ErrorText;
            internal void AppendErrorLine(Object sender, DataReceivedEventArgs evArgs)
            {
                this.ErrorText += evArgs.Data;
            }
        }
    }
}
