/*
 * Presents a curve mark's settings as typed properties in the General category. Each getter reads
 * the mark, and each setter writes the mark and then calls the inherited OnPropertyChanged. The
 * constructor stores the page and the untyped mark in inherited fields and casts the mark to
 * ImGearARTCurve, so any other mark kind throws InvalidCastException there. Color passes through
 * the inherited ToWPFColor and ToImGearColor conversions. The MinMaxValue ranges, 0 to 255 for
 * opacity, 0 to 20 for width and -3 to 3 for tension, are only declared here, and the setters pass
 * values through unchecked.
 */
using ImageGear.ART.Windows.Controls.MarkPropertyGrid;
using System.ComponentModel;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperCurve : ArtMarkPropertyWrapper
    {
        private ImGearARTCurve mark;

        public PropertyWrapperCurve(ImGearARTMark mark, ImGearPage page)
        {
            this.page = page;

            this.untypedMark = mark;
            this.mark = (ImGearARTCurve)mark;
            MarkTypeName = "Curve";
        }

        #region Curve properties
        [Category("General")]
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
        [DisplayName("Color")]
        public System.Windows.Media.Color Color
        {
            get
            {
                return ToWPFColor(mark.Color);
            }
            set
            {
                mark.Color = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Style")]
        public ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [MinMaxValue(0, 20)]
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

        [Category("General")]
        [MinMaxValue(-3, 3)]
        public float Tension
        {
            get
            {
                return mark.Tension;
            }
            set
            {
                mark.Tension = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Labelled Visibility but backed by the mark's Visible flag.
        /// </summary>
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
        #endregion
    }
}
