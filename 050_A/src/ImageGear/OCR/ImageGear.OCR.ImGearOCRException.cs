/*
 * Exception for OCR failures. The public constructors always use the OCRERROR code. The internal
 * ones take a code, and those without a message get the default text for that code from
 * OcrErrorMessages.B.
 */
namespace ImageGear.OCR {
	public class ImGearOCRException : ImageGear.Core.ImGearException {
		public ImGearOCRException(string message) : base(ImageGear.Core.ImGearErrorCodes.OCRERROR, message)

		 {
		}
		public ImGearOCRException(string message, System.Exception innerException) : base(ImageGear.Core.ImGearErrorCodes.OCRERROR, message, innerException)

		 {
		}
		/// <summary>
		/// The message comes from the code. A code with no entry gets the generic OCR error text.
		/// </summary>
		internal ImGearOCRException(ImageGear.Core.ImGearErrorCodes code) : base(code, global::A.OcrErrorMessages.B (code))

		 {
		}
		internal ImGearOCRException(ImageGear.Core.ImGearErrorCodes code, System.Exception innerException) : base(code, global::A.OcrErrorMessages.B (code), innerException)

		 {
		}
		internal ImGearOCRException(ImageGear.Core.ImGearErrorCodes code, string message) : base(code, message)

		 {
		}
		internal ImGearOCRException(ImageGear.Core.ImGearErrorCodes code, string message, System.Exception innerException) : base(code, message, innerException)

		 {
		}
		/// <summary>
		/// The numeric result the engine returned, for failures it reports.
		/// </summary>
		public int Value1 { get; set; }
	}
}
