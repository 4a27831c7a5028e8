using System.Collections.Generic;
using EvroLia.Geometry;
using EvroLia.Messaging;
using Xunit;

namespace Tests.EvroLia;

public class GeometryTests
{
    [Fact]
    public void VectorOperations()
    {
        var a = new IntVector2D(1, 2);
        var b = new IntVector2D(3, 4);
        Assert.Equal(new IntVector2D(4, 6), a + b);
        Assert.Equal(11, a * b);
        Assert.Equal(-2, a % b);
        Assert.Equal(new IntVector2D(-2, 1), ~a);
        Assert.Equal(5.0, b.Norm(), 12);

        var d = new DoubleVector2D(0.5, 1.5);
        Assert.True(d + a == new DoubleVector2D(1.5, 3.5));
        Assert.True(DoubleVector2D.ArePerpendicular(new DoubleVector2D(1, 1), new DoubleVector2D(-2, 2)));
        Assert.True(DoubleVector2D.AreParallel(new DoubleVector2D(1, 2), new DoubleVector2D(-3, -6)));
        Assert.Equal(new IntVector2D(1, 2), (IntVector2D)d);
    }

    [Fact]
    public void RectangleOperations()
    {
        var r = new DoubleParaxialRectangle(0, 10, 0, 10);
        Assert.True(r.Intersects(new DoubleParaxialRectangle(5, 15, 5, 15), out short dim));
        Assert.Equal(2, dim);
        Assert.True(r.Intersects(new DoubleParaxialRectangle(10, 20, 0, 10), out dim));
        Assert.Equal(1, dim);
        Assert.True(r.Intersects(new DoubleParaxialRectangle(10, 20, 10, 20), out dim));
        Assert.Equal(0, dim);
        Assert.False(r.Intersects(new DoubleParaxialRectangle(11, 20, 0, 10), out dim));
        Assert.Equal(-1, dim);

        Assert.True(r.Encloses(new DoubleVector2D(5, 5), out bool boundary));
        Assert.False(boundary);
        Assert.False(r.Encloses(new DoubleVector2D(0, 5), out boundary));
        Assert.True(boundary);

        Assert.Equal(RelativePosition.OtherInThis, r.GetRelativePosition(new DoubleParaxialRectangle(2, 4, 2, 4), out PositionInformation info));
        Assert.True(info.ThisEnclosesOther());
        Assert.Equal(RelativePosition.PartialOverlap, r.GetRelativePosition(new DoubleParaxialRectangle(5, 15, 5, 15), out info));
        Assert.True(info.OtherEnclosesThisCorner[(int)Corners.BottomRight]);
        Assert.False(info.OtherEnclosesThisCorner[(int)Corners.TopLeft]);
        Assert.Equal(RelativePosition.Disjoint, r.GetRelativePosition(new DoubleParaxialRectangle(20, 30, 20, 30), out info));

        var ir = new IntParaxialRectangle(0, 10, 0, 20);
        Assert.True(ir.Intersects(new IntParaxialRectangle(10, 30, 20, 40), out dim));
        Assert.Equal(0, dim);
        var surrounding = IntParaxialRectangle.GetSurroundingRectangle(new[] { ir, new IntParaxialRectangle(-5, 1, 3, 30) });
        Assert.Equal("-5 10 0 30", surrounding.ToString());
    }

    [Fact]
    public void RelativePositionOfIntRectanglesFollowsCornerRules()
    {
        var r = new IntParaxialRectangle(0, 10, 0, 10);
        Assert.Equal(RelativePosition.Identical, r.GetRelativePosition(new IntParaxialRectangle(0, 10, 0, 10), out PositionInformation info));
        // all corners of this on the other's boundary, but not all of the other's on this
        Assert.Equal(RelativePosition.ThisInOther, r.GetRelativePosition(new IntParaxialRectangle(0, 10, 0, 20), out info));
        Assert.Equal(RelativePosition.Touching, r.GetRelativePosition(new IntParaxialRectangle(10, 20, 0, 10), out info));
        // the other encloses this rectangle's two right corners, this encloses none of the other's
        Assert.Equal(RelativePosition.PartialOverlap, r.GetRelativePosition(new IntParaxialRectangle(5, 15, -5, 15), out info));
        Assert.True(info.Distance == new DoubleVector2D(5, 0));
        Assert.Equal(RelativePosition.Disjoint, r.GetRelativePosition(new IntParaxialRectangle(11, 20, 0, 10), out info));
    }

