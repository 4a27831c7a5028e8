/*
 * Wraps a native OCR engine reached through IgOcrIpc.dll exports behind a handle held in
 * _Instance. The constructor opens that handle, and every later native call passes it in. C and D
 * analyze an image, given as a GDI object or as raw pixels, together with a settings byte array. E
 * then reads the result in two steps: it asks for the size, fills a buffer of that size, and
 * parses it. CheckResult turns a nonzero status from the load, analyze, dispose and result calls
 * into an ImGearOCRException. Dispose clears the handle only when termination succeeds, so a later
 * E or Dispose call throws ObjectDisposedException.
 */
namespace A {
	internal class EUD : System.IDisposable, IRecognitionEngine {
		/// <summary>
		/// Native engine handle. Zero means either not opened or already terminated, and E and
		/// Dispose test for it.
		/// </summary>
		private System.IntPtr _Instance = System.IntPtr.Zero;
		public EUD(string enginePath) {
			// No handle is passed here, so a failed load throws without fetching engine error
			// text, and the object is never constructed.
			CheckResult (EUD.NativeMethods.InitOCR (out _Instance, enginePath), EUD.Command.LoadEngine);
		}
		/// <summary>
		/// Maps each Command to the name that starts a failure message.
		/// </summary>
		private static System.Collections.Generic.Dictionary<EUD.Command, string> _CommandString = new System.Collections.Generic.Dictionary<EUD.Command, string>() {
			{ EUD.Command.LoadEngine, BVD.B(6024) },
			{ EUD.Command.DisposeInstance, BVD.B(6131) },
			{ EUD.Command.AnalyzeBitmap, BVD.B(6236) },
			{ EUD.Command.AnalyzeGDIObject, BVD.B(6319) },
			{ EUD.Command.GetLastRunnerError, BVD.B(6400) },
			{ EUD.Command.RenderPageFromFileName, BVD.B(6481) },
			{ EUD.Command.RenderPageFromByteArray, BVD.B(6582) },
			{ EUD.Command.GetResultProtocolBuffer, BVD.B(6683) },
			{ EUD.Command.GetResultProtocolBufferSize, BVD.B(6788) },
			{ EUD.Command.XmlTestInteraction, BVD.B(6883) },
			{ EUD.Command.None, BVD.B(6990) }
		};
		/// <summary>
		/// Any value not in the table, such as an integer cast to Command, falls back to the None
		/// entry.
		/// </summary>
		private static string GetCommandName(EUD.Command command) {
			if (!_CommandString.ContainsKey (command))
				command = EUD.Command.None;
			return _CommandString [command];
		}
		public string G(ImageGear.OCR.ImGearOCRLanguage [] languages) {
			return EngineLanguageNames.C (languages);
		}
		private static void CheckResult(BUD result, EUD.Command command) {
			CheckResult (result, command, System.IntPtr.Zero);
		}
		/// <summary>
		/// A zero status means success and returns at once. Any other status throws, and nothing
		/// after a failing native call runs.
		/// </summary>
		private static void CheckResult(BUD result, EUD.Command command, System.IntPtr instance) {
			if (result != 0) {
				// The message is the command name followed by the numeric status, with fixed text
				// around the number.
				string message = GetCommandName (command) + BVD.B (5796) + ((int)result).ToString() + BVD.B (5801);
				ImageGear.OCR.ImGearOCRException exception = new ImageGear.OCR.ImGearOCRException(ImageGear.Core.ImGearErrorCodes.RUNNER_ERROR, message);
				exception.Value1 = (int)result;
				// The status is stored both in Value1 and in the exception's Data under a fixed
				// key.
				exception.Data[BVD.B(5804)]=(int)result;
				if (instance != System.IntPtr.Zero) {
					// The engine's last error text is read into a 1024-character buffer. The
					// status of this call itself is not checked, and an empty text adds no Data
					// entry.
					System.Text.StringBuilder buffer = new System.Text.StringBuilder(1024);
					EUD.NativeMethods.GetLastRunnerError (instance, buffer, 1024);
					string lastError = buffer.ToString ();
					if (!string.IsNullOrEmpty (lastError)) {
						exception.Data[BVD.B(2444)]=lastError;
						// One specific error text gets extra text appended to the stored entry.
						if (lastError == BVD.B(5817))
							exception.Data [BVD.B (2444)] += BVD.B(5858);
					}
				}
				throw exception;
			}
		}
		public void C(System.IntPtr gdiObject, int width, int height, byte [] settings, int settingsLength) {
			// Passes the handle, so a failure also carries the engine's last error text.
			// settingsLength is passed separately from the array.
			CheckResult (EUD.NativeMethods.AnalyzeGDIObject (_Instance, gdiObject, width, height, settings, settingsLength), EUD.Command.AnalyzeBitmap, _Instance);
		}
		/// <summary>
		/// Analyzes a raw pixel buffer described by width, height, stride, bit depth and
		/// resolution. The bits pointer must stay valid for the duration of the call.
		/// </summary>
		public void D(System.IntPtr bits, int width, int height, int stride, int bitsPerPixel, int resolution, byte [] settings, int settingsLength) {
			EUD.CheckResult (EUD.NativeMethods.AnalyzeBitmap (_Instance, bits, width, height, stride, bitsPerPixel, resolution, settings, settingsLength), EUD.Command.AnalyzeBitmap, _Instance);
		}
		/// <summary>
		/// A second call throws ObjectDisposedException. If termination fails, the handle is kept
		/// and CheckResult throws without last-error text.
		/// </summary>
		public void Dispose() {
			if (_Instance == System.IntPtr.Zero)
				throw new System.ObjectDisposedException(typeof (EUD).FullName);
			BUD result = EUD.NativeMethods.TerminateOCR (_Instance);
			if (result == 0)
				_Instance = System.IntPtr.Zero;
			CheckResult (result, EUD.Command.DisposeInstance);
		}
		/// <summary>
		/// Call this after C or D. It fetches the size first, so the buffer is allocated to exactly
		/// what the engine reports.
		/// </summary>
		public RecognitionResult E() {
			if (_Instance == System.IntPtr.Zero)
				throw new System.ObjectDisposedException(typeof (EUD).FullName);
			int size;
			CheckResult (EUD.NativeMethods.GetResultProtocolBufferSize (_Instance, out size), EUD.Command.GetResultProtocolBuffer, _Instance);
			byte [] buffer = new byte[size];
			CheckResult (EUD.NativeMethods.GetResultProtocolBuffer (_Instance, buffer, size), EUD.Command.GetResultProtocolBuffer, _Instance);
			// Parses the bytes as a protocol buffer message into RecognitionResult.
			RecognitionResult result = RecognitionResult.N.ParseFrom (buffer);
			if (ImageGear.Core.ImGearLicense.I)
				BTD.B (result);
			return result;
		}
		/// <summary>
		/// Native exports use the stdcall convention, and each returns a BUD status where zero is
		/// success.
		/// </summary>
		private static class NativeMethods {
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "InitOCR", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD InitOCR(out System.IntPtr instance, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string enginePath);
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "TerminateOCR", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD TerminateOCR(System.IntPtr instance);
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "AnalyzeBitmap", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD AnalyzeBitmap(System.IntPtr instance, System.IntPtr bits, int width, int height, int stride, int bitsPerPixel, int resolution, byte [] settings, int settingsLength);
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "AnalyzeGDIObject", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD AnalyzeGDIObject(System.IntPtr instance, System.IntPtr gdiObject, int width, int height, byte [] settings, int settingsLength);
			/// <summary>
			/// The buffer is marshalled in and out as a UTF-16 string, and bufferSize caps what the
			/// engine writes.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "GetLastRunnerError", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD GetLastRunnerError(System.IntPtr instance, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] System.Text.StringBuilder buffer, int bufferSize);
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "GetResultProtocolBuffer", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD GetResultProtocolBuffer(System.IntPtr instance, [System.Runtime.InteropServices.Out] byte [] buffer, int bufferSize);
			[System.Runtime.InteropServices.DllImport("IgOcrIpc.dll", EntryPoint = "GetResultProtocolBufferSize", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
			public static extern BUD GetResultProtocolBufferSize(System.IntPtr instance, out int size);
		}
		private enum Command {
			LoadEngine = 0,
			DisposeInstance = 1,
			GetLastRunnerError = 2,
			GetResultProtocolBufferSize = 3,
			XmlTestInteraction = 4,
			AnalyzeGDIObject = 5,
			AnalyzeBitmap = 6,
			RenderPageFromFileName = 7,
			RenderPageFromByteArray = 8,
			GetResultProtocolBuffer = 9,
			None = 10
		}
	}
}
