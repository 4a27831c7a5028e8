using System.ComponentModel;
using System;

namespace Drarivan.BarcodeXpressSdk
{
	/// <summary>
	/// Specifies the type of barcode that will be read or written.
	/// </summary>
	[Browsable(true)]
		public enum BarcodeType
	{
		/// <summary>
		/// Specifies that the barcode type is unknown.
		/// </summary>
		UnknownBarcode = 0,

		/// <summary>
		/// Specifies an Industry 2 of 5 barcode.
		/// </summary>
		Industry2of5Barcode = 1,

		/// <summary>
		/// Specifies an Interleaved 2 of 5 barcode.
		/// </summary>
		Interleaved2of5Barcode = 2,

		/// <summary>
		/// Specifies an IATA 2 of 5 barcode.
		/// </summary>
		IATA2of5Barcode = 3,
		/// <summary>
		/// Specifies a DataLogic 2 of 5 barcode.
		/// </summary>
		DataLogic2of5Barcode = 4,

		/// <summary>
		/// Specifies an Invert 2 of 5 barcode.
		/// </summary>
		Invert2of5Barcode = 5,

		/// <summary>
		/// The value 6 keeps the numbering contiguous. These numbers are passed to the native
		/// worker, so existing values must not be renumbered.
		/// </summary>
		BCDMatrixBarcode = 6,

		/// <summary>
		/// Specifies a Matrix 2 of 5 barcode.
		/// </summary>
		Matrix2of5Barcode = 7,

		/// <summary>
		/// Specifies a Code 32 barcode.
		/// </summary>
		Code32Barcode = 8,

		/// <summary>
		/// Specifies a Code 39 barcode.
		/// </summary>
		Code39Barcode = 9,

		/// <summary>
		/// Specifies a Code 39 Extended barcode.
		/// </summary>
		Code39ExtendedBarcode = 10,

		/// <summary>
		/// Specifies a Codabar barcode.
		/// </summary>
		CodabarBarcode = 11,

		/// <summary>
		/// Specifies a Code 93 barcode.
		/// </summary>
		Code93Barcode = 12,

		/// <summary>
		/// Specifies a Code 93 Extended barcode.
		/// </summary>
		Code93ExtendedBarcode = 13,

		/// <summary>
		/// Specifies a Code 128 barcode.
		/// </summary>
		Code128Barcode = 14,

		/// <summary>
		/// Specifies an EAN 13 barcode.
		/// </summary>
		EAN13Barcode = 15,

		/// <summary>
		/// Specifies an EAN 8 barcode.
		/// </summary>
		EAN8Barcode = 16,

		/// <summary>
		/// Specifies a UPC A barcode.
		/// </summary>
		UPCABarcode = 17,

		/// <summary>
		/// Specifies a UPC E barcode.
		/// </summary>
		UPCEBarcode = 18,

		/// <summary>
		/// Specifies an Add 5 barcode.
		/// </summary>
		Add5Barcode = 19,

		/// <summary>
		/// Specifies an Add 2 barcode.
		/// </summary>
		Add2Barcode = 20,

		/// <summary>
		/// Specifies an EAN 128 barcode.
		/// </summary>
		EAN128Barcode = 21,
		
		/// <summary>
		/// Specifies a Patch Code barcode.
		/// </summary>
		PatchCodeBarcode = 22,

		/// <summary>
		/// Specifies a PostNet barcode.
		/// </summary>
		PostNetBarcode = 23,

		/// <summary>
		/// Specifies a PDF 417 barcode.
		/// </summary>
		PDF417Barcode = 24,

		/// <summary>
		/// Specifies a Data Matrix barcode.
		/// </summary>
		DataMatrixBarcode = 25, 

		/// <summary>
		/// Specifies a QR Code barcode.
		/// </summary>
		QRCodeBarcode = 26,

		/// <summary>
		/// Specifies an Intelligent Mail (4-state) barcode.
		/// </summary>
		IntelligentMailBarcode = 27,

		/// <summary>
		/// Specifies an indicia (UPU) 4-state barcode.
		/// </summary>
		RoyalPost4StateBarcode = 28,

		/// <summary>
		/// Specifies an Australian Post 4-state barcode.
		/// </summary>
		AustralianPost4StateBarcode = 29,

		/// <summary>
		/// Specifies an Aztec barcode.
		/// </summary>
		AztecBarcode = 30,


        /// <summary>
        /// Specifies a GS1 DataBar code.
        /// </summary>
        GS1DataBarBarcode = 31,

        /// <summary>
        /// Specifies an Impostado do Correios 4-state barcode.
        /// </summary>
        UPU4StateBarcode = 32

    }		


