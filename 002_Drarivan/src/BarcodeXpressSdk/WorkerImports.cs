/*
 * Binds a native worker module to managed code through StdCall delegates. The module is placed by
 * a loader object that receives a module name, an identifier and a resource name. Each export has
 * a delegate type whose name is the field name with a leading underscore. Its static field starts
 * null and is filled by reflection in RemapWorkerFunctions, which asks the loader for an export
 * named exactly like that field. LoadWorkerDllFromResource and UnloadWorkerDll share one lock, a
 * load flag and an instance count, so the module is set up on the first load call and terminated
 * when the count falls back to zero. Handles flow in order: WorkerInitialize yields a workspace
 * handle, WorkerInitializeBarcode turns that into a barcode handle, and most other exports take
 * that barcode handle as their first argument.
 */
using System;
using System.Runtime.InteropServices;
using Drarivan.BarcodeXpressSdk.Exceptions;

namespace Drarivan.BarcodeXpressSdk
{
    /// <summary>
    /// All members are static, so the bound delegates, the loader and the reference count are
    /// shared by every caller in the application domain. Any field must be loaded through
    /// LoadWorkerDllFromResource before it is invoked, because until then it holds null.
    /// </summary>
    internal class WorkerImports
    {
        #region DLLImports

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(String strDllName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, String strProcName);

        /// <summary>
        /// Passed unchanged as the second argument of both loader initialization calls. It is a
        /// const, so reflection in RemapWorkerFunctions does return it as a field, but its name
        /// does not start with "Worker", so it is skipped there.
        /// </summary>
        private const string barcodeGuid = "{D8B7C7DD-63B6-4783-A121-2A5E7F05D5B6}";

        #endregion

        #region Delegates
        /// <summary>
        /// Managed callback type handed to native code through WorkerInitialize. Native code
        /// receives only a function pointer, so the delegate instance passed in must stay
        /// referenced from managed code for as long as the native side may call it. Otherwise the
        /// garbage collector can reclaim it and the pointer would no longer be valid.
        /// </summary>
        internal delegate bool DesignRunProc(IntPtr workspaceID);
        #endregion

