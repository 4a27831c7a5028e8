using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.PdfText;
using PixTools;
using PixTools.PixIp.BarcodeDetection;

internal partial class Module1
{
    // Static Fields
    [FixedAddressValueType]
    internal static int UnloadSignaled;

    /// <summary>
    /// FixedAddressValueType keeps each of these static value-type fields at one address for its
    /// whole lifetime, so native code and pointer-based helpers can hold that address. Like the
    /// other Progress fields, DefaultProgress is only put back to its default by the code below,
    /// here through ResetDefaultProgress.
    /// </summary>
    [FixedAddressValueType]
    internal static f.Progress DefaultProgress;

    [FixedAddressValueType]
    internal static f.Progress SecondaryProgress;

    /// <summary>
    /// Gate for OnUnloadEvent: while this count is zero every unload event is ignored.
    /// ResetUnloadHandlerCount sets it to zero, and nothing below raises it.
    /// </summary>
    [FixedAddressValueType]
    internal static int UnloadHandlerCount;

    /// <summary>
    /// Cleared by ResetInitializedFlag; none of the methods below set it to true.
    /// </summary>
    [FixedAddressValueType]
    internal static bool IsInitialized;

    [FixedAddressValueType]
    internal static f.Progress InitialProgress;

    [FixedAddressValueType]
    internal static f.Progress FinalProgress;

    /// <summary>
    /// End pointer of the per-application-domain exit list. _initatexit_app_domain gives it the
    /// same value as the begin pointer, which is how a freshly created list reads as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle pointer read by GetManagedValue, where null means no handle is held.
    /// SetManagedValue nulls it before handing the new value to cld.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* ManagedValueHandle;

    /// <summary>
    /// Nesting count kept by EnterLockDepth and ExitLockDepth; the exit that brings it back to
    /// exactly zero calls clf.
    /// </summary>
    [FixedAddressValueType]
    internal static int LockDepth;

    /// <summary>
    /// Capacity of the per-domain exit list in entries. It is set to 0x20 because the 256-byte
    /// block from AllocHGlobal holds 32 entries of 8 bytes each.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Begin pointer of the per-domain exit list, stored in its EncodePointer form, so it has to
    /// pass through DecodePointer before it can be dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    // External Methods
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// EncodePointer and DecodePointer are the Windows pair that turn a pointer into an encoded
    /// form and back using a per-process value; the exit-list pointers created by _initatexit_m and
    /// _initatexit_app_domain are stored only in the encoded form.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// The C runtime functions declared from here on follow the standard C contracts, for example
    /// fread and fwrite return the number of whole items transferred, not bytes.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(ulong p0);

    /// <summary>
    /// FreeNarrowString and FreeWideString below call these two with null as the second argument
    /// and store the returned pointer back into the string block.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* ReplaceNarrowString(sbyte* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* ReplaceWideString(char* p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong fread(void* p0, ulong p1, ulong p2, _iobuf* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// As in standard C, a zero return means success and the opened stream is written through the
    /// first argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fopen_s(_iobuf** p0, sbyte* p1, sbyte* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong fwrite(void* p0, ulong p1, ulong p2, _iobuf* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// The offset is a 32-bit int here, so positions beyond the int range cannot be reached through
    /// this declaration.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fseek(_iobuf* p0, int p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fclose(_iobuf* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Two FreeMemory overloads exist; the single-argument one below is the one used by the Delete
    /// helpers for plain arrays and single values.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ftell(_iobuf* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* ConvertToNarrow(int p0, sbyte* p1, Native.Text.Encoding* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    /// <summary>
    /// Receives the byte counts computed by AllocateLanguageCodes and AllocateCharPointers,
    /// including the all-ones count they pass for oversized requests.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateArray(ulong p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* calloc(ulong p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* p0);

