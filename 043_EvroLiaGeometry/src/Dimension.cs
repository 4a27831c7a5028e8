namespace EvroLia.Geometry
{
    #region  Enum: Dimension

    public enum Dimension
    {
        /// <summary>
        /// Dimension of an intersection: a point, a piece of edge, an area.
        /// </summary>
        _0D = 0,
        _1D = 1,
        _2D = 2
    }

    #endregion
}
