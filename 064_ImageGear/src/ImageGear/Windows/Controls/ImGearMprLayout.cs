using ImageGear.Core;
using IGMprViewType = ImageGear.Dicom.Forms.IGMprViewType;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Where another plane cuts a controller's current slice: the reference line from StartPoint to
    /// EndPoint, in the slice's own coordinates (relative to the controller's Left and Top).
    /// </summary>
    public class ImGearMprLayout
    {
        private readonly ImGearPoint startPoint;
        private readonly ImGearPoint endPoint;

        internal ImGearMprLayout(ImGearPoint startPoint, ImGearPoint endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public ImGearPoint StartPoint
        {
            get { return startPoint; }
        }

        public ImGearPoint EndPoint
        {
            get { return endPoint; }
        }

        /// <summary>
        /// The plane shown through this part of the slice.
        /// </summary>
        internal IGMprViewType ViewType { get; set; }
    }
}