        #region Defined Worker Delegates
        /// <summary>
        /// Every delegate below uses StdCall, which must match how the native export is built; on
        /// 32-bit processes a mismatch unbalances the stack. The int each one returns is handed
        /// back to the caller as is; nothing in this class interprets it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerAnalyzeBarcode(IntPtr barcodeID, IntPtr hDIB, out int pCount);
        /// <summary>
        /// Takes a raw pixel buffer by pointer plus its height, width and stride, and reports a
        /// count through pCount. The palette array is marked [In], so its contents go to native
        /// code and any native changes are not copied back. colorsUsed travels separately from the
        /// array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerAnalyzeBarcodeBitmap(IntPtr barcodeID, int height, int width, int stride, int color, IntPtr pPixels, out int pCount, int bitsPerPixel, [In] int[] palette, int colorsUsed);
		/// <summary>
		/// Same leading parameters as the general bitmap variant but without bitsPerPixel, palette
		/// or colorsUsed, so the pixel format is fixed by which export is called rather than
		/// described by arguments.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerAnalyzeBarcodeBitmap1bpp(IntPtr barcodeID, int height, int width, int stride, int color, IntPtr pPixels, out int pCount);
		/// <summary>
		/// The string is marshaled as a null-terminated UTF-16 pointer that is only valid for the
		/// duration of the call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerBarcodeReadFromStream(IntPtr barcodeID, [MarshalAs(UnmanagedType.LPWStr)]string Stream);
        /// <summary>
        /// Returns a raw pointer through Stream with no conversion. Turning it into managed data,
        /// and whatever release it needs, is left to the caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerBarcodeWriteToStream(IntPtr barcodeID, out IntPtr Stream);
        /// <summary>
        /// Takes no handle at all. The bool return is marshaled by default as a four-byte Win32
        /// BOOL, so any nonzero native value reads as true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate bool _WorkerCanDestroy();
        /// <summary>
        /// Produces a DIB handle through hDIB. The same kind of handle is the input of
        /// WorkerAnalyzeBarcode, which is the only other delegate here taking an hDIB.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerCreateBarcode(IntPtr barcodeID, out IntPtr hDIB);
		/// <summary>
		/// Same shape as the DIB variant, but the out parameter is a bitmap handle; the two are not
		/// interchangeable as inputs to WorkerAnalyzeBarcode.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerCreateBarcodeHBitmap(IntPtr barcodeID, out IntPtr hBitmap);
		/// <summary>
		/// Takes the barcode handle produced by WorkerInitializeBarcode, while the workspace
		/// teardown below takes the workspace handle from WorkerInitialize.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerDestroyBarcode(IntPtr barcodeID);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerDestroyWorkspace(IntPtr workspaceID);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetAdditionalReadingPass(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetAdjustBarWidth(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetAppendCheckSum(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetArea(IntPtr barcodeID, out int pX, out int pY, out int pWidth, out int pHeight);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetAustralianPostCustomDecodeMode(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetAutoSize(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetBarWidth(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetBarcodeType(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetBarcodeTypes(IntPtr barcodeID, out int pVal);
        /// <summary>
        /// Like every getter here that returns an IntPtr, it performs no string or object
        /// conversion. The caller must read the pointer itself, and nothing in this class frees it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetBarcodeValue(IntPtr barcodeID, out IntPtr pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetCPUOptimizationEnabled(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetCheckSum(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetDebug(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetDebugLogFile(IntPtr barcodeID, out IntPtr pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetErrorLevel(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetEvalMode(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetGrayscaleProcessing(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetHeight(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetHorizontalTextGap(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetHorizontalWhiteSpace(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetIncludeControlCharacters(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetInkColor(IntPtr barcodeID, out int pVal);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcode2DColumnsCreated(IntPtr barcodeID, out int pColumns);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcode2DRows(IntPtr barcodeID, out int Rows);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcode2DRowsCreated(IntPtr barcodeID, out int pRows);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcodeDataValue(IntPtr barcodeID, ref byte[] pDataValue, ref int pDataValueLength);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcodeDataValueLength(IntPtr barcodeID, out int pDataValueLength);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcodeErrorCorrectionLevel(IntPtr barcodeID, out int pErrorCorrectionLevel);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetMakeBarcodeErrorCorrectionLevelUsed(IntPtr barcodeID, out int pErrorCorrectionLevel);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetMaximumBarcodes(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetMinimumBarHeight(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetMinimumBarWidth(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetMinimumBarcodeSize(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetOrientation(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetOutsideTextFont(IntPtr barcodeID, out IntPtr pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetOutsideVerticalTextOffset(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetPerformance(IntPtr barcodeID, out IntPtr pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetRequiredHeight(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetRequiredWidth(IntPtr barcodeID, out int pVal);
        /// <summary>
        /// The result getters from here on take a resultIndex after the barcode handle to pick
        /// which entry they report on. WorkerAnalyzeBarcode and both bitmap variants report a count
        /// through pCount.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetResult2DColumns(IntPtr barcodeID, int resultIndex, out int pColumns);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResult2DColumnsDetected(IntPtr barcodeID, int resultIndex, out int pCount);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResult2DErrorCorrectionLevel(IntPtr barcodeID, int resultIndex, out int pECL);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResult2DRows(IntPtr barcodeID, int resultIndex, out int pRows);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResult2DRowsDetected(IntPtr barcodeID, int resultIndex, out int pCount);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultArea(IntPtr barcodeID, int resultIndex, out int pX, out int pY, out int pWidth, out int pHeight);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultConfidence(IntPtr barcodeID, int resultIndex, out int pConfidence);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultData(IntPtr barcodeID, int resultIndex, int charIndex, out char pValue);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultDataAsByte(IntPtr barcodeID, int resultIndex, int charIndex, out byte pValue);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultLength(IntPtr barcodeID, int resultIndex, out int pLength);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetResultModeTransition(IntPtr barcodeID, int resultIndex, int transitionIndex, out int modeTransitionIndex, out int modeTransitionType);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetResultModeTransitionLength(IntPtr barcodeID, int resultIndex, out int pLength);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultName(IntPtr barcodeID, int resultIndex, out IntPtr pName);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetResultNumberCheckSumChars(IntPtr barcodeID, int resultIndex, out int pValue);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetResultPoint1(IntPtr barcodeID, int resultIndex, out int pX, out int pY);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultPoint2(IntPtr barcodeID, int resultIndex, out int pX, out int pY);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultPoint3(IntPtr barcodeID, int resultIndex, out int pX, out int pY);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultPoint4(IntPtr barcodeID, int resultIndex, out int pX, out int pY);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultSkew(IntPtr barcodeID, int resultIndex, out int pSkew);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultType(IntPtr barcodeID, int resultIndex, out int pType);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultValidCheckSum(IntPtr barcodeID, int resultIndex, out int pValue);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetResultValue(IntPtr barcodeID, int resultIndex, out IntPtr pValue);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetReturnPossibleBarcodes(IntPtr barcodeID, out int pVal);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerGetRoyalMailVariableLengthDecoding(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetShowText(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetTextFont(IntPtr barcodeID, out IntPtr pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetTextNotchPercent(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetTraceDistance(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetVerticalTextGap(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetVerticalWhiteSpace(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerGetWidth(IntPtr barcodeID, out int pVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerInitialize(out IntPtr workspaceID, [MarshalAs(UnmanagedType.LPWStr)]string componentName, int controlType, DesignRunProc pfnDR, IntPtr pUser);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerInitialize2(IntPtr workspaceID, out IntPtr dwPegID);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerInitializeBarcode(IntPtr workspaceID, out IntPtr barcodeID);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetAdditionalReadingPass(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetAdjustBarWidth(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetAppendCheckSum(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetArea(IntPtr barcodeID, int newX, int newY, int newWidth, int newHeight);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetAustralianPostCustomDecodeMode(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetAutoSize(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetBarcodeType(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetBarcodeTypes(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetBarcodeValue(IntPtr barcodeID, [MarshalAs(UnmanagedType.LPWStr)]string newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetCPUOptimizationEnabled(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetCheckSum(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetDebug(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetDebugLogFile(IntPtr barcodeID, [MarshalAs(UnmanagedType.LPWStr)]string newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetErrorLevel(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetEvalMode(IntPtr barcodeID, EvaluationMode mode);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetGrayscaleProcessing(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetHeight(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetHorizontalTextGap(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetHorizontalWhiteSpace(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetIncludeControlCharacters(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetInkColor(IntPtr barcodeID, int newVal);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetMakeBarcode2DColumns(IntPtr barcodeID, int aColumns);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetMakeBarcode2DRows(IntPtr barcodeID, int Rows);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetMakeBarcodeDataValue(IntPtr barcodeID, byte[] pDataValue, int aDataValue);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetMakeBarcodeErrorCorrectionLevel(IntPtr barcodeID, int aErrorCorrectionLevel);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetMaximumBarcodes(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetMinimumBarHeight(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetMinimumBarWidth(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetMinimumBarcodeSize(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetOEMLicenseKey(IntPtr barcodeID, [MarshalAs(UnmanagedType.LPWStr)]string unlockString);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetOrientation(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetOutsideTextFont(IntPtr barcodeID, IntPtr newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetOutsideVerticalTextOffset(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetReturnPossibleBarcodes(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetRoyalMailVariableLengthDecoding(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetRunTime(IntPtr barcodeID, int dwMode);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetShowText(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetSolutionKey(IntPtr barcodeID, UInt32 dw1, UInt32 dw2, UInt32 dw3, UInt32 dw4);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int _WorkerSetSolutionName(IntPtr barcodeID, [MarshalAs(UnmanagedType.LPWStr)]string solutionName);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetTextFont(IntPtr barcodeID, IntPtr newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetTextNotchPercent(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetTraceDistance(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetVerticalTextGap(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetVerticalWhiteSpace(IntPtr barcodeID, int newVal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int _WorkerSetWidth(IntPtr barcodeID, int newVal);
        #region Defined Worker Implementations

