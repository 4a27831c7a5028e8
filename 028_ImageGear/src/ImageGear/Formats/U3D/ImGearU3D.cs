using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

namespace ImageGear.Formats.U3D
{
    /// <summary>
    ///	ImGearU3D encapsulates the functionality
    ///	necessary to create a supported U3D format.
    /// </summary>
    public sealed class ImGearU3D
    {
        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImGearU3D()
        {
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// ImGearLicenseU3D: check license.
        /// </summary>
        private static void ImGearLicenseU3D()
        {
            // The license is checked before any native library is touched, so an unlicensed caller
            // fails without loading the U3D library.
            ImGearLicense.J(ImGearLicenseFeature.RT_3D_U3D, global::A.KSD.B(36695));
        }

        /// <summary>
        /// CreateU3DFormat: Creates a supported Adobe 3D U3D format.  This static
        /// function creates a new instance of the U3D format
        /// class and returns an IImGearFormat interface pointer to that format.
        /// This interface pointer can then be used with the
        /// ImGearFileFormat class.
        /// </summary>
        /// <returns>An IImGearFormat interface pointer to a U3D format object.</returns>
        public static IImGearFormat CreateU3DFormat()
        {
            // An empty path is passed through to the helper that sets the native library path.
            return CreateU3DFormat("");
        }

        /// <summary>
        /// CreateU3DFormat: Creates a supported Adobe 3D U3D format.  This
        /// member function creates a new instance of the U3D format
        /// class and returns an IImGearFormat interface pointer to that format.
        /// This interface pointer can then be used with the
        /// ImGearFileFormat class.
        /// </summary>
        /// <param name="libraryPath">Library Path to be appended to the PATH environment variable.  
        /// The 3D U3D library path is the folder path containing High Definition U3D
        /// Resource Library for .NET dlls.</param>
        /// <returns>A pointer to an IImGearFormat interface or null.</returns>
        [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
        public static IImGearFormat CreateU3DFormat(string libraryPath)
        {
            ImGearLicenseU3D();
            // Creation shares the lock used for every U3D call, because the native library state
            // and callback registration are process-wide.
            lock (global::A.ImGearU3DFormat.SyncRoot)
            {
                return ImGearU3D.U3DCreateU3DFormatHelper(libraryPath);
            }
        }

        /// <summary>
        /// The order matters: the library path is set, then the engine is initialized, then license
        /// info is passed, and only then is the format object, which registers callbacks, created.
        /// </summary>
        private static IImGearFormat U3DCreateU3DFormatHelper(string libraryPath)
        {
            // Set the native library path before calling any U3D_* functions.
            global::A.U3DNativeMethods.NativeLibrary.E(libraryPath);
            // Initialization runs on every format creation. Each call also re-sends the license
            // information.
            global::A.U3DNativeMethods.U3D_init();
            global::A.LPD.C.E(libraryPath);
            global::A.LPD.TO(global::A.LPD.A);
            global::A.U3DNativeMethods.U3D_set_license_info(global::A.LPD.A);

            return new global::A.ImGearU3DFormat();
        }

        #endregion
    }
}
