/*
 * Exposes a point annotation's display settings to the property grid. It reads from the wrapped
 * point directly, writes to it directly, and raises a change notification after each write.
 */
using System.ComponentModel;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperPoint : ImageGear.Windows.Controls.MarkPropertyGrid.ArtMarkPropertyWrapper
    {
        private ImGearARTPoint mark;

        [Category("General")]
        [DisplayName("Color")]
        public System.Windows.Media.Color Color
        {
            get
            {
                // Taking .Value throws InvalidOperationException if the point's color converts to
                // a null nullable color.
                return ToWPFColor(this.mark.Color).Value;
            }
            set
            {
                this.mark.Color = (IImGearRGBQuad)ToImGearColor(new System.Windows.Media.Color?(value)).Value;
                this.OnPropertyChanged();
            }
        }

        [Category("General")]
        [MinMaxValue(0.0, 255.0)]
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
                // Raises the notification under "Visible", the mark's name for this setting.
                this.OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// The grid offers widths from 0 to 40, twice the curve's range; the setter itself does not
        /// clamp.
        /// </summary>
        [MinMaxValue(0.0, 40.0)]
        [Category("General")]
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

        public PropertyWrapperPoint(ImGearARTMark point, IImGearResolution res)
        {
            this.resolution = res;
            this.untypedMark = point;
            // Throws InvalidCastException if the mark is not an ImGearARTPoint; the base's
            // untypedMark keeps the same reference untyped.
            this.mark = (ImGearARTPoint)point;
            this.MarkTypeName = "Point";
        }
    }
}
