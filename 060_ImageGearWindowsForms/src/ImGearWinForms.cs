using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace ImageGear.Windows.Forms
{
    public sealed class ImGearWinForms
    {
        internal enum Constants
        {
            IG_ZOOM_MAX             = 500,
            IG_ZOOM_MIN             = 1,
            IG_THUMBCTL_ZOOM_MAX    = 50,
            IG_THUMBCTL_ZOOM_MIN    = 1,
        }


        /// <summary>
        /// Displays the About box. 
        /// </summary>
        /// <param name="owner">The owner window. </param>
        /// <param name="sampleName">The text string to use as the title of the About box.</param>
        public static void ShowAboutBox(IWin32Window owner, string sampleName)
        {
            using (IGAboutBox dlg = new IGAboutBox(sampleName))
            {
                dlg.ShowDialog(owner);
            }
        }


        /// <summary>
        /// Displays the details about the exception.
        /// </summary>
        /// <param name="owner">The owner window. </param>
        /// <param name="exception">The exception to be described.</param>
        public static void ShowExceptionInfo(IWin32Window owner, System.Exception exception)
        {
            using (IGExceptionInfoBox dlg = new IGExceptionInfoBox(exception))
            {
                dlg.ShowDialog(owner);
            }
        }


        /// <summary>
        /// Registers an exception handler to catch unhandled exceptions.
        /// </summary>
        public static void RegisterExceptionHandler()
        {
            Application.ThreadException += exceptionHandler;
        }


        /// <summary>
        /// Unregisters an exception handler to catch unhandled exceptions.
        /// </summary>
        public static void UnRegisterExceptionHandler()
        {
            Application.ThreadException -= exceptionHandler;
        }


        /// <summary>
        /// Displays a dialog box for selecting a local file name to load a page and
        /// returns the pairwise file path and format ID as a structure ImGearLoadingSelection.
        /// </summary>
        public static ImGearLoadingSelection SelectLocalFileToLoad(IWin32Window owner, string dialogTitle)
        {
            return SelectFileToLoad(owner, dialogTitle, false);
        }

        /// <summary>
        /// Displays a dialog box for selecting a remote file name to load a page and
        /// returns the pairwise file path and format ID as a structure ImGearLoadingSelection.
        /// </summary>
        public static ImGearLoadingSelection SelectRemoteFileToLoad(IWin32Window owner, string dialogTitle)
        {
            return SelectFileToLoad(owner, dialogTitle, true);
        }

        /// <summary>
        /// Displays a dialog box for selecting a local file name to load a page. The dialog box is extended
        /// to allow the user to specify the page number of interest wehn the choice of file format
        /// leads to a multipage file, e.g. TIFF.
        /// The file path, selected format ID, and the selected page index are returned as a
        /// structure ImGearLoadingSelectionEx.
        /// </summary>
        public static ImGearLoadingSelectionEx SelectLocalFileToLoadEx(IWin32Window owner)
        {
            // Each available loading format contributes its Filter text followed by a NUL.
            StringBuilder filter = new StringBuilder();
            foreach (IGLoadingFormat format in IGLoadingFormat.GetAvailable())
                filter.Append(format.Filter + "\0");

            // The list ends with extra NUL characters after the last filter entry, so the filter
            // string as a whole is terminated by a run of NULs.
            filter.Append("\0\0\0\0");
            // Every "|" separator inside a filter entry becomes NUL, so name and pattern pairs are
            // separated by NULs, as are the entries themselves.
            filter.Replace("|", "\0");

            using (OpenFileDialogEx dlg = new OpenFileDialogEx("All Files", filter.ToString(), owner))
            {
                if (dlg.Show())
                {
                    return new ImGearLoadingSelectionEx(
                        new ImGearLocalFile(dlg.SelectedPath),
                        dlg.FileFormat,
                        dlg.SelectedPageIndex );
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// A dialog box to pick up an image file for loading/importing.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="title">The title of the dialog box.</param>
        /// <param name="selectRemote">Flag for local file (false) or remote file (true) selection.</param>
        /// <returns>The file and format selection.</returns>
        public static ImGearLoadingSelection SelectFileToLoad(IWin32Window owner, string title, bool selectRemote)
        {
            IGLoadingFormat[] formats = IGLoadingFormat.GetAvailable();

            if (selectRemote)
            {
                using (IGRemoteFileBox dlg = new IGRemoteFileBox(formats))
                {
                    dlg.Title = title;
                    if (DialogResult.OK == dlg.ShowDialog(owner))
                        return new ImGearLoadingSelection(dlg.File, formats[dlg.FormatIndex].ID);
                    else
                        return null;
                }
            }
            else    // select local file to load
            {
                using (IGLocalFileBox dlg = new IGLocalFileBox(formats))
                {
                    dlg.Title = title;
                    if (DialogResult.OK == dlg.ShowDialog(owner))
                        return new ImGearLoadingSelection(dlg.File, formats[dlg.FormatIndex].ID);
                    else
                        return null;
                }
            }
        }


        /// <summary>
        /// Helper method to select local or remote file to load and adjust the loaded page
        /// against output device. This dialog box is designed for testing purpose.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="dialogTitle">The title of the dialog box.</param>
        /// <param name="selectRemote">Flag for local file (false) or remote file (true) selection.</param>
        /// <returns>
        /// The adjusted page reference.
        /// </returns>
        public static ImGearPage SelectFileToLoadWithAdjust(IWin32Window owner, string dialogTitle, bool selectRemote)
        {
            ImGearLoadingSelection selection = SelectFileToLoad(owner, dialogTitle, selectRemote);
                
            if (selection != null)
            {
                Stream stream;
                // A selection that is not a local file is cast to a remote file, so any other
                // ImGearFile subtype would make the cast throw.
                if (selection.File is ImGearLocalFile)
                    stream = ((ImGearLocalFile)selection.File).OpenToRead();
                else
                    stream = ((ImGearRemoteFile)selection.File).Download();

                // The stream is disposed once the loader dialog returns, whether the page came
                // back or the user cancelled.
                using (stream)
                {
                    // Loading starts at page index 0 and passes no extra options.
                    using (IGPageLoader dlg = new IGPageLoader(stream, 0, null))
                    {
                        return dlg.Run(owner);
                    }
                }
            }

            return null;
        }

     

        /// <summary>
        /// Displays a dialog box for selecting a local file name to save a page. The format is 
        /// inferred by the file extension and the selection is returned as a structure ImGearSavingSelection.
        /// </summary>
        public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearPage page, ImGearRasterConversionModes conversionMode)
        {
            return SelectFileToSave(owner, title, page, false, conversionMode);
        }

		/// <summary>
		/// Displays a dialog box for selecting a local file name to save a page. The format is 
		/// inferred by the file extension and the selection is returned as a structure ImGearSavingSelection.
		/// </summary>
		public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearPage page)
		{
			return SelectFileToSave(owner, title, page, false);
		}


		/// <summary>
        /// Displays a dialog box for selecting a remote file name to save a page. The format is 
        /// inferred by the file extension and the selection is returned as a structure ImGearSavingSelection.
        /// </summary>
        public static ImGearSavingSelection SelectRemoteFileToSave(IWin32Window owner, string title, ImGearPage page)
        {
            return SelectFileToSave(owner, title, page, true);
        }

        /// <summary>
        /// A dialog box to pick up an image file for saving/exporting.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="title">The title of the dialog box.</param>
        /// <param name="page">The page to save.</param>
        /// <param name="selectRemote">Flag for local save (false) or remote save (true).</param>
		public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearPage page, bool selectRemote)
		{
			// Casting zero passes the conversion mode whose value is 0, so the overloads without a
			// mode all behave the same.
			return SelectFileToSave(owner, title, page, selectRemote, ImGearRasterConversionModes.DEFAULT);
		}

        /// <summary>
        /// A dialog box to pick up an image file for saving/exporting.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="title">The title of the dialog box.</param>
        /// <param name="page">The page to save.</param>
        /// <param name="selectRemote">Flag for local save (false) or remote save (true).</param>
		/// <param name="rasterConversionMode">The conversion mode to use</param>
        public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearPage page, bool selectRemote, ImGearRasterConversionModes rasterConversionMode)
        {
			IGSavingFormat[] formats;

			if (selectRemote)
			{
				// Remote saving asks for formats with the second flag false and local saving with
				// it true, so the two lists can differ, and each index is read against its own
				// list.
				formats = IGSavingFormat.GetAvailable(page, false, rasterConversionMode);

				using (IGRemoteFileBox dlg = new IGRemoteFileBox(formats))
				{
					dlg.Title = title;
					if (DialogResult.OK == dlg.ShowDialog(owner))
						return new ImGearSavingSelection(dlg.File, formats[dlg.FormatIndex].ID);
					else
						return null;
				}
			}
			else    // select local file to save
			{
				formats = IGSavingFormat.GetAvailable(page, true, rasterConversionMode);

				using (IGLocalFileBox dlg = new IGLocalFileBox(formats))
				{
					dlg.Title = title;
					if (DialogResult.OK == dlg.ShowDialog(owner))
						return new ImGearSavingSelection(dlg.File, formats[dlg.FormatIndex].ID);
					else
						return null;
				}
			}
        }

        /// <summary>
        /// Displays a dialog box for selecting a local file name to save a document.
        /// and returns the pairwise file path and format ID as a structure ImGearSavingSelection.
        /// </summary>
        public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearDocument document)
        {
            return SelectFileToSave(owner, title, document);
        }

        /// <summary>
        /// A dialog box to pick up an image file for saving/exporting a document.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="title">The title of the dialog box.</param>
        /// <param name="document">The document to save.</param>
        public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearDocument document)
        {
            IGSavingFormat[] formats = IGSavingFormat.GetAvailable(document, true);

			using (IGLocalFileBox dlg = new IGLocalFileBox(formats))
			{
				dlg.Title = title;
				if (DialogResult.OK == dlg.ShowDialog(owner))
					return new ImGearSavingSelection(dlg.File, formats[dlg.FormatIndex].ID);
				else
					return null;
			}
        }

        /// <summary>
        /// Displays a dialog box for selecting a local file name to save to and 
        /// returns the pairwise file path and format ID as a structure ImGearARTSavingSelection.
        /// </summary>
        public static ImGearARTSavingSelection SelectLocalARTFileToSave(IWin32Window owner, string title)
        {
            // The order here must match the order of the three filter strings below, because the
            // dialog's FormatIndex picks from both arrays.
            ImGearARTSaveType[] saveTypes = new ImGearARTSaveType[] {
                ImGearARTSaveType.XML,
                ImGearARTSaveType.LEGACY,
                ImGearARTSaveType.WANG
            };

            // The flag is true here and false in the loading variant, which is the only difference
            // between the two dialogs' setup.
            using (IGLocalFileBox dlg = new IGLocalFileBox(new string[]{
                    "XML Format (*.xml)|*.xml",
                    "Legacy Format (*.art)|*.art",
                    "WANG Format (*.art)|*.art" }, true))
            {
                dlg.Title = title;
                if (DialogResult.OK == dlg.ShowDialog(owner))
                    return new ImGearARTSavingSelection(dlg.File, saveTypes[dlg.FormatIndex]);
                else
                    return null;
            }
        }


        /// <summary>
        /// Displays a dialog box for selecting a local file name to load and
        /// returns the pairwise file path and format ID as a structure ImGearARTLoadingSelection.
        /// </summary>
        public static ImGearARTLoadingSelection SelectLocalARTFileToLoad(IWin32Window owner, string dialogTitle)
        {
            // The same three types appear in the same order as the filter strings, because
            // FormatIndex selects from this array.
            ImGearARTSaveType[] saveTypes = new ImGearARTSaveType[] {
                ImGearARTSaveType.XML,
                ImGearARTSaveType.LEGACY,
                ImGearARTSaveType.WANG
            };

            using (IGLocalFileBox dlg = new IGLocalFileBox(new string[]{
                    "XML Format (*.xml)|*.xml",
                    "Legacy Format (*.art)|*.art",
                    "WANG Format (*.art)|*.art" }, false))
            {
                dlg.Title = dialogTitle;
                if (DialogResult.OK == dlg.ShowDialog(owner))
                    return new ImGearARTLoadingSelection(dlg.File, saveTypes[dlg.FormatIndex]);
                else
                    return null;
            }
        }


        /// <summary>
        /// Displays a dialog box for selecting a local or remote file to load a page,
        /// and returns the loaded page.
        /// </summary>
        public static ImGearPage LoadPage(IWin32Window owner)
        {
            using (IGLoadPageBox dlg = new IGLoadPageBox())
            {
                // Only Cancel returns null here; any other result goes on to load the page.
                if (DialogResult.Cancel == dlg.ShowDialog(owner))
                    return null;

                ImGearFile file = dlg.File;
                // The response is kept separately so the finally block can close it as well as its
                // stream.
                System.Net.WebResponse response = null;
                Stream stream = null;
                ImGearPage page = null;

                try
                {
                    if (file is ImGearRemoteFile)
                    {
                        ImGearRemoteFile remoteFile = (ImGearRemoteFile)file;

                        // A remote file either supplies its own web stream, or its request is sent
                        // and the response stream is read.
                        if (remoteFile.UseImGearWebStream)
                        {
                            stream = remoteFile.CreateWebStream();
                        }
                        else
                        {
                            System.Net.WebRequest request = remoteFile.CreateRequest();
                            response = request.GetResponse();
                            stream = response.GetResponseStream();
                        }
                    }
                    else
                        stream = ((ImGearLocalFile)file).OpenToRead();

                    // The page number and options chosen in the dialog are passed on to the
                    // loader.
                    using (IGPageLoader thumbnailDialog = new IGPageLoader(stream, dlg.PageNumber, dlg.Options))
                        page = thumbnailDialog.Run(owner);
                }
                finally
                {
                    // Both the response and the stream are closed even when loading throws, and
                    // each is checked for null because it may not have been opened.
                    if (response != null)
                        response.Close();
                    if (stream != null)
                        stream.Close();
                }
                return page;
            }
        }


        /// <summary>
        /// Displays a dialog box to save the specified page to a local or remote file.
        /// Handles the file dialog and saving implementation.
        /// </summary>
        public static bool SavePage(IWin32Window owner, ImGearPage page)
        {
            using (IGSavePageBox dlg = new IGSavePageBox(page))
            {
                if (DialogResult.Cancel == dlg.ShowDialog(owner))
                    return false;

                ImGearFile file = dlg.File;

                if (file is ImGearRemoteFile)
                {
                    // A remote save is first written to memory, then rewound to position 0, so the
                    // upload sends the file from its beginning.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Unlike the local branch, this call passes no saveOptions.
                        ImGearFileFormats.SavePageToStream(page, stream, dlg.PageNumber, dlg.SavingMode, dlg.SavingFormat);
                        stream.Position = 0;
                        ((ImGearRemoteFile)file).Upload(stream);
                    }
                }
                else
                {
                    using (FileStream stream = ((ImGearLocalFile)file).OpenToWrite())
                    {
                        ImGearFileFormats.SavePageToStream(page, stream, dlg.PageNumber, dlg.SavingMode, dlg.SavingFormat, dlg.saveOptions);
                    }
                }
                return true;
            }
        }


        /// <summary>
        /// Dialog boxes to manage filters' control parameters, over all formats or just one selected format.
        /// </summary>
        public static void ManageFiltersControlParams(IWin32Window owner)
        {
            // Passing 0 requests the general view rather than one preselected format.
            ManageFiltersControlParams(owner, 0);
        }

        /// <summary>
        /// Dialog boxes to manage filters' control parameters, over all formats or just one selected format.
        /// </summary>
        public static void ManageFiltersControlParams(IWin32Window owner, ImGearFormats formatToSelect)
        {
            using (IGControlParamsBox dlg = new IGControlParamsBox(formatToSelect))
                dlg.ShowDialog(owner);
        }


        /// <summary>
        /// Dialog box to manage metadata of an ImGearMetadataHead object, 
        /// i.e. an object belongs to classes ImGearPage or ImGearDocument.
        /// </summary>
        public static void ManageMetadata(IWin32Window owner, ImGearMetadataHead metadata)
        {
            using (IGMetadataBox dlg = new IGMetadataBox(metadata))
                dlg.ShowDialog(owner);
        }

        public static void ManageMetadata(IWin32Window owner, ImGearMetadataHead metadata, 
                System.Drawing.Font dataDisplayFont)
        {
            using (IGMetadataBox dlg = new IGMetadataBox(metadata, dataDisplayFont))
                dlg.ShowDialog(owner);
        }


        /// <summary>
        /// Display a dialog box to view a PDF preflight report.
        /// </summary>
        public static void PreflightReport(
            IWin32Window owner,
            ImGearPDFPreflightProfile profile,
            ImGearPDFPreflightReport report)
        {
            using (IGPreflightReportBox dlg = new IGPreflightReportBox(profile, report))
                dlg.ShowDialog(owner);
        }


        /// <summary>
        /// Displays a dialog box to view information about a file referenced by the file path.
        /// </summary>
        public static void ShowFileInfo(IWin32Window owner, string filePath)
        {
            using (IGFileInfoBox fileInfoBox = new IGFileInfoBox(filePath))
                fileInfoBox.ShowDialog(owner);
        }


        /// <summary>
        /// Displays a dialog box to view information about a document.
        /// </summary>
        public static void ShowDocumentInfo(IWin32Window owner, ImGearDocument document)
        {
            using (IGDocumentInfoBox docInfoBox = new IGDocumentInfoBox(document))
                docInfoBox.ShowDialog(owner);
        }


        /// <summary>
        /// Displays a dialog box to view information about a page.
        /// </summary>
        public static void ShowPageInfo(IWin32Window owner, ImGearPage page)
        {
            using (IGPageInfoBox pageInfoBox = new IGPageInfoBox(page))
                pageInfoBox.ShowDialog(owner);
        }


        /// <summary>
        /// Displays a dialog box to see the warnings.
        /// </summary>
        /// <param name="owner">The owner window.</param>
        public static void ShowWarningInfo(IWin32Window owner)
        {
            // The warning box is a single static instance shared by every caller, so it is shown
            // only while it is not already visible.
            if (!warningInfoBox.Visible)
                warningInfoBox.ShowDialog(owner);
        }


        /// <summary>
        /// Adds a warning to a pool, where the warnings are kept.
        /// </summary>
        /// <param name="warning">The warning to add.</param>
        public static void AddWarning(ImGearWarning warning)
        {
            warningInfoBox.AddWarning(warning);
        }


        /// <summary>
        /// Removes warnings from a pool, where the warnings are kept.
        /// </summary>
        public static void ClearWarnings()
        {
            warningInfoBox.ClearWarnings();
        }


        // --------------- nonpublic implementation ---------------

        private ImGearWinForms() { }


        /// <summary>
        /// This runs for exceptions that are unhandled on the UI thread once
        /// RegisterExceptionHandler has been called; the dialog opens with no owner window.
        /// </summary>
        private static void ProcessThreadException(Object sender, ThreadExceptionEventArgs args)
        {
            try
            {
                using (IGExceptionInfoBox dlg = new IGExceptionInfoBox(args.Exception))
                    dlg.ShowDialog();
            }
            catch (System.Exception e)
            {
                // If the message box itself fails, result is still Abort, so the application
                // exits.
                DialogResult result = DialogResult.Abort;

                try
                {
                    // When showing the exception dialog fails, this plain message box is the
                    // fallback; Retry and Ignore leave the application running.
                    result = MessageBox.Show(e.Message, "Fatal Error",
                         MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
                }
                catch
                { // No exception should be thrown.
                }

                if (DialogResult.Abort == result)
                    Application.Exit();
            }
        }

        /// <summary>
        /// This single delegate instance is used both to add and to remove the handler, so
        /// unregistering detaches the same delegate that registering attached.
        /// </summary>
        private static ThreadExceptionEventHandler exceptionHandler = new ThreadExceptionEventHandler(ProcessThreadException);

        /// <summary>
        /// The box is created when the class is first used and is never disposed, so warnings build
        /// up across calls until ClearWarnings is called.
        /// </summary>
        private static IGWarningInfoBox warningInfoBox = new IGWarningInfoBox();
    }
}
