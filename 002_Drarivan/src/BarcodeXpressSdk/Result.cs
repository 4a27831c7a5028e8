using System; 
using System.Collections.Generic;
using System.Runtime.InteropServices; 
using System.Drawing;
using System.ComponentModel; 
 
 
namespace Drarivan.BarcodeXpressSdk 
{ 
    /// <summary> 
    /// Additional Result properties that are only relevant to 2D barcodes.
    /// </summary> 
    public class ResultInfo2D
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the ResultInfo2D class.
        /// </summary>
        public ResultInfo2D()
        {
            rowsDetected = 0;
            columnsDetected = 0;
            rows = 0;
            columns = 0;
            errorCorrectionLevel = 0;
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// The number of data rows decoded in this potential barcode (note: the *actual* number of rows may be different from this value due to noise; the true value may be slightly more or less than this value)
        /// PDF417 specific element.
        /// </summary>
        private int rowsDetected;

        /// <summary>
        /// The number of data columns decoded in this potential barcode (note: the *actual* number of columns may be different from this value due to noise; the true value may be slightly more or less than this value)
        /// PDF417 specific element.
        /// </summary>
        private int columnsDetected;

        ///<summary>
        /// The number of rows of the barcode.
        /// </summary>
        private int rows;

        ///<summary>
        /// The number of columns of the barcode.
        /// <summary>
        private int columns; 

        ///<summary>
        /// The error correction level of the barcode.
        /// </summary>
        private int errorCorrectionLevel;
 
        #endregion Fields

        #region Properties

        /// <summary> 
        /// The number of data rows decoded in this potential barcode (note: the *actual* number of rows may be different from this value due to noise; the true value may be slightly more or less than this value)
        /// PDF417 specific element. 
        /// </summary>
        public int RowsDetected
        {
            get { return rowsDetected; }
        }

        /// <summary> 
        /// The number of data columns decoded in this potential barcode (note: the *actual* number of columns may be different from this value due to noise; the true value may be slightly more or less than this value)
        /// PDF417 specific element. 
        /// </summary>
        public int ColumnsDetected
        {
            get { return columnsDetected; }
        }

        ///<summary>
        /// The number of rows of the barcode.
        /// </summary> 
        public int Rows
        {
            get { return rows; }
        }

        ///<summary> 
        /// The number of columns of the barcode.
        /// <summary>
        public int Columns 
        { 
            get { return columns; }
        } 

        ///<summary>
        /// The error correction level of the barcode.
        /// </summary>
        public int ErrorCorrectionLevel
        {
            get { return errorCorrectionLevel; }
        }
 
        #endregion Properties
 
        #region Methods

        /// <summary>
        /// Fills the properties of the ResultInfo2D instance with data. This method is only relevant for dealing with the barcode SDK's internal logic, and will accomplish nothing when called from an application.
        /// </summary>
        /// <param name="BarcodeId">The handle to the barcode object containing the result information.</param>
        /// <param name="index">The index of the requested result information.</param>
        /// <returns>The Status_OK or the status of the first error that occurs.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal BarcodeStatus FillResult(IntPtr BarcodeId, int index) 
        {
            // Each native getter reports a status code, and the value it writes through its out
            // argument is read straight into the matching field.
            int barcodeStatus = 0; 

            // The five calls run in the same order as the fields are declared, and each one is
            // checked against Status_OK on its own before the next call runs.
            barcodeStatus = WorkerImports.WorkerGetResult2DRowsDetected(BarcodeId, index, out this.rowsDetected); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            barcodeStatus = WorkerImports.WorkerGetResult2DColumnsDetected(BarcodeId, index, out this.columnsDetected); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            barcodeStatus = WorkerImports.WorkerGetResult2DRows(BarcodeId, index, out this.rows); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            barcodeStatus = WorkerImports.WorkerGetResult2DColumns(BarcodeId, index, out this.columns); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            // The level is stored as the raw integer from the engine and is not mapped to any
            // enum.
            barcodeStatus = WorkerImports.WorkerGetResult2DErrorCorrectionLevel(BarcodeId, index, out this.errorCorrectionLevel); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            // This method never returns a status other than Status_OK itself; any failure is
            // handed to ErrorHandler.HandleBarcodeError instead.
            return BarcodeStatus.Status_OK;
        }
 
        #endregion Methods
    } // End of ResultInfo2D 
 
