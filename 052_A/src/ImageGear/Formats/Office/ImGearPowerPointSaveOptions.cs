namespace ImageGear.Formats.Office
{
  /// <summary>
  /// Save options. Allows to configure how to save an image.
  /// </summary>
  /// <remarks>Use this class to select in which MS PowerPoint format the images will be saved to.</remarks>
  public class ImGearPowerPointSaveOptions : ImGearSaveOptions
  {
    /// <summary>
    /// Left unset, this holds the default value of the enum.
    /// </summary>
    private ImGearPowerPointFormats powerpointFormat;
    
    /// <summary>
    /// Creates a new instance of the <see cref="ImGearPowerPointSaveOptions"/> class.
    /// </summary>
    public ImGearPowerPointSaveOptions()
    {
    }

    /// <summary>
    /// Gets or sets the Power Point file format version.
    /// </summary>
    /// <value>PowerPoint save format (one of <see cref="ImGearPowerPointFormats"/> constants).</value>
    public ImGearPowerPointFormats PowerPointFileFormat
    {
        get
        {
            return powerpointFormat;
        }

        set
        {
            powerpointFormat = value;
        }
    }
  }
}
