/*
 * Presents a point mark's color, opacity, visibility and width as General properties. Getters read
 * from the mark, and setters write to the mark and then call the inherited OnPropertyChanged. The
 * constructor keeps the page and the untyped mark in inherited fields and casts the mark to
 * ImGearARTPoint, which throws InvalidCastException for other mark kinds. MinMaxValue declares 0
 * to 40 for width and 0 to 255 for opacity, but the setters do not check these ranges.
 */
using ImageGear.ART.Windows.Controls.MarkPropertyGrid;
using System.ComponentModel;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    internal sealed class PropertyWrapperPoint : ArtMarkPropertyWrapper
    {
        private ImGearARTPoint mark;

        public PropertyWrapperPoint(ImGearARTMark point, ImGearPage page)
        {
            this.page = page;

            this.untypedMark = point;
            this.mark = (ImGearARTPoint)point;
            MarkTypeName = "Point";
        }
        #region Point properties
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

        [Category("General")]
        [MinMaxValue(0, 40)]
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
        #endregion
    }
}
