/*
 * Connects a native JP2/JPX codec library to managed raster pages, DIB descriptions and metadata
 * trees through P/Invoke. InitializeNative gives the library one static delegate per callback
 * slot. The library then calls back with opaque pointers that are GCHandles, either to a
 * PageContext or to a DibHandle. A PageContext holds the stream, the raster page, the metadata
 * cursor and a row buffer. A DibHandle holds the image description, palette, resolution, ICC
 * profile and sign flag. Stream callbacks forward to the context's Reader, and raster callbacks
 * copy rows between the page's DIB and unmanaged memory. Metadata callbacks either build a tree
 * from enter, leaf and exit events or walk an existing tree to emit the same events, with the Id
 * overloads and tag tables translating codes between the two sides.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using A;

namespace Grading
{
	internal partial class Jpeg2kNative
	{
		/// <summary>
		/// Holds the same library name that the DllImport attributes below spell out literally.
		/// They do not reference this constant, so renaming the library means changing every
		/// attribute as well.
		/// </summary>
		private const string DllName = "igjpeg2knu.dll";

		private const string AssemblyVersion = "25.0.0.0";

		/// <summary>
		/// Holds the state shared by every callback that receives an ios pointer. The native side
		/// holds only a GCHandle to this object, and each callback recovers it with
		/// GCHandle.FromIntPtr. The object owns ColorBuffer, which is unmanaged memory released by
		/// Dispose or by the finalizer.
		/// </summary>
		public class PageContext : IDisposable
		{
			/// <summary>
			/// Set the first time the release runs, so a later Dispose or finalizer call frees
			/// nothing a second time.
			/// </summary>
			private bool disposed;

			/// <summary>
			/// Byte stream used by ReadIosBytes, WriteIosBytes, SeekIos and GetPageBitsPerChannel.
			/// </summary>
			public VDB Reader;

			private ImageGear.Core.ImGearRasterPage rasterPage;

			/// <summary>
			/// Metadata cursor: the tree being built by ApplyMetadataAction, or the tree being
			/// walked by ReadMetadataCursor, SeekMetadataNode and ReadMetadataValue. Null means the
			/// cursor sits at the head, above the root tree.
			/// </summary>
			public ImageGear.Core.ImGearMetadataTree CurrentTree;

			/// <summary>
			/// Position inside CurrentTree. While building it is where the next leaf is inserted;
			/// while walking it is the index of the next child to report.
			/// </summary>
			public int ChildIndex;

			/// <summary>
			/// Unmanaged buffer for one row, sized by the RasterPage setter and overwritten by
			/// ReadPageRaster for every row. It stays IntPtr.Zero until a page with a positive DIB
			/// width is assigned, and returns to zero after release.
			/// </summary>
			public nint ColorBuffer;

			/// <summary>
			/// Holds the single root node of the metadata. Its Format selects the JP2 or JPX tag
			/// mapping used by the metadata callbacks.
			/// </summary>
			public ImageGear.Core.ImGearMetadataHead MetadataHead;

			public PageContext()
			{
			}

			/// <summary>
			/// Runs only when Dispose was not called, because Dispose suppresses finalization. It
			/// passes false, so SuppressFinalize is not called from the finalizer thread.
			/// </summary>
			~PageContext()
			{
				this.ReleaseHandles(false);
			}

			public ImageGear.Core.ImGearRasterPage RasterPage
			{
				get
				{
					return this.rasterPage;
				}
				set
				{
					this.rasterPage = value;
					if (this.rasterPage != null && this.rasterPage.DIB != null && this.rasterPage.DIB.Width > 0)
					{
						ImageGear.Core.ImGearDIB dib = this.rasterPage.DIB;
						// Computes the row size in bytes, padded to a multiple of 32 bits: width ×
						// bits per channel × channels, rounded up to a multiple of 32, then
						// shifted right by 3. Example: width 10 at 1 bit and 1 channel is 10 bits;
						// (10 + 31) & −32 = 32 bits, which is 4 bytes. Width 100 at 8 bits × 3
						// channels is 2400 bits, already aligned, which is 300 bytes. The
						// arithmetic runs in long before the final cast to int.
						int size = (int)((long)(unchecked(((long)dib.Width * unchecked((long)dib.BitsPerChannel)) * dib.ChannelCount + 31L & -32L) >> 3));
						// ReadPageRaster copies each requested row into this block and hands its
						// address to the native side.
						this.ColorBuffer = Marshal.AllocHGlobal(size);
					}
				}
			}

			/// <summary>
			/// Frees ColorBuffer at most once. disposing is true only when called from Dispose,
			/// which also takes the object off the finalizer queue.
			/// </summary>
			protected virtual void ReleaseHandles(bool disposing)
			{
				if (!this.disposed)
				{
					// The zero check covers contexts whose page never had a DIB with positive
					// width, where no buffer was allocated.
					if (this.ColorBuffer != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(this.ColorBuffer);
						this.ColorBuffer = IntPtr.Zero;
					}
					this.disposed = true;
					if (disposing)
					{
						GC.SuppressFinalize(this);
					}
				}
			}

			public void Dispose()
			{
				this.ReleaseHandles(true);
			}
		}

		/// <summary>
		/// Managed image description that the native library handles only as a GCHandle pointer.
		/// Native code reads and sets its fields through the DIB callbacks. Handles come from
		/// CreateDibHandle or CreateDibFromPage and are released with FreeDibHandle.
		/// </summary>
		public class DibHandle
		{
			public int Width;

			public int Height;

			public ImageGear.Core.ImGearColorSpaceIDs ColorSpace;

			public int ChannelCount;

			/// <summary>
			/// Holds one depth per channel, but the constructor fills every entry with the same
			/// depth.
			/// </summary>
			public int[] ChannelDepths;

			public ImageGear.Core.ImGearResolution Resolution;

			public bool IsSigned;

			/// <summary>
			/// Palette bytes, four per entry, laid out blue, green, red, reserved as
			/// CreateDibFromPage writes them. It is null when the constructor's color-space test
			/// fails or after SetDibBytes with size 0.
			/// </summary>
			public byte[] Bytes;

			public ImageGear.Core.ImGearColorProfile ColorProfile;

			public DibHandle(int width, int height, ImageGear.Core.ImGearColorSpaceIDs colorSpace, int channelCount, int channelDepth)
			{
				this.Width = width;
				this.Height = height;
				this.ChannelCount = channelCount;
				this.ChannelDepths = new int[this.ChannelCount];
				for (int i = 0; i < this.ChannelCount; i++)
				{
					this.ChannelDepths[i] = channelDepth;
				}
				this.ColorSpace = colorSpace;
				this.Resolution = default(ImageGear.Core.ImGearResolution);
				this.IsSigned = false;
				// Only color-space values whose low 8 bits equal 3 get a palette buffer, sized at
				// 1 << depth entries of 4 bytes each. Example: depth 8 gives 256 entries and 1024
				// bytes; depth 4 gives 16 entries and 64 bytes.
				if (((int)colorSpace & 255) == 3)
				{
					this.Bytes = new byte[(1 << channelDepth) * 4];
				}
				else
				{
					this.Bytes = null;
				}
				this.ColorProfile = null;
			}
		}

		/// <summary>
		/// Written into native memory by Marshal.StructureToPtr in GetPageAttribute. Sequential
		/// layout keeps the field order X numerator, X denominator, Y numerator, Y denominator,
		/// units, which is the same order SetDibResolution reads five ints back.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct ResolutionInfo
		{
			public int XNumerator;

			public int XDenominator;

			public int YNumerator;

			public int YDenominator;

			public ImageGear.Core.ImGearResolutionUnits Units;

			public ResolutionInfo(ImageGear.Core.IImGearResolution resolution)
			{
				this.Units = resolution.Units;
				this.XDenominator = resolution.XDenominator;
				this.YDenominator = resolution.YDenominator;
				this.XNumerator = resolution.XNumerator;
				this.YNumerator = resolution.YNumerator;
			}
		}

		/// <summary>
		/// Native format codes. The Id overloads map 100 to JP2 and 101 to JPX; every other code
		/// becomes Unknown on one side or None on the other.
		/// </summary>
		private enum MetadataFormat : uint
		{
			Unknown = 0u,
			Jp2 = 100u,
			Jpx = 101u
		}

		/// <summary>
		/// Native JP2 tag codes. Only Tag100, Tag2, Tag3, Tag5 and Tag6 translate to differently
		/// named managed tags; the remaining codes from 4 to 30 convert by numeric value.
		/// </summary>
		private enum Jp2TagId : uint
		{
			Tag100 = 100u,
			Tag2 = 2u,
			Tag3 = 3u,
			Tag4 = 4u,
			Tag5 = 5u,
			Tag6 = 6u,
			Tag7 = 7u,
			Tag8 = 8u,
			Tag9 = 9u,
			Tag20 = 20u,
			Tag21 = 21u,
			Tag22 = 22u,
			Tag23 = 23u,
			Tag24 = 24u,
			Tag25 = 25u,
			Tag26 = 26u,
			Tag27 = 27u,
			Tag28 = 28u,
			Tag29 = 29u,
			Tag30 = 30u
		}

		/// <summary>
		/// Native JPX tag codes. Tag101, Tag2, Tag3, Tag6 and Tag11 have explicit managed
		/// counterparts; other codes from 4 to 30 convert by numeric value.
		/// </summary>
		private enum JpxTagId : uint
		{
			Tag101 = 101u,
			Tag2 = 2u,
			Tag3 = 3u,
			Tag4 = 4u,
			Tag5 = 5u,
			Tag6 = 6u,
			Tag7 = 7u,
			Tag8 = 8u,
			Tag9 = 9u,
			Tag10 = 10u,
			Tag11 = 11u,
			Tag20 = 20u,
			Tag21 = 21u,
			Tag22 = 22u,
			Tag23 = 23u,
			Tag24 = 24u,
			Tag25 = 25u,
			Tag26 = 26u,
			Tag27 = 27u,
			Tag28 = 28u,
			Tag29 = 29u,
			Tag30 = 30u
		}

		/// <summary>
		/// Item kinds exchanged as itemType. EnterTree opens a subtree, Leaf carries a value, and
		/// ExitTree closes the subtree opened last. ReadMetadataCursor writes these codes and
		/// ApplyMetadataAction reads them.
		/// </summary>
		private enum MetadataAction : uint
		{
			None = 0u,
			EnterTree = 1u,
			Leaf = 2u,
			ExitTree = 3u
		}

		/// <summary>
		/// Native data-type codes, each equal to the managed ImGearNativeDataTypes value plus 20,
		/// so Type21 pairs with 1 and Type35 with 15.
		/// </summary>
		private enum NativeTypeCode : uint
		{
			Type21 = 21u,
			Type22 = 22u,
			Type23 = 23u,
			Type24 = 24u,
			Type25 = 25u,
			Type26 = 26u,
			Type27 = 27u,
			Type28 = 28u,
			Type29 = 29u,
			Type30 = 30u,
			Type31 = 31u,
			Type32 = 32u,
			Type33 = 33u,
			Type34 = 34u,
			Type35 = 35u
		}

		/// <summary>
		/// Signature implemented by ReadMetadataCursor. Each call yields one item of a depth-first
		/// walk through its out parameters, and valueChanged doubles as the "more items follow"
		/// flag that ReadMetadataNext returns.
		/// </summary>
		public delegate int ItemReadCallback(nint ios, int memTag, int formatId, out nint itemName, out uint itemId, out uint itemType, out nint itemValue, out uint valueType, out int valueLength, out bool readOnlyValue, out int bufferSize, out bool valueChanged);

		/// <summary>
		/// I1 marshals the bool return as a single byte rather than the default four-byte Win32
		/// BOOL. Every bool-returning callback delegate here carries the same attribute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool RasterReadCallback(nint ios, int row, out nint raster);

		/// <summary>
		/// SizeParamIndex 4 tells the marshaller that the depth array's length is the channelCount
		/// argument, the parameter at zero-based index 4.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int CreateDibCallback(out nint dib, int width, int height, ImageGear.Core.ImGearColorSpaceIDs colorSpace, int channelCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] int[] channelDepths);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int FreeDibCallback(nint dib);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int DibSizeCallback(nint dibPtr);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int DibReadCallback(nint dibPtr, nint data, int size);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int DibWriteCallback(nint dibPtr, nint data, int size);

		/// <summary>
		/// resolution points at five consecutive 32-bit integers, which SetDibResolution reads in
		/// ResolutionInfo order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int SetDibResolutionCallback(nint dib, nint resolution);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int SetIccProfileCallback(nint dibPtr, nint icc, int size);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int SetDibSignCallback(nint dib, bool sign);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int GetDibSignCallback(nint dib, out bool sign);

		public delegate void IccProfileReleaseCallback(nint ios, nint icc, int size);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int DibFlushCallback(nint dibPtr);

		public delegate void IccProfileGetCallback(nint ios, out nint icc, out int size);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int DibCloseCallback(nint dibPtr);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AttributeCallback(nint ios, int attributeId, nint attributeValue);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int GetBitsPerChannelCallback(nint dibPtr);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int IosReadCallback(nint ios, nint buffer, int bytesToRead);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int GetChannelCountCallback(nint dibPtr);

		/// <summary>
		/// Implemented by CreateDibFromPage, which returns a new DibHandle pointer through dibPtr.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int SaveOptionsCallback(nint iosPtr, out nint dibPtr, nint prepareSavingParams, nint imageControl, int compression, bool useRunEnds);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int GetDibWidthCallback(nint dibPtr);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int IosWriteCallback(nint ios, nint buffer, int bytesToWrite);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int GetRowBytesCallback(nint dibPtr, int channelCount, nint buffer);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool IosSeekCallback(nint ios, int offset, int flag);

		/// <summary>
		/// The row converters report 0 when they filled the destination and 1 otherwise.
		/// NoOpRowConvert always reports 1.
		/// </summary>
		public delegate int ConvertRowCallback(int channelCount, int channelDepth, int pixelCount, nint source, nint destination, int destinationSize);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int IosCloseCallback(nint ios);

		public delegate int ConvertRowBackCallback(int channelCount, int channelDepth, int pixelCount, nint source, nint destination, int destinationSize);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int JpxTagWriteCallback(nint ios, ImageGear.Formats.ImGearJP2TagIDs itemId, nint buffer, int bytesToWrite, int valueType);

		/// <summary>
		/// description is an ANSI C string pointer. ReportError and ReportWarning decode it with
		/// PtrToStringAnsi.
		/// </summary>
		public delegate int ErrorCallback(int code, nint description);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int RowWriteCallback(nint ios, nint buffer, int row, int length);

		public delegate int WarningCallback(int code, nint description);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AttributeReadCallback(nint ios, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue);

		public delegate int IccColorSpaceCallback(nint icc, int size, out ImageGear.Core.ImGearColorSpaceIDs id);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int MetadataWriteCallback(nint ios, int memTag, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue);

		[return: MarshalAs(UnmanagedType.I4)]
		public delegate int MetadataReadCallback(nint ios, int memTag, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue, out nint newValue, out uint newValueType, out int newValueLength, out int bufferSize, out bool valueChanged);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool MetadataUpdateCallback(nint ios, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue, nint newItemValue, nint newValueType, nint newValueLength);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool MetadataEnumCallback(nint ios, int formatId, out nint itemName, out uint itemId, out uint itemType, out nint itemValue, out uint valueType, out int valueLength, out bool readOnlyValue);

		public Jpeg2kNative()
		{
		}

		/// <summary>
		/// Passes the native library 36 function pointers bound by position, so InitializeNative
		/// must list the handlers in exactly this parameter order. A pointer made from a delegate
		/// stays valid only while the delegate is reachable, which the static handler fields below
		/// guarantee for as long as the type is loaded.
		/// </summary>
		[DllImport("igjpeg2knu.dll", EntryPoint = "init_j2k8")]
		public static extern void InitJ2k8(
			[MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IosReadCallback iosRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IosWriteCallback iosWrite, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IosSeekCallback iosSeek, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IosCloseCallback iosClose, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.CreateDibCallback createDib, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.FreeDibCallback freeDib, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.SaveOptionsCallback saveOptions, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.SetDibResolutionCallback setDibResolution, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.SetIccProfileCallback setIccProfile, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.SetDibSignCallback setDibSign, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.GetDibSignCallback getDibSign, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.DibFlushCallback dibFlush, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.DibCloseCallback dibClose, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.GetBitsPerChannelCallback getBitsPerChannel, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.GetChannelCountCallback getChannelCount, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.GetDibWidthCallback getDibWidth, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.GetRowBytesCallback getRowBytes, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.AttributeReadCallback attributeRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.MetadataUpdateCallback metadataUpdate, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.MetadataEnumCallback metadataEnum, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.MetadataWriteCallback metadataWrite, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.MetadataReadCallback metadataRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.ItemReadCallback itemRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.RowWriteCallback rowWrite, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.RasterReadCallback rasterRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.AttributeCallback attribute, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.DibReadCallback dibRead, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.DibWriteCallback dibWrite, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.DibSizeCallback dibSize, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.ErrorCallback error, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.WarningCallback warning, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IccColorSpaceCallback iccColorSpace, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IccProfileReleaseCallback iccRelease, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.IccProfileGetCallback iccGet, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.ConvertRowCallback convertRow, [MarshalAs(UnmanagedType.FunctionPtr)] Jpeg2kNative.ConvertRowBackCallback convertRowBack);

		/// <summary>
		/// Allocates size bytes through the library's exported allocator. Every ICC profile and
		/// metadata value buffer that this code hands to native code through an out pointer comes
		/// from here.
		/// </summary>
		[DllImport("igjpeg2knu.dll", EntryPoint="exported_malloc")]
		public static extern nint ExportedMalloc(int size);

		/// <summary>
		/// The stream, raster and metadata callbacks all decode their ios argument as a GCHandle to
		/// a PageContext. NativeOptions is passed by ref, so the native call can both read and
		/// update it.
		/// </summary>
		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jp2_read")]
		public static extern int IgNetJp2Read(nint ios_ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha, int alpha_size);

		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jp2_write")]
		public static extern int IgNetJp2Write(nint ios_ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha);

		/// <summary>
		/// Both header getters return a native pointer through the out header parameter. The update
		/// calls below take such a head pointer together with an item ID pointer.
		/// </summary>
		[DllImport("igjpeg2knu.dll", EntryPoint="get_ig_jp2_net_header")]
		public static extern int GetIgJp2NetHeader(nint ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha, out nint header);

		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jp2_update_page_metadata")]
		public static extern int IgNetJp2UpdatePageMetadata(nint head_ptr, nint itemID, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, int write_all_jp2_header);

		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jpx_read")]
		public static extern int IgNetJpxRead(nint ios_ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha, int alpha_size);

		/// <summary>
		/// Unlike the JP2 write, the JPX write also takes a compression value and the two int
		/// arguments reusecolcodes and enableShortBoxContent.
		/// </summary>
		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jpx_write")]
		public static extern int IgNetJpxWrite(nint ios_ptr, ImageGear.Formats.JPEG2K.ImGearJPEG2KCompressions compression, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha, int reusecolcodes, int enableShortBoxContent);

		[DllImport("igjpeg2knu.dll", EntryPoint="get_ig_jpx_net_header")]
		public static extern int GetIgJpxNetHeader(nint ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, double[] alpha, out nint header);

		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jpx_update_page_metadata")]
		public static extern int IgNetJpxUpdatePageMetadata(nint head_ptr, nint itemID, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis, int write_all_jp2_header);

		[DllImport("igjpeg2knu.dll", EntryPoint="ig_net_jpx_count_pages")]
		public static extern int IgNetJpxCountPages(nint ios_ptr, ref ImageGear.Formats.JPEG2K.ImGearJPEG2K.NativeOptions analysis);

		/// <summary>
		/// Target of ReportErrorMessage, built from two StringTable entries when the type is
		/// initialized.
		/// </summary>
		private static TBB Logger = new TBB(StringTable.ReadString(2244), StringTable.ReadString(2273));

		/// <summary>
		/// Static fields keep each callback delegate reachable for the life of the type, so garbage
		/// collection cannot invalidate the function pointers given to InitJ2k8. The field name
		/// gives the native slot; the wrapped method decides what actually runs.
		/// </summary>
		private static Jpeg2kNative.IosReadCallback IosReadHandler = new Jpeg2kNative.IosReadCallback(Jpeg2kNative.ReadIosBytes);

		private static Jpeg2kNative.IosWriteCallback IosWriteHandler = new Jpeg2kNative.IosWriteCallback(Jpeg2kNative.WriteIosBytes);

		private static Jpeg2kNative.IosSeekCallback IosSeekHandler = new Jpeg2kNative.IosSeekCallback(Jpeg2kNative.SeekIos);

		/// <summary>
		/// The iosClose slot runs GetPageBitsPerChannel, which returns the Reader's GB value.
		/// </summary>
		private static Jpeg2kNative.IosCloseCallback IosCloseHandler = new Jpeg2kNative.IosCloseCallback(Jpeg2kNative.GetPageBitsPerChannel);

		private static Jpeg2kNative.CreateDibCallback CreateDibHandler = new Jpeg2kNative.CreateDibCallback(Jpeg2kNative.CreateDibHandle);

		private static Jpeg2kNative.FreeDibCallback FreeDibHandler = new Jpeg2kNative.FreeDibCallback(Jpeg2kNative.FreeDibHandle);

		private static Jpeg2kNative.SetDibResolutionCallback SetDibResolutionHandler = new Jpeg2kNative.SetDibResolutionCallback(Jpeg2kNative.SetDibResolution);

		private static Jpeg2kNative.SetIccProfileCallback SetIccProfileHandler = new Jpeg2kNative.SetIccProfileCallback(Jpeg2kNative.SetIccProfile);

		private static Jpeg2kNative.SetDibSignCallback SetDibSignHandler = new Jpeg2kNative.SetDibSignCallback(Jpeg2kNative.SetDibSigned);

		/// <summary>
		/// The DIB query slots return whatever their wrapped methods read. dibFlush returns Width,
		/// dibClose returns Height, getBitsPerChannel returns the first channel depth,
		/// getChannelCount returns the color space, and getDibWidth returns ChannelCount. Check the
		/// target method, not the slot name, before changing either side.
		/// </summary>
		private static Jpeg2kNative.DibFlushCallback DibFlushHandler = new Jpeg2kNative.DibFlushCallback(Jpeg2kNative.GetDibChannelCount);

		private static Jpeg2kNative.DibCloseCallback DibCloseHandler = new Jpeg2kNative.DibCloseCallback(Jpeg2kNative.GetDibBitsPerChannel);

		private static Jpeg2kNative.GetBitsPerChannelCallback GetBitsPerChannelHandler = new Jpeg2kNative.GetBitsPerChannelCallback(Jpeg2kNative.GetDibChannelDepth);

		private static Jpeg2kNative.GetChannelCountCallback GetChannelCountHandler = new Jpeg2kNative.GetChannelCountCallback(Jpeg2kNative.GetDibColorSpace);

		private static Jpeg2kNative.GetDibWidthCallback GetDibWidthHandler = new Jpeg2kNative.GetDibWidthCallback(Jpeg2kNative.GetDibWidth);

		private static Jpeg2kNative.GetRowBytesCallback GetRowBytesHandler = new Jpeg2kNative.GetRowBytesCallback(Jpeg2kNative.CopyDibRow);

		/// <summary>
		/// attributeRead, and metadataWrite through ApplyMetadataActionResult, both feed native
		/// items into ApplyMetadataAction to build the page's metadata tree.
		/// </summary>
		private static Jpeg2kNative.AttributeReadCallback AttributeReadHandler = new Jpeg2kNative.AttributeReadCallback(Jpeg2kNative.ApplyMetadataAction);

		private static Jpeg2kNative.MetadataUpdateCallback MetadataUpdateHandler = new Jpeg2kNative.MetadataUpdateCallback(Jpeg2kNative.SeekMetadataNode);

		/// <summary>
		/// metadataEnum and itemRead both walk the metadata tree through ReadMetadataCursor;
		/// ReadMetadataNext only adapts the return value.
		/// </summary>
		private static Jpeg2kNative.MetadataEnumCallback MetadataEnumHandler = new Jpeg2kNative.MetadataEnumCallback(Jpeg2kNative.ReadMetadataNext);

		private static Jpeg2kNative.MetadataWriteCallback MetadataWriteHandler = new Jpeg2kNative.MetadataWriteCallback(Jpeg2kNative.ApplyMetadataActionResult);

		private static Jpeg2kNative.MetadataReadCallback MetadataReadHandler = new Jpeg2kNative.MetadataReadCallback(Jpeg2kNative.ReadMetadataValue);

		private static Jpeg2kNative.ItemReadCallback ItemReadHandler = new Jpeg2kNative.ItemReadCallback(Jpeg2kNative.ReadMetadataCursor);

		private static Jpeg2kNative.RowWriteCallback RowWriteHandler = new Jpeg2kNative.RowWriteCallback(Jpeg2kNative.GetDibHeight);

		private static Jpeg2kNative.RasterReadCallback RasterReadHandler = new Jpeg2kNative.RasterReadCallback(Jpeg2kNative.ReadPageRaster);

		private static Jpeg2kNative.ConvertRowCallback ConvertRowHandler = new Jpeg2kNative.ConvertRowCallback(Jpeg2kNative.NoOpRowConvert);

		private static Jpeg2kNative.ConvertRowBackCallback ConvertRowBackHandler = new Jpeg2kNative.ConvertRowBackCallback(Jpeg2kNative.ConvertRowBits);

		private static Jpeg2kNative.AttributeCallback AttributeHandler = new Jpeg2kNative.AttributeCallback(Jpeg2kNative.GetPageAttribute);

		/// <summary>
		/// GetPaletteLength dereferences Bytes, so the size slot needs a handle whose constructor
		/// or SetDibBytes left a palette in place.
		/// </summary>
		private static Jpeg2kNative.DibSizeCallback DibSizeHandler = new Jpeg2kNative.DibSizeCallback(Jpeg2kNative.GetPaletteLength);

		private static Jpeg2kNative.DibReadCallback DibReadHandler = new Jpeg2kNative.DibReadCallback(Jpeg2kNative.SetDibBytes);

		private static Jpeg2kNative.DibWriteCallback DibWriteHandler = new Jpeg2kNative.DibWriteCallback(Jpeg2kNative.CopyDibBytes);

		private static Jpeg2kNative.SaveOptionsCallback SaveOptionsHandler = new Jpeg2kNative.SaveOptionsCallback(Jpeg2kNative.CreateDibFromPage);

		private static Jpeg2kNative.GetDibSignCallback GetDibSignHandler = new Jpeg2kNative.GetDibSignCallback(Jpeg2kNative.GetDibSigned);

		private static Jpeg2kNative.ErrorCallback ErrorHandler = new Jpeg2kNative.ErrorCallback(Jpeg2kNative.ReportError);

		private static Jpeg2kNative.WarningCallback WarningHandler = new Jpeg2kNative.WarningCallback(Jpeg2kNative.ReportWarning);

		private static Jpeg2kNative.IccColorSpaceCallback IccColorSpaceHandler = new Jpeg2kNative.IccColorSpaceCallback(Jpeg2kNative.GetIccColorSpace);

		/// <summary>
		/// The ICC release slot stores the received ICC bytes on the page as its ColorProfile.
		/// </summary>
		private static Jpeg2kNative.IccProfileReleaseCallback IccProfileReleaseHandler = new Jpeg2kNative.IccProfileReleaseCallback(Jpeg2kNative.SetPageColorProfile);

		private static Jpeg2kNative.IccProfileGetCallback IccProfileGetHandler = new Jpeg2kNative.IccProfileGetCallback(Jpeg2kNative.GetPageColorProfile);

		/// <summary>
		/// Converts a native format code to the managed enum; anything other than Jp2 or Jpx
		/// becomes None.
		/// </summary>
		private static ImageGear.Formats.ImGearMetadataFormats Id(Jpeg2kNative.MetadataFormat format)
		{
			if (format == Jpeg2kNative.MetadataFormat.Jp2)
			{
				return ImageGear.Formats.ImGearMetadataFormats.JP2;
			}
			if (format == Jpeg2kNative.MetadataFormat.Jpx)
			{
				return ImageGear.Formats.ImGearMetadataFormats.JPX;
			}
			return ImageGear.Formats.ImGearMetadataFormats.None;
		}

		private static Jpeg2kNative.MetadataFormat Id(ImageGear.Formats.ImGearMetadataFormats format)
		{
			Jpeg2kNative.MetadataFormat result = Jpeg2kNative.MetadataFormat.Unknown;
			if (format == ImageGear.Formats.ImGearMetadataFormats.JP2)
			{
				result = Jpeg2kNative.MetadataFormat.Jp2;
			}
			else if (format == ImageGear.Formats.ImGearMetadataFormats.JPX)
			{
				result = Jpeg2kNative.MetadataFormat.Jpx;
			}
			return result;
		}

		/// <summary>
		/// Maps the five named tags explicitly and casts any other code from 4 to 30 through
		/// unchanged, so native and managed values must agree numerically in that range. Anything
		/// else, such as 1 or 31, becomes None. Example: Tag7 gives managed value 7, while Tag100
		/// gives JP2Signature.
		/// </summary>
		private static ImageGear.Formats.ImGearJP2TagIDs Id(Jpeg2kNative.Jp2TagId tag)
		{
			switch (tag)
			{
			case Jpeg2kNative.Jp2TagId.Tag100:
				return ImageGear.Formats.ImGearJP2TagIDs.JP2Signature;
			case Jpeg2kNative.Jp2TagId.Tag6:
				return ImageGear.Formats.ImGearJP2TagIDs.JP2Colourspec;
			case Jpeg2kNative.Jp2TagId.Tag3:
				return ImageGear.Formats.ImGearJP2TagIDs.JP2ImageHeader;
			case Jpeg2kNative.Jp2TagId.Tag5:
				return ImageGear.Formats.ImGearJP2TagIDs.JP2ImageResolution;
			case Jpeg2kNative.Jp2TagId.Tag2:
				return ImageGear.Formats.ImGearJP2TagIDs.JP2XML;
			}
			if ((uint)tag >= 4u && (uint)tag <= 30u)
			{
				return (ImageGear.Formats.ImGearJP2TagIDs)tag;
			}
			return ImageGear.Formats.ImGearJP2TagIDs.None;
		}

		/// <summary>
		/// Inverse of the mapping above. A managed tag outside the five named ones and outside 4–30
		/// returns default, the value 0, which no declared Jp2TagId member has.
		/// </summary>
		private static Jpeg2kNative.Jp2TagId Id(ImageGear.Formats.ImGearJP2TagIDs tag)
		{
			switch (tag)
			{
			case ImageGear.Formats.ImGearJP2TagIDs.JP2Signature:
				return Jpeg2kNative.Jp2TagId.Tag100;
			case ImageGear.Formats.ImGearJP2TagIDs.JP2Colourspec:
				return Jpeg2kNative.Jp2TagId.Tag6;
			case ImageGear.Formats.ImGearJP2TagIDs.JP2ImageHeader:
				return Jpeg2kNative.Jp2TagId.Tag3;
			case ImageGear.Formats.ImGearJP2TagIDs.JP2ImageResolution:
				return Jpeg2kNative.Jp2TagId.Tag5;
			case ImageGear.Formats.ImGearJP2TagIDs.JP2XML:
				return Jpeg2kNative.Jp2TagId.Tag2;
			}
			if ((int)tag >= 4 && (int)tag <= 30)
			{
				return (Jpeg2kNative.Jp2TagId)tag;
			}
			return default(Jpeg2kNative.Jp2TagId);
		}

		private static ImageGear.Formats.ImGearJPXTagIDs Id(Jpeg2kNative.JpxTagId tag)
		{
			switch (tag)
			{
			case Jpeg2kNative.JpxTagId.Tag101:
				return ImageGear.Formats.ImGearJPXTagIDs.UUID;
			case Jpeg2kNative.JpxTagId.Tag6:
				return ImageGear.Formats.ImGearJPXTagIDs.JP2Colourspec;
			case Jpeg2kNative.JpxTagId.Tag3:
				return ImageGear.Formats.ImGearJPXTagIDs.JP2ImageHeader;
			case Jpeg2kNative.JpxTagId.Tag11:
				return ImageGear.Formats.ImGearJPXTagIDs.XML;
			case Jpeg2kNative.JpxTagId.Tag2:
				return ImageGear.Formats.ImGearJPXTagIDs.JP2Signature;
			}
			if ((uint)tag >= 4u && (uint)tag <= 30u)
			{
				return (ImageGear.Formats.ImGearJPXTagIDs)tag;
			}
			return ImageGear.Formats.ImGearJPXTagIDs.None;
		}

		private static Jpeg2kNative.JpxTagId Id(ImageGear.Formats.ImGearJPXTagIDs tag)
		{
			switch (tag)
			{
			case ImageGear.Formats.ImGearJPXTagIDs.UUID:
				return Jpeg2kNative.JpxTagId.Tag101;
			case ImageGear.Formats.ImGearJPXTagIDs.JP2Colourspec:
				return Jpeg2kNative.JpxTagId.Tag6;
			case ImageGear.Formats.ImGearJPXTagIDs.JP2ImageHeader:
				return Jpeg2kNative.JpxTagId.Tag3;
			case ImageGear.Formats.ImGearJPXTagIDs.XML:
				return Jpeg2kNative.JpxTagId.Tag11;
			case ImageGear.Formats.ImGearJPXTagIDs.JP2Signature:
				return Jpeg2kNative.JpxTagId.Tag2;
			}
			if ((int)tag >= 4 && (int)tag <= 30)
			{
				return (Jpeg2kNative.JpxTagId)tag;
			}
			return default(Jpeg2kNative.JpxTagId);
		}

		/// <summary>
		/// Translates a native tag code to a managed tag integer for the given format. Formats
		/// other than Jp2 and Jpx yield 0, which ApplyMetadataAction rejects as a bad structure.
		/// </summary>
		private static int Id(Jpeg2kNative.MetadataFormat format, int tag)
		{
			if (format == Jpeg2kNative.MetadataFormat.Jp2)
			{
				return (int)Jpeg2kNative.Id((Jpeg2kNative.Jp2TagId)tag);
			}
			if (format == Jpeg2kNative.MetadataFormat.Jpx)
			{
				return (int)Jpeg2kNative.Id((Jpeg2kNative.JpxTagId)tag);
			}
			return 0;
		}

		private static int Id(ImageGear.Formats.ImGearMetadataFormats format, int tag)
		{
			if (format != ImageGear.Formats.ImGearMetadataFormats.JP2)
			{
				if (format == ImageGear.Formats.ImGearMetadataFormats.JPX)
				{
					Jpeg2kNative.Id((ImageGear.Formats.ImGearJPXTagIDs)tag);
				}
			}
			else
			{
				Jpeg2kNative.Id((ImageGear.Formats.ImGearJP2TagIDs)tag);
			}
			return tag;
		}

		/// <summary>
		/// Subtracts 20 from codes in the declared range. Example: Type23 gives 3, and any code
		/// below 21 or above 35 gives None.
		/// </summary>
		private static ImageGear.Formats.ImGearNativeDataTypes Id(Jpeg2kNative.NativeTypeCode typeCode)
		{
			if (Jpeg2kNative.NativeTypeCode.Type21 <= typeCode && typeCode <= Jpeg2kNative.NativeTypeCode.Type35)
			{
				return (ImageGear.Formats.ImGearNativeDataTypes)((int)typeCode - 20);
			}
			return ImageGear.Formats.ImGearNativeDataTypes.None;
		}

		/// <summary>
		/// Adds 20 to managed values 1 through 15. Any other value returns default, 0, which no
		/// NativeTypeCode member has.
		/// </summary>
		private static Jpeg2kNative.NativeTypeCode Id(ImageGear.Formats.ImGearNativeDataTypes nativeType)
		{
			if ((int)nativeType >= 1 && (int)nativeType <= 15)
			{
				return (Jpeg2kNative.NativeTypeCode)((int)nativeType + 20);
			}
			return default(Jpeg2kNative.NativeTypeCode);
		}

		/// <summary>
		/// The array holds six (native, managed) pairs at even and odd indices. The loop returns
		/// the partner of the first matching even entry, or the input unchanged when nothing
		/// matches. Example: 101 gives 47, 6 gives 1002, and 50 gives 50. This table and the one in
		/// ToNativeTag must stay identical for the two mappings to invert each other.
		/// </summary>
		private static uint ToManagedTag(uint tag)
		{
			uint result = tag;
			uint[] array = new uint[]
			{
				101u,
				47u,
				100u,
				45u,
				6u,
				1002u,
				3u,
				1003u,
				2u,
				1006u,
				11u,
				1007u
			};
			int i = 0;
			while (i < array.Length / 2)
			{
				if (array[i * 2] != tag)
				{
					i++;
				}
				else
				{
					result = array[i * 2 + 1];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Performs the reverse lookup in the same pair table: it matches the odd (managed) entries
		/// and returns the even partner before them. Example: 1003 gives 3, and unmatched values
		/// such as 50 pass through.
		/// </summary>
		private static uint ToNativeTag(uint tag)
		{
			uint[] array = new uint[]
			{
				101u,
				47u,
				100u,
				45u,
				6u,
				1002u,
				3u,
				1003u,
				2u,
				1006u,
				11u,
				1007u
			};
			for (int i = 0; i < array.Length / 2; i++)
			{
				if (array[i * 2 + 1] == tag)
				{
					return array[i * 2];
				}
			}
			return tag;
		}

		/// <summary>
		/// Reports the palette's byte length, four bytes per entry, for example 1024 for an 8-bit
		/// palette.
		/// </summary>
		public static int GetPaletteLength(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (handle.Target as Jpeg2kNative.DibHandle).Bytes.Length;
		}

		/// <summary>
		/// size counts palette entries, so size × 4 bytes are copied in from native memory into a
		/// new array. Example: size 16 copies 64 bytes. Size 0 removes the palette entirely.
		/// </summary>
		public static int SetDibBytes(nint dibPtr, nint data, int size)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			Jpeg2kNative.DibHandle dib = handle.Target as Jpeg2kNative.DibHandle;
			if (size == 0)
			{
				dib.Bytes = null;
			}
			else
			{
				dib.Bytes = new byte[size * 4];
				Marshal.Copy(data, dib.Bytes, 0, size * 4);
			}
			return 0;
		}

		/// <summary>
		/// Writes size × 4 palette bytes to data, so data needs room for that many bytes. size must
		/// not exceed Bytes.Length / 4, or Marshal.Copy throws. With no palette nothing is written,
		/// and the result is still 0.
		/// </summary>
		public static int CopyDibBytes(nint dibPtr, nint data, int size)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			Jpeg2kNative.DibHandle dib = handle.Target as Jpeg2kNative.DibHandle;
			if (dib.Bytes != null)
			{
				Marshal.Copy(dib.Bytes, 0, data, size * 4);
			}
			return 0;
		}

		/// <summary>
		/// Allocates a normal GCHandle, which keeps the DibHandle alive until FreeDibHandle frees
		/// that same pointer. Only channelDepths[0] is used, so every channel gets the first depth;
		/// an empty depth array throws IndexOutOfRangeException.
		/// </summary>
		public static int CreateDibHandle(out nint dibPtr, int width, int height, ImageGear.Core.ImGearColorSpaceIDs colorSpace, int channelCount, int[] channelDepths)
		{
			GCHandle handle = GCHandle.Alloc(new Jpeg2kNative.DibHandle(width, height, colorSpace, channelCount, channelDepths[0]));
			dibPtr = GCHandle.ToIntPtr(handle);
			return 0;
		}

		/// <summary>
		/// Must be called exactly once for each pointer from CreateDibHandle or CreateDibFromPage.
		/// Freeing a handle twice makes GCHandle throw, and after freeing, the pointer is unusable
		/// by every other DIB callback.
		/// </summary>
		public static int FreeDibHandle(nint dibPtr)
		{
			GCHandle.FromIntPtr(dibPtr).Free();
			return 0;
		}

		/// <summary>
		/// Builds a DibHandle that describes the PageContext's raster page: size, color space,
		/// channel count and first channel depth, plus the palette when the page has one. The new
		/// handle is returned through dibPtr and must later go to FreeDibHandle.
		/// </summary>
		public static int CreateDibFromPage(nint iosPtr, out nint dibPtr, nint prepareSavingParams, nint imageControl, int compression, bool useRunEnds)
		{
			GCHandle handle = GCHandle.FromIntPtr(iosPtr);
			ImageGear.Core.ImGearRasterPage raster = (handle.Target as Jpeg2kNative.PageContext).RasterPage;
			Jpeg2kNative.DibHandle dib = new Jpeg2kNative.DibHandle(raster.DIB.Width, raster.DIB.Height, raster.DIB.ColorSpace.Value, raster.DIB.ChannelCount, raster.DIB.ChannelDepths[0]);
			// Writes each palette entry as blue, green, red, reserved. This relies on the
			// constructor's color-space test having allocated Bytes with room for Palette.Length
			// entries.
			if (raster.DIB.Palette != null)
			{
				for (int i = 0; i < raster.DIB.Palette.Length; i++)
				{
					dib.Bytes[i * 4 + 2] = raster.DIB.Palette[i].Red;
					dib.Bytes[i * 4 + 1] = raster.DIB.Palette[i].Green;
					dib.Bytes[i * 4] = raster.DIB.Palette[i].Blue;
					dib.Bytes[i * 4 + 3] = raster.DIB.Palette[i].Reserved;
				}
			}
			GCHandle value = GCHandle.Alloc(dib);
			dibPtr = GCHandle.ToIntPtr(value);
			return 0;
		}

		/// <summary>
		/// Reads five consecutive int32 values in ResolutionInfo order and stores them in the
		/// handle's Resolution. Example: {72, 1, 72, 1, u} gives 72/1 in both directions with units
		/// u.
		/// </summary>
		public static int SetDibResolution(nint dibPtr, nint resolution)
		{
			int[] array = new int[5];
			Marshal.Copy(resolution, array, 0, 5);
			Jpeg2kNative.DibHandle dib = GCHandle.FromIntPtr(dibPtr).Target as Jpeg2kNative.DibHandle;
			dib.Resolution.XNumerator = array[0];
			dib.Resolution.XDenominator = array[1];
			dib.Resolution.YNumerator = array[2];
			dib.Resolution.YDenominator = array[3];
			dib.Resolution.Units = (ImageGear.Core.ImGearResolutionUnits)array[4];
			return 0;
		}

		/// <summary>
		/// Copies size bytes of ICC data into a managed array and attaches a new ImGearColorProfile
		/// built from that copy; the native buffer itself is not kept.
		/// </summary>
		public static int SetIccProfile(nint dibPtr, nint icc, int size)
		{
			byte[] array = new byte[size];
			Marshal.Copy(icc, array, 0, size);
			(GCHandle.FromIntPtr(dibPtr).Target as Jpeg2kNative.DibHandle).ColorProfile = new ImageGear.Core.ImGearColorProfile(array);
			return 0;
		}

		/// <summary>
		/// Parses the ICC bytes only to report their color space; no profile is stored anywhere.
		/// </summary>
		public static int GetIccColorSpace(nint icc, int size, out ImageGear.Core.ImGearColorSpaceIDs colorSpace)
		{
			byte[] array = new byte[size];
			Marshal.Copy(icc, array, 0, size);
			colorSpace = new ImageGear.Core.ImGearColorProfile(array).ColorSpace;
			return 0;
		}

		public static int SetDibSigned(nint dibPtr, bool sign)
		{
			Jpeg2kNative.DibHandle dib = GCHandle.FromIntPtr(dibPtr).Target as Jpeg2kNative.DibHandle;
			dib.IsSigned = sign;
			return 0;
		}

		public static int GetDibSigned(nint dibPtr, out bool sign)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			Jpeg2kNative.DibHandle dib = handle.Target as Jpeg2kNative.DibHandle;
			sign = dib.IsSigned;
			return 0;
		}

		/// <summary>
		/// Returns the handle's Width and is the method behind DibFlushHandler.
		/// </summary>
		public static int GetDibChannelCount(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (handle.Target as Jpeg2kNative.DibHandle).Width;
		}

		/// <summary>
		/// Returns the handle's Height and is the method behind DibCloseHandler.
		/// </summary>
		public static int GetDibBitsPerChannel(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (handle.Target as Jpeg2kNative.DibHandle).Height;
		}

		/// <summary>
		/// Returns the first channel depth, which the constructor also gave to every other channel.
		/// </summary>
		public static int GetDibChannelDepth(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (handle.Target as Jpeg2kNative.DibHandle).ChannelDepths[0];
		}

		/// <summary>
		/// Returns the color-space ID as an integer and is the method behind
		/// GetChannelCountHandler.
		/// </summary>
		public static int GetDibColorSpace(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (int)(handle.Target as Jpeg2kNative.DibHandle).ColorSpace;
		}

		/// <summary>
		/// Returns ChannelCount and is the method behind GetDibWidthHandler.
		/// </summary>
		public static int GetDibWidth(nint dibPtr)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			return (handle.Target as Jpeg2kNative.DibHandle).ChannelCount;
		}

		/// <summary>
		/// Copies the first channelCount depths to buffer as 32-bit ints; channelCount 3 writes 12
		/// bytes. A channelCount larger than ChannelDepths.Length makes Marshal.Copy throw.
		/// </summary>
		public static int CopyDibRow(nint dibPtr, int channelCount, nint buffer)
		{
			GCHandle handle = GCHandle.FromIntPtr(dibPtr);
			Marshal.Copy((handle.Target as Jpeg2kNative.DibHandle).ChannelDepths, 0, buffer, channelCount);
			return 0;
		}

		/// <summary>
		/// Answers two attribute IDs from the page. ID 18 writes a zero int, ID 4 writes the page
		/// DIB's resolution as a ResolutionInfo, and any other ID writes nothing. The return value
		/// is false on every path.
		/// </summary>
		public static bool GetPageAttribute(nint ios, int attributeId, nint attributeValue)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			if (attributeId != 18)
			{
				if (attributeId == 4)
				{
					Jpeg2kNative.ResolutionInfo resolution = new Jpeg2kNative.ResolutionInfo(context.RasterPage.DIB.ImageResolution);
					// fDeleteOld is false, so attributeValue is treated as raw memory and nothing
					// already in it is freed first.
					Marshal.StructureToPtr(resolution, attributeValue, false);
				}
			}
			else
			{
				Marshal.WriteInt32(attributeValue, 0);
			}
			return false;
		}

		/// <summary>
		/// Copies size ICC bytes into a new ColorProfile on the page, replacing any existing
		/// profile. The icc pointer is neither kept nor freed here.
		/// </summary>
		public static void SetPageColorProfile(nint ios, nint icc, int size)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			byte[] array = new byte[size];
			Marshal.Copy(icc, array, 0, size);
			context.RasterPage.ColorProfile = new ImageGear.Core.ImGearColorProfile(array);
		}

		/// <summary>
		/// Hands the page's ICC profile to native code as a fresh ExportedMalloc block of the
		/// profile's length. With no profile, both outputs are zero. Ownership of the block passes
		/// with the pointer, and nothing here frees it.
		/// </summary>
		public static void GetPageColorProfile(nint ios, out nint icc, out int size)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			if (context.RasterPage.ColorProfile != null)
			{
				size = context.RasterPage.ColorProfile.ProfileData.Length;
				icc = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(context.RasterPage.ColorProfile.ProfileData, 0, icc, size);
				return;
			}
			icc = IntPtr.Zero;
			size = 0;
		}

		/// <summary>
		/// Copies one row of the page's DIB into ColorBuffer and returns that buffer's address. The
		/// same buffer is overwritten on every call, so the caller must consume a row before
		/// requesting the next. Returns false after a copy and true when any exception occurs, with
		/// rowData then left zero.
		/// </summary>
		public static bool ReadPageRaster(nint ios, int row, out nint rowData)
		{
			rowData = IntPtr.Zero;
			try
			{
				GCHandle handle = GCHandle.FromIntPtr(ios);
				Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
				// For run-length bilevel DIBs, the row's int[] content and a byte row padded to a
				// 32-bit boundary go to Palettes.D.a, and that byte row is what gets copied.
				// Example: width 100 gives (100 + 31) & −32 = 128 bits, which is 16 bytes.
				if (context.RasterPage.DIB is BilevelRunLengthDIB)
				{
					ImageGear.Core.ImGearArrayRef raster = context.RasterPage.DIB.GetRaster(row);
					byte[] array = new byte[(context.RasterPage.DIB.Width + 31 & -32) >> 3];
					Palettes.D.a((int[])raster.Content, array, 0, array.Length);
					Marshal.Copy(array, 0, context.ColorBuffer, array.Length);
				}
				else
				{
					System.Array content = context.RasterPage.DIB.GetRaster(row).Content;
					// The copy length is the offset difference between rows 1 and 0, counted in
					// array elements; with a single row, the whole content array is used. For
					// short[] content the count is in 16-bit elements, so ColorBuffer must hold
					// twice that many bytes.
					int length = (context.RasterPage.DIB.Height <= 1) ? content.Length : (context.RasterPage.DIB.GetRaster(1).Offset - context.RasterPage.DIB.GetRaster(0).Offset);
					ImageGear.Core.ImGearArrayRef raster = context.RasterPage.DIB.GetRaster(row);
					int offset = raster.Offset;
					// Only byte and short element arrays are copied. Any other element type leaves
					// ColorBuffer as it was, yet its address is still returned.
					if (content is byte[])
					{
						Marshal.Copy(content as byte[], offset, context.ColorBuffer, length);
					}
					else if (content is short[])
					{
						Marshal.Copy(content as short[], offset, context.ColorBuffer, length);
					}
				}
				rowData = context.ColorBuffer;
				return false;
			}
			catch (Exception)
			{
			}
			return true;
		}

		/// <summary>
		/// Despite its name, this writes one decoded row into the page. It is registered as the
		/// row-write callback. The row comes in the layout ReadPageRaster hands over on save.
		/// </summary>
		public static int GetDibHeight(nint ios, nint buffer, int row, int length)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			ImageGear.Core.ImGearDIB dib = context.RasterPage.DIB;
			// For bilevel run-length rows, the length packed bytes pass through
			// RunLengthHelpers.CreateRuns, PackedBitsToRuns and TrimRuns for dib.Width pixels, and
			// the result replaces Rows[row].
			if (dib is BilevelRunLengthDIB)
			{
				byte[] array = new byte[length];
				Marshal.Copy(buffer, array, 0, length);
				int[] runs = Imaging.RunLengthHelpers.CreateRuns(dib.Width);
				Imaging.RunLengthHelpers.PackedBitsToRuns(array, 0, runs, dib.Width);
				((BilevelRunLengthDIB)dib).Rows[row] = Imaging.RunLengthHelpers.TrimRuns(runs);
			}
			else
			{
				ImageGear.Core.ImGearArrayRef raster = dib.GetRaster(row);
				if (raster.Content is byte[])
				{
					Marshal.Copy(buffer, raster.Content as byte[], raster.Offset, length);
				}
				else if (raster.Content is short[])
				{
					// length arrives in bytes, so it is halved for short rows; 200 bytes fill 100
					// elements starting at the row's offset.
					Marshal.Copy(buffer, raster.Content as short[], raster.Offset, length / 2);
				}
			}
			return 0;
		}

		/// <summary>
		/// Always returns 1 without touching either buffer, the same code ConvertRowBits uses for
		/// "not converted".
		/// </summary>
		public static int NoOpRowConvert(int channelCount, int channelDepth, int pixelCount, nint source, nint destination, int destinationSize)
		{
			return 1;
		}

		/// <summary>
		/// Handles only 1-channel, 1-bit rows with non-null buffers and a positive pixel count;
		/// every other case returns 1 and writes nothing. It reads the 32-bit-padded source row and
		/// passes it to Palettes.D.A with min(pixelCount, destinationSize) as the count, then
		/// copies destinationSize bytes out. Example: 100 pixels read 16 source bytes, and
		/// destinationSize 100 writes 100 bytes.
		/// </summary>
		public static int ConvertRowBits(int channelCount, int channelDepth, int pixelCount, nint source, nint destination, int destinationSize)
		{
			if (channelCount == 1 && channelDepth == 1 && source != IntPtr.Zero && destination != IntPtr.Zero)
			{
				if (pixelCount > 0)
				{
					int byteCount = (pixelCount + 31 & -32) >> 3;
					byte[] array = new byte[byteCount];
					Marshal.Copy(source, array, 0, byteCount);
					byte[] array2 = new byte[destinationSize];
					Palettes.D.A(array, 0, array2, 0, Math.Min(pixelCount, destinationSize));
					Marshal.Copy(array2, 0, destination, destinationSize);
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Decodes the native ANSI message and passes it to ImGearException.ThrowError with the
		/// user-defined error code.
		/// </summary>
		public static int ReportError(int code, nint description)
		{
			string text = Marshal.PtrToStringAnsi(description);
			ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_NET_USER_DEFINED, text);
			return 0;
		}

		/// <summary>
		/// Decodes the native ANSI message and passes it to ImGearWarning.D with the same
		/// user-defined code, then returns 0.
		/// </summary>
		public static int ReportWarning(int code, nint description)
		{
			string text = Marshal.PtrToStringAnsi(description);
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_NET_USER_DEFINED, text);
			return 0;
		}

		/// <summary>
		/// Clamps the request to Reader.JB − Reader.GB, takes that many bytes from Reader.LC and
		/// copies them to buffer, returning the count, or 0 if anything throws. Example: 4096
		/// requested with a difference of 100 gives 100. With a zero buffer, LC still runs but
		/// nothing is copied.
		/// </summary>
		public static int ReadIosBytes(nint ios, nint buffer, int bytesToRead)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			int count = Math.Min(bytesToRead, (int)(context.Reader.JB - context.Reader.GB));
			try
			{
				byte[] array = context.Reader.LC(count);
				if (buffer != IntPtr.Zero && count > 0)
				{
					Marshal.Copy(array, 0, buffer, count);
				}
			}
			catch (Exception)
			{
				count = 0;
			}
			return count;
		}

		/// <summary>
		/// Copies bytesToWrite bytes out of native memory into a managed array and passes it to
		/// Reader.IB. Returns bytesToWrite, or 0 when any step throws.
		/// </summary>
		public static int WriteIosBytes(nint ios, nint buffer, int bytesToWrite)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			int result = bytesToWrite;
			try
			{
				byte[] array = new byte[bytesToWrite];
				Marshal.Copy(buffer, array, 0, bytesToWrite);
				context.Reader.IB(array);
			}
			catch (Exception)
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// flag selects the origin by index: 0 is RDB.Begin, 1 is RDB.Current and 2 is RDB.End, and
		/// offset and origin go to Reader.OB. Any exception makes the result false, including a
		/// flag outside 0–2, because the array index sits inside the try.
		/// </summary>
		public static bool SeekIos(nint ios, int offset, int flag)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			bool result = true;
			RDB[] array = new RDB[]
			{
				RDB.Begin,
				RDB.Current,
				RDB.End
			};
			try
			{
				context.Reader.OB((long)offset, array[flag]);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns the Reader's GB value converted to int; this method sits behind the iosClose
		/// slot.
		/// </summary>
		public static int GetPageBitsPerChannel(nint ios)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			return (int)(handle.Target as Jpeg2kNative.PageContext).Reader.GB;
		}

		/// <summary>
		/// Creates a tree node for format and tag and makes it the current tree. With no current
		/// tree it becomes the head's only child, so a head already holding a leaf or a tree is
		/// reported through ThrowError as a bad structure, with a different message for each case.
		/// Inside a tree, the new node is appended after the existing children and childIndex
		/// resets to 0 for its own children.
		/// </summary>
		private static ImageGear.Core.ImGearMetadataTree OpenTree(Jpeg2kNative.PageContext context, ImageGear.Formats.ImGearMetadataFormats format, int tag, ref int childIndex)
		{
			ImageGear.Core.ImGearMetadataTree tree = new ImageGear.Core.ImGearMetadataTree(format, tag);
			if (context.CurrentTree == null)
			{
				if (context.MetadataHead.Child != null)
				{
					if (context.MetadataHead.Child is ImageGear.Core.ImGearMetadataLeaf)
					{
						ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(924));
					}
					else
					{
						ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(1072));
					}
				}
				context.CurrentTree = tree;
				context.MetadataHead.Child = tree;
			}
			else
			{
				context.CurrentTree.Children.Add(tree);
				context.CurrentTree = tree;
				childIndex = 0;
			}
			return tree;
		}

		/// <summary>
		/// JP2XML values are decoded as UTF-8 from exactly length bytes, and every other tag reads
		/// length ANSI characters. A zero pointer gives an empty string when length is 0; otherwise
		/// it logs a warning and returns null.
		/// </summary>
		private static string ReadStringValue(nint value, uint length, int tag)
		{
			if (value != IntPtr.Zero)
			{
				if (tag == (int)ImageGear.Formats.ImGearJP2TagIDs.JP2XML)
				{
					byte[] array = new byte[length];
					Marshal.Copy(value, array, 0, (int)length);
					return Encoding.UTF8.GetString(array);
				}
				return Marshal.PtrToStringAnsi(value, (int)length);
			}
			else
			{
				if (length != 0u)
				{
					ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1147));
					return null;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Copies length 32-bit ints from native memory. A zero pointer with length 0 gives an
		/// empty array, and with any other length it logs a warning and returns null.
		/// ReadFloatArray and ReadByteArray below follow the same rule.
		/// </summary>
		private static int[] ReadIntArray(nint value, uint length)
		{
			if (value != IntPtr.Zero)
			{
				int[] array = new int[(int)length];
				Marshal.Copy(value, array, 0, (int)length);
				return array;
			}
			if (length == 0u)
			{
				return new int[0];
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1218));
			return null;
		}

		private static float[] ReadFloatArray(nint value, uint length)
		{
			if (value != IntPtr.Zero)
			{
				float[] array = new float[(int)length];
				Marshal.Copy(value, array, 0, (int)length);
				return array;
			}
			if (length == 0u)
			{
				return new float[0];
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1287));
			return null;
		}

		private static byte[] ReadByteArray(nint value, uint length)
		{
			if (value != IntPtr.Zero)
			{
				byte[] array = new byte[(int)length];
				Marshal.Copy(value, array, 0, (int)length);
				return array;
			}
			if (length == 0u)
			{
				return new byte[0];
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1356));
			return null;
		}

		/// <summary>
		/// Unlike the other readers, a zero pointer always yields an empty array, whatever length
		/// says, and no warning is logged.
		/// </summary>
		private static byte[] ReadRawBytes(nint value, uint length)
		{
			if (value != IntPtr.Zero)
			{
				byte[] array = new byte[(int)length];
				Marshal.Copy(value, array, 0, (int)length);
				return array;
			}
			return new byte[0];
		}

		/// <summary>
		/// Marshals a string leaf into a zero-terminated ExportedMalloc block holding the bytes
		/// IBB.A returns. count excludes the terminator and size includes it, so 5 bytes give count
		/// 5 and size 6. Null data, or data that is not a string, logs a warning and leaves all
		/// three outputs zero.
		/// </summary>
		private static void WriteStringLeaf(ImageGear.Core.ImGearMetadataLeaf leaf, out nint value, out int count, out int size)
		{
			value = IntPtr.Zero;
			count = 0;
			size = 0;
			if (leaf.Data == null)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1464));
				return;
			}
			if (leaf.Data is string)
			{
				byte[] bytes = IBB.A((string)leaf.Data);
				value = Jpeg2kNative.ExportedMalloc(bytes.Length + 1);
				Marshal.Copy(bytes, 0, value, bytes.Length);
				Marshal.WriteByte(value, bytes.Length, 0);
				count = bytes.Length;
				size = count + 1;
				return;
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1483));
		}

		/// <summary>
		/// count is in elements and size in bytes: a single int gives 1 and 4, and an int[] of 3
		/// gives 3 and 12. Null data or another type logs a warning with all outputs zero.
		/// </summary>
		private static void WriteIntLeaf(ImageGear.Core.ImGearMetadataLeaf leaf, out nint value, out int count, out int size)
		{
			value = IntPtr.Zero;
			count = 0;
			size = 0;
			if (leaf.Data == null)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1464));
				return;
			}
			if (leaf.Data is int)
			{
				size = 4;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.WriteInt32(value, (int)leaf.Data);
				count = 1;
				return;
			}
			if (leaf.Data is int[])
			{
				int[] array = (int[])leaf.Data;
				count = array.Length;
				size = count * 4;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(array, 0, value, array.Length);
				return;
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1514));
		}

		/// <summary>
		/// Mirrors WriteIntLeaf for float and float[] data, at 4 bytes per element.
		/// </summary>
		private static void WriteFloatLeaf(ImageGear.Core.ImGearMetadataLeaf leaf, out nint value, out int count, out int size)
		{
			value = IntPtr.Zero;
			count = 0;
			size = 0;
			if (leaf.Data == null)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1464));
				return;
			}
			if (leaf.Data is float)
			{
				count = 1;
				size = 4;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(new float[]
				{
					(float)leaf.Data
				}, 0, value, 1);
				return;
			}
			if (leaf.Data is float[])
			{
				float[] array = (float[])leaf.Data;
				count = array.Length;
				size = count * 4;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(array, 0, value, array.Length);
				return;
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1543));
		}

		/// <summary>
		/// A single byte gives count and size 1, and byte[] data gives count and size equal to its
		/// length.
		/// </summary>
		private static void WriteByteLeaf(ImageGear.Core.ImGearMetadataLeaf leaf, out nint value, out int count, out int size)
		{
			value = IntPtr.Zero;
			count = 0;
			size = 0;
			if (leaf.Data == null)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1464));
				return;
			}
			if (leaf.Data is byte)
			{
				count = 1;
				size = 1;
				value = Jpeg2kNative.ExportedMalloc(1);
				Marshal.WriteByte(value, (byte)leaf.Data);
				return;
			}
			if (leaf.Data is byte[])
			{
				byte[] array = (byte[])leaf.Data;
				count = array.Length;
				size = count;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(array, 0, value, array.Length);
				return;
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1572));
		}

		/// <summary>
		/// Accepts only byte[] data; a lone byte, which WriteByteLeaf accepts, is reported here as
		/// a wrong type.
		/// </summary>
		private static void WriteBytesLeaf(ImageGear.Core.ImGearMetadataLeaf leaf, out nint value, out int count, out int size)
		{
			value = IntPtr.Zero;
			count = 0;
			size = 0;
			if (leaf.Data == null)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1464));
				return;
			}
			if (leaf.Data is byte[])
			{
				byte[] array = (byte[])leaf.Data;
				count = array.Length;
				size = count;
				value = Jpeg2kNative.ExportedMalloc(size);
				Marshal.Copy(array, 0, value, array.Length);
				return;
			}
			ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(1425) + leaf.Name + StringTable.ReadString(1601));
		}

		/// <summary>
		/// Converts one native value into a metadata leaf. valueType first maps to a managed type
		/// by subtracting 20, and an unmapped code is reported as a bad structure. Byte, int and
		/// float arrays with exactly one element are stored as the bare scalar, so a one-int value
		/// becomes an int leaf rather than int[1]; strings and raw bytes are stored as read. The
		/// leaf writers accept both shapes on the way back.
		/// </summary>
		private static ImageGear.Core.ImGearMetadataLeaf CreateLeaf(Jpeg2kNative.PageContext context, ImageGear.Formats.ImGearMetadataFormats format, int tag, uint valueType, nint value, uint length, bool readOnly, string name)
		{
			ImageGear.Formats.ImGearNativeDataTypes nativeType = Jpeg2kNative.Id((Jpeg2kNative.NativeTypeCode)valueType);
			if (nativeType == ImageGear.Formats.ImGearNativeDataTypes.None)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(1626));
			}
			object data = null;
			switch (nativeType)
			{
			case ImageGear.Formats.ImGearNativeDataTypes.UI8:
			{
				byte[] bytes = Jpeg2kNative.ReadByteArray(value, length);
				if (bytes.Length == 1)
				{
					data = bytes[0];
					break;
				}
				data = bytes;
				break;
			}
			case ImageGear.Formats.ImGearNativeDataTypes.T6X:
			{
				int[] ints = Jpeg2kNative.ReadIntArray(value, length);
				if (ints.Length == 1)
				{
					data = ints[0];
					break;
				}
				data = ints;
				break;
			}
			case ImageGear.Formats.ImGearNativeDataTypes.T3U:
				data = Jpeg2kNative.ReadStringValue(value, length, tag);
				break;
			case ImageGear.Formats.ImGearNativeDataTypes.T4D:
			{
				float[] floats = Jpeg2kNative.ReadFloatArray(value, length);
				if (floats.Length == 1)
				{
					data = floats[0];
					break;
				}
				data = floats;
				break;
			}
			case ImageGear.Formats.ImGearNativeDataTypes.T4R:
				data = Jpeg2kNative.ReadRawBytes(value, length);
				break;
			default:
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_NET_INVALID_ARGUMENT, StringTable.ReadString(1723) + nativeType.ToString() + StringTable.ReadString(1762));
				break;
			}
			return new ImageGear.Core.ImGearMetadataLeaf(format, tag, data, nativeType, readOnly, name);
		}

		/// <summary>
		/// Builds the page metadata tree from one native item per call. The incoming formatId is
		/// replaced by the head's own format, and itemId is translated into a managed tag for that
		/// format; a translated tag of 0 is rejected. itemType then chooses the step, and every
		/// path that returns gives false.
		/// </summary>
		public static bool ApplyMetadataAction(nint ios, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue)
		{
			// ios must be the GCHandle pointer to the PageContext; a zero pointer throws
			// ArgumentNullException before FromIntPtr is reached.
			if (ios == IntPtr.Zero)
			{
				throw new ArgumentNullException(StringTable.ReadString(1811), StringTable.ReadString(1818));
			}
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			ImageGear.Formats.ImGearMetadataFormats format = context.MetadataHead.Format;
			formatId = (int)Jpeg2kNative.Id(format);
			int tag = Jpeg2kNative.Id((Jpeg2kNative.MetadataFormat)formatId, (int)itemId);
			if (tag == 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(1921));
			}
			string name;
			ImageGear.Core.IImGearMetadataDictRecord record = ImageGear.Core.ImGearMetadataDictionary.LookUp(format, tag);
			// Uses the dictionary name unless it equals one particular StringTable entry; in that
			// case the native itemName is used when it is supplied.
			if (record.Name == StringTable.ReadString(1988) && itemName != IntPtr.Zero)
			{
				name = Marshal.PtrToStringAnsi(itemName);
			}
			else
			{
				name = record.Name;
			}
			Jpeg2kNative.MetadataAction action = (Jpeg2kNative.MetadataAction)itemType;
			switch (action)
			{
			case Jpeg2kNative.MetadataAction.EnterTree:
				context.CurrentTree = Jpeg2kNative.OpenTree(context, format, tag, ref context.ChildIndex);
				break;
			case Jpeg2kNative.MetadataAction.Leaf:
			{
				ImageGear.Core.ImGearMetadataLeaf leaf = Jpeg2kNative.CreateLeaf(context, format, tag, valueType, itemValue, (uint)valueLength, readOnlyValue, name);
				// Inserting at ChildIndex keeps leaves in arrival order around subtrees, because
				// ExitTree sets the index just past the closed subtree. Example: Enter A, Leaf x,
				// Enter B, Leaf y, Exit B, Leaf z, Exit A builds A{x, B{y}, z}; Exit B sets
				// ChildIndex to 2, so z lands after B.
				context.CurrentTree.Children.Insert(context.ChildIndex++, leaf);
				break;
			}
			case Jpeg2kNative.MetadataAction.ExitTree:
			{
				if (context.CurrentTree == null)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(1626));
				}
				// The exit item's tag must match the tree being closed, so exits must arrive in
				// the reverse order of their enters.
				if (tag != context.CurrentTree.Tag)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(2003));
				}
				// When Parent is not an ImGearMetadataTree, CurrentTree becomes null and
				// ChildIndex keeps its value, which returns the builder to head level.
				ImageGear.Core.ImGearMetadataTree parent = context.CurrentTree.Parent as ImageGear.Core.ImGearMetadataTree;
				if (parent != null)
				{
					context.ChildIndex = parent.Children.IndexOf(context.CurrentTree) + 1;
				}
				context.CurrentTree = parent;
				break;
			}
			default:
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_STRUCT, StringTable.ReadString(2130));
				break;
			}
			return false;
		}

		/// <summary>
		/// Adapts ApplyMetadataAction to the int-returning metadataWrite slot, mapping false to 0
		/// and true to 1.
		/// </summary>
		public static int ApplyMetadataActionResult(nint ios, int memTag, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue)
		{
			if (!Jpeg2kNative.ApplyMetadataAction(ios, formatId, itemName, itemId, itemType, itemValue, valueType, valueLength, readOnlyValue))
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Positions the cursor on the page's existing metadata for an update. itemType 1 clears
		/// CurrentTree, so the search restarts at the root tree under RasterPage.Metadata. The item
		/// ID is translated with ToManagedTag, and if a child with that tag exists, CurrentTree
		/// moves to it. With itemType 1 the cursor stays there; any other type then steps to
		/// CurrentTree's parent when there is one. ChildIndex ends at 0 and the result is always
		/// true.
		/// </summary>
		public static bool SeekMetadataNode(nint ios, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue, nint newItemValue, nint newValueType, nint newValueLength)
		{
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			if (itemType == 1u)
			{
				context.CurrentTree = null;
			}
			ImageGear.Core.ImGearMetadataTree tree = context.CurrentTree;
			if (tree == null)
			{
				tree = context.CurrentTree = context.RasterPage.Metadata.Child as ImageGear.Core.ImGearMetadataTree;
			}
			itemId = Jpeg2kNative.ToManagedTag(itemId);
			if (tree.Children.LookUp((int)itemId) != null)
			{
				context.CurrentTree = tree.Children.LookUp((int)itemId) as ImageGear.Core.ImGearMetadataTree;
			}
			if (itemType == 1u)
			{
				context.ChildIndex = 0;
			}
			else
			{
				if (context.CurrentTree.Parent != null)
				{
					context.CurrentTree = context.CurrentTree.Parent as ImageGear.Core.ImGearMetadataTree;
				}
				context.ChildIndex = 0;
			}
			return true;
		}

		/// <summary>
		/// Supplies the page's current value for one item the native writer is about to emit.
		/// itemId and formatId both pass through ToManagedTag, the item is looked up among
		/// CurrentTree's children, and the data is copied into a new ExportedMalloc block chosen by
		/// valueType − 20. When the item is found and copied, valueChanged is set. Otherwise the
		/// outputs echo the incoming type and length with no buffer. Returns 0 on every path.
		/// </summary>
		public static int ReadMetadataValue(nint ios, int memTag, int formatId, nint itemName, uint itemId, uint itemType, nint itemValue, uint valueType, int valueLength, bool readOnlyValue, out nint newValue, out uint newValueType, out int newValueLength, out int bufferSize, out bool valueChanged)
		{
			itemId = Jpeg2kNative.ToManagedTag(itemId);
			formatId = (int)Jpeg2kNative.ToManagedTag((uint)formatId);
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			ImageGear.Core.ImGearMetadataTree tree = context.CurrentTree;
			valueChanged = false;
			newValueType = valueType;
			bufferSize = valueLength;
			newValueLength = valueLength;
			newValue = IntPtr.Zero;
			ImageGear.Core.ImGearMetadataNode node = tree.Children.LookUp((int)itemId);
			// Starting at −1 makes the increment below give 0 when the item is not found; an item
			// at index 3 leaves ChildIndex at 4.
			context.ChildIndex = -1;
			for (int i = 0; i < tree.Children.Count; i++)
			{
				if (tree.Children[i] == node)
				{
					context.ChildIndex = i;
				}
			}
			context.ChildIndex++;
			if (node != null)
			{
				// valueType is the native code, so 23 gives managed 3. A code that matches no case
				// below leaves the echoed outputs as they are.
				ImageGear.Formats.ImGearNativeDataTypes nativeType = (ImageGear.Formats.ImGearNativeDataTypes)(int)(valueType - 20u);
				switch (nativeType)
				{
				case ImageGear.Formats.ImGearNativeDataTypes.T3U:
				{
					ImageGear.Core.ImGearMetadataLeaf leaf = node as ImageGear.Core.ImGearMetadataLeaf;
					if (leaf == null)
					{
						return 0;
					}
					// JP2XML leaves holding a byte[] are copied as they are, followed by two zero
					// bytes that bufferSize counts and newValueLength does not; 10 bytes give
					// length 10 and buffer 12.
					if (node.Tag == (int)ImageGear.Formats.ImGearJP2TagIDs.JP2XML)
					{
						byte[] array = leaf.Data as byte[];
						if (array != null)
						{
							bufferSize = array.Length + 2;
							newValueLength = array.Length;
							newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
							Marshal.Copy(array, 0, newValue, newValueLength);
							Marshal.WriteInt16(newValue, newValueLength, 0);
							valueChanged = true;
							return 0;
						}
					}
					string text = leaf.Data as string;
					// Empty or non-string data returns with valueChanged false, so the native
					// value is kept.
					if (string.IsNullOrEmpty(text))
					{
						return 0;
					}
					// itemType 2 strings are encoded as UTF-8 and zero-terminated. Others go
					// through ANSI with a single NUL, which is counted in the length.
					if (itemType == 2u)
					{
						byte[] array2 = App.ByteConversion.ByteStringCodec.UTF8BufferEncode(text);
						bufferSize = array2.Length + 2;
						newValueLength = array2.Length;
						newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
						Marshal.Copy(array2, 0, newValue, newValueLength);
						Marshal.WriteInt16(newValue, newValueLength, 0);
						valueChanged = true;
						return 0;
					}
					// On the ANSI path, length and buffer both count the terminating zero, so
					// "abc" gives 4. The StringToHGlobalAnsi block is freed after its bytes move
					// into an ExportedMalloc block.
					bufferSize = (newValueLength = text.Length + 1);
					newValue = Marshal.StringToHGlobalAnsi(text);
					byte[] array3 = new byte[bufferSize];
					Marshal.Copy(newValue, array3, 0, bufferSize);
					Marshal.FreeHGlobal(newValue);
					newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
					Marshal.Copy(array3, 0, newValue, bufferSize);
					valueChanged = true;
					break;
				}
				case ImageGear.Formats.ImGearNativeDataTypes.T6X:
				{
					// An int[] leaf copies all elements at 4 bytes each. Any other data is unboxed
					// as a single int, so data of a different type throws InvalidCastException.
					int[] array6 = (node as ImageGear.Core.ImGearMetadataLeaf).Data as int[];
					if (array6 != null)
					{
						bufferSize = 4 * array6.Length;
						newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
						Marshal.Copy(array6, 0, newValue, array6.Length);
						valueChanged = true;
						break;
					}
					bufferSize = 4;
					newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
					Marshal.WriteInt32(newValue, (int)(node as ImageGear.Core.ImGearMetadataLeaf).Data);
					valueChanged = true;
					break;
				}
				case ImageGear.Formats.ImGearNativeDataTypes.T4D:
				{
					// A float[] is copied whole, and a scalar float is wrapped in a one-element
					// array, giving a 4-byte buffer.
					float[] array4 = (node as ImageGear.Core.ImGearMetadataLeaf).Data as float[];
					if (array4 != null)
					{
						bufferSize = 4 * array4.Length;
						newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
						Marshal.Copy(array4, 0, newValue, array4.Length);
						valueChanged = true;
						break;
					}
					float[] array5 = new float[]
					{
						(float)(node as ImageGear.Core.ImGearMetadataLeaf).Data
					};
					bufferSize = 4 * array5.Length;
					newValue = Jpeg2kNative.ExportedMalloc(4 * array5.Length);
					Marshal.Copy(array5, 0, newValue, array5.Length);
					valueChanged = true;
					break;
				}
				// Only byte[] data is copied, with bufferSize equal to its length; any other data
				// leaves valueChanged false.
				case ImageGear.Formats.ImGearNativeDataTypes.UI8:
				case ImageGear.Formats.ImGearNativeDataTypes.T4R:
					if ((node as ImageGear.Core.ImGearMetadataLeaf).Data is byte[])
					{
						byte[] array7 = (node as ImageGear.Core.ImGearMetadataLeaf).Data as byte[];
						bufferSize = array7.Length;
						newValue = Jpeg2kNative.ExportedMalloc(bufferSize);
						Marshal.Copy(array7, 0, newValue, array7.Length);
						valueChanged = true;
					}
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Enumerator form of ReadMetadataCursor for the metadataEnum slot. It forwards the out
		/// values and returns the cursor's valueChanged flag as "more items follow". A positive
		/// cursor result is reported as a bad value.
		/// </summary>
		public static bool ReadMetadataNext(nint ios, int formatId, out nint itemName, out uint itemId, out uint itemType, out nint itemValue, out uint valueType, out int valueLength, out bool readOnlyValue)
		{
			bool result = false;
			int bufferSize;
			if (Jpeg2kNative.ReadMetadataCursor(ios, 0, formatId, out itemName, out itemId, out itemType, out itemValue, out valueType, out valueLength, out readOnlyValue, out bufferSize, out result) > 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.ERROR_METADATA_BAD_VALUE, StringTable.ReadString(2185));
			}
			return result;
		}

		/// <summary>
		/// Walks the metadata under MetadataHead depth-first, one item per call, keeping its place
		/// in CurrentTree and ChildIndex. Each call reports EnterTree (1) on stepping into a
		/// subtree, Leaf (2) with its value marshalled into a new native buffer, or ExitTree (3)
		/// when a tree's children run out. valueChanged stays true while more items follow. It is
		/// false after the root's ExitTree, when the head holds a single leaf, or when the head is
		/// empty.
		/// </summary>
		public static int ReadMetadataCursor(nint ios, int memTag, int formatId, out nint itemName, out uint itemId, out uint itemType, out nint itemValue, out uint valueType, out int valueLength, out bool readOnlyValue, out int bufferSize, out bool valueChanged)
		{
			if (ios == IntPtr.Zero)
			{
				throw new ArgumentNullException(StringTable.ReadString(1811), StringTable.ReadString(1818));
			}
			GCHandle handle = GCHandle.FromIntPtr(ios);
			Jpeg2kNative.PageContext context = handle.Target as Jpeg2kNative.PageContext;
			ImageGear.Core.ImGearMetadataNode node;
			Jpeg2kNative.MetadataAction action;
			// A null CurrentTree means the walk starts at the head. After the root's ExitTree it
			// is null again, so a further call starts the walk over.
			if (context.CurrentTree == null)
			{
				ImageGear.Core.ImGearMetadataNode child = context.MetadataHead.Child;
				bool hasChild = child != null;
				if (hasChild)
				{
					itemId = (uint)Jpeg2kNative.Id(context.MetadataHead.Format, context.MetadataHead.Child.Tag);
					bool isLeaf = context.MetadataHead.Child is ImageGear.Core.ImGearMetadataLeaf;
					if (isLeaf)
					{
						ImageGear.Core.ImGearMetadataNode leafChild = context.MetadataHead.Child;
						valueChanged = false;
						node = leafChild;
						action = Jpeg2kNative.MetadataAction.Leaf;
					}
					else
					{
						context.CurrentTree = (context.MetadataHead.Child as ImageGear.Core.ImGearMetadataTree);
						ImageGear.Core.ImGearMetadataNode treeChild = context.CurrentTree;
						action = Jpeg2kNative.MetadataAction.EnterTree;
						context.ChildIndex = 0;
						node = treeChild;
						valueChanged = true;
					}
				}
				else
				{
					// For an empty head, the walk reports one item with the ExitTree code, zero ID
					// and no value, and valueChanged false ends the walk.
					node = null;
					action = Jpeg2kNative.MetadataAction.None;
					itemName = IntPtr.Zero;
					itemId = 0u;
					itemType = 3u;
					itemValue = IntPtr.Zero;
					valueType = 0u;
					valueLength = 0;
					readOnlyValue = false;
					bufferSize = 0;
					valueChanged = false;
					return 0;
				}
			}
			else
			{
				// Once ChildIndex passes the last child, the current tree is closed and ChildIndex
				// moves just past it in the parent, so the walk resumes with its next sibling.
				bool atEnd = context.ChildIndex >= context.CurrentTree.Children.Count;
				if (atEnd)
				{
					node = context.CurrentTree;
					action = Jpeg2kNative.MetadataAction.ExitTree;
					ImageGear.Core.ImGearMetadataTree parent = context.CurrentTree.Parent as ImageGear.Core.ImGearMetadataTree;
					bool isRoot = parent == null;
					if (isRoot)
					{
						context.CurrentTree = null;
						context.ChildIndex = 0;
						valueChanged = false;
					}
					else
					{
						context.ChildIndex = parent.Children.IndexOf(context.CurrentTree) + 1;
						context.CurrentTree = parent;
						valueChanged = true;
					}
				}
				else
				{
					// Example for A{x, B{y}}: successive calls report Enter A, Leaf x, Enter B,
					// Leaf y, Exit B, then Exit A, the last with valueChanged false.
					node = context.CurrentTree.Children[context.ChildIndex++];
					valueChanged = true;
					bool isTree = node is ImageGear.Core.ImGearMetadataTree;
					if (isTree)
					{
						action = Jpeg2kNative.MetadataAction.EnterTree;
						context.CurrentTree = (ImageGear.Core.ImGearMetadataTree)node;
						context.ChildIndex = 0;
					}
					else
					{
						action = Jpeg2kNative.MetadataAction.Leaf;
					}
				}
			}
			// Trees report only their tag and the action code; leaves always report itemType 2 and
			// the tag stored on the node.
			bool nodeIsTree = node is ImageGear.Core.ImGearMetadataTree;
			if (nodeIsTree)
			{
				ImageGear.Core.ImGearMetadataTree tree = (ImageGear.Core.ImGearMetadataTree)node;
				itemName = IntPtr.Zero;
				itemId = (uint)tree.Tag;
				itemType = (uint)action;
				itemValue = IntPtr.Zero;
				valueType = 0u;
				valueLength = 0;
				readOnlyValue = false;
				bufferSize = 0;
			}
			else
			{
				ImageGear.Core.ImGearMetadataLeaf leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
				itemName = IntPtr.Zero;
				itemId = (uint)leaf.Tag;
				itemType = 2u;
				itemValue = IntPtr.Zero;
				valueType = 0u;
				valueLength = 0;
				bufferSize = 0;
				// The leaf's IgnoredOnSave flag is passed out as the read-only flag.
				readOnlyValue = leaf.IgnoredOnSave;
				bool hasNativeType = leaf.NativeType is ImageGear.Formats.ImGearNativeDataTypes;
				if (hasNativeType)
				{
					ImageGear.Formats.ImGearNativeDataTypes nativeType = (ImageGear.Formats.ImGearNativeDataTypes)leaf.NativeType;
					// valueType goes out as the native code, the managed value plus 20. Each
					// writer sets itemValue, valueLength as an element count and bufferSize in
					// bytes. A leaf without an ImGearNativeDataTypes value keeps valueType 0 and
					// no buffer.
					valueType = (uint)Jpeg2kNative.Id(nativeType);
					switch (nativeType)
					{
					case ImageGear.Formats.ImGearNativeDataTypes.T3U:
						Jpeg2kNative.WriteStringLeaf(leaf, out itemValue, out valueLength, out bufferSize);
						break;
					case ImageGear.Formats.ImGearNativeDataTypes.T6X:
						Jpeg2kNative.WriteIntLeaf(leaf, out itemValue, out valueLength, out bufferSize);
						break;
					case ImageGear.Formats.ImGearNativeDataTypes.T4D:
						Jpeg2kNative.WriteFloatLeaf(leaf, out itemValue, out valueLength, out bufferSize);
						break;
					case ImageGear.Formats.ImGearNativeDataTypes.UI8:
						Jpeg2kNative.WriteByteLeaf(leaf, out itemValue, out valueLength, out bufferSize);
						break;
					case ImageGear.Formats.ImGearNativeDataTypes.T4R:
						Jpeg2kNative.WriteBytesLeaf(leaf, out itemValue, out valueLength, out bufferSize);
						break;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Forwards the message to Logger.Load and does nothing else.
		/// </summary>
		public static void ReportErrorMessage(string message)
		{
			Jpeg2kNative.Logger.Load(message);
		}

		/// <summary>
		/// Registers all 36 static handler delegates with the native library, in the parameter
		/// order InitJ2k8 declares. A missing native library is passed to ImGearException.H with
		/// ERROR_FILE_NOT_FOUND and the original exception attached. Other exceptions, such as a
		/// missing entry point, propagate to the caller.
		/// </summary>
		public static void InitializeNative()
		{
			try
			{
				Jpeg2kNative.InitJ2k8(Jpeg2kNative.IosReadHandler, Jpeg2kNative.IosWriteHandler, Jpeg2kNative.IosSeekHandler, Jpeg2kNative.IosCloseHandler, Jpeg2kNative.CreateDibHandler, Jpeg2kNative.FreeDibHandler, Jpeg2kNative.SaveOptionsHandler, Jpeg2kNative.SetDibResolutionHandler, Jpeg2kNative.SetIccProfileHandler, Jpeg2kNative.SetDibSignHandler, Jpeg2kNative.GetDibSignHandler, Jpeg2kNative.DibFlushHandler, Jpeg2kNative.DibCloseHandler, Jpeg2kNative.GetBitsPerChannelHandler, Jpeg2kNative.GetChannelCountHandler, Jpeg2kNative.GetDibWidthHandler, Jpeg2kNative.GetRowBytesHandler, Jpeg2kNative.AttributeReadHandler, Jpeg2kNative.MetadataUpdateHandler, Jpeg2kNative.MetadataEnumHandler, Jpeg2kNative.MetadataWriteHandler, Jpeg2kNative.MetadataReadHandler, Jpeg2kNative.ItemReadHandler, Jpeg2kNative.RowWriteHandler, Jpeg2kNative.RasterReadHandler, Jpeg2kNative.AttributeHandler, Jpeg2kNative.DibReadHandler, Jpeg2kNative.DibWriteHandler, Jpeg2kNative.DibSizeHandler, Jpeg2kNative.ErrorHandler, Jpeg2kNative.WarningHandler, Jpeg2kNative.IccColorSpaceHandler, Jpeg2kNative.IccProfileReleaseHandler, Jpeg2kNative.IccProfileGetHandler, Jpeg2kNative.ConvertRowHandler, Jpeg2kNative.ConvertRowBackHandler);
			}
			catch (DllNotFoundException exception)
			{
				ImageGear.Core.ImGearException.H(ImageGear.Core.ImGearErrorCodes.ERROR_FILE_NOT_FOUND, exception.Message, exception);
			}
		}
	}
}
