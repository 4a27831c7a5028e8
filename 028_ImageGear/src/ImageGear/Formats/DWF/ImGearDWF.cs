/*
 * Creates the DWF format object: after a license check for the DWF feature, it stores the library
 * path while holding the shared DWFFormat lock and returns a new DWFFormat.
 */
using A;

using ImageGear.Core;
using ImageGear.Formats;

using System.Security.Permissions;

using System.Windows;

namespace ImageGear.Formats.DWF {
public sealed class ImGearDWF {
    static void CheckLicense() {
        ImGearLicense.J(
            ImGearLicenseFeature.DWF,
            KSD.B(32150));
    }    

    #region Factory functions
    /// <summary>
    /// An empty path goes through the same license check and setup as a caller-supplied one.
    /// </summary>
    public static IImGearFormat CreateDWFFormat() {
        return ImGearDWF.CreateDWFFormat("");
    }
    
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public static IImGearFormat CreateDWFFormat(string libraryPath) {
        CheckLicense();

        lock (DWFFormat.syncRoot) {
            return ImGearDWF.CreateFormatInternal(libraryPath);
        }
    }

    /// <summary>
    /// The path goes to LPD.C and to DWFEngine.m_userPath before the DWFFormat is constructed.
    /// </summary>
    static IImGearFormat CreateFormatInternal (string userPath) {
        LPD.C.E(userPath);
        
        DWFEngine.m_userPath.E(userPath);
        int nResult = LPD.TO(LPD.A);
        return new DWFFormat();
    }

    #endregion

    #region Constructors and Destructors
    public ImGearDWF() {
    }/* ImGearDWF */
    #endregion
}/* ImageGear.Formats.DWF.ImGearDWF */
}/* ImageGear.Formats.DWF */
