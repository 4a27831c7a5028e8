using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Threading;

namespace Drarivan.Loader.Net
{
	/// <summary>
	/// Class to handle loading of native Worker dll and setting up DllImports to access it.
	/// </summary>
	internal class WorkerLoader
	{
		#region Class variables

		/// <summary>
		/// These statics are shared by every WorkerLoader instance, so the loaded library is
		/// process-wide and not tied to any one object.
		/// </summary>
		static IntPtr m_hWorkerLib = IntPtr.Zero;			// Handle to Native Worker Dll
		static IntPtr m_memoryModule = IntPtr.Zero;			// Handle to Native Worker Dll
		static String m_strWorkerLibNameAndPath =  null;	// Native Worker Dll name and path for extracted dll
		static bool m_bInitialized = false;					// Indicates whether library has been initialized
		/// <summary>
		/// This count is only incremented in the code shown. Only the call that raises it to 1
		/// loads anything; later calls just return the current state.
		/// </summary>
		static int m_iRefCount = 0;							// Number of times this library was (re)initialized

		public string DefaultSSMPath
		{
			get 
			{
				return m_defaultSSMPath;
			}
			set 
			{
				m_defaultSSMPath = value;
			}
		}
		
		#endregion Class variables

		#region Supported Platform Constants

		/// <summary>
		/// Processor architecture constants
		/// </summary>
		internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
		/// <summary>
		/// These values are compared with SYSTEM_INFO.processorArchitecture. Only INTEL and AMD64
		/// are accepted as supported.
		/// </summary>
		internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
		internal const ushort PROCESSOR_ARCHITECTURE_X86_WIN64 = 10;
		internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

		#endregion Supported Platform Constants

		#region Resource name constants
		
		/// <summary>
		/// Size of member of SSM header
		/// </summary>
		private const int _SSMHEAD_SIZEOF_NAME = 12;		

		/// <summary>
		/// Signature for SSM Header ("SSM")
		/// </summary>
		private const UInt32 _SSM_SIGNATURE = 0x004D5353;	

		/// <summary>
		/// This enum is not referenced by the loader code shown. Bitness is decided by IntPtr.Size
		/// when the extraction path is built.
		/// </summary>
		public enum Platform 
		{
			X86 = 0,
			X64 = 1,
			Unknown = 2
		}

		/// <summary>
		/// SSM Decompression Header 
		/// </summary>
		[CLSCompliant(false)]
		private struct _SSMHEAD 
		{					
			/// <summary>
			/// The header fields are read in this order from the resource stream, 4+12+2+2+4+4 = 28
			/// bytes. The struct is never marshalled, so field order here does not define the
			/// layout.
			/// </summary>
			public UInt32 Sig;				// original file signature
			public byte[] Name;						// original file name
			public UInt16 Date;				// original creation date
			public UInt16 Time;				// original creation time
			/// <summary>
			/// This is the exact decompressed length. SSMUnpack fails unless its output fills this
			/// many bytes exactly.
			/// </summary>
			public UInt32 UPSize;				// size after uncompression
			public Int32 WinSize;			// size after encompassing window buffer

			public _SSMHEAD(int iNameSize)
			{
				this.Name = new byte[iNameSize];
				this.Sig = 0;
				this.Date = 0;
				this.Time = 0;
				this.UPSize = 0;
				this.WinSize = 0;
			}
		}
		#endregion Resource name constants

		#region Kernel32 imports
		
		/// <summary>
		/// Load DLL into process's address space
		/// </summary>
		/// <param name="strDllName"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern IntPtr LoadLibrary(string strDllName);

		/// <summary>
		/// Get Long path name from short
		/// </summary>
		/// <param name="strShortPath"></param>
		/// <param name="sbLongPath"></param>
		/// <param name="nBufferLength"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern uint GetLongPathName(string strShortPath, [Out]StringBuilder sbLongPath, uint nBufferLength);

		/// <summary>
		/// Get System Directory path
		/// </summary>
		/// <param name="sbSystemDir"></param>
		/// <param name="nBufferLength"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern uint GetSystemDirectory([Out]StringBuilder sbSystemDir, uint nBufferLength);

		/// <summary>
		/// Get Windows Directory path
		/// </summary>
		/// <param name="sbWindowsDir"></param>
		/// <param name="nBufferLength"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern uint GetWindowsDirectory([Out]StringBuilder sbWindowsDir, uint nBufferLength);

