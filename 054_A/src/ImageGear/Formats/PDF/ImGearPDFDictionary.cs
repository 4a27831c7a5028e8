/*
 * Wraps a native CPDOCMD pointer and exposes it under the ImGearPDFDictionary name as a set of
 * layers with a visibility policy. The read members (UniqueId, LayersCount, VisPolicy, GetLayer,
 * GetBasObj) each make one native call, then call CheckNativeError(false) and hand any exception
 * to ThrowNativeError. CreateFromLayers builds a new native object from a document handle and an
 * array of ImGearPDFLayer wrappers. Unlike the reads, it neither catches exceptions nor calls
 * CheckNativeError, so its failures reach the caller directly.
 */
using System;

using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFOCMD.html
    /// </summary>
    public sealed class ImGearPDFDictionary : ImGearPDFObject
    {
        #region Methods

        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_GetUniqueId" )]
        private static extern int CPDOCMD_GetUniqueId( IntPtr p_this ); 
        
        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_GetOCGsCount" )]
        private static extern int CPDOCMD_GetOCGsCount( IntPtr p_this ); 
        
        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_GetVisPolicy" )]
        private static extern int CPDOCMD_GetVisPolicy( IntPtr p_this ); 

        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_GetCosObj" )]
        private static extern IntPtr CPDOCMD_GetCosObj( IntPtr p_this );

        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_Delete")]
        private static extern void CPDOCMD_Delete( IntPtr p_this );

        /// <summary>
        /// Receives the layer handles as a plain pointer array, with its element count in size and
        /// the policy as an int.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_Create")]
        private static extern
            IntPtr CPDOCMD_Create(IntPtr p_this,
              [MarshalAs(UnmanagedType.LPArray)]
              IntPtr[] ocgs, int size, int visPolicy);

        [DllImport("igpdfnu", EntryPoint = "CPDOCMD_GetOCG")]
        private static extern IntPtr CPDOCMD_GetOCG(IntPtr p_this, int index);
        #endregion

        #region Properties

        #region UniqueId
        public int UniqueId
        {
            get
            {
                int uniqueId = 0;

                try
                {
                    uniqueId = CPDOCMD_GetUniqueId( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return uniqueId;
            }
        }
        #endregion

        #region LayersCount
        public int LayersCount
        {
            get
            {
                int layersCount = 0;

                try
                {
                    layersCount = CPDOCMD_GetOCGsCount(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return layersCount;
            }
        }
        #endregion

        #region VisPolicy
        /// <summary>
        /// The native int is cast to ImGearPDFOCMDVisPolicy without a range check, so a value
        /// outside the named members comes back as that raw number. ALL_ON is only the starting
        /// value before the call.
        /// </summary>
        public ImGearPDFOCMDVisPolicy VisPolicy
        {
            get
            {
                ImGearPDFOCMDVisPolicy vis_policy = ImGearPDFOCMDVisPolicy.ALL_ON;

                try
                {
                    vis_policy = (ImGearPDFOCMDVisPolicy)CPDOCMD_GetVisPolicy(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return vis_policy;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Stores the pointer as given; CreateFromLayers uses it only after its own zero test.
        /// </summary>
        internal ImGearPDFDictionary( IntPtr p )
        {
            NativeHandle = p;
        }

        internal override void ReleaseNative() 
        {
            CPDOCMD_Delete(NativeHandle);
        }

        /// <summary>
        /// Copies each layer's NativeHandle into a parallel IntPtr array, then passes the array,
        /// its length and the policy as an int. For three layers the array holds three handles and
        /// size is 3. An empty array sends size 0. A null array throws at ocgs.Length, and a zero
        /// native result returns null.
        /// </summary>
        internal static ImGearPDFDictionary CreateFromLayers(ImGearPDFObject doc, 
            ImGearPDFLayer[] ocgs, ImGearPDFOCMDVisPolicy visPolicy)
        {
            ImGearPDFDictionary dictionary = null;
            int size = ocgs.Length;
            IntPtr[] ocgPtrs = new IntPtr[size];

            for(int i = 0; i < size; i++)
            {
                ocgPtrs[i] = ocgs[i].NativeHandle;
            }

            IntPtr data = CPDOCMD_Create(doc.NativeHandle, ocgPtrs, 
                               size, (int)visPolicy);

            if(data != IntPtr.Zero) {
                dictionary = new ImGearPDFDictionary(data);
            }
            
            return dictionary;
        }

        /// <summary>
        /// Passes index to native code as given and wraps the result without a zero test.
        /// </summary>
        public ImGearPDFLayer GetLayer(int index)
        {
            ImGearPDFLayer layer = null;

            try
            {
                IntPtr res = CPDOCMD_GetOCG(NativeHandle, index);
                CheckNativeError(false);
                layer = new ImGearPDFLayer(res);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }

            return layer;
        }

        /// <summary>
        /// Conversion of the native object pointer is left to ImGearPDFBasObj.FromHandle.
        /// </summary>
        public ImGearPDFBasObj GetBasObj()
        {
            ImGearPDFBasObj retVal = null;

            try
            {
                IntPtr res = CPDOCMD_GetCosObj(NativeHandle);
                CheckNativeError(false);
                retVal = ImGearPDFBasObj.FromHandle(res);
            }
            catch( Exception ex )
            {
                ThrowNativeError( ex );
            }
            return retVal;
        }
    }
}
