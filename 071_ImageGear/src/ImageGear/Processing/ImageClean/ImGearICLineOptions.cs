namespace ImageGear.Processing.ImageClean
{
    /// <summary>
    /// Determines the options of the RemoveLines function. Refer to ImageGear.Processing.ImageClean.ImGearIC.RemoveLines.
    /// </summary>
    public sealed class ImGearICLineOptions
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ImGearICLineOptions()
        {
            // MaxBreak, MaxWidth and MinLength are all read in this unit, so they must be rescaled
            // together if Unit changes.
            this.Unit = ImGearICUnits.MM;
            // The gap and width defaults of 1.0 follow the field notes, which require values above
            // 0.
            this.MaxBreak = 1.0;
            this.MaxWidth = 1.0;
            this.Direction = ImGearICDirection.HORIZONTAL;
            // A MinLength of 10.0 matches the European line recommendation; the notes warn that
            // smaller values may remove signature strokes and larger ones may leave lines in
            // place.
            this.MinLength = 10.0;
        }

        /// <summary>
        /// Maximum length of gap between lines.<br />
        /// The value must be more than 0. Usually 1 mm.
        /// </summary>
        public double MaxBreak;
        /// <summary>
        /// The maximum line width. The value must be more than 0.<br />
        /// <b>Recommended</b> 1 MM usually enough for standard documents 200/300/600 DPI.
        /// </summary>
        public double MaxWidth;
        /// <summary>
        /// The minimum line length. The value must be more than 0.<br />
        /// <b>Recommended</b>: For Europe 10 MM for lines and 20 MM for frame.<br />
        /// For US - 25 MM for lines and 50 MM for frame.<br />
        /// Remember: - The small MinLength value will lead to that line can turn out the result of signature.
        /// And the big MinLength value will lead to that the lines will be not completely removed.
        /// </summary>
        public double MinLength;
        /// <summary>
        /// Determines the direction of lines. It is HORIZONTAL or VERTICAL.<br />
        /// By default this option set to HORIZONTAL.
        /// </summary>
        public ImGearICDirection Direction;
        /// <summary>
        /// Selects the gap and width values - ImGearICUnits.MM or ImGearICUnits.INCH.
        /// </summary>
        public ImGearICUnits Unit;
    }
}
