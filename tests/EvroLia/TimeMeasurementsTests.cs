using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.EvroLia;

public class TimeMeasurementsTests
{
    [Fact]
    public void MainWritesItsMeasurementsFile()
    {
        // The program writes ..\..\VectorTimeMeasurements.txt relative to its working directory,
        // as it does when started from bin/Debug/net48 (README).
        // CodeBase, not Location: the test runner shadow-copies assemblies one by one.
        string exe = new Uri(typeof(global::EvroLia.TimeMeasurements.IntArithmetic).Assembly.CodeBase).LocalPath;
        string root = Path.Combine(Path.GetTempPath(), "evrolia-tm-" + Guid.NewGuid());
        string work = Path.Combine(root, "bin", "Debug");
        Directory.CreateDirectory(work);
        try
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                WorkingDirectory = work,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, error.Result);
                Assert.Contains("Time elapsed / genVector:", output);
            }

            string[] lines = File.ReadAllLines(Path.Combine(root, "VectorTimeMeasurements.txt"));
            Assert.Equal(3000, lines.Length);
            Assert.StartsWith("Time elapsed / intVector: ", lines[0]);
            Assert.StartsWith("Time elapsed / genVector: ", lines[1]);
            Assert.StartsWith("Time elapsed / interfaceVector: ", lines[2]);
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
