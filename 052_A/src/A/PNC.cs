/*
 * Extracts a native worker library from the assembly's embedded resources into a new temporary
 * directory, loads it, and then starts the JNC facade with the install directory. The static side
 * keeps a single EKC loader. C installs the built-in NativeWorkerLoader on first use and reuses it
 * afterwards, D replaces it, E clears it, and B asks whether it is loaded. NativeWorkerLoader
 * first sets environment variables from the install directory, then extracts and loads the
 * library. It registers domain-unload and process-exit handlers that free the library and delete
 * the temporary directory.
 */
using ImageGear.Core;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A
{
  internal class PNC
  {
    private static EKC loader;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void C(string installPath)
    {
      // The first call creates the default loader through D; later calls go straight to F, which
      // returns early once loading has succeeded.
      if (PNC.loader == null)
        PNC.D(installPath, (EKC) new PNC.NativeWorkerLoader());
      else
        PNC.loader.F(installPath);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void D(string installPath, EKC workerLoader)
    {
      // Any loader set before is replaced without being unloaded.
      PNC.loader = workerLoader;
      PNC.loader.F(installPath);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void E()
    {
      PNC.loader = (EKC) null;
    }

    public static bool B()
    {
      // Calling this before C or D, or after E, dereferences a null loader.
      return PNC.loader.E();
    }

    private class NativeWorkerLoader : EKC
    {
      private readonly object syncRoot = new object();
      private IntPtr libraryHandle = IntPtr.Zero;
      private string libraryPath;
      private bool loaded;

      public NativeWorkerLoader()
      {
      }

      public bool E()
      {
        return this.loaded;
      }

      public void F(string installPath)
      {
        lock (this.syncRoot)
        {
          // Once loaded is true, later calls do nothing inside the lock.
          if (this.E())
            return;
          string installDirectory = this.PrepareEnvironment(installPath);
          // UNC.G may create a new UNC worker, whose constructor starts a background thread.
          UNC unc = UNC.G();
          Assembly executingAssembly = Assembly.GetExecutingAssembly();
          string[] names = executingAssembly.GetManifestResourceNames();
          AssemblyName assemblyName = executingAssembly.GetName();
          // IntPtr.Size is 4 in a 32-bit process, which picks the resource named by key 11701 over
          // the one named by key 11594.
          string name = IntPtr.Size == 4 ? JOC.B(11701) : JOC.B(11594);
          // The new GUID gives each load its own directory under the temp path.
          string path2 = JOC.B(11804) + System.Guid.NewGuid().ToString() + JOC.B(11825);
          string path = Path.Combine(Path.GetTempPath(), path2);
          // The file name is always JOC.B(11701), whichever resource was chosen.
          this.libraryPath = Path.Combine(path, JOC.B(11701));
          // Both handlers are added each time F gets past the early return.
          AppDomain.CurrentDomain.DomainUnload += new EventHandler(this.OnDomainUnload);
          AppDomain.CurrentDomain.ProcessExit += new EventHandler(this.OnProcessExit);
          try
          {
            if (File.Exists(this.libraryPath))
              File.Delete(this.libraryPath);
          }
          catch (Exception ex)
          {
            // If a leftover file can't be deleted, it is treated as already extracted.
            this.loaded = true;
          }
          if (!File.Exists(this.libraryPath))
          {
            if (!Directory.Exists(path))
            {
              DirectoryInfo directory = Directory.CreateDirectory(path);
            }
            // Manifest resource names are matched exactly; if none matches, nothing is written,
            // loaded stays false, and the error below is raised.
            for (int index = 0; index < names.Length; ++index)
            {
              if (names[index] == name)
              {
                if (File.Exists(this.libraryPath))
                  break;
                using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(names[index]))
                using (FileStream fileStream = new FileStream(this.libraryPath, FileMode.CreateNew, FileAccess.Write))
                {
                  byte[] buffer = new byte[1024];
                  int count;
                  while ((count = manifestResourceStream.Read(buffer, 0, buffer.Length)) > 0)
                    fileStream.Write(buffer, 0, count);
                  this.loaded = true;
                  break;
                }
              }
            }
          }
          if (File.Exists(this.libraryPath))
          {
            // A zero handle means the load failed, and the method then throws below; on success,
            // JNC.Y receives the directory PrepareEnvironment returned.
            this.libraryHandle = NativeWorkerLoader.NativeMethods.LoadLibrary(this.libraryPath);
            if (this.libraryHandle != IntPtr.Zero)
              JNC.Y(installDirectory);
            else
              this.loaded = false;
          }
        }
        // Checked after the lock is released, so the error is raised without holding syncRoot.
        if (this.loaded)
          return;
        ImGearException.ThrowError(ImGearErrorCodes.RESOURCE_COULDNT_BE_FOUND, JOC.B(11828));
      }

      private void Unload(object sender, EventArgs e)
      {
        if (this.libraryHandle != IntPtr.Zero)
        {
          bool flag;
          // FreeLibrary is called until it returns false, dropping every reference this process
          // holds to the module before the file is deleted.
          do
          {
            flag = NativeWorkerLoader.NativeMethods.FreeLibrary(this.libraryHandle);
          }
          while (flag);
          string directoryName = Path.GetDirectoryName(this.libraryPath);
          if (File.Exists(this.libraryPath))
          {
            // Failures to delete the file or the directory are ignored, so shutdown can continue.
            try
            {
              File.Delete(this.libraryPath);
            }
            catch (Exception ex)
            {
            }
          }
          if (Directory.Exists(directoryName))
          {
            try
            {
              Directory.Delete(directoryName, true);
            }
            catch (Exception ex)
            {
            }
          }
        }
      }

      /// <summary>
      /// Returns installPath when it is set. Otherwise it tries the assembly's Location directory,
      /// then the parent of its code-base path, then a registry value; a directory counts only if
      /// it, or its JOC.B(12331) subdirectory, holds all three JOC.B files.
      /// </summary>
      private string PrepareEnvironment(string installPath)
      {
        string str;
        if (!string.IsNullOrEmpty(installPath))
        {
          str = installPath;
        }
        else
        {
          Func<string, string> func = (Func<string, string>) (directory =>
          {
            if (File.Exists(directory + JOC.B(12210)) && File.Exists(directory + JOC.B(12275)) && File.Exists(directory + JOC.B(12302)))
              return directory;
            string subdirectory = directory + JOC.B(12331);
            if (File.Exists(subdirectory + JOC.B(12210)) && File.Exists(subdirectory + JOC.B(12275)) && File.Exists(subdirectory + JOC.B(12302)))
              return subdirectory;
            return (string) null;
          });
          str = func(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
          if (string.IsNullOrEmpty(str))
            str = func(Directory.GetParent(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath).FullName);
          // Registry.GetValue returns null when the key is missing and the empty default when only
          // the value is missing.
          if (string.IsNullOrEmpty(str))
            str = (string) Microsoft.Win32.Registry.GetValue(JOC.B(11911), JOC.B(12022), (object) string.Empty);
        }
        string path1 = Path.Combine(str, JOC.B(12049));
        string path2_1 = Path.Combine(path1, JOC.B(12090));
        string resourceUrl = JOC.B(12123) + path2_1;
        string environmentVariable = Environment.GetEnvironmentVariable(JOC.B(12140));
        // The new path is put in front of the existing value of the JOC.B(12140) variable, which
        // keeps its earlier entries.
        string value = path1 + JOC.B(12149) + environmentVariable;
        Environment.SetEnvironmentVariable(JOC.B(12140), value);
        // The escaped URI built from JOC.B(12123) and the resource directory is stored in a second
        // environment variable for the native side.
        Environment.SetEnvironmentVariable(JOC.B(12152), Uri.EscapeUriString(new Uri(resourceUrl).ToString()));
        return str;
      }

      private void OnDomainUnload(object sender, EventArgs e)
      {
        this.Unload(sender, e);
      }

      private void OnProcessExit(object sender, EventArgs e)
      {
        this.Unload(sender, e);
      }

      /// <summary>
      /// These imports are kernel32 functions, so the loader works only on Windows.
      /// </summary>
      private static class NativeMethods
      {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr module);
      }
    }
  }
}
