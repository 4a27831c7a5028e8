using ImageGear.Display;
using ImageGear.Windows;
using ImageGear.Windows.Controls.MarkPropertyGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Property-grid adapter for an image mark. It keeps its own border object so that border
    /// settings survive while the border is hidden.
    /// </summary>
    internal sealed class PropertyWrapperImage : ArtMarkPropertyWrapper
    {
        private ImageGear.ART.ImGearARTImage mark;
        public PropertyWrapperImage(ImageGear.ART.ImGearARTMark mark, ImageGear.Core.IImGearResolution res)
        {
            // Base-class state (resolution and untyped mark) is set before the typed cast, so the
            // base fields are filled even if the cast then throws on a mark of another kind.
            resolution = res;
            untypedMark = mark;
            this.mark = (ImageGear.ART.ImGearARTImage)mark;
            MarkTypeName = "Image";
            // A null Border on the mark means the border is hidden. The wrapper still needs an
            // object to read and edit, so a stand-by border is created below.
            border = this.mark.Border;
            if (border == null)
            {
                // The default is a black, solid border of width 0. It is not attached to the mark
                // here, so BorderVisible still reports false until the user turns it on.
                border = new ImageGear.ART.ImGearARTBorder(new ImageGear.Core.ImGearRGBQuad(0, 0, 0), 0, ImageGear.ART.ImGearARTPenStyle.SOLID);
            }
        }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color of the border.</value>
        [DisplayName("Color")]
        [System.ComponentModel.Category("Border")]
        public Color? BorderColor
        {
            get
            {
                // Reads from the cached border rather than mark.Border, so the grid shows the last
                // chosen colour even while the border is hidden.
                return ArtMarkPropertyWrapper.ToWPFColor(border.Color);
            }
            set
            {
                // The edit always goes to the cached border. It is pushed to the mark only when a
                // border is currently shown.
                border.Color = (ImageGear.Core.IImGearRGBQuad)ArtMarkPropertyWrapper.ToImGearColor(value);
                if (mark.Border != null)
                {
                    // The whole border is reassigned rather than edited in place. This hands the
                    // updated object back to the mark through its setter.
                    mark.Border = border;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPenStyle
        /// </summary>
        [DisplayName("Style")]
        [System.ComponentModel.Category("Border")]
        public ImageGear.ART.ImGearARTPenStyle BorderStyle
        {
            get
            {
                return border.Style;
            }
            set
            {
                // As with the colour, the style is kept in the cache while hidden and applied when
                // the border is shown again.
                border.Style = value;
                if (mark.Border != null)
                {
                    mark.Border = border;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width of the border.</value>
        [DisplayName("Width")]
        [System.ComponentModel.Category("Border")]
        [MinMaxValue(0.0, 10.0)]
        public int BorderWidth
        {
            get
            {
                // Reads from the cached border, so a hidden border still shows its stored width.
                return border.Width;
            }
            set
            {
                // The grid limits the width to 0 through 10. A width of 0 is accepted and is also
                // the default of the stand-by border.
                border.Width = value;
                if (mark.Border != null)
                {
                    mark.Border = border;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the border is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            get
            {
                // Visibility is not a flag on the mark. It is defined only by whether the mark
                // holds a border object.
                return mark.Border != null;
            }
            set
            {
                if (!value)
                {
                    // Hiding drops the mark's reference. The cached border keeps colour, style and
                    // width for a later re-show.
                    mark.Border = null;
                }
                else if (mark.Border == null)
                {
                    // Re-attaches the cached border, including any edits made while it was hidden.
                    mark.Border = border;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        /// <value>The visibility of the control.</value>
        [DisplayName("Visibility")]
        [System.ComponentModel.Category("General")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Aspect Ratio.
        /// </summary>
        /// <value>The aspect ratio.</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(1.0, 20.0)]
        [DisplayName("Aspect Ratio")]
        public int AspectRatio
        {
            get
            {
                // The mark stores a double but the grid edits an int. A stored ratio such as 2.7
                // is shown as 2, and saving from the grid writes back 2.0.
                return (int)mark.AspectRatio;
            }
            set
            {
                // The grid restricts input to 1 through 20, so a ratio of 0 cannot be entered
                // here.
                mark.AspectRatio = (double)value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        /// <value>The horizontal alignment.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Alignment, Horizontal")]
        public ImageGear.Display.ImGearAlignmentHModes AlignmentH
        {
            get
            {
                return mark.AlignmentH;
            }
            set
            {
                mark.AlignmentH = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
        /// <value>The vertical alignment.</value>
        [DisplayName("Alignment, Vertical")]
        [System.ComponentModel.Category("General")]
        public ImageGear.Display.ImGearAlignmentVModes AlignmentV
        {
            get
            {
                return mark.AlignmentV;
            }
            set
            {
                mark.AlignmentV = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Orientation")]
        public ImageGear.Core.ImGearOrientationModes Orientation
        {
            get
            {
                return mark.Orientation;
            }
            set
            {
                mark.Orientation = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the fit mode.
        /// </summary>
        /// <value>The fit mode.</value>
        [DisplayName("Fit Mode")]
        [System.ComponentModel.Category("General")]
        public ImageGear.Display.ImGearFitModes FitMode
        {
            get
            {
                return mark.FitMode;
            }
            set
            {
                mark.FitMode = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the file name of the image.
        /// </summary>
        /// <value>The image file name.</value>
        [DisplayName("File Name")]
        [Editor("ImageGear.Windows.Controls.MarkPropertyGrid.FileNameEditor")]
        [System.ComponentModel.Category("General")]
        public string FileName
        {
            get
            {
                // A null file name is shown as an empty string, so the grid's text editor never
                // receives null.
                if (mark.FileName != null)
                {
                    return mark.FileName;
                }
                return "";
            }
            set
            {
                // Both image sources are cleared first, so after this setter the mark holds at
                // most one of them: a loaded page or a file name.
                mark.Page = null;
                mark.FileName = "";
                // A null or empty value leaves both sources cleared. This is the way to remove the
                // image.
                if (value != null && (value.Length > 0))
                {
                    // The user chooses between embedding the picture as a page now and storing
                    // only the path for the mark to use.
                    if (MessageBox.Show("Load the image as a page?", "Loading", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // The stream is disposed when the block ends, so the loaded page must not
                        // depend on the stream staying open.
                        using (System.IO.Stream file = System.IO.File.Open(value, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            try
                            {
                                // Index 0 loads only the first page of a multi-page file.
                                ImageGear.Core.ImGearPage loadedPage = ImageGear.Formats.ImGearFileFormats.LoadPage(file, 0);
                                // The page is assigned only after a successful load. If the load
                                // throws, the mark stays with no page and an empty file name.
                                mark.Page = loadedPage;
                            }
                            catch (System.Exception)
                            {
                                // don't do anything
                            }
                        }
                    }
                    else
                    {
                        // Only the path is stored. The file is not opened or checked here.
                        mark.FileName = value;
                    }
                }
                // The name "FileName" is raised in both branches, including the page branch, where
                // the getter then returns an empty string.
                OnPropertyChanged("FileName");
            }
        }
    }

    /// <summary>
    /// Property-grid adapter for a single-segment ruler mark. The measurement unit is stored in the
    /// mark's label as an abbreviation.
    /// </summary>
    internal sealed class PropertyWrapperRuler : ArtMarkPropertyWrapper
    {
        private ImageGear.ART.ImGearARTRuler mark;
        private global::A.MeasurementUnitDictionary measurementUnits;
        public PropertyWrapperRuler(ImageGear.ART.ImGearARTMark mark, ImageGear.Core.IImGearResolution res)
        {
            resolution = res;
            untypedMark = mark;
            this.mark = (ImageGear.ART.ImGearARTRuler)mark;
            MarkTypeName = "Ruler";
            // This table maps unit abbreviations back to units when the label is read.
            measurementUnits = new global::A.MeasurementUnitDictionary();
        }
        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>The the opacity</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(0.0, 255.0)]
        public int Opacity
        {
            get
            {
                // The grid limits opacity to 0 through 255, one byte per channel.
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Color")]
        public Color Color
        {
            get
            {
                // The ruler colour is a non-nullable Color, so the converted value is unwrapped.
                // The conversion must give a value for any colour the mark holds.
                return ArtMarkPropertyWrapper.ToWPFColor(mark.Color).Value;
            }
            set
            {
                // The WPF colour is wrapped as nullable only to match the converter's signature.
                // The result is unwrapped again before it is assigned.
                mark.Color = (ImageGear.Core.IImGearRGBQuad)ArtMarkPropertyWrapper.ToImGearColor(new Color?(value)).Value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPenStyle.
        /// </summary>
        /// <value>The pen style</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Style")]
        public ImageGear.ART.ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(0.0, 10.0)]
        public int Width
        {
            get
            {
                return mark.Width;
            }
            set
            {
                mark.Width = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        /// <value>The visibility of the control.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the style of the cap.
        /// </summary>
        /// <value>The style of the cap.</value>
        [DisplayName("Cap Style")]
        [System.ComponentModel.Category("General")]
        public ImageGear.ART.ImGearARTCapStyle CapStyle
        {
            get
            {
                return mark.CapStyle;
            }
            set
            {
                mark.CapStyle = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the tick start length.
        /// </summary>
        /// <value>The start tick length.</value>
        [MinMaxValue(0.0, 100.0)]
        [System.ComponentModel.Category("Ruler")]
        [DisplayName("Start Line Length")]
        public int StartLineLength
        {
            get
            {
                return mark.StartLineLength;
            }
            set
            {
                // The grid limits tick lengths to 0 through 100.
                mark.StartLineLength = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the end tick length.
        /// </summary>
        /// <value>The end tick length.</value>
        [System.ComponentModel.Category("Ruler")]
        [MinMaxValue(0.0, 100.0)]
        [DisplayName("End Line Length")]
        public int EndLineLength
        {
            get
            {
                return mark.EndLineLength;
            }
            set
            {
                mark.EndLineLength = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the measurement units.
        /// </summary>
        /// <value>The measurement units.</value>
        [System.ComponentModel.Category("Ruler")]
        [DisplayName("Measurement Units")]
        public ImageGear.ART.ImGearARTMeasurementUnit MeasurementUnits
        {
            get
            {
                // The unit is recovered from the label text, not from a separate field. Any
                // "Ruler" text is removed before the lookup, so a label like "Rulercm" still
                // resolves to "cm".
                string text = mark.Label;
                text = text.Replace("Ruler", "");
                try
                {
                    // The lookup matches the remaining label text against the unit table's
                    // abbreviations.
                    return ArtMarkPropertyWrapper.GetMeasurementUnitByAbbr(text, measurementUnits);
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    // A label that matches no known abbreviation is shown as inches. Nothing is
                    // written back, so the label itself stays unchanged.
                    return ImageGear.ART.ImGearARTMeasurementUnit.Inch;
                }
            }
            set
            {
                // Writing the abbreviation into the label is what the getter reads back later.
                // Changing the label format would break that round trip.
                mark.Label = value.Abbreviation;
                // The aspect fractions convert pixels into the chosen unit using the document
                // resolution. They must be recomputed on every unit change, or the ruler would
                // label lengths in one unit with the scale of another.
                AspectRatioCalculator temp = new AspectRatioCalculator();
                temp.Resolution = resolution;
                temp.MeasurementUnit = value;
                // Calculate must run after both Resolution and MeasurementUnit are set, since the
                // results depend on both.
                temp.Calculate();
                // The X and Y fractions are set separately, so images with different horizontal
                // and vertical resolution still measure correctly on both axes.
                mark.AspectNumeratorX = temp.AspectRatioNX;
                mark.AspectDenominatorX = temp.AspectRatioDX;
                mark.AspectNumeratorY = temp.AspectRatioNY;
                mark.AspectDenominatorY = temp.AspectRatioDY;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the precision.
        /// </summary>
        /// <value>The precision.</value>
        [System.ComponentModel.Category("Ruler")]
        [MinMaxValue(0.0, 10.0)]
        [DisplayName("Precision")]
        public int Precision
        {
            get
            {
                return mark.Precision;
            }
            set
            {
                // The grid limits precision to 0 through 10.
                mark.Precision = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the label visibility.
        /// </summary>
        /// <value>The label visibility.</value>
        [System.ComponentModel.Category("Ruler")]
        [DisplayName("Label Visibility")]
        public bool LabelVisible
        {
            get
            {
                return mark.IsLabelVisible;
            }
            set
            {
                mark.IsLabelVisible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        /// <value>The name of the font.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Name")]
        public string FontName
        {
            get
            {
                return mark.FontName;
            }
            set
            {
                mark.FontName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Size")]
        [MinMaxValue(0.1, 300.0)]
        public float FontSize
        {
            get
            {
                return mark.FontSize;
            }
            set
            {
                // The grid limits font size to 0.1 through 300.
                mark.FontSize = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style bold font].
        /// </summary>
        /// <value><c>true</c> if [style bold font]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Style, Bold")]
        public bool StyleBoldFont
        {
            get
            {
                // This tests one flag of the combined style, so bold is reported independently of
                // italic and underline.
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Bold) == ImageGear.ART.ImGearARTFontStyles.Bold;
            }
            set
            {
                if (value)
                {
                    // OR adds the bold flag and leaves the other style flags as they are.
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                else
                {
                    // AND with the complement clears only the bold flag.
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style italic font].
        /// </summary>
        /// <value><c>true</c> if [style italic font]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Style, Italic")]
        public bool StyleItalicFont
        {
            get
            {
                // This checks only the italic bit of the combined font style.
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Italic) == ImageGear.ART.ImGearARTFontStyles.Italic;
            }
            set
            {
                if (value)
                {
                    // Sets the italic bit without touching bold or underline.
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                else
                {
                    // Clears only the italic bit.
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style underline font].
        /// </summary>
        /// <value><c>true</c> if [style underline font]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Style, Underline")]
        public bool StyleUnderlineFont
        {
            get
            {
                // This checks only the underline bit of the combined font style.
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Underline) == ImageGear.ART.ImGearARTFontStyles.Underline;
            }
            set
            {
                if (value)
                {
                    // Sets the underline bit without touching the other style bits.
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                else
                {
                    // Clears only the underline bit.
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                OnPropertyChanged("RulerMark");
            }
        }
    }

    /// <summary>
    /// Property-grid adapter for a multi-segment ruler. It follows the same rules as the single
    /// ruler, including unit storage in the label, and also exposes the join style between
    /// segments.
    /// </summary>
    internal sealed class PropertyWrapperPolyRuler : ArtMarkPropertyWrapper
    {
        private ImageGear.ART.ImGearARTPolyRuler mark;
        private global::A.MeasurementUnitDictionary measurementUnits;
        public PropertyWrapperPolyRuler(ImageGear.ART.ImGearARTMark mark, ImageGear.Core.IImGearResolution res)
        {
            // Here the typed cast comes first. If the mark is of another kind, the constructor
            // throws before any base field is set.
            this.mark = (ImageGear.ART.ImGearARTPolyRuler)mark;
            untypedMark = mark;
            MarkTypeName = "Poly Ruler";
            resolution = res;
            measurementUnits = new global::A.MeasurementUnitDictionary();
        }
        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>The the opacity</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(0.0, 255.0)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Color")]
        public Color Color
        {
            get
            {
                // The converted colour is unwrapped, so the conversion must give a value for any
                // colour the mark holds.
                return ArtMarkPropertyWrapper.ToWPFColor(mark.Color).Value;
            }
            set
            {
                mark.Color = (ImageGear.Core.IImGearRGBQuad)ArtMarkPropertyWrapper.ToImGearColor(new Color?(value)).Value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPenStyle.
        /// </summary>
        /// <value>The pen style</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Style")]
        public ImageGear.ART.ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        [MinMaxValue(0.0, 10.0)]
        [System.ComponentModel.Category("General")]
        public int Width
        {
            get
            {
                return mark.Width;
            }
            set
            {
                mark.Width = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        /// <value>The visibility of the control.</value>
        [DisplayName("Visibility")]
        [System.ComponentModel.Category("General")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the style of the cap.
        /// </summary>
        /// <value>The style of the cap.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Cap Style")]
        public ImageGear.ART.ImGearARTCapStyle CapStyle
        {
            get
            {
                return mark.CapStyle;
            }
            set
            {
                mark.CapStyle = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the style of the join.
        /// </summary>
        /// <value>The style of the join.</value>
        [DisplayName("Join Style")]
        [System.ComponentModel.Category("General")]
        public ImageGear.ART.ImGearARTJoinStyle JoinStyle
        {
            get
            {
                return mark.JoinStyle;
            }
            set
            {
                // The join style sets how adjacent segments meet at the inner vertices.
                mark.JoinStyle = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the tick start length.
        /// </summary>
        /// <value>The start tick length.</value>
        [DisplayName("Start Line Length")]
        [System.ComponentModel.Category("Ruler")]
        [MinMaxValue(0.0, 100.0)]
        public int StartLineLength
        {
            get
            {
                return mark.StartLineLength;
            }
            set
            {
                mark.StartLineLength = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Get or sets the end tick length.
        /// </summary>
        /// <value>The end tick length.</value>
        [System.ComponentModel.Category("Ruler")]
        [MinMaxValue(0.0, 100.0)]
        [DisplayName("End Line Length")]
        public int EndLineLength
        {
            get
            {
                return mark.EndLineLength;
            }
            set
            {
                mark.EndLineLength = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Get or sets the measurement units.
        /// </summary>
        /// <value>The measurement units.</value>
        [DisplayName("Measurement Units")]
        [System.ComponentModel.Category("Ruler")]
        public ImageGear.ART.ImGearARTMeasurementUnit MeasurementUnits
        {
            get
            {
                // The unit is recovered from the label with any "Ruler" text removed. An unknown
                // abbreviation falls back to inches without changing the label.
                string text = mark.Label;
                text = text.Replace("Ruler", "");
                try
                {
                    return ArtMarkPropertyWrapper.GetMeasurementUnitByAbbr(text, measurementUnits);
                }
                catch (KeyNotFoundException)
                {
                    return ImageGear.ART.ImGearARTMeasurementUnit.Inch;
                }
            }
            set
            {
                // The label carries the abbreviation that the getter parses back, so the two must
                // stay in the same format.
                mark.Label = value.Abbreviation;
                AspectRatioCalculator temp = new AspectRatioCalculator();
                temp.Resolution = resolution;
                temp.MeasurementUnit = value;
                // The aspect fractions are recomputed from the document resolution and the new
                // unit. Without this, lengths would be labelled in the new unit but scaled for the
                // old one.
                temp.Calculate();
                mark.AspectNumeratorX = temp.AspectRatioNX;
                mark.AspectDenominatorX = temp.AspectRatioDX;
                mark.AspectNumeratorY = temp.AspectRatioNY;
                mark.AspectDenominatorY = temp.AspectRatioDY;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the precision.
        /// </summary>
        /// <value>The precision.</value>
        [DisplayName("Precision")]
        [MinMaxValue(0.0, 10.0)]
        [System.ComponentModel.Category("Ruler")]
        public int Precision
        {
            get
            {
                return mark.Precision;
            }
            set
            {
                mark.Precision = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the label visibility.
        /// </summary>
        /// <value>The label visibility.</value>
        [System.ComponentModel.Category("Ruler")]
        [DisplayName("Label Visibility")]
        public bool LabelVisible
        {
            get
            {
                return mark.IsLabelVisible;
            }
            set
            {
                mark.IsLabelVisible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        /// <value>The name of the font.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Name")]
        public string FontName
        {
            get
            {
                return mark.FontName;
            }
            set
            {
                mark.FontName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        [System.ComponentModel.Category("Font")]
        [MinMaxValue(0.1, 300.0)]
        [DisplayName("Size")]
        public float FontSize
        {
            get
            {
                return mark.FontSize;
            }
            set
            {
                mark.FontSize = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style bold font].
        /// </summary>
        /// <value><c>true</c> if [style bold font]; otherwise, <c>false</c>.</value>
        [DisplayName("Style, Bold")]
        [System.ComponentModel.Category("Font")]
        public bool StyleBoldFont
        {
            get
            {
                // Each style flag is read and written on its own, so toggling one leaves the other
                // two unchanged.
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Bold) == ImageGear.ART.ImGearARTFontStyles.Bold;
            }
            set
            {
                if (value)
                {
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                else
                {
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style italic font].
        /// </summary>
        /// <value><c>true</c> if [style italic font]; otherwise, <c>false</c>.</value>
        [DisplayName("Style, Italic")]
        [System.ComponentModel.Category("Font")]
        public bool StyleItalicFont
        {
            get
            {
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Italic) == ImageGear.ART.ImGearARTFontStyles.Italic;
            }
            set
            {
                if (value)
                {
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                else
                {
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style underline font].
        /// </summary>
        /// <value><c>true</c> if [style underline font]; otherwise, <c>false</c>.</value>
        [DisplayName("Style, Underline")]
        [System.ComponentModel.Category("Font")]
        public bool StyleUnderlineFont
        {
            get
            {
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Underline) == ImageGear.ART.ImGearARTFontStyles.Underline;
            }
            set
            {
                if (value)
                {
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                else
                {
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                OnPropertyChanged("RulerMark");
            }
        }
    }

    /// <summary>
    /// Property-grid adapter for a protractor mark. Unlike the rulers, it has no unit setting, and
    /// its aspect fractions are edited directly.
    /// </summary>
    internal sealed class PropertyWrapperProtractor : ArtMarkPropertyWrapper
    {
        private ImageGear.ART.ImGearARTProtractor mark;
        public PropertyWrapperProtractor(ImageGear.ART.ImGearARTMark mark, ImageGear.Core.IImGearResolution res)
        {
            resolution = res;
            untypedMark = mark;
            this.mark = (ImageGear.ART.ImGearARTProtractor)mark;
            MarkTypeName = "Protractor";
        }
        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>The the opacity</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(0.0, 255.0)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Color")]
        public Color Color
        {
            get
            {
                // The converted colour is unwrapped, so the conversion must give a value for any
                // colour the mark holds.
                return ArtMarkPropertyWrapper.ToWPFColor(mark.Color).Value;
            }
            set
            {
                mark.Color = (ImageGear.Core.IImGearRGBQuad)ArtMarkPropertyWrapper.ToImGearColor(new Color?(value)).Value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the ImGearARTPenStyle.
        /// </summary>
        /// <value>The pen style</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Style")]
        public ImageGear.ART.ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        [System.ComponentModel.Category("General")]
        [MinMaxValue(0.0, 10.0)]
        public int Width
        {
            get
            {
                return mark.Width;
            }
            set
            {
                mark.Width = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        /// <value>The visibility of the control.</value>
        [DisplayName("Visibility")]
        [System.ComponentModel.Category("General")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the style of the cap.
        /// </summary>
        /// <value>The style of the cap.</value>
        [System.ComponentModel.Category("General")]
        [DisplayName("Cap Style")]
        public ImageGear.ART.ImGearARTCapStyle CapStyle
        {
            get
            {
                return mark.CapStyle;
            }
            set
            {
                mark.CapStyle = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the style of the join.
        /// </summary>
        /// <value>The style of the join.</value>
        [DisplayName("Join Style")]
        [System.ComponentModel.Category("General")]
        public ImageGear.ART.ImGearARTJoinStyle JoinStyle
        {
            get
            {
                return mark.JoinStyle;
            }
            set
            {
                mark.JoinStyle = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the arc radius.
        /// </summary>
        /// <value>The arc radius.</value>
        [System.ComponentModel.Category("Protractor")]
        [MinMaxValue(0.0, 100.0)]
        [DisplayName("Arc Radius")]
        public int ArcRadius
        {
            get
            {
                // The grid limits the arc radius to 0 through 100.
                return mark.ArcRadius;
            }
            set
            {
                mark.ArcRadius = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the angle label is visible.
        /// </summary>
        /// <value><c>true</c> if angle visible; otherwise, <c>false</c>.</value>
        [DisplayName("Label Visibility")]
        [System.ComponentModel.Category("Protractor")]
        public bool AngleVisible
        {
            get
            {
                return mark.IsLabelVisible;
            }
            set
            {
                mark.IsLabelVisible = value;
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets the aspect denominator X.
        /// </summary>
        /// <value>The aspect denominator X.</value>
        [System.ComponentModel.Category("Aspect ratio")]
        [DisplayName("Aspect Denominator X")]
        [MinMaxValue(0.0, 100.0)]
        public int AspectDenominatorX
        {
            get
            {
                // The four aspect fields are raw values written straight to the mark. Nothing here
                // recomputes them from the resolution, and the grid allows 0 through 100 for each.
                return mark.AspectDenominatorX;
            }
            set
            {
                // The grid's lower bound of 0 permits a zero denominator. How the mark handles
                // that is up to the mark.
                mark.AspectDenominatorX = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the aspect denominator Y.
        /// </summary>
        /// <value>The aspect denominator Y.</value>
        [System.ComponentModel.Category("Aspect ratio")]
        [MinMaxValue(0.0, 100.0)]
        [DisplayName("Aspect Denominator Y")]
        public int AspectDenominatorY
        {
            get
            {
                return mark.AspectDenominatorY;
            }
            set
            {
                mark.AspectDenominatorY = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the aspect numerator X.
        /// </summary>
        /// <value>The aspect numerator X.</value>
        [System.ComponentModel.Category("Aspect ratio")]
        [DisplayName("Aspect Numerator X")]
        [MinMaxValue(0.0, 100.0)]
        public int AspectNumeratorX
        {
            get
            {
                return mark.AspectNumeratorX;
            }
            set
            {
                mark.AspectNumeratorX = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the aspect numerator Y.
        /// </summary>
        /// <value>The aspect numerator Y.</value>
        [System.ComponentModel.Category("Aspect ratio")]
        [MinMaxValue(0.0, 100.0)]
        [DisplayName("Aspect Numerator Y")]
        public int AspectNumeratorY
        {
            get
            {
                return mark.AspectNumeratorY;
            }
            set
            {
                mark.AspectNumeratorY = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the precision.
        /// </summary>
        /// <value>The precision.</value>
        [MinMaxValue(0.0, 10.0)]
        [DisplayName("Precision")]
        [System.ComponentModel.Category("Protractor")]
        public int Precision
        {
            get
            {
                return mark.Precision;
            }
            set
            {
                // The grid limits precision to 0 through 10.
                mark.Precision = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        /// <value>The name of the font.</value>
        [DisplayName("Name")]
        [System.ComponentModel.Category("Font")]
        public string FontName
        {
            get
            {
                return mark.FontName;
            }
            set
            {
                mark.FontName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Size")]
        [MinMaxValue(0.1, 300.0)]
        public float FontSize
        {
            get
            {
                return mark.FontSize;
            }
            set
            {
                mark.FontSize = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style bold font].
        /// </summary>
        /// <value><c>true</c> if [style bold font]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Style, Bold")]
        public bool StyleBoldFont
        {
            get
            {
                // This tests only the bold bit of the combined protractor font style.
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Bold) == ImageGear.ART.ImGearARTFontStyles.Bold;
            }
            set
            {
                if (value)
                {
                    // OR adds bold and keeps italic and underline.
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                else
                {
                    // Clears only the bold bit.
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Bold;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style italic font].
        /// </summary>
        /// <value><c>true</c> if [style italic font]; otherwise, <c>false</c>.</value>
        [DisplayName("Style, Italic")]
        [System.ComponentModel.Category("Font")]
        public bool StyleItalicFont
        {
            get
            {
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Italic) == ImageGear.ART.ImGearARTFontStyles.Italic;
            }
            set
            {
                if (value)
                {
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                else
                {
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Italic;
                }
                OnPropertyChanged("RulerMark");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [style underline font].
        /// </summary>
        /// <value><c>true</c> if [style underline font]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Category("Font")]
        [DisplayName("Style, Underline")]
        public bool StyleUnderlineFont
        {
            get
            {
                return (mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Underline) == ImageGear.ART.ImGearARTFontStyles.Underline;
            }
            set
            {
                if (value)
                {
                    mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                else
                {
                    mark.FontStyleART &= ~ImageGear.ART.ImGearARTFontStyles.Underline;
                }
                OnPropertyChanged("RulerMark");
            }
        }
    }
}
