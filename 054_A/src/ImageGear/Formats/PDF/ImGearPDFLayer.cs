/*
 * Wraps a native CPDOCG pointer as ImGearPDFLayer, exposing its id, a usage-info flag, initial and
 * current states, name, intent atoms and usage info values keyed by atom. Names cross the boundary
 * through CasText objects from App.Pdf, which carry a native text handle and are disposed after
 * use in the Name accessors. The internal CreateNamed builds a new native layer inside a document,
 * and the internal Remove calls CPDOCG_Remove on an existing one. GetIntent sizes its buffer with
 * a first native call before filling it with a second.
 */
using System;

using System.Runtime.InteropServices;

using App.Pdf;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFLayer.html
    /// </summary>
    public sealed class ImGearPDFLayer : ImGearPDFObject
    {
        #region Methods

        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_GetUniqueId" ) ]
        private static extern int CPDOCG_GetUniqueId( IntPtr p_this );

        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_HasUsageInfo" ) ]
        private static extern bool CPDOCG_HasUsageInfo( IntPtr p_this );

        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_GetInitialState" ) ]
        private static extern bool CPDOCG_GetInitialState( IntPtr p_this );
        /// <summary>
        /// MarshalAs(UnmanagedType.Bool) sends the flag as a four-byte Win32 BOOL; SetCurrentState
        /// below does the same.
        /// </summary>
        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_SetInitialState" ) ]
        private static extern void CPDOCG_SetInitialState( IntPtr p_this
                                                         , [ MarshalAs( UnmanagedType.Bool ) ]
                                                           bool state );

        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_GetCurrentState" ) ]
        private static extern bool CPDOCG_GetCurrentState( IntPtr p_this );
        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_SetCurrentState" ) ]
        private static extern void CPDOCG_SetCurrentState( IntPtr p_this
                                                         , [ MarshalAs( UnmanagedType.Bool ) ]
                                                           bool state );

        [DllImport("igpdfnu", EntryPoint = "CPDOCG_GetName")]
        private static extern IntPtr CPDOCG_GetName( IntPtr p_this );
        [DllImport("igpdfnu", EntryPoint = "CPDOCG_SetName")]
        private static extern void CPDOCG_SetName( IntPtr p_this, IntPtr name );

        [ DllImport( "igpdfnu", EntryPoint = "CPDOCG_Delete" ) ]
        private static extern void CPDOCG_Delete( IntPtr p_this );

        [DllImport("igpdfnu", EntryPoint = "CPDOCG_Create")]
        private static extern
            IntPtr CPDOCG_Create(IntPtr p_this, IntPtr name);

        [DllImport("igpdfnu", EntryPoint = "CPDOCG_Remove")]
        private static extern
            IntPtr CPDOCG_Remove(IntPtr p_this);

        /// <summary>
        /// Called first with a null array and size 0 so that retSize reports the count. It is then
        /// called with an array of that length to receive the atom pointers.
        /// </summary>
        [ DllImport("igpdfnu", EntryPoint = "CPDOCG_GetIntent") ]
        private static extern
            void CPDOCG_GetIntent(IntPtr p_this, [ In, Out] IntPtr[] values, 
                                  int size, ref int retSize);

        /// <summary>
        /// The values array holds atom handles in the caller's order, and size is the array length.
        /// </summary>
        [ DllImport("igpdfnu", EntryPoint = "CPDOCG_SetIntent") ]
        private static extern
            void CPDOCG_SetIntent(IntPtr p_this, [ In ] IntPtr[] values,
                                  int size);

        [ DllImport("igpdfnu", EntryPoint = "CPDOCG_GetUsageInfo") ]
        private static extern
            IntPtr CPDOCG_GetUsageInfo(IntPtr p_this, IntPtr key);

        [ DllImport("igpdfnu", EntryPoint = "CPDOCG_SetUsageInfo") ]
        private static extern
            void CPDOCG_SetUsageInfo(IntPtr p_this, IntPtr key, 
                IntPtr value);

        #endregion

        #region Properties

        /// <summary>
        /// Read-only and uncached; 0 is only the starting value before the native call.
        /// </summary>
        public int UniqueId
        {
            get
            {
                int uniqueId = 0;

                try
                {
                    uniqueId = CPDOCG_GetUniqueId( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return uniqueId;
            }
        }

        public bool HasUsageInfo
        {
            get
            {
                bool result = false;

                try
                {
                    result = CPDOCG_HasUsageInfo( NativeHandle );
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
        /// Reads and writes go straight to native code with no caching. The getter returns false if
        /// ThrowNativeError returns without throwing.
        /// </summary>
        public bool InitialState
        {
            get
            {
                bool state = false;

                try
                {
                    state = CPDOCG_GetInitialState( NativeHandle );
                    CheckNativeError( false );
                }
                catch ( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return state;
            }
            set
            {
                try
                {
                    CPDOCG_SetInitialState( NativeHandle, value );
                    CheckNativeError( false );
                }
                catch ( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }

        /// <summary>
        /// Same pattern as InitialState but through the CPDOCG_*CurrentState entries, so the two
        /// states are read and written separately.
        /// </summary>
        public bool CurrentState
        {
            get
            {
                bool state = false;

                try
                {
                    state = CPDOCG_GetCurrentState( NativeHandle );
                    CheckNativeError( false );
                }
                catch ( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return state;
            }
            set
            {
                try
                {
                    CPDOCG_SetCurrentState( NativeHandle, value );
                    CheckNativeError( false );
                }
                catch ( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }

        /// <summary>
        /// Wraps the returned native text pointer in a CasText, reads it as a .NET string, and then
        /// disposes the CasText, so the caller gets a plain string.
        /// </summary>
        public string Name
        {
            get
            {
                string res = null;

                try
                {
                    IntPtr pData = CPDOCG_GetName( NativeHandle );
                    CheckNativeError( false );
                    
                    CasText str = new CasText(pData);
                    res = str.GetText();
                    str.Dispose();
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return res;
            }
            // Builds a CasText from the .NET string and passes its native handle to
            // CPDOCG_SetName. Dispose comes after the native call and CheckNativeError, so the
            // text handle is still alive while native code uses it.
            set
            {
                try
                {
                    CasText str = new CasText(value);
                    CPDOCG_SetName( NativeHandle, str.NativeHandle );
                    CheckNativeError( false );
                    str.Dispose();
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }
            }
        }
        #endregion

        /// <summary>
        /// Stores the pointer as given; CreateNamed uses it only after its own zero test.
        /// </summary>
        internal ImGearPDFLayer( IntPtr p )
        {
            NativeHandle = p;
        }

        internal override void ReleaseNative() 
        {
            CPDOCG_Delete(NativeHandle);
        }

        /// <summary>
        /// Creates the native layer in the document given by doc, using a CasText for the name, and
        /// returns null when the native call gives back a zero pointer. It has no try/catch and no
        /// CheckNativeError call, so exceptions reach the caller directly.
        /// </summary>
        internal static ImGearPDFLayer CreateNamed(ImGearPDFObject doc, String name)
        {
            ImGearPDFLayer layer = null;
            CasText str = new CasText(name);
            IntPtr data = CPDOCG_Create(doc.NativeHandle, str.NativeHandle);
            if(data != IntPtr.Zero) {
                layer = new ImGearPDFLayer(data);
            }
            return layer;
        }

        /// <summary>
        /// Calls CPDOCG_Remove on this layer's handle; the wrapper keeps its NativeHandle
        /// afterwards.
        /// </summary>
        internal void Remove()
        {
            try
            {
                IntPtr res = CPDOCG_Remove(NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }
        }

        /// <summary>
        /// Uses a size query, then a fill. Size starts at 0, and the first call with a null array
        /// reports the count through ref. Only when that count is positive is an array allocated
        /// and filled, with each pointer becoming an ImGearPDFAtom. For a reported size of 2, the
        /// result holds two atoms; a size of 0 returns null rather than an empty array.
        /// </summary>
        public ImGearPDFAtom[] GetIntent()
        {
            ImGearPDFAtom[] atoms = null;

            try
            {
                IntPtr[] intent = null;
                int size = 0;
                CPDOCG_GetIntent(NativeHandle, intent, 0, ref size);
                CheckNativeError(false);

                if(size > 0)
                {
                    intent = new IntPtr[size];
                    CPDOCG_GetIntent(NativeHandle, intent, intent.Length, ref size);
                    CheckNativeError(false);

                    atoms = new ImGearPDFAtom[size];

                    for(Int32 i = 0; i < size; i++)
                    {
                        atoms[i] = new ImGearPDFAtom(intent[i]);
                    }
                }
                
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }

            return atoms;
        }

        /// <summary>
        /// A null intent makes no native call at all, while an empty array still calls
        /// CPDOCG_SetIntent with size 0. Each atom's NativeHandle is copied in order, so native
        /// code sees the atoms in the caller's order.
        /// </summary>
        public void SetIntent(ImGearPDFAtom[] intent)
        {
            try
            {
                if(intent != null)
                {
                    IntPtr[] values = new IntPtr[intent.Length];

                    for(Int32 i = 0; i < intent.Length; i++)
                    {
                        values[i] = intent[i].NativeHandle;
                    }
                    
                    CPDOCG_SetIntent(NativeHandle, values, values.Length);
                    CheckNativeError(false);
                }
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }
        }

        /// <summary>
        /// Looks up the value stored under the atom key and converts it with
        /// ImGearPDFBasObj.FromHandle. A null key throws at key.NativeHandle and goes to
        /// ThrowNativeError.
        /// </summary>
        public ImGearPDFBasObj GetUsageInfo(ImGearPDFAtom key)
        {
            ImGearPDFBasObj value = null;

            try
            {
                IntPtr res = CPDOCG_GetUsageInfo(NativeHandle, key.NativeHandle);
                CheckNativeError(false);
                value = ImGearPDFBasObj.FromHandle(res);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }

            return value;
        }

        /// <summary>
        /// Passes the key and value handles together. A null key or value fails in managed code
        /// before the native call.
        /// </summary>
        public void SetUsageInfo(ImGearPDFAtom key, ImGearPDFBasObj value)
        {
            try
            {
                CPDOCG_SetUsageInfo(NativeHandle, key.NativeHandle, value.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }
        }
    }
}
