/*
 * Exposes a curve annotation's pen and display settings as properties the grid can edit. Each
 * getter reads straight from the wrapped curve, and each setter writes straight to it and then
 * raises a change notification, so the grid edits the live mark with no buffering in between. The
 * MinMaxValue attributes declare the ranges the editor offers; the setters pass values through
 * unchecked.
 */
using System.ComponentModel;
using ImageGear.ART;
using ImageGear.Core;
using System.Windows.Media;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperCurve : ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper
    {
        /// <summary>
        /// Typed view of the same object the base holds in untypedMark; the constructor sets both.
        /// </summary>
        private ImGearARTCurve mark;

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
        [DisplayName("Color")]
        public System.Windows.Media.Color Color
        {
            get
            {
                // ToWPFColor yields a nullable color, and taking .Value throws
                // InvalidOperationException if the curve's color converts to null.
                return ToWPFColor(this.mark.Color).Value;
            }
            set
            {
                // Wraps the non-null WPF color as a nullable for the converter, then unwraps the
                // result, which likewise throws if the converter returns null.
                this.mark.Color = (IImGearRGBQuad)ToImGearColor(new System.Windows.Media.Color?(value)).Value;
                this.OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Style")]
        public ImageGear.ART.ImGearARTPenStyle Style
        {
            get
            {
                return this.mark.Style;
            }
            set
            {
                this.mark.Style = value;
                this.OnPropertyChanged("Style");
            }
        }

        [Category("General")]
        [MinMaxValue(0.0, 20.0)]
        public int Width
        {
            get
            {
                return this.mark.Width;
            }
            set
            {
                this.mark.Width = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The grid offers tensions from -3 to 3, but the setter hands any float to the mark.
        /// </summary>
        [Category("General")]
        [MinMaxValue(-3.0, 3.0)]
        public float Tension
        {
            get
            {
                return this.mark.Tension;
            }
            set
            {
                this.mark.Tension = value;
                this.OnPropertyChanged();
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
                // Notifies under the mark's property name "Visible", not this wrapper's
                // "Visibility".
                this.OnPropertyChanged("Visible");
            }
        }

        [Category("General")]
        [DisplayName("Cap Style")]
        public ImageGear.ART.ImGearARTCapStyle CapStyle
        {
            get
            {
                return this.mark.CapStyle;
            }
            set
            {
                this.mark.CapStyle = value;
                this.OnPropertyChanged("CapStyle");
            }
        }

        public PropertyWrapperCurve(ImGearARTMark mark, IImGearResolution res)
        {
            this.resolution = res;
            this.untypedMark = mark;
            // The explicit cast throws InvalidCastException when the mark is not an
            // ImGearARTCurve.
            this.mark = (ImGearARTCurve)mark;
            this.MarkTypeName = "Curve";
        }
    }
}