    [Fact]
    public void TransformationOperations()
    {
        var rotate = new DoubleAffineTransformation2D(new DoubleMatrix2D(0, -1, 1, 0), new DoubleVector2D(1, 2), false);
        Assert.True(rotate * new DoubleVector2D(1, 0) == new DoubleVector2D(1, 3));
        Assert.Equal(new IntVector2D(1, 4), rotate * new IntVector2D(2, 0));

        var inverse = rotate.GetInverse();
        Assert.True(inverse * new DoubleVector2D(1, 3) == new DoubleVector2D(1, 0));
        Assert.True((rotate * inverse).IsIdentity());
        Assert.False((rotate * rotate).IsIdentity());
        Assert.True((rotate * rotate) * new DoubleVector2D(1, 0) == new DoubleVector2D(-2, 3));
    }

    [Fact]
    public void QuadtreeFindsPointsInsideWindow()
    {
        var points = new List<DoubleVector2D>();
        for (int i = 0; i < 10; i++)
            for (int j = 0; j < 10; j++)
                points.Add(new DoubleVector2D(i + 0.5, j + 0.5));
        var tree = new DoublePointQuadtree(new DoubleVector2D(5, 5), 5, 5, points);

        var window = new DoubleParaxialRectangle(2.5, 4.5, 2.5, 4.5);
        var inside = new List<DoubleVector2D>();
        tree.FindAllPointsInsideWindow(window, false, ref inside);
        Assert.Equal(new[] { new DoubleVector2D(3.5, 3.5) }, inside);

        var withBoundary = new List<DoubleVector2D>();
        tree.FindAllPointsInsideWindow(window, true, ref withBoundary);
        Assert.Equal(9, withBoundary.Count);
    }

    [Fact]
    public void InvalidShapesAreRefusedWithTheirHint()
    {
        var hint = Assert.Throws<Hint>(() => new DoubleParaxialRectangle(5, 5, 0, 10));
        Assert.Equal(HintType.RectangleDimensionInconsistent, hint.TypeOfHint);

        hint = Assert.Throws<Hint>(() => new IntParaxialRectangle(0, 10, 10, 5));
        Assert.Equal(HintType.PARALLELOGRAM_NOT_ORDERED_COUNTERCLOCKWISE, hint.TypeOfHint);

        // corners in the mirrored order
        hint = Assert.Throws<Hint>(() => new IntParallelogram(new IntVector2D(0, 0), new IntVector2D(0, 5), new IntVector2D(10, 0)));
        Assert.Equal(HintType.InvalidParallelogram, hint.TypeOfHint);
        Assert.Equal(HintCategory.Error, hint.CategoryOfHint);

        hint = Assert.Throws<Hint>(() => new DoubleParallelogram(0, 0, 0, 5, 10, 0));
        Assert.Equal(HintType.OrientationMismatch, hint.TypeOfHint);
    }

    [Fact]
    public void SingularMatrixCannotBeInverted()
    {
        var singular = new DoubleMatrix2D(1, 2, 2, 4);
        var hint = Assert.Throws<Hint>(() => new DoubleAffineTransformation2D(singular, new DoubleVector2D(1, 1), true));
        Assert.Equal(HintType.TrafoMatrixNotInvertible, hint.TypeOfHint);
        Assert.Throws<Hint>(() => DoubleMatrix2D.Inverse(singular));
    }

    [Fact]
    public void ToleranceComparisonsUseStrictBounds()
    {
        Assert.True(Constants.IsEqualWithTolerance(1.0, 1.0 + 1e-12));
        Assert.False(Constants.IsEqualWithTolerance(1.0, 1.5, 0.5));
        Assert.False(Constants.IsGreaterWithTolerance(1.0 + 1e-12, 1.0));
        Assert.True(Constants.IsGreaterEqualWithTolerance(1.0 - 1e-12, 1.0));
        Assert.Equal(-3, Constants.DoubleToInt(-2.5));
        Assert.Equal(3, Constants.DoubleToInt(2.5));
    }

    [Fact]
    public void RectifyOfAnAcuteParallelogramGivesARectangle()
    {
        var rectified = new DoubleParallelogram(0, 0, 10, 0, 3, 4).Rectify();
        Assert.Equal(0.0, DoubleVector2D.ScalarMultiply(rectified.E1, rectified.E2), 9);
    }

