namespace ImageGear.Formats.PDF
{
    public enum ImGearPDFContextFlags : int
    {
        /// <summary>
        /// The two ordering flags are separate bits and may be combined.
        /// </summary>
        PDF_ORDER = 2,
        XY_ORDER = 4,
        /// <summary>The order a text search reads words in: by position on the page.</summary>
        Search = XY_ORDER,
    }
}
