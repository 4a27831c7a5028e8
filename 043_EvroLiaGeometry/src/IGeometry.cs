/*
 * Declares a marker interface IGeometry, its generic form and a Compass enum of eight directions.
 * The generic form exposes bounds, corners, center and origin, an enclosure test for a point, and
 * relative-position tests against four window shapes.
 */
using EvroLia.Serialization;

namespace EvroLia.Geometry
{
    #region Interfaces IGeometry

    public enum Compass
    {
        NorthWest,
        NorthEast,
        SouthWest,
        SouthEast,
        East,
        South,
        West,
        North
    }

    public interface IGeometry
    {
    }

    public interface IGeometry<TNumberType, TPointType> : IGeometry
    {
        TNumberType Left { get; }
        TNumberType Right { get; }
        TNumberType Top { get; }
        TNumberType Bottom { get; }
        TPointType TopLeft { get; }
        TPointType TopRight { get; }
        TPointType BottomLeft { get; }
        TPointType BottomRight { get; }
        /// <summary>
        /// Always a DoubleVector2D whatever TPointType is, so integer shapes report a double
        /// center.
        /// </summary>
        DoubleVector2D Center { get; }
        TPointType Origin { get; }
        int NumberOfCorners { get; }


        bool Encloses(TPointType P, out bool boundary);

        /// <summary>
        /// SimpleQuery calls this with its window as other and reads only the filled
        /// PositionInformation.
        /// </summary>
        RelativePosition GetRelativePosition(DoubleParaxialRectangle other, out PositionInformation info);

        RelativePosition GetRelativePosition(IntParaxialRectangle other, out PositionInformation info);

        RelativePosition GetRelativePosition(DoubleParallelogram other, out PositionInformation info);

        RelativePosition GetRelativePosition(IntParallelogram other, out PositionInformation info);
    }


    #endregion
}