		/// <summary>
		/// Get entry in private ini file
		/// </summary>
		/// <param name="strSectionName"></param>
		/// <param name="strKeyName"></param>
		/// <param name="strDefaulValue"></param>
		/// <param name="sbValue"></param>
		/// <param name="dwValueSize"></param>
		/// <param name="strIniName"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern uint GetPrivateProfileString(string strSectionName, string strKeyName, string strDefaulValue, [Out]StringBuilder sbValue, uint dwValueSize,  string strIniName);

		/// <summary>
		/// Get Module file name
		/// </summary>
		/// <param name="hModule"></param>
		/// <param name="sbModuleFilename"></param>
		/// <param name="dwFilenameSize"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		private static extern uint GetModuleFileName(IntPtr hModule, [Out]StringBuilder sbModuleFilename, uint dwFilenameSize);

		/// <summary>
		/// Get address of exported function
		/// </summary>
		/// <param name="hModule"></param>
		/// <param name="strFuncName"></param>
		/// <returns></returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr hModule, string strFuncName);

		[DllImport ("kernel32.dll")]
			internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

		/// <summary>
		/// The field order and widths must match the native SYSTEM_INFO, because
		/// GetNativeSystemInfo fills the struct by reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEM_INFO
		{
			public ushort processorArchitecture;
			ushort reserved;
			public uint pageSize;
			public IntPtr minimumApplicationAddress;
			public IntPtr maximumApplicationAddress;
			public IntPtr activeProcessorMask;
			public uint numberOfProcessors;
			public uint processorType;
			public uint allocationGranularity;
			public ushort processorLevel;
			public ushort processorRevision;
		}
		#endregion Kernel32 imports

		#region Path Constants

		// MAX_PATH plus room for NULL
		private const uint MAX_PATH_AND_FILENAME = 516;

		private string m_defaultSSMPath;

		#endregion Path constants



		/// <summary>
		/// The statics are cleared only while the count is still zero, so an instance created after
		/// loading does not drop the live handle.
		/// </summary>
		internal WorkerLoader()
		{
			// Reset class members only if exit handler was called
			if (m_iRefCount == 0)
			{
				m_hWorkerLib = IntPtr.Zero;
				m_memoryModule = IntPtr.Zero;
				m_strWorkerLibNameAndPath = null;
				m_bInitialized = false;
			}
		}

		~WorkerLoader()
		{

		}


		/// <summary>
		/// Returns the value of the ref count for the worker class. If the WorkerLoaderInitialize
		/// was never called, the value should be 0. Each call to the initialize methods increments the count.
		/// </summary>
		/// <returns></returns>
		internal int WorkerLoaderRefCount()
		{
			return m_iRefCount;
		}

		internal static bool CheckSupportedPlatform()
		{
			return CheckSupportedPlatform(true);
		}

		/// <summary>
		/// Verifies the OS architecture for supported platforms.
		/// </summary>
		internal static bool CheckSupportedPlatform(bool bThrowException)
		{
			// OS version 5.0 is accepted without asking for the native architecture at all.
			if (Environment.OSVersion.Version.Major == 5 &&
				Environment.OSVersion.Version.Minor == 0)
				return true;

			// GetNativeSystemInfo reports the machine architecture rather than the process view,
			// so a 32-bit process on 64-bit Windows sees AMD64.
			SYSTEM_INFO SysInfo = new SYSTEM_INFO();
			GetNativeSystemInfo(ref SysInfo); 

			// No exception to be thrown, and this is a supported platform for this component
			if ((SysInfo.processorArchitecture == PROCESSOR_ARCHITECTURE_INTEL) || 
				(SysInfo.processorArchitecture == PROCESSOR_ARCHITECTURE_AMD64))
			{
				return true;
			}

			// Throw the exception if desired
			if(bThrowException)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				AssemblyName name = assembly.GetName();			
				string strMessage = "The " + name.Name + " component does not support this environment." + SysInfo.processorArchitecture.ToString();
				throw new PlatformNotSupportedException(strMessage);
			}
			// Not a supported platform, and we didn't throw the exception, so return false
			return false;
		}


