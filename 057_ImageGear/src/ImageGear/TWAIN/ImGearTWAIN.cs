namespace ImageGear.TWAIN
{
	#region enums

    /// <summary>
    /// Specifies a vertical line classification method used to hide non-text artifacts associated with hole punch and binding regions around the edges of text-based images being scanned.
    /// </summary>
    public enum ImGearOverscanModes
    {
        /// <summary>
        /// Overscan operations are disabled.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Overscan classification is automatically selected.
        /// </summary>
        AUTO = 1,
        /// <summary>
        /// Overscan mode is defined as removing vertical lines using a classification method based on any vertical lines starting and/or ending near the top or bottom edges of the page.
        /// </summary>
        TOPBOTTOM = 2,
        /// <summary>
        /// Overscan mode is defined as removing vertical lines using a classification method based on any vertical lines starting and/or ending near the left or right edges of the page.
        /// </summary>
        LEFTRIGHT = 3,
        /// <summary>
        /// Overscan mode is defined as removing vertical lines using a classification method based on any vertical lines near any of the edges of the page.
        /// </summary>
        ALL = 4
    }

	/// <summary>
	/// Specifies the amount of rotation.
	/// </summary>
	public enum ImGearOrientation
	{
		/// <summary>
		/// Zero degree rotation
		/// </summary>
		ROT0   = 0,
		/// <summary>
		/// 90 degree rotation
		/// </summary>
		ROT90  = 1,
		/// <summary>
		/// 180 degree rotation
		/// </summary>
		ROT180 = 2,
		/// <summary>
		/// 270 degree rotation
		/// </summary>
		ROT270 = 3,
		/// <summary>
		/// Page width will be printed along the top of the page
		/// </summary>
		PORTRAIT  = 0,
		/// <summary>
		/// Page width will be printed along the side of the page
		/// </summary>
		LANDSCAPE = 3
	}

	/// <summary>
	/// The units of measurement for the page or frame.
	/// </summary>
	public enum ImGearUnits 
	{
		/// <summary>
		/// one inch
		/// </summary>
		INCHES		 = 0,
		/// <summary>
		/// centimeters
		/// </summary>
		CENTIMETERS	 = 1, 
		/// <summary>
		/// picas
		/// </summary>
		PICAS		 = 2,
		/// <summary>
		/// points, 1/72 inch
		/// </summary>
		POINTS		 = 3, 
		/// <summary>
		/// TWIPS, 1/1440 inch
		/// </summary>
		TWIPS		 = 4,  
		/// <summary>
		/// dpi
		/// </summary>
		PIXELS       = 5
	}

	/// <summary>
	/// The type of noise filtering that should be done during acquisition.
	/// </summary>
	public enum ImGearNoiseFilter 
	{
		/// <summary>
		/// Noise filtering is turned off.
		/// </summary>
		NONE = 0,
		/// <summary>
		/// Noise filtering is performed on the host only if the Data Source does not support it.
		/// </summary>
		AUTO = 1,
		/// <summary>
		/// Noise filtering is performed by the source.
		/// </summary>
		LONEPIXEL = 2,
		/// <summary>
		/// Noise filtering is done by a host based method based on majority rules.
		/// </summary>
		MAJORITYRULE = 3
	}


	/// <summary>  
	/// The display type used with TWEI_PRINTERMODE (multi-string printer).
	/// </summary>
	public enum ImGearPrinterModes 
	{
		/// <summary>
		/// The entire string is displayed in one +1 operation.
		/// </summary>
		SINGLESTRING = 0,
		/// <summary>
		/// The strings are displayed in multiple +1 operations. For example, multiple lines or columns.
		/// </summary>
		MULTISTRING = 1,
		/// <summary>
		/// The entire string is displayed in one +1 operation. For example, multiple lines in a grouped structure.
		/// </summary>
		COMPOUNDSTRING = 2
	}

	/// <summary>
	/// Returns the method of capturing the image.
	/// </summary>
	public enum ImGearXferType 
	{
		/// <summary>
		/// DT_IMAGEINFO in memory.
		/// </summary>
		NATIVE = 0,
		/// <summary>
		/// Image data is in a file on disk.
		/// </summary>
		FILE = 1,
		/// <summary>
		/// Image data in memory.
		/// </summary>
		MEMORY = 2,
		/// <summary>
		/// Image data in a file on disk that was created using the application's File System callbacks.
		/// </summary>
		FILE2 = 3
	}

	/// <summary>
	/// Messages used for the ICAP_XXX Get, GetCurrent, GetDefault, Set and Reset operations on ImGearTWAINSource.
	/// </summary>
	public enum ImGearMessages
	{
		/// <summary>
		/// A message used to refer to a specifc setting
		/// </summary>
		GET		    = 1,
		/// <summary>
		/// A message used to refer to the current setting
		/// </summary>
		GETCURRENT	= 2,
		/// <summary>
		/// A message used to refer to the default settings
		/// </summary>
		GETDEFAULT	= 3,
		/// <summary>
		/// A message used to set the setting
		/// </summary>
		SET		    = 6,
		/// <summary>
		/// A message used to reset the setting
		/// </summary>
		RESET		= 7,
	};

    /// <summary>
    /// Identifies the power supply used by the device.
    /// </summary>
    public enum ImGearPowerSupply
    {
        /// <summary>
        /// Device is powered by the mains (AC Power)
        /// </summary>
        EXTERNAL = 0,
        /// <summary>
        /// Device is being powered by a rechargeable or non-rechargeable battery. Note: deprecated for TWAIN 1.9
        /// </summary>
        BATTERY = 1,
    }

    /// <summary>
    /// Identifies the light source type that is currently active.
    /// </summary>
    public enum ImGearLightSource
    {
        /// <summary>
        /// Red light source(s) (e.g. CRT display)
        /// </summary>
        RED = 0,
        /// <summary>
        /// Green light source(s) (e.g. CRT display)
        /// </summary>
        GREEN = 1,
        /// <summary>
        /// Blue light source(s) (e.g. CRT display)
        /// </summary>
        BLUE = 2,
        /// <summary>
        /// No specific light source (e.g. fixed or no illumination)
        /// </summary>
        NONE = 3,
        /// <summary>
        /// White light source(s) for luminance/illuminance calculations (e.g. Lux or lm sensors)
        /// </summary>
        WHITE = 4,
        /// <summary>
        /// UV light source(s) (e.g. money counting)
        /// </summary>
        UV = 5,
        /// <summary>
        /// IR light source(s) (e.g. OCR)
        /// </summary>
        IR = 6
    }

    /// <summary>
    /// Identifies the light source path that is currently active.
    /// </summary>
    public enum ImGearLightPath
    {
        /// <summary>
        /// Device using reflective react light source
        /// </summary>
        REFLECTIVE = 0,
        /// <summary>
        /// Device using transmissive react light source
        /// </summary>
        TRANSMISSIVE = 1
    }

    /// <summary>
    /// Specifies a patch code.
    /// </summary>
    public enum ImGearPatchCode
    {
        /// <summary>
        /// Patch code 1
        /// </summary>
        PATCH1 = 0,
        /// <summary>
        /// Patch code 2
        /// </summary>
        PATCH2 = 1,
        /// <summary>
        /// Patch code 3
        /// </summary>
        PATCH3 = 2,
        /// <summary>
        /// Patch code 4
        /// </summary>
        PATCH4 = 3,
        /// <summary>
        /// Patch code 6
        /// </summary>
        PATCH6 = 4,
        /// <summary>
        /// Patch code T
        /// </summary>
        PATCHT = 5
	}

    /// <summary>
    /// Specifies a pixel flavor.
    /// </summary>
    public enum ImGearPixelFlavor
    {
        /// <summary>
        /// CHOCOLATE: ON (lit) is a 0 bit
        /// </summary>
        CHOCOLATE = 0,        
        /// <summary>
        /// VANILLA: ON (lit) is a 1 bit
        /// </summary>
        VANILLA = 1
    }

    #endregion  // enums

    #region Delegates and EventHandlers

	/// <summary>  
	/// Represents the method that will be called upon transferring an image.
	/// </summary>
	public delegate void ImGearTWAINAfterPageEventHandler( object sender, ImGearTWAINAfterPageEventArgs e );
	/// <summary>
	/// Represents the method that will be called prior to transferring an image.
	/// </summary>
	public delegate void ImGearTWAINBeforePageEventHandler( object sender, ImGearTWAINBeforePageEventArgs e );
    #endregion

}
