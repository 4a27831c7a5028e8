using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Security.Permissions;

namespace ImageGear.Formats.HPGL
{
	/// <summary>
	/// ImGearHPGL is a container class that has internal class to read Hewlett-Packard Graphics Language(*.hp;*.hpgl) files.
	/// </summary>
	public sealed class ImGearHPGL
	{
		#region ImGearHPGL Methods

		/// <summary>
		/// Checks the HPGL license feature; both public entry points pass through it before
		/// anything is set up.
		/// </summary>
		private static void ImGearCheckLicense()
		{
			ImGearLicense.J(ImGearLicenseFeature.HPGL, A.KSD.B(37759));
		}

		/// <summary>
		/// Returns an IImGearFormat object containing methods and data to support Hewlett-Packard Graphics Language(*.hp;*.hpgl) files.
		/// </summary>
		/// <returns> Returns an IImGearFormat object containing methods and data to support formats.</returns>
		public static IImGearFormat CreateHPGLFormat()
		{
			// An empty library path is passed when the caller gives none.
			return CreateHPGLFormat("");
		}

		/// <summary>
		/// Returns an IImGearFormat object containing methods and data to support Hewlett-Packard Graphics Language(*.hp;*.hpgl) files.
		/// </summary>
		/// <param name="libraryPath"> The path to the Vector gear which is needed for HPGL development.</param>
		/// <returns> Returns an IImGearFormat object containing methods and data to support HPGL.</returns>
		[PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
		public static IImGearFormat CreateHPGLFormat(string libraryPath)
		{
			ImGearCheckLicense();
			return CreateHPGLFormatInternal(libraryPath);
		}

		/// <summary>
		/// Hands the vector library path to the native layer before the format object is created;
		/// the status value stored here is never read.
		/// </summary>
		private static IImGearFormat CreateHPGLFormatInternal(String vectorPath)
		{
			A.LPD.C.E(vectorPath);
			int nRes = A.LPD.TO(A.LPD.A);
			return new A.QQD();
		}
		#endregion
	}
}