        // Analyze Barcode
        internal static _WorkerAnalyzeBarcode WorkerAnalyzeBarcode = null;
        // Analyze BarcodeBitmap
        internal static _WorkerAnalyzeBarcodeBitmap WorkerAnalyzeBarcodeBitmap = null;
        // Analyze BarcodeBitmap 1bpp
        internal static _WorkerAnalyzeBarcodeBitmap1bpp WorkerAnalyzeBarcodeBitmap1bpp = null;
        // Barcode Read From Stream
        internal static _WorkerBarcodeReadFromStream WorkerBarcodeReadFromStream = null;
        // Barcode Write To Stream
        internal static _WorkerBarcodeWriteToStream WorkerBarcodeWriteToStream = null;
        // Can Destroy
        internal static _WorkerCanDestroy WorkerCanDestroy = null;
        // Create Barcode
        internal static _WorkerCreateBarcode WorkerCreateBarcode = null;
		// Create Barcode HBitmap
		internal static _WorkerCreateBarcodeHBitmap WorkerCreateBarcodeHBitmap = null;
		// Destroy Barcode
		internal static _WorkerDestroyBarcode WorkerDestroyBarcode = null;
        // Destroy Workspace
        internal static _WorkerDestroyWorkspace WorkerDestroyWorkspace = null;
        // Get Additional Reading Pass
        internal static _WorkerGetAdditionalReadingPass WorkerGetAdditionalReadingPass = null;
        // Get Adjust Bar Width
        internal static _WorkerGetAdjustBarWidth WorkerGetAdjustBarWidth = null;
        // Get Append CheckSum
        internal static _WorkerGetAppendCheckSum WorkerGetAppendCheckSum = null;
        //Get Area
        internal static _WorkerGetArea WorkerGetArea = null;
        // Get Australian Post CustomDecodeMode
		internal static _WorkerGetAustralianPostCustomDecodeMode WorkerGetAustralianPostCustomDecodeMode = null;
        // Get Auto Size
        internal static _WorkerGetAutoSize WorkerGetAutoSize = null;
        // Get Barcode Type
        internal static _WorkerGetBarcodeType WorkerGetBarcodeType = null;
        //Get Barcode Types
        internal static _WorkerGetBarcodeTypes WorkerGetBarcodeTypes = null;
        // Get Barcode Value
        internal static _WorkerGetBarcodeValue WorkerGetBarcodeValue = null;
        // Get Bar Width
        internal static _WorkerGetBarWidth WorkerGetBarWidth = null;
        // Get Check Sum
        internal static _WorkerGetCheckSum WorkerGetCheckSum = null;
        // Get CPU Optimization Enabled
        internal static _WorkerGetCPUOptimizationEnabled WorkerGetCPUOptimizationEnabled = null;
        // Get Debug
        internal static _WorkerGetDebug WorkerGetDebug = null;
        // Get Debug Log File
        internal static _WorkerGetDebugLogFile WorkerGetDebugLogFile = null;
        // Get Error Level
        internal static _WorkerGetErrorLevel WorkerGetErrorLevel = null;
        // Get Eval Mode
        internal static _WorkerGetEvalMode WorkerGetEvalMode = null;
        // Get Grayscale Processing
        internal static _WorkerGetGrayscaleProcessing WorkerGetGrayscaleProcessing = null;
        // Get Height
        internal static _WorkerGetHeight WorkerGetHeight = null;
        // Get Horizontal Text Gap
        internal static _WorkerGetHorizontalTextGap WorkerGetHorizontalTextGap = null;
        // Get Horizontal WhiteSpace
        internal static _WorkerGetHorizontalWhiteSpace WorkerGetHorizontalWhiteSpace = null;
        // Get Include Control Characters
        internal static _WorkerGetIncludeControlCharacters WorkerGetIncludeControlCharacters = null;
        // Get Ink Color
        internal static _WorkerGetInkColor WorkerGetInkColor = null;
		// Get MakeBarcode2DColumnsCreated
		internal static _WorkerGetMakeBarcode2DColumnsCreated WorkerGetMakeBarcode2DColumnsCreated = null;
		// Get MakeBarcode2DRows
		internal static _WorkerGetMakeBarcode2DRows WorkerGetMakeBarcode2DRows = null;
		// Get MakeBarcode2DRowsCreated
		internal static _WorkerGetMakeBarcode2DRowsCreated WorkerGetMakeBarcode2DRowsCreated = null;
		// Get MakeBarcode DataValue
		internal static _WorkerGetMakeBarcodeDataValue WorkerGetMakeBarcodeDataValue = null;
		// Get MakeBarcode DataValue Length
		internal static _WorkerGetMakeBarcodeDataValueLength WorkerGetMakeBarcodeDataValueLength = null;
		// Get MakeBarcode ErrorCorrectionLevel
		internal static _WorkerGetMakeBarcodeErrorCorrectionLevel WorkerGetMakeBarcodeErrorCorrectionLevel = null;
		// Get MakeBarcode ErrorCorrectionLevel Used
		internal static _WorkerGetMakeBarcodeErrorCorrectionLevelUsed WorkerGetMakeBarcodeErrorCorrectionLevelUsed = null;
		// Get Maximum Barcodes
		internal static _WorkerGetMaximumBarcodes WorkerGetMaximumBarcodes = null;
        // Get Minimum BarWidth
        internal static _WorkerGetMinimumBarWidth WorkerGetMinimumBarWidth = null;
        // Get Minimum BarHeight
        internal static _WorkerGetMinimumBarHeight WorkerGetMinimumBarHeight = null;
        // Get Minimum Barcode Size
        internal static _WorkerGetMinimumBarcodeSize WorkerGetMinimumBarcodeSize = null;
        // Get Orientation
        internal static _WorkerGetOrientation WorkerGetOrientation = null;
        // Get Outside Text Font
        internal static _WorkerGetOutsideTextFont WorkerGetOutsideTextFont = null;
        // Get Outside Vertical Text Offset
        internal static _WorkerGetOutsideVerticalTextOffset WorkerGetOutsideVerticalTextOffset = null;
        // Get Performance
        internal static _WorkerGetPerformance WorkerGetPerformance = null;
        // Get Required Height
        internal static _WorkerGetRequiredHeight WorkerGetRequiredHeight = null;
        // Get Required Width
        internal static _WorkerGetRequiredWidth WorkerGetRequiredWidth = null;
        // Get Result 2D Columns
		internal static _WorkerGetResult2DColumns WorkerGetResult2DColumns = null;
		// Get Result 2D Columns Detected
		internal static _WorkerGetResult2DColumnsDetected WorkerGetResult2DColumnsDetected = null;
        // Get Result 2D Error Correction Level
        internal static _WorkerGetResult2DErrorCorrectionLevel WorkerGetResult2DErrorCorrectionLevel = null;
        // Get Result 2D Rows
        internal static _WorkerGetResult2DRows WorkerGetResult2DRows = null;
		// Get Result2DRowsDetected
		internal static _WorkerGetResult2DRowsDetected WorkerGetResult2DRowsDetected = null;
		// Get Result Area
		internal static _WorkerGetResultArea WorkerGetResultArea = null;
        // Get Result Confidence
        internal static _WorkerGetResultConfidence WorkerGetResultConfidence = null;
        // Get Result Data
        internal static _WorkerGetResultData WorkerGetResultData = null;
        // Get Result Data As Byte
        internal static _WorkerGetResultDataAsByte WorkerGetResultDataAsByte = null;
        // Get Result Length
        internal static _WorkerGetResultLength WorkerGetResultLength = null;
		// Get Result ModeTransition
		internal static _WorkerGetResultModeTransition WorkerGetResultModeTransition = null;
		// Get Result ModeTransition Length
		internal static _WorkerGetResultModeTransitionLength WorkerGetResultModeTransitionLength = null;
		// Get Result Name
		internal static _WorkerGetResultName WorkerGetResultName = null;
		/// <summary>
		/// Get Result Number CheckSum Chars
		/// </summary>
		internal static _WorkerGetResultNumberCheckSumChars WorkerGetResultNumberCheckSumChars = null;
		//Get Result 1st Point
		internal static _WorkerGetResultPoint1 WorkerGetResultPoint1 = null;
        // Get Result 2nd Point
        internal static _WorkerGetResultPoint2 WorkerGetResultPoint2 = null;
        // Get Result 3rd Point
        internal static _WorkerGetResultPoint3 WorkerGetResultPoint3 = null;
        // Get Result 4th Point
        internal static _WorkerGetResultPoint4 WorkerGetResultPoint4 = null;
        // Get Result Skew
        internal static _WorkerGetResultSkew WorkerGetResultSkew = null;
        // Get Result Type
        internal static _WorkerGetResultType WorkerGetResultType = null;
        // Get Result Valid Check Sum
        internal static _WorkerGetResultValidCheckSum WorkerGetResultValidCheckSum = null;
        // Get Result Value
        internal static _WorkerGetResultValue WorkerGetResultValue = null;
        // Get Return Possible Barcodes
        internal static _WorkerGetReturnPossibleBarcodes WorkerGetReturnPossibleBarcodes = null;
		// Get RoyalMail Variable Length Decoding
		internal static _WorkerGetRoyalMailVariableLengthDecoding WorkerGetRoyalMailVariableLengthDecoding = null;
		// Get Show Text
		internal static _WorkerGetShowText WorkerGetShowText = null;
        // Get Text Font
        internal static _WorkerGetTextFont WorkerGetTextFont = null;
        // Get Text Notch Percentage
        internal static _WorkerGetTextNotchPercent WorkerGetTextNotchPercent = null;
        // Get Trace Distance
        internal static _WorkerGetTraceDistance WorkerGetTraceDistance = null;
        // Get Vertical Text Gap
        internal static _WorkerGetVerticalTextGap WorkerGetVerticalTextGap = null;
        // Get Vertical White Space
        internal static _WorkerGetVerticalWhiteSpace WorkerGetVerticalWhiteSpace = null;
        // Get Width
        internal static _WorkerGetWidth WorkerGetWidth = null;
        // Initialize
        internal static _WorkerInitialize WorkerInitialize = null;
        // Initialize 2
        internal static _WorkerInitialize2 WorkerInitialize2 = null;
        // Initialize Barcode
        internal static _WorkerInitializeBarcode WorkerInitializeBarcode = null;
        // Set Additional Reading Pass
        internal static _WorkerSetAdditionalReadingPass WorkerSetAdditionalReadingPass = null;
        // Set Adjust Bar Width
        internal static _WorkerSetAdjustBarWidth WorkerSetAdjustBarWidth = null;
        // Set Append Check Sum
        internal static _WorkerSetAppendCheckSum WorkerSetAppendCheckSum = null;
        // Set Area
        internal static _WorkerSetArea WorkerSetArea = null;
		// Set Australian Post CustomDecodeMode
		internal static _WorkerSetAustralianPostCustomDecodeMode WorkerSetAustralianPostCustomDecodeMode = null;
		// Set Auto Size
		internal static _WorkerSetAutoSize WorkerSetAutoSize = null;
        // Set Barcode Type
        internal static _WorkerSetBarcodeType WorkerSetBarcodeType = null;
        // Set Barcode Types
        internal static _WorkerSetBarcodeTypes WorkerSetBarcodeTypes = null;
        // Set Barcode Value
        internal static _WorkerSetBarcodeValue WorkerSetBarcodeValue = null;
        // Set Check Sum
        internal static _WorkerSetCheckSum WorkerSetCheckSum = null;
        // Set CPU Optimization Enabled
        internal static _WorkerSetCPUOptimizationEnabled WorkerSetCPUOptimizationEnabled = null;
        // Set Debug
        internal static _WorkerSetDebug WorkerSetDebug = null;
        // Set Debug Log File
        internal static _WorkerSetDebugLogFile WorkerSetDebugLogFile = null;
        // Set Eval Mode
        internal static _WorkerSetEvalMode WorkerSetEvalMode = null;
        // Set Error Level
        internal static _WorkerSetErrorLevel WorkerSetErrorLevel = null;
        // Set Grayscale Processing
        internal static _WorkerSetGrayscaleProcessing WorkerSetGrayscaleProcessing = null;
        // Set Height
        internal static _WorkerSetHeight WorkerSetHeight = null;
        // Set Horizontal Text Gap
        internal static _WorkerSetHorizontalTextGap WorkerSetHorizontalTextGap = null;
        // Set Horizontal White Space
        internal static _WorkerSetHorizontalWhiteSpace WorkerSetHorizontalWhiteSpace = null;
        // Set Include Control Characters
        internal static _WorkerSetIncludeControlCharacters WorkerSetIncludeControlCharacters = null;
        // Set Ink Color
        internal static _WorkerSetInkColor WorkerSetInkColor = null;
		// Set MakeBarcode 2D Columns
		internal static _WorkerSetMakeBarcode2DColumns WorkerSetMakeBarcode2DColumns = null;
		// Set MakeBarcode 2D Rows
		internal static _WorkerSetMakeBarcode2DRows WorkerSetMakeBarcode2DRows = null;
		// Set MakeBarcode Data Value
		internal static _WorkerSetMakeBarcodeDataValue WorkerSetMakeBarcodeDataValue = null;
		// Set MakeBarcode Error Correction Level
		internal static _WorkerSetMakeBarcodeErrorCorrectionLevel WorkerSetMakeBarcodeErrorCorrectionLevel = null;
		// Set Maximum Barcodes
		internal static _WorkerSetMaximumBarcodes WorkerSetMaximumBarcodes = null;
        // Set Minimum Bar Height
        internal static _WorkerSetMinimumBarHeight WorkerSetMinimumBarHeight = null;
        // Set Minimum Bar Width
        internal static _WorkerSetMinimumBarWidth WorkerSetMinimumBarWidth = null;
        // Set Minimum Barcode Size
        internal static _WorkerSetMinimumBarcodeSize WorkerSetMinimumBarcodeSize = null;
        // Set OEM License Key
        internal static _WorkerSetOEMLicenseKey WorkerSetOEMLicenseKey = null;
        // Set Orientation
        internal static _WorkerSetOrientation WorkerSetOrientation = null;
        // Set Outside Text Font
        internal static _WorkerSetOutsideTextFont WorkerSetOutsideTextFont = null;
        // Set Outside Vertical Text Offset
        internal static _WorkerSetOutsideVerticalTextOffset WorkerSetOutsideVerticalTextOffset = null;
        // Set Return Possible Barcodes
        internal static _WorkerSetReturnPossibleBarcodes WorkerSetReturnPossibleBarcodes = null;
		// Set RoyalMail Variable Length Decoding
		internal static _WorkerSetRoyalMailVariableLengthDecoding WorkerSetRoyalMailVariableLengthDecoding = null;
		// Set Run Time
		internal static _WorkerSetRunTime WorkerSetRunTime = null;
        // Set Show Text
        internal static _WorkerSetShowText WorkerSetShowText = null;
        // Set Solution Key
        internal static _WorkerSetSolutionKey WorkerSetSolutionKey = null;
        // Set Solution Name
        internal static _WorkerSetSolutionName WorkerSetSolutionName = null;
        // Set Text Font
        internal static _WorkerSetTextFont WorkerSetTextFont = null;
        // Set Text Notch Percentage
        internal static _WorkerSetTextNotchPercent WorkerSetTextNotchPercent = null;
        // Set Trace Distance
        internal static _WorkerSetTraceDistance WorkerSetTraceDistance = null;
        // Set Vertical Text Gap
        internal static _WorkerSetVerticalTextGap WorkerSetVerticalTextGap = null;
        // Set Vertical White Space
        internal static _WorkerSetVerticalWhiteSpace WorkerSetVerticalWhiteSpace = null;
        // Set Width
        internal static _WorkerSetWidth WorkerSetWidth = null;
        #endregion
        #endregion
        #region Worker Management Methods
        /// <summary>
        /// Created once per successful first load and kept afterward. The catch block and
        /// UnloadWorkerDll both read it. Its name starts with a lowercase "worker", and the
        /// reflection filter in RemapWorkerFunctions is case-sensitive, so it is never mistaken for
        /// an export field.
        /// </summary>
        private static Drarivan.Loader.Net.WorkerLoader workerLoader;
        /// <summary>
        /// Count of outstanding load calls. It goes up on every call to LoadWorkerDllFromResource,
        /// down when that call fails, and down in UnloadWorkerDll. The module is terminated only
        /// when UnloadWorkerDll brings it to zero.
        /// </summary>
        private static int _Instance = 0;
        /// <summary>
        /// Set only after every delegate has been remapped, so a load that throws part way leaves
        /// it false and the next call starts again with a fresh loader.
        /// </summary>
        private static bool workerDllLoaded = false;
        /// <summary>
        /// The same module name is returned on 32-bit and 64-bit processes; only the resource name
        /// depends on bitness.
        /// </summary>
        private static string GetWorkerDllName()
        {
            return "Drarivan.BarcodeXpress12.WorkerExports.ssm";
        }
        /// <summary>
        /// Picks which resource the loader unpacks, so the native code matches the process bitness.
        /// </summary>
        private static string GetWorkerDllResourceName()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one. For example, a 64-bit
            // host gets the name containing "64", and a 32-bit host falls to the else branch.
            if (IntPtr.Size == 8) // check whether 64-bit
            {
                return "Drarivan.BarcodeXpressSdk.Drarivan.BarcodeXpress12.WorkerExports64.ssm";
            }
            else
            {
                return "Drarivan.BarcodeXpressSdk.Drarivan.BarcodeXpress12.WorkerExports.ssm";
            }
        }

