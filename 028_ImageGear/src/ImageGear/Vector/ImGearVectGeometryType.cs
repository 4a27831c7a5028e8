namespace ImageGear.Vector
{
    /// <summary>How a geometry entity's points form primitives.</summary>
    public enum ImGearVectGeometryType
    {
        /// <summary>Every three points form a triangle.</summary>
        TRIANGLES,
    }
}