    [DllImport("", EntryPoint = "?_invalid_parameter_noinfo_noreturn@@YAXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* FormatWide(int p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* CopyWide(char* p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ImgDataGetInfo(ImgData* p0, ImgDataInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgData* ImgDataCreate();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgRam* ImgRamUnlink(ImgRam* p0);

    [DllImport("KERNEL32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void RsLogAppartmentType(char* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyThread(Native.Threading.Thread* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StartThread(Native.Threading.Thread* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void JoinThread(Native.Threading.Thread* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AlternateInit(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AlternateDestroy(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AlternateBegin(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AlternateEnd(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AlternateIsActive(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AlternateSwitch(Native.Threading.CAlternatingThreads* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.Threading.Semaphore* InitSemaphore(Native.Threading.Semaphore* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroySemaphore(Native.Threading.Semaphore* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AppendEncoded(Native.Text.StringBuilder* p0, sbyte* p1, Native.Text.Encoding* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetDefaultCodePage();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.Text.Encoding* GetEncoding(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgRam* ImgDataGetRamDirect(ImgData* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgData* ImgDataUnlink(ImgData* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void OutputNarrow(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// BeginProfileInterval passes 1 and EndProfileInterval passes 2 as the second argument,
    /// together with the same profile point.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StdApiWriteProfile(stdapi.SProfilePoint* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ImgDataFromPixImage(ImgData* p0, PIX_IMAGE_S* p1, PIX_IRECT* p2);

    /// <summary>
    /// CopyImageData calls this on every image pointer it copies, so the source and the copy end up
    /// holding the same ImgData.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgData* ImgDataLink(ImgData* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", EntryPoint = "terminate", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", EntryPoint = "__current_exception", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", EntryPoint = "_o__cexit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// Takes a duration in milliseconds, as the Windows Sleep function does.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("KERNEL32.dll", EntryPoint = "abort", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetPageBlockCount(CRoPage* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeHandleC* GetPageBlock(CRoPage* p0, NativeHandleC* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoString* CopyRoString(CRoString* p0, CRoString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoChar* GetRoStringChar(CRoString* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoImage* GetObjectImage(CRoObjNoRef* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GetObjectParallelogram(CRoObjNoRef* p0, Native.Parallelogram* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetObjectParallelogram(CRoObjNoRef* p0, Native.Parallelogram* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IntPairBlock* GetObjectBounds(CRoObjNoRef* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoString* GetWordString(CRoWord* p0, CRoString* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRosiException* CreateRosiException(CRosiException* p0, sbyte* p1, int p2, int p3, [MarshalAs(UnmanagedType.U1)] bool p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InitException(Native.Exception* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetCharSetIndex(CRoCharSet* p0, [MarshalAs(UnmanagedType.U2)] char p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U2)]
    internal static extern unsafe char GetCharSetFirst(CRoCharSet* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U2)]
    internal static extern unsafe char GetCharSetLast(CRoCharSet* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteRoObject(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetBlockLineCount(CRoBlock* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeHandleD* GetBlockLine(CRoBlock* p0, NativeHandleD* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeHandleA* GetLineHomReg(CRoLine* p0, NativeHandleA* p1, CRoWord* p2, int* p3, int* p4, bool* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GetLineBounds(CRoLine* p0, IntPairBlock* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoChar* ConstructRoChar(CRoChar* p0, CRoChar* p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoChar* ConstructRoChar(CRoChar* p0, int p1, CRoObjNoRef.EFont p2, CRoChar* p3, CRoChar* p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6, int p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoChar* ConstructRoCharFromCode(CRoChar* p0, [MarshalAs(UnmanagedType.U2)] char p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CRoChar* CopyRoChar(CRoChar* p0, CRoChar* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRoCharFont(CRoChar* p0, CRoObjNoRef.EFont p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetRoCharAlternativeCount(CRoChar* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int AddRoCharAlternative(CRoChar* p0, [MarshalAs(UnmanagedType.U2)] char p1, int p2, int p3, int p4, int p5, int p6, int p7, SFontClass* p8);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U2)]
    internal static extern unsafe char GetRoCharCode(CRoChar* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCharMetricA(CRoChar* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCharMetricB(CRoChar* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetCharMetricC(CRoChar* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SFontClass* GetRoCharFontClass(CRoChar* p0, SFontClass* p1, int p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateRoMemory(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeRoMemory(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool HasExceptionMessage(Native.Exception* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LogNarrow(sbyte* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseRoObject(CRoObj* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgFile* ImgFileUnlink(ImgFile* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int TiffGetEntry(ImgFile* p0, TiffEntry* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U2)]
    internal static extern unsafe char UnicodeNormalize([MarshalAs(UnmanagedType.U2)] char p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgFile* ImgDataGetFileInfo(ImgData* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ImgTrafoTransformPdfCharacter(ImgTrafo* p0, ImgPdfCharacter* p1, ImgPdfCharacter* p2);

    /// <summary>
    /// Bound to the C runtime memmove, which allows the source and destination to overlap;
    /// MoveChars relies on that.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "memmove", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("", EntryPoint = "?_Init_thread_footer@ios_base@std@@CAXPAV12@@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool StreamInitFooter(std.ios_base* p0);

    [DllImport("", EntryPoint = "?_Init_thread_header@ios_base@std@@CAHPAV12@@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StreamInitHeader(std.ios_base* p0);

    /// <summary>
    /// StreamFlags comes in a reading form and a form that also takes new flags; the two entry
    /// point names tell them apart.
    /// </summary>
    [DllImport("", EntryPoint = "?flags@ios_base@std@@QBEHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long StreamFlags(std.ios_base* p0);

    [DllImport("", EntryPoint = "?flags@ios_base@std@@QAEHH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long StreamFlags(std.ios_base* p0, long p1);

    [DllImport("", EntryPoint = "?release@_Lockit@std@@QAEXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseLockit(std.ox* p0);

    [DllImport("", EntryPoint = "??6ios_base@std@@QAEAAV01@P6AAAV01@AAV01@@Z@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pb* StreamApplyManipulator(std.pb* p0, int p1);

    [DllImport("", EntryPoint = "?close@ostrstream@std@@QAEXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CloseOutStream(std.pd* p0);

    [DllImport("", EntryPoint = "?close@strstreambuf@std@@QAEXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CloseStreamBuffer(std.pl* p0);

    [DllImport("", EntryPoint = "?freeze@ostrstream@std@@QAEXH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.ox* FreezeOutStream(std.ox* p0, std.pl* p1, int p2);

    [DllImport("", EntryPoint = "?rdbuf@ostrstream@std@@QAEPAVstrstreambuf@2@XZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pd* GetOutStreamBuffer(std.pd* p0);

    [DllImport("", EntryPoint = "?Mysb@ostrstream@std@@IBE_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte HasOutStreamBuffer(std.pd* p0);

    [DllImport("", EntryPoint = "?rdbuf@strstream@std@@QAEPAVstrstreambuf@2@XZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pl* GetStreamBuffer(std.pd* p0);

    [DllImport("", EntryPoint = "?_Init@ostrstream@std@@IAEXABVostream@2@@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InitOutStream(std.pd* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("", EntryPoint = "?freeze@strstreambuf@std@@QAEXH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* FreezeStreamBuffer(std.pl* p0);

    [DllImport("", EntryPoint = "?setg@strstreambuf@std@@QAEXPAD00@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetGetArea(std.pl* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("", EntryPoint = "?pptr@strstreambuf@std@@QBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetPutPointer(std.pl* p0);

    [DllImport("", EntryPoint = "?setp@strstreambuf@std@@QAEXPAD00@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetPutArea(std.pl* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetStreamBufferMode(std.pl* p0, int p1);

    [DllImport("", EntryPoint = "?eback@strstreambuf@std@@IBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetBackPointer(std.pl* p0);

    [DllImport("", EntryPoint = "?gptr@strstreambuf@std@@IBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetGetPointer(std.pl* p0);

    [DllImport("", EntryPoint = "?egptr@strstreambuf@std@@IBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetEndGetPointer(std.pl* p0);

    [DllImport("", EntryPoint = "?pbase@strstreambuf@std@@QBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetPutBase(std.pl* p0);

    [DllImport("", EntryPoint = "?rdbuf@stdstrstream@std@@QAEPAVstrstreambuf@2@XZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pb* GetStdStreamBuffer(std.pb* p0);

    [DllImport("", EntryPoint = "?clear@ostrstream@std@@QAEXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ClearOutStream(std.pb* p0);

    [DllImport("", EntryPoint = "?iostatep@ios_base@std@@QBEABHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pb* GetStreamState(std.pd* p0);

    [DllImport("", EntryPoint = "?setg@strstreambuf@std@@IAEXPAD00@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetGetArea(std.pl* p0, sbyte* p1, sbyte* p2);

    [DllImport("", EntryPoint = "?eback@strstreambuf@std@@MBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.pl* GetBackBuffer(std.pl* p0);

    [DllImport("", EntryPoint = "?egptr@strstreambuf@std@@MBEPADXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetEndGetBuffer(std.pl* p0);

    [DllImport("", EntryPoint = "?xsputn@strstreambuf@std@@MAEHPADH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int PutStreamChar(std.pl* p0, sbyte p1);

    [DllImport("", EntryPoint = "?seekoff@strstreambuf@std@@MAE?AVstreampos@2@J_W4seekdir@ios_base@2@H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long SeekStreamOffset(std.pl* p0, sbyte* p1, long p2);

    /// <summary>
    /// Image width and height are returned as short, so dimensions are limited to 32767 through
    /// these calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe short pix_image_height(PIX_IMAGE_S* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe PIX_IMAGE_S* pix_alloc(sbyte* p0, short p1, short p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ushort* pix_get_line(PIX_IMAGE_S* p0, short p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe short pix_image_width(PIX_IMAGE_S* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double pix_image_dpi_i(PIX_IMAGE_S* p0);

    /// <summary>
    /// CreateTagBuffer and DestroyTagBuffer bracket a buffer's life; the Write calls that follow
    /// are how WriteBlankWordTags and WriteWordListTags emit tag numbers and values.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe TagBuffer* CreateTagBuffer(TagBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyTagBuffer(TagBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void WriteTag(TagBuffer* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void WriteTagValue(TagBuffer* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void WriteTagData(TagBuffer* p0, int p1, int p2, void* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void WriteTagText(TagBuffer* p0, int p1, int p2, char* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void WriteTagTextLength(TagBuffer* p0, int p1, int p2, char* p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CloseTag(TagBuffer* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ClearTagBuffer(TagBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AppendTagBuffer(TagBuffer* p0, TagBuffer* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ImgFileWrite(ImgFile* p0, ImgData* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ImgFileClose(ImgFile* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ImgDataToPixImage(ImgData* p0, PIX_IMAGE_S* p1, PIX_IRECT* p2, PIX_IVEC* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ImgFile* ImgFileOpen(sbyte* p0, sbyte* p1, sbyte* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.Exception* CreateNativeException(Native.Exception* p0, sbyte* p1, int p2, Native.E_ErrorCode p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.BidirectionalText.BidiTextBuilder* CreateBidiTextBuilder(Native.BidirectionalText.BidiTextBuilder* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AppendBidiChar(Native.BidirectionalText.BidiTextBuilder* p0, [MarshalAs(UnmanagedType.U2)] char p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetSortDirection(Native.BidirectionalText.GeometricalTextSorter* p0, Native.BidirectionalText.BidiTextDirection p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.BidirectionalText.BidiTextDirection GetSortDirection(Native.BidirectionalText.GeometricalTextSorter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InitTextSorter(Native.BidirectionalText.BidiTextSorter* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Native.BidirectionalText.BidiTextInfo* CreateBidiTextInfo(Native.BidirectionalText.BidiTextInfo* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int pix_free(PIX_IMAGE_S* p0);

    [DllImport("", EntryPoint = "?InitializeCriticalSectionAndSpinCount@Native@@YAXPAU_RTL_CRITICAL_SECTION@@K@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool InitializeLocks();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void RsLogSkewedObjects(int p0, ushort p1, short* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern sbyte UnicodeToAsciiChar([MarshalAs(UnmanagedType.U2)] char p0, EWinCodePage p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double pix_image_dpi_k(PIX_IMAGE_S* p0);

    // Methods
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, m.__clr_placement_new_t __unnamed002)
    {
        // Placement form: no memory is obtained and the caller's _Where is returned, so
        // construction happens in storage the caller already owns. The size and tag parameters
        // only select this overload.
        return _Where;
    }

    /// <summary>
    /// Matching placement delete has nothing to undo, since the placement new allocated nothing.
    /// </summary>
    internal static unsafe void delete(void* A_0, void* A_1, m.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Copies the first 8 bytes of the source into the destination and returns the destination so
    /// assignments can be chained.
    /// </summary>
    [SpecialName]
    internal static unsafe Native.CodePage8* CopyCodePage(Native.CodePage8* a, Native.CodePage8* codePage)
    {
        *(long*)a = *(long*)codePage;
        return a;
    }

    /// <summary>
    /// Hands the exception_ptr to the runtime's destroy routine; the storage of the exception_ptr
    /// itself is not freed by this method.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* a)
    {
        __ExceptionPtrDestroy((void*)a);
    }

    /// <summary>
    /// Copies through __ExceptionPtrCopy rather than copying bytes, and returns the destination so
    /// the assignment can be chained.
    /// </summary>
    [SpecialName]
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* a, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)a, (void*)_Rhs);
        return a;
    }

    /// <summary>
    /// Raw 8-byte copy from _Right into a, returning a.
    /// </summary>
    internal static unsafe std._Iterator_base12* CopyIteratorBase(std._Iterator_base12* a, std._Iterator_base12* _Right)
    {
        *(long*)a = *(long*)_Right;
        return a;
    }

    /// <summary>
    /// Sets the held interface pointer to null without releasing the object it pointed at;
    /// GetIObject then returns null.
    /// </summary>
    internal static unsafe stdapi.PObject* ClearPObject(stdapi.PObject* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Reads the pointer stored in the first 8 bytes and returns it as is; nothing is added to or
    /// released from the object.
    /// </summary>
    internal static unsafe stdapi.IObject* GetIObject(stdapi.PObject* a)
    {
        return (stdapi.IObject*)*(long*)a;
    }

    /// <summary>
    /// Nothing is copied from source; the destination is returned unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe stdapi.CFactoryOutletHelper* CopyFactoryOutletHelper(stdapi.CFactoryOutletHelper* a, stdapi.CFactoryOutletHelper* source)
    {
        return a;
    }

    /// <summary>
    /// Nothing is copied from source; the destination is returned unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe CStdRunLine* CopyRunLine(CStdRunLine* a, CStdRunLine* source)
    {
        return a;
    }

    /// <summary>
    /// Has an empty body, so destroying a CBarcodeParam changes no memory.
    /// </summary>
    internal static unsafe void DestroyBarcodeParam(CBarcodeParam* a)
    {
    }

    /// <summary>
    /// Zeroes the stored work-item pointer without releasing it; GetImageWorkItem and GetWorkItem
    /// then read null.
    /// </summary>
    internal static unsafe stdapi.cb* ClearWorkItemRef(stdapi.cb* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Reads the text pointer held in the block's first 8 bytes. A null pointer or an empty string,
    /// whose first byte is 0, leaves the block untouched; otherwise the block receives whatever
    /// ReplaceNarrowString returns for the old text and null.
    /// </summary>
    internal static unsafe void FreeNarrowString(Native.ChannelBlockA* a)
    {
        int isEmpty;

        sbyte* text = (sbyte*)*(long*)a;
        if (text != null && *text != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        if ((byte)isEmpty == 0)
        {
            *(long*)a = (long)ReplaceNarrowString(text, null);
        }
    }

    /// <summary>
    /// Behaves exactly as FreeNarrowString.
    /// </summary>
    internal static unsafe void ReleaseNarrowString(Native.ChannelBlockA* a)
    {
        FreeNarrowString(a);
    }

    /// <summary>
    /// Nulls the pointer without passing the old text to ReplaceNarrowString, so on a block that
    /// still holds text the old pointer is simply lost from the block.
    /// </summary>
    internal static unsafe Native.ChannelBlockA* ResetNarrowString(Native.ChannelBlockA* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Wide counterpart of FreeNarrowString: the empty test reads the first 16-bit unit, and a
    /// non-empty string goes to ReplaceWideString with null.
    /// </summary>
    internal static unsafe void FreeWideString(Native.ChannelBlockB* a)
    {
        int isEmpty;

        char* text = (char*)*(long*)a;
        if (text != null && *(ushort*)text != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        if ((byte)isEmpty == 0)
        {
            *(long*)a = (long)ReplaceWideString(text, null);
        }
    }

    /// <summary>
    /// Behaves exactly as FreeWideString.
    /// </summary>
    internal static unsafe void ReleaseWideString(Native.ChannelBlockB* a)
    {
        FreeWideString(a);
    }

    /// <summary>
    /// Nulls the pointer without passing the old text to ReplaceWideString.
    /// </summary>
    internal static unsafe Native.ChannelBlockB* ResetWideString(Native.ChannelBlockB* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Null and an empty string are treated alike: both give true, and only a string whose first
    /// byte is non-zero gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNarrowStringEmpty(Native.ChannelBlockA* a)
    {
        int isEmpty;

        sbyte* text = (sbyte*)*(long*)a;
        if (text != null && *text != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        return (byte)isEmpty != 0;
    }

    /// <summary>
    /// Same test on a wide string: true for null or a first 16-bit unit of 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsWideStringEmpty(Native.ChannelBlockB* a)
    {
        int isEmpty;

        char* text = (char*)*(long*)a;
        if (text != null && *(ushort*)text != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        return (byte)isEmpty != 0;
    }

    /// <summary>
    /// Same test on a bare pointer instead of a block, so null and "" cannot be told apart by the
    /// result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullOrEmptyNarrow(sbyte* p)
    {
        int isEmpty;

        if (p != null && *p != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        return (byte)isEmpty != 0;
    }

    /// <summary>
    /// Wide version of IsNullOrEmptyNarrow; only the first 16-bit unit is read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullOrEmptyWide(char* p)
    {
        int isEmpty;

        if (p != null && *(ushort*)p != 0)
            isEmpty = 0;
        else
            isEmpty = 1;
        return (byte)isEmpty != 0;
    }

    /// <summary>
    /// Placement form again: returns _Where without allocating; the tag type only picks this
    /// overload.
    /// </summary>
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, n.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Placement delete with nothing to undo.
    /// </summary>
    internal static unsafe void delete(void* A_0, void* A_1, n.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Reads the String8 as a ChannelBlockA, relying on both keeping the text pointer in their
    /// first 8 bytes, and frees through FreeNarrowString.
    /// </summary>
    internal static unsafe void FreeString8(Native.String8* a)
    {
        FreeNarrowString((Native.ChannelBlockA*)a);
    }

    /// <summary>
    /// Passes 0 to cfu, the same routine GrowCollection calls with a grown size.
    /// </summary>
    internal static unsafe void ClearTextBuffer(Native.Text.bg* a)
    {
        cfu((Native.Collections.ce*)a, 0);
    }

    /// <summary>
    /// Delegates the copy to cfn and returns the destination for chaining.
    /// </summary>
    internal static unsafe CBarcodeResult* CopyBarcodeResult(CBarcodeResult* a, CBarcodeResult* barcodeResult)
    {
        cfn(a, barcodeResult);
        return a;
    }

    /// <summary>
    /// Passes 0 to cfu, as ClearTextBuffer and ClearCollection do.
    /// </summary>
    internal static unsafe void ClearStringBuilder8(Native.Text.StringBuilder8* a)
    {
        cfu((Native.Collections.ce*)a, 0);
    }

    /// <summary>
    /// Passes 0 to cfu; GrowCollection uses the same routine with a computed size.
    /// </summary>
    internal static unsafe void ClearCollection(Native.Collections.ce* a)
    {
        cfu(a, 0);
    }

    /// <summary>
    /// The requested size is minCapacity plus half of it plus 7, so growth is about 1.5 times with
    /// a floor of 7: minCapacity 10 gives 5 + 10 + 7 = 22 and 0 gives 7. The int arithmetic is
    /// unchecked, so values near int.MaxValue wrap to a negative size.
    /// </summary>
    internal static unsafe void GrowCollection(Native.Collections.ce* a, int minCapacity)
    {
        cfu(a, (minCapacity >> 1) + minCapacity + 7);
    }

    /// <summary>
    /// Placement form returning _Where; nothing is allocated.
    /// </summary>
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, k.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Placement form without a tag parameter: _Size is ignored and _Where is returned.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Zeroes the string pointer without freeing the text; FreeString is the releasing counterpart.
    /// </summary>
    internal static unsafe Native.String* ResetString(Native.String* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Reads the string as a ChannelBlockB and frees through FreeWideString, so null or empty text
    /// is left alone.
    /// </summary>
    internal static unsafe void FreeString(Native.String* a)
    {
        FreeWideString((Native.ChannelBlockB*)a);
    }

    /// <summary>
    /// Passes 0 to cih, the routine GrowWideCollection calls with a grown size.
    /// </summary>
    internal static unsafe void ClearWideTextBuffer(Native.Text.bf* a)
    {
        cih((Native.Collections.cf*)a, 0);
    }

    /// <summary>
    /// Returns long.MaxValue, that is 2^63 - 1.
    /// </summary>
    internal static long GetMaxSize()
    {
        return long.MaxValue;
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    /// <summary>
    /// Copies the image pointer and then passes it to ImgDataLink, so source and destination hold
    /// the same ImgData afterwards. ImgDataLink is called even when the copied pointer is null.
    /// </summary>
    [SpecialName]
    internal static unsafe PImgData* CopyImageData(PImgData* a, PImgData* Image)
    {
        long imageData = *(long*)Image;
        *(long*)a = imageData;
        ImgDataLink((ImgData*)imageData);
        return a;
    }

    /// <summary>
    /// Stores the profile point in the interval and writes it with code 1; EndProfileInterval later
    /// writes the same stored point with code 2, so each Begin needs a matching End on the same
    /// interval object.
    /// </summary>
    internal static unsafe stdapiprofiler.CProfileInterval* BeginProfileInterval(stdapiprofiler.CProfileInterval* a, stdapiprofiler.CProfilePoint* pProfilePoint)
    {
        *(long*)a = (long)pProfilePoint;
        StdApiWriteProfile((stdapi.SProfilePoint*)pProfilePoint, 1);
        return a;
    }

    /// <summary>
    /// Reads back the point stored by BeginProfileInterval; on an interval that was never begun,
    /// whatever the first 8 bytes hold is passed on.
    /// </summary>
    internal static unsafe void EndProfileInterval(stdapiprofiler.CProfileInterval* a)
    {
        StdApiWriteProfile((stdapi.SProfilePoint*)*(long*)a, 2);
    }

    /// <summary>
    /// Passes 0 to cih, as ClearWideTextBuffer does.
    /// </summary>
    internal static unsafe void ClearStringBuilder(Native.Text.StringBuilder* a)
    {
        cih((Native.Collections.cf*)a, 0);
    }

    /// <summary>
    /// Tears the thread down with DestroyThread; bit 0 of flags then decides whether the 8-byte
    /// object itself is freed. Without that bit the memory is left to its owner, which fits an
    /// object whose storage belongs to something else. The pointer is returned in both cases.
    /// </summary>
    internal static unsafe void* DeleteThread(Native.Threading.Thread* a, uint flags)
    {
        DestroyThread(a);
        if ((flags & 1) != 0)
        {
            delete(a, 8L);
        }

        return a;
    }

    /// <summary>
    /// Translates a bit mask into PixBarcodeType entries added to types; each tested bit adds its
    /// types independently of the others. Flag 0x80000 adds three types, 42, 43 and 41, and bits
    /// 0x1 and 0x10000 both add type 3. Bits 0x20000, 0x200000, 0x400000, 0x1000000 and 0x80000000
    /// are not tested and add nothing. For example type 0x80004 adds 4, 42, 43 and 41.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AddBarcodeTypesFromFlags(int type, BarcodeTypes types)
    {
        if ((type & 4) != 0)
            types.Add((PixBarcodeType)4);
        if ((type & 1) != 0)
            types.Add((PixBarcodeType)3);
        if ((type & 0x800000) != 0)
            types.Add((PixBarcodeType)28);
        if ((type & 0x10) != 0)
            types.Add((PixBarcodeType)15);
        if ((type & 2) != 0)
            types.Add((PixBarcodeType)12);
        if ((type & 0x80) != 0)
            types.Add((PixBarcodeType)18);
        if ((type & 0x400) != 0)
            types.Add((PixBarcodeType)1);
        if ((type & 0x20) != 0)
            types.Add((PixBarcodeType)44);
        if ((type & 0x100) != 0)
            types.Add((PixBarcodeType)13);
        if ((type & 0x200) != 0)
            types.Add((PixBarcodeType)2);
        if ((type & 0x1000) != 0)
            types.Add((PixBarcodeType)31);
        if ((type & 0x2000) != 0)
            types.Add((PixBarcodeType)8);
        if ((type & 0x800) != 0)
            types.Add((PixBarcodeType)16);
        if ((type & 0x40) != 0)
            types.Add((PixBarcodeType)7);
        if ((type & 8) != 0)
            types.Add((PixBarcodeType)29);
        if ((type & 0x8000) != 0)
            types.Add((PixBarcodeType)36);
        if ((type & 0x4000) != 0)
            types.Add((PixBarcodeType)32);
        if ((type & 0x10000) != 0)
            types.Add((PixBarcodeType)3);
        if ((type & 0x40000) != 0)
            types.Add((PixBarcodeType)38);
        if ((type & 0x80000) != 0)
        {
            types.Add((PixBarcodeType)42);
            types.Add((PixBarcodeType)43);
            types.Add((PixBarcodeType)41);
        }
        if ((type & 0x100000) != 0)
            types.Add((PixBarcodeType)5);
        if ((type & 0x2000000) != 0)
            types.Add((PixBarcodeType)40);
        if ((type & 0x4000000) != 0)
            types.Add((PixBarcodeType)37);
        if ((type & 0x8000000) != 0)
            types.Add((PixBarcodeType)34);
        if ((type & 0x10000000) != 0)
            types.Add((PixBarcodeType)6);
        if ((type & 0x40000000) != 0)
            types.Add((PixBarcodeType)22);
        if ((type & 0x20000000) != 0)
            types.Add((PixBarcodeType)21);
        // Counts the whole list, not only what this call added, so a list that already held
        // entries gives true even for type 0; type 0 on an empty list gives false.
        return types.Count != 0;
    }

    /// <summary>
    /// Reverse lookup from one PixBarcodeType to its flag bit, with 0 for unlisted types. Several
    /// types share a flag: 12 and 27 give 2, 44 and 14 give 32, 7 and 33 give 64, 17 and 29 give 8,
    /// and 41, 42 and 43 all give 0x80000. Type 3 gives 1, so 0x10000 is never returned even though
    /// AddBarcodeTypesFromFlags maps that bit to type 3.
    /// </summary>
    internal static int BarcodeTypeToFlag(PixBarcodeType type)
    {
        if (type == (PixBarcodeType)4)
            return 4;
        if (type == (PixBarcodeType)7)
            return 64;
        if (type == (PixBarcodeType)3)
            return 1;
        if (type == (PixBarcodeType)28)
            return 8388608;
        if (type == (PixBarcodeType)15)
            return 16;
        if (type == (PixBarcodeType)12)
            return 2;
        if (type == (PixBarcodeType)27)
            return 2;
        if (type == (PixBarcodeType)18)
            return 128;
        if (type == (PixBarcodeType)1)
            return 1024;
        if (type == (PixBarcodeType)44)
            return 32;
        if (type == (PixBarcodeType)14)
            return 32;
        if (type == (PixBarcodeType)13)
            return 256;
        if (type == (PixBarcodeType)2)
            return 512;
        if (type == (PixBarcodeType)21)
            return 536870912;
        if (type == (PixBarcodeType)22)
            return 1073741824;
        if (type == (PixBarcodeType)31)
            return 4096;
        if (type == (PixBarcodeType)16)
            return 2048;
        if (type == (PixBarcodeType)38)
            return 262144;
        if (type == (PixBarcodeType)33)
            return 64;
        if (type == (PixBarcodeType)17)
            return 8;
        if (type == (PixBarcodeType)29)
            return 8;
        if (type == (PixBarcodeType)6)
            return 268435456;
        if (type == (PixBarcodeType)34)
            return 134217728;
        if (type == (PixBarcodeType)5)
            return 1048576;
        if (type == (PixBarcodeType)36)
            return 32768;
        if (type == (PixBarcodeType)32)
            return 16384;
        if (type == (PixBarcodeType)40)
            return 33554432;
        if (type == (PixBarcodeType)43)
            return 524288;
        if (type == (PixBarcodeType)41)
            return 524288;
        if (type == (PixBarcodeType)42)
            return 524288;
        if (type == (PixBarcodeType)37)
            return 67108864;
        // Type 8 gives 8192; every type not matched above, and not 8, gives 0.
        return type != (PixBarcodeType)8 ? 0 : 8192;
    }

    /// <summary>
    /// Passes 0 to cid, the routine GrowFixedVector calls with a grown size.
    /// </summary>
    internal static unsafe void ClearFixedVector(Native.Collections.fv* a)
    {
        cid(a, 0);
    }

    /// <summary>
    /// The element count is the first int of the collection.
    /// </summary>
    internal static unsafe int GetCount(Native.Collections.fx* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Passes the vector, the value held in its first 8 bytes and the new result to cil.
    /// </summary>
    internal static unsafe void PushBarcodeResult(std.fw* a, CBarcodeResult* _Val)
    {
        cil(a, *(long*)a, _Val);
    }

    /// <summary>
    /// Reads the stored pointer without changing it; GetWorkItem below does the same.
    /// </summary>
    internal static unsafe imgbin.IImageWorkItem* GetImageWorkItem(stdapi.cb* a)
    {
        return (imgbin.IImageWorkItem*)*(long*)a;
    }

    internal static unsafe void ClearWideCollection(Native.Collections.cf* a)
    {
        cih(a, 0);
    }

    /// <summary>
    /// Same growth rule as GrowCollection: minCapacity 10 asks cid for 22, and 0 asks for 7.
    /// </summary>
    internal static unsafe void GrowFixedVector(Native.Collections.fv* a, int minCapacity)
    {
        cid(a, (minCapacity >> 1) + minCapacity + 7);
    }

    internal static unsafe void DestroyVectorValue(std.gl* a)
    {
    }

    /// <summary>
    /// The container pointer is reinterpreted as the allocator pointer; no separate allocator
    /// object is read.
    /// </summary>
    internal static unsafe std.gm* GetBarcodeAllocator(std.fw* a)
    {
        return (std.gm*)a;
    }

    internal static unsafe std.gm* GetBarcodeAllocatorFromVal(std.gw* a)
    {
        return (std.gm*)a;
    }

    /// <summary>
    /// 2^58 - 1, the largest count whose size at 64 bytes per node still fits in 64 bits, matching
    /// the node size in AllocateNodes.
    /// </summary>
    internal static unsafe ulong GetMaxResultCount(std.fw* a)
    {
        return 288230376151711743uL;
    }

    internal static unsafe std.gm* GetResultAllocator(std.fw* a)
    {
        return (std.gm*)a;
    }

    /// <summary>
    /// Same limit as GetMaxResultCount, whatever allocator is passed.
    /// </summary>
    internal static unsafe ulong GetAllocatorMaxSize(std.gm* allocator)
    {
        return 288230376151711743uL;
    }

    internal static unsafe std.gm* GetResultAllocatorFromVal(std.gw* a)
    {
        return (std.gm*)a;
    }

    /// <summary>
    /// Identity: returns its argument so forwarding and moving compile to plain pointer passing.
    /// </summary>
    internal static unsafe CBarcodeResult* ForwardResult(CBarcodeResult* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies 8 bytes from a into _Obj; the destination is the first parameter.
    /// </summary>
    internal static unsafe void CopyNodePointer(std.gz** _Obj, std.gz** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static unsafe CBarcodeResult* MoveResult(CBarcodeResult* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns a pointer to the smaller value; on a tie _Left is returned because the test is
    /// _Right &gt;= _Left.
    /// </summary>
    internal static unsafe ulong* MinSize(ulong* _Left, ulong* _Right)
    {
        ulong* result;

        if (*_Right >= *_Left)
            result = _Left;
        else
            result = _Right;
        return result;
    }

    internal static unsafe void* Allocate(ulong _Bytes)
    {
        if (_Bytes >= 4096)
        {
            return cjj(_Bytes);
        }
        if (_Bytes != 0)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static unsafe std.gz* AllocateNodes(std.gm* a, ulong _Count)
    {
        if (_Count > 288230376151711743uL)
        {
            cgc();
        }

        ulong byteCount = _Count * 64;
        void* memory;

        if (byteCount >= 4096)
        {
            memory = cjj(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }

        return (std.gz*)memory;
    }

    /// <summary>
    /// Frees one 64-byte node through delete with size 64; the allocator argument is not consulted.
    /// </summary>
    internal static unsafe void DeallocateNode(std.gm* _Al, std.gz* _Ptr)
    {
        delete(_Ptr, 64L);
    }

    /// <summary>
    /// Passes both pointers to cfb; the allocator argument is ignored.
    /// </summary>
    internal static unsafe void DestroyResult(std.gm* __unnamed000, CBarcodeResult* _Ptr, CBarcodeResult* a)
    {
        cfb(_Ptr, a);
    }

    internal static unsafe std.gz** MoveNodePointer(std.gz** _Val)
    {
        return _Val;
    }

    internal static unsafe void* VoidifyNodePointer(std.gz** _It)
    {
        return _It;
    }

    internal static unsafe std.gz** ForwardNodePointer(std.gz** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same limit as AllocateNodes, then 64 bytes per node: a count of 3 gives 192.
    /// </summary>
    internal static ulong GetNodeBytes(ulong _Count)
    {
        if (_Count > 288230376151711743uL)
        {
            cgc();
        }
        return _Count * 64;
    }

    /// <summary>
    /// Empty body: destroying a node pointer changes nothing.
    /// </summary>
    internal static unsafe void DestroyNodePointer(std.gz** _Obj)
    {
    }

    internal static unsafe void* VoidifyResult(CBarcodeResult* _It)
    {
        return _It;
    }

    /// <summary>
    /// Widens count to ulong and forwards to the overload taking a ulong count; a negative count
    /// becomes a very large unsigned value through the cast.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    /// <summary>
    /// Always throws, wrapping both the exception that failed the load and the one raised while
    /// cleaning up after it. nestedException is null when the cleanup threw something that is not
    /// an Exception.
    /// </summary>
    internal static void ThrowNestedException(Exception innerException, Exception nestedException)
    {
        throw new f.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Always throws a ModuleLoadException carrying only the message.
    /// </summary>
    internal static void ThrowModuleLoadError(string errorMessage)
    {
        throw new f.ModuleLoadException(errorMessage);
    }

    /// <summary>
    /// Always throws a ModuleLoadException carrying the message and the cause;
    /// RunModuleInitialization uses this with the message stored in the handle.
    /// </summary>
    internal static void ThrowModuleLoadErrorWithInner(string errorMessage, Exception innerException)
    {
        throw new f.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the uninitializer's list; RegisterUnloadEvents uses it for
    /// OnUnloadEvent.
    /// </summary>
    internal static void RegisterUninitializer(EventHandler handler)
    {
        f.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reads the DllMain reason recorded in __scrt_native_dllmain_reason: reasons 0 and 1, process
    /// detach and process attach in the Windows numbering, give false, and every other value gives
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        switch (__scrt_native_dllmain_reason)
        {
            case 0:
            case 1:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Ignores the cookie and always returns 0; GC.KeepAlive is applied to a boxed int.MaxValue,
    /// not to the cookie.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when cjw() holds and aji is false, or when cjx() holds, ajo is false and the native
    /// startup state is 0. Because &amp;&amp; binds tighter than ||, the startup-state test belongs
    /// only to the second alternative.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunNativeShutdown()
    {
        int shouldRun;

        if (cjw() && !aji || cjx() && !ajo && (int)__scrt_current_native_startup_state == 0)
            shouldRun = 1;
        else
            shouldRun = 0;
        return (byte)shouldRun != 0;
    }

    /// <summary>
    /// Returns ajg as it stands.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReady()
    {
        return ajg;
    }

    /// <summary>
    /// Each Reset helper sets one shared static back to zero or its default; none of them touch
    /// ajj, aji, ajl or ajo used by the load and unload paths.
    /// </summary>
    internal static void ResetUnloadHandlerCount()
    {
        UnloadHandlerCount = 0;
    }

    /// <summary>
    /// Clears UnloadSignaled, which lets a later OnUnloadEvent pass its once-only check again.
    /// </summary>
    internal static void ResetLoadState()
    {
        UnloadSignaled = 0;
    }

    /// <summary>
    /// Only ever sets the flag to false.
    /// </summary>
    internal static void ResetInitializedFlag()
    {
        IsInitialized = false;
    }

    internal static void ResetInitialProgress()
    {
        InitialProgress = default(f.Progress);
    }

    internal static void ResetDefaultProgress()
    {
        DefaultProgress = default(f.Progress);
    }

    internal static void ResetFinalProgress()
    {
        FinalProgress = default(f.Progress);
    }

    internal static void ResetSecondaryProgress()
    {
        SecondaryProgress = default(f.Progress);
    }

    /// <summary>
    /// Stores this step's message in the handle before calling cka, so a failure inside cka leaves
    /// this text for GetLoadErrorMessage to report.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void ReportDefaultAppDomainFailure(f.LanguageSupport* a)
    {
        SetLoadErrorMessage((LongBlock*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        cka();
    }

    /// <summary>
    /// Sets the registration message before adding the handler, so a failure during registration is
    /// reported with that text.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(f.LanguageSupport* a)
    {
        SetLoadErrorMessage((LongBlock*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializer(new EventHandler(OnUnloadEvent));
    }

    /// <summary>
    /// Direct call to _app_exit_callback; OnUnloadEvent and ReleaseAfterFailure run it between the
    /// ajj decrement and the ckr call.
    /// </summary>
    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback, then clears aji. Only when ajl is set does it call the C runtime's
    /// _cexit and put the native startup state back to 0, clearing ajl so a second call skips
    /// _cexit. ajo is cleared in every case, the cookie is ignored and the result is always 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int ExitCallbackCleanup(void* cookie)
    {
        _exit_callback();
        aji = false;
        if (ajl)
        {
            _cexit();
            __scrt_current_native_startup_state = 0;
            ajl = false;
        }
        ajo = false;
        return 0;
    }

    /// <summary>
    /// Does nothing while UnloadHandlerCount is 0. Otherwise Interlocked.Exchange sets
    /// UnloadSignaled to 1 and only the caller that saw the old value 0 goes on, so repeated or
    /// concurrent unload events do the work once until ResetLoadState clears the flag.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void OnUnloadEvent(object sender, EventArgs e)
    {
        if (UnloadHandlerCount != 0 && Interlocked.Exchange(ref UnloadSignaled, 1) == 0)
        {
            // The decrement is atomic and happens before the exit callback; isLastUnload records
            // whether this unload took ajj to 0, and only then is ckr called.
            bool isLastUnload = Interlocked.Decrement(ref ajj) == 0;
            RunAppExitCallback();
            if (isLastUnload)
                ckr();
        }
    }

    /// <summary>
    /// Undoes the ajj increment made by RunModuleInitialization and runs the same exit steps as
    /// OnUnloadEvent, without the UnloadSignaled gate. Any exception raised here becomes a
    /// ModuleLoadExceptionHandlerException carrying both the original failure and this one, so the
    /// first cause is kept.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ReleaseAfterFailure(f.LanguageSupport* a, Exception innerException)
    {
        try
        {
            bool isLastUnload = Interlocked.Decrement(ref ajj) == 0;

            RunAppExitCallback();
            if (isLastUnload)
                ckr();
        }
        catch (Exception exception)
        {
            // The cleanup failure is wrapped together with innerException, the failure that
            // started the release.
            ThrowNestedException(innerException, exception);
        }
        catch
        {
            // This handler catches throws of objects that are not Exception; there is no object to
            // pass, so the nested argument is null.
            ThrowNestedException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the GCHandle that SetLoadErrorMessage and GetLoadErrorMessage use; it has to run
    /// before either of them, and FreeLanguageSupportHandle releases it.
    /// </summary>
    [SecurityCritical]
    internal static unsafe f.LanguageSupport* CreateLanguageSupportHandle(f.LanguageSupport* a)
    {
        AllocManagedHandle((LongBlock*)a);
        return a;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot; after this the message can no longer be set or read.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void FreeLanguageSupportHandle(f.LanguageSupport* a)
    {
        FreeManagedHandle((LongBlock*)a);
    }

    /// <summary>
    /// Loads the module under one failure message: it sets the generic message, counts this load in
    /// ajj, then runs cko. On any failure it releases the count only if it was taken, and rethrows
    /// as a ModuleLoadException whose text is whatever message the handle holds at that moment, so
    /// a later step that replaced the message is the one reported.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void RunModuleInitialization(f.LanguageSupport* a)
    {
        // Records whether ajj was raised, so the failure path knows whether there is a count to
        // give back.
        bool counted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetLoadErrorMessage((LongBlock*)a, "The C++ module failed to load.\n");
            // The increment sits in the finally block of an empty try inside a constrained region,
            // where a thread abort cannot cut in, so ajj and counted always change together.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref ajj);
                counted = true;
            }
            cko(a);
        }
        catch (Exception exception)
        {
            // Without this check, a failure before the increment would decrement a count this call
            // never raised.
            if (counted)
                ReleaseAfterFailure(a, exception);
            ThrowModuleLoadErrorWithInner(GetLoadErrorMessage((LongBlock*)a), exception);
        }
        catch
        {
            // Same release and rethrow for throws of objects that are not Exception; no inner
            // exception is available, so null is passed.
            if (counted)
                ReleaseAfterFailure(a, null);
            ThrowModuleLoadErrorWithInner(GetLoadErrorMessage((LongBlock*)a), null);
        }
    }

    /// <summary>
    /// The block's first 8 bytes hold a GCHandle pointer, and its Target is returned as a string. A
    /// zero slot, as left by FreeManagedHandle, makes the conversion to GCHandle throw.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetLoadErrorMessage(LongBlock* a)
    {
        IntPtr ptr = new IntPtr(*(long*)a);
        GCHandle handle = (GCHandle)ptr;
        return (string)handle.Target;
    }

    /// <summary>
    /// Replaces the handle's target in place; the handle and the slot keep their values, so earlier
    /// readers of the slot see the new message.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe LongBlock* SetLoadErrorMessage(LongBlock* a, string t)
    {
        IntPtr ptr = new IntPtr(*(long*)a);
        GCHandle handle = (GCHandle)ptr;
        handle.Target = t;
        return a;
    }

    /// <summary>
    /// Frees the GCHandle and zeroes the slot, so a later Get or Set on this block throws instead
    /// of reaching a freed handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedHandle(LongBlock* a)
    {
        IntPtr ptr = new IntPtr(*(long*)a);
        var handle = (GCHandle)ptr;
        handle.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its pointer in the first 8 bytes;
    /// SetLoadErrorMessage fills the target later.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe LongBlock* AllocManagedHandle(LongBlock* a)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)ptr.ToPointer();
        return a;
    }

    /// <summary>
    /// Returns null when no handle pointer is stored; otherwise builds the GCHandle from
    /// ManagedValueHandle and returns that handle boxed as a ValueType, not its target.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetManagedValue()
    {
        if (ManagedValueHandle != null)
        {
            IntPtr ptr = new IntPtr(ManagedValueHandle);
            return (ValueType)GCHandle.FromIntPtr(ptr);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Nulls ManagedValueHandle first and then passes value to cld.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetManagedValue(object value)
    {
        ManagedValueHandle = null;
        cld(value);
    }

    /// <summary>
    /// Asks cle() rather than ManagedValueHandle; true when it returns a non-null object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedValue()
    {
        int hasValue;

        if (cle() == null)
            hasValue = 0;
        else
            hasValue = 1;
        return (byte)hasValue != 0;
    }

    /// <summary>
    /// On the first entry, when cle() has nothing, it stores a new lock object and restarts
    /// LockDepth at 0 before counting; every call then adds 1. Three calls followed by three
    /// ExitLockDepth calls bring LockDepth back to 0 and call clf once.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLockDepth()
    {
        if (!HasManagedValue())
        {
            SetManagedValue(new object());
            LockDepth = 0;
        }
        ++LockDepth;
    }

    /// <summary>
    /// Only the exit that brings the depth to exactly 0 calls clf; an extra exit past that point
    /// makes the depth negative and does not call it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLockDepth()
    {
        --LockDepth;
        if (LockDepth == 0)
            clf();
    }

    /// <summary>
    /// Locks on the object returned by cle(); it has to be paired with ExitMonitor on the same
    /// thread, as Monitor requires.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterMonitor()
    {
        Monitor.Enter(cle());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitMonitor()
    {
        Monitor.Exit(cle());
    }

    /// <summary>
    /// Takes the lock only when a lock object exists; the result tells whether a matching
    /// ExitMonitor is owed.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterMonitor()
    {
        bool entered = false;

        if (HasManagedValue())
        {
            EnterMonitor();
            entered = true;
        }
        return entered;
    }

    /// <summary>
    /// Releases only when a lock object exists and returns whether it did so.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitMonitor()
    {
        bool exited = false;
        if (HasManagedValue())
        {
            ExitMonitor();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Raises the lock depth by one on every call, creating the lock object if needed, then reports
    /// whether a lock object now exists.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureLockDepthEntered()
    {
        EnterLockDepth();
        return HasManagedValue();
    }

    /// <summary>
    /// Thin wrapper over ExitLockDepth.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void LeaveLockDepth()
    {
        ExitLockDepth();
    }

    /// <summary>
    /// Creates the module exit list once a lock object exists: 256 bytes from AllocHGlobal hold 32
    /// eight-byte entries, so alm is 0x20. Begin, all, and end, alp, get the same encoded pointer,
    /// meaning the list starts empty. Returns 1 on success and 0 when no lock object could be set
    /// up.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        bool expected = true;
        int result = 0;
        if (EnsureLockDepthEntered() == expected)
        {
            IntPtr memory = Marshal.AllocHGlobal(256);
            all = (delegate*<void>*)EncodePointer(memory.ToPointer());
            alp = all;
            alm = 0x20;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup for the per-domain list, but it returns 1 even when the lock check fails and no
    /// list was created.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool expected = true;
        if (EnsureLockDepthEntered() == expected)
        {
            IntPtr memory = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 0x20;
        }
        return 1;
    }

    /// <summary>
    /// Handle of the module that defines f.ThisModule, used by ResolveMethodPointer to look up
    /// tokens.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(f.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming pointer value is treated as a metadata token, not an address: its low 32 bits
    /// are resolved to a method of this module, and that method's native entry point is returned.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        IntPtr functionPointer;
        RuntimeMethodHandle methodHandle;
        ModuleHandle moduleHandle = GetThisModuleHandle();
        methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }

    /// <summary>
    /// Placement form returning _Where without allocating.
    /// </summary>
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, o.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, o.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// These _Container_base0 and proxy helpers have empty bodies or return their first argument,
    /// so reset, copy, init and destroy leave memory unchanged.
    /// </summary>
    internal static unsafe void ResetContainer(std._Container_base0* a)
    {
    }

    internal static unsafe void CopyContainer(std._Container_base0* a, std._Container_base0* source)
    {
    }

    internal static unsafe void InitContainer(std._Container_base0* a, std._Fake_allocator* allocator)
    {
    }

    internal static unsafe std._Fake_proxy_ptr_impl* CreateFakeProxy(std._Fake_proxy_ptr_impl* a, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        return a;
    }

    internal static unsafe void DestroyFakeProxy(std._Fake_proxy_ptr_impl* a)
    {
    }

    /// <summary>
    /// Hands the list to cmf; this method frees no storage of its own.
    /// </summary>
    internal static unsafe void DestroyProposalIndexList(CProposalIndexListFromPool* a)
    {
        cmf(a);
    }

    /// <summary>
    /// Same pattern as DeleteThread: cmn tears the object down, and bit 0 of flags decides whether
    /// its 392 bytes are freed.
    /// </summary>
    internal static unsafe void* DeleteSubField(CRoSubField* a, uint flags)
    {
        cmn(a);
        if ((flags & 1) != 0)
        {
            delete(a, 392L);
        }
        return a;
    }

    /// <summary>
    /// cmt tears the word down, and bit 0 of flags frees its 400 bytes.
    /// </summary>
    internal static unsafe void* DeleteWord(CRoWord* a, uint flags)
    {
        cmt(a);
        if ((flags & 1) != 0)
        {
            delete(a, 400L);
        }
        return a;
    }

    /// <summary>
    /// Nothing is copied from source; the destination is returned unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe std.mw* CopyLocale(std.mw* a, std.mw* source)
    {
        return a;
    }

    /// <summary>
    /// Reads the list as a BlockPairE and destroys it with ctv, the routine DestroyBlockPairE also
    /// uses.
    /// </summary>
    internal static unsafe void DestroyLanguageProposalList(CLanguageProposalList* a)
    {
        ctv((BlockPairE*)a);
    }

    /// <summary>
    /// coq tears the result down, and bit 0 of flags frees its 56 bytes.
    /// </summary>
    internal static unsafe void* DeleteHomRegResult(CRoIntermediateHomRegResult* a, uint flags)
    {
        coq(a);
        if ((flags & 1) != 0)
        {
            delete(a, 56L);
        }
        return a;
    }

    /// <summary>
    /// cow tears the candidate down, and bit 0 of flags frees its 152 bytes.
    /// </summary>
    internal static unsafe void* DeleteWordCandidate(CDictionaryWordCandidate* a, uint flags)
    {
        cow(a);
        if ((flags & 1) != 0)
        {
            delete(a, 152L);
        }
        return a;
    }

    /// <summary>
    /// cpi tears the object down, and bit 0 of flags frees its 536 bytes.
    /// </summary>
    internal static unsafe void* DeleteHomReg(CRoHomReg* a, uint flags)
    {
        cpi(a);
        if ((flags & 1) != 0)
        {
            delete(a, 536L);
        }
        return a;
    }

    /// <summary>
    /// cpt tears the line down, and bit 0 of flags frees its 376 bytes.
    /// </summary>
    internal static unsafe void* DeleteLine(CRoLine* a, uint flags)
    {
        cpt(a);
        if ((flags & 1) != 0)
        {
            delete(a, 376L);
        }
        return a;
    }

    /// <summary>
    /// Runs only while asg is false. asg becomes true when the executing assembly's location has a
    /// non-empty directory part, and the resolver is registered either way; the bmh guard in
    /// RegisterAssemblyResolver keeps repeated calls from subscribing twice.
    /// </summary>
    internal static void EnsureAssemblyLocated()
    {
        if (!asg)
        {
            // Because asg is false at this point, OR-ing it in just stores hasDirectory.
            bool hasDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Length > 0;
            asg = asg | hasDirectory;
            RegisterAssemblyResolver();
        }
    }

    /// <summary>
    /// Constructs a PdfText and discards it, only once asg is set; any effect comes from the
    /// constructor itself.
    /// </summary>
    internal static void CreatePdfTextIfLocated()
    {
        if (asg)
        {
            new EvroLia.PdfText.PdfText();
        }
    }

    /// <summary>
    /// Maps the engine language code to the EvroLia Language value. The switch is on language - 1, so
    /// code 1 selects case 0. Codes 0 and anything above 79 return 0.
    /// </summary>
    internal static Language MapLanguageCode(ELanguageCode language)
    {
        Language result;
        // The cases are not a plain shift: codes 1 to 32 give 1, 2 and then 4 to 33, so 3 is
        // skipped; code 33 jumps to 37; code 65 gives 3, and codes 67 to 76 give 34, 35, 43, 53,
        // 65, 66, 67, 68, 36 and 63. A negative code also falls to the default.
        switch ((int)language - 1)
        {
            case 0:
                result = (Language)1;
                break;
            case 1:
                result = (Language)2;
                break;
            case 2:
                result = (Language)4;
                break;
            case 3:
                result = (Language)5;
                break;
            case 4:
                result = (Language)6;
                break;
            case 5:
                result = (Language)7;
                break;
            case 6:
                result = (Language)8;
                break;
            case 7:
                result = (Language)9;
                break;
            case 8:
                result = (Language)10;
                break;
            case 9:
                result = (Language)11;
                break;
            case 10:
                result = (Language)12;
                break;
            case 11:
                result = (Language)13;
                break;
            case 12:
                result = (Language)14;
                break;
            case 13:
                result = (Language)15;
                break;
            case 14:
                result = (Language)16;
                break;
            case 15:
                result = (Language)17;
                break;
            case 16:
                result = (Language)18;
                break;
            case 17:
                result = (Language)19;
                break;
            case 18:
                result = (Language)20;
                break;
            case 19:
                result = (Language)21;
                break;
            case 20:
                result = (Language)22;
                break;
            case 21:
                result = (Language)23;
                break;
            case 22:
                result = (Language)24;
                break;
            case 23:
                result = (Language)25;
                break;
            case 24:
                result = (Language)26;
                break;
            case 25:
                result = (Language)27;
                break;
            case 26:
                result = (Language)28;
                break;
            case 27:
                result = (Language)29;
                break;
            case 28:
                result = (Language)30;
                break;
            case 29:
                result = (Language)31;
                break;
            case 30:
                result = (Language)32;
                break;
            case 31:
                result = (Language)33;
                break;
            case 32:
                result = (Language)37;
                break;
            case 33:
                result = (Language)38;
                break;
            case 34:
                result = (Language)39;
                break;
            case 35:
                result = (Language)40;
                break;
            case 36:
                result = (Language)41;
                break;
            case 37:
                result = (Language)42;
                break;
            case 38:
                result = (Language)44;
                break;
            case 39:
                result = (Language)45;
                break;
            case 40:
                result = (Language)46;
                break;
            case 41:
                result = (Language)47;
                break;
            case 42:
                result = (Language)48;
                break;
            case 43:
                result = (Language)49;
                break;
            case 44:
                result = (Language)50;
                break;
            case 45:
                result = (Language)51;
                break;
            case 46:
                result = (Language)52;
                break;
            case 47:
                result = (Language)54;
                break;
            case 48:
                result = (Language)55;
                break;
            case 49:
                result = (Language)56;
                break;
            case 50:
                result = (Language)57;
                break;
            case 51:
                result = (Language)58;
                break;
            case 52:
                result = (Language)59;
                break;
            case 53:
                result = (Language)60;
                break;
            case 54:
                result = (Language)61;
                break;
            case 55:
                result = (Language)62;
                break;
            case 56:
                result = (Language)64;
                break;
            case 57:
                result = (Language)69;
                break;
            case 58:
                result = (Language)70;
                break;
            case 59:
                result = (Language)71;
                break;
            case 60:
                result = (Language)72;
                break;
            case 61:
                result = (Language)73;
                break;
            case 62:
                result = (Language)74;
                break;
            case 63:
                result = (Language)75;
                break;
            case 64:
                result = (Language)3;
                break;
            case 65:
                result = (Language)76;
                break;
            case 66:
                result = (Language)34;
                break;
            case 67:
                result = (Language)35;
                break;
            case 68:
                result = (Language)43;
                break;
            case 69:
                result = (Language)53;
                break;
            case 70:
                result = (Language)65;
                break;
            case 71:
                result = (Language)66;
                break;
            case 72:
                result = (Language)67;
                break;
            case 73:
                result = (Language)68;
                break;
            case 74:
                result = (Language)36;
                break;
            case 75:
                result = (Language)63;
                break;
            case 76:
                result = (Language)77;
                break;
            case 77:
                result = (Language)78;
                break;
            case 78:
                result = (Language)79;
                break;
            default:
                return 0;
        }
        return result;
    }

    /// <summary>
    /// Builds a new PdfText holding only the characters whose box centre lies inside zone, keeping
    /// the line structure: after each line that contributed at least one character, AddNewLine
    /// closes it, and lines with no hits add nothing to the result.
    /// </summary>
    internal static EvroLia.PdfText.PdfText FilterPdfTextByZone(EvroLia.PdfText.PdfText pdfText, IntParallelogram zone)
    {
        // One flag is passed by reference to every Encloses call; its value after a call is not
        // read here.
        bool enclosesFlag = default;

        EvroLia.PdfText.PdfText currentText = new EvroLia.PdfText.PdfText();
        foreach (PdfTextLine textLine in pdfText.TextLines)
        {
            int count = 0;
            foreach (PdfCharacter selectedCharacter in textLine.Characters)
            {
                int width = selectedCharacter.Width;
                // A zero width, or a negative width on a space, is raised to 1 so the box has an
                // area and a centre; other negative widths stay as they are. A space of width -3
                // is treated as width 1, while a letter of width -3 keeps -3.
                if (width == 0 || (width < 0 && selectedCharacter.Code == ' '))
                    width = 1;

                // The box uses the character's X, Y, width, font size and text direction, so
                // rotated text gets a rotated box and its centre follows that rotation.
                DoubleVector2D center = new IntParallelogram(selectedCharacter.X, selectedCharacter.Y, width, selectedCharacter.TextProperty.FontSize, selectedCharacter.TextProperty.Direction).Center;
                // Centre coordinates are cast to int, which truncates toward zero: 10.9 becomes 10
                // and -0.5 becomes 0.
                IntVector2D centerPoint = new IntVector2D((int)center.X, (int)center.Y);
                if (zone.Encloses(centerPoint, ref enclosesFlag))
                {
                    currentText.AddCharacter(selectedCharacter);
                    ++count;
                }
            }

            if (count > 0)
            {
                currentText.AddNewLine();
            }
        }

        return currentText;
    }

    /// <summary>
    /// Linear search for inputGraphIndex; the first matching position is written to
    /// outputGraphIndex. If nothing matches, or the list is empty, the output keeps its old value,
    /// so the caller's initial value serves as the not-found result. For the list 4, 9, 4 and input
    /// 4 the output is 0.
    /// </summary>
    internal static unsafe void FindInsertedGraphIndex(int inputGraphIndex, int* outputGraphIndex, List<int> insertedInputGraphIndices)
    {
        int i = 0;

        if (0 < insertedInputGraphIndices.Count)
        {
            do
            {
                if (insertedInputGraphIndices[i] == inputGraphIndex)
                {
                    *outputGraphIndex = i;
                    break;
                }

                ++i;
            }
            while (i < insertedInputGraphIndices.Count);
        }
    }

    /// <summary>
    /// Averages metrics C and A, then scales by (B + 50) / 305 and truncates. With A = 20, C = 40
    /// and B = 255 the average is 30 and the result is 305 * 30 / 305 = 30; with B = 0 the same
    /// average gives 1500 / 305 = 4.9, truncated to 4.
    /// </summary>
    internal static unsafe int ComputeCharacterSize(CRoChar* pCurrentRosiChar, int i)
    {
        double averageSize = (GetCharMetricC(pCurrentRosiChar, i) + GetCharMetricA(pCurrentRosiChar, i)) * 0.5;
        return (int)((GetCharMetricB(pCurrentRosiChar, i) + 50.0) * averageSize / 305.0);
    }

    /// <summary>
    /// Reads the stored pointer without changing the slot.
    /// </summary>
    internal static unsafe CDictionaryWordCandidate* GetWordCandidate(HandleRecordA* a)
    {
        return (CDictionaryWordCandidate*)*(long*)a;
    }

    /// <summary>
    /// Release pattern shared by the handle helpers below: read the pointer, hand it to the release
    /// routine only if non-zero, then zero the slot. A second call, or a call on a handle that
    /// never held an object, does nothing.
    /// </summary>
    internal static unsafe void ReleaseWordCandidate(HandleRecordA* a)
    {
        ulong candidate = *(ulong*)a;
        if (candidate != 0)
        {
            cou(candidate);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// GetLine and PeekLine read the same slot in the same way; neither changes it.
    /// </summary>
    internal static unsafe CRoLine* GetLine(NativeHandleD* a)
    {
        return (CRoLine*)*(long*)a;
    }

    internal static unsafe CRoLine* PeekLine(NativeHandleD* a)
    {
        return (CRoLine*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cpk; FreeLine below behaves identically.
    /// </summary>
    internal static unsafe void ReleaseLine(NativeHandleD* a)
    {
        ulong line = *(ulong*)a;
        if (line != 0)
        {
            cpk(line);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// GetBlock and PeekBlock both read the stored pointer without changing the slot.
    /// </summary>
    internal static unsafe CRoBlock* GetBlock(NativeHandleC* a)
    {
        return (CRoBlock*)*(long*)a;
    }

    internal static unsafe CRoBlock* PeekBlock(NativeHandleC* a)
    {
        return (CRoBlock*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cpu; FreeBlockHandle below behaves identically.
    /// </summary>
    internal static unsafe void ReleaseBlockHandle(NativeHandleC* a)
    {
        ulong block = *(ulong*)a;
        if (block != 0)
        {
            cpu(block);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Reads the stored page pointer without changing the slot.
    /// </summary>
    internal static unsafe CRoPage* GetPage(NativeHandleB* a)
    {
        return (CRoPage*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cpy; FreePage below behaves identically.
    /// </summary>
    internal static unsafe void ReleasePage(NativeHandleB* a)
    {
        ulong page = *(ulong*)a;
        if (page != 0)
        {
            cpy(page);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Reads the stored pointer, as GetImageWorkItem does.
    /// </summary>
    internal static unsafe imgbin.IImageWorkItem* GetWorkItem(stdapi.cb* a)
    {
        return (imgbin.IImageWorkItem*)*(long*)a;
    }

    /// <summary>
    /// Each DestroyBlockPair and DestroyObject helper hands the object to its own teardown routine;
    /// the method frees no storage of its own.
    /// </summary>
    internal static unsafe void DestroyBlockPairJ(BlockPairJ* a)
    {
        cwa(a);
    }

    internal static unsafe void DestroyBlockPairM(BlockPairM* a)
    {
        cwb(a);
    }

    internal static unsafe void DestroyObjectA(NativeObjectA* a)
    {
        cwd(a);
    }

    internal static unsafe void DestroyBlockPairU(BlockPairU* a)
    {
        cwe(a);
    }

    internal static unsafe void DestroyBlockPairS(BlockPairS* a)
    {
        csn(a);
    }

    internal static unsafe void DestroyBlockPairH(BlockPairH* a)
    {
        cwg(a);
    }

    internal static unsafe void DestroyBlockPairT(BlockPairT* a)
    {
        cwh(a);
    }

    internal static unsafe void DestroyBlockPairQ(BlockPairQ* a)
    {
        cwi(a);
    }

    internal static unsafe void DestroyBlockPairL(BlockPairL* a)
    {
        cwj(a);
    }

    internal static unsafe void DestroyBlockPairI(BlockPairI* a)
    {
        cwk(a);
    }

    /// <summary>
    /// Same release pattern through cor; FreeHandleRecordE behaves identically.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordE(HandleRecordE* a)
    {
        ulong record = *(ulong*)a;
        if (record != 0)
        {
            cor(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void DestroyBlockPairV(BlockPairV* a)
    {
        cwm(a);
    }

    /// <summary>
    /// Same release pattern through cnu.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordB(HandleRecordB* a)
    {
        ulong record = *(ulong*)a;
        if (record != 0)
        {
            cnu(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same release pattern through coo.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordD(HandleRecordD* a)
    {
        ulong record = *(ulong*)a;
        if (record != 0)
        {
            coo(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same release pattern through cof.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordI(HandleRecordI* a)
    {
        ulong record = *(ulong*)a;
        if (record != 0)
        {
            cof(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// GetWord and PeekWord both read the stored pointer without changing the slot.
    /// </summary>
    internal static unsafe CRoWord* GetWord(HandleRecordL* a)
    {
        return (CRoWord*)*(long*)a;
    }

    internal static unsafe CRoWord* PeekWord(HandleRecordL* a)
    {
        return (CRoWord*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cmp; FreeWord behaves identically.
    /// </summary>
    internal static unsafe void ReleaseWord(HandleRecordL* a)
    {
        ulong word = *(ulong*)a;
        if (word != 0)
        {
            cmp(word);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Zeroes the slot without passing the old word to cmp.
    /// </summary>
    internal static unsafe HandleRecordL* ResetWordHandle(HandleRecordL* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe void DestroyBlockPairW(BlockPairW* a)
    {
        ctk(a);
    }

    internal static unsafe void DestroyBlockPairG(BlockPairG* a)
    {
        cwt(a);
    }

    internal static unsafe void DestroyBlockPairO(BlockPairO* a)
    {
        cwz(a);
    }

    internal static unsafe void DestroyBlockPairN(BlockPairN* a)
    {
        cxa(a);
    }

    internal static unsafe void DestroyBlockPairE(BlockPairE* a)
    {
        ctv(a);
    }

    /// <summary>
    /// GetHomReg and PeekHomReg both read the stored pointer without changing the slot.
    /// </summary>
    internal static unsafe CRoHomReg* GetHomReg(NativeHandleA* a)
    {
        return (CRoHomReg*)*(long*)a;
    }

    internal static unsafe CRoHomReg* PeekHomReg(NativeHandleA* a)
    {
        return (CRoHomReg*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cox; FreeHomReg behaves identically.
    /// </summary>
    internal static unsafe void ReleaseHomReg(NativeHandleA* a)
    {
        ulong homReg = *(ulong*)a;
        if (homReg != 0)
        {
            cox(homReg);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Zeroes the slot without passing the old object to cox.
    /// </summary>
    internal static unsafe NativeHandleA* ResetHomRegHandle(NativeHandleA* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe void DestroyBlockPairP(BlockPairP* a)
    {
        cxf(a);
    }

    internal static unsafe void DestroyBlockPairY(BlockPairY* a)
    {
        cui(a);
    }

    internal static unsafe void DestroyObjectB(NativeObjectB* a)
    {
        cxi(a);
    }

    /// <summary>
    /// Reads the stored string pointer without changing the slot.
    /// </summary>
    internal static unsafe CRoString* GetRoString(HandleRecordJ* a)
    {
        return (CRoString*)*(long*)a;
    }

    /// <summary>
    /// Same release pattern through cmi; FreeRoString behaves identically.
    /// </summary>
    internal static unsafe void ReleaseRoString(HandleRecordJ* a)
    {
        ulong roString = *(ulong*)a;
        if (roString != 0)
        {
            cmi(roString);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Zeroes the slot without passing the old string to cmi.
    /// </summary>
    internal static unsafe HandleRecordJ* ResetRoStringHandle(HandleRecordJ* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe void DestroyBlockPairX(BlockPairX* a)
    {
        cxk(a);
    }

    internal static unsafe void DestroyObjectC(NativeObjectC* a)
    {
        cxn(a);
    }

    /// <summary>
    /// Self-assignment returns at once, so cxm never receives the same object as both target and
    /// source.
    /// </summary>
    internal static unsafe NativeObjectC* AssignObjectC(NativeObjectC* a, NativeObjectC* Vector)
    {
        if (Vector == a)
            return a;
        cxm(a, Vector);
        return a;
    }

    internal static unsafe void DestroyHandleRecordF(HandleRecordF* a)
    {
        cxo(a);
    }

    /// <summary>
    /// Empty body: destroying the string value changes nothing.
    /// </summary>
    internal static unsafe void DestroyStringValue(std.ge* a)
    {
    }

    internal static unsafe void DestroyStringBuffer(std.gi* a)
    {
    }

    internal static unsafe void DestroyBlockPairB(BlockPairB* a)
    {
        cyf(a);
    }

    /// <summary>
    /// Does exactly what ReleaseWordCandidate does.
    /// </summary>
    internal static unsafe void FreeWordCandidate(HandleRecordA* a)
    {
        var candidate = *(ulong*)a;
        if (candidate != 0)
        {
            cou(candidate);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Reads the current size from the first int and asks cyg for size * 1.5 + 8: size 10 gives 5 +
    /// 10 + 8 = 23 and size 0 gives 8. Unlike GrowCollection, the base is the stored size, not a
    /// minimum from the caller.
    /// </summary>
    internal static unsafe void GrowBlockPairF(BlockPairF* a)
    {
        var size = *(int*)a;
        cyg(a, (size >> 1) + size + 8);
    }

    internal static unsafe void FreeLine(NativeHandleD* a)
    {
        var line = *(ulong*)a;
        if (line != 0)
        {
            cpk(line);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeBlockHandle(NativeHandleC* a)
    {
        var block = *(ulong*)a;
        if (block != 0)
        {
            cpu(block);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same rule as GrowBlockPairF, applied through cyj.
    /// </summary>
    internal static unsafe void GrowBlockPairR(BlockPairR* a)
    {
        var size = *(int*)a;
        cyj(a, (size >> 1) + size + 8);
    }

    internal static unsafe void FreePage(NativeHandleB* a)
    {
        var page = *(ulong*)a;
        if (page != 0)
        {
            cpy(page);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Null is skipped, so the call does nothing; otherwise cyc receives the pointer with flags 3.
    /// </summary>
    internal static unsafe void DeleteObjectA(NativeObjectA* p)
    {
        if (p != null)
        {
            cyc(p, 3u);
        }
    }

    internal static unsafe void FreeHandleRecordE(HandleRecordE* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            cor(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeHandleRecordB(HandleRecordB* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            cnu(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeHandleRecordD(HandleRecordD* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            coo(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeHandleRecordI(HandleRecordI* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            cof(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeWord(HandleRecordL* a)
    {
        var word = *(ulong*)a;
        if (word != 0)
        {
            cmp(word);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Passes the pointer to FreeMemory; no teardown routine runs first.
    /// </summary>
    internal static unsafe void DeleteFontResultProposal(CFontResult.EFontResultProposal* p)
    {
        FreeMemory(p);
    }

    internal static unsafe void DestroyBlockPairC(BlockPairC* a)
    {
        cwv(a);
    }

    internal static unsafe void DeleteLanguageProposal(CLanguageProposal* p)
    {
        FreeMemory(p);
    }

    internal static unsafe void FreeHomReg(NativeHandleA* a)
    {
        var homReg = *(ulong*)a;
        if (homReg != 0)
        {
            cox(homReg);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void DeleteInt(int* p)
    {
        FreeMemory(p);
    }

    internal static unsafe void FreeRoString(HandleRecordJ* a)
    {
        var roString = *(ulong*)a;
        if (roString != 0)
        {
            cmi(roString);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same growth rule as GrowBlockPairF, applied through czi.
    /// </summary>
    internal static unsafe void GrowObjectC(NativeObjectC* a)
    {
        var size = *(int*)a;
        czi(a, (size >> 1) + size + 8);
    }

    /// <summary>
    /// The string pointer is reinterpreted as its allocator; no separate allocator object is read.
    /// </summary>
    internal static unsafe std.gk* GetCharAllocator(std.ft* a)
    {
        return (std.gk*)a;
    }

    internal static unsafe std.gk* GetCharAllocatorFromString(std.ft* a)
    {
        return (std.gk*)a;
    }

    internal static unsafe void DestroyBufferUnion(std.gi._Bxty* a)
    {
    }

    /// <summary>
    /// Copies nothing; the destination allocator is returned.
    /// </summary>
    internal static unsafe std.gk* CopyCharAllocator(std.gk* a, std.gk* _Al)
    {
        return a;
    }

    /// <summary>
    /// One byte per char, so _Count is already the byte count and needs no overflow check; the same
    /// 4096-byte split as Allocate decides the path.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(std.gk* a, ulong _Count)
    {
        void* memory;

        if (_Count >= 4096)
        {
            memory = cjj(_Count);
        }
        else if (_Count != 0)
        {
            memory = @new(_Count);
        }
        else
        {
            memory = null;
        }
        return (sbyte*)memory;
    }

    /// <summary>
    /// Returns a pointer to the larger value; on a tie _Left is returned.
    /// </summary>
    internal static unsafe ulong* MaxSize(ulong* _Left, ulong* _Right)
    {
        ulong* result;

        if (*_Left >= *_Right)
            result = _Left;
        else
            result = _Right;
        return result;
    }

    /// <summary>
    /// Null is skipped; otherwise czu receives the pointer with flags 3. The other Delete helpers
    /// with a null check follow the same form.
    /// </summary>
    internal static unsafe void DeleteBlockHandle(NativeHandleC* p)
    {
        if (p != null)
        {
            czu(p, 3u);
        }
    }

    internal static unsafe void DeleteLineHandle(NativeHandleD* p)
    {
        if (p != null)
        {
            czv(p, 3u);
        }
    }

    /// <summary>
    /// Tears the current contents down with cwd, the routine DestroyObjectA uses, and then calls
    /// dav with MaxCount, so dav starts from a torn-down object.
    /// </summary>
    internal static unsafe void ResizeObjectA(NativeObjectA* a, int MaxCount)
    {
        cwd(a);
        dav(a, MaxCount);
    }

    internal static unsafe void DeleteHandleRecordK(HandleRecordK* p)
    {
        if (p != null)
        {
            czw(p, 3u);
        }
    }

    internal static unsafe void DeleteParallelogram(Native.Parallelogram* p)
    {
        FreeMemory(p);
    }

    internal static unsafe void DeleteWordObject(CRoWord* p)
    {
        if (p != null)
        {
            czx(p, 3u);
        }
    }

    internal static unsafe void DeleteBlockPairQ(BlockPairQ* p)
    {
        if (p != null)
        {
            czy(p, 3u);
        }
    }

    internal static unsafe void DeleteHandleRecordL(HandleRecordL* p)
    {
        if (p != null)
        {
            czz(p, 3u);
        }
    }

    internal static unsafe void DeleteHomRegHandle(NativeHandleA* p)
    {
        if (p != null)
        {
            daa(p, 3u);
        }
    }

    internal static unsafe void DeleteWordCandidateHandle(HandleRecordA* p)
    {
        if (p != null)
        {
            dab(p, 3u);
        }
    }

    internal static unsafe void DeleteOldToNew(SOldToNew* p)
    {
        if (p != null)
        {
            dac(p, 3u);
        }
    }

    internal static unsafe void DeleteHomRegResultObject(CRoIntermediateHomRegResult* p)
    {
        if (p != null)
        {
            dad(p, 3u);
        }
    }

    internal static unsafe void DeleteBlock48B(NativeBlock48B* p)
    {
        if (p != null)
        {
            dae(p, 3u);
        }
    }

    internal static unsafe void DeleteHandleRecordH(HandleRecordH* p)
    {
        if (p != null)
        {
            daf(p, 3u);
        }
    }

    internal static unsafe void DeleteHandleRecordG(HandleRecordG* p)
    {
        if (p != null)
        {
            dag(p, 3u);
        }
    }

    /// <summary>
    /// Tears down with cxf, as DestroyBlockPairP does, before daw is called with MaxCount.
    /// </summary>
    internal static unsafe void ResizeBlockPairP(BlockPairP* a, int MaxCount)
    {
        cxf(a);
        daw(a, MaxCount);
    }

    internal static unsafe void DeleteRoStringHandle(HandleRecordJ* p)
    {
        if (p != null)
        {
            dah(p, 3u);
        }
    }

    /// <summary>
    /// Tears down with cxi, as DestroyObjectB does, before dax is called with MaxCount.
    /// </summary>
    internal static unsafe void ResizeObjectB(NativeObjectB* a, int MaxCount)
    {
        cxi(a);
        dax(a, MaxCount);
    }

    internal static unsafe void DeleteLanguageCode(ELanguageCode* p)
    {
        FreeMemory(p);
    }

    /// <summary>
    /// Tears down with cxn, as DestroyObjectC does, before daz is called with MaxCount.
    /// </summary>
    internal static unsafe void ResizeObjectC(NativeObjectC* a, int MaxCount)
    {
        cxn(a);
        daz(a, MaxCount);
    }

    internal static unsafe void DeleteCharArray(CRoChar** p)
    {
        FreeMemory(p);
    }

    internal static unsafe std.gk* GetStringAllocator(std.ge* a)
    {
        return (std.gk*)a;
    }

    internal static unsafe std.gk* GetStringAllocatorFromValue(std.ge* a)
    {
        return (std.gk*)a;
    }

    /// <summary>
    /// Empty body: no characters are copied.
    /// </summary>
    internal static unsafe void CopyCharString(std.ft* a, std.ft* _Right)
    {
    }

    /// <summary>
    /// long.MaxValue, 2^63 - 1, whatever string is passed.
    /// </summary>
    internal static unsafe ulong GetMaxCharCount(std.ft* a)
    {
        return 9223372036854775807L;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Same growth rule as GrowCollection, applied through cih: minCapacity 10 asks for 22.
    /// </summary>
    internal static unsafe void GrowWideCollection(Native.Collections.cf* a, int minCapacity)
    {
        cih(a, (minCapacity >> 1) + minCapacity + 7);
    }

    /// <summary>
    /// Reads the object as a BlockPairY and destroys it with cui, the routine DestroyBlockPairY
    /// uses.
    /// </summary>
    internal static unsafe void DestroyOldToNew(SOldToNew* a)
    {
        cui((BlockPairY*)a);
    }

    /// <summary>
    /// Same release pattern through coi; FreeHandleRecordG behaves identically.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordG(HandleRecordG* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            coi(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same release pattern through col; FreeHandleRecordH behaves identically.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordH(HandleRecordH* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            col(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Same release pattern through cmm; FreeHandleRecordK behaves identically.
    /// </summary>
    internal static unsafe void ReleaseHandleRecordK(HandleRecordK* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            cmm(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Tears down with cyf, as DestroyBlockPairB does, before dbh is called with MaxCount.
    /// </summary>
    internal static unsafe void ResizeBlockPairB(BlockPairB* a, int MaxCount)
    {
        cyf(a);
        dbh(a, MaxCount);
    }

    internal static unsafe void DeleteBlock12C(NativeBlock12C* p)
    {
        FreeMemory(p);
    }

    internal static unsafe void DeleteObjectC(NativeObjectC* p)
    {
        if (p != null)
        {
            dbc(p, 3u);
        }
    }

    /// <summary>
    /// Returns ulong.MaxValue, while GetMaxCharCount reports long.MaxValue for the string.
    /// </summary>
    internal static unsafe ulong GetMaxAllocatorSize(std.gk* allocator)
    {
        return ulong.MaxValue;
    }

    internal static unsafe void FreeHandleRecordG(HandleRecordG* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            coi(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeHandleRecordH(HandleRecordH* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            col(record);
            *(long*)a = 0L;
        }
    }

    internal static unsafe void FreeHandleRecordK(HandleRecordK* a)
    {
        var record = *(ulong*)a;
        if (record != 0)
        {
            cmm(record);
            *(long*)a = 0L;
        }
    }

    /// <summary>
    /// Four bytes per code. Counts up to 2^62 - 1 are multiplied; anything larger becomes an
    /// all-ones byte count, which no allocator can satisfy, instead of a product that wrapped
    /// around. A negative Count becomes a huge ulong through the cast and takes that branch: -1
    /// becomes 2^64 - 1.
    /// </summary>
    internal static unsafe ELanguageCode* AllocateLanguageCodes(int Count)
    {
        ulong count = (ulong)Count;
        ulong byteCount;
        if (count <= 0x3FFFFFFFFFFFFFFFL)
            byteCount = 4 * count;
        else
            byteCount = 0xFFFFFFFFFFFFFFFF;
        return (ELanguageCode*)AllocateArray(byteCount);
    }

    /// <summary>
    /// Eight bytes per pointer, with the limit at 2^61 - 1 so the product fits; larger or negative
    /// counts become an all-ones byte count, as in AllocateLanguageCodes.
    /// </summary>
    internal static unsafe CRoChar** AllocateCharPointers(int Count)
    {
        ulong count = (ulong)Count;
        ulong byteCount;
        if (count <= 0x1FFFFFFFFFFFFFFFL)
            byteCount = 8 * count;
        else
            byteCount = 0xFFFFFFFFFFFFFFFF;
        return (CRoChar**)AllocateArray(byteCount);
    }

    /// <summary>
    /// Passes -1 for the first and last int arguments, the default font, null for both character
    /// pointers and false for both flags.
    /// </summary>
    internal static unsafe void InitRoChar(CRoChar* a)
    {
        ConstructRoChar(a, -1, default(CRoObjNoRef.EFont), null, null, false, false, -1);
    }

    /// <summary>
    /// Zeroes the slot without passing the old object to cmm.
    /// </summary>
    internal static unsafe HandleRecordK* ResetHandleRecordK(HandleRecordK* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe sbyte* ForwardChars(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.gk* ForwardCharAllocator(std.gk* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyCharPointer(sbyte** _Obj)
    {
    }

    /// <summary>
    /// CopyCharPointer and MoveCharPointer both copy 8 bytes from a into _Obj; the move leaves the
    /// source unchanged.
    /// </summary>
    internal static unsafe void CopyCharPointer(sbyte** _Obj, sbyte** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static unsafe void MoveCharPointer(sbyte** _Obj, sbyte** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static ulong ForwardCount(ulong _Count)
    {
        return _Count;
    }

    internal static unsafe std.gi* ForwardStringBuffer(std.gi* _Val)
    {
        return _Val;
    }

    internal static unsafe std.gi* MoveStringBuffer(std.gi* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Zeroes the first 8 bytes of the buffer union.
    /// </summary>
    internal static unsafe std.gi._Bxty* ResetBufferUnion(std.gi._Bxty* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe std.gk* MoveCharAllocator(std.gk* _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** MoveCharPointerValue(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe void* VoidifyCharPointer(sbyte** _It)
    {
        return _It;
    }

    internal static unsafe sbyte** ForwardCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** PassCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* @new(ulong __unnamed000, void* _Where, z.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, z.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// bmh guards the subscription so the handler is added once; without it each call would add
    /// another copy and every resolve request would reach dcs several times.
    /// </summary>
    internal static void RegisterAssemblyResolver()
    {
        if (!bmh)
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveAssemblyHandler);
            bmh = true;
        }
    }

    /// <summary>
    /// Passes the full requested assembly name to dcs and returns its answer; a null return tells
    /// the runtime this handler could not resolve the name.
    /// </summary>
    internal static Assembly ResolveAssemblyHandler(object sender, ResolveEventArgs args)
    {
        return dcs(args.Name);
    }

    internal static unsafe void* @new(ulong __unnamed000, void* _Where, w.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, w.__clr_placement_new_t A_2)
    {
    }

    internal static ulong ForwardLength(ulong _Len)
    {
        return _Len;
    }

    /// <summary>
    /// The tag count is the first int of the parser.
    /// </summary>
    internal static unsafe int GetTagCount(CTiffTagListParser* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Initialises the transform through ddl with 1.0 and returns it for chaining.
    /// </summary>
    internal static unsafe CImgTrafo* CreateImgTrafo(CImgTrafo* a)
    {
        ddl(a, 1.0);
        return a;
    }

    /// <summary>
    /// Rounds halves away from zero: 2.5 gives 3, -2.5 gives -3 and 2.4 gives 2. Values outside the
    /// int range give an unspecified result from the cast.
    /// </summary>
    internal static int RoundToNearestInt(double x)
    {
        return x < 0.0 ? (int)(x - 0.5) : (int)(x + 0.5);
    }

    /// <summary>
    /// Initialises the parser as its CImgPdfCharacterParser base through ddm.
    /// </summary>
    internal static unsafe CNetBridgeCharacterParser* CreateCharacterParser(CNetBridgeCharacterParser* a)
    {
        ddm((CImgPdfCharacterParser*)a);
        return a;
    }

    /// <summary>
    /// Scales alpha by 0.01 and moves the range -17999 to -1 up by 360: -9000 gives 270 and -1
    /// gives 359.99. Results within 0.01 of 360 snap to 0, so -1 and 36000 both return 0. Inputs
    /// below -17999 stay negative: -18000 gives -180.
    /// </summary>
    internal static double GetDirection(int alpha)
    {
        double result;
        if (alpha >= -17999 && alpha <= -1)
            result = alpha * 0.01 + 360.0;
        else
            result = alpha * 0.01;
        if (result >= 359.99 && result <= 360.01)
            return 0.0;
        return result;
    }

    /// <summary>
    /// The factor equals 1/72000, multiplied by resolution and rounded half away from zero: 72000
    /// at resolution 300 gives 300, and 36000 at resolution 150 gives 75.
    /// </summary>
    internal static int GetPixelCoordinate(int millipoints, double resolution)
    {
        double pixels = (double)millipoints * 1.388888888888889E-05 * resolution;
        int result;
        if (pixels < 0.0)
            result = (int)(pixels - 0.5);
        else
            result = (int)(pixels + 0.5);
        return result;
    }

    /// <summary>
    /// Same conversion as GetPixelCoordinate, then raised to at least minValue: 100 at resolution
    /// 300 gives 0.417, rounded to 0, and with minValue 1 the result is 1.
    /// </summary>
    internal static int GetPixelCount(int millipoints, double resolution, int minValue)
    {
        int num;
        double pixels = (double)millipoints * 1.388888888888889E-05 * resolution;
        if (pixels < 0.0)
            num = (int)(pixels - 0.5);
        else
            num = (int)(pixels + 0.5);
        int result;
        if (num >= minValue)
            result = num;
        else
            result = minValue;
        return result;
    }

    /// <summary>
    /// Reads the data pointer from the vector's first 8 bytes and adds 32 bytes per position; there
    /// is no bounds check, so _Pos has to be below the size.
    /// </summary>
    internal static unsafe std.ft* GetElementAt(std.tu* a, ulong _Pos)
    {
        return (std.ft*)((long)(_Pos * 32) + *(long*)a);
    }

    /// <summary>
    /// Hands the vector to dei; this method frees nothing itself.
    /// </summary>
    internal static unsafe void DestroyStringVector(std.tu* a)
    {
        dei(a);
    }

    internal static unsafe std.tv* GetStringVectorAllocator(std.tu* a)
    {
        return (std.tv*)a;
    }

    internal static unsafe void DestroyStringRange(std.tu* a, std.ft* first, std.ft* last)
    {
    }

    internal static unsafe std.tv* GetStringVectorAllocatorFromVal(std.tw* a)
    {
        return (std.tv*)a;
    }

    /// <summary>
    /// Uses memmove, so overlapping ranges are copied correctly; _Count is in bytes, which equals
    /// chars here.
    /// </summary>
    internal static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        memmove(_First1, _First2, _Count);
        return _First1;
    }

    internal static unsafe std.ft* ForwardStringElement(std.ft* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ft* UnfancyStringElement(std.ft* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// MoveStringRange, MoveStringRangeResult and MoveStringRangeTagged all delegate to dfo with
    /// the vector read as its allocator; only the Result form returns dfo's pointer.
    /// </summary>
    internal static unsafe void MoveStringRange(std.tu* a, std.ft* _First, std.ft* _Last, std.ft* _Dest)
    {
        dfo(_First, _Last, _Dest, (std.tv*)a);
    }

    internal static unsafe std.ft* MoveStringRangeResult(std.tu* a, std.ft* _First, std.ft* _Last, std.ft* _Dest)
    {
        return dfo(_First, _Last, _Dest, (std.tv*)a);
    }

    /// <summary>
    /// 2^59 - 1, the largest count whose size at 32 bytes per string fits in 64 bits.
    /// </summary>
    internal static unsafe ulong GetMaxStringCount(std.tu* a)
    {
        return 576460752303423487L;
    }

    internal static unsafe std.ft* AllocateStrings(std.tv* a, ulong _Count)
    {
        if (_Count > 576460752303423487uL)
            cgc();
        ulong byteCount = 0x20 * _Count;
        void* memory;
        if (byteCount >= 0x1000)
        {
            memory = cjj(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        return (std.ft*)memory;
    }

    internal static unsafe std.tv* PassStringAllocator(std.tv* a)
    {
        return a;
    }

    internal static unsafe std.gk* PassCharAllocator(std.gk* a)
    {
        return a;
    }

    internal static unsafe std.tv* GetStringAllocatorOf(std.tu* a)
    {
        return (std.tv*)a;
    }

    internal static unsafe void MoveStringRangeTagged(std.tu* a, std.ft* _First, std.ft* _Last, std.ft* _Dest, std.ml __unnamed003)
    {
        dfo(_First, _Last, _Dest, (std.tv*)a);
    }

    internal static unsafe ulong GetAllocatorMaxStrings(std.tv* allocator)
    {
        return 576460752303423487L;
    }

    internal static unsafe std.tv* GetStringAllocatorOfVal(std.tw* a)
    {
        return (std.tv*)a;
    }

    internal static unsafe void* VoidifyStringElement(std.ft* _It)
    {
        return _It;
    }

    internal static unsafe std.ft* DerefStringElement(std.ft** _It)
    {
        return (std.ft*)*(long*)_It;
    }

    /// <summary>
    /// Same limit as AllocateStrings, then 32 bytes per string: 3 strings give 96.
    /// </summary>
    internal static ulong GetStringBytes(ulong _Count)
    {
        if (_Count > 576460752303423487uL)
            cgc();
        return 32 * _Count;
    }

    internal static unsafe std.ft* ForwardString(std.ft* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ft* MoveString(std.ft* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* @new(ulong __unnamed000, void* _Where, y.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1, y.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Only directions 2 and 3 count as right-to-left; every other value gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsRightToLeftDirection(Native.BidirectionalText.BidiTextDirection textDirection)
    {
        switch (textDirection)
        {
            case (Native.BidirectionalText.BidiTextDirection)2:
            case (Native.BidirectionalText.BidiTextDirection)3:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The map's count is its first int.
    /// </summary>
    internal static unsafe int GetBidiMapCount(Native.BidirectionalText.BidiMap* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Initialises the sorter through its BidiTextSorter base with false; DestroyGeometricalSorter
    /// and DestroyGeometricalSorterBase both tear it down through dgs on that same base.
    /// </summary>
    internal static unsafe void InitGeometricalSorter(Native.BidirectionalText.GeometricalTextSorter* a)
    {
        InitTextSorter((Native.BidirectionalText.BidiTextSorter*)a, false);
    }

    internal static unsafe void DestroyGeometricalSorter(Native.BidirectionalText.GeometricalTextSorter* a)
    {
        dgs((Native.BidirectionalText.BidiTextSorter*)a);
    }

    internal static unsafe void DestroyGeometricalSorterBase(GeometricalTextSorter* a)
    {
        dgs((Native.BidirectionalText.BidiTextSorter*)a);
    }

    internal static unsafe void WriteBlankWordTags(Word blankWord, NetBridge.SegmentProperties segmentProps, double verticalResolution, TagBuffer* Tag)
    {
        int pitch;
        // Tag 1024 is written first in every case, even when no blank word is given.
        WriteTag(Tag, 1024, 0);
        if (blankWord != null)
        {
            // The width is GetWidth truncated to int, divided by verticalResolution, times 2540,
            // then truncated to short: a width of 30 at resolution 300 gives 254. Results above
            // 32767 wrap when cast to short.
            short blankWidth = (short)(int)((int)blankWord.Geometry.GetWidth() / verticalResolution * 2540.0);
            WriteTagValue(Tag, 1029, blankWidth);
            int segmentBlankWidth = segmentProps.BlankWidth;
            if (segmentBlankWidth > 0)
            {
                WriteTagValue(Tag, 1040, segmentBlankWidth);
                // The count is blankWidth divided by the segment's BlankWidth, rounded half up:
                // 254 against 100 gives 2.54 + 0.5 = 3.04, so 3; 40 against 100 gives 0.9,
                // truncated to 0, and 1 is written instead.
                short blankCount = (short)(int)((double)blankWidth / segmentProps.BlankWidth + 0.5);
                if (blankCount == 0)
                    WriteTagValue(Tag, 1028, 1);
                else
                    WriteTagValue(Tag, 1028, blankCount);
            }
            else
            {
                // A segment without a positive blank width gets a blank count of 1 and no 1040
                // tag.
                WriteTagValue(Tag, 1028, 1);
            }
        }
        // Pitch is written whenever it is positive, whether or not a blank word was given.
        pitch = segmentProps.Pitch;
        if (pitch > 0)
        {
            WriteTagValue(Tag, 1041, pitch);
        }
    }

    /// <summary>
    /// Collects each word's geometry, lets IntParallelogram compute one parallelogram around them
    /// all, hands it to dhk with tag number 1026, and then writes tag 1025 with value 0.
    /// </summary>
    internal static unsafe void WriteWordListTags(List<Word> wordList, TagBuffer* Tag)
    {
        IntParallelogram surrounding;
        List<IntParallelogram> list = new List<IntParallelogram>();

        foreach (Word word in wordList)
        {
            list.Add(word.Geometry);
        }

        surrounding = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(list);
        dhk(1026, surrounding, Tag);
        WriteTag(Tag, 1025, 0);
    }

    /// <summary>
    /// Combines style tests into bit flags: 8 when inhomogeneous, 2 when slanted, 4 when bold and 1
    /// when the style includes member 1. A bold slanted style gives 6; a null font or an unknown
    /// style gives 0 without further tests.
    /// </summary>
    internal static short GetFontStyleFlags(IFontProperty font)
    {
        short result = 0;
        if (font != null)
        {
            FontStyle fontStyle = font.FontStyle;
            if (!FontStyleHelper.IsUnknown(fontStyle))
            {
                // Assigning 8 rather than OR-ing it gives the same result, because result is still
                // 0 here.
                if (FontStyleHelper.IsInhomogeneous(fontStyle))
                    result = 8;
                if (FontStyleHelper.IsSlanted(fontStyle))
                    result |= 2;
                if (FontStyleHelper.IsBold(fontStyle))
                    result |= 4;
                if (FontStyleHelper.IsMember(fontStyle, (FontStyle)1))
                    result |= 1;
            }
        }
        return result;
    }

    /// <summary>
    /// 1 maps to 0, 2 to 1, both 3 and 4 to 2, and 5 to 3; every other value, including 0, gives 0,
    /// so source 1 and an unknown source give the same result.
    /// </summary>
    internal static short MapFontSource(FontSource fontSource)
    {
        switch ((int)fontSource)
        {
            case 1:
                return 0;
            case 2:
                return 1;
            case 3:
                return 2;
            case 4:
                return 2;
            case 5:
                return 3;
            default:
                return 0;
        }
    }

    internal static unsafe int GetNativeBlockValue(Native.NativeBlockB* a)
    {
        return *(int*)a;
    }

    /// <summary>
    /// Reads the data pointer and adds 2 bytes per position; there is no bounds check.
    /// </summary>
    internal static unsafe short* GetShortAt(std.uk* a, ulong _Pos)
    {
        return (short*)((long)(_Pos * 2) + *(long*)a);
    }

    /// <summary>
    /// Returns the data pointer held in the vector's first 8 bytes.
    /// </summary>
    internal static unsafe short* GetShortData(std.uk* a)
    {
        return (short*)*(long*)a;
    }

    /// <summary>
    /// Delegates the append to dib.
    /// </summary>
    internal static unsafe void PushShort(std.uk* a, short* _Val)
    {
        dib(a, _Val);
    }

    internal static unsafe void DestroyShortVector(std.uk* a)
    {
        djm(a);
    }

    /// <summary>
    /// Same addressing as GetShortAt, 2 bytes per wide char, with no bounds check.
    /// </summary>
    internal static unsafe char* GetCharAt(std.uj* a, ulong _Pos)
    {
        return (char*)((long)(_Pos * 2) + *(long*)a);
    }

    internal static unsafe char* GetCharData(std.uj* a)
    {
        return (char*)*(long*)a;
    }

    /// <summary>
    /// Delegates the append to dij.
    /// </summary>
    internal static unsafe void PushChar(std.uj* a, char* _Val)
    {
        dij(a, _Val);
    }

    internal static unsafe void DestroyCharVector(std.uj* a)
    {
        djp(a);
    }

    /// <summary>
    /// The three Clear helpers here pass 0 to their own routines, djr, djs and djt.
    /// </summary>
    internal static unsafe void ClearShortList(Native.Collections.uo* a)
    {
        djr(a, 0);
    }

    internal static unsafe void ClearWideList(Native.Collections.up* a)
    {
        djs(a, 0);
    }

    internal static unsafe void ClearIndexList(Native.Collections.ur* a)
    {
        djt(a, 0);
    }

    internal static unsafe sbyte* ForwardSByte(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe std.uu* GetShortAllocator(std.uk* a)
    {
        return (std.uu*)a;
    }

    internal static unsafe void DestroyShortRange(std.uk* a, short* first, short* last)
    {
    }

    internal static unsafe std.gj* GetWideAllocator(std.uj* a)
    {
        return (std.gj*)a;
    }

    internal static unsafe void DestroyWideRange(std.uj* a, char* first, char* last)
    {
    }

    /// <summary>
    /// -1 is the end-of-file value that NotEof and CharToInt are built around.
    /// </summary>
    internal static int GetEof()
    {
        return -1;
    }

    /// <summary>
    /// Maps the end-of-file value -1 to 0 and returns every other value unchanged, so the result is
    /// never -1.
    /// </summary>
    internal static unsafe int NotEof(int* _Meta)
    {
        int meta = *_Meta;
        int result;
        if (meta == -1)
            result = 0;
        else
            result = meta;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualInts(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    /// <summary>
    /// Goes through byte so a negative char becomes 128 to 255: -1 gives 255. That keeps every real
    /// character distinct from the -1 of GetEof.
    /// </summary>
    internal static unsafe int CharToInt(sbyte* _Ch)
    {
        return (byte)(*_Ch);
    }

    /// <summary>
    /// Keeps only the low 8 bits: 255 gives -1 and 256 gives 0.
    /// </summary>
    internal static unsafe sbyte IntToChar(int* _Meta)
    {
        return (sbyte)(*_Meta);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualChars(sbyte* _Left, sbyte* _Right)
    {
        return *_Left == *_Right;
    }

    internal static unsafe std.uu* GetShortAllocatorOf(std.uv* a)
    {
        return (std.uu*)a;
    }

    internal static unsafe void ReleaseShortRange(std.uk* a, short* _First, short* _Last)
    {
    }

    internal static unsafe std.gj* GetWideAllocatorOf(std.uw* a)
    {
        return (std.gj*)a;
    }

    internal static unsafe void ReleaseWideRange(std.uj* a, char* _First, char* _Last)
    {
    }

    /// <summary>
    /// Builds a new mask from _Mode: bit 1 clear gives 4, bit 2 clear adds 2, bit 8 adds 8 and bit
    /// 4 adds 16. So _Mode 0 gives 6, 1 gives 2, 3 gives 0, and 12 gives 4, 2, 8 and 16 together,
    /// 30.
    /// </summary>
    internal static int TranslateOpenMode(int _Mode)
    {
        int result = 0;
        if ((_Mode & 1) != 0)
            result = 0;
        else
            result = 4;
        if ((_Mode & 2) == 0)
            result |= 2;
        if ((_Mode & 8) != 0)
            result |= 8;
        if ((_Mode & 4) != 0)
            result |= 16;
        return result;
    }

    /// <summary>
    /// Returns a pointer to the smaller int; on a tie _Left is returned.
    /// </summary>
    internal static unsafe int* MinInt(int* _Left, int* _Right)
    {
        int* result;

        if (*_Right >= *_Left)
            result = _Left;
        else
            result = _Right;
        return result;
    }

    /// <summary>
    /// Returns a pointer to the larger int; on a tie _Left is returned.
    /// </summary>
    internal static unsafe int* MaxInt(int* _Left, int* _Right)
    {
        int* result;

        if (*_Left >= *_Right)
            result = _Left;
        else
            result = _Right;
        return result;
    }

    internal static unsafe std.ot* ForwardStreamState(std.ot* _Val)
    {
        return _Val;
    }

    internal static unsafe short* UnfancyShort(short* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe short* ForwardShort(short* _Arg)
    {
        return _Arg;
    }

    internal static unsafe short* PassShort(short* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Copies the 2-byte value from a into _Ptr; the allocator argument is ignored.
    /// </summary>
    internal static unsafe void ConstructShort(std.uu* __unnamed000, short* _Ptr, short* a)
    {
        *_Ptr = *a;
    }

    internal static unsafe char* UnfancyChar(char* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe char* ForwardChar(char* _Arg)
    {
        return _Arg;
    }

    internal static unsafe char* PassChar(char* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Copies one 16-bit unit from a into _Ptr.
    /// </summary>
    internal static unsafe void ConstructChar(std.gj* __unnamed000, char* _Ptr, char* a)
    {
        *(ushort*)_Ptr = *(ushort*)a;
    }

    /// <summary>
    /// Compares the two addresses as unsigned values and returns a pointer to the larger one; on a
    /// tie _Left is returned.
    /// </summary>
    internal static unsafe sbyte** MaxCharPointer(sbyte** _Left, sbyte** _Right)
    {
        sbyte** result;

        if ((ulong)*(long*)_Left >= (ulong)*(long*)_Right)
            result = _Left;
        else
            result = _Right;
        return result;
    }

    internal static unsafe sbyte* ForwardSByteValue(sbyte* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty bodies: destroying ranges of shorts or chars changes nothing.
    /// </summary>
    internal static unsafe void DestroyShorts(short* _First, short* _Last, std.uu* _Al)
    {
    }

    internal static unsafe void DestroyChars(char* _First, char* _Last, std.gj* _Al)
    {
    }

    /// <summary>
    /// The short-range moves delegate to dmn with the vector read as its allocator; only the Result
    /// form returns dmn's pointer.
    /// </summary>
    internal static unsafe void MoveShortRange(std.uk* a, short* _First, short* _Last, short* _Dest)
    {
        dmn(_First, _Last, _Dest, (std.uu*)a);
    }

    internal static unsafe short* MoveShortRangeResult(std.uk* a, short* _First, short* _Last, short* _Dest)
    {
        return dmn(_First, _Last, _Dest, (std.uu*)a);
    }

    /// <summary>
    /// long.MaxValue, 2^63 - 1, so twice the count still fits in 64 bits.
    /// </summary>
    internal static unsafe ulong GetMaxShortCount(std.uk* a)
    {
        return 9223372036854775807L;
    }

    internal static unsafe short* AllocateShorts(std.uu* a, ulong _Count)
    {
        if (_Count > 0x7FFFFFFFFFFFFFFFL)
            cgc();
        ulong byteCount = 2 * _Count;
        void* memory;
        if (byteCount >= 0x1000)
        {
            memory = cjj(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        return (short*)memory;
    }

    internal static unsafe std.uu* PassShortAllocator(std.uu* a)
    {
        return a;
    }

    /// <summary>
    /// The wide-range moves delegate to dmq with the vector read as its allocator; only the Result
    /// form returns dmq's pointer.
    /// </summary>
    internal static unsafe void MoveWideRange(std.uj* a, char* _First, char* _Last, char* _Dest)
    {
        dmq(_First, _Last, _Dest, (std.gj*)a);
    }

    internal static unsafe char* MoveWideRangeResult(std.uj* a, char* _First, char* _Last, char* _Dest)
    {
        return dmq(_First, _Last, _Dest, (std.gj*)a);
    }

    internal static unsafe ulong GetMaxWideCount(std.uj* a)
    {
        return 9223372036854775807L;
    }

    /// <summary>
    /// Same checks and split as AllocateShorts, since a wide char is also 2 bytes.
    /// </summary>
    internal static unsafe char* AllocateWideChars(std.gj* a, ulong _Count)
    {
        if (_Count > 0x7FFFFFFFFFFFFFFFL)
            cgc();
        ulong byteCount = 2 * _Count;
        void* memory;
        if (byteCount >= 0x1000)
        {
            memory = cjj(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        return (char*)memory;
    }

    internal static unsafe std.gj* PassWideAllocator(std.gj* a)
    {
        return a;
    }

    internal static unsafe std.uu* GetShortAllocatorOfVector(std.uk* a)
    {
        return (std.uu*)a;
    }

    internal static unsafe void MoveShortRangeTagged(std.uk* a, short* _First, short* _Last, short* _Dest, std.ml __unnamed003)
    {
        dmn(_First, _Last, _Dest, (std.uu*)a);
    }

    internal static unsafe ulong GetShortAllocatorMax(std.uu* allocator)
    {
        return 9223372036854775807L;
    }

    internal static unsafe std.gj* GetWideAllocatorOfVector(std.uj* a)
    {
        return (std.gj*)a;
    }

    internal static unsafe void MoveWideRangeTagged(std.uj* a, char* _First, char* _Last, char* _Dest, std.ml __unnamed003)
    {
        dmq(_First, _Last, _Dest, (std.gj*)a);
    }

    internal static unsafe ulong GetWideAllocatorMax(std.gj* allocator)
    {
        return 9223372036854775807L;
    }

    internal static unsafe std.uu* GetShortAllocatorOfVal(std.uv* a)
    {
        return (std.uu*)a;
    }

    internal static unsafe std.gj* GetWideAllocatorOfVal(std.uw* a)
    {
        return (std.gj*)a;
    }

    internal static unsafe void* VoidifyShort(short* _It)
    {
        return _It;
    }

    internal static unsafe void* VoidifyChar(char* _It)
    {
        return _It;
    }

    internal static unsafe std.gk* PassCharAllocatorArg(std.gk* _Arg)
    {
        return _Arg;
    }

    internal static unsafe short* DerefShortIterator(short** _It)
    {
        return (short*)*(long*)_It;
    }

    /// <summary>
    /// Same limit as AllocateShorts, then 2 bytes per element: 5 shorts give 10.
    /// </summary>
    internal static ulong GetShortBytes(ulong _Count)
    {
        if (_Count > 0x7FFFFFFFFFFFFFFFL)
            cgc();
        return 2 * _Count;
    }

    internal static unsafe char* DerefCharIterator(char** _It)
    {
        return (char*)*(long*)_It;
    }

    internal static unsafe void DestroyShortBuffer(std.va* a)
    {
    }

    internal static unsafe void DestroyWideBuffer(std.vb* a)
    {
    }

    internal static unsafe short* ForwardShortArg(short* _Arg)
    {
        return _Arg;
    }

    internal static unsafe short* DerefShortValue(short** _Val)
    {
        return (short*)*(long*)_Val;
    }

    internal static unsafe char* ForwardCharArg(char* _Arg)
    {
        return _Arg;
    }

    internal static unsafe char* DerefCharValue(char** _Val)
    {
        return (char*)*(long*)_Val;
    }

    internal static unsafe short* MoveShortArg(short* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the 2-byte value from a into _Ptr, as ConstructShort does.
    /// </summary>
    internal static unsafe void AssignShort(std.uu* __unnamed000, short* _Ptr, short* a)
    {
        *_Ptr = *a;
    }

    internal static unsafe char* MoveCharArg(char* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies one 16-bit unit, as ConstructChar does.
    /// </summary>
    internal static unsafe void AssignCharValue(std.gj* __unnamed000, char* _Ptr, char* a)
    {
        *(ushort*)_Ptr = *(ushort*)a;
    }

    /// <summary>
    /// Widens count to ulong and forwards to the overload taking a ulong count; a negative count
    /// becomes a very large unsigned value through the cast.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void __ehvec_ctor(void* ptr, ulong size, int count, delegate*<void*, void> constructor, delegate*<void*, void> destructor)
    {
        __ehvec_ctor(ptr, size, (ulong)count, constructor, destructor);
    }
}
