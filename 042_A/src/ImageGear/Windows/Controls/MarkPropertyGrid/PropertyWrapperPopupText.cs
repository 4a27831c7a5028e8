/*
 * Presents a popup text annotation to the property grid, mapping each grid property onto the
 * wrapped mark and raising a change notification after each write. Border settings live in a
 * border object held by the wrapper. The constructor takes the mark's own border or, when the mark
 * has none, builds a default. Border edits change that held object and reach the mark only while a
 * border is shown. Turning visibility off removes the mark's border, and turning it back on
 * restores the held object, so the chosen color, style and width survive hiding. Text content is
 * read through either Text or FileName, depending on the text type.
 */
using System;
using System.ComponentModel;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperPopupText : ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper
    {
        /// <summary>
        /// Typed reference to the wrapped mark. The constructor casts it from the untyped mark,
        /// which throws InvalidCastException for any other mark type.
        /// </summary>
        private ImGearARTPopupText mark;

        [Category("Border")]
        [DisplayName("Color")]
        public System.Windows.Media.Color? BorderColor
        {
            get
            {
                // Reads from the held border rather than the mark, so a value is available even
                // while the mark has no border.
                return ToWPFColor(this.border.Color);
            }
            set
            {
                // A null color from the grid goes to the converter as is. The held border is then
                // assigned back to the mark only if the mark currently has a border, so editing a
                // hidden border does not make it visible.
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
                // Notifies under "Border", the same name BorderVisible uses.
                if (this.mark.Border != null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged("Border");
            }
        }

        [Category("Border")]
        [MinMaxValue(0.0, 10.0)]
        [DisplayName("Width")]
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
                // False removes the mark's border. True installs the held border only when none is
                // present and leaves an existing border untouched. The notification is raised in
                // both cases, even when nothing changed.
                if (!value)
                    this.mark.Border = (ImGearARTBorder)null;
                else if (this.mark.Border == null)
                    this.mark.Border = this.border;
                this.OnPropertyChanged("Border");
            }
        }

        [DisplayName("Visibility")]
        [Category("General")]
        public bool Visibility
        {
            get
            {
                return this.mark.Visible;
            }
            set
            {
                this.mark.Visible = value;
                this.OnPropertyChanged("Visible");
            }
        }

        [DisplayName("Fill Color")]
        [Category("General")]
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

        [Category("General")]
        [DisplayName("Text Color")]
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

        [DisplayName("Opacity")]
        [Category("General")]
        [MinMaxValue(0.0, 255.0)]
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
        [DisplayName("Text Opacity")]
        [MinMaxValue(0.0, 255.0)]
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

        [DisplayName("Type")]
        [Category("General")]
        public ImageGear.ART.ImGearARTTextType TextType
        {
            get
            {
                return this.mark.TextType;
            }
            set
            {
                // Returns early on an unchanged value, so reselecting the current type raises no
                // notification.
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
                // Only the Unicode text type exposes text here; for every other type the getter
                // throws, and the File Name property applies instead. Reading returns ActualText,
                // while writing sets Text.
                if (this.mark.TextType != ImageGear.ART.ImGearARTTextType.imGearARTTextTypeUnicode)
                    throw new NotImplementedException();
                return this.mark.ActualText;
            }
            set
            {
                // The setter writes Text whatever the current text type is, unlike the getter.
                this.mark.Text = value;
                this.OnPropertyChanged();
            }
        }

        [DisplayName("File Name")]
        [Category("General")]
        [Editor("ImageGear.Windows.Controls.MarkPropertyGrid.FileNameEditor")]
        public string FileName
        {
            get
            {
                // Mirror of Text: both accessors throw for the Unicode type, so for a given text
                // type exactly one of the two getters works. Both write the same Text property of
                // the mark.
                if (this.mark.TextType == ImageGear.ART.ImGearARTTextType.imGearARTTextTypeUnicode)
                    throw new NotImplementedException();
                return this.mark.Text;
            }
            set
            {
                if (this.mark.TextType == ImageGear.ART.ImGearARTTextType.imGearARTTextTypeUnicode)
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

        [Category("General")]
        [DisplayName("Padding")]
        [MinMaxValue(0.0, 100.0)]
        public int Padding
        {
            get
            {
                // Reports only the left side of the mark's padding, so a padding with unequal
                // sides shows its left value.
                return this.mark.Padding.Left;
            }
            set
            {
                // Rebuilds the whole padding from the single grid value, replacing any separate
                // side values.
                this.mark.Padding = new ImGearARTThickness(value);
                this.OnPropertyChanged();
            }
        }

        [DisplayName("Alignment, Horizontal")]
        [Category("General")]
        public ImageGear.Display.ImGearAlignmentHModes AlignmentH
        {
            get
            {
                return this.mark.AlignmentH;
            }
            set
            {
                this.mark.AlignmentH = value;
                // Both alignment setters notify under the shared name "Alignment".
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
        public ImageGear.ART.ImGearARTTextTrimming TextTrimming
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

        [MinMaxValue(0.1, 300.0)]
        [Category("Font")]
        [DisplayName("Size")]
        public float FontSize
        {
            get
            {
                return this.mark.FontSize;
            }
            set
            {
                // The grid offers sizes from 0.1 to 300; the setter passes any value to the mark
                // unchecked.
                this.mark.FontSize = value;
                this.OnPropertyChanged();
            }
        }

        [DisplayName("Style, Bold")]
        [Category("Font")]
        public bool StyleBoldFont
        {
            get
            {
                // Masks off every style flag except Bold and compares the result with 1.
                return (int)(this.mark.FontStyleART & ImageGear.ART.ImGearARTFontStyles.Bold) == 1;
            }
            set
            {
                // Sets or clears only the Bold flag and leaves italic and underline as they were;
                // all three style setters notify under "FontStyle".
                if (value)
                    this.mark.FontStyleART |= ImageGear.ART.ImGearARTFontStyles.Bold;
                else
                    this.mark.FontStyleART = this.mark.FontStyleART & ~ImageGear.ART.ImGearARTFontStyles.Bold;
                this.OnPropertyChanged("FontStyle");
            }
        }

        [DisplayName("Style, Italic")]
        [Category("Font")]
        public bool StyleItalicFont
        {
            get
            {
                // Same pattern as Bold, with the masked Italic flag compared against 2.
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
                // Same pattern again, comparing the masked Underline flag with 4.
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

        public PropertyWrapperPopupText(ImGearARTMark mark, IImGearResolution res)
        {
            this.resolution = res;
            this.untypedMark = mark;
            this.mark = (ImGearARTPopupText)mark;
            // Reports the type name "Text", the same as the plain text wrapper.
            this.MarkTypeName = "Text";
            this.border = this.mark.Border;
            if (this.border != null)
                return;
            // Default held border when the mark has none: black, width 1, solid. It stays detached
            // from the mark until BorderVisible is set to true.
            this.border = new ImGearARTBorder((IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0), 1, ImageGear.ART.ImGearARTPenStyle.SOLID);
        }
    }
}