	/// <summary>
	/// Specifies the description level of status information that is returned.
	/// </summary>
	[Browsable(true)]
	public enum ErrorLevelInfo
	{
		/// <summary>
		/// Specifies that no error information is returned.
		/// </summary>
		Production = 0,

		/// <summary>
		/// Specifies that detailed information is returned about errors that
		/// occur in your application when using the Barcode SDK methods and 
		/// properties. Returned information includes the error message, object
		/// that caused the error, and the HRESULT number that identifies the
		/// error.
		/// </summary>
		Development = 1,

		/// <summary>
		/// Specifies that status information about the recently decoded 
		/// 2D barcode is returned. 
		/// </summary>
		Detailed = 2
	}


	/// <summary>
	/// Specifies the barcode's orientation.
	/// </summary>
	[Browsable(true)]
	public enum OrientationInfo
	{
		/// <summary>
		/// This shares the value 0 with HorizontalVertical, so both names compare equal and the
		/// value prints as either name.
		/// </summary>
		[Obsolete("Use OrientationInfo.HorizontalVertical")]
		AllOrientations=0,

		HorizontalVertical = 0,
        /// <summary>
        /// Specifies a barcode that displays horizontally.
        /// </summary>
		Horizontal = 1,

		/// <summary>
		/// Specifies a barcode that displays vertically.
		/// </summary>
		Vertical = 2,

		/// <summary>
		/// Values 0 to 3 are fixed. New orientations must take fresh numbers rather than reuse
		/// these.
		/// </summary>
		HorizontalVerticalDiagonal = 3
	}


	/// <summary>
	/// Specifies the location of user-readable text printed below a barcode.
	/// </summary>
	[Browsable(true)]
		public enum ShowTextInfo
	{
		/// <summary>
		/// Prevents the barcode value and optional checksum from displaying
		/// in the resulting barcode image. 
		/// </summary>
		None = 0,

		/// <summary>
		/// Displays left-aligned centered under the barcode. Displays the barcode value
		/// and optional checksum. 
		/// </summary>
		Value = 1,

		/// <summary>
		/// Displays left-aligned centered under the barcode. Displays the barcode value and all
		/// checksum values.
		/// </summary>
		ValueAndCheckSum = 2, 
		
		/// <summary>
		/// Displays only the optional checksum left-aligned centered under the barcode. 
		/// </summary>
		All = 3
	}

	/// <summary>
	/// Specifies the data encoding types and options.
	/// </summary>
	[Browsable(true)]
		public enum ModeTransitionType{

		/// <summary>
		/// The numbers of the QR modes must stay in this order, as they are passed through to the
		/// native encoder.
		/// </summary>
		None = 0, 
		QR_Numeric = 1, 
		QR_Alpha = 2, 
		QR_Byte = 3, 
		QR_Kanji = 4,
		QR_ECI = 5, 
		QR_FNC1_First= 6, 
		QR_FNC1_Second = 7,
		QR_StructureAppend = 8
	};

	/// <summary>
	/// Unknown is 0, so a default-initialized field reads as Unknown rather than Black.
	/// </summary>
	[Browsable(true)]
	public enum InkColorInfo{
		Unknown = 0x00000000,
		Black = 0x00000001,
		White = 0x00000002
	};

	[Browsable(true)]
		public enum AustralianPostCustomDecodeType {
		/// <summary>
		/// BarStates is 0 and therefore the default. NoCustomDecode must be chosen explicitly.
		/// </summary>
		BarStates	= 0x00000000, // Converting barcode custom encoding to N-, C-Tables
		TableN		= 0x00000001, // N - Numeric Table
		TableC		= 0x00000002, // C - Character Table
		NoCustomDecode = 0x00000003 // No Custom Decoding
	};

	[Browsable(true)]
	public enum BarcodeStatus
	{
		/// <summary>
		/// There are no explicit values, so these are 0, 1 and 2 in declaration order. Reordering
		/// them changes what each number means.
		/// </summary>
		Status_OK,
		Status_Warning,
		Status_Error
	}

    /// <summary>
    /// Specifies how the SDK should work when a license is not present or if license validation fails.
    /// </summary>
    public enum EvaluationMode : int
    {
        /// <summary>
        /// Displays a dialog explaining and prompting upgrade.
        /// </summary>
        TrialDialog = 0,
        /// <summary>
        /// Operations on the SDK will timeout when used.
        /// </summary>
        Timeout,
        /// <summary>
        /// Decodes barcode value, but while generating barcode, white watermark is added around read area.
        /// </summary>
        Watermark
    }

  /// <summary>
  /// -1 means automatic. The levels L to H take 0 to 3 in increasing strength.
  /// </summary>
  public enum QRCodeErrorCorrectionLevel: int
    {
      /// <summary>
      /// QR Code Error Correction Level will be determined automatically based on the requirements.
      /// </summary>
      ErrorCorrectionAuto = -1,