    [Fact]
    public void SurroundingRectangleInLocalSystemTakesTheFourthCorner()
    {
        var frame = new DoubleParallelogram(0, 0, 10, 0, 0, 10);
        var diamond = new DoubleParallelogram(5, 0, 10, 5, 0, 5);
        Assert.Equal(10.0, frame.GetSurroundingRectangleInLocalReferenceSystem(diamond).Bottom, 9);
    }

    [Fact]
    public void ShapeInsideAnotherSharingAnEdgeIsThisInOther()
    {
        var inner = new DoubleParallelogram(0, 2, 5, 2, 0, 8);
        Assert.Equal(RelativePosition.ThisInOther, inner.GetRelativePosition(new DoubleParaxialRectangle(0, 10, 0, 10), out PositionInformation info));
    }

    [Fact]
    public void ParaxialRectangleFromATurnedParallelogramKeepsItsExtents()
    {
        // orientation 90: E1 points down, E2 to the left
        var r = new DoubleParaxialRectangle(new DoubleParallelogram(10, 0, 10, 10, 0, 0));
        Assert.Equal("0 10 0 10", $"{r.Left} {r.Right} {r.Top} {r.Bottom}");
    }

    [Fact]
    public void QuadtreeTakesMoreCoincidentPointsThanItsCapacity()
    {
        var points = new List<DoubleVector2D>();
        for (int i = 0; i < 8; i++)
            points.Add(new DoubleVector2D(1, 1));
        var tree = new DoublePointQuadtree(new DoubleVector2D(5, 5), 5, 5, points);
        var found = new List<DoubleVector2D>();
        tree.FindAllPointsInsideWindow(new DoubleParaxialRectangle(0, 2, 0, 2), false, ref found);
        Assert.Equal(8, found.Count);
    }

    [Fact]
    public void VectorsEqualWithinToleranceFindEachOtherInAHashSet()
    {
        var set = new HashSet<DoubleVector2D> { new DoubleVector2D(0.1 + 0.2, 1) };
        Assert.Contains(new DoubleVector2D(0.3, 1), set);
    }

    [Fact]
    public void IntParaxialRectanglesOverlapWhenOnlyTheTopRightCornerIsInside()
    {
        var r = new IntParaxialRectangle(0, 10, 0, 10);
        Assert.Equal(RelativePosition.PartialOverlap, r.GetRelativePosition(new IntParaxialRectangle(5, 15, -5, 10), out PositionInformation info));
    }

    [Fact]
    public void IntRectangleWithItsFirstEdgeGoingUpRebuildsTheThirdCorner()
    {
        var r = new IntRectangle(new IntVector2D(0, 0), new IntVector2D(2, -2), new IntVector2D(2, 2));
        Assert.Equal(new IntVector2D(2, 2), r.P2);
    }

    [Fact]
    public void RegressionKeepsItsSlopeWhenTheFirstPointLiesOnTheMean()
    {
        var points = new List<IntVector2D> { new IntVector2D(0, 1), new IntVector2D(1, 0), new IntVector2D(2, 2) };
        IntVector2D.LinearRegression(0, points, out double start, out double slope, true);
        Assert.Equal(0.5, slope, 9);
        IntVector2D.LinearRegression(0, points.ConvertAll(p => new IntVector2D(p.Y, p.X)), out start, out slope, false);
        Assert.Equal(0.5, slope, 9);
    }

    [Fact]
    public void TwinShapesInsideAnotherSharingAnEdgeAreThisInOther()
    {
        Assert.Equal(RelativePosition.ThisInOther, new DoubleParaxialRectangle(0, 5, 2, 8).GetRelativePosition(new DoubleParaxialRectangle(0, 10, 0, 10), out PositionInformation info));
        Assert.Equal(RelativePosition.ThisInOther, new IntParaxialRectangle(0, 5, 2, 8).GetRelativePosition(new IntParaxialRectangle(0, 10, 0, 10), out info));
        Assert.Equal(RelativePosition.ThisInOther, new IntParallelogram(0, 2, 5, 2, 0, 8).GetRelativePosition(new IntParallelogram(0, 0, 10, 0, 0, 10), out info));
    }

    [Fact]
    public void IntParaxialRectangleFromATurnedParallelogramKeepsItsExtents()
    {
        var r = new IntParaxialRectangle(new IntVector2D(10, 0), new IntVector2D(10, 10), new IntVector2D(0, 0));
        Assert.Equal("0 10 0 10", $"{r.Left} {r.Right} {r.Top} {r.Bottom}");
    }
}
