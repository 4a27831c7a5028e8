using System;
using System.Runtime.InteropServices;
using System.Text;
using ImageGear.Formats.PDF;

namespace App.Pdf {
	// Text appearance builder
	internal class TextAppearance : ImGearPDFObject {
		/// <summary>
		/// Any exception from the native delete is swallowed, so releasing the handle never throws.
		/// </summary>
		internal override void ReleaseNative() {
			try {
				DeleteAppearance(NativeHandle);
			} catch (Exception) {
			}
		}
		public void StartText() {
			try {
				BeginTextNative(NativeHandle); CheckNativeError(false);
			} catch (Exception error) {
				this.ThrowNativeError(error);
			}
		}
		/// <summary>
		/// The font name and text are marshalled as ANSI strings; the colour is passed as three
		/// separate 0–255 byte channels, and alignment as a raw int.
		/// </summary>
		public void AddText(PdfDocument document, ImGearPDFBasDict resources, string fontName, string text, float fontSize, int alignment, byte red, byte green, byte blue) {
			try {
				AddTextItem(NativeHandle, document.NativeHandle, resources.NativeHandle, fontName, text, fontSize, alignment, red, green, blue); CheckNativeError(false);
			} catch (Exception error) {
				this.ThrowNativeError(error);
			}
		}
		public void FinishText() {
			try {
				EndTextNative(NativeHandle);	CheckNativeError(false);
			} catch (Exception error) {
				this.ThrowNativeError(error);
			}
		}
		public void GetText(ref string result) {
			try {
				// The text is read in two passes. The first call, with a null buffer, returns the
				// needed length, and the second fills a builder given that capacity.
				int length = WriteTo(NativeHandle, null); CheckNativeError(false);
				StringBuilder buffer = new StringBuilder(length);
				WriteTo(NativeHandle, buffer); CheckNativeError(false);

				// The text is appended to what the caller already holds rather than replacing it.
				// A null result just becomes the new text.
				result = result + buffer.ToString();

			} catch (Exception error) {
				this.ThrowNativeError(error);
			}
		}

#region "Built-int" Appearance

		/// <summary>
		/// The native handle made here is the one ReleaseNative later deletes.
		/// </summary>
		public TextAppearance(double scale, ImGearPDFFixedRect bounds) {
			NativeHandle = CreateAppearance(scale, bounds); CheckNativeError(false);
		}

		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_Create")]
		private static extern IntPtr CreateAppearance([In] double scale, [In] ImGearPDFFixedRect bounds);

		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_Delete")]
		private static extern void DeleteAppearance(IntPtr appearance);

		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_BeginText")]
		private static extern void BeginTextNative(IntPtr appearance);

		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_AddTextItem")]
		private static extern void AddTextItem(IntPtr appearance, IntPtr document, IntPtr resources, [MarshalAs(UnmanagedType.LPStr)] string fontName, [MarshalAs(UnmanagedType.LPStr)] string text, float fontSize, int alignment, 
			byte red, byte green, byte blue);

		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_EndText")]
		private static extern void EndTextNative(IntPtr appearance);

		/// <summary>
		/// The builder is a writable ANSI output buffer, and the return value is a length.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDFAppearance_WriteTo")]
		private static extern int WriteTo(IntPtr appearance, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);

#endregion
	}
}
