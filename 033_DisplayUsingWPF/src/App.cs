/*
 * Registers the ImageGear image format filters at startup. Each step runs inside its own try
 * block, so a missing native DLL or a failing initializer adds a message to a shared list instead
 * of stopping startup. Application_Startup sets up evaluation and presentation first. It then
 * initializes format components, single formats, PDF/PostScript and Office, and at the end shows
 * every collected message in one box. A flag records PDF success so that Application_Exit calls
 * ImGearPDF.Terminate only after a successful ImGearPDF.Initialize. Unhandled dispatcher
 * exceptions are shown in a dialog and marked handled.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.CAD;
using ImageGear.Formats.CGM;
using ImageGear.Formats.DWF;
using ImageGear.Formats.HPGL;
using ImageGear.Formats.JPEG2K;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using ImageGear.Formats.SVG;
using ImageGear.Formats.U3D;
using ImageGear.Evaluation;
using ImageGear.Display;
using ImageGear.WPF.XPS;
using ImageGear.Formats.Vector;
using ImageGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DisplayUsingWPF
{
	public partial class App : Application
	{
		/// <summary>
		/// Represents a generic delegate for presentation components that initialize methods
		/// </summary>
		public delegate void InitializeDelegate();

		/// <summary>
		/// Represents a generic delegate for graphic format classes.
		/// </summary>
		public delegate IImGearFormat InsertDelegate();

		/// <summary>
		/// Initializes formats using <see cref="InsertDelegate"/>
		/// </summary>
		public static void TryInitializeFormat(InsertDelegate dlgt, string formatName, List<string> errorList)
		{
			try
			{
				IImGearFormat format = dlgt();
				// A null result adds no filter and records no error.
				if (format != null)
					ImGearFileFormats.Filters.Add(format);
			}
			catch (DllNotFoundException)
			{
				// The {0} placeholder is used twice, so "JP2" gives "JP2 DLL can not be found. JP2
				// image support will be disabled."
				errorList.Add(string.Format("{0} DLL can not be found. {0} image support will be disabled.", formatName));
			}
			catch (Exception)
			{
				errorList.Add(string.Format("Failed to initialize {0} format. {0} image support will be disabled.", formatName));
			}
		}

		/// <summary>
		/// Initializes formats using <see cref="InitializeDelegate"/>
		/// </summary>
		public static void TryInitializeComponent(InitializeDelegate dlgt, string formatName, List<string> errorList)
		{
			try
			{
				dlgt();
				if (formatName == "Common")
				{
					ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreatePngFormat());
					ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreateJpegFormat());
				}
			}
			catch (DllNotFoundException)
			{
				errorList.Add(string.Format("{0} formats component can't be initialized. {0} image support will be disabled.", formatName));
			}
			catch (Exception)
			{
				errorList.Add(string.Format("Failed to initialize {0} format. {0} image support will be disabled.", formatName));
			}
		}

		/// <summary>
		/// Set only when the whole PDF block completes without an exception, and read by
		/// Application_Exit.
		/// </summary>
		private bool m_bPDFInitialized;

		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			//This method handles any exception that is not handled in the application.
			//It gets all the details of the exception and shows an error dialog.
			ImGearWinForms.ShowExceptionInfo(null, e.Exception);
			// Marking the exception handled lets the application keep running after the dialog
			// instead of shutting down.
			e.Handled = true;
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			#region Evaluation
			// This code initializes Evaluation using Interactive Mode
			ImGearEvaluationManager.Mode = ImGearEvaluationMode.Interactive;
			ImGearEvaluationManager.Initialize();
			#endregion

			ImGearPresentation.Initialize();
			// Shared by every initialization step below and shown in a single box at the end.
			List<string> errorList = new List<string>();

			TryInitializeComponent(ImGearCameraRawFormats.Initialize, "RAW", errorList);
			// The name "Common" makes TryInitializeComponent also set the PNG and JPEG filters
			// after this initializer.
			TryInitializeComponent(ImGearCommonFormats.Initialize, "Common", errorList);
			TryInitializeComponent(ImGearAdvancedFormats.Initialize, "Advanced", errorList);

			TryInitializeFormat(ImGearJPEG2K.CreateJP2Format, "JP2", errorList);
			TryInitializeFormat(ImGearJPEG2K.CreateJPXFormat, "JPX", errorList);

			// The PDF and PS filters are added before ImGearPDF.Initialize, so if Initialize
			// throws, the filters stay registered but the flag stays false.
			try
			{
				ImGearFileFormats.Filters.Add(ImGearPDF.CreatePDFFormat());
				ImGearFileFormats.Filters.Add(ImGearPDF.CreatePSFormat());
				ImGearPDF.Initialize();
				m_bPDFInitialized = true;
			}
			catch (ImGearException ex)
			{
				// Only the DLL-not-found code adds a message; other ImGearException codes leave
				// the list unchanged.
				if (ex.ErrorCode == ImGearErrorCodes.ImGearErrorDLLNotFound)
					errorList.Add("PDF DLL can not be found. PDF will be disabled.");
			}
			catch (DllNotFoundException)
			{
				errorList.Add("PDF DLL can not be found. PDF will be disabled.");
			}
			catch (Exception ex)
			{
				errorList.Add(String.Format("The following exception occurred during PDF initialization. PDF will be disabled. {0}.", ex.Message));
			}

			try
			{
				// If this throws, none of the three Office formats is tried and one message covers
				// them all, while failures inside each creator are caught by TryInitializeFormat
				// itself.
				ImGearOffice.Initialize();
				TryInitializeFormat(ImGearOffice.CreateWordFormat, "Word", errorList);
				TryInitializeFormat(ImGearOffice.CreatePowerPointFormat, "PowerPoint", errorList);
				TryInitializeFormat(ImGearOffice.CreateExcelFormat, "Excel", errorList);
			}
			catch (Exception ex)
			{
				errorList.Add(string.Format("Failed to initialize Office formats: {0}", ex.Message));
			}

			TryInitializeFormat(ImGearXPS.CreateXPSFormat, "XPS", errorList);
			TryInitializeFormat(ImGearSVG.CreateSvgFormat, "SVG", errorList);
			TryInitializeFormat(ImGearCAD.CreateDWGFormat, "DWG", errorList);
			TryInitializeFormat(ImGearCAD.CreateDGNFormat, "DGN", errorList);
			TryInitializeFormat(ImGearCAD.CreateDXFFormat, "DXF", errorList);
			TryInitializeFormat(ImGearDWF.CreateDWFFormat, "DWF", errorList);
			TryInitializeFormat(ImGearHPGL.CreateHPGLFormat, "HGPL", errorList);
			TryInitializeFormat(ImGearU3D.CreateU3DFormat, "U3D", errorList);
			TryInitializeFormat(ImGearCGM.CreateCGMFormat, "CGM", errorList);

			if (errorList.Count != 0)
			{
				// Aggregate joins the messages with newlines and no leading newline, so ["A","B"]
				// becomes "A", a newline, then "B"; the second argument is the caption.
				MessageBox.Show(errorList.Aggregate("", (a, v) => (String.IsNullOrEmpty(a) ? a : a + Environment.NewLine) + v),
					"The following errors occured during format initialization:");
			}
		}

		void Application_Exit(object sender, ExitEventArgs e)
		{
			// Terminate is paired with the successful Initialize recorded in the flag.
			if (m_bPDFInitialized)
				ImGearPDF.Terminate();
		}
	}
}
