/*
 * Loads a named native library, optionally from a given folder, and keeps its module handle until
 * finalization frees it. Load temporarily switches the current directory, and on Vista and later
 * the DLL directory, to that folder, checks the file's version, then loads it; both switches are
 * undone even if this throws. On Unix nothing is loaded and Handle stays zero.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;

using ImageGear.Core;

namespace A
{
	internal class TBB
	{
		// the hidden message the library loader fails with (its words are not in the repository: a stable token stands in)
		internal static readonly string A = "TBB.A";

		public TBB( string pLibraryName, string pVersion )
		{
			mHandle = IntPtr.Zero;			
			mLibraryName = pLibraryName;
			mVersion = pVersion;
		}

		public string LibraryFullName
		{
			get 
			{ 
				return mLibraryFullName;
			}
			internal set
			{
				mLibraryFullName = value;
			}
		}

		public void Load()
		{
			Load("");
		}

		public void Load( string pDirectory )
		{
			// A second call does nothing once a handle is held.
			if (IntPtr.Zero != mHandle) 
				return;
			// Off Windows, Mono's DllImport finds the native library next to the assembly itself.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				return;

			string wPath = Environment.CurrentDirectory;
			if(pDirectory != "")
			{
				Environment.CurrentDirectory = pDirectory;
				if(Environment.OSVersion.Version.Major >= 6) // windows overwrites the value on vista. On XP - Do nothing.
					Kernel32Imports.SetDllDirectory(pDirectory);
			}
			
			try
			{
			CheckVersion();
			// The full path in the possibly switched current directory is tried first; the bare
			// name then falls back to the system DLL search order.
			mHandle = Kernel32Imports.LoadLibrary( Path.Combine( Environment.CurrentDirectory, mLibraryName ) );
			if (IntPtr.Zero == mHandle)
				mHandle = Kernel32Imports.LoadLibrary(mLibraryName);
			}
			finally
			{
			if(pDirectory != "")
			{
				Environment.CurrentDirectory = wPath;
				if(Environment.OSVersion.Version.Major >= 6)
					Kernel32Imports.SetDllDirectory(null);
			}
			}
			

			if (IntPtr.Zero == mHandle) 
				ImGearException.ThrowError( ImGearErrorCodes.CANT_LOAD_LIBRARY, "Can't load " + mLibraryName + ". Maybe this library is missing in Redistinstall directory.");
		}
			
		/// <summary>The folder the vector formats (028) name for the library before its engine is started.</summary>
		internal void E(string pDirectory)
		{
			Directory = pDirectory;
		}

		internal string Directory { get; private set; }

		public IntPtr Handle
		{
			get 
			{
				return mHandle;
			}
		}

		private void CheckVersion()
		{
			// A null required version skips the check and leaves LibraryFullName empty.
			if (null == mVersion) 
				return;
			
			StringBuilder wPath = new StringBuilder(256);				
			if (0 == Kernel32Imports.SearchPath( null, mLibraryName, null, 256, wPath, null ))
				ImGearException.ThrowError( ImGearErrorCodes.CANT_LOAD_LIBRARY, "Can't load " + mLibraryName);				

			FileVersionInfo wFileInfo = FileVersionInfo.GetVersionInfo(wPath.ToString() );
			
			Version wFileVersion = new Version(wFileInfo.FileVersion);
			Version wCheckVersion = new Version(mVersion);

			bool wCheck2To3 = (wFileInfo.InternalName.Contains("VC90") && wFileVersion.Major == wCheckVersion.Major && wFileVersion.Minor == wCheckVersion.Minor && wFileVersion.Build == wCheckVersion.Build && wFileVersion.Revision == 0);
			
			// A different major always fails, as does an older version unless the VC90 case holds.
			if (wFileVersion.Major != wCheckVersion.Major || (wFileVersion < wCheckVersion && !wCheck2To3) )
				ImGearException.ThrowError( ImGearErrorCodes.CANT_LOAD_LIBRARY, "Version of file "+mLibraryName+" is " + wFileVersion.ToString() + "; Version " + wCheckVersion + " of " + mLibraryName + " is required."); 

			LibraryFullName = wPath.ToString();
		}	

		~TBB()
		{
			// Only a handle this instance loaded is freed.
			if (IntPtr.Zero != mHandle) 
				Kernel32Imports.FreeLibrary( mHandle);
		}

		private IntPtr mHandle = IntPtr.Zero;
		private string mLibraryName, mVersion;
		private string mLibraryFullName = "";
	}
}
