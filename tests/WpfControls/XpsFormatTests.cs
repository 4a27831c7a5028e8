using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.WPF.XPS;
using Xunit;

namespace Tests.WpfControls;

// The XPS format the WPF viewer (033) registers at its start, found as a file is opened (no WPF needed up to here:
// reading the package itself is WPF's): a stream is taken for XPS by its zip signature "PK", and the stream is left
// at its start for the loader.
public class XpsFormatTests
{
    private static IImGearFormat Find(ImGearFileFilters filters, byte[] data, out long position)
    {
        App.Core.MetadataHeadHolder info = new App.Core.MetadataHeadHolder();
        using (MemoryStream stream = new MemoryStream(data))
        using (Palettes.BinaryStream binary = Palettes.BinaryStream.OpenStream(stream))
        {
            IImGearFormat format = ImGearFileFormats.FindFormat(binary, new ImGearLoadOptions { Filters = filters }, ref info);
            position = stream.Position;
            return format;
        }
    }

    [Fact]
    public void ARegisteredXpsFormatTakesAZipPackageAndNothingElse()
    {
        ImGearFileFilters filters = new ImGearFileFilters();
        filters.Add(ImGearXPS.CreateXPSFormat());

        IImGearFormat format = Find(filters, new byte[] { (byte)'P', (byte)'K', 3, 4, 20, 0, 0, 0 }, out long position);
        Assert.Equal(ImGearFormats.XPS, format.FormatId);
        Assert.Equal(0, position);

        // "%PDF" and "QK" are no package: nothing in the filters takes them
        Assert.Throws<ImGearException>(() => Find(filters, new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', 0, 0, 0, 0 }, out _));
        Assert.Throws<ImGearException>(() => Find(filters, new byte[] { (byte)'Q', (byte)'K', 3, 4, 0, 0, 0, 0 }, out _));
    }
}
