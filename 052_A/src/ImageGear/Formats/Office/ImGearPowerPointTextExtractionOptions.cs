using System.Text;

namespace ImageGear.Formats.Office
{
  /// <summary>
  /// Contains options for text extraction from powerpoint files
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Im", Justification = "We have own naming rules.")]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This is logical groupping.")]
  public class ImGearPowerPointTextExtractionOptions
  {
    private ImGearPowerPointTextExtractionMethod method;
    private Encoding encoding;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ImGearPowerPointTextExtractionOptions"/> class. Sets the <see cref="ImGearPowerPointTextExtractionOptions.#ctor">Default</see> Method property.
    /// </summary>
    public ImGearPowerPointTextExtractionOptions()
      : this( ImGearPowerPointTextExtractionMethod.ParagraphOrder, Encoding.UTF8 )
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="ImGearPowerPointTextExtractionOptions"/> class with specified Method property.
    /// </summary>
    /// <param name="extractionMethod">PowerPoint text extraction method</param>>
    /// <param name="extractionEncoding">Encoding to use for text extraction</param>
    public ImGearPowerPointTextExtractionOptions( ImGearPowerPointTextExtractionMethod extractionMethod, Encoding extractionEncoding )
    {
      this.ExtractionMethod = extractionMethod;
      // The encoding is stored as given, without a null check.
      this.ExtractionEncoding = extractionEncoding;
    }
    
    /// <summary>
    /// Gets or sets the powerpoint text extraction method.
    /// </summary>
    /// <value>Sets the extraction method property.</value>
    public ImGearPowerPointTextExtractionMethod ExtractionMethod
    {
      get { return method; }
      set { method = value; }
    }

    /// <summary>
    /// Gets or sets the powerpoint text extraction encoding.
    /// </summary>
    /// <value>Sets the extraction encoding property.</value>
    public Encoding ExtractionEncoding
    {
      get { return this.encoding; }
      set { this.encoding = value; }
    }
  }
}
