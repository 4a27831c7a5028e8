/*
 * Renders the WPF element passed as the converter parameter into a bitmap, so that a live visual
 * can be bound wherever an image source is expected. In design mode it first runs a nested
 * dispatcher frame so that queued rendering work can finish. It then forces a full layout pass and
 * captures the element at its own Width and Height. Conversion works one way only.
 */
using System.Windows.Threading;

namespace ImageGear.Windows.Controls
{
    public class ImGearImageConverter : System.Windows.Data.IValueConverter
    {

        #region Converting

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In the designer, the nested frame keeps the dispatcher processing until the
            // Render-priority callback clears Continue, so operations queued ahead of it at that
            // priority or higher run first.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(parameter as
            System.Windows.FrameworkElement))
            {
                // Wait for a bit until visual is properly initialized in design mode
                DispatcherFrame frame = new DispatcherFrame();
                DispatcherOperation backgroundOp = System.Windows.Threading.Dispatcher.CurrentDispatcher.
                    BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, 
                    (DispatcherOperationCallback)delegate(object f)
                    {
                        frame.Continue = false;
                        return null;
                    }, null);
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }

            // The image comes from the parameter, not from the bound value. The parameter must be
            // a FrameworkElement, or reading Width below fails on null.
            System.Windows.FrameworkElement container = parameter as System.Windows.FrameworkElement;

            // Written as !(x > 0) so that NaN, which is Width's value when unset, is rejected too.
            // The element needs explicit positive Width and Height, or the result is null.
            if (!(container.Width > 0) || !(container.Height > 0))
                return null;

            container.UpdateLayout();

            System.Windows.Size sz = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
            // Measuring against infinite space lets the element take its natural size, and Arrange
            // then places it at the origin, so it is laid out even when it is not in a visual
            // tree.
            container.Measure(sz);
            container.Arrange(new System.Windows.Rect(container.DesiredSize));

            // The pixel size is the rounded Width and Height, with ties going to even (100.5 gives
            // 100). At 96 DPI one layout unit is one pixel.
            System.Windows.Media.Imaging.RenderTargetBitmap result = new System.Windows.Media.Imaging.RenderTargetBitmap(
                System.Convert.ToInt32(container.Width), System.Convert.ToInt32(container.Height), 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            result.Render(container);

            return result;
        }


        #endregion

        #region ConvertBack
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bitmaps cannot be turned back into elements, so two-way bindings fail here.
            throw new System.NotSupportedException();
        }

        #endregion

    }
}
