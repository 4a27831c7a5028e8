/*
 * Adds JPEG 2000 as an LY format: it detects the format from leading bytes, reads a header into a
 * PageData, builds a raster page from it, then decodes pixels into that page, and it also encodes
 * pages on save. Every call into Jpeg2kNative gets a PageContext pinned with GCHandle.Alloc and
 * passed as an IntPtr, and each such handle is freed and the context disposed in a finally block.
 * ReadHeader must come before ApplyHeader on the same stream. ReadHeader records the stream's GB
 * in the shared static StreamPositions, and it stores the codec state and options that ApplyHeader
 * passes back to the native reader. CopyPageMetadata hands source and destination contexts to a
 * native metadata update.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPEG2K;
using A;

namespace Grading
{
	internal class Jpeg2000Format : LY
	{
		public Jpeg2000Format()
		{
			InitializeFormatInfo();
			InitializeDefaults();
			Jpeg2kNative.InitializeNative();
		}

		#region static
		/// <summary>
		/// Static, so it is shared by every instance and thread; all access locks the dictionary
		/// itself. An entry stays until RemoveDisposedStreams finds its stream disposed.
		/// </summary>
		static private readonly Dictionary<VDB, long> StreamPositions = new Dictionary<VDB,long>();
		#endregion static
		#region class methods
		/// <summary>
		/// Returns a new instance on each call, so each call also repeats the native initialisation
		/// done in the constructor.
		/// </summary>
		static public IImGearFormat CreateFormat()
		{
			return new Jpeg2000Format();
		}

		private void InitializeFormatInfo()
		{
			formatId = ImGearFormats.JPEG2K;
			formatName = StringTable.ReadString( 1 );
			fullFormatName = StringTable.ReadString( 8 );
			defaultExtension = StringTable.ReadString( 27 );
			mimeType = StringTable.ReadString( 74 );
		}

		private void InitializeDefaults()
		{
			ImGearJPEG2K.ApplyDefaults( parameters );
		}
		#endregion

		public override App.Core.LoadParameters CreateLoadState()
		{
			return ImGearJPEG2K.ReadParameters( parameters );
		}

		public override App.Core.LoadParameters GetLoadState( LoadFlags settings )
		{
			ImGearJPEG2K.Jpeg2KOptions options = ( ImGearJPEG2K.Jpeg2KOptions ) CreateLoadState();

			// settings.Secondary picks a raw codestream over a JP2 file, and settings.Primary picks the
			// reversible filter over the irreversible one.
			if( settings.Secondary ) options.FileFormat = ImGearJPEG2KType.CODESTREAM;
			else options.FileFormat = ImGearJPEG2KType.FILE_FORMAT;

			if( settings.Primary ) options.Filter = ImGearJPEG2KFilters.REVERSIBLE;
			else options.Filter = ImGearJPEG2KFilters.IRREVERSIBLE;

			return options;
		}
		#region class methods

		/// <summary>
		/// Returns false when fewer than four bytes are available, when the first four bytes differ
		/// from the fixed values, or when reading throws. The saved GB is handed back to OB with
		/// RDB.Begin in finally whether or not the check succeeded.
		/// </summary>
		public Boolean IsCodestreamSignature( VDB stream )
		{
			long position = stream.GB;
			Boolean result = false;

			try
			{
				if( stream.JB >= 4 )
				{
					Byte[] bytes = stream.LC( 4 );

					if( ( bytes[ 0 ] == 0xFF ) && ( bytes[ 1 ] == 0x4F ) && ( bytes[ 2 ] == 0xFF ) )
						if( ( bytes[ 3 ] == 0x51 ) ) result = true;
				}
			}
			catch( Exception )
			{
			}
			finally
			{
				stream.OB( position, RDB.Begin );
			}
			return result;
		}
		/// <summary>
		/// First tries the four-byte codestream check, and on failure compares fixed bytes at
		/// offsets 4 to 7 and 20 to 22 of the first 23 bytes. Any exception during the second check
		/// is swallowed and yields false.
		/// </summary>
		public override Boolean IsFormat( Palettes.BinaryStream binaryStream )
		{
			VDB stream = BinaryStreamReader.Of( binaryStream );
			Boolean result = IsCodestreamSignature( stream );

			try
			{
				if( !result )
				{
					if( stream.JB >= 23 )
					{
						Byte[] bytes = stream.LC( 23 );

						if( bytes[ 4 ] == 0x6A ) // signature of jp2 file
						{
							if( ( bytes[ 5 ] == 0x50 ) && ( bytes[ 6 ] == 0x20 ) && ( bytes[ 7 ] == 0x20 ) 
								&& ( bytes[ 20 ] == 0x6A ) && ( bytes[ 21 ] == 0x70 ) && ( bytes[ 22 ] == 0x32 ) )
							{
								result = true;
							}
						}
					}
				}
			}
			catch( Exception )
			{ }

			return result;
		}

		/// <summary>
		/// Every JPEG 2000 input is treated as a single page, whatever the stream holds.
		/// </summary>
		public override Int32 GetPageCount( Palettes.BinaryStream binaryStream, App.Core.LoadParameters parameters )
		{
			return 1;
		}

		/// <summary>
		/// Probes each recorded stream with KB(1). Keys whose probe throws ObjectDisposedException
		/// are collected first and removed after the loop, because removing from a Dictionary while
		/// enumerating its Keys throws InvalidOperationException. Other exceptions leave the key in
		/// place.
		/// </summary>
		static private void RemoveDisposedStreams()
		{
			lock( StreamPositions )
			{
				List<VDB> disposed = new List<VDB>();

				foreach( VDB vdb in StreamPositions.Keys )
				{
					try
					{
						Boolean readable = vdb.KB( 1 );
					}
					catch( ObjectDisposedException )
					{
						disposed.Add( vdb );
					}
					catch
					{ }
				}
				foreach( VDB vdb in disposed )
				{
					Boolean removed = StreamPositions.Remove( vdb );
				}
			}
		}

		public override App.Core.ImageDataBase ReadHeader( Palettes.BinaryStream binaryStream, Int32 pageIndex, Boolean flag, App.Core.LoadParameters parameters )
		{
			VDB stream = BinaryStreamReader.Of( binaryStream );
			System.Collections.Generic.Dictionary<VDB, long> dictionary = StreamPositions;
			lock( dictionary )
			{
				// Remembers where this stream stood when loading began, so ApplyHeader, reading the
				// pixels from the same stream, can seek back to it. A later load from the same
				// stream records its own start in place of the earlier one.
				StreamPositions[ stream ] = stream.GB;
			}

			ImGearJPEG2K.Jpeg2KOptions options = ( ImGearJPEG2K.Jpeg2KOptions ) parameters;
			PageData page = new PageData();
			page.JpegOptions = options;
			// The context carries the stream and a metadata head into the native header call,
			// which gets it only through the pinned handle.
			Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
			IntPtr contextHandle = IntPtr.Zero;
			IntPtr dibHandle = IntPtr.Zero;

			try
			{
				page.AL = new ImGearMetadataTree( ImGearMetadataFormats.JPEG2K, ( Int32 ) ImGearMetadataFormats.JPEG2K );

				context.Reader = stream;
				context.MetadataHead = new ImGearMetadataHead( ImGearMetadataFormats.JPEG2K );

				ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions( options, ImGearJPEG2KCompressions.LOSSY, pageIndex );
				page.CodecState = nativeOptions;

				long position = stream.GB;
				Int32 firstChannel = 0, channelCount = 1;
				Boolean compressed = false;

				GCHandle handle = GCHandle.Alloc( context );
				contextHandle = GCHandle.ToIntPtr( handle );
				// dibHandle comes back from native code as a GCHandle to a Jpeg2kNative.DibHandle,
				// and FreeDibHandle in finally releases it.
				Int32 result = Jpeg2kNative.GetIgJp2NetHeader( contextHandle, ref nativeOptions, options.LayerRates, out dibHandle );

				// Moves the decoded metadata tree onto the page and detaches it from the context
				// head before the context is disposed.
				page.AL = context.MetadataHead.Child as ImGearMetadataTree;
				context.MetadataHead.Child = null;

				handle = GCHandle.FromIntPtr( dibHandle );
				Jpeg2kNative.DibHandle dib = handle.Target as Jpeg2kNative.DibHandle;

				channelCount = dib.ChannelCount;
				// Only the first channel's depth is kept, and CreatePage later applies it to every
				// channel.
				page.FillValue = dib.ChannelDepths[ 0 ];
				// firstChannel stays 0, so ValueCount equals the channel count and BaseOffset is
				// 0.
				page.ValueCount = channelCount - firstChannel;
				page.BaseOffset = firstChannel;
				page.Width = dib.Width;
				page.Height = dib.Height;
				page.ColorSpaceId = dib.ColorSpace;

				// compressed is never set to true, so IsCompressed is always false here.
				if( compressed ) page.IsCompressed = true; else page.IsCompressed = false;

				// Palette bytes arrive four per entry in blue, green, red, reserved order. For
				// example, 1024 bytes give 256 entries, and entry 1 takes red from byte 6, green
				// from 5, blue from 4 and reserved from 7. Leftover bytes beyond a multiple of
				// four are ignored.
				if( dib.Bytes != null )
				{
					page.CL = new ImGearRGBQuad[ dib.Bytes.Length / 4 ];

					for( Int32 i = 0; i < page.CL.Length; i++ )
					{
						page.CL[ i ].Red = dib.Bytes[ i * 4 + 2 ];
						page.CL[ i ].Green = dib.Bytes[ i * 4 + 1 ];
						page.CL[ i ].Blue = dib.Bytes[ i * 4 ];
						page.CL[ i ].Reserved = dib.Bytes[ i * 4 + 3 ];
					}
				}
			}
			catch( ImGearException ex )
			{
				// Only ImGearException is caught and passed on through ThrowError with its code
				// and message; other exception types propagate unchanged.
				ImGearException.ThrowError( ex.ErrorCode, ex.Message );
			}
			finally
			{
				// Runs even when the native call throws. A handle still at IntPtr.Zero was never
				// obtained and is skipped.
				if( dibHandle != IntPtr.Zero ) Jpeg2kNative.FreeDibHandle( dibHandle );
				if( contextHandle != IntPtr.Zero ) GCHandle.FromIntPtr( contextHandle ).Free();

				context.Dispose();
			}

			RemoveDisposedStreams();

			return page;
		}

		public override App.Core.ImageDataBase ReadHeaderWithState( Palettes.BinaryStream stream, Int32 pageIndex, Boolean flag, App.Core.LoadParameters parameters, App.Core.MetadataHeadHolder state, ImGearLoadOptions loadOptions )
		{
			// Reads the header as usual, then hands the page's metadata tree to ReplaceXmpTree
			// along with the load options.
			IY page = ( IY ) ReadHeader( stream, pageIndex, flag, parameters );

			ImGearJPEG2K.ReplaceXmpTree( page.AL, loadOptions, 28, 29, 30, ImGearMetadataFormats.JPEG2K, 31 );

			return page;
		}

		/// <summary>
		/// mode 0 uses the id as given, mode 1 adds alpha (A), and any other value adds both alpha and
		/// premultiplied (P).
		/// </summary>
		static public ImGearColorSpace CreateColorSpace( ImGearColorSpaceIDs id, Int32 mode)
		{
			ImGearColorSpace colorSpace;

			if( mode == 0 ) colorSpace = new ImGearColorSpace( id );
			else
			if( mode == 1 ) colorSpace = new ImGearColorSpace( id | ImGearColorSpaceIDs.A );
			else colorSpace = new ImGearColorSpace( id | ImGearColorSpaceIDs.A | ImGearColorSpaceIDs.P );

			return colorSpace;
		}

		public override ImGearRasterPage CreatePage( App.Core.ImageDataBase data )
		{
			PageData page = ( PageData ) data;

			// Every channel gets the same depth. For example, ValueCount 3 and FillValue 8 give
			// {8, 8, 8}.
			Int32[] bitsPerSample = new Int32[ page.ValueCount ];

			for( Int32 i = 0; i < page.ValueCount; i++ ) bitsPerSample[ i ] = page.FillValue;

			ImGearRasterPage rasterPage = new ImGearRasterPage( page.Width, page.Height, new ImGearColorSpace( page.ColorSpaceId ), bitsPerSample, false );

			// Resolution is built as ResolutionX/1 by ResolutionY/1 in inches.
			rasterPage.DIB.ImageResolution = new ImGearResolution( page.ResolutionX, 1, page.ResolutionY, 1, ImGearResolutionUnits.INCHES );
			// CL stays null when the header carried no palette bytes, so the DIB then gets a null
			// palette.
			rasterPage.DIB.Palette = page.CL;
			rasterPage.Metadata.Child = page.AL;

			return rasterPage;
		}

		public override void ApplyHeader( ImGearRasterPage rasterPage, Palettes.BinaryStream binaryStream, App.Core.ImageDataBase data )
		{
			VDB stream = BinaryStreamReader.Of( binaryStream );
			// Seeks back to the start recorded by ReadHeader for this stream, or to 0 when this
			// stream was never recorded.
			lock( StreamPositions )
			{
				if( StreamPositions.ContainsKey( stream ) ) stream.GB = StreamPositions[ stream ];
				else stream.GB = 0;
			}

			// data must be the PageData that ReadHeader returned, since its CodecState and
			// JpegOptions feed the native read. CodecState is passed by ref, so the native call
			// can update the copy stored on the page.
			PageData page = ( PageData ) data;
			Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
			IntPtr contextHandle = IntPtr.Zero;

			try
			{
				context.Reader = stream;
				context.RasterPage = rasterPage;
				context.MetadataHead = new ImGearMetadataHead( ImGearMetadataFormats.JPEG2K );

				long position = stream.GB;

				GCHandle handle = GCHandle.Alloc( context );
				contextHandle = GCHandle.ToIntPtr( handle );

				Jpeg2kNative.IgNetJp2Read( contextHandle, ref page.CodecState, page.JpegOptions.LayerRates, 1 );
			}
			finally
			{
				if( contextHandle != IntPtr.Zero ) GCHandle.FromIntPtr( contextHandle ).Free();

				context.Dispose();
			}

			RemoveDisposedStreams();
		}

		/// <summary>
		/// Collects five tag values from the page's own JPEG2K tree. It returns an object whose
		/// fields are all null when there is no child, the child is not such a tree, or no listed
		/// tag is found.
		/// </summary>
		private MetadataValues ReadMetadataValues( ImGearRasterPage rasterPage )
		{
			MetadataValues values = new MetadataValues();
			ImGearMetadataNode node = rasterPage.Metadata.Child;

			if( node != null )
			{
				if( node is ImGearMetadataTree)
				{
					ImGearMetadataTree tree = ( ImGearMetadataTree ) node;

					if( ( tree.Format == ImGearMetadataFormats.JPEG2K ) && ( tree.Tag == ( Int32 ) ImGearMetadataFormats.JPEG2K ) )
					{
						foreach( ImGearMetadataNode child in tree.Children )
						{
							if( child is ImGearMetadataLeaf)
							{
								ImGearMetadataLeaf leaf = ( ImGearMetadataLeaf ) child;

								// This break leaves the foreach, so the first leaf of another
								// format ends the whole scan. Non-leaf children are simply
								// skipped.
								if( leaf.Format != ImGearMetadataFormats.JPEG2K ) break;

								switch( ( ImGearJP2TagIDs ) leaf.Tag )
								{
									case ImGearJP2TagIDs.RSIZ:
										// Each case copies Data only when it has the expected
										// type. If a tag appears twice, the later leaf overwrites
										// the earlier one.
										if( leaf.Data is Int32 ) values.Id1001 = leaf.Data;
										break;

									case ImGearJP2TagIDs.XTSIZ:
										if( leaf.Data is Int32 ) values.Id1002 = leaf.Data;
										break;

									case ImGearJP2TagIDs.TILE_OFFSET:
										if( leaf.Data is String ) values.Name1003 = leaf.Data;
										break;

									case ImGearJP2TagIDs.CSTY:
										if( leaf.Data is Int32 ) values.Id1005 = leaf.Data;
										break;

									case ImGearJP2TagIDs.TILE_LAYOUT:
										if( leaf.Data is String ) values.Text1006 = leaf.Data;
										break;

									default:
										break;
								}
							}
						}
					}
				}
			}
			return values;
		}

		public override App.Core.ConversionContext CreateWriter( ImGearRasterPage rasterPage, App.Core.LoadParameters parameters, ImGearCompressions compression, ImGearSaveOptions saveOptions, Boolean flag )
		{
			ArrayList formats = new ArrayList();

			// A JP2 file also accepts 1-, 4- and 8-bit grayscale, listed ahead of the three
			// layouts that both file types accept.
			if( ( ( ImGearJPEG2K.Jpeg2KOptions ) parameters ).FileFormat == ImGearJPEG2KType.FILE_FORMAT )
			{
				Int32 index1 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.GRAYSCALE, 1, 0, null ) );
				Int32 index2 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.GRAYSCALE, 4, 0, null ) );
				Int32 index3 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.GRAYSCALE, 8, 0, null ) );
			}

			Int32 index4 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.RGB, 8, 0, null ) );
			Int32 index5 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.RGB, 16, 0, null ) );
			Int32 index6 = formats.Add( new App.Core.ChannelSpec( ImGearColorSpaceIDs.I, 8, 0, null ) );

			// The list of allowed layouts goes to PrepareSave, which returns the context
			// SavePage-style callers use.
			return App.Core.ConversionMatcher.PrepareSave( rasterPage, formats, saveOptions, flag );
		}
		public override void SavePage( ImGearRasterPage rasterPage, Palettes.BinaryStream binaryStream, Int32 pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, App.Core.LoadParameters parameters )
		{
			VDB stream = BinaryStreamReader.Of( binaryStream );
			// Uses the base class's four-argument CreateWriter, not the five-argument override
			// above.
			App.Core.ConversionContext region = base.CreateWriter( rasterPage, parameters, compression, saveOptions );

			try
			{
				SaveImage( rasterPage, stream, pageIndex, compression, savingMode, saveOptions, parameters, region );
			}
			finally
			{
				// The region is disposed even when SaveImage throws.
				if( region != null ) region.Dispose();
			}
		}

		public void SaveImage( ImGearRasterPage rasterPage, VDB stream, Int32 pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, App.Core.LoadParameters parameters, App.Core.ConversionContext region )
		{
			// A null region means no conversion fit the save options and reports
			// SAVING_OPTIONS_MISMATCH.
			if( region == null ) ImGearException.ThrowError( ImGearErrorCodes.SAVING_OPTIONS_MISMATCH, StringTable.ReadString( 93 ), ( Int32 ) ImGearFormats.JPEG2K, ( Int32 ) compression );

			ImGearJPEG2K.Jpeg2KOptions options = ( ImGearJPEG2K.Jpeg2KOptions ) parameters;
			PageData page = new PageData();
			// Tag values are read before InjectMetadataNode changes the page's metadata, so they
			// reflect the page's own tree. The node returned by the injection is later given to
			// RestoreMetadataChild.
			MetadataValues values = ReadMetadataValues( rasterPage );
			ImGearMetadataNode savedNode = ImGearJPEG2K.InjectMetadataNode( rasterPage, region, 28, 29, 30, ImGearMetadataFormats.JPEG2K, ImGearFormats.JPEG2K, 31 );

			page.EncodePage( rasterPage, values, options, stream, region );

			ImGearJPEG2K.RestoreMetadataChild( rasterPage, savedNode );
		}

		public override void CopyPageMetadata( Palettes.BinaryStream sourceStream, Palettes.BinaryStream destinationStream, ImGearMetadataHead metadata, Int32 pageIndex )
		{
			VDB source = BinaryStreamReader.Of( sourceStream );
			VDB destination = BinaryStreamReader.Of( destinationStream );
			Jpeg2kNative.PageContext sourceContext = new Jpeg2kNative.PageContext();
			Jpeg2kNative.PageContext destinationContext = new Jpeg2kNative.PageContext();
			IntPtr sourceHandle = IntPtr.Zero;
			IntPtr destinationHandle = IntPtr.Zero;

			try
			{
				sourceContext.Reader = source;

				destinationContext.Reader = destination;
				destinationContext.MetadataHead = metadata;
				// metadata.Child must be an ImGearMetadataTree. Any other node type fails this
				// cast, and a null child fails at the FindLeaf call below.
				destinationContext.CurrentTree = ( ImGearMetadataTree ) metadata.Child;
				destinationContext.RasterPage = new ImGearRasterPage( null, null, destinationContext.MetadataHead, null, null, null );

				sourceHandle = GCHandle.ToIntPtr( GCHandle.Alloc( sourceContext ) );
				destinationHandle = GCHandle.ToIntPtr( GCHandle.Alloc( destinationContext ) );

				ImGearJPEG2K.Jpeg2KOptions options = ( ImGearJPEG2K.Jpeg2KOptions ) CreateLoadState();
				ImGearMetadataLeaf leaf = ( ( ImGearMetadataTree ) metadata.Child ).Children.FindLeaf( ImGearJP2TagIDs.CSTY );
				
				if (leaf != null)
				{
					if (leaf.Data is Int32 )
					{
						Int32 fileFormat = ( Int32 ) leaf.Data;

						// Only an Int32 of 0 or 1 is cast to ImGearJPEG2KType and used. Any other
						// value keeps the FileFormat from CreateLoadState.
						if( ( fileFormat == 0 ) || ( fileFormat == 1 ) ) options.FileFormat = ( ImGearJPEG2KType ) fileFormat;
					}
				}

				ImGearJPEG2K.NativeOptions params1 = new ImGearJPEG2K.NativeOptions( options, ImGearJPEG2KCompressions.LOSSY, 0 );
				Int32 result = Jpeg2kNative.IgNetJp2UpdatePageMetadata( sourceHandle, destinationHandle, ref params1, 0 );

			}
			finally
			{
				// Source and destination are each released independently, so a handle that was
				// never allocated is skipped while the other is still freed.
				if( sourceHandle != IntPtr.Zero ) GCHandle.FromIntPtr( sourceHandle ).Free();

				sourceContext.Dispose();

				if( destinationHandle != IntPtr.Zero ) GCHandle.FromIntPtr( destinationHandle ).Free();

				destinationContext.Dispose();
			}
		}
		#endregion

		#region internal classes

		/// <summary>
		/// Carries one page's header fields from ReadHeader through CreatePage to ApplyHeader, and
		/// it also does the encoding on save.
		/// </summary>
		internal class PageData : IY
		{
			private Int32 width;
			private Int32 height;
			private Int32 valueCount;
			private Int32 fillValue;
			private Int32 baseOffset;
			private ImGearColorSpaceIDs colorSpaceId;
			private Boolean isCompressed;
			private Int32 resolutionX;
			private Int32 resolutionY;
			public Byte[] RawData;
			private Byte[][] buffers;
			public ImGearJPEG2K.NativeOptions CodecState;
			public ImGearJPEG2K.Jpeg2KOptions JpegOptions;

			#region class methods

			public PageData()
			{
				// Creates room for four buffer arrays, each left null.
				buffers = new Byte[ 4 ][];
			}

			#endregion class methods
			#region interface properties

			public Boolean IsCompressed { get { return isCompressed; } set { isCompressed = value; } }
			public Int32 FillValue { get { return fillValue; } set { fillValue = value; } }
			public Int32 ValueCount { get { return valueCount; } set { valueCount = value; } }
			public Int32 ResolutionX { get { return resolutionX; } set { resolutionX = value; } }
			public Int32 ResolutionY { get { return resolutionY; } set { resolutionY = value; } }
			public Int32 Width { get { return width; } set { width = value; } }
			public Int32 Height { get { return height; } set { height = value; } }
			public Int32 BaseOffset { get { return baseOffset; } set { baseOffset = value; } }
			public ImGearColorSpaceIDs ColorSpaceId { get { return colorSpaceId; } set { colorSpaceId = value; } }
			#endregion

			#region class methods
			/// <summary>
			/// Depths strictly between 8 and 16 become 16, and the rest are unchanged. For example,
			/// {8, 12, 16, 4} gives {8, 16, 16, 4}.
			/// </summary>
			private Int32[] RoundBitDepths( Int32[] depths )
			{
				Int32[] result = new Int32[ depths.Length ];

				for( Int32 i = 0; i < depths.Length; i++ )
 					result[ i ] = ( depths[ i ] > 8 && depths[ i ] < 16 ) ? 16 : depths[ i ];

				return result;
			}
			#endregion

			public void EncodePage( ImGearRasterPage rasterPage, MetadataValues values, ImGearJPEG2K.Jpeg2KOptions options, VDB stream, App.Core.ConversionContext region )
			{
				// Encoding always uses page index 0 and the LOSSY compression value, with the rest
				// taken from options.
				ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions( options, ImGearJPEG2KCompressions.LOSSY, 0 );
				Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
				IntPtr contextHandle = IntPtr.Zero;

				try
				{
					context.RasterPage = rasterPage;
					context.Reader = stream;
					// The native writer reads the raster page and its metadata from the context
					// and writes through the context's Reader.
					context.MetadataHead = rasterPage.Metadata;

					contextHandle = GCHandle.ToIntPtr( GCHandle.Alloc( context ) );

					Jpeg2kNative.IgNetJp2Write( contextHandle, ref nativeOptions, options.LayerRates );
				}
				finally
				{
					// The handle is freed even when IgNetJp2Write throws.
					context.Dispose();
					if( contextHandle != IntPtr.Zero ) GCHandle.FromIntPtr( contextHandle ).Free();
				}
			}

			public override ImGearCompressions Compression
			{
				get { return ImGearCompressions.JPEG_2000; }
			}
		}

		/// <summary>
		/// Each field holds a leaf's Data object as found, or null when that tag was absent or had
		/// the wrong type.
		/// </summary>
		internal class MetadataValues
		{
			public Object Id1001;
			public Object Id1002;
			public Object Name1003;
			public Object Id1005;
			public Object Text1006;
		}

		/// <summary>
		/// Values run from 1 to 6 with no zero member, so default(FlagKind) is not one of the named
		/// values.
		/// </summary>
		private enum FlagKind : int
		{
			Mode1 = 1,
			Mode2 = 2,
			Mode3 = 3,
			Mode4 = 4,
			Mode5 = 5,
			Mode6 = 6
		}

		#endregion internal classes
	}
}
