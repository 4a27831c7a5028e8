using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Represents the options used to control the preflight conversion.
    /// </summary>
    public sealed class ImGearPDFPreflightConversionOptions : ImGearPDFObject
    {
         //fields
        private readonly ImGearPDFPreflightProfile profile;
        /// <summary>
        /// Cached so the value can be read back without calling into the native side.
        /// </summary>
        private readonly int resolutionDpi;
    
        //methods
        [DllImport("igpdfnu", EntryPoint="CPDFPreflight_CreatePreflightConversionOptions")]
        private static extern nint CreatePreflightConversionOptions(ImGearPDFPreflightProfile profile, [MarshalAs(UnmanagedType.U2)] ushort resolution);
    
        [DllImport("igpdfnu", EntryPoint="CPDFPreflight_DeletePreflightConversionOptions")]
        private static extern void DeletePreflightConversionOptions(nint librarySideObject);
    
        //ctor
    
        /// <summary>
        /// Initializes a new instance of the <see cref="ImGearPDFPreflightConversionOptions"/> class.
        /// </summary>
        /// <param name="profile">
        /// Preflight conversion profile.
        /// </param>
        /// <param name="resolutionDPI">
        /// Preflight resolution in DPI.
        /// </param>
        public ImGearPDFPreflightConversionOptions(ImGearPDFPreflightProfile profile, ushort resolutionDPI = 300)
        {
            // The native object is created first; CheckNativeError runs before the fields are
            // stored, so a failed creation leaves them unset.
            NativeHandle = CreatePreflightConversionOptions(profile, resolutionDPI);
            CheckNativeError(false);
            this.profile = profile;
            resolutionDpi = resolutionDPI;
        }

        /// <summary>
        /// Gets the preflight conversion profile.
        /// </summary>
        public ImGearPDFPreflightProfile Profile
        {
            get { return profile; }
        }

        /// <summary>
        /// Obtains the preflight resolution in DPI.
        /// </summary>
        public int ResolutionDPI
        {
            get { return resolutionDpi; }
        }
    
        //other methods
        internal override void ReleaseNative()
        {
            // Releases the native options created in the constructor; NativeHandle must still hold
            // that handle.
            DeletePreflightConversionOptions(NativeHandle);
        }
    }
}