		/// <summary>
		/// Extracts the assembly resource to the temp directory and loads it. If a native dll
		/// of the same name and content already exists there, that file is used instead of being overwritten.
		/// </summary>
		/// <param name="strWorkerDllName">Name (no path info) of Native Worker dll</param>
		/// <param name="strResourceName">Assembly resource name from which to extract</param>
		/// <exception cref="">stream not found, stream empty, write error, unsupported platform</exception>
		internal bool WorkerLoaderInitialize(string strWorkerDllName, string strGUID, string strResourceName)
		{	
			Type type = typeof(WorkerLoader);
			// Locking on the Type object serializes both initializers across all instances, so two
			// threads cannot extract and load at the same time.
			lock(type)
			{
				CheckSupportedPlatform();
				// The count is raised before loading is attempted. If loading throws, the count
				// stays at 1 and later calls skip loading and return false.
				if (++m_iRefCount==1)
				{
					// Do not initialize if this is the debug loader
					StringBuilder SystemDir = new StringBuilder(516);
					GetSystemDirectory(SystemDir, MAX_PATH_AND_FILENAME);
					string strTemp = new string(Path.DirectorySeparatorChar, 1);
					if (!(SystemDir.ToString().EndsWith(strTemp)))
						SystemDir.Append(strTemp);
					// When this marker file exists in the system directory, nothing is extracted
					// and the method returns false.
					SystemDir.Append("PicWorkerLoaderDebug.txt");
					if ((!(File.Exists(SystemDir.ToString()))) && (!m_bInitialized))
					{
						LoadWorkerDllFromAssemblyResource(strWorkerDllName, strGUID, strResourceName);
						// The exit handler needs both the file path and the handle, so it can
						// unload the library and then delete the file.
						WorkerCleanUp.Initialize(GetExtractionNameAndPath(), m_hWorkerLib);
						m_bInitialized = true;
					}
				}
			}
			return m_bInitialized;
		}


		/// <summary>
		/// Extracts the assembly resource to a memory module. 
		/// </summary>
		/// <param name="strWorkerDllName">Name (no path info) of Native Worker dll</param>
		/// <param name="strResourceName">Assembly resource name from which to extract</param>
		/// <exception cref="">stream not found, stream empty, unsupported platform</exception>
		internal bool WorkerLoaderInitializeMemory(string strWorkerDllName, string strGUID, string strResourceName)
		{	
			Type type = typeof(WorkerLoader);
			lock(type)
			{
				CheckSupportedPlatform();
				// The same count is shared with the file-based initializer. Whichever initializer
				// runs first is the one that decides how the library is loaded.
				if (++m_iRefCount==1)
				{
					if (!m_bInitialized)
					{
						MemoryLoadWorkerDllFromAssemblyResource(strWorkerDllName, strGUID, strResourceName);
						WorkerCleanUp.Initialize(m_memoryModule);
						m_bInitialized = true;
					}
				}
			}
			return m_bInitialized;
		}


		/// <summary>
		/// Gets the address of the specified function in the native Worker dll.
		/// Should only be called after the WorkerLoaderInitialize(string) function
		/// has completed successfully.
		/// </summary>
		/// <param name="procName">Function name to search for</param>
		/// <returns>Function pointer to native function</returns>
		internal IntPtr WorkerLoaderGetProcAddress(string procName)
		{
			// The in-memory module takes precedence when both are set. If neither is loaded, the
			// result is IntPtr.Zero.
			if (IntPtr.Zero != m_memoryModule)
				return MemoryModule.GetProcAddress(m_memoryModule, procName);

			if (IntPtr.Zero != m_hWorkerLib)
				return GetProcAddress(m_hWorkerLib, procName);

			else 
				return IntPtr.Zero;
		}

		/// <summary>
		/// Determines whether a valid instance of the Worker has been loaded
		/// </summary>
		/// <returns></returns>
		internal bool WorkerLoaded()
		{
			return WorkerCleanUp.WorkerLoaded();
		}

		/// <summary>
		/// Does not unload anything; the library is released by the process exit handler.
		/// </summary>
		/// <returns>Always false</returns>
		internal bool WorkerLoaderTerminate()
		{
			bool bRet = false;
			return bRet;
		}

		internal string GetExtractionNameAndPath()
		{
			return m_strWorkerLibNameAndPath;
		}

		/// <summary>
		/// Reads module file from assembly's resource list. If no resource name is given, it is
		/// built from the last part of the assembly name and the upper-cased worker dll name with
		/// an .ssm extension. The resource is read into a byte array, and decompressed if it
		/// carries an SSM header.
		/// </summary>
		/// <param name="strWorkerDllName"></param>
		/// <param name="strResourceName"></param>
		/// <returns></returns>
		/// <exception cref="">resource not found, stream empty, decompression error</exception>
		private byte[] ReadResourceSSM(string strWorkerDllName, string strResourceName)
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();

