namespace ImageGear.Display
{
    /// <summary>
    /// The ImGearContrastSettings Structure.
    /// </summary>
    ///
    ///	<remarks>
    /// The ImGearContrastSettings structure holds ImGearContrastSettings structures.
    /// 
    /// Contrast, brightness and gamma settings.The values should range from 0 to 2
    /// where, 0 is no effect at all. 1 is the default constrast, brightness and gamma. > 1 is increase and < 1 decrease. 
    ///	</remarks>
    ///		
    /// <since>ImageGear .NET 25.1.23.3012.2690</since>
    public struct ImGearContrastSettings : IImGearContrastSettings
    {
        /// <summary>
        /// Creats default ImGearContrastSettings
        /// </summary>
        /// <returns>Default ImGearContrastSettings</returns>
        ///	<remarks>
        /// Creats default ImGearContrastSettings where Contrast = 1, Brightness = 0 and Gamma = 1
        ///	</remarks>
        /// 
        /// <since>ImageGear .NET 25.1.23.3012.2690</since>
        public static ImGearContrastSettings CreateDefault()
        {
            // Brightness defaults to 0 rather than 1 because it is an offset, while contrast and
            // gamma are factors whose neutral value is 1.
            var backgroundAttributes = new ImGearContrastSettings()
            {
                Contrast = 1.0,
                Brightness = 0.0,
                Gamma = 1.0
            };

            return backgroundAttributes;
        }

        /// <summary>
        /// Copies the contrast settings from the passed structure 
        /// </summary>
        /// 
        ///	<remarks>
        ///	    This function copies the contrast settings from the passed structure.
        ///	</remarks>
        ///	
        /// <since>ImageGear .NET 25.1.23.3012.2690</since>
        public void CopyFrom(IImGearContrastSettings value)
        {
            // Values are copied as they are, with no clamping to the 0 to 2 range described above.
            Contrast = value.Contrast;
            Brightness = value.Brightness;
            Gamma = value.Gamma;
        }

        ///<summary>
        /// Gets or sets the Contrast
        ///</summary>
        ///
        /// <remarks> 
        /// This Contrast property retrieves or sets the Contrast on the ImGearView Control. 0 is no effect at all. 1 is the default constrast and > 1 is increase and < 1 decrease. 
        /// </remarks>
        /// 
        /// <since>ImageGear .NET 25.2.5.4207.2001</since>
        public double Contrast { get; set; }

        /// <summary>
        /// The backing fields start at 0 in a default-constructed struct, so new
        /// ImGearContrastSettings() gives contrast 0 and gamma 0, not the defaults; use
        /// CreateDefault for neutral settings.
        /// </summary>
        private double _brightness;

        ///<summary>
        /// Gets or sets the Brightness
        ///</summary>
        ///
        /// <remarks> 
        /// This Brightness property retrieves or sets the Brightness on the ImGearView Control.  0 is no effect at all. 0 is the default brightness, > 0 is increase and < 0 decrease. 
        /// </remarks>
        /// 
        /// <since>ImageGear .NET 25.2.5.4207.2001</since>
        public double Brightness
        {
            get { return _brightness; }
            set { _brightness = value; } 
        }

        private double _gamma;

        ///<summary>
        /// Gets or sets the Gamma
        ///</summary>
        ///
        /// <remarks> 
        /// This Gamma property retrieves or sets the Gamma on the ImGearView Control. 0 is no effect at all. 1 is the default gamma, > 1 is increase and < 1 decrease. 
        /// </remarks>
        /// 
        /// <since>ImageGear .NET 25.2.5.4207.2001</since>
        public double Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }
    } // public struct ImGearContrastSettings : IImGearContrastSettings
} // namespace ImageGear.Display
