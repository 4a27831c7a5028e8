namespace ImageGear.Vector
{
    /// <summary>
    /// The line type patterns ImGearVectorData.GetLinetypeIndex takes (an int, as the vector engine
    /// takes it); CONTINUOUS, the solid line, is 0.
    /// </summary>
    internal static class ImGearVectLineTypePattern
    {
        internal const int CONTINUOUS = 0;
    }
}
