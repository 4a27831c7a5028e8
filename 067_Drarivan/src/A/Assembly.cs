namespace A
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Drarivan.Loader.Net;

    /// <summary>
    /// Accepts a string argument and keeps nothing from it, so applying the attribute has no effect
    /// at run time.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    /// <summary>
    /// Extracts the packed worker image from a manifest resource, writes it to disk once per
    /// process and loads it with LoadLibrary. All state is static, so every instance shares one
    /// extracted file and one module handle.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Keeping historical compatability")]
    internal class WorkerLoader
    {
        /// <summary>
        /// The value of the wProcessorArchitecture field of the SYSTEM_INFO structure for Intel processors.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;

        /// <summary>
        /// The value of the wProcessorArchitecture field of the SYSTEM_INFO structure for AMD 64 processors.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;

        /// <summary>
        /// The value of the wProcessorArchitecture field of the SYSTEM_INFO structure for Itanium processors.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 10;

        /// <summary>
        /// The value of the wProcessorArchitecture field of the SYSTEM_INFO structure for unknown processors.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

        /// <summary>
        /// The length of the information in the bitmap header.
        /// </summary>
        private const int BitmapHeaderLength = 12;

        /// <summary>
        /// The value of the signature in the bitmap header of the resource embedded in this assembly.
        /// </summary>
        private const uint BitmapHeaderSig = 0x4D5353u;

        /// <summary>
        /// The maximum length for a <c>LongPath</c> supported by the operating system.
        /// </summary>
        private const uint MAX_LONG_PATH = 516u;

        /// <summary>
        /// The full path of the extracted worker image.
        /// </summary>
        private static string assemblyDrvPath;

        /// <summary>
        /// Imports the GetNativeSystemInfo function as member of this class.
        /// </summary>
        /// <param name="shortSysInfo">The buffer that receives the system's information.</param>
        [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
        internal extern static void GetNativeSystemInfo(
            ref SysInfoEx shortSysInfo);

        /// <summary>
        /// Imports the LoadLibrary function as member of this class.
        /// </summary>
        /// <param name="filename">The name of the module to load.</param>
        /// <returns>A handle to the loaded module to be passed to the GetProcAddress or FreeLibrary function. If the function fails, the return value is NULL. To get extended error information, call the GetLastError function.</returns>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibrary(string filename);

        /// <summary>
        /// Imports the GetLongPathName function as member of this class.
        /// </summary>
        /// <param name="shortPath">A pointer to a null-terminated path to be converted.</param>
        /// <param name="longPath">A pointer to the buffer to receive the long path.</param>
        /// <param name="bufferLen">The size of the buffer pointed to by longPath, in characters.</param>
        /// <returns>If the function succeeds, the return value is the length, in characters, of the string copied to longPath, not including the terminating null character. If longPath is not large enough to hold the converted path, the return value is the buffer size required to hold the converted path. If the function fails, the return value is zero. To get extended error information, call GetLastError.</returns>
        [DllImport("kernel32.dll", EntryPoint = "GetLongPathName")]
        static extern uint GetLongPathName(
            string shortPath,
         [Out]
            StringBuilder longPath, uint bufferLen);

        /// <summary>
        /// Imports the GetWindowsDirectory function as member of this class.
        /// </summary>
        /// <param name="windowsDirectory">A pointer to a buffer that receives the path. This path does not end with a backslash unless the Windows directory is the root directory. For example, if the Windows directory is named WINDOWS on drive C, the path of the Windows directory retrieved by this function is C:\WINDOWS. If the system was installed into the root directory of drive C, the path retrieved is C:\.</param>
        /// <param name="bufferLen">The maximum size of the buffer pointed to by windowsDirectory, in characters.</param>
        /// <returns>If the function succeeds, the return value is the length, in characters (not including the terminating null character), of the string copied to the buffer. The string returned will not have a final backslash unless the Windows directory is the root directory. For example, if the Windows directory is named WINDOWS on drive C, the path of the Windows directory retrieved by this function is C:\WINDOWS. If the system was installed into the root directory of drive C, the path retrieved is C:\. If the function fails, the return value is zero. To get extended error information, call GetLastError.</returns>
        [DllImport("kernel32.dll", EntryPoint = "GetWindowsDirectory")]
        static extern uint GetWindowsDirectory([Out]  StringBuilder windowsDirectory, uint bufferLen);

        /// <summary>
        /// Imports the GetPrivateProfileString function as member of this class.
        /// </summary>
        /// <param name="section" >The section containing the key name. If this parameter is NULL, the GetPrivateProfileString function copies all section names in the file to the supplied buffer.</param>
        /// <param name="entry">The key name whose associated string is to be retrieved. If this parameter is NULL, the function retrieves all key names in the specified section of the initialization file.</param>
        /// <param name="defaultValue">A default string. If the lpKeyName key cannot be found in the initialization file, GetPrivateProfileString copies the default string to the lpReturnedString buffer. This parameter cannot be NULL. Avoid specifying a default string with trailing blank characters. The function inserts a null character in the lpReturnedString buffer to strip any trailing blanks.</param>
        /// <param name="outputstr">A pointer to the buffer that receives the retrieved string.</param>
        /// <param name="bufferLen">The size of the buffer pointed to by outputstr.</param>
        /// <param name="fileName">The name of the initialization file. If this parameter does not contain a full path to the file, the system searches for the file in the Windows directory.</param>
        /// <returns>The return value is the number of characters copied to the buffer, not including the terminating null character. </returns>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        static extern uint GetPrivateProfileString(
            string section,
            string entry,
            string defaultValue,
            [Out]
            StringBuilder outputstr, uint bufferLen,
            string fileName);

        /// <summary>
        /// Retrieves the fully qualified path for the file that contains the specified module. The module must have been loaded by the current process.
        /// </summary>
        /// <param name="hModule">A handle to the loaded module whose path is being requested. If this parameter is NULL, GetModuleFileName retrieves the path of the executable file of the current process.</param>
        /// <param name="fileName">A pointer to a buffer that receives the fully qualified path of the module. If the length of the path is less than the size that the nSize parameter specifies, the function succeeds and the path is returned as a null-terminated string. If the length of the path exceeds the size that the nSize parameter specifies, the function succeeds and the string is truncated to nSize characters including the terminating null character.</param>
        /// <param name="bufferLength">The size of the lpFilename buffer, in characters. The buffer can be larger than MAX_PATH.</param>
        /// <returns>If the function succeeds, the return value is the length of the string that is copied to the buffer, in characters, not including the terminating null character. If the buffer is too small to hold the module name, the string is truncated to nSize characters including the terminating null character, and the function returns nSize. If the function fails, the return value is 0 (zero). To get extended error information, call GetLastError.</returns>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName")]
        static extern uint GetModuleFileName(
            IntPtr hModule,
            [Out]StringBuilder fileName,
            uint bufferLength);

        /// <summary>
        /// The hModule value for the cached the loaded resource.
        /// </summary>
        static IntPtr hModule = IntPtr.Zero;

        /// <summary>
        /// The flag determines if ImageGear resource has been already loaded.
        /// </summary>
        static bool Loaded = false;

        /// <summary>
        /// Indicates the count of the assembly's main class reference.
        /// </summary>
        static int refCount = 0;

        /// <summary>
        /// The default buffer size for copying the resource stream.
        /// </summary>
        static int copyBufferSize = 512000;

        /// <summary>
        /// The lookup table for the single-byte codes of the compressed resource.
        /// </summary>
        static byte[] data = {
            0x00, 0xFF, 0x8B, 0x01, 0x45, 0x03, 0x80, 0xE8, 0x02, 0x66, 0x89, 0x08, 0x26, 0x04, 0x67, 0x05, 0x83,
            0x77, 0x10, 0x50, 0xC3, 0xCD, 0x0A, 0x76, 0x0F, 0xCB, 0x06, 0x90, 0x0C, 0xC0, 0x0B, 0xEB, 0x85, 0xB7,
            0xE9, 0xA1, 0x55, 0x47, 0xC7, 0x14, 0x75, 0xF0, 0x74, 0x46, 0x09, 0x20, 0x18, 0x88, 0x07, 0x4C, 0x56,
            0xEC, 0x8A, 0x8D, 0xC4, 0xC1, 0x1C, 0x5E, 0x31, 0xE0, 0x0E, 0xB8, 0xF8, 0x3B, 0x40, 0x3F, 0xFE, 0xD0,
            0xC2, 0x72, 0x7D, 0x81, 0x44, 0x52, 0x6A, 0xB6, 0x24, 0xE4, 0x57, 0xD8, 0x1F, 0x0D, 0x5D, 0x1E, 0x8E,
            0x5F, 0x16, 0xFC, 0x34, 0xE5, 0x11, 0xA0, 0xD2, 0x30, 0xFA, 0x33, 0x12, 0xC8, 0x8C, 0x65, 0x94, 0x2B,
            0xC6, 0x7E, 0x53, 0xDC, 0x32, 0x35, 0x1A, 0x64, 0x15, 0x19, 0x7C, 0x38, 0x4E, 0xF4, 0xB0, 0x51, 0xD3,
            0x73, 0x5B, 0xA3, 0x29, 0x28, 0x4D, 0x3D, 0x82, 0x58, 0xF6, 0xC9, 0xCA, 0x36, 0x2C, 0x39, 0x78, 0xF7,
            0xE2, 0x84, 0xD1, 0x70, 0x5A, 0x13, 0x68, 0xD4, 0xFB, 0x9A, 0x6C, 0xF3, 0xBD, 0x21, 0xCC, 0xB4, 0x69,
            0x3E, 0x2E, 0x60, 0x42, 0x3C, 0x98, 0x6E, 0x1D, 0x54, 0xB3, 0xA4, 0xDB, 0x25, 0xB2, 0xA5, 0x6F, 0x2D,
            0xE1, 0x61, 0x49, 0x95, 0x5C, 0x59, 0x6D, 0xEA, 0xF2, 0x17, 0xD6, 0xBC, 0x4A, 0xA8, 0xDA, 0xEF, 0x3A,
            0x37, 0xFD, 0x22, 0x86, 0x2A, 0x41, 0x63, 0x7B, 0x9C, 0xEE, 0xF9, 0x48, 0x7F, 0x92, 0x43, 0xE3, 0x6B,
            0x7A, 0xB9, 0xBA, 0x62, 0xE6, 0x79, 0x4F, 0xF1, 0xD9, 0x2F, 0xDE, 0xA7, 0xBF, 0x4B, 0xF5, 0xCE, 0x71,
            0xD7, 0xED, 0x96, 0xAE, 0xAC, 0xA2, 0x9D, 0xCF, 0xC5, 0x1B, 0xAF, 0xAA, 0xBE, 0xB1, 0x87, 0xB5, 0xBB,
            0xDF, 0xA6, 0x99, 0x91, 0x27, 0xE7, 0xDD, 0x9E, 0x23, 0xA9, 0x93, 0xAD, 0x8F, 0xD5, 0x9B, 0x9F, 0xAB, 0x97
        };

        /// <summary>
        /// Ensures that we are running on a supported platform and loads its image.
        /// </summary>
        internal static bool Assert()
        {
            return Assert(true);
        }

        /// <summary>
        /// Ensures that we are running on a supported platform and loads its image.
        /// </summary>
        /// <param name="throwOnNotSupported">Whether to throw exception if the platform is not supported.</param>
        internal static bool Assert(bool throwOnNotSupported)
        {
            // Windows 2000 reports version 5.0 and returns before GetNativeSystemInfo is called,
            // so that version is accepted without checking the processor architecture.
            if(Environment.OSVersion.Version.Major == 5)
        {
                if(Environment.OSVersion.Version.Minor == 0)
        {
                    return true;
        }
        }
            // GetNativeSystemInfo reports the real processor architecture even in a 32-bit process
            // on 64-bit Windows, so AMD64 is seen there too.
            SysInfoEx structSysInfo = new SysInfoEx();
            WorkerLoader.GetNativeSystemInfo(ref structSysInfo);
            switch (structSysInfo.wProcessorArchitecture)
            {
                // Only Intel and AMD64 are accepted. Itanium and unknown architectures fall
                // through to the default branch.
                case PROCESSOR_ARCHITECTURE_INTEL:
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return true;

                default:
                    // With throwOnNotSupported false, the caller gets false instead of an
                    // exception.
                    if(throwOnNotSupported)
        {
                    AssemblyName an = Assembly.GetExecutingAssembly().GetName();
                        throw new PlatformNotSupportedException(WorkerLoaderStrings.GetString(0x1) + an.Name + WorkerLoaderStrings.GetString(0xA) + structSysInfo.wProcessorArchitecture.ToString());
            }
                    return false;
            }
        }

        /// <summary>
        /// Gets the reference counter.
        /// </summary>
        internal int ReferenceCounter
        {
            get
            {
                return refCount;
            }
        }

        /// <summary>
        /// Loads the appropriate worker image.
        /// </summary>
        /// <param name="imageName">The file name of the worker image.</param>
        /// <param name="folderName">The name of the folder the worker image is extracted to.</param>
        /// <param name="imageResName">The name of the resource image.</param>
        /// <returns>true if the worker image has been loaded; otherwise, false.</returns>
        internal bool LoadImageEx(string imageName, string folderName, string imageResName)
        {
            // Locking on the type object serializes every caller in the AppDomain. The reference
            // count and the Loaded flag are only read and changed together inside this lock.
            lock (typeof(WorkerLoader))
            {
                // Throws PlatformNotSupportedException on an unsupported architecture before the
                // counter is raised, so a failed check leaves refCount unchanged.
                Assert();
                // Only the first reference tries to extract and load the image. Later callers just
                // raise the count and get the current Loaded value.
                if ((++refCount) == 1)
                {
                    // Builds the path of a file in the system directory. If that file exists,
                    // nothing is extracted and Loaded stays false.
                    System.Text.StringBuilder tmp = new System.Text.StringBuilder(System.Environment.SystemDirectory);
                    string slash = new string(Path.DirectorySeparatorChar, 1);
                    if (!tmp.ToString().EndsWith(slash))
                        tmp.Append(slash);
                    tmp.Append(WorkerLoaderStrings.GetString(101));

                        // Loaded is checked as well, so a count that has dropped back to zero and
                        // risen to one again does not extract and load a second time.
                        if (!File.Exists(tmp.ToString()) && Loaded == false)
                        {

                            // Throws on failure. Loaded is then not set and no exit handler is
                            // registered, but refCount has already been raised.
                            LoadDll(imageName, folderName, imageResName);
                            // Registers cleanup only after LoadDll has set hModule and
                            // assemblyDrvPath, because the handler keeps both values.
                            InUse.AddProcessExitHandler(WorkerFilePath, WorkerLoader.hModule);
                            Loaded = true;
                        }
                }
            }
            // Read outside the lock, so a caller may see the value as it was before another thread
            // finished loading.
            return Loaded;
        }

        /// <summary>
        /// Determines whether a worker image is currently held.
        /// </summary>
        /// <returns>true if a worker image handle is held; otherwise, false.</returns>
        internal bool IsWorkerLoaded()
        {
            // Reports the handle held by InUse, which CleanUp resets to zero once the library is
            // freed.
            return InUse.IsLoaded();
        }

        /// <summary>
        /// Decrements assembly's reference counter.
        /// </summary>
        /// <returns>Always false.</returns>
        internal bool Release()
        {
            // Nothing sets this to true, so the method always returns false and never unloads the
            // worker.
            bool released = false; // indicates whether the worker has been released

            // Decrements without the type lock that LoadImageEx uses. Nothing here frees the image
            // when the count reaches zero; that happens only in the process exit handler.
            Interlocked.Decrement(ref refCount);

            return released;
        }


        /// <summary>
        /// Gets the full file path to the worker image.
        /// </summary>
        internal string WorkerFilePath
        {
            get
            {
                // Null until LoadDll has run.
                return assemblyDrvPath;
            }
        }

        /// <summary>
        /// Loads the appropriate worker image.
        /// </summary>
        /// <param name="imageName">The file name of the worker image.</param>
        /// <param name="folderName">The name of the folder the worker image is extracted to.</param>
        /// <param name="imageResName">The name of the resource image.</param>
        private void LoadDll(string imageName, string folderName, string imageResName)
        {
            // Locates, extracts and loads the worker image. On return hModule is nonzero;
            // otherwise a WorkerLoaderException is thrown.
            Assembly asm = Assembly.GetExecutingAssembly();
            string slash = new string(Path.DirectorySeparatorChar, 1);

            // With no resource name given, the name is derived from the text after the last
            // separator in the assembly name, followed by the separator and the upper-cased image
            // name with a new extension.
            if (imageResName == null)
            {
                // The separator and the extension both come from the packed message table.
                int lastDot = asm.GetName().Name.LastIndexOf(WorkerLoaderStrings.GetString(150));
                if (lastDot > -1)
                    imageResName = asm.GetName().Name.Remove(0, lastDot + 1);
                else
                    imageResName = asm.GetName().Name;

                // Upper-casing uses the current culture, so the derived resource name can vary
                // with the thread's culture.
                string upName = imageName.ToUpper(CultureInfo.CurrentCulture);
                upName = Path.ChangeExtension(upName, WorkerLoaderStrings.GetString(153));
                imageResName = imageResName + WorkerLoaderStrings.GetString(150) + upName;
            }

            // Resource names are case-sensitive, so the derived name has to match the embedded
            // name exactly.
            Stream resStm = asm.GetManifestResourceStream(imageResName);

            // A missing resource and an empty resource get different messages.
            if (resStm == null)
            {
                throw new WorkerLoaderException(WorkerLoaderStrings.GetString(162) + imageResName);
            }
            if (resStm.Length == 0)
            {
                throw new WorkerLoaderException(WorkerLoaderStrings.GetString(229) + imageResName);
            }
            BinaryReader binReader = new BinaryReader(resStm);

            // The header buffer is allocated here, but its bytes are only read when the signature
            // matches.
            HeaderInfo hdrInfo = new HeaderInfo(BitmapHeaderLength);
            bool isCompressed = false;
            // Reads the first four bytes as a little-endian signature. A matching value marks the
            // packed format; any other value means the resource is stored as plain bytes.
            hdrInfo.Sig = binReader.ReadUInt32();
            if (BitmapHeaderSig == hdrInfo.Sig)
            {
                isCompressed = true;
                // The header fields are read in file order: signature, 12 unused bytes, attribute,
                // offset, size and key, 32 bytes in all. The stream is left at the first
                // compressed byte.
                hdrInfo.Unused = binReader.ReadBytes(BitmapHeaderLength);
                hdrInfo.Attrib = binReader.ReadUInt16();
                hdrInfo.HeaderOffset = binReader.ReadUInt16();
                // DllSize sets the exact length of the decompressed output, which InflateData has
                // to fill completely.
                hdrInfo.DllSize = binReader.ReadUInt32();
                hdrInfo.Key = binReader.ReadInt32();
            }
            else
                resStm.Seek(0, SeekOrigin.Begin);

            // Despite its name, this holds a single directory separator that is used to join path
            // parts.
            string tempDir = new string(Path.DirectorySeparatorChar, 1);
            string tempPath = string.Empty;
            // Looks for a settings file next to the host executable that may name the extraction
            // folder. Any failure here is swallowed and leaves tempPath empty.
            try
            {
                // MAX_LONG_PATH (516 characters) sizes the buffer. A longer module path comes back
                // truncated.
                StringBuilder procPath = new StringBuilder((int)MAX_LONG_PATH);
                if (GetModuleFileName(IntPtr.Zero, procPath, MAX_LONG_PATH) > 0)
                {
                    int slashChar = procPath.ToString().LastIndexOf(Path.DirectorySeparatorChar);
                    // A value above zero requires at least one character before the last
                    // separator. A path with no separator, or one only at index 0, is skipped.
                    if (slashChar > 0)
                    {
                        int len = procPath.Length;
                        // Truncates procPath in place to the executable's folder. The
                        // StringBuilder.Remove and Append calls return procPath itself, so
                        // fileName and x refer to the same object.
                        StringBuilder fileName = procPath.Remove(slashChar, len - slashChar);
                        // Appends the settings file name from the message table to the folder
                        // path.
                        StringBuilder x = procPath.Append(WorkerLoaderStrings.GetString(314));
                        StringBuilder path = new StringBuilder((int)MAX_LONG_PATH);
                        // An empty default value together with the path.Length check means only a
                        // key that is present and not empty replaces the default folder.
                        if (GetPrivateProfileString(WorkerLoaderStrings.GetString(363), WorkerLoaderStrings.GetString(402), string.Empty, path, MAX_LONG_PATH, procPath.ToString()) > 0 && path.Length > 0)
                        {
                            // A trailing separator is removed so that the one added before the
                            // image name is not doubled.
                            if (path[path.Length - 1] == Path.DirectorySeparatorChar)
                                path.Remove(path.Length - 1, 1);
                            // A configured folder is used as given. folderName is not appended to
                            // it, but the 64-bit subfolder still is.
                            tempPath = path.ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            // Without a configured folder, the default is built as base folder, then a fixed
            // subfolder, then folderName.
            if (tempPath.Length == 0)
            {
                bool is2000orGreater = false;
                try
                {
                    // NT-based Windows from version 5 on uses the per-user temp folder. Other
                    // systems use the common application data folder.
                    is2000orGreater = System.Environment.OSVersion.Platform == PlatformID.Win32NT &&
                   System.Environment.OSVersion.Version.Major > 4;
                    if (is2000orGreater)
                        tempPath = Path.GetTempPath();
                    else
                        tempPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch
                {
                }
                // Falls back to the Windows directory when both framework lookups failed or
                // returned nothing.
                if (tempPath.Length == 0)
                {
                    StringBuilder path = new StringBuilder((int)MAX_LONG_PATH);
                    GetWindowsDirectory(path, MAX_LONG_PATH);
                    tempPath = path.ToString();
                }

                // The temp path can contain 8.3 short names. Converting it gives one long
                // spelling, so the same folder is found whichever form the environment reports.
                if (is2000orGreater)
                {
                    StringBuilder path = new StringBuilder((int)MAX_LONG_PATH);
                    // If the call fails, path stays empty and tempPath becomes an empty string.
                    GetLongPathName(tempPath, path, MAX_LONG_PATH);
                    tempPath = path.ToString();
                }

                // Path.Combine inserts a separator when needed. The check below makes sure one
                // follows before folderName.
                tempPath = Path.Combine(tempPath, WorkerLoaderStrings.GetString(417));
                if (!tempPath.EndsWith(tempDir))
                    tempPath += tempDir;

                tempPath += folderName;
            }
            // A 64-bit process gets its own subfolder, so 32-bit and 64-bit images with the same
            // file name do not overwrite each other.
            if (IntPtr.Size == 8)
                tempPath = tempPath + tempDir + WorkerLoaderStrings.GetString(434); //64-bit version

            // For example, the base folder plus the fixed subfolder plus folderName, then the
            // 64-bit subfolder, then imageName.
            assemblyDrvPath = tempPath + tempDir + imageName;

            FileStream smOutFile = null;
            FileStream readInFile = null;

            // Up to 100 tries. The same number also serves as a 100 ms sleep between tries while
            // other processes create the folder or write the file.
            int attempts = 100;
            // Each pass either opens an existing file for reading or creates it. Either way,
            // LoadLibrary is then tried, and the loop ends once a handle is obtained.
            for (int i = 0; i < attempts; i++)
            {
                try
                {
                    // A read share lets other processes open and load the same extracted file at
                    // the same time. The open handle keeps the file from being replaced while it
                    // is loaded.
                    smOutFile = File.Open(assemblyDrvPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (DirectoryNotFoundException directoryException)
                {
                    // The folder is created and the loop goes again to open the file.
                    try
                    {
                        System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(tempPath);
                        continue;
                    }

                    catch (System.IO.IOException)
                    {
                        //someone already created it
                        System.Threading.Thread.Sleep(attempts);
                        // The exception is thrown again only when the folder still does not exist
                        // after the wait.
                        if (!Directory.Exists(tempPath))
                            throw;
                        continue;
                    }
                }
                catch (FileNotFoundException)
                {
                    try
                    {
                        // CreateNew fails with an IOException if another process created the file
                        // first. The catch below waits and tries again, so the other process's
                        // file is then opened.
                        readInFile = File.Open(assemblyDrvPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                        if (isCompressed == false)
                        {
                            // Shrinks the shared static buffer size to the resource length. The
                            // smaller size then applies to later copies as well.
                            if (copyBufferSize > resStm.Length)
                                copyBufferSize = (int)resStm.Length;

                            byte[] copyBuf = new byte[copyBufferSize];
                            while (true)
                            {
                                // Copies until Read returns 0.
                                int nBytesRead = resStm.Read(copyBuf, 0, copyBufferSize);
                                if (nBytesRead == 0)
                                    break;
                                readInFile.Write(copyBuf, 0, nBytesRead);
                            }
                        }
                        else
                        {
                            //read compressed dll
                            byte[] remainder = new byte[resStm.Length];
                            // The output size comes from the header, and InflateData must produce
                            // exactly that many bytes.
                            byte[] decompressed = new byte[hdrInfo.DllSize];
                            int bytes2Convert = (int)resStm.Length;
                            int bytesread = 0;
                            // Stops early if Read returns 0, so a short stream leaves the
                            // remaining bytes zero.
                            while (bytes2Convert > 0)
                            {
                                int localbytesread = resStm.Read(remainder, bytesread, bytes2Convert);
                                if (localbytesread == 0)
                                    break;
                                bytesread += localbytesread;
                                bytes2Convert -= localbytesread;
                            }
                            //decompress dll
                            if (!InflateData(remainder, decompressed))
                            {
                                // Capacity is only a starting size. The message can grow past it.
                                StringBuilder strMsg = new StringBuilder(2056);
                                strMsg.Append(WorkerLoaderStrings.GetString(441));
                                strMsg.Append(imageResName);
                                throw new WorkerLoaderException(strMsg.ToString());
                            }
                            //write decompressed data to the temporal file
                            readInFile.Write(decompressed, 0, (int)hdrInfo.DllSize);
                        }
                    }
                    catch (IOException)
                    {
                        // A write failure leaves a file that may be partial, which later passes
                        // will open and try to load.
                        System.Threading.Thread.Sleep(attempts);
                        continue;
                    }
                }
                catch (IOException)
                {
                    // Covers sharing violations while another process is still writing the file.
                    System.Threading.Thread.Sleep(attempts);
                    continue;
                }
                // The written file must be closed before LoadLibrary can map it.
                if (readInFile != null)
                    readInFile.Close();

                // A handle the caller opened with FileShare.Read stays open during LoadLibrary.
                // Read access is all that loading needs.
                WorkerLoader.hModule = WorkerLoader.LoadLibrary(assemblyDrvPath);

                if (smOutFile != null)
                    smOutFile.Close();

                // If LoadLibrary fails, the loop goes on and the same file is opened again.
                if (WorkerLoader.hModule != IntPtr.Zero)
                    break;
            }

            // All 100 tries ended without a module handle.
            if (WorkerLoader.hModule == IntPtr.Zero)
            {
                throw new WorkerLoaderException(WorkerLoaderStrings.GetString(0x208) + assemblyDrvPath);
            }
        }

        /// <summary>
        /// Decompresses compressed data.
        /// </summary>
        /// <param name="reminder">The compressed data left after removing the encryption header.</param>
        /// <param name="decmpress">A buffer for decompressed data.</param>
        /// <returns>true if the data has been decompressed completely; otherwise, false.</returns>
        private bool InflateData(byte[] reminder, byte[] decmpress)
        {
            // Decodes a byte-oriented LZ format in which each control byte chooses a table byte, a
            // literal run, a back reference or the end marker. No bounds are checked, so malformed
            // input raises IndexOutOfRangeException instead of returning false.
            uint length;
            uint offset;
            uint repcnt;
            byte cbit;
            int src = 0, dst = 0;

            while (true)
            {
                cbit = reminder[src++];

                // Codes 0x00 to 0xBF stand for 192 frequent byte values taken from the data table.
                if (cbit < 0xC0)
                {
                    // Single byte looked up in the table.
                    decmpress[dst++] = data[cbit];
                }
                else if (cbit >= 0xF0)
                {
                    // In 0xF0 to 0xFE, the low nibble plus one gives the literal count. For
                    // example, 0xF3 copies 4 bytes.
                    if (cbit != 0xFF)
                    {
                        // Run of up to 16 bytes copied as they are.
                        cbit &= 0xF;
                        do
                        {
                            decmpress[dst++] = reminder[src++];
                        }
                        while (cbit-- != 0);
                        continue;
                    }
                    // The end marker is 0xFF 0xFF. 0xFF followed by any other byte is a format
                    // error.
                    if (reminder[src++] == 0xFF)
                        break;
                    return false;
                }
                else
                {
                    // Back reference to already decompressed data.
                    offset = (uint)((cbit << 8) + reminder[src++]);

                    if ((offset & 0x2000) == 0)
                    {
                        // 3 to 10 bytes from up to 1024 bytes back.
                        length = ((offset >> 10) & 7) + 3;
                        offset &= 0x3FF;
                    }
                    else
                    {
                        // 4 to 67 bytes from up to 16384 bytes back.
                        length = ((offset >> 6) & 0x3F) + 4;
                        offset = ((offset & 0x3F) << 8) + reminder[src++];
                    }

                    // The offset is stored minus one, so 0 means the byte just written.
                    repcnt = (uint)dst - (offset + 1);
                    // Copying one byte at a time lets a reference overlap its own output. For an
                    // offset of 0 the last byte repeats length times.
                    while (length-- > 0)
                        decmpress[dst++] = decmpress[repcnt++];
                }
            }

            // Success requires that the output is filled exactly to DllSize.
            return (src <= reminder.Length && decmpress.Length == dst);
        }

        /// <summary>
        /// A class represents the header of the complessed resource.
        /// </summary>
        private struct HeaderInfo
        {
            /// <summary>
            /// The signature.
            /// </summary>
            public uint Sig;

            /// <summary>
            /// The unused.
            /// </summary>
            public byte[] Unused;

            /// <summary>
            /// The attrib.
            /// </summary>
            public ushort Attrib;

            /// <summary>
            /// The header offset.
            /// </summary>
            public ushort HeaderOffset;

            /// <summary>
            /// The decompressed data size.
            /// </summary>
            public uint DllSize;

            /// <summary>
            /// The key.
            /// </summary>
            public int Key;

            /// <summary>
            /// The constructor.
            /// </summary>
            /// <param name="size">A length of the struct in bytes.</param>
            public HeaderInfo(int size)
            {
                // The fields must be assigned explicitly, because a struct constructor has to set
                // every field before it returns.
                Unused = new byte[size];
                Attrib = 0;
                Sig = 0;
                HeaderOffset = 0;
                DllSize = 0;
                Key = 0;
            }
        }

        /// <summary>
        /// A constants represention the actual type of system.
        /// </summary>
        internal enum PROCESSTYPE
        {
            /// <summary>
            /// This enum does not use the processor architecture values from SYSTEM_INFO. IA64 here
            /// is 2, but 10 there.
            /// </summary>
            IA32 = 0, //32-bit
            AMD64 = 1, // 64-bit
            IA64 = 2, // 64-bit
        }

        /// <summary>
        /// Contains information about the current computer system.
        /// </summary>
        internal struct SysInfoEx
        {
            /// <summary>
            /// The fields must follow the order and sizes of the Win32 SYSTEM_INFO structure,
            /// because GetNativeSystemInfo fills the whole structure. Only the first field is read.
            /// </summary>
            public ushort wProcessorArchitecture;
            #region Not accessed field - symbols are only for the Structure layout
#pragma warning disable
            public ushort wReserved;
            public uint dwPageSize;
            /// <summary>
            /// The pointer-sized fields make the structure larger in a 64-bit process, so IntPtr
            /// has to stay here.
            /// </summary>
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
#pragma warning restore
            #endregion
        }
    }
}

namespace Drarivan.Loader.Net
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Runtime.InteropServices;
    using A;

    /// <summary>
    /// Assembly level class to determine when it's safe to unload the native image.
    /// </summary>
    internal class InUse
    {
        /// <summary>
        /// The full path to the unmanaged assembly used for clean ups.
        /// </summary>
        private static string assemblyPath;

        /// <summary>
        /// The handle to the loaded worker image.
        /// </summary>
        private static IntPtr hImg = IntPtr.Zero;

        /// <summary>
        /// Determines whether the worker is still being used and cannot be destroyed
        /// </summary>
        /// <returns>true if we can destroy the worker; otherwise, false.</returns>
        [DllImport(WorkerLibraryNames.Common, EntryPoint = "WorkerCanDestroy")]
        extern internal static bool WorkerCanDestroy();

        /// <summary>
        /// Frees a previously loaded module.
        /// </summary>
        /// <param name="hLibModule">A handle to the loaded module. The LoadLibrary function returns this handle.</param>
        /// <returns>If the function succeeds, the return value is nonzero; If the function fails, the return value is 0 (zero). To get extended error information, call the GetLastError function.</returns>
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        static extern bool FreeLibrary(IntPtr hLibModule);

        /// <summary>
        /// Gets or sets the full path to the unmanaged assembly.
        /// </summary>
        public static string AssemblyPath
        {
            // Set only by AddProcessExitHandler in the code shown. CleanUp deletes the file at
            // this path.
            get
            {
                return assemblyPath;
            }
            set
            {
                assemblyPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the handle to the loaded worker image.
        /// </summary>
        public static IntPtr ModuleHandle
        {
            get
            {
                return hImg;
            }
            set
            {
                hImg = value;
            }
        }

        /// <summary>
        /// Determines whether a worker image handle is held.
        /// </summary>
        /// <returns>true if a worker image handle is held; otherwise, false.</returns>
        public static bool IsLoaded()
        {
            // Remains true until CleanUp has freed the library.
            return hImg != IntPtr.Zero;
        }

        /// <summary>
        /// Frees and deletes the worker image when the process exits.
        /// </summary>
        /// <param name="sender">An instance of a type that initiates an event.</param>
        /// <param name="e">This is the instance of the <see cref="EventArgs"/> class containig the event data.</param>
        public static void CleanUp(object sender, EventArgs e)
        {
            // Collects and runs finalizers first, so that managed wrappers release their native
            // objects before the worker is asked whether it can be destroyed.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Only after the handle is freed and reset to zero is the file below deleted.
            if (InUse.hImg != IntPtr.Zero)
            {
                // The worker decides whether it can be freed. If it says no, the handle stays set
                // and the file is kept.
                if (WorkerCanDestroy())
                {
                    bool TS_UNLOAD = false;
                    // Calls FreeLibrary until it fails, which drops every load reference this
                    // process holds. The loop ends when the module is no longer loaded.
                    do
                    {
                        TS_UNLOAD = FreeLibrary(InUse.hImg);
                    } while (TS_UNLOAD);
                    InUse.hImg = IntPtr.Zero;
                }
            }

            // cleanup the assembly, but only if the library has been unloaded
            try
            {
                // A file that is still locked or protected is left on disk without error.
                if (assemblyPath != null && InUse.hImg == IntPtr.Zero && assemblyPath.Length > 0)
                    System.IO.File.Delete(assemblyPath);
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Prepares the type for the immediate cleanup of the system resources before the Garbage<para></para>
        /// <para> Collector claims them or the assembly is unloaded.</para>
        /// </summary>
        /// <param name="fullPath">The full pathname to the worker image.</param>
        /// <param name="hMod">A handle to the module.</param>
        public static void AddProcessExitHandler(string fullPath, IntPtr hMod)
        {
            // Keeps the path and handle needed at exit. A second call replaces them and subscribes
            // the handler again.
            assemblyPath = fullPath;
            InUse.hImg = hMod;

            try
            {
                // ProcessExit is raised for the default AppDomain when the process ends normally.
                // Failures to subscribe are ignored, and the file then stays on disk.
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(CleanUp);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// File names of the native worker libraries.
    /// </summary>
    internal class WorkerLibraryNames
    {
        /// <summary>
        /// The 32-bit worker library.
        /// </summary>
        public const string Common = "Drarivan.BarcodeXpress.Common.10.0.0.0-10.0.ssm";

        /// <summary>
        /// The 64-bit worker library.
        /// </summary>
        public const string Common64 = "Drarivan.BarcodeXpress.Common64.10.0.0.10-10.0.ssm";

        /// <summary>
        /// Default private constructor.
        /// </summary>
        private WorkerLibraryNames()
        {
        }
    }
}
