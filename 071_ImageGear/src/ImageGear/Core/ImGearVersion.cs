/*
 * Reports version and product information about the executing assembly through static properties.
 * Major, Minor, Build and Revision each read AssemblyVersion again, which takes the version from
 * the assembly name on every access. VersionString joins the four parts with a separator string
 * and formats Revision with a format string from resources. ProductName adds a suffix in 64-bit
 * processes. RequireX64Process throws INTERNAL_FAILURE in a 32-bit process.
 */
using System.Diagnostics;
using System.Reflection;

namespace ImageGear.Core
{
	/// <include file='ImGearOnline.xml' path='doc/members/member[@name="T_ImageGear_Core_ImGearVersion"]/*' />
	public sealed class ImGearVersion
	{
		/// <summary>
		/// All useful members are static; the internal constructor stops other assemblies from
		/// creating instances.
		/// </summary>
		internal ImGearVersion()
		{
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_AssemblyVersionInfo"]/*' />
		public static FileVersionInfo AssemblyVersionInfo
		{
			get
			{
				// Reads the version resource of the assembly file on disk, which is separate from
				// the assembly name's version used by AssemblyVersion.
				return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_AssemblyVersion"]/*' />
		public static System.Version AssemblyVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_Major"]/*' />
		public static int Major
		{
			get
			{
				return AssemblyVersion.Major;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_Minor"]/*' />
		public static int Minor
		{
			get
			{
				return AssemblyVersion.Minor;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_Build"]/*' />
		public static int Build
		{
			get
			{
				return AssemblyVersion.Build;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_Revision"]/*' />
		public static int Revision
		{
			get
			{
				return AssemblyVersion.Revision;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_ProductName"]/*' />
		public static string ProductName
		{
			get
			{
				// The result is cast without a null check; if the assembly has no product
				// attribute, reading Product throws NullReferenceException.
				System.Reflection.AssemblyProductAttribute assemblyProductAttribute = (System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute));
				string text = assemblyProductAttribute.Product;
				// A pointer size of 8 bytes means the process runs as 64-bit, whatever the
				// operating system is.
				if (System.IntPtr.Size == 8)
				{
					text += Resources.ResourceStrings.pT();
				}
				return text;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_Copyright"]/*' />
		public static string Copyright
		{
			get
			{
				return ((System.Reflection.AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyCopyrightAttribute))).Copyright;
			}
		}

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="P_ImageGear_Core_ImGearVersion_VersionString"]/*' />
		public static string VersionString
		{
			get
			{
				return Major.ToString() + Resources.ResourceStrings.m() + Minor.ToString() + Resources.ResourceStrings.m() + Build.ToString() + Resources.ResourceStrings.m() + Revision.ToString(Resources.ResourceStrings.pt());
			}
		}

		internal static void RequireX64Process()
		{
			// This tests the process bitness, not the operating system's, so a 32-bit process on a
			// 64-bit OS still throws.
			if (!System.Environment.Is64BitProcess)
			{
				throw new ImGearException(ImGearErrorCodes.INTERNAL_FAILURE, Resources.ResourceStrings.pU());
			}
		}
	}
}
