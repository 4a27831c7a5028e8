using ImageGear.ART;
using ImageGear.Core;
using Xunit;

namespace Tests.WpfAnnotator;

// The points the WPF annotator's mark tool collects while a multi-point mark is drawn (no WPF needed): a new point
// that comes back onto an earlier one closes the loop there when the loop is not a thin sliver.
public class AnnotatorPointsTests
{
    private static A.MarkPointCollector Collect(params int[] xy)
    {
        A.MarkPointCollector points = new A.MarkPointCollector();
        points.J(xy[0], xy[1]);
        for (int i = 2; i < xy.Length; i += 2)
            points.P(xy[i], xy[i + 1], false);
        return points;
    }

    [Fact]
    public void APointBackOnAnEarlierVertexClosesTheLoopThere_UnlessTheLoopIsTooRound()
    {
        ImGearARTMark mark = null;

        // (0,0) (10,0) (10,10) (0,10) and then (10,1), within 2 of (10,0): perimeter^2/area is about 22
        A.MarkPointCollector closing = Collect(0, 0, 10, 0, 10, 10, 0, 10, 10, 1);
        Assert.True(closing.L(10, 1, 2, 10, ref mark, ImGearARTMarkType.Polyline));
        Assert.Equal(new[] { new ImGearPoint(0, 0), new ImGearPoint(10, 0) }, closing.G);

        // the same loop against a limit it does not exceed stays open, every point kept
        A.MarkPointCollector open = Collect(0, 0, 10, 0, 10, 10, 0, 10, 10, 1);
        Assert.False(open.L(10, 1, 2, 30, ref mark, ImGearARTMarkType.Polyline));
        Assert.Equal(5, open.G.Length);

        // no earlier vertex within reach: nothing to close
        A.MarkPointCollector far = Collect(0, 0, 10, 0, 10, 10, 0, 10, 5, 5);
        Assert.False(far.L(5, 5, 2, 10, ref mark, ImGearARTMarkType.Polyline));
    }

    // a square loop of side 10 drawn far along the mark from its first point: its own area (100, perimeter^2/area
    // about 15) decides, not the fan back to point 0
    [Fact]
    public void ALoopDrawnFarFromTheFirstPointClosesOnItsOwnArea()
    {
        ImGearARTMark mark = null;
        A.MarkPointCollector points = Collect(-1000, 0, 100, 0, 110, 0, 110, 10, 100, 10, 100, 1);
        Assert.True(points.L(100, 1, 2, 12, ref mark, ImGearARTMarkType.Polyline));
        Assert.Equal(new[] { new ImGearPoint(-1000, 0), new ImGearPoint(100, 0) }, points.G);
    }
}
