/*
 * Wraps a native text item, which is one piece of text with its own font, graphics state, text
 * state and matrix, and forwards reads and edits to the igpdfnu library. An item is either adopted
 * from an existing handle, as ImGearPDEText.GetItem does, or created from a string plus styling
 * objects. ImGearPDEText.AddItem then inserts the item into a text element by its handle. Text
 * goes in as ANSI strings with text.Length as the count and comes back through CopyText's
 * size-then-fill pattern. Every native call is followed by CheckNativeError(false), with
 * exceptions routed to ThrowNativeError.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Core;

namespace ImageGear.Formats.PDF
{
	public sealed class ImGearPDETextItem : ImGearPDEElement
	{
		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_GetTextLen" )]
		private static extern int CPDETextItem_GetTextLen( IntPtr item );

		/// <summary>
		/// text is marshalled as a null-terminated ANSI LPStr. The graphics state arrives as the
		/// NativeGraphicState value from GetID.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_Create" )]
		private static extern IntPtr CPDETextItem_Create( [MarshalAs( UnmanagedType.LPStr )] string text, int length, IntPtr font, [In] NativeGraphicState graphicsState, [In] ImGearPDETextState textState, [In] ImGearPDFFixedMatrix textMatrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_CopyText" )]
		private static extern int CPDETextItem_CopyText( IntPtr item, IntPtr buffer, int bufferSize );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_GetFont" )]
		private static extern IntPtr CPDETextItem_GetFont( IntPtr item );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_SetFont" )]
		private static extern void CPDETextItem_SetFont( IntPtr item, IntPtr font );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_GetGState" )]
		private static extern void CPDETextItem_GetGState( IntPtr item, [In, Out] NativeGraphicState graphicsState );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_SetGState" )]
		private static extern void CPDETextItem_SetGState( IntPtr item, [In] NativeGraphicState graphicsState );

		/// <summary>
		/// The getter takes a character index, but CPDETextItem_SetTextMatrix takes none.
		/// </summary>
		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_GetTextMatrix" )]
		private static extern void CPDETextItem_GetTextMatrix( IntPtr item, int characterIndex, [In, Out] ImGearPDFFixedMatrix matrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_SetTextMatrix" )]
		private static extern void CPDETextItem_SetTextMatrix( IntPtr item, [In] ImGearPDFFixedMatrix matrix );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_GetTextState" )]
		private static extern void CPDETextItem_GetTextState( IntPtr item, [In, Out] ImGearPDETextState textState );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_SetTextState" )]
		private static extern void CPDETextItem_SetTextState( IntPtr item, [In] ImGearPDETextState textState );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_ReplaceChars" )]
		private static extern void CPDETextItem_ReplaceChars( IntPtr item, int startIndex, [MarshalAs( UnmanagedType.LPStr )] string text, int length );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_RemoveChars" )]
		private static extern void CPDETextItem_RemoveChars( IntPtr item, int startIndex, int count );

		[DllImport( "igpdfnu", EntryPoint = "CPDETextItem_ReplaceText" )]
		private static extern void CPDETextItem_ReplaceText( IntPtr item, [MarshalAs( UnmanagedType.LPStr )] string text, int length );

		public int TextLength
		{
			get
			{
				int count = 0;
				try
				{
					count = CPDETextItem_GetTextLen( NativeHandle );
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
		/// Adopts an existing handle without creating a native item. ImGearPDEText.GetItem uses it
		/// this way.
		/// </summary>
		internal ImGearPDETextItem( IntPtr item )
		{
			NativeHandle = item;
		}

		/// <summary>
		/// text.Length, font.NativeHandle and graphicsState.GetID() are evaluated inside the try. A
		/// null argument therefore raises a NullReferenceException before the native create runs,
		/// and no handle is assigned.
		/// </summary>
		public ImGearPDETextItem( string text, ImGearPDEFont font, ImGearPDEGraphicState graphicsState, ImGearPDETextState textState, ImGearPDFFixedMatrix textMatrix )
		{
			try
			{
				NativeHandle = CPDETextItem_Create(
					text,
					text.Length,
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
		/// Returns ResourceStrings.GetDefaultText() when the item reports no text. Otherwise a
		/// first call with a zero pointer and size 0 gives the count, and a second call fills a
		/// buffer and is told the builder's capacity plus one.
		/// </summary>
		public string CopyText()
		{
			string str = ResourceStrings.GetDefaultText();
			try
			{
				StringMarshaler m = new StringMarshaler();
				int count = CPDETextItem_CopyText( NativeHandle, IntPtr.Zero, 0 );
				CheckNativeError( false );
				if ( count != 0 ) //only allow getting text if there is any!
				{
					StringBuilder strTarget;
					strTarget = new StringBuilder( count );
					m.PadBuilder( count, ref strTarget ); // Create a char buffer.
					// The marshaler turns the builder into native memory. ReadStringAndRelease
					// reads that memory back into a managed string.
					IntPtr nativeString = m.MarshalManagedToNative( strTarget );
					CPDETextItem_CopyText( NativeHandle, nativeString, strTarget.Capacity + 1 );
					CheckNativeError( false );
					str = m.ReadStringAndRelease( nativeString );
				}
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return str;
		}

		public ImGearPDEFont GetFont()
		{
			ImGearPDEFont font = null;
			try
			{
				IntPtr fontPtr = CPDETextItem_GetFont( NativeHandle );
				CheckNativeError( false );
				// The font pointer is wrapped without a zero check.
				font = new ImGearPDEFont( fontPtr );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return font;
		}

		public void SetFont( ImGearPDEFont font )
		{
			try
			{
				CPDETextItem_SetFont( NativeHandle, font.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDEGraphicState GetGState()
		{
			ImGearPDEGraphicState gstate = null;
			try
			{
				// The struct is filled in place by the native call and then wrapped in a managed
				// graphics state.
				NativeGraphicState state = new NativeGraphicState( );
				CPDETextItem_GetGState( NativeHandle, state );
				CheckNativeError( false );
				gstate = new ImGearPDEGraphicState(state);
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return gstate;
		}

		public void SetGState( ImGearPDEGraphicState graphicsState )
		{
			try
			{
				// The graphics state crosses by value through GetID, so later edits to the managed
				// object are not seen by the item.
				CPDETextItem_SetGState( NativeHandle, graphicsState.GetID( ) );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public ImGearPDFFixedMatrix GetMatrix(int characterIndex)
		{
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			try
			{
				// The matrix is filled in place for the given characterIndex and returned.
				CPDETextItem_GetTextMatrix(NativeHandle, characterIndex, matrix);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return matrix;
		}

		public void SetMatrix(ImGearPDFFixedMatrix matrix)
		{
			try
			{
				CPDETextItem_SetTextMatrix(NativeHandle, matrix);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		public ImGearPDETextState GetState()
		{
			ImGearPDETextState textState = new ImGearPDETextState();
			try
			{
				// The text state object is filled in place and returned.
				CPDETextItem_GetTextState( NativeHandle, textState );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
			return textState;
		}

		public void SetState( ImGearPDETextState textState )
		{
			try
			{
				CPDETextItem_SetTextState( NativeHandle, textState );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		/// <summary>
		/// Sends text as ANSI with text.Length as the count, starting at startIndex. ReplaceText
		/// does the same for the whole item and takes no index.
		/// </summary>
		public void ReplaceChars( int startIndex, string text )
		{
			try
			{
				CPDETextItem_ReplaceChars( NativeHandle, startIndex, text, text.Length );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void RemoveChars( int startIndex, int count )
		{
			try
			{
				// startIndex and count are passed unchecked, so range errors surface only from the
				// native side.
				CPDETextItem_RemoveChars( NativeHandle, startIndex, count );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}

		public void ReplaceText( string text )
		{
			try
			{
				CPDETextItem_ReplaceText( NativeHandle, text, text.Length );
				CheckNativeError( false );
			}
			catch ( Exception e )
			{
				ThrowNativeError( e );
			}
		}
	}
}
