namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Specifies the style of an annotation's border.
    /// </summary>
    public enum AnnotationBorderStyle
    {
        /// <summary>
        /// A solid rectangle that surrounds the annotation.
        /// </summary>
        SOLID = 1,
        /// <summary>
        /// A dashed rectangle that surrounds the annotation.
        /// </summary>
        DASHED,
        /// <summary>
        /// A beveled effect around the annotation.
        /// </summary>
        BEVELED,
        /// <summary>
        /// A "recessed" effect around the annotation.
        /// </summary>
        INSET,
        /// <summary>
        /// A single line drawn under the annotation.
        /// </summary>
        UNDERLINE
    }
}
