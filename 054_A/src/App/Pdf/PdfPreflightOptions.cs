/*
 * Wraps a native preflight-options object from the igpdfnu library around a managed copy of its
 * profile. The constructor gets the native handle from the profile, checks for a native error and
 * stores the profile in a field. ReleaseNative deletes that handle. GetProfile and SetProfile only
 * touch the field and never pass a profile to the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Pdf
{
    internal sealed class PdfPreflightOptions : ImageGear.Formats.PDF.ImGearPDFObject
    {
        private ImageGear.Formats.PDF.ImGearPDFPreflightProfile preflightProfile;

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_CreatePreflightOptions")]
        private static extern nint CreatePreflightOptions(ImageGear.Formats.PDF.ImGearPDFPreflightProfile profile);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_DeletePreflightOptions")]
        private static extern void DeletePreflightOptions(nint handle);

        public PdfPreflightOptions(ImageGear.Formats.PDF.ImGearPDFPreflightProfile profile)
        {
            try
            {
                NativeHandle = CreatePreflightOptions(profile);
                CheckNativeError(false);
                SetProfile(profile);
            }
            catch (Exception ex)
            {
                // Failures in creation, in the error check or in SetProfile all go to
                // ThrowNativeError instead of escaping as they are.
                ThrowNativeError(ex);
            }
        }

        public ImageGear.Formats.PDF.ImGearPDFPreflightProfile GetProfile()
        {
            return preflightProfile;
        }

        public void SetProfile(ImageGear.Formats.PDF.ImGearPDFPreflightProfile profile)
        {
            preflightProfile = profile;
        }

        internal override void ReleaseNative()
        {
            DeletePreflightOptions(NativeHandle);
        }
    }
}