        /// <summary>
        /// Reference-counted load. Every successful call must later be paired with one
        /// UnloadWorkerDll. For example, two callers each loading give a count of 2 with one real
        /// load. The first unload drops the count to 1 and changes nothing, and the second drops it
        /// to 0 and terminates the loader.
        /// </summary>
        internal static void LoadWorkerDllFromResource(string ssmDirectory)
        {
            // Serializes this method against UnloadWorkerDll, so the flag, the count and the
            // loader field are never changed by both at once.
            lock (typeof(WorkerImports))
            {

                // Counted before the try, so both catch blocks must undo it. Otherwise a failed
                // load would leave a count that no unload ever reaches zero from.
                System.Threading.Interlocked.Increment(ref WorkerImports._Instance);
                try
                {
                    // Only the first caller, or the first after a full unload, does real work.
                    // Later callers just add to the count.
                    if (!WorkerImports.workerDllLoaded)
                    {
                        workerLoader = new Drarivan.Loader.Net.WorkerLoader();
                        // A null or empty directory selects the loader's in-memory initialization.
                        // Any other value is stored as the loader's default path first, and then
                        // the path-based initialization runs.
                        if (ssmDirectory != null && ssmDirectory.Length > 0)
                        {
                            // Assigned before WorkerLoaderInitialize so the initialization sees
                            // the chosen directory.
                            workerLoader.DefaultSSMPath = ssmDirectory;
                            workerLoader.WorkerLoaderInitialize(GetWorkerDllName(), barcodeGuid, GetWorkerDllResourceName());
                        }
                        else
                        {
                            // Same three arguments as the path-based call, with no directory set
                            // on the loader.
                            workerLoader.WorkerLoaderInitializeMemory(GetWorkerDllName(), barcodeGuid, GetWorkerDllResourceName());
                        }

                        // Must run after the loader is initialized, because it resolves every
                        // export through that loader.
                        RemapWorkerFunctions(IntPtr.Zero);
                        // Set last, so it is true only when initialization and remapping have both
                        // finished without throwing.
                        WorkerImports.workerDllLoaded = true;
                    }
                }
                catch (Drarivan.Loader.Net.WorkerLoaderException wle)
                {
                    // Undoes the increment made before the try, since this call did not produce a
                    // usable load.
                    System.Threading.Interlocked.Decrement(ref WorkerImports._Instance);
                    // The outcome depends on the loader's extraction file. If it exists on disk,
                    // the failure is reported as this SDK's InternalErrorException with a message
                    // about missing files. If not, the loader's own exception is thrown instead.
                    if (System.IO.File.Exists(workerLoader.GetExtractionNameAndPath()))
                    {
                        throw new InternalErrorException("Could not initialize BarcodeXpress, are all of the correct files on this PC?");
                    }
                    else
                    {
                        throw wle;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, including one from reflection in RemapWorkerFunctions,
                    // also undoes the increment before rethrowing.
                    System.Threading.Interlocked.Decrement(ref WorkerImports._Instance);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Fills the delegate fields by naming convention. A field called WorkerX must have a
        /// nested delegate type called _WorkerX, and the native module must export a function named
        /// exactly WorkerX. The handle parameter plays no part in the lookup.
        /// </summary>
        private static void RemapWorkerFunctions(IntPtr manualHandle)
        {
            Type typeF = typeof(WorkerImports);
            // NonPublic covers internal and private fields, so this returns every delegate field
            // together with the private management fields and the const identifier. The name test
            // below separates them.
            System.Reflection.FieldInfo[] fieldsArray = typeF.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            foreach (System.Reflection.FieldInfo fi in fieldsArray)
            {
                // A case-sensitive prefix test. Any new static field whose name starts with
                // "Worker" is treated as an export, so it needs a matching underscore-prefixed
                // delegate type.
                if (fi.Name.StartsWith("Worker"))
                {
                    // Nested types are named with a '+' after the outer type's full name. For
                    // example, the field WorkerGetWidth resolves to the type
                    // WorkerImports+_WorkerGetWidth. If no such type exists, GetType returns null.
                    Type delegateType = Type.GetType(typeF.FullName + "+_" + fi.Name);

                    // Looks up the export by the field's exact name, so renaming a field also
                    // changes which native symbol is requested.
                    IntPtr mappedFunc = workerLoader.WorkerLoaderGetProcAddress(fi.Name);

                    // An export the loader cannot find leaves the field as it was, which is null
                    // after a first load. Invoking that field then throws a
                    // NullReferenceException.
                    if (mappedFunc != IntPtr.Zero)
                    {
                        // Wraps the native pointer in the delegate type, so calls through the
                        // field use that type's signature and StdCall convention.
                        fi.SetValue(null, Marshal.GetDelegateForFunctionPointer(mappedFunc, delegateType));
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of LoadWorkerDllFromResource. Each call drops the count by one, and only the
        /// call that reaches zero terminates the loader.
        /// </summary>
        internal static void UnloadWorkerDll()
        {
            lock (typeof(WorkerImports))
            {

                // When nothing is loaded the count is left alone, so extra unload calls after
                // termination do not drive it negative.
                if (WorkerImports.workerDllLoaded)
                {
                    // Decrement and test happen in one step. For example, a count of 1 becomes 0
                    // here and triggers termination, while a count of 3 becomes 2 and leaves the
                    // module in place.
                    if (System.Threading.Interlocked.Decrement(ref WorkerImports._Instance) == 0)
                    {
                        // Terminates through the same loader object that initialized the module.
                        workerLoader.WorkerLoaderTerminate();
                        // Cleared so the next LoadWorkerDllFromResource creates a new loader and
                        // remaps every delegate again.
                        WorkerImports.workerDllLoaded = false;
                    }
                }
            }
        }
        #endregion Worker Management
    }
}