    /// <summary> 
    /// Contains the result of a single barcode found.  
    /// </summary> 
    public class Result 
    { 
        #region Constructor

        /// <summary>
        /// Creates a new instance of the Result class.
        /// </summary>
        public Result()
        {
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// All fields below start at their type defaults, zero, false or null, until FillResult
        /// sets them, so a Result built directly by an application stays empty.
        /// </summary>
        private System.Drawing.Rectangle area; 
        /// <summary> 
        /// The detected rectangular bounds of the barcode. 
        /// </summary> 
        public System.Drawing.Rectangle Area 
        { 
            get { return area; } 
        } 
 
        private System.Drawing.Point p1; 
        /// <summary> 
        /// The first point of the quadrilateral that forms the bounds of the barcode. 
        /// </summary> 
        public System.Drawing.Point Point1 
        { 
            get { return p1; } 
        } 
 
        private System.Drawing.Point p2; 
        /// <summary> 
        /// The second point of the quadrilateral that forms the bounds of the barcode. 
        /// </summary> 
        public System.Drawing.Point Point2 
        { 
            get { return p2; } 
        } 
 
        private System.Drawing.Point p3; 
        /// <summary> 
        /// The third point of the quadrilateral that forms the bounds of the barcode. 
        /// </summary> 
        public System.Drawing.Point Point3 
        { 
            get { return p3; } 
        } 
 
        private System.Drawing.Point p4; 
        /// <summary>        
        /// The fourth point of the quadrilateral that forms the bounds of the barcode. 
        /// </summary>  
        public System.Drawing.Point Point4 
        { 
            get { return p4; } 
        } 
 
        private int skew; 
        /// <summary> 
        /// The skewness of the barcode. 
        /// </summary> 
        public int Skew 
        { 
            get { return skew; } 
        } 
 
        private int confidence; 
        /// <summary> 
        /// The reliability of this result being a correctly decoded and validated barcode. The higher the better (worst is least than or equal to 0, best is greater than or equal to 5). 
        /// </summary> 
        public int Confidence 
        { 
            get { return confidence; } 
        } 
 
        private bool validCheckSum; 
        /// <summary> 
        /// Whether or not this barcode passed checksum (Note: a barcode may be properly decoded internally, yet fail internal logic to see if it is a proper barcode (ex: international article number)).  
        /// </summary> 
        public bool ValidCheckSum 
        { 
            get { return validCheckSum; } 
        } 
 
        private int numberCheckSumChars; 
        /// <summary> 
        /// The number of characters of this barcode that make up the checksum portion. 
        /// </summary> 
        public int NumberCheckSumChars 
        { 
            get { return numberCheckSumChars; } 
        } 
 
        private int length; 
        /// <summary> 
        /// The length of the array of bytes pointed to by the barcodeData member. 
        /// </summary> 
        public int Length 
        { 
            get { return length; } 
        } 
 
        private string barcodeValue; 
        /// <summary>
        /// The decoded value as an ANSI string.
        /// </summary> 
        public string BarcodeValue 
        { 
            get { return barcodeValue; } 
        } 
 
        private char[] barcodeData; 
        /// <summary>
        /// The decoded value as an array of ANSI encoded characters.
        /// <summary>
        public char[] BarcodeData 
        { 
            get { return barcodeData; } 
        } 
 
        private byte[] barcodeDataAsByte; 
        /// <summary>
        /// The decoded value as an array of bytes.
        /// </summary> 
        public byte[] BarcodeDataAsByte
        { 
            get { return barcodeDataAsByte; } 
        } 
 
        private string barcodeName; 
        /// <summary>
        /// The textual description of the barcode type (ex: UPCA, Code93, etc.). 
        /// </summary> 
        public string BarcodeName 
        { 
            get { return barcodeName; } 
        } 
 
        private BarcodeType barcodeType; 
        /// <summary>  
        /// The type of this barcode. 
        /// </summary>
        public BarcodeType BarcodeType 
        { 
            get { return barcodeType; } 
        } 
 
        private ModeTransition[] modeTransitions; 
        /// <summary>
        /// The mode transitions of this barcode.
        /// </summary> 
        public ModeTransition[] ModeTransitions 
        { 
            get { return modeTransitions; } 
        } 

        private ResultInfo2D info2D;

        /// <summary>
        /// Additional 2D barcode specific results.
        /// </summary>
        public ResultInfo2D Info2D 
        { 
            get { return info2D; } 
        } 

        # endregion Fields
 
        #region Methods
        /// <summary> 
        /// Fills the properties of the Result instance with data. This method is only relevant for dealing with the barcode SDK's internal logic, and will accomplish nothing when called from an application. 
        /// </summary> 
        /// <param name="BarcodeId">The handle to the barcode object containing the result information.</param>
        /// <param name="index">The index of the requested result information.</param>
        /// <returns>The Status_OK or the status of the first error that occurs.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        internal BarcodeStatus FillResult(IntPtr BarcodeId, int index) 
        {
            int barcodeStatus = 0; 
            int oX = 0; 
            int oY = 0; 
            int width = 0; 
            int height = 0; 
            BarcodeStatus bcStatus = BarcodeStatus.Status_OK; 
             
            // The engine returns the bounding box as origin, width and height, which maps directly
            // onto the Rectangle constructor.
            barcodeStatus = WorkerImports.WorkerGetResultArea(BarcodeId, index, out oX, out oY, out width, out height); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.area = new Rectangle(oX, oY, width, height); 
 
            int p1X = 0; 
            int p1Y = 0; 
            // The four corners are read one at a time, so Point1 to Point4 keep the order the
            // engine reports them in. For a skewed barcode they can differ from the corners of
            // Area.
            barcodeStatus = WorkerImports.WorkerGetResultPoint1(BarcodeId, index, out p1X, out p1Y); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.p1 = new Point(p1X, p1Y); 
 
            int p2X = 0; 
            int p2Y = 0; 
            barcodeStatus = WorkerImports.WorkerGetResultPoint2(BarcodeId, index, out p2X, out p2Y); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.p2 = new Point(p2X, p2Y); 
 
            int p3X = 0; 
            int p3Y = 0; 
            barcodeStatus = WorkerImports.WorkerGetResultPoint3(BarcodeId, index, out p3X, out p3Y); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.p3 = new Point(p3X, p3Y); 
 
            int p4X = 0; 
            int p4Y = 0; 
            barcodeStatus = WorkerImports.WorkerGetResultPoint4(BarcodeId, index, out p4X, out p4Y); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.p4 = new Point(p4X, p4Y);
             
            barcodeStatus = WorkerImports.WorkerGetResultSkew(BarcodeId, index, out this.skew);
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
             
            barcodeStatus = WorkerImports.WorkerGetResultConfidence(BarcodeId, index, out this.confidence);
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
             
            int temp = 0;
            // The engine reports the checksum flag as an integer, and any nonzero value counts as
            // a valid checksum.
            barcodeStatus = WorkerImports.WorkerGetResultValidCheckSum(BarcodeId, index, out temp); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            this.validCheckSum = (temp != 0); 
 
            barcodeStatus = WorkerImports.WorkerGetResultNumberCheckSumChars(BarcodeId, index, out this.numberCheckSumChars);
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            // Length has to be read before the data loops below, because it sets both array sizes
            // and both loop bounds. A length of zero leaves BarcodeData and BarcodeDataAsByte as
            // empty arrays rather than null.
            barcodeStatus = WorkerImports.WorkerGetResultLength(BarcodeId, index, out this.length); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
             
            IntPtr barcodeValuePointer; 
            barcodeStatus = WorkerImports.WorkerGetResultValue(BarcodeId, index, out barcodeValuePointer);
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            // Marshal.PtrToStringAnsi returns null for a zero pointer, so BarcodeValue can be
            // null. The string also ends at the first zero byte, so it can be shorter than Length
            // for binary content.
            this.barcodeValue = Marshal.PtrToStringAnsi(barcodeValuePointer); 
 
            // The data is fetched one element per native call, with the position passed as i.
            this.barcodeData = new char[this.length]; 
            char temp1 = '\0'; 
            for (int i = 0; i < this.length; i++)
            { 
                barcodeStatus = WorkerImports.WorkerGetResultData(BarcodeId, index, i, out temp1); 
                this.barcodeData.SetValue(temp1, i);
            } 
 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            // The same positions are fetched again as raw bytes, so content that contains zero
            // bytes survives here intact.
            this.barcodeDataAsByte = new byte[this.length];
            byte temp2 = 0; 
            for (int i = 0; i < this.length; i++) 
            { 
                barcodeStatus = WorkerImports.WorkerGetResultDataAsByte(BarcodeId, index, i, out temp2);
                // A byte is stored only when its own call succeeded; otherwise that slot keeps its
                // default value of 0.
                if (barcodeStatus == (int)BarcodeStatus.Status_OK) 
                { 
                    this.barcodeDataAsByte.SetValue(temp2, i); 
                } 
                else 
                { 
                    ErrorHandler.HandleBarcodeError(barcodeStatus); 
                } 
            } 
             
            IntPtr barcodeTypeNamePtr; 
            barcodeStatus = WorkerImports.WorkerGetResultName(BarcodeId, index, out barcodeTypeNamePtr); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
            // The name comes from the engine as text and is kept separately from BarcodeType, so
            // the two are never cross-checked here.
            this.barcodeName = Marshal.PtrToStringAnsi(barcodeTypeNamePtr); 
 
            int temp3 = 0; 
            barcodeStatus = WorkerImports.WorkerGetResultType(BarcodeId, index, out temp3); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            // The engine reports the type as a single bit flag, each case being a power of two.
            // For example 2048 is 1 << 11, which maps to Code128. Zero and any value that is not
            // listed, including combinations of several bits, fall back to UnknownBarcode.
            switch (temp3) 
            { 
                case 0: 
                     this.barcodeType = BarcodeType.UnknownBarcode; 
                     break; 
                case 1: 
                    this.barcodeType = BarcodeType.Industry2of5Barcode; 
                    break; 
                case 2: 
                    this.barcodeType = BarcodeType.Interleaved2of5Barcode; 
                    break; 
                case 4: 
                    this.barcodeType = BarcodeType.IATA2of5Barcode; 
                    break; 
                case 8: 
                    this.barcodeType = BarcodeType.DataLogic2of5Barcode; 
                    break; 
                case 16: 
                    this.barcodeType = BarcodeType.Invert2of5Barcode; 
                    break; 
                case 32: 
                    this.barcodeType = BarcodeType.BCDMatrixBarcode; 
                    break; 
                case 64: 
                    this.barcodeType = BarcodeType.Matrix2of5Barcode; 
                    break; 
                case 128: 
                    this.barcodeType = BarcodeType.Code32Barcode; 
                    break; 
                case 256: 
                    this.barcodeType = BarcodeType.Code39Barcode; 
                    break; 
                case 512: 
                    this.barcodeType = BarcodeType.CodabarBarcode; 
                    break; 
                case 1024: 
                    this.barcodeType = BarcodeType.Code93Barcode; 
                    break; 
                case 2048: 
                    this.barcodeType = BarcodeType.Code128Barcode; 
                    break; 
                case 4096: 
                    this.barcodeType = BarcodeType.EAN13Barcode; 
                    break; 
                case 8192: 
                    this.barcodeType = BarcodeType.EAN8Barcode; 
                    break; 
                case 16384: 
                    this.barcodeType = BarcodeType.UPCABarcode; 
                    break; 
                case 32768: 
                    this.barcodeType = BarcodeType.UPCEBarcode; 
                    break; 
                case 65536: 
                    this.barcodeType = BarcodeType.Add5Barcode; 
                    break; 
                case 131072: 
                    this.barcodeType = BarcodeType.Add2Barcode; 
                    break; 
                case 262144: 
                    this.barcodeType = BarcodeType.EAN128Barcode; 
                    break; 
                case 524288: 
                    this.barcodeType = BarcodeType.PatchCodeBarcode; 
                    break; 
                case 1048576: 
                    this.barcodeType = BarcodeType.PostNetBarcode; 
                    break; 
                case 2097152: 
                    this.barcodeType = BarcodeType.PDF417Barcode; 
                    break; 
                case 4194304: 
                    this.barcodeType = BarcodeType.DataMatrixBarcode; 
                    break; 
                case 8388608: 
                    this.barcodeType = BarcodeType.Code39ExtendedBarcode; 
                    break; 
                case 16777216: 
                    this.barcodeType = BarcodeType.Code93ExtendedBarcode; 
                    break; 
                case 33554432: 
                    this.barcodeType = BarcodeType.QRCodeBarcode; 
                    break; 
                case 67108864: 
                    this.barcodeType = BarcodeType.IntelligentMailBarcode; 
                    break; 
                case 134217728: 
                    this.barcodeType = BarcodeType.RoyalPost4StateBarcode; 
                    break; 
                case 268435456: 
                    this.barcodeType = BarcodeType.AustralianPost4StateBarcode; 
                    break; 
                case 536870912: 
                    this.barcodeType = BarcodeType.AztecBarcode; 
                    break; 
                case 1073741824: 
                    this.barcodeType = BarcodeType.GS1DataBarBarcode; 
                    break; 
                // This is bit 31, 1 << 31, seen as a signed 32-bit int, which is why the value is
                // negative.
                case -2147483648: 
                    this.barcodeType = BarcodeType.UPU4StateBarcode; 
                    break; 
                default: 
                    this.barcodeType = BarcodeType.UnknownBarcode; 
                    break; 
            } 
 
            // The count must be read first because it bounds the loop below. A count of zero, or a
            // negative count, gives an empty array rather than null.
            int numModeTransitions = 0; 
            barcodeStatus = WorkerImports.WorkerGetResultModeTransitionLength(BarcodeId, index, out numModeTransitions); 
            if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
            { 
                ErrorHandler.HandleBarcodeError(barcodeStatus); 
            } 
 
            List<ModeTransition> trans = new List<ModeTransition>(); 
 
            int arrIndex = 0; 
            int mType = 0; 
            ModeTransition t; 
 
            for (int i = 0; i < numModeTransitions; i++) 
            { 
                // Each transition holds a position in the data together with a mode code.
                barcodeStatus = WorkerImports.WorkerGetResultModeTransition(BarcodeId, index, i, out arrIndex, out mType); 
                if (barcodeStatus != (int)BarcodeStatus.Status_OK) 
                { 
                    ErrorHandler.HandleBarcodeError(barcodeStatus); 
                } 
 
                t = new ModeTransition(); 
                t.Index = arrIndex; 
                // The mode code is cast without checking, so a value outside ModeTransitionType is
                // kept as an unnamed enum value.
                t.ModeType = (ModeTransitionType)mType; 
 
                trans.Add(t); 
            } 
 
            this.modeTransitions = trans.ToArray(); 
 
            // A new ResultInfo2D is created and filled for every barcode, so Info2D is never null
            // after this point, even for 1D types, where its values are whatever the engine
            // reports.
            this.info2D = new ResultInfo2D();
            bcStatus = this.info2D.FillResult(BarcodeId, index);

            // Passes on any non-OK status from the 2D fill. The steps above have already set the
            // rest of the properties by the time it runs.
            if (bcStatus != BarcodeStatus.Status_OK)
            {
                return bcStatus;
            }

            return BarcodeStatus.Status_OK;
        } 
        #endregion Methods 
    } // End of Result 
} // End of namespace Drarivan.BarcodeXpressSdk
