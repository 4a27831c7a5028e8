using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// The ImGearPDFPreflightConvertOptions class provides properties for setting, getting options 
    /// specified for the conversion of color objects in the PDF document.
    /// </summary>
    public sealed class ImGearPDFPreflightConvertOptions : ImGearPDFObject
    {
        /// <summary>
        /// The Cdecl declarations must match the native exports, or the stack is left unbalanced on
        /// x86.
        /// </summary>
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFPreflight_CreateConversionOptions", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateConversionOptions(ImGearPDFPreflightProfile profile, int startPage, int pageCount);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFPreflight_DeleteConversionOptions", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteConversionOptions(IntPtr options);

        /// <summary>
        /// Shared by all instances. Once a load succeeds it is kept; while it is still null, every
        /// call tries again.
        /// </summary>
        private static ImageGear.Core.ImGearColorProfile defaultColorProfile;
        private ImageGear.Core.ImGearColorProfile outputIntentColorProfile;
        private ImGearPDFPreflightProfile preflightProfile;
        /// <summary>
        /// The ImGearPDFPreflightConvertOptions constructor creates an instance of the class. 
        /// The ImGearPDFPreflightConvertOptions class is used to specify options that are used 
        /// for the conversion of color objects of a color preflight. 
        /// </summary>       
        public ImGearPDFPreflightConvertOptions(ImGearPDFPreflightProfile profile, int startPage, int pageCount)
        {
            // Prefers the color profile manager's RGB profile and falls back to the profile file
            // beside this assembly. If neither exists, the output profile stays null, and CQC.C
            // then returns without converting anything.
            try
            {
                NativeHandle = CreateConversionOptions(profile, startPage, pageCount);
                CheckNativeError(false);
                if (ImageGear.Core.ImGearColorProfileManager.RgbProfile != null)
                {
                    OutputIntentColorProfile = ImageGear.Core.ImGearColorProfileManager.RgbProfile;
                }
                else
                {
                    OutputIntentColorProfile = GetDefaultColorProfile();
                }
                Profile = profile;
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }
        }
        /// <summary>
        /// Gets or sets the OutputIntentColorProfile for changing the ICC profile. 
        /// The OutputIntent provides reproducible color info that identifies the intended 
        /// output characteristics of the document.
        /// </summary>
        public ImageGear.Core.ImGearColorProfile OutputIntentColorProfile
        {
            get { return outputIntentColorProfile; }
            set { outputIntentColorProfile = value; }
        }

        /// <summary>
        /// Gets default OutputIntentColorProfile.
        /// </summary>
        private ImageGear.Core.ImGearColorProfile GetDefaultColorProfile()
        {
            if (defaultColorProfile != null)
            {
                return defaultColorProfile;
            }
            // The file is looked up in the executing assembly's directory, not in the working
            // directory.
            string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), A.CVC.B(5287));
            if (!System.IO.File.Exists(path))
            {
                // A missing file returns null without caching anything, so a file added later is
                // picked up.
                return null;
            }
            try
            {
                using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
                {
                    defaultColorProfile = new ImageGear.Core.ImGearColorProfile(stream);
                }
            }
            catch (ImageGear.Core.ImGearException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (Exception)
            {
            }
            // Load failures are swallowed. The field stays null, so the next call reads the file
            // again.
            return defaultColorProfile;
        }

        /// <summary>
        /// Gets and sets internal profile that specifies color objects conversion options.
        /// </summary>
        internal ImGearPDFPreflightProfile Profile
        {
            get { return preflightProfile; }
            set { preflightProfile = value; }
        }

        internal override void ReleaseNative()
        {
            // Frees the native handle created by CreateConversionOptions.
            DeleteConversionOptions(NativeHandle);
        }
    }
}
