using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.Programs;

// 005_ImageConversion started through its own Main with a file that is no image, in an application domain of its
// own (Main registers the formats); its settings form is confirmed with OK from a timer, its console output captured.
public class ImageConversionTests
{
    public sealed class ProgramRunner : MarshalByRefObject
    {
        public string RunMain(string file)
        {
            MethodInfo main = Assembly.Load("005_ImageConversion").GetType("ImageConversion.Program", true)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open.Visible)
                    {
                        timer.Stop();
                        open.GetType().GetMethod("buttonOK_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(open, new object[] { null, EventArgs.Empty });
                        break;
                    }
            };
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            timer.Start();
            try
            {
                main.Invoke(null, new object[] { new[] { file } });
            }
            catch (TargetInvocationException e)
            {
                output.WriteLine("Main threw " + e.InnerException.GetType().Name);
            }
            finally
            {
                timer.Dispose();
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }

    [Fact]
    public void A_file_that_is_no_image_is_reported_and_the_default_size_is_used()
    {
        string file = Path.Combine(Path.GetTempPath(), "ImageConversion." + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, "no image here\n");
        AppDomain domain = AppDomain.CreateDomain("005_ImageConversion", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            ProgramRunner runner = (ProgramRunner)domain.CreateInstanceAndUnwrap(
                typeof(ProgramRunner).Assembly.FullName, typeof(ProgramRunner).FullName);
            string output = runner.RunMain(file);
            Assert.DoesNotContain("Main threw", output);
            Assert.Contains(file, output);
            // the 512 x 512 default leaves the 64 x 64 tile its default
            Assert.Contains("Tile size: 64 x 64", output);
        }
        finally
        {
            AppDomain.Unload(domain);
            File.Delete(file);
        }
    }
}
