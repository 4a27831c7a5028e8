/*
 * Wraps one native bookmark pointer from the igpdfnu library as .NET properties and methods. Each
 * member calls one CPDBookmark_* entry with NativeHandle, then calls CheckNativeError(false), and
 * passes any exception to ThrowNativeError. That includes exceptions raised in managed code, such
 * as a null argument read before the native call. Tree navigation (first and last child, next,
 * previous, parent) builds a fresh wrapper on each call, or returns null when the native side
 * gives a zero pointer. So a caller walks siblings by taking GetFirstChild and then calling
 * GetNext until it gets null. Title and color reads convert between .NET strings or ImGearPixel
 * and the native buffer and color layouts.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFBookmark.html
    /// </summary>
    public sealed class ImGearPDFBookmark : ImGearPDFObject
    {
        #region Methods
        /// <summary>
        /// Returns a plain int that Count passes through unchanged.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetCount" ) ]
        private static extern
            int CPDBookmark_GetCount( IntPtr p_this );
        /// <summary>
        /// Flags cross the boundary as the ImGearPDFBookmarkFlags enum in both directions, so the
        /// getter and setter share one representation.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetFlags" ) ]
        private static extern
            ImGearPDFBookmarkFlags CPDBookmark_GetFlags( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_SetFlags" ) ]
        private static extern
            void CPDBookmark_SetFlags( IntPtr p_this, ImGearPDFBookmarkFlags flags );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetIndent" ) ]
        private static extern
            int CPDBookmark_GetIndent( IntPtr p_this );
        /// <summary>
        /// Title calls this twice. The first call passes a null buffer and size 0 to learn the
        /// length, and the second passes a buffer sized from that length plus one. The text is
        /// marshalled as a single-byte LPStr.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetTitle" ) ]
        private static extern
            int CPDBookmark_GetTitle( IntPtr p_this
                                    , [ MarshalAs( UnmanagedType.LPStr ) ]
                                      StringBuilder buffer
                                    , int bufferSize );
        /// <summary>
        /// The length argument comes from the caller; the Title setter passes the .NET character
        /// count of the string.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_SetTitle" ) ]
        private static extern
            void CPDBookmark_SetTitle( IntPtr p_this
                                     , [ MarshalAs( UnmanagedType.LPStr ) ]
                                       string title
                                     , int length );
        /// <summary>
        /// The Boolean result is used directly by HasChildren, with no call to the child navigation
        /// entries.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_HasChildren" ) ]
        private static extern
            bool CPDBookmark_HasChildren( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_IsOpen" ) ]
        private static extern
            bool CPDBookmark_IsOpen( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_SetOpen" ) ]
        private static extern
            void CPDBookmark_SetOpen( IntPtr p_this, bool value );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_Delete" ) ]
        private static extern
            void CPDBookmark_Delete( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddChild" ) ]
        private static extern
            void CPDBookmark_AddChild( IntPtr p_this, IntPtr child );
        /// <summary>
        /// The text is marshalled as LPStr and the returned pointer is the newly created child,
        /// which AddNewChild wraps.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddNewChild" ) ]
        private static extern
            IntPtr CPDBookmark_AddNewChild( IntPtr p_this
                                          , [ MarshalAs( UnmanagedType.LPStr ) ]
                                            string text );
        /// <summary>
        /// Same shape as CPDBookmark_AddNewChild; AddNewSibling wraps whatever pointer comes back.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddNewSibling" ) ]
        private static extern
            IntPtr CPDBookmark_AddNewSibling( IntPtr p_this
                                            , [ MarshalAs( UnmanagedType.LPStr ) ]
                                              string text );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddNext" ) ]
        private static extern
            void CPDBookmark_AddNext( IntPtr p_this, IntPtr bookmark );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddPrev" ) ]
        private static extern
            void CPDBookmark_AddPrev( IntPtr p_this, IntPtr bookmark );
        /// <summary>
        /// Takes the subtree's handle and a title string marshalled as LPStr, both supplied
        /// unchanged by AddSubtree.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_AddSubtree" ) ]
        private static extern
            void CPDBookmark_AddSubtree( IntPtr p_this, IntPtr subtree,
                                         [ MarshalAs( UnmanagedType.LPStr ) ]
                                         string sourceTitle );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_Remove" ) ]
        private static extern
            void CPDBookmark_Remove( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetAction" ) ]
        private static extern
            IntPtr CPDBookmark_GetAction( IntPtr p_this );
        /// <summary>
        /// The NativeColor instance is marshalled In and Out so the native side can fill its
        /// colorspace and color entries. The bool result tells GetColor whether any color was
        /// produced.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetColor" ) ]
        private static extern
            bool CPDBookmark_GetColor( IntPtr p_this, [ In, Out ] global::Core.NativeColor color );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_SetColor" ) ]
        private static extern
            void CPDBookmark_SetColor( IntPtr p_this, [ In ] global::Core.NativeColor color );
        /// <summary>
        /// FindTitle forwards maxDepth unchanged, and it treats a zero pointer result as no match.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetByTitle" ) ]
        private static extern
            IntPtr CPDBookmark_GetByTitle( IntPtr p_this
                                         , [ MarshalAs( UnmanagedType.LPStr ) ]
                                           string title, int titleLength, int maxDepth );
        /// <summary>
        /// The navigation entries from here on return pointers, and the matching Get* methods turn
        /// a zero result into null.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetFirstChild" ) ]
        private static extern
            IntPtr CPDBookmark_GetFirstChild( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetLastChild" ) ]
        private static extern
            IntPtr CPDBookmark_GetLastChild( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetNext" ) ]
        private static extern
            IntPtr CPDBookmark_GetNext( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetParent" ) ]
        private static extern
            IntPtr CPDBookmark_GetParent( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_GetPrev" ) ]
        private static extern
            IntPtr CPDBookmark_GetPrev( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_RemoveAction" ) ]
        private static extern
            void CPDBookmark_RemoveAction( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_SetAction" ) ]
        private static extern
            void CPDBookmark_SetAction( IntPtr p_this, IntPtr action );
        [ DllImport( "igpdfnu", EntryPoint = "CPDBookmark_Unlink" ) ]
        private static extern
            void CPDBookmark_Unlink( IntPtr p_this );
        #endregion

        #region Properties
        /// <summary>
        /// Reads the count straight from native code on every access. If ThrowNativeError returns
        /// instead of throwing, the caller sees the initial 0.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                try
                {
                    count = CPDBookmark_GetCount( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return count;
            }
        }
        /// <summary>
        /// Get and set both go to native code each time, and no value is cached on the wrapper. A
        /// read after a set therefore reflects whatever the native side stored.
        /// </summary>
        public ImGearPDFBookmarkFlags Flags
        {
            get
            {
                ImGearPDFBookmarkFlags flags = default( ImGearPDFBookmarkFlags );
                try
                {
                    flags = CPDBookmark_GetFlags( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return flags;
            }
            set
            {
                try
                {
                    CPDBookmark_SetFlags( NativeHandle,value );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }
        /// <summary>
        /// Read-only and uncached; 0 is only the starting value before the native call.
        /// </summary>
        public int Indent
        {
            get
            {
                int indent = 0;
                try
                {
                    indent = CPDBookmark_GetIndent( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return indent;
            }
        }
        /// <summary>
        /// Reads the title in two native calls. The first, with a null buffer and size 0, returns
        /// the needed length. The second fills a StringBuilder created with that length plus one,
        /// and the same enlarged size is passed as the buffer size, leaving room for a terminating
        /// null character. For example, a reported length of 5 leads to a size of 6 in the second
        /// call.
        /// </summary>
        public string Title
        {
            get
            {
                StringBuilder buffer = null;
                try
                {
                    int bufferSize = CPDBookmark_GetTitle( NativeHandle, null, 0 );
                    CheckNativeError( false );
                    buffer = new StringBuilder( ImGearCore.DefaultNativeCharSet, bufferSize + 1 );
                    CPDBookmark_GetTitle( NativeHandle, buffer, bufferSize + 1 );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return buffer.ToString();
            }
            // The length sent is value.Length, the count of .NET characters. A null value throws
            // at that point, and the exception goes to ThrowNativeError like a native failure.
            set
            {
                try
                {
                    CPDBookmark_SetTitle( NativeHandle, value, value.Length );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }
        /// <summary>
        /// Asks native code directly instead of checking whether GetFirstChild returns null.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                bool result = false;
                try
                {
                    result = CPDBookmark_HasChildren( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return result;
            }
        }
        /// <summary>
        /// Both accessors go straight to native code; the bool is marshalled with default P/Invoke
        /// rules.
        /// </summary>
        public bool Open
        {
            get
            {
                bool result = false;
                try
                {
                    result = CPDBookmark_IsOpen( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
                return result;
            }
            set
            {
                try
                {
                    CPDBookmark_SetOpen( NativeHandle, value );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }
        #endregion

        /// <summary>
        /// Takes an existing native pointer as given, without checking it for zero. The navigation
        /// and creation methods use this constructor to wrap pointers returned by native calls.
        /// </summary>
        internal ImGearPDFBookmark( IntPtr p )
        {
            NativeHandle = p;
        }

        /// <summary>
        /// Deletes the native bookmark through CPDBookmark_Delete. The handle is passed as stored,
        /// with no zero test like the one CosDocumentHandle makes.
        /// </summary>
        internal override void ReleaseNative() 
        {
            CPDBookmark_Delete( NativeHandle );
        }

        /// <summary>
        /// Links an existing bookmark under this one by passing both native handles. A null child
        /// fails at child.NativeHandle before any native call, and the exception goes to
        /// ThrowNativeError.
        /// </summary>
        public void AddChild( ImGearPDFBookmark child )
        {
            try
            {
                CPDBookmark_AddChild( NativeHandle, child.NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// Creates the child natively from text and wraps the returned pointer. Unlike the Get*
        /// navigation methods, it applies no zero test before wrapping.
        /// </summary>
        public ImGearPDFBookmark AddNewChild( string text )
        {
            ImGearPDFBookmark newChildPtr = null;
            try
            {
                IntPtr pData = CPDBookmark_AddNewChild( NativeHandle, text );
                CheckNativeError( false );
                newChildPtr = new ImGearPDFBookmark( pData );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return newChildPtr;
        }
        /// <summary>
        /// Creates a sibling natively from text. As in AddNewChild, the pointer is wrapped without
        /// a zero test.
        /// </summary>
        public ImGearPDFBookmark AddNewSibling( string text )
        {
            ImGearPDFBookmark newSiblingPtr = null;
            try
            {
                IntPtr pData = CPDBookmark_AddNewSibling( NativeHandle, text );
                CheckNativeError( false );
                newSiblingPtr = new ImGearPDFBookmark( pData );

            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return newSiblingPtr;
        }
        /// <summary>
        /// Passes this bookmark's handle first and the argument's second. A null bookmark fails in
        /// managed code before the native call.
        /// </summary>
        public void AddNext( ImGearPDFBookmark bookmark )
        {
            try
            {
                CPDBookmark_AddNext( NativeHandle, bookmark.NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// Same argument order as AddNext, passing the receiver first and the bookmark to place
        /// second.
        /// </summary>
        public void AddPrev( ImGearPDFBookmark bookmark )
        {
            try
            {
                CPDBookmark_AddPrev( NativeHandle, bookmark.NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// Passes the subtree's handle and sourceTitle together. A null subtree fails at
        /// subtree.NativeHandle before the native call.
        /// </summary>
        public void AddSubtree( ImGearPDFBookmark subtree, 
                                string sourceTitle )
        {
            try
            {
                CPDBookmark_AddSubtree( NativeHandle, subtree.NativeHandle, sourceTitle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// A single native call on this handle; the wrapper keeps its NativeHandle afterwards.
        /// </summary>
        public void Remove()
        {
            try
            {
                CPDBookmark_Remove( NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }

        }
        /// <summary>
        /// Returns null when the native pointer is zero, meaning no action. Otherwise it returns a
        /// new ImGearPDFAction wrapper on each call.
        /// </summary>
        public ImGearPDFAction GetAction()
        {
            ImGearPDFAction actionPtr = null;
            try
            {
                IntPtr pData = CPDBookmark_GetAction( NativeHandle );
                CheckNativeError( false );
                if( pData != IntPtr.Zero )
                    actionPtr = new ImGearPDFAction( pData );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return actionPtr;
        }
        /// <summary>
        /// Maps the native colorspace to a pixel. Priority.Low copies one color entry,
        /// Priority.Normal copies three and Priority.High copies four, each into an ImGearPixel
        /// built with that count and 8. For example, a Normal color with entries 255, 0, 0 yields a
        /// pixel whose indexes 0 to 2 hold 255, 0 and 0. A false native result, or any other
        /// colorspace value, leaves the result null.
        /// </summary>
        public ImGearPixel GetColor()
        {
            ImGearPixel colorPtr = null;
            try
            {
                global::Core.NativeColor color = new global::Core.NativeColor();
                bool result = CPDBookmark_GetColor( NativeHandle, color );
                CheckNativeError( false );
                if( result ) switch ( color.colorspace )
                    {
                        case global::Core.Priority.Low:
                            colorPtr = new ImGearPixel(1, 8);
                            colorPtr[0] = color.color[0];
                            break;
                        case global::Core.Priority.Normal:
                            colorPtr = new ImGearPixel(3, 8);
                            colorPtr[0] = color.color[0];
                            colorPtr[1] = color.color[1];
                            colorPtr[2] = color.color[2];
                            break;
                        case global::Core.Priority.High:
                            colorPtr = new ImGearPixel(4, 8);
                            colorPtr[0] = color.color[0];
                            colorPtr[1] = color.color[1];
                            colorPtr[2] = color.color[2];
                            colorPtr[3] = color.color[3];
                            break;
                    }
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return colorPtr;
        }
        /// <summary>
        /// Only 1, 3 or 4 channels are copied; other counts send a zeroed color, and the colorspace
        /// field is set to match the channel count as GetColor reads it.
        /// </summary>
        public void SetColor( ImGearPixel color )
        {
            try
            {
                global::Core.NativeColor tColor = new global::Core.NativeColor();
                // The switch reads color.ChannelCount first, so a null color throws before any
                // native call and goes to ThrowNativeError.
                switch( color.ChannelCount )
                {
                    case 1:
                        tColor.colorspace = global::Core.Priority.Low;
                        tColor.color[0] = color[0];
                        break;
                    case 3:
                        tColor.colorspace = global::Core.Priority.Normal;
                        tColor.color[0] = color[0];
                        tColor.color[1] = color[1];
                        tColor.color[2] = color[2];
                        break;
                    case 4:
                        tColor.colorspace = global::Core.Priority.High;
                        tColor.color[0] = color[0];
                        tColor.color[1] = color[1];
                        tColor.color[2] = color[2];
                        tColor.color[3] = color[3];
                        break;
                }
                CPDBookmark_SetColor( NativeHandle, tColor );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// Searches by title, passing the .NET character count as the length and forwarding
        /// maxDepth unchanged. The pointer is wrapped first, and the wrapper is swapped for null
        /// when its handle is zero, so no match returns null.
        /// </summary>
        public ImGearPDFBookmark FindTitle( string title, int maxDepth )
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetByTitle( NativeHandle, title, title.Length, maxDepth );
                CheckNativeError( false );
                pData = new ImGearPDFBookmark( pRes );
                if( pData.NativeHandle == IntPtr.Zero )
                    pData = null;
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }
        /// <summary>
        /// Returns null when no child pointer comes back. That lets callers loop: take the first
        /// child, then call GetNext on each one until null.
        /// </summary>
        public ImGearPDFBookmark GetFirstChild()
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetFirstChild( NativeHandle );
                CheckNativeError( false );
                if( pRes != IntPtr.Zero )
                    pData = new ImGearPDFBookmark( pRes );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }
        /// <summary>
        /// Null when no pointer comes back; otherwise a new wrapper is made on every call.
        /// </summary>
        public ImGearPDFBookmark GetLastChild()
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetLastChild( NativeHandle );
                CheckNativeError( false );
                if( pRes != IntPtr.Zero )
                    pData = new ImGearPDFBookmark( pRes );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }
        /// <summary>
        /// Each call makes a new wrapper, so comparing two results by reference does not tell
        /// whether they are the same native bookmark.
        /// </summary>
        public ImGearPDFBookmark GetNext()
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetNext( NativeHandle );
                CheckNativeError( false );
                if( pRes != IntPtr.Zero )
                    pData = new ImGearPDFBookmark( pRes );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }
        /// <summary>
        /// Returns null when native code gives a zero pointer, so a loop of GetParent calls stops
        /// with null.
        /// </summary>
        public ImGearPDFBookmark GetParent()
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetParent( NativeHandle );
                CheckNativeError( false );
                if( pRes != IntPtr.Zero )
                    pData = new ImGearPDFBookmark( pRes );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }

        /// <summary>
        /// Mirrors GetNext: it returns null when no previous pointer is returned, and a new wrapper
        /// otherwise.
        /// </summary>
        public ImGearPDFBookmark GetPrev()
        {
            ImGearPDFBookmark pData = null;
            try
            {
                IntPtr pRes = CPDBookmark_GetPrev( NativeHandle );
                CheckNativeError( false );
                if( pRes != IntPtr.Zero )
                    pData = new ImGearPDFBookmark( pRes );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return pData;
        }
        /// <summary>
        /// A single native call on this handle; there is no check that an action was present first.
        /// </summary>
        public void RemoveAction()
        {
            try
            {
                CPDBookmark_RemoveAction( NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// A null action fails at action.NativeHandle before the native call, and the exception
        /// goes to ThrowNativeError.
        /// </summary>
        public void SetAction( ImGearPDFAction action )
        {
            try
            {
                CPDBookmark_SetAction( NativeHandle, action.NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
        /// <summary>
        /// A single native call on this handle; the wrapper itself is left unchanged.
        /// </summary>
        public void Unlink()
        {
            try
            {
                CPDBookmark_Unlink( NativeHandle );
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
        }
    }
}
