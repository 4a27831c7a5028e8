/*
 * Finds license text by probing up to four candidate paths in a fixed order and returning what the
 * injected accessor's B member gives for the first path its A member accepts. ReadLicense builds
 * one file name from the partner, product and version strings. It joins that name onto an optional
 * override directory, then a current directory, a base directory and a common directory. Both
 * directory lookups use strings fixed in the constructor and tolerate SecurityException. When no
 * candidate is accepted, an ImGearException with NOT_LICENSED is thrown.
 */
using ImageGear.Core;

namespace HistoryActions
{
	internal class LicenseFileLocator : Palettes.ITextTransformer
	{
		private const string PathSeparator = "/";

		
		[System.Runtime.CompilerServices.SpecialName]
		private global::App.ByteConversion.x FileSystem()
		{
			
			return fileSystem;
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		private void FileSystem(global::App.ByteConversion.x value)
		{
			
			fileSystem = value;
		}

		
		/// <summary>
		/// String passed to the accessor's a member to find the override directory; set once in the
		/// constructor and never changed.
		/// </summary>
		private readonly string overrideDirectoryKey;

		/// <summary>
		/// String passed to the accessor's a member to find the base directory; set once in the
		/// constructor.
		/// </summary>
		private readonly string baseDirectoryKey;

		private global::App.ByteConversion.x fileSystem;

		public LicenseFileLocator(global::App.ByteConversion.x access)
		{
			overrideDirectoryKey = Resources.ResourceStrings.rp();
			baseDirectoryKey = Resources.ResourceStrings.rQ();
			
			FileSystem(access);
		}

		public string ReadLicense(string partnerName, string productName, string productVersion, string serviceVersion)
		{
			string currentDirectory = Resources.ResourceStrings.m();
			// The base directory is whatever GetBaseDirectory yields, including its fallback
			// string, with three more segments joined on through Combine.
			string baseDirectory = Combine(GetBaseDirectory(), Resources.ResourceStrings.rq(), Resources.ResourceStrings.rR(), Resources.ResourceStrings.rr());
			string commonDirectory = Combine(Resources.ResourceStrings.pS(), Resources.ResourceStrings.rS(), Resources.ResourceStrings.rR(), Resources.ResourceStrings.rr());
			string overrideDirectory = GetOverrideDirectory();
			string fileName = BuildFileName(partnerName, productName, productVersion, serviceVersion);
			
			string currentPath = Combine(currentDirectory, fileName);
			string basePath = Combine(baseDirectory, fileName);
			string commonPath = Combine(commonDirectory, fileName);
			string candidate;
			
			// A null or empty lookup result, including the null returned after a
			// SecurityException, leaves the override candidate null, so the first probe below is
			// skipped.
			if (string.IsNullOrEmpty(overrideDirectory))
			{
				candidate = null;
			}
			else
			{
				
				candidate = Combine(overrideDirectory, fileName);
			}

			string overridePath = candidate;
			
			// Probe order sets precedence: override, current, base, then common. The first
			// accepted path returns at once, and later paths are never checked.
			if (!string.IsNullOrEmpty(overridePath) && FileSystem().A(overridePath))
			{
				
				return FileSystem().B(overridePath);
			}

			if (FileSystem().A(currentPath))
			{
				
				return FileSystem().B(currentPath);
			}

			
			if (FileSystem().A(basePath))
			{
				
				return FileSystem().B(basePath);
			}

			
			if (FileSystem().A(commonPath))
			{
				return FileSystem().B(commonPath);
			}

			// Reached only when none of the three or four candidates passes the A check.
			throw new ImGearException(ImGearErrorCodes.NOT_LICENSED, Resources.ResourceStrings.rs());
		}

		/// <summary>
		/// The name is prefix, partner, separator m(), product, separator M(), product version,
		/// M(), service version, then suffix. For example, partner P, product Q and versions 1 and
		/// 2 give prefix+P+m()+Q+M()+1+M()+2+suffix; no argument is validated.
		/// </summary>
		private string BuildFileName(string partnerName, string productName, string productVersion, string serviceVersion)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(Resources.ResourceStrings.rT());
			stringBuilder.Append(partnerName);
			stringBuilder.Append(Resources.ResourceStrings.m());
			stringBuilder.Append(productName);
			stringBuilder.Append(Resources.ResourceStrings.M());
			stringBuilder.Append(productVersion);
			stringBuilder.Append(Resources.ResourceStrings.M());
			stringBuilder.Append(serviceVersion);
			stringBuilder.Append(Resources.ResourceStrings.rt());
			
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A SecurityException from the lookup becomes null, which ReadLicense treats as having no
		/// override directory.
		/// </summary>
		private string GetOverrideDirectory()
		{
			string result;
			try
			{
				result = FileSystem().a(overrideDirectoryKey);
			}
			catch (System.Security.SecurityException)
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// All path joining goes through the accessor's A overload that takes a string array.
		/// </summary>
		private string Combine(params string[] paths)
		{
			
			return FileSystem().A(paths);
		}

		/// <summary>
		/// If the lookup throws SecurityException, a fixed resource string is used as the base
		/// directory.
		/// </summary>
		private string GetBaseDirectory()
		{
			try
			{
				return FileSystem().a(baseDirectoryKey);
			}
			catch (System.Security.SecurityException)
			{
				return Resources.ResourceStrings.rU();
			}
		}
	}
}
