/*
 * Wraps a native PDF text element made of runs of characters, where each run has its own font,
 * graphics state, text state and matrices, and forwards queries and edits to the igpdfnu library.
 * Getters either return a number or create an empty managed structure that the native call fills
 * in place through [In, Out] marshalling. Setters pass managed structures, or the native handles
 * of fonts, items and graphics states. Variable-length text is read with two native calls: the
 * first has an empty buffer and returns the size, and the second fills a buffer of that size.
 * Every native call is followed by CheckNativeError(false), and exceptions go to ThrowNativeError;
 * the initial value of a result is what comes back if that path returns without rethrowing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using App.Pdf;
using Core;

namespace ImageGear.Formats.PDF
{
	public sealed class ImGearPDEText : ImGearPDEElement
	{
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetRunsCount" )]
		private static extern int CPDEText_GetRunsCount( IntPtr text );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetCharCount" )]
		private static extern int CPDEText_GetCharCount( IntPtr text );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_Create" )]
		private static extern IntPtr CPDEText_Create();

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_ReplaceChars" )]
		private static extern void CPDEText_ReplaceChars( IntPtr text, ImGearPDETextFlags options, int index, [MarshalAs( UnmanagedType.LPArray )] byte[] data, int length );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetFont" )]
		private static extern IntPtr CPDEText_GetFont( IntPtr text, ImGearPDETextFlags options, int index );

		/// <summary>
		/// GetTextBytes calls this twice: first with a null buffer and size 0 to get the count,
		/// then with an array of that size.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetText" )]
		private static extern int CPDEText_GetText( IntPtr text, ImGearPDETextFlags options, int index, [MarshalAs( UnmanagedType.LPArray )] byte[] buffer, int bufferSize );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetTextUnicode" )]
		private static extern int CPDEText_GetTextUnicode( IntPtr text, ImGearPDETextFlags options, int index, IntPtr buffer, int bufferSize );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetTextMatrix" )]
		private static extern void CPDEText_GetTextMatrix( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDFFixedMatrix matrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetMatrix" )]
		private static extern void CPDEText_RunSetMatrix( IntPtr text, int index, [MarshalAs( UnmanagedType.LPStruct )] ImGearPDFFixedMatrix matrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetFont" )]
		private static extern void CPDEText_RunSetFont( IntPtr text, int index, IntPtr font );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunGetCharOffset" )]
		private static extern int CPDEText_RunGetCharOffset( IntPtr text, int index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunGetCharCount" )]
		private static extern int CPDEText_RunGetCharCount( IntPtr text, int index );

		/// <summary>
		/// Takes the text as a raw byte array with no length argument. The first Add overload fills
		/// it with UTF-16 little-endian bytes followed by two zero bytes.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_AddEncoded" )]
		private static extern int CPDEText_AddEncoded( IntPtr text, ImGearPDETextFlags options, int index, byte[] data, IntPtr font, [In] NativeGraphicState graphicsState, [In] ImGearPDETextState textState, [In] ImGearPDFFixedMatrix textMatrix );

		/// <summary>
		/// The string is marshalled as a null-terminated ANSI LPStr, and the count passed alongside
		/// it is text.Length.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_Add" )]
		private static extern int CPDEText_Add( IntPtr text, ImGearPDETextFlags options, int index, [MarshalAs( UnmanagedType.LPStr )] string value, int length, IntPtr font, [In] NativeGraphicState graphicsState, [In] ImGearPDETextState textState, [In] ImGearPDFFixedMatrix textMatrix, [In] ImGearPDFFixedMatrix strokeMatrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetAdvance" )]
		private static extern void CPDEText_GetAdvance( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDFFixedPoint point );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetBBox" )]
		private static extern void CPDEText_GetBBox( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDFFixedRect rect );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetGState" )]
		private static extern void CPDEText_GetGState( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] NativeGraphicState graphicsState );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetByteCount" )]
		private static extern int CPDEText_GetByteCount( IntPtr text, ImGearPDETextFlags options, int index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetQuad" )]
		private static extern void CPDEText_GetQuad( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDFFixedQuad quad );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetRunForChar" )]
		private static extern int CPDEText_GetRunForChar( IntPtr text, int characterIndex );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetTextState" )]
		private static extern void CPDEText_GetTextState( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDETextState textState );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetStrokeMatrix" )]
		private static extern void CPDEText_GetStrokeMatrix( IntPtr text, ImGearPDETextFlags options, int index, [In, Out] ImGearPDFFixedMatrix matrix );

		/// <summary>
		/// The bool return uses the default P/Invoke marshalling, which is a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_IsAtPoint" )]
		private static extern bool CPDEText_IsAtPoint( IntPtr text, ImGearPDETextFlags options, int index, [In] ImGearPDFFixedPoint point );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_IsAtRect" )]
		private static extern bool CPDEText_IsAtRect( IntPtr text, ImGearPDETextFlags options, int index, [In] ImGearPDFFixedRect rect );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_Remove" )]
		private static extern void CPDEText_Remove( IntPtr text, ImGearPDETextFlags options, int index, int count );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetGState" )]
		private static extern void CPDEText_RunSetGState( IntPtr text, int index, [In] NativeGraphicState graphicsState );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetState" )]
		private static extern void CPDEText_RunSetState( IntPtr text, int index, [In] ImGearPDETextState textState );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetStrokeMatrix" )]
		private static extern void CPDEText_RunSetStrokeMatrix( IntPtr text, int index, [In] ImGearPDFFixedMatrix matrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_SplitRunAt" )]
		private static extern void CPDEText_SplitRunAt( IntPtr text, int splitLocation );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_AddItem" )]
		private static extern void CPDEText_AddItem( IntPtr text, int index, IntPtr item );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetItem" )]
		private static extern IntPtr CPDEText_GetItem( IntPtr text, int index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RemoveItems" )]
		private static extern void CPDEText_RemoveItems( IntPtr text, int index, int count );

		/// <summary>
		/// Opacity crosses the boundary as a fixed-point int produced by ImGearPDF.DoubleToFixed.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetStrokeOpacity" )]
		private static extern void CPDEText_RunSetStrokeOpacity( IntPtr text, uint version, IntPtr document, int opacity );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_RunSetFillOpacity" )]
		private static extern void CPDEText_RunSetFillOpacity( IntPtr text, uint version, IntPtr document, int opacity );

		/// <summary>
		/// options and index are uint here, unlike the other getters, so ReadStrokeOpacity and
		/// ReadFillOpacity cast the flags enum to match.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetStrokeOpacity" )]
		private static extern int CPDEText_GetStrokeOpacity( IntPtr text, uint options, uint index );

		[DllImport( "igpdfnu", EntryPoint = "CPDEText_GetFillOpacity" )]
		private static extern int CPDEText_GetFillOpacity( IntPtr text, uint options, uint index );

		public int RunsCount
		{
			get
			{
				int count = 0;
				try
				{
					// Returns 0 if the catch path completes without rethrowing.
					count = CPDEText_GetRunsCount( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception e )
				{
					ThrowNativeError( e );
				}
				return count;
			}
		}
		public int CharCount
		{
			get
			{
				int count = 0;
				try
				{
					count = CPDEText_GetCharCount( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception e )
				{
					ThrowNativeError( e );
				}
				return count;
			}
		}
		/// <summary>
		/// Adopts an existing native text handle without creating a new one.
		/// </summary>
		internal ImGearPDEText( IntPtr pen )
		{
			NativeHandle = pen;
		}

		/// <summary>
		/// Allocates a new native text object and takes its handle as NativeHandle.
		/// </summary>
		public ImGearPDEText()
		{
			try
			{
				NativeHandle = CPDEText_Create();
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		/// <summary>
		/// Narrows the string to one byte per character by casting each UTF-16 code unit, which
		/// keeps only its low 8 bits. For example, 'A' (U+0041) becomes 0x41, and U+0141 also
		/// becomes 0x41.
		/// </summary>
		public void ReplaceChars( ImGearPDETextFlags options, int index, string text )
		{
			try
			{
				byte[] data = new byte[text.Length + 1];

				for ( int i = 0; i < text.Length; i++ )
				{
					data[i] = (byte)text[i];
				}
				// A zero byte is written after the text, but the length passed is text.Length. So
				// "abc" produces a 4-byte array with a length of 3.
				data[text.Length] = 0;

				CPDEText_ReplaceChars( NativeHandle, options, index, data, text.Length );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDEFont GetFont( ImGearPDETextFlags options, int index )
		{
			ImGearPDEFont font = null;
			try
			{
				IntPtr fontPtr = CPDEText_GetFont( NativeHandle, options, index );
				CheckNativeError( false );
				font = new ImGearPDEFont( fontPtr );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return font;
		}

		/// <summary>
		/// Returns ResourceStrings.GetDefaultText() when the native side reports zero characters.
		/// Otherwise it reads the Unicode text using the size-then-fill pattern.
		/// </summary>
		public string GetText( ImGearPDETextFlags options, int index )
		{
			string text = ResourceStrings.GetDefaultText();
			try
			{
				StringMarshaler m = new StringMarshaler();
				// A zero pointer and size 0 ask only for the character count, so no buffer exists
				// yet.
				int count = CPDEText_GetTextUnicode( NativeHandle, options, index, IntPtr.Zero, 0 );
				CheckNativeError( false );
				if ( count != 0 ) //only allow getting text if there is any!
				{
					// A builder sized to count is turned into native memory by the marshaler.
					// ReadStringAndRelease later reads that memory back into a managed string.
					StringBuilder strTarget = new StringBuilder( count );
					m.PadBuilder( count, ref strTarget ); // Create a char buffer.
					IntPtr nativeString = m.MarshalManagedToNative( strTarget );
					// The size passed is one more than the builder's capacity. With a capacity of
					// 5, the native call is told 6.
					CPDEText_GetTextUnicode( NativeHandle, options, index, nativeString, strTarget.Capacity + 1 );
					CheckNativeError( false );
					text = m.ReadStringAndRelease( nativeString );
				}
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return text;
		}

		/// <summary>
		/// Uses the same two-step pattern as GetText but returns raw bytes. A count of 0 gives an
		/// empty array, and the second call is then made with size 0.
		/// </summary>
		internal byte[] GetTextBytes( ImGearPDETextFlags options, int index )
		{
			byte[] data = null;
			try
			{
				int count = CPDEText_GetText( NativeHandle, options, index, null, 0 );
				CheckNativeError( false );

				data = new byte[count];
				CPDEText_GetText( NativeHandle, options, index, data, count );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return data;
		}

		public ImGearPDFFixedMatrix GetMatrix( ImGearPDETextFlags options, int index )
		{
			ImGearPDFFixedMatrix matrix;
			matrix = new ImGearPDFFixedMatrix();
			try
			{
				// The matrix is filled in place by the native call, so the instance created above
				// is the result.
				CPDEText_GetTextMatrix( NativeHandle, options, index, matrix );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return matrix;
		}

		/// <summary>
		/// Run-level setters take only a run index and no flags, unlike the character-level getters
		/// that also take options.
		/// </summary>
		public void RunSetMatrix( int index, ImGearPDFFixedMatrix matrix )
		{
			try
			{
				CPDEText_RunSetMatrix( NativeHandle, index, matrix );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		/// <summary>
		/// Reads font.NativeHandle inside the try, so a null font raises a NullReferenceException
		/// that goes to ThrowNativeError before any native call is made.
		/// </summary>
		public void RunSetFont( int index, ImGearPDEFont font )
		{
			try
			{
				CPDEText_RunSetFont( NativeHandle, index, font.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public int RunGetCharOffset( int index )
		{
			int count = 0;
			try
			{
				count = CPDEText_RunGetCharOffset( NativeHandle, index );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return count;
		}

		public int RunGetCharCount( int index )
		{
			int count = 0;
			try
			{
				count = CPDEText_RunGetCharCount( NativeHandle, index );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return count;
		}

		/// <summary>
		/// Encodes text as UTF-16 little-endian, because the first UnicodeEncoding argument is
		/// false, and hands the bytes to CPDEText_AddEncoded. The byteOrderMark argument affects
		/// only GetPreamble, so no BOM is written into data.
		/// </summary>
		public void Add( ImGearPDETextFlags options, int index, string text, ImGearPDEFont font, ImGearPDEGraphicState graphicsState, ImGearPDETextState textState, ImGearPDFFixedMatrix textMatrix )
		{
			try
			{
				UnicodeEncoding encoding = new UnicodeEncoding( false, true );
				int length = encoding.GetByteCount( text );
				// Two bytes per UTF-16 code unit plus two trailing zero bytes. "Hi" gives 4 bytes
				// plus 2, an array of 6.
				byte[] data = new byte[length + 2];

				encoding.GetBytes(
					text,
					0,
					text.Length,
					data,
					0 );

				// A new byte array is zero-filled, so data[length + 1] is already 0, and together
				// with this byte it forms a two-byte terminator. AddEncoded receives no length, so
				// this terminator is the only end marker.
				data[length] = 0;

				// The graphics state crosses as the NativeGraphicState returned by GetID. Unlike
				// the other overload, no stroke matrix is passed.
				CPDEText_AddEncoded(
					NativeHandle,
					options,
					index,
					data,
					font.NativeHandle,
					graphicsState.GetID( ),
					textState,
					textMatrix );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		/// <summary>
		/// Passes the string directly, so it crosses as ANSI text rather than the UTF-16 bytes used
		/// by the other overload. This overload also takes a separate stroke matrix.
		/// </summary>
		public void Add( ImGearPDETextFlags options, int index, string text, ImGearPDEFont font, ImGearPDEGraphicState graphicsState, ImGearPDETextState textState, ImGearPDFFixedMatrix textMatrix, ImGearPDFFixedMatrix strokeMatrix )
		{
			try
			{
				CPDEText_Add(
					NativeHandle,
					options,
					index,
					text,
					text.Length,
					font.NativeHandle,
					graphicsState.GetID( ),
					textState,
					textMatrix,
					strokeMatrix);
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDFFixedPoint GetAdvance( ImGearPDETextFlags options, int index )
		{
			ImGearPDFFixedPoint point = new ImGearPDFFixedPoint();
			try
			{
				// The point is filled in place and returned as the advance result.
				CPDEText_GetAdvance( NativeHandle, options, index, point );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return point;
		}

		public ImGearPDFFixedRect GetBBox( ImGearPDETextFlags options, int index )
		{
			ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
			try
			{
				// The rectangle is filled in place by the native call and then returned.
				CPDEText_GetBBox( NativeHandle, options, index, rect );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return rect;
		}

		/// <summary>
		/// The native call fills a NativeGraphicState struct, which is then wrapped in a new
		/// ImGearPDEGraphicState. The result stays null if the catch path returns without
		/// rethrowing.
		/// </summary>
		public ImGearPDEGraphicState GetGState( ImGearPDETextFlags options, int index )
		{
			ImGearPDEGraphicState state = null;
			try
			{
				NativeGraphicState gstate = new NativeGraphicState();
				CPDEText_GetGState( NativeHandle, options, index, gstate );
				CheckNativeError( false );
				state = new ImGearPDEGraphicState(gstate);
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return state;
		}

		public int GetByteCount( ImGearPDETextFlags options, int index )
		{
			int count = 0;
			try
			{
				count = CPDEText_GetByteCount( NativeHandle, options, index );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}

			return count;
		}

		public ImGearPDFFixedQuad GetQuad( ImGearPDETextFlags options, int index )
		{
			ImGearPDFFixedQuad quad = new ImGearPDFFixedQuad();
			try
			{
				// Like GetBBox, the quad is filled in place and returned.
				CPDEText_GetQuad( NativeHandle, options, index, quad );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}

			return quad;
		}

		public int GetRunForChar( int characterIndex )
		{
			int count = 0;
			try
			{
				// The int returned by the native call for characterIndex is passed through
				// unchanged.
				count = CPDEText_GetRunForChar( NativeHandle, characterIndex );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}

			return count;
		}

		public ImGearPDETextState GetState( ImGearPDETextFlags options, int index )
		{
			ImGearPDETextState textState = new ImGearPDETextState();
			try
			{
				// The text state object is filled in place and returned.
				CPDEText_GetTextState( NativeHandle, options, index, textState );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return textState;
		}

		public ImGearPDFFixedMatrix GetStrokeMatrix( ImGearPDETextFlags options, int index )
		{
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			try
			{
				CPDEText_GetStrokeMatrix( NativeHandle, options, index, matrix );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return matrix;
		}

		public bool IsAtPoint( ImGearPDETextFlags options, int index, ImGearPDFFixedPoint point )
		{
			bool ret = false;
			try
			{
				// The point is passed [In] only, and nothing is written back to it.
				ret = CPDEText_IsAtPoint( NativeHandle, options, index, point );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return ret;
		}

		public bool IsAtRect( ImGearPDETextFlags options, int index, ImGearPDFFixedRect rect )
		{
			bool ret = false;
			try
			{
				ret = CPDEText_IsAtRect( NativeHandle, options, index, rect );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return ret;
		}

		/// <summary>
		/// options, index and count are sent without any range check here, so out-of-range values
		/// are reported only by the native side.
		/// </summary>
		public void Remove( ImGearPDETextFlags options, int index, int count )
		{
			try
			{
				CPDEText_Remove( NativeHandle, options, index, count );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void RunSetGState( int index, ImGearPDEGraphicState graphicsState )
		{
			try
			{
				// The graphics state is converted with GetID and sent by value, so later changes
				// to the managed object do not reach this run.
				CPDEText_RunSetGState( NativeHandle, index, graphicsState.GetID( ) );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void RunSetState( int index, ImGearPDETextState textState )
		{
			try
			{
				CPDEText_RunSetState( NativeHandle, index, textState );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void RunSetStrokeMatrix( int index, ImGearPDFFixedMatrix matrix )
		{
			try
			{
				CPDEText_RunSetStrokeMatrix( NativeHandle, index, matrix );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void SplitRunAt( int splitLocation )
		{
			try
			{
				// splitLocation is passed unchecked to the native side.
				CPDEText_SplitRunAt( NativeHandle, splitLocation );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void AddItem( int index, ImGearPDETextItem textItem )
		{
			try
			{
				// Sends only the item's native handle. A null textItem raises a
				// NullReferenceException inside the try.
				CPDEText_AddItem( NativeHandle, index, textItem.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDETextItem GetItem( int index )
		{
			ImGearPDETextItem item = null;
			try
			{
				IntPtr itemPtr = CPDEText_GetItem( NativeHandle, index );
				CheckNativeError( false );
				// The pointer is wrapped through the internal ImGearPDETextItem constructor, which
				// adopts the handle without creating a new item.
				item = new ImGearPDETextItem(itemPtr);
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return item;
		}

		public void RemoveItems( int index, int count )
		{
			try
			{
				CPDEText_RemoveItems( NativeHandle, index, count );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		internal void SetStrokeOpacity( uint version, PdfDocument document, double opacity)
		{
			try
			{
				// The double opacity is converted with ImGearPDF.DoubleToFixed before it crosses.
				// version and the document's native handle are passed unchanged.
				CPDEText_RunSetStrokeOpacity(NativeHandle, version, document.NativeHandle, ImGearPDF.DoubleToFixed(opacity));
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		internal void SetFillOpacity(uint version, PdfDocument document, double opacity)
		{
			try
			{
				CPDEText_RunSetFillOpacity(NativeHandle, version, document.NativeHandle, ImGearPDF.DoubleToFixed(opacity));
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		internal double ReadStrokeOpacity(ImGearPDETextFlags options, uint index)
		{
			// Starts at 1.0, which is the value returned if the catch path completes without
			// rethrowing. On success, the fixed-point result is converted back with FixedToDouble.
			double opacity = 1.0;
			try
			{
				// The flags enum is cast to uint to match this entry point's signature.
				int val = CPDEText_GetStrokeOpacity(NativeHandle, (uint)options, index);
				CheckNativeError(false);
				opacity = ImGearPDF.FixedToDouble(val);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return opacity;
		}

		internal double ReadFillOpacity(ImGearPDETextFlags options, uint index)
		{
			// Same as ReadStrokeOpacity, except it reads the fill opacity; the default is again
			// 1.0.
			double opacity = 1.0;
			try
			{
				int val = CPDEText_GetFillOpacity(NativeHandle, (uint)options, index);
				CheckNativeError(false);
				opacity = ImGearPDF.FixedToDouble(val);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return opacity;
		}
	}
}
