using System.Linq;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.GeometryPostprocessing;
using EvroLia.LogicalLayout;
using Xunit;

namespace Tests.EvroLiaText;

public class GeometryPostprocessingTests
{
    private static TextLineSegment SegmentWithWords(params string[] lines)
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, lines));
        var segment = TextDocuments.FirstSegment(page);
        new WordGenerator(segment.Characters.Select(c => c.Proposals[0]).ToList()).GenerateLogicalWordsOfSegment(segment, Language.English);
        return segment;
    }

    private static int[] Corners(IntParallelogram g) => new[] { g.P0.X, g.P0.Y, g.P1.X, g.P1.Y, g.P2.X, g.P2.Y };

    [Fact]
    public void LineSystemAndOutputCharacterBoxes()
    {
        // baseline at y = 100, letters 12 wide; the boxes of size 20 type are 16 high (84 to 100)
        var segment = SegmentWithWords("Hello World");

        LineSystem lineSystem = new LineSystemGenerator(segment).ComputeLineSystemData();
        var hello = new OutputGenerator(segment.Words[0]).ComputeOutputCharGeometries();

        Assert.Equal(50, lineSystem.BaseLineStart.X, 6);
        Assert.Equal(100, lineSystem.BaseLineStart.Y, 6);
        Assert.Equal(132, lineSystem.BaseLineDirection.X, 6);     // the segment's width
        Assert.Equal(0, lineSystem.BaseLineDirection.Y, 6);
        Assert.Equal(16, lineSystem.CapitalHeight, 6);          // the mean height of the capitals H and W
        Assert.Equal(16 / 0.78, lineSystem.PointSize, 6);
        Assert.Equal("Hello", new string(hello.Select(c => c.Code(0)).ToArray()));
        Assert.Equal(new[] { 62, 84, 74, 84, 62, 100 }, Corners(hello[1].Geometry));
        Assert.NotSame(segment.Words[0].Symbols[1].ParentCharacter, hello[1]);
    }

    [Fact]
    public void ANonSpacingMarkSharesTheBoxOfItsLetter()
    {
        // e followed by a combining acute accent, each given its own 12 wide box by the PDF
        var segment = SegmentWithWords("cafe\u0301s");

        var output = new OutputGenerator(segment.Words[0]).ComputeOutputCharGeometries();

        Assert.Equal(new[] { 86, 84, 110, 84, 86, 100 }, Corners(output[3].Geometry));   // e reaches over the mark
        Assert.Equal(new[] { 86, 84, 110, 84, 86, 100 }, Corners(output[4].Geometry));   // the mark moves back onto e
        Assert.Equal(new[] { 110, 84, 122, 84, 110, 100 }, Corners(output[5].Geometry)); // s stays
    }

    [Fact]
    public void ASegmentWithoutWordsTakesItsLineSystemFromItsBox()
    {
        var segment = TextDocuments.FirstSegment(TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "Box")));

        LineSystem lineSystem = new LineSystemGenerator(segment).ComputeLineSystemData();

        // box height 16: point size 1.3 * 16, capital height 78 % of it, baseline 78 % down the box
        Assert.Equal(84 + 0.78 * 16, lineSystem.BaseLineStart.Y, 6);
        Assert.Equal(0.78 * 1.3 * 16, lineSystem.CapitalHeight, 6);
        Assert.Equal(1.3 * 16, lineSystem.PointSize, 6);
    }
}
