using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Drarivan.BarcodeXpressSdk;
using Drarivan.BarcodeXpressSdk.Exceptions;
using Xunit;

namespace Tests.Devices;

/// <summary>
/// 002's worker loader against the barcode worker and kernel32 stand-ins (stubs/BarcodeWorker). The loader
/// accepts only x86 and x64 processors (CheckSupportedPlatform); elsewhere it refuses, and what needs a
/// loaded worker is skipped. Each load runs in its own application domain, since the loader keeps its state
/// in statics for the life of a domain.
/// </summary>
public class BarcodeWorkerLoaderTests : IDisposable
{
    private static bool LoaderSupportsThisProcessor =>
        RuntimeInformation.OSArchitecture == Architecture.X64 || RuntimeInformation.OSArchitecture == Architecture.X86;

    /// <summary>A test that needs the worker loaded.</summary>
    public sealed class LoadedWorkerFactAttribute : FactAttribute
    {
        public LoadedWorkerFactAttribute()
        {
            if (!LoaderSupportsThisProcessor)
                Skip = "the worker loader refuses this processor (" + RuntimeInformation.OSArchitecture + ")";
        }
    }

    private readonly string folder = Path.Combine(Path.GetTempPath(), "barcodeworker-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    private static void InOwnDomain(CrossAppDomainDelegate action, string folder)
    {
        // not shadow-copied: the native stand-ins are found next to 002's assembly, not in a shadow folder
        AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
        setup.ShadowCopyFiles = "false";
        AppDomain domain = AppDomain.CreateDomain("worker", null, setup);
        try
        {
            domain.SetData("folder", folder);
            domain.DoCallBack(action);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static string Folder => (string)AppDomain.CurrentDomain.GetData("folder");

    private static string WorkerFile(string folder) =>
        Path.Combine(folder, IntPtr.Size == 8 ? "x64" : "", "Drarivan.BarcodeXpress12.WorkerExports.ssm");

    [Fact]
    public void LoadWorkerDllFromResource_ExtractsLoadsAndBindsTheWorker()
    {
        if (LoaderSupportsThisProcessor)
        {
            InOwnDomain(LoadFromFolder, folder);
            return;
        }
        var e = Assert.Throws<PlatformNotSupportedException>(() => InOwnDomain(LoadFromFolder, folder));
        Assert.EndsWith(RuntimeInformation.OSArchitecture == Architecture.Arm64 ? "12" : "5", e.Message); // Windows numbering
        Assert.False(Directory.Exists(folder));
    }

    private static void LoadFromFolder()
    {
        WorkerImports.LoadWorkerDllFromResource(Folder);

        byte[] embedded;
        using (Stream s = typeof(WorkerImports).Assembly.GetManifestResourceStream("Drarivan.BarcodeXpressSdk.Drarivan.BarcodeXpress12.WorkerExports64.ssm"))
        using (var m = new MemoryStream())
        {
            s.CopyTo(m);
            embedded = m.ToArray();
        }
        Assert.Equal(embedded, File.ReadAllBytes(WorkerFile(Folder)));
        AssertBoundAndWorking();
        WorkerImports.UnloadWorkerDll();
    }

    private static void AssertBoundAndWorking()
    {
        foreach (FieldInfo field in typeof(WorkerImports).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
        {
            if (field.Name.StartsWith("Worker"))
                Assert.NotNull(field.GetValue(null));
        }
        Assert.Equal(0, WorkerImports.WorkerInitialize(out IntPtr workspace, "test", 0, w => false, IntPtr.Zero));
        Assert.Equal(0, WorkerImports.WorkerInitializeBarcode(workspace, out IntPtr barcode));
        Assert.Equal(0, WorkerImports.WorkerSetMaximumBarcodes(barcode, 7));
        Assert.Equal(0, WorkerImports.WorkerGetMaximumBarcodes(barcode, out int maximum));
        Assert.Equal(7, maximum);
        Assert.Equal(0, WorkerImports.WorkerDestroyBarcode(barcode));
        Assert.Equal(0, WorkerImports.WorkerDestroyWorkspace(workspace));
    }

    [LoadedWorkerFact]
    public void LoadWorkerDllFromResource_WithoutFolder_LoadsFromMemory()
    {
        InOwnDomain(LoadFromMemory, folder);
    }

    private static void LoadFromMemory()
    {
        WorkerImports.LoadWorkerDllFromResource(null);
        AssertBoundAndWorking();
        WorkerImports.UnloadWorkerDll();
    }

    [LoadedWorkerFact]
    public void Result_FillResult_ReadsWhatTheWorkerFound_AndFailsOnAMissingResult()
    {
        InOwnDomain(ReadResult, folder);
    }

    private static void ReadResult()
    {
        WorkerImports.LoadWorkerDllFromResource(Folder);
        WorkerImports.WorkerInitialize(out IntPtr workspace, "test", 0, w => false, IntPtr.Zero);
        WorkerImports.WorkerInitializeBarcode(workspace, out IntPtr barcode);
        WorkerImports.WorkerSetBarcodeType(barcode, (int)BarcodeType.Code128Barcode);
        WorkerImports.WorkerSetBarcodeValue(barcode, "AB12");
        Assert.Equal(0, WorkerImports.WorkerCreateBarcode(barcode, out IntPtr dib));
        Assert.Equal(0, WorkerImports.WorkerAnalyzeBarcode(barcode, dib, out int count));
        Assert.Equal(1, count);

        var result = new Result();
        Assert.Equal(BarcodeStatus.Status_OK, result.FillResult(barcode, 0));
        Assert.Equal("AB12", result.BarcodeValue);
        Assert.Equal(new[] { 'A', 'B', '1', '2' }, result.BarcodeData);
        Assert.Equal(new byte[] { 0x41, 0x42, 0x31, 0x32 }, result.BarcodeDataAsByte);
        Assert.Equal(BarcodeType.Code128Barcode, result.BarcodeType);
        Assert.Empty(result.ModeTransitions);
        Assert.NotNull(result.Info2D);

        Assert.Throws<InternalErrorException>(() => new Result().FillResult(barcode, 1));
        WorkerImports.UnloadWorkerDll();
    }
}