			// Derive the resource name from the assembly name
			if (strResourceName == null)
			{
				AssemblyName assemblyFullName = thisAssembly.GetName();
				string strAssemblyAndNameSpaceName = assemblyFullName.Name;
				strResourceName = strAssemblyAndNameSpaceName;
				
				// Only the text after the last dot of the assembly name is kept. For example,
				// "A.B.Net" becomes "Net", giving "Net.WORKER.ssm" for "worker.dll".
				int i = strAssemblyAndNameSpaceName.LastIndexOf(".");
				if (i > -1)
				{
					strResourceName = strAssemblyAndNameSpaceName.Remove(0, i + 1);
				}

				// Manifest resource names are case-sensitive, so the upper-casing must match how
				// the resource was embedded.
				String lowerDll = strWorkerDllName.ToUpper(CultureInfo.CurrentCulture);
				lowerDll = Path.ChangeExtension(lowerDll, ".ssm");
				strResourceName = strResourceName + "." + lowerDll;
			}

			// Access the assembly for the requested resource
			//
			using (Stream strmSourceDLL = thisAssembly.GetManifestResourceStream(strResourceName))
			{
				// Check for valid member well
				//
				if(strmSourceDLL == null)
					throw new WorkerLoaderException ("No resource found by the name of " + strResourceName);
				// How big is it?
				//
				if (0 == strmSourceDLL.Length)
				{
					throw new WorkerLoaderException ("Zero length resource found by the name of " + strResourceName);
				}

				// Create a BinaryReader 
				using(BinaryReader binreader = new BinaryReader(strmSourceDLL))
				{
					
					// init the SSM header
					_SSMHEAD SSMHead = new _SSMHEAD(_SSMHEAD_SIZEOF_NAME);
					bool bCompressed = false;

						// The first four bytes are read unconditionally. A resource shorter than
						// four bytes makes ReadUInt32 throw.
						SSMHead.Sig				= binreader.ReadUInt32();

					// peek the first 4 header bytes to see if it's a compressed ssm file
					if(_SSM_SIGNATURE == SSMHead.Sig)
					{
						// well, perhaps an ssm file, read the rest of the header
						bCompressed = true;
						SSMHead.Name			= binreader.ReadBytes(_SSMHEAD_SIZEOF_NAME);
						SSMHead.Date			= binreader.ReadUInt16();
						SSMHead.Time			= binreader.ReadUInt16();
						SSMHead.UPSize			= binreader.ReadUInt32();
						SSMHead.WinSize			= binreader.ReadInt32();
					}
					else
					{
						// reset the stream
						strmSourceDLL.Seek(0, SeekOrigin.Begin);
					}

					// The buffer has the full stream length even after the 28-byte header. For
					// compressed data, the read ends at end of stream and the tail stays zero.
					byte [] pbyBufferSSM = new byte[strmSourceDLL.Length];
					int iRemain = (int)strmSourceDLL.Length;
					int iThisRead = 0;
					int iTotalSoFar = 0;
					while(iRemain > 0)
					{
						iThisRead = strmSourceDLL.Read(pbyBufferSSM, iTotalSoFar, iRemain);
						// A zero-byte read means end of stream. Stopping here prevents an endless
						// loop when fewer bytes remain than the stream length suggests.
						if(iThisRead==0) 
							break;
						iTotalSoFar += iThisRead;
						iRemain -= iThisRead;
					}
					
					if (!bCompressed)
					{
						// do not bother to decompress
						return pbyBufferSSM;
					}

					// decompress the buffer
					byte[] pbyBufferDll = new byte[SSMHead.UPSize];
					if(!SSMUnpack(pbyBufferSSM, pbyBufferDll))
					{
						throw new WorkerLoaderException ("Error occurred decompressing resource: " + 
							strResourceName);
					}

					return pbyBufferDll;
				}
			}
		}

		private string GetWorkerDllTempPath(string 	strWorkerDLLName, string strGuid)
		{
			string strTempPath = "";
			// The lookup order is: the DefaultSSMPath property, then tempdir from an ini file next
			// to the executable, then the system temp folder, then the Windows folder.
			if(DefaultSSMPath!=null && DefaultSSMPath.Length>0)
			{
				strTempPath = DefaultSSMPath;
			}

			if(strTempPath.Length == 0)
			{
				// check to see if it's in the ini file
				try
				{
					StringBuilder sbCurExe = new StringBuilder(516);
					if(GetModuleFileName(IntPtr.Zero, sbCurExe, MAX_PATH_AND_FILENAME) > 0)
					{
						int iIndexSlash = sbCurExe.ToString().LastIndexOf(Path.DirectorySeparatorChar);
						if(iIndexSlash > 0)
						{
							int iExeLen = sbCurExe.Length;
							// The file name is cut off at the last separator, leaving the
							// executable's directory without a trailing slash.
							sbCurExe.Remove(iIndexSlash, iExeLen - iIndexSlash);
							// append our seed filename
							sbCurExe.Append("\\pegasusworkerloader.ini");

							StringBuilder sbValue = new StringBuilder(516);
							if(GetPrivateProfileString("pegasusworkerloader", "tempdir", "",
								sbValue, MAX_PATH_AND_FILENAME, sbCurExe.ToString()) > 0)
							{
								if(sbValue.Length > 0)
								{
									// A trailing separator is removed so the ini value has the
									// same form as the other sources before Path.Combine is
									// applied.
									if (sbValue[sbValue.Length - 1] == Path.DirectorySeparatorChar)
									{
										sbValue.Remove(sbValue.Length - 1, 1);
									}
	
									strTempPath = sbValue.ToString();
								}
							}
						}
					}
				}
				catch
				{
					// don't fail, continue on and use explicit tempdir
				}
			}

			if(0 == strTempPath.Length)
			{
				bool bNotWin9x = false;
				// Try to get the temp path, if that fails, use the Windows folder
				try
				{
					// NT version 5 or higher counts as "not Win9x". Older or non-NT systems use
					// CommonApplicationData instead of the temp path.
					bNotWin9x = ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major > 4));

					if (bNotWin9x)
						strTempPath = Path.GetTempPath();

					else
						strTempPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				}
				catch
				{
				}

				if (0 == strTempPath.Length)
				{
					StringBuilder sbWindowsDir = new StringBuilder(516);
					GetWindowsDirectory(sbWindowsDir, MAX_PATH_AND_FILENAME);
					strTempPath = sbWindowsDir.ToString();
				}

				// Support 8.3 path names
				if (bNotWin9x)
				{
					StringBuilder sbLongPath = new StringBuilder(516);
					// Short 8.3 segments in the temp path are expanded, so the same folder always
					// yields the same path string.
					GetLongPathName(strTempPath, sbLongPath, MAX_PATH_AND_FILENAME);
					strTempPath = sbLongPath.ToString();	
				}
				// The vendor folder and GUID subfolders apply only to the fallback path. A
				// configured or ini path is used as it is given.
				strTempPath = Path.Combine(strTempPath, "Drarivan");
				strTempPath = Path.Combine(strTempPath, strGuid);
			}

			// 64-bit processes get an "x64" subfolder, so 32-bit and 64-bit copies of the same DLL
			// name never overwrite each other.
			if (IntPtr.Size == 8) {
				strTempPath = Path.Combine(strTempPath, "x64");
			}

			// Concat the temp path with the extraction name
			return Path.Combine (strTempPath, strWorkerDLLName);
		}

		/// <summary>
		/// Writes worker dll resource to the extraction dll path.
		/// </summary>
		/// <param name="strWorkerDLLPath"></param>
		/// <param name="abResource"></param>
		private bool WriteWorkerLibFile(string strWorkerDLLPath, byte[] abResource)
		{
			string path = Path.GetDirectoryName(strWorkerDLLPath);

			try
			{
				if (!Directory.Exists (path))
				{
					Directory.CreateDirectory (path);
					// This returns false even after creating the directory. The caller sleeps and
					// retries, and the next pass writes the file.
					return false;
				}
			}
			catch (IOException)
			{
				return false;
			}


			// See if we already have a worker dll, if so, just use it.
			if(File.Exists(strWorkerDLLPath))
			{
				return true;
			}

			// write the new file
			try
			{
				// CreateNew fails if another process creates the file first. The IOException
				// becomes false and the caller retries.
				using (FileStream fs = File.Open(strWorkerDLLPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
				{
					using (BinaryWriter binFile = new BinaryWriter(fs))
					{
						binFile.Write(abResource);
					}
				}

				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// uses File I/O to load DLL
		/// </summary>
		/// <param name="strWorkerDllName"></param>
		/// <param name="strResourceName"></param>
		private void LoadWorkerDllFromAssemblyResource(string strWorkerDllName, string strGuid, string strResourceName)
		{
			// pbyBufferSSM is empty, we need the data from the resource (maybe it's an SSM)
			byte[] pbyBufferDll = ReadResourceSSM(strWorkerDllName, strResourceName);

			// Get the temp path for the worker dll
			m_strWorkerLibNameAndPath = GetWorkerDllTempPath(strWorkerDllName, strGuid);

			// Try to load the worker dll, initialize the worker, and setup worker pointers
			int delay = 100;

			// The loop makes at most 100 attempts with a 100 ms pause each, roughly ten seconds in
			// total, before the load is treated as failed.
			for (int wait = 0; wait < 100; wait++)
			{
				if (!WriteWorkerLibFile(m_strWorkerLibNameAndPath, pbyBufferDll))
				{
					Thread.Sleep(delay);
					continue;
				}
					

				// Keep the worker dll open against changes while it is compared and loaded
				FileStream fsWorker;
				try
				{
					// FileShare.Read lets other loaders open the file but blocks writers, so the
					// bytes cannot change between the comparison and LoadLibrary.
					fsWorker = new FileStream(m_strWorkerLibNameAndPath, FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (IOException)
				{
					Thread.Sleep(delay);
					continue;
				}
				catch (UnauthorizedAccessException)
				{
					Thread.Sleep(delay);
					continue;
				}

				bool bMatches;
				using (fsWorker)
				{
					// The library is loaded only after the on-disk bytes equal the resource, so a
					// stale or partly written file from another process is never loaded.
					bMatches = FileContentEquals(fsWorker, pbyBufferDll);
					if (bMatches)
						m_hWorkerLib = LoadLibrary(m_strWorkerLibNameAndPath);
				}

				// Delete the worker dll if it does not match the resource
				if (!bMatches)
				{
					// The delete may fail while another process holds the file. The loop simply
					// tries again on the next pass.
					try	{ File.Delete(m_strWorkerLibNameAndPath); }
					catch (IOException) { }
					catch (UnauthorizedAccessException) { }
					Thread.Sleep(delay);
					continue;
				}

				if(m_hWorkerLib != IntPtr.Zero)
					break;
							
				Thread.Sleep(delay);
			}

			if (m_hWorkerLib == IntPtr.Zero)
				throw new WorkerLoaderException ("Failed to load worker dll: " + m_strWorkerLibNameAndPath);
		}

		/// <summary>
		/// Compares the content of an open file with the expected bytes.
		/// </summary>
		private static bool FileContentEquals(FileStream fs, byte[] abExpected)
		{
			// A length mismatch rejects the file early, including the case of a truncated file
			// left by a concurrent writer.
			if (fs.Length != abExpected.Length)
				return false;
			byte[] abBuffer = new byte[4096];
			int iOffset = 0;
			int iRead;
			while ((iRead = fs.Read(abBuffer, 0, abBuffer.Length)) > 0)
			{
				for (int n = 0; n < iRead; n++)
				{
					if (iOffset + n >= abExpected.Length || abBuffer[n] != abExpected[iOffset + n])
						return false;
				}
				iOffset += iRead;
			}
			// This catches a file that grows between the length check and the read.
			return iOffset == abExpected.Length;
		}

		/// <summary>
		/// uses byte buffer (no file i/o) to load DLL into our memloader
		/// </summary>
		/// <param name="strWorkerDllName"></param>
		/// <param name="strResourceName"></param>
		private void MemoryLoadWorkerDllFromAssemblyResource(string strWorkerDllName, string strGUID, string strResourceName)
		{
			// pbyBufferSSM is empty, we need the data from the resource (maybe it's an SSM)
			byte[] pbyBufferDll = ReadResourceSSM(strWorkerDllName, strResourceName);


			// Load the dll from the memory buffer
			m_memoryModule = MemoryModule.LoadLibrary(pbyBufferDll);
		}

		/// <summary>
		/// Unpacks a memory ssm file using the lz77 compression/ decompression scheme.
		/// </summary>
		/// <param name="InBuffer"></param>
		/// <param name="OutBuffer"></param>
		/// <returns></returns>
		private bool SSMUnpack(byte[] InBuffer, byte[] OutBuffer)
		{
			// Each control byte selects one of four forms: below 0xC0 a single table-mapped byte,
			// 0xF0 to 0xFE a literal run, 0xFF followed by 0xFF the end of data, and anything else
			// a dictionary back-reference.
			uint code;
			uint length;
			uint dictOffset;
			int i = 0, j, k;
			byte freq;

			for(k=0;;)
			{
				// No bounds are checked inside the loop. A malformed stream ends with an
				// IndexOutOfRangeException rather than a false return.
				freq = InBuffer[i++];

				if (freq < 0xC0) 
				{
					OutBuffer[k++] = SSMInverseFreq[freq];
					continue;
				}

				// this means we're writing the next (freq & 15) + 1 bytes out as is
				if (freq >= 0xF0) 
				{
					// end of data
					if (freq == 0xFF) 
					{
						if (InBuffer[i++]==0xFF)
							break;
						// error!, next byte should have been 0xFF if it stops here
						return false;
					}
					else 
					{
						// The low nibble plus one is the run length. For example, 0xF2 copies the
						// next 3 input bytes.
						freq &= 0x0F;
						do 
						{
							OutBuffer[k++] = InBuffer[i++];
							if (freq == 0)
								break;
							freq--;
						} while (true);

						continue;
					}
				}

				// store 2 freq bytes into a short
				code = (uint)((freq << 8) + InBuffer[i++]);

				// split according to bit 13:
				// clear, take 3 bits of length plus 3, and the remaining 10 bits as the dictionary offset
				// set, take 6 bits of length plus 4, and the remaining 6 bits plus the next byte as the dictionary offset
				if ((code & 0x2000) == 0) 
				{
					length = ((code >> 10) & 7) + 3;
					dictOffset = code & (0x400 - 1);
				}
				else 
				{
					length = ((code >> 6) & 0x3F) + 4;
					dictOffset = ((code & 0x3F) << 8) + InBuffer[i++];
				}

				// j now holds the offset into the output dictionary from which we need
				// to copy bytes
				j = k - ((int)dictOffset + 1);

				// copy length bytes from the out dictionary at the offset we came up with to the outbuffer
				while (length-- > 0)
				{
					OutBuffer[k++] = OutBuffer[j++];
				}
			}

			// we should not have read past the end of the inBuffer
			if (i > InBuffer.Length)
				return false;

			// if we didn't retrieve what our header said, somethings wrong
			if (OutBuffer.Length != k)
				{
				return false;}

			return true;
		}

		// Lookup table to invert SSM frequency encoding
		private static byte[] SSMInverseFreq = new byte[256]
		{ 0,   255, 139, 1  , 69,  3  , 128, 232, 2,   102, 137, 8,   38,  4,   103, 5
		, 131, 119, 16,  80,  195, 205, 10,  118, 15,  203, 6,   144, 12,  192, 11,  235
		, 133, 183, 233, 161, 85,  71,  199, 20,  117, 240, 116, 70,  9,   32,  24,  136
		, 7,   76,  86,  236, 138, 141, 196, 193, 28,  94,  49,  224, 14,  184, 248, 59
		, 64,  63,  254, 208, 194, 114, 125, 129, 68,  82,  106, 182, 36,  228, 87,  216
		, 31,  13,  93,  30,  142, 95,  22,  252, 52,  229, 17,  160, 210, 48,  250, 51
		, 18,  200, 140, 101, 148, 43,  198, 126, 83,  220, 50,  53,  26,  100, 21,  25
		, 124, 56,  78,  244, 176, 81,  211, 115, 91,  163, 41,  40,  77,  61,  130, 88
		, 246, 201, 202, 54,  44,  57,  120, 247, 226, 132, 209, 112, 90,  19,  104, 212
		, 251, 154, 108, 243, 189, 33,  204, 180, 105, 62,  46,  96,  66,  60,  152, 110
		, 29,  84,  179, 164, 219, 37,  178, 165, 111, 45,  225, 97,  73,  149, 92,  89
		, 109, 234, 242, 23,  214, 188, 74,  168, 218, 239, 58,  55,  253, 34,  134, 42
		, 65,  99,  123, 156, 238, 249, 72,  127, 146, 67,  227, 107, 122, 185, 186, 98
		, 230, 121, 79,  241, 217, 47,  222, 167, 191, 75,  245, 206, 113, 215, 237, 150
		, 174, 172, 162, 157, 207, 197, 27,  175, 170, 190, 177, 135, 181, 187, 223, 166
		, 153, 145, 39,  231, 221, 158, 35,  169, 147, 173, 143, 213, 155, 159, 171, 151 };
	}

/// <summary>
/// Private helper class to provide process exit handling, and worker dll unloading.
/// </summary>
internal class WorkerCleanUp 
{
		public static string strFilePath; // absolute path to our temp native dll that we loaded
		private delegate bool WorkerCanDestroyDelegate();

		public static IntPtr hWorkerLib = IntPtr.Zero;
		public static IntPtr memoryModule = IntPtr.Zero;
		/// <summary>
		/// One delegate is shared for both events, which avoids allocating a new one on each
		/// attach.
		/// </summary>
		private static EventHandler eventH = new EventHandler(ProcessExitHandler);
		private static bool hasAttachedExitHandler = false;

		/// <summary>
		/// Frees a loaded native library from the process.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)]
		static extern bool FreeLibrary(IntPtr hModule);


		/// <summary>
		/// Exported function in the native worker that indicates whether the worker
		/// library may be unloaded.
		/// </summary>
		[DllImport("Drarivan.BarcodeXpress12.WorkerExports.ssm")]
		internal static extern Boolean WorkerCanDestroy();
		

		public static bool WorkerLoaded()
		{
			return hWorkerLib != IntPtr.Zero;
		}

		public static void ProcessExitHandler(object sender, EventArgs e)
		{
			// Pending finalizers run first, so managed wrappers can release worker resources
			// before WorkerCanDestroy is asked.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();

			// If the worker library is loaded, unload it
			if (IntPtr.Zero != hWorkerLib)
			{
				bool canFree = false;

				// Can we Free?
				canFree = WorkerCanDestroy();

				if (canFree)
				{
					// Decrement the refcount
					bool bGoON = false;
					// FreeLibrary is called until it fails, which drops every load count this
					// process holds, not just the one taken here.
					do 
					{
						bGoON = FreeLibrary(hWorkerLib);

					} while(bGoON);

					// This ensures that the library is fully unloaded
					hWorkerLib = IntPtr.Zero;
				}
			}

			// Deletes worker dll path, but only if the library has been unloaded
			try 
			{
				if (strFilePath != null) 
				{
					// The file is deleted only after the library is unloaded, because a loaded DLL
					// file cannot be deleted.
					if (hWorkerLib == IntPtr.Zero && strFilePath.Length > 0) 
					{
						File.Delete (strFilePath);
					}
				}
			}
			catch (IOException) 
			{
				// Don't evrolia if we can't delete
			}
			catch(UnauthorizedAccessException)
			{
				// Don't evrolia if we can't delete
			}

			// can we destroy the memory module?
			bool canFreeMemory = false;

			IntPtr CanDestoryProc = MemoryModule.GetProcAddress(memoryModule, "WorkerCanDestroy");
			if (IntPtr.Zero != CanDestoryProc)
			{
				WorkerCanDestroyDelegate d = (WorkerCanDestroyDelegate)Marshal.GetDelegateForFunctionPointer(CanDestoryProc, typeof(WorkerCanDestroyDelegate));
				canFreeMemory = d();
			}
			if (canFreeMemory)
			{
				// Decrement the refcount
				bool bGoON = false;
				do 
				{
					bGoON = MemoryModule.FreeLibrary(memoryModule);

				} while(bGoON);

				// This ensures that the library is fully unloaded
				memoryModule = IntPtr.Zero;
			}
		}

		

		/// <summary>
		/// Initializes the Worker dll file path and library handle members, so the
		/// ProcessExitHandler can clean up library.
		/// </summary>
		/// <param name="FilePath"></param>
		/// <param name="WorkerLib"></param>
		public static void Initialize(string FilePath, IntPtr WorkerLib)
		{
			// The previous path and handle are replaced. Only the most recent library is cleaned
			// up at exit.
			strFilePath = FilePath;
			hWorkerLib = WorkerLib;

			AttachProcessExitHandler();
		}


		/// <summary>
		/// Initializes the memory module handle member, so the
		/// ProcessExitHandler can clean up library.
		/// </summary>
		/// <param name="memModule"></param>
		public static void Initialize(IntPtr memModule)
		{
			memoryModule = memModule;

			AttachProcessExitHandler();
		}

		private static void AttachProcessExitHandler()
		{
			// Only attach handlers once
			//
			if (hasAttachedExitHandler)
				return;

			hasAttachedExitHandler = true;

			// Register the process exit handler and domain unload handler
			// Some appdomains dont have exit handlers etc.. ie ones inside SQL server
			// So - just wrap it in a try catch - just incase
			//
			try {
				// Both events are hooked because a hosted domain may unload without the process
				// exiting, and a plain process may exit without unloading its domain.
				if (AppDomain.CurrentDomain != null) {
					AppDomain.CurrentDomain.DomainUnload += new EventHandler(ProcessExitHandler);
					AppDomain.CurrentDomain.ProcessExit += new EventHandler(ProcessExitHandler);
				}
			}
			catch { }
		}

		// Class does nothing else
		public WorkerCleanUp()
		{}
}
}
