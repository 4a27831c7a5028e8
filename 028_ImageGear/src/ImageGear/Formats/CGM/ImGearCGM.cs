/*
 * Builds CGM format objects. Both factory overloads end in the string overload. That overload
 * checks the license for the vector CGM feature, passes the library path (empty by default) to
 * LPD.C.E, calls LPD.TO with LPD.A, and then returns a new ImGearCGMFormat.
 */
using System;
using System.Security;
using System.Security.Permissions;
using ImageGear.Core;
using ImageGear.Formats.Vector.Internal;

#pragma warning disable 1591

namespace ImageGear.Formats.CGM
{
	/// <summary>
	/// Provides the interface to the ImageGear CGM filter.
	/// </summary>
	public sealed class ImGearCGM
	{
		public ImGearCGM()
		{
		}

		private static void ValidateLicense()
		{
            ImageGear.Core.ImGearLicense.ValidateLicense(ImageGear.Core.ImGearLicenseFeature.Vector, "CGM");
		}

		public static IImGearFormat CreateCGMFormat()
		{
			return CreateCGMFormat("");
		}

        /// <summary>
        /// The assert covers the license check and the native setup calls below.
        /// </summary>
        [PermissionSetAttribute(SecurityAction.Assert, Name="FullTrust")]
		public static IImGearFormat CreateCGMFormat(string libraryPath)
		{
			ValidateLicense();

            return CreateCGMFormatInternal(libraryPath);
		}

        private static IImGearFormat CreateCGMFormatInternal(String path)
        {
            A.LPD.C.E(path);
            A.LPD.TO(A.LPD.A);

            return new ImGearCGMFormat();
        }   
	}
}
