using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.CAD;
using Xunit;

namespace Tests.Vector;

// The CAD formats go in front of the filter list, as the programs do, and out again afterwards. The engine
// behind the pages is the stand-in, which refuses activation, so a page gets as far as starting the engine.
public class CadPageTests
{
    [Fact]
    public void DwgMadeHereIsDetectedAndItsPageStopsAtTheEnginesActivation()
    {
        ImGearFileFormats.Filters.Insert(0, ImGearCAD.CreateDWGFormat());
        try
        {
            // A DWG starts with its version: AC1015 is the 2000 format.
            byte[] dwg = System.Text.Encoding.ASCII.GetBytes("AC1015\0\0\0\0\0\0");
            using (MemoryStream stream = new MemoryStream(dwg))
            {
                Assert.Equal(ImGearFormats.DWG, ImGearFileFormats.Detect(stream).FormatId);
                stream.Position = 0;
                ImGearException refused = Assert.Throws<ImGearException>(() => ImGearFileFormats.LoadPage(stream, 0));
                Assert.Equal(ImGearErrorCodes.RT_SHARPVECT_FAILED, refused.ErrorCode);
            }
            ImGearException created = Assert.Throws<ImGearException>(() => new ImGearDWGPage());
            Assert.Equal(ImGearErrorCodes.RT_SHARPVECT_FAILED, created.ErrorCode);
        }
        finally
        {
            ImGearFileFormats.Filters.Remove(ImGearFormats.DWG);
        }
    }
}