      /// <summary>
      /// 7% QR Code Error Correction will be used.
      /// </summary>
      ErrorCorrectionL = 0,

      /// <summary>
      /// 15% QR Code Error Correction will be used.
      /// </summary>
      ErrorCorrectionM = 1,

      /// <summary>
      /// 20% QR Code Error Correction will be used.
      /// </summary>
      ErrorCorrectionQ = 2,

      /// <summary>
      /// 30% QR Code Error Correction will be used.
      /// </summary>
      ErrorCorrectionH = 3
    };

  public enum PDF417ErrorCorrectionLevel: int
    {
      /// <summary>
      /// -1 selects the level automatically. 0 to 8 are explicit levels, so any value outside -1 to
      /// 8 is not a named option.
      /// </summary>
      ErrorCorrectionAuto = -1,
      ErrorCorrection0 = 0,
      ErrorCorrection1 = 1,
      ErrorCorrection2 = 2,
      ErrorCorrection3 = 3,
      ErrorCorrection4 = 4,
      ErrorCorrection5 = 5,
      ErrorCorrection6 = 6,
      ErrorCorrection7 = 7,
      ErrorCorrection8 = 8
    };

  /// <summary>
  /// Each value equals the symbol side length in modules, rising in steps of 4 from 21 to 177. -1
  /// leaves the size to the encoder.
  /// </summary>
  public enum QRCodeSizes: int
    {
      AutoRowsAndColumns = -1,
      Rows21Columns21   = 21,
      Rows25Columns25   = 25,
      Rows29Columns29   = 29,
      Rows33Columns33   = 33,
      Rows37Columns37   = 37,
      Rows41Columns41   = 41,
      Rows45Columns45   = 45,
      Rows49Columns49   = 49,
      Rows53Columns53   = 53,
      Rows57Columns57   = 57,
      Rows61Columns61   = 61,
      Rows65Columns65   = 65,
      Rows69Columns69   = 69,
      Rows73Columns73   = 73,
      Rows77Columns77   = 77,
      Rows81Columns81   = 81,
      Rows85Columns85   = 85,
      Rows89Columns89   = 89,
      Rows93Columns93   = 93,
      Rows97Columns97   = 97,
      Rows101Columns101 = 101,
      Rows105Columns105 = 105,
      Rows109Columns109 = 109,
      Rows113Columns113 = 113,
      Rows117Columns117 = 117,
      Rows121Columns121 = 121,
      Rows125Columns125 = 125,
      Rows129Columns129 = 129,
      Rows133Columns133 = 133,
      Rows137Columns137 = 137,
      Rows141Columns141 = 141,
      Rows145Columns145 = 145,
      Rows149Columns149 = 149,
      Rows153Columns153 = 153,
      Rows157Columns157 = 157,
      Rows161Columns161 = 161,
      Rows165Columns165 = 165,
      Rows169Columns169 = 169,
      Rows173Columns173 = 173,
      Rows177Columns177 = 177
    };

  /// <summary>
  /// Each value packs rows into the high byte and columns into the low byte. For example, 10x10 is
  /// 10*256+10 = 2570 and 8x18 is 8*256+18 = 2066.
  /// </summary>
  public enum DataMatrixSizes: int
    {
      AutoRowsAndColumns = -1,
      Rows10Columns10    = 2570,
      Rows12Columns12    = 3084,
      Rows14Columns14    = 3598,
      Rows16Columns16    = 4112,
      Rows18Columns18    = 4626,
      Rows20Columns20    = 5140,
      Rows22Columns22    = 5654,
      Rows24Columns24    = 6168,
      Rows26Columns26    = 6682,
      Rows32Columns32    = 8224,
      Rows36Columns36    = 9252,
      Rows40Columns40    = 10280,
      Rows44Columns44    = 11308,
      Rows48Columns48    = 12336,
      Rows52Columns52    = 13364,
      Rows64Columns64    = 16448,
      Rows72Columns72    = 18504,
      Rows80Columns80    = 20560,
      Rows88Columns88    = 22616,
      Rows96Columns96    = 24672,
      Rows104Columns104  = 26728,
      Rows120Columns120  = 30840,
      Rows132Columns132  = 33924,
      Rows144Columns144  = 37008,
      /// <summary>
      /// The rectangular sizes follow the same packing. For example, 16x48 is 16*256+48 = 4144.
      /// They are listed after the square sizes, so the order does not follow the value.
      /// </summary>
      Rows8Columns18     = 2066,
      Rows8Columns32     = 2080,
      Rows12Columns26    = 3098,
      Rows12Columns36    = 3108,
      Rows16Columns36    = 4132,
      Rows16Columns48    = 4144
    };


}
