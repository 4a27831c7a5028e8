namespace ImageGear.Processing.ImageClean
{
    /// <summary>
    /// Determines the options of the RemoveDotLines function. Refer to ImageGear.Processing.ImageClean.ImGearIC.RemoveDotLines.
    /// </summary>
    public sealed class ImGearICDotLineOptions
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ImGearICDotLineOptions()
        {
            // MinDiameter and MaxDiameter are measured in this unit, so a change of Unit needs
            // both values rescaled with it.
            this.Unit = ImGearICUnits.MM;
            // Dots are matched by diameter between 1.0 and 3.0 in Unit, so MinDiameter should stay
            // below MaxDiameter.
            this.MinDiameter = 1.0;
            this.MaxDiameter = 3.0;
            this.Direction = ImGearICDirection.HORIZONTAL;
            // At least four dots in a row are needed by default before they are treated as a
            // dotted line.
            this.MinNumber = 4;
        }

        /// <summary>
        /// The Minimum diameter of another COMPONENT. Dot must be a component, so the same black area. 0.5 MM usually not possible.
        /// </summary>
        public double MinDiameter;
        /// <summary>
        /// The Maximum diameter of another COMPONENT. Dot must be a component, so the same black area.
        /// </summary>
        public double MaxDiameter;
        /// <summary>
        /// The minimum number of copies.
        /// </summary>
        public int MinNumber;
        /// <summary>
        /// Selects the dot diameters. ImGearICUnits.INCH or ImGearICUnits.MM.
        /// </summary>
        public ImGearICUnits Unit;
        /// <summary>
        /// Selects the direction in which the dots go in rows. <br />
        /// by default this value set to ImGearICDirection.HORIZONTAL.
        /// </summary>
        public ImGearICDirection Direction;
    }
}
