/*
 * Enumerates how one shape relates to another, from disjoint or touching to containment.
 */
namespace EvroLia.Geometry
{
    #region Enum RelativePosition

    public enum RelativePosition
    {
        Unknown,
        Disjoint,
        Identical,
        OtherInThis,
        PartialOverlap,
        ThisInOther,
        Touching
    }

    #endregion
}
