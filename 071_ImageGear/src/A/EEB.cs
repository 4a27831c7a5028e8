namespace A
{
    /// <summary>
    /// The kind of resolution a vector page reports for its image data (ImGearVectorPage.LC); the office pages
    /// answer with their PDF page's value, or one of their own when they have none.
    /// </summary>
    internal enum EEB
    {
        DEFAULT = 0,
        BlackAndWhite = 1,
        Power = 2,
        NOT_SUPPORTED = 3,
    }
}
