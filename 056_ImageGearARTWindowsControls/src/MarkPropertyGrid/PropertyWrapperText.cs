/*
 * Presents a text mark's settings in Border, General, Callout, Pin and Font categories. The
 * constructor keeps wrapper-owned border, callout, pin and callout border objects, taken from the
 * mark when it has them and built as defaults otherwise. This lets the settings of a part that is
 * switched off still be shown and edited. Setters for a part's details change the held object and
 * copy it to the mark only while the mark has that part. Each Visibility property either attaches
 * the held object or sets the mark's part to null. TextType decides which of Text and FileName may
 * be read: Text only for the Text type, FileName for every other type.
 */
using ImageGear.ART.Windows.Controls.MarkPropertyGrid;
using System;
using System.ComponentModel;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperText : ArtMarkPropertyWrapper
    {
        private ImGearARTText mark;
        private ImGearARTPin pin;
        private ImGearARTCallout callout;
        private ImGearARTBorder calloutborder;

        public PropertyWrapperText(ImGearARTMark mark, ImGearPage page)
        {
            // The page and untypedMark fields are inherited and shared with the other wrappers.
            this.page = page;

            this.untypedMark = mark;
            // Any mark that is not an ImGearARTText throws InvalidCastException here, so only text
            // marks may be routed to this wrapper.
            this.mark = (ImGearARTText)mark;

            MarkTypeName = "Text";

            // Border
            border = this.mark.Border;
            // With no border on the mark, a default solid border is kept in this wrapper only. The
            // mark gets it when BorderVisible is set to true.
            if (border == null)
            {
                border = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0), 1, ImGearARTPenStyle.Solid);
            }

            // Callout
            callout = this.mark.Callout;
            if (callout == null)
            {
                // The default callout is sized from the mark bounds, passing the bounds width and
                // one and a half times the bounds height. For example, bounds of 100 by 40 give
                // 100 and 60.
                callout = new ImGearARTCallout(ImGearARTCalloutType.One, mark.Bounds.Width, mark.Bounds.Height * 3 / 2);
            }

            // Pin
            pin = this.mark.Pin;
            if (pin == null)
            {
                // A pin the mark lacks is built with top-left alignment and attached only through
                // PinVisibility.
                pin = new ImGearARTPin(new ImGearRGBQuad(200, 200, 0), ImGearARTPinAlignment.TopLeft);
            }

            // Callout border
            calloutborder = null;
            // Reads the mark's own callout, not the callout field, so when the mark has no callout
            // the default border below is used.
            if (this.mark.Callout != null)
            {
                calloutborder = this.mark.Callout.Line;
            }
            if (calloutborder == null)
            {
                calloutborder = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0), 1, ImGearARTPenStyle.Solid);
            }
        }

        #region MarkBorderProperties

        [Category("Border")]
        [DisplayName("Color")]
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                // Reads the held border, so a value is available even while the border is hidden.
                return ToWPFColor(border.Color);
            }
            set
            {
                // Edits the held border; a hidden border keeps the new color and carries it to the
                // mark when BorderVisible turns the border on.
                border.Color = ToImGearColor(value);
                // Reassigning the held border hands the change to the mark whenever the mark
                // currently has a border, whether or not the two share one object.
                if (mark.Border != null)
                {
                    mark.Border = border;
                }
                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Style")]
        public ImGearARTPenStyle BorderStyle
        {
            get
            {
                return border.Style;
            }
            set
            {
                border.Style = value;
                if (mark.Border != null)
                {
                    mark.Border = border;
                }
                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Width")]
        [MinMaxValue(0, 10)]
        public int BorderWidth
        {
            get
            {
                return border.Width;
            }
            set
            {
                border.Width = value;
                if (mark.Border != null)
                {
                    mark.Border = border;
                }
                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            get
            {
                return mark.Border != null;
            }
            set
            {
                // Turning the border off drops it from the mark but keeps the held border, so
                // turning it back on restores the same settings.
                if (!value)
                {
                    mark.Border = null;
                }
                else
                {
                    // Attaches only when no border is present, leaving an existing mark border in
                    // place.
                    if (mark.Border == null)
                        mark.Border = border;
                }
                OnPropertyChanged();
            }
        }
        #endregion

        #region MarkProperties

        [Category("General")]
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
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Fill Color")]
        public System.Windows.Media.Color FillColor
        {
            get
            {
                return ToWPFColor(mark.FillColor);
            }
            set
            {
                mark.FillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }
        [Category("General")]
        [DisplayName("Text Color")]
        public System.Windows.Media.Color TextColor
        {
            get
            {
                return ToWPFColor(mark.TextColor);
            }
            set
            {
                mark.TextColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Opacity")]
        [MinMaxValue(0, 255)]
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

        [Category("General")]
        [DisplayName("Orientation")]
        public ImGearOrientationModes Orientation
        {
            get
            {
                return mark.Orientation;
            }
            set
            {
                mark.Orientation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shading maps to the mark's BorderShading flag.
        /// </summary>
        [Category("General")]
        [DisplayName("Shading")]
        public bool Shading
        {
            get
            {
                return mark.BorderShading;
            }
            set
            {
                mark.BorderShading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text opacity is separate from the mark's Opacity. Both declare 0 to 255, and neither
        /// setter checks the range.
        /// </summary>
        [Category("General")]
        [DisplayName("Text Opacity")]
        [MinMaxValue(0, 255)]
        public int TextOpacity
        {
            get
            {
                return mark.TextOpacity;
            }
            set
            {
                mark.TextOpacity = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Type")]
        public ImGearARTTextType TextType
        {
            get
            {
                return mark.TextType;
            }
            set
            {
                // Acts only on a real change and names the property explicitly. Switching the type
                // changes which of Text and FileName throw on read.
                if (mark.TextType != value)
                {
                    mark.TextType = value;
                    OnPropertyChanged("TextType");
                }
            }
        }

        [Category("General")]
        [DisplayName("Text")]
        public string Text
        {
            get
            {
                // Reading Text for a non-Text type throws NotImplementedException. The getter
                // returns ActualText, while the setter writes Text without checking the type.
                if (mark.TextType != ImGearARTTextType.Text)
                {
                    throw new NotImplementedException();
                }
                return mark.ActualText;
            }
            set
            {
                mark.Text = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Names its editor by type string through EditorAttribute rather than by a Type.
        /// </summary>
        [Category("General")]
        [DisplayName("File Name")]
        [Editor("ImageGear.ART.Windows.Controls.MarkPropertyGrid.FileNameEditor")]
        public string FileName
        {
            get
            {
                // FileName shares mark.Text with Text, and both its getter and its setter throw
                // NotImplementedException while the type is Text.
                if (mark.TextType == ImGearARTTextType.Text)
                {
                    throw new NotImplementedException();
                }
                return mark.Text;
            }
            set
            {
                if (mark.TextType == ImGearARTTextType.Text)
                {
                    throw new NotImplementedException();
                }
                mark.Text = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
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
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Alignment, Vertical")]
        public ImageGear.Display.ImGearAlignmentVModes AlignmentV
        {
            get
            {
                return mark.AlignmentV;
            }
            set
            {
                mark.AlignmentV = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Text Trimming")]
        public ImGearARTTextTrimming TextTrimming
        {
            get
            {
                return mark.TextTrimming;
            }
            set
            {
                mark.TextTrimming = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Callout

        // Type
        [Category("Callout")]
        [DisplayName("Type")]
        public ImGearARTCalloutType CalloutType
        {
            get
            {
                return callout.Type;
            }
            set
            {
                // Follows the same pattern as the border: the held callout changes even when
                // hidden and reaches the mark only while a callout is attached.
                callout.Type = value;
                if (mark.Callout != null)
                {
                    mark.Callout = callout;
                }
                OnPropertyChanged();
            }
        }

        // Active
        [Category("Callout")]
        [DisplayName("Visibility")]
        public bool CalloutVisible
        {
            get
            {
                return mark.Callout != null;
            }
            set
            {
                // Hiding sets the mark's callout to null but keeps the held one, so showing it
                // again reattaches the same object with its type.
                if (!value)
                {
                    if (mark.Callout != null)
                        mark.Callout = null;
                }
                else
                {
                    if (mark.Callout == null)
                        mark.Callout = callout;
                }
                OnPropertyChanged();
            }
        }

        #region border
        [Category("Callout")]
        [DisplayName("Border, Color")]
        public System.Windows.Media.Color CalloutBorderColor
        {
            get
            {
                // Reads the held callout border, so a value is available even while the callout or
                // its line is off.
                return ToWPFColor(calloutborder.Color);
            }
            set
            {
                // The callout border is held apart from the callout, so its edits reach the mark
                // only while a callout is attached and already has a line.
                calloutborder.Color = ToImGearColor(value);
                if (mark.Callout != null && mark.Callout.Line != null)
                {
                    mark.Callout.Line = calloutborder;
                }
                OnPropertyChanged();
            }
        }

        [Category("Callout")]
        [DisplayName("Border, Style")]
        public ImGearARTPenStyle CalloutBorderStyle
        {
            get
            {
                return calloutborder.Style;
            }
            set
            {
                calloutborder.Style = value;
                if (mark.Callout != null && mark.Callout.Line != null)
                {
                    mark.Callout.Line = calloutborder;
                }
                OnPropertyChanged();
            }
        }

        [Category("Callout")]
        [DisplayName("Border, Width")]
        [MinMaxValue(0, 10)]
        public int CalloutBorderWidth
        {
            get
            {
                return calloutborder.Width;
            }
            set
            {
                calloutborder.Width = value;
                if (mark.Callout != null && mark.Callout.Line != null)
                {
                    mark.Callout.Line = calloutborder;
                }
                OnPropertyChanged();
            }
        }

        [Category("Callout")]
        [DisplayName("Border, Visibility")]
        public bool CalloutBorderVisible
        {
            get
            {
                return (mark.Callout != null && mark.Callout.Line != null);
            }
            set
            {
                // With no callout attached, neither branch changes anything, so the getter keeps
                // returning false.
                if (!value)
                {
                    if (mark.Callout != null)
                    {
                        mark.Callout.Line = null;
                    }
                }
                else
                {
                    // Reattaches the held callout border, so a width or style set while the line
                    // was hidden comes back.
                    if (mark.Callout != null && mark.Callout.Line == null)
                    {
                        mark.Callout.Line = calloutborder;
                    }
                }
                OnPropertyChanged();
            }
        }
        #endregion

        #endregion

        #region Pin

        [Category("Pin")]
        [DisplayName("Alignment")]
        public ArtMarkPropertyWrapper.ReadableImGearARTPinAlignment PinAlignment
        {
            get
            {
                return pin.Alignment;
            }
            set
            {
                // Pin edits follow the border pattern: the held pin changes and is copied to the
                // mark only while the mark has a pin.
                pin.Alignment = value;
                if (mark.Pin != null)
                {
                    mark.Pin = pin;
                }
                OnPropertyChanged();
            }
        }

        [Category("Pin")]
        [DisplayName("Visibility")]
        public bool PinVisibility
        {
            get
            {
                return mark.Pin != null;
            }
            set
            {
                // Hiding sets the mark's pin to null; showing attaches the held pin only when the
                // mark has none.
                if (!value)
                {
                    if (mark.Pin != null)
                        mark.Pin = null;
                }
                else
                {
                    if (mark.Pin == null)
                        mark.Pin = pin;
                }
                OnPropertyChanged();
            }
        }
        #endregion

        #region Font
        /// <summary>
        /// Font members write the mark directly, with no held copy involved.
        /// </summary>
        [Category("Font")]
        [DisplayName("Name")]
        public string FontName
        {
            get { return mark.FontName; }
            set { mark.FontName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The 0.1 to 300 range is declared only; the setter passes any float through.
        /// </summary>
        [Category("Font")]
        [DisplayName("Size")]
        [MinMaxValue(0.1, 300)]
        public float FontSize
        {
            get { return mark.FontSize; }
            set { mark.FontSize = value; OnPropertyChanged(); }
        }

        [Category("Font")]
        [DisplayName("Style, Bold")]
        public bool StyleBoldFont
        {
            // Tests one flag of the style mask, so other style bits do not affect the result.
            get { return (mark.FontStyleART & ImGearARTFontStyles.Bold) == ImGearARTFontStyles.Bold; }
            set
            {
                // OR sets and AND-NOT clears only the Bold bit, so clearing Bold from Bold plus
                // Italic leaves Italic.
                if (value)
                {
                    mark.FontStyleART |= ImGearARTFontStyles.Bold;
                }
                else
                {
                    mark.FontStyleART &= ~ImGearARTFontStyles.Bold;
                }
                OnPropertyChanged();
            }
        }

        [Category("Font")]
        [DisplayName("Style, Italic")]
        public bool StyleItalicFont
        {
            get { return (mark.FontStyleART & ImGearARTFontStyles.Italic) == ImGearARTFontStyles.Italic; }
            set
            {
                // Uses the same bit handling as bold, applied to the Italic flag.
                if (value)
                {
                    mark.FontStyleART |= ImGearARTFontStyles.Italic;
                }
                else
                {
                    mark.FontStyleART &= ~ImGearARTFontStyles.Italic;
                }
                OnPropertyChanged();
            }
        }

        [Category("Font")]
        [DisplayName("Style, Underline")]
        public bool StyleUnderlineFont
        {
            get { return (mark.FontStyleART & ImGearARTFontStyles.Underline) == ImGearARTFontStyles.Underline; }
            set
            {
                // Uses the same bit handling, applied to Underline; for example, turning Underline
                // on while Bold is set gives Bold plus Underline.
                if (value)
                {
                    mark.FontStyleART |= ImGearARTFontStyles.Underline;
                }
                else
                {
                    mark.FontStyleART &= ~ImGearARTFontStyles.Underline;
                }
                OnPropertyChanged();
            }
        }
        #endregion
    }
}
