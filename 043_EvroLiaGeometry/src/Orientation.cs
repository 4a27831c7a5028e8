/*
 * Enumerates orientations whose values equal their angle in degrees, plus -1 unknown and 1000
 * non-paraxial.
 */
namespace EvroLia.Geometry
{
    #region  Enum: Orientation

    public enum Orientation
    {
        Unknown = -1,
        Orientation_0 = 0,
        Orientation_90 = 90,
        Orientation_180 = 180,
        Orientation_270 = 270,
        NonParaxial = 1000
    }

    #endregion
}
