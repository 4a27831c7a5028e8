namespace EvroLia.Geometry
{
    #region  Enum: Corners

    public enum Corners
    {
        /// <summary>
        /// Index into the corner arrays of PositionInformation, in the order P0..P3.
        /// </summary>
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }

    #endregion
}
