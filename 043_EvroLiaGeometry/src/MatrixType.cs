/*
 * Enumerates matrix kinds: unknown, rotation, shear along x or y, and scale.
 */
namespace EvroLia.Geometry
{
    #region  Enum: MatrixType

    public enum MatrixType
    {
        Unknown,
        Rotation,
        Shear_x,
        Shear_y,
        Scale
    }

    #endregion
}
