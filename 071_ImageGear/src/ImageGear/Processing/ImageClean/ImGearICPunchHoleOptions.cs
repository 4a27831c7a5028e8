namespace ImageGear.Processing.ImageClean
{
    /// <summary>
    /// Determines the special options of the RemovePunchHoles function. Refer to ImageGear.Processing.ImageClean.ImGearIC.RemovePunchHoles.
    /// </summary>
    public sealed class ImGearICPunchHoleOptions
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ImGearICPunchHoleOptions()
        {
            // Diameters are read in this unit, so changing Unit without rescaling MinDiameter and
            // MaxDiameter changes which holes match, for example 4 to 8 read as inches instead of
            // millimetres.
            this.Unit = ImGearICUnits.MM;
            // Accuracy is a percentage, so the default of 80 lies in the 0 to 100 range.
            this.Accuracy = 80;
            // The aspect window 0.95 to 1.05 keeps MinAspect at or below 1 and MaxAspect at or
            // above 1, so a perfect circle with aspect 1.0 always falls inside it.
            this.MinAspect = 0.95;
            this.MaxAspect = 1.05;
            // The default diameter window is 4.0 to 8.0 in Unit; MinDiameter should stay below
            // MaxDiameter or the window is empty.
            this.MinDiameter = 4.0;
            this.MaxDiameter = 8.0;
        }

        /// <summary>
        /// The Minimum diameter for hole. The strength of the RemovePunchHoles function depends, to a great extent, on this parameter.<br />
        /// </summary>
        public double MinDiameter;
        /// <summary>
        /// The Maximum diameter for hole. The strength of the RemovePunchHoles function depends, to a great extent, on this parameter.<br />
        /// </summary>
        public double MaxDiameter;
        /// <summary>
        /// The minimum aspect ratio of possible punch holes. Usually a punch hole is a circle and the minAspectRatio = 0.95. Refer to [MSDN: Aspect Ratio Filter](http://msdn.microsoft.com/en-us/library/office/ff573949.aspx).
        /// </summary>
        public double MinAspect;
        /// <summary>
        /// The maximum aspect ratio of possible punch holes. Usually a punch hole is a circle and the maxAspectRatio = 1.05. Refer to [MSDN: Aspect Ratio Filter](http://msdn.microsoft.com/en-us/library/office/ff573949.aspx).
        /// </summary>
        public double MaxAspect;
        /// <summary>
        /// Accuracy of the function in per cents.
        /// The value is set by default to 80% (<b>Recommended</b>).
        /// </summary>
        public int Accuracy;
        /// <summary>
        /// Determines the measurement unit for the minimum and maximum diameters values.
        /// The value is set by default to ImGearICUnits.MM
        /// </summary>
        public ImGearICUnits Unit;
    }
}
