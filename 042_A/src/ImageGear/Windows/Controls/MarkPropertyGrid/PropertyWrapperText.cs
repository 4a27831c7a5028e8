/*
 * Presents a text annotation to the property grid, mapping grid properties onto the wrapped mark
 * and raising a change notification after each write. It also manages three optional parts of the
 * mark: the border, the callout with its connecting line, and the pin. Each part is backed by an
 * object held in the wrapper. The constructor fills every held object from the mark or, where the
 * mark lacks that part, with a default, so every edit has a target. Edits change the held object
 * and reach the mark only while that part is shown; the visibility properties remove or restore
 * the held object, so its settings survive hiding.
 */
using ImageGear.ART;
using ImageGear.Core;
using System;
using System.ComponentModel;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperText : ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper
    {
        /// <summary>
        /// Typed reference to the wrapped mark, cast in the constructor from the untyped base
        /// reference.
        /// </summary>
        private ImGearARTText mark;
        /// <summary>
        /// Pin settings kept while the pin is hidden. They are assigned to the mark by
        /// PinVisibility or, while a pin is shown, by each pin edit.
        /// </summary>
        private ImGearARTPin pin;
        /// <summary>
        /// Callout settings, handled like the pin and restored to the mark by CalloutVisible.
        /// </summary>
        private ImGearARTCallout callout;
        /// <summary>
        /// Settings for the callout's connecting line. They reach the mark only through an existing
        /// callout, so the line cannot be shown without one.
        /// </summary>
        private ImGearARTBorder calloutborder;

        [DisplayName("Color")]
        [Category("Border")]
        public System.Windows.Media.Color? BorderColor
        {
            get
            {
                // Reads from the held border, which exists even when the mark has no border.
                return ToWPFColor(this.border.Color);
            }
            set
            {
                // Changes the held border, then assigns it to the mark only if a border is shown,
                // so editing a hidden border leaves it hidden.
                this.border.Color = (IImGearRGBQuad)ToImGearColor(value);
                if (this.mark.Border != null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Style")]
        public ImageGear.ART.ImGearARTPenStyle BorderStyle
        {
            get
            {
                return this.border.Style;
            }
            set
            {
                this.border.Style = value;
                if (this.mark.Border != null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged("Border");
            }
        }

        [MinMaxValue(0.0, 10.0)]
        [DisplayName("Width")]
        [Category("Border")]
        public int BorderWidth
        {
            get
            {
                return this.border.Width;
            }
            set
            {
                this.border.Width = value;
                if (this.mark.Border != null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            get
            {
                return this.mark.Border != null;
            }
            set
            {
                // False drops the mark's border; true attaches the held border only if none is
                // present. Either way, the notification fires.
                if (!value)
                    this.mark.Border = (ImGearARTBorder)null;
                else if (this.mark.Border == null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged("Border");
            }
        }

        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return this.mark.Visible;
            }
            set
            {
                // Writes the mark's Visible setting and notifies under that name rather than
                // "Visibility".
                this.mark.Visible = value;
                this.OnPropertyChanged("Visible");
            }
        }

        [Category("General")]
        [DisplayName("Fill Color")]
        public System.Windows.Media.Color? FillColor
        {
            get
            {
                return ToWPFColor(this.mark.FillColor);
            }
            set
            {
                this.mark.FillColor = (IImGearRGBQuad)ToImGearColor(value);
                this.OnPropertyChanged();
            }
        }

        [DisplayName("Text Color")]
        [Category("General")]
        public System.Windows.Media.Color? TextColor
        {
            get
            {
                return ToWPFColor(this.mark.TextColor);
            }
            set
            {
                this.mark.TextColor = (IImGearRGBQuad)ToImGearColor(value);
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The 0 to 255 range is enforced only by the editor attribute; the setter writes whatever
        /// value arrives.
        /// </summary>
        [MinMaxValue(0.0, 255.0)]
        [Category("General")]
        [DisplayName("Opacity")]
        public int Opacity
        {
            get
            {
                return this.mark.Opacity;
            }
            set
            {
                this.mark.Opacity = value;
                this.OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Orientation")]
        public ImageGear.Core.ImGearOrientationModes Orientation
        {
            get
            {
                return this.mark.Orientation;
            }
            set
            {
                this.mark.Orientation = value;
                this.OnPropertyChanged("Orientation");
            }
        }

        [Category("General")]
        [DisplayName("Shading")]
        public bool Shading
        {
            get
            {
                // Maps to the mark's BorderShading setting, and the setter notifies under that
                // name.
                return this.mark.BorderShading;
            }
            set
            {
                this.mark.BorderShading = value;
                this.OnPropertyChanged("BorderShading");
            }
        }

        [Category("General")]
        [MinMaxValue(0.0, 255.0)]
        [DisplayName("Text Opacity")]
        public int TextOpacity
        {
            get
            {
                return this.mark.TextOpacity;
            }
            set
            {
                this.mark.TextOpacity = value;
                this.OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Type")]
        public ImGearARTTextType TextType
        {
            get
            {
                return this.mark.TextType;
            }
            set
            {
                // An unchanged type returns early, with no notification.
                if (this.mark.TextType == value)
                    return;
                this.mark.TextType = value;
                this.OnPropertyChanged("TextType");
            }
        }

        [DisplayName("Text")]
        [Category("General")]
        public string Text
        {
            get
            {
                // Text is readable only for the Unicode type and throws otherwise, while the
                // setter writes regardless of type. Reading uses ActualText; writing uses Text.
                if (this.mark.TextType != ImGearARTTextType.imGearARTTextTypeUnicode)
                    throw new NotImplementedException();
                return this.mark.ActualText;
            }
            set
            {
                this.mark.Text = value;
                this.OnPropertyChanged();
            }
        }

        [Editor("ImageGear.Windows.Controls.MarkPropertyGrid.FileNameEditor")]
        [Category("General")]
        [DisplayName("File Name")]
        public string FileName
        {
            get
            {
                // The reverse of Text: both accessors throw for Unicode, so for any type exactly
                // one of Text and File Name can be read.
                if (this.mark.TextType == ImGearARTTextType.imGearARTTextTypeUnicode)
                    throw new NotImplementedException();
                return this.mark.Text;
            }
            set
            {
                if (this.mark.TextType == ImGearARTTextType.imGearARTTextTypeUnicode)
                    throw new NotImplementedException();
                this.mark.Text = value;
                this.OnPropertyChanged();
            }
        }

        [DisplayName("Auto Size")]
        [Category("General")]
        public bool AutoSize
        {
            get
            {
                return this.mark.AutoSize;
            }
            set
            {
                this.mark.AutoSize = value;
                this.OnPropertyChanged("AutoSize");
            }
        }

        [MinMaxValue(0.0, 100.0)]
        [Category("General")]
        [DisplayName("Padding")]
        public int Padding
        {
            get
            {
                // Only the left side is reported, and the setter rebuilds the whole padding from
                // this single value.
                return this.mark.Padding.Left;
            }
            set
            {
                this.mark.Padding = new ImGearARTThickness(value);
                this.OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Alignment, Horizontal")]
        public ImageGear.Display.ImGearAlignmentHModes AlignmentH
        {
            get
            {
                return this.mark.AlignmentH;
            }
            set
            {
                this.mark.AlignmentH = value;
                // Horizontal and vertical alignment share the notification name "Alignment".
                this.OnPropertyChanged("Alignment");
            }
        }

        [Category("General")]
        [DisplayName("Alignment, Vertical")]
        public ImageGear.Display.ImGearAlignmentVModes AlignmentV
        {
            get
            {
                return this.mark.AlignmentV;
            }
            set
            {
                this.mark.AlignmentV = value;
                this.OnPropertyChanged("Alignment");
            }
        }

        [DisplayName("Text Trimming")]
        [Category("General")]
        public ImGearARTTextTrimming TextTrimming
        {
            get
            {
                return this.mark.TextTrimming;
            }
            set
            {
                this.mark.TextTrimming = value;
                this.OnPropertyChanged("TextTrimming");
            }
        }

        [Category("Callout")]
        [DisplayName("Type")]
        public ImageGear.ART.ImGearARTCalloutType CalloutType
        {
            get
            {
                return this.callout.Type;
            }
            set
            {
                // Updates the held callout and passes it to the mark only while a callout is
                // shown, so picking a type for a hidden callout does not show it.
                this.callout.Type = value;
                if (this.mark.Callout != null)
                    this.mark.Callout = this.callout;
                this.OnPropertyChanged("Callout");
            }
        }

        [DisplayName("Visibility")]
        [Category("Callout")]
        public bool CalloutVisible
        {
            get
            {
                return this.mark.Callout != null;
            }
            set
            {
                // Hiding clears the mark's callout only if one is set, and showing restores the
                // held callout only if the mark has none. The notification fires in every case.
                if (!value)
                {
                    if (this.mark.Callout != null)
                        this.mark.Callout = (ImGearARTCallout)null;
                }
                else if (this.mark.Callout == null)
                    this.mark.Callout = this.callout;
                this.OnPropertyChanged("Callout");
            }
        }

        [Category("Callout")]
        [DisplayName("Border, Color")]
        public System.Windows.Media.Color? CalloutBorderColor
        {
            get
            {
                return ToWPFColor(this.calloutborder.Color);
            }
            set
            {
                // The line is written back only when the mark has both a callout and a line.
                // Otherwise the change stays in the held line until that line is shown.
                this.calloutborder.Color = (IImGearRGBQuad)ToImGearColor(value);
                if (this.mark.Callout != null && this.mark.Callout.Line != null)
                    this.mark.Callout.Line = this.calloutborder;
                this.OnPropertyChanged();
            }
        }

        [DisplayName("Border, Style")]
        [Category("Callout")]
        public ImageGear.ART.ImGearARTPenStyle CalloutBorderStyle
        {
            get
            {
                return this.calloutborder.Style;
            }
            set
            {
                this.calloutborder.Style = value;
                if (this.mark.Callout != null && this.mark.Callout.Line != null)
                    this.mark.Callout.Line = this.calloutborder;
                // Notifies under "CalloutBorder", the same name CalloutBorderVisible uses.
                this.OnPropertyChanged("CalloutBorder");
            }
        }

        [MinMaxValue(0.0, 10.0)]
        [Category("Callout")]
        [DisplayName("Border, Width")]
        public int CalloutBorderWidth
        {
            get
            {
                return this.calloutborder.Width;
            }
            set
            {
                this.calloutborder.Width = value;
                if (this.mark.Callout != null && this.mark.Callout.Line != null)
                    this.mark.Callout.Line = this.calloutborder;
                this.OnPropertyChanged();
            }
        }

        [Category("Callout")]
        [DisplayName("Border, Visibility")]
        public bool CalloutBorderVisible
        {
            get
            {
                // Reports false whenever there is no callout, even though held line settings
                // exist.
                if (this.mark.Callout != null)
                    return this.mark.Callout.Line != null;
                return false;
            }
            set
            {
                // Hiding removes the line from the current callout. Showing attaches the held line
                // only when a callout exists and has no line. While the callout is hidden, setting
                // true changes nothing but still notifies.
                if (!value)
                {
                    if (this.mark.Callout != null)
                        this.mark.Callout.Line = (ImGearARTBorder)null;
                }
                else if (this.mark.Callout != null && this.mark.Callout.Line == null)
                    this.mark.Callout.Line = this.calloutborder;
                this.OnPropertyChanged("CalloutBorder");
            }
        }

        [DisplayName("Alignment")]
        [Category("Pin")]
        public ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper.ReadableImGearARTPinAlignment PinAlignment
        {
            get
            {
                // Converts the mark's alignment enum to the readable enum the grid displays.
                return ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper.ConvertToReadable(this.pin.Alignment);
            }
            set
            {
                // Casts the readable value straight back to ImGearARTPinAlignment, which relies on
                // the two enums sharing numeric values.
                this.pin.Alignment = (ImGearARTPinAlignment)value;
                if (this.mark.Pin != null)
                    this.mark.Pin = this.pin;
                this.OnPropertyChanged("PinAlignment");
            }
        }

        [Category("Pin")]
        [DisplayName("Color")]
        public System.Windows.Media.Color? PinColor
        {
            get
            {
                return ToWPFColor(this.pin.Color);
            }
            set
            {
                this.pin.Color = (IImGearRGBQuad)ToImGearColor(value);
                // The pin color reaches the mark only while a pin is shown; otherwise it waits in
                // the held pin.
                if (this.mark.Pin != null)
                    this.mark.Pin = this.pin;
                this.OnPropertyChanged();
            }
        }

        [Category("Pin")]
        [DisplayName("Visibility")]
        public bool PinVisibility
        {
            get
            {
                return this.mark.Pin != null;
            }
            set
            {
                // Same show and hide pattern as the callout: it removes only an existing pin and
                // restores the held pin only when none is set.
                if (!value)
                {
                    if (this.mark.Pin != null)
                        this.mark.Pin = (ImGearARTPin)null;
                }
                else if (this.mark.Pin == null)
                    this.mark.Pin = this.pin;
                this.OnPropertyChanged("Pin");
            }
        }

        [Category("Font")]
        [DisplayName("Name")]
        public string FontName
        {
            get
            {
                return this.mark.FontName;
            }
            set
            {
                this.mark.FontName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The grid offers font sizes from 0.1 to 300; the setter passes any value to the mark
        /// unchecked.
        /// </summary>
        [Category("Font")]
        [DisplayName("Size")]
        [MinMaxValue(0.1, 300.0)]
        public float FontSize
        {
            get
            {
                return this.mark.FontSize;
            }
            set
            {
                this.mark.FontSize = value;
                this.OnPropertyChanged();
            }
        }

        [Category("Font")]
        [DisplayName("Style, Bold")]
        public bool StyleBoldFont
        {
            get
            {
                // Masks off all flags but Bold and compares the result with 1. The setter sets or
                // clears only that flag, so the other styles are kept. Italic and Underline below
                // do the same with 2 and 4.
                return (int)(this.mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Bold) == 1;
            }
            set
            {
                if (value)
                    this.mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Bold;
                else
                    this.mark.FontStyleART = this.mark.FontStyleART & ~ImageGear.ART.ImGearARTFontStyles.Bold;
                this.OnPropertyChanged("FontStyle");
            }
        }

        [Category("Font")]
        [DisplayName("Style, Italic")]
        public bool StyleItalicFont
        {
            get
            {
                return (int)(this.mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Italic) == 2;
            }
            set
            {
                if (value)
                    this.mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Italic;
                else
                    this.mark.FontStyleART = this.mark.FontStyleART & ~ImageGear.ART.ImGearARTFontStyles.Italic;
                this.OnPropertyChanged("FontStyle");
            }
        }

        [Category("Font")]
        [DisplayName("Style, Underline")]
        public bool StyleUnderlineFont
        {
            get
            {
                return (int)(this.mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Underline) == 4;
            }
            set
            {
                if (value)
                    this.mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Underline;
                else
                    this.mark.FontStyleART = this.mark.FontStyleART & ~ImageGear.ART.ImGearARTFontStyles.Underline;
                this.OnPropertyChanged("FontStyle");
            }
        }

        public PropertyWrapperText(ImGearARTMark mark, IImGearResolution res)
        {
            this.resolution = res;
            this.untypedMark = mark;
            // Throws InvalidCastException for any mark that is not an ImGearARTText.
            this.mark = (ImGearARTText)mark;
            // Uses the same type name "Text" as the popup text wrapper.
            this.MarkTypeName = "Text";
            this.border = this.mark.Border;
            // Each held part is taken from the mark when present, otherwise built as a default;
            // the default border is black, width 1, solid.
            if (this.border == null)
                this.border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1, ImageGear.ART.ImGearARTPenStyle.SOLID);
            this.callout = this.mark.Callout;
            // The default callout is of line type, built from the mark's bounds width and one and
            // a half times its height; for example, a height of 40 gives 60.
            if (this.callout == null)
                this.callout = new ImGearARTCallout(ImageGear.ART.ImGearARTCalloutType.LINE, this.mark.Bounds.Width, this.mark.Bounds.Height * 3 / 2);
            this.pin = this.mark.Pin;
            // The default pin has color 200, 200, 0 and left-top alignment.
            if (this.pin == null)
                this.pin = new ImGearARTPin((IImGearRGBQuad)new ImGearRGBQuad(200, 200, 0), ImageGear.ART.ImGearARTPinAlignment.LEFT_TOP);
            // The callout line comes from the mark's own callout, never from a default callout.
            // When the mark has no callout or its callout has no line, a black, width-1, solid
            // line is built instead.
            this.calloutborder = (ImGearARTBorder)null;
            if (this.mark.Callout != null)
                this.calloutborder = this.mark.Callout.Line;
            if (this.calloutborder != null)
                return;
            this.calloutborder = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1, ImageGear.ART.ImGearARTPenStyle.SOLID);
        }
    }
}
