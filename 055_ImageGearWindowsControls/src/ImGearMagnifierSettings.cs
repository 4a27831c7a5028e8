namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Holds the magnifier's settings as dependency properties. The class has no InteractionArea,
    /// unlike the zoom and pan settings.
    /// </summary>
    public class ImGearMagnifierSettings : System.Windows.DependencyObject 
    {
        /// <summary>
        /// Loads Magnifier.cur through a pack URI built from the executing assembly's short name. It
        /// needs a running Application and the embedded resource, and throws otherwise.
        /// </summary>
        public ImGearMagnifierSettings() 
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// Assigning here is the only source of a cursor, because CursorProperty is registered
			// with no default.
			System.Windows.Input.Cursor cursor = new 
            System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/Cursors/Magnifier.cur")).Stream); 
            Cursor = cursor; 
        }

        #region Properties
        // DependencyProperty for Width property
        public static readonly System.Windows.DependencyProperty WidthProperty =
            System.Windows.DependencyProperty.Register("Width", 
            typeof(int), typeof(ImGearMagnifierSettings), new System.Windows.PropertyMetadata(120));

        // DependencyProperty for Height property
        public static readonly System.Windows.DependencyProperty HeightProperty =
            System.Windows.DependencyProperty.Register("Height",
            typeof(int), typeof(ImGearMagnifierSettings), new System.Windows.PropertyMetadata(100));

        // DependencyProperty for Zoom property
        public static readonly System.Windows.DependencyProperty ZoomProperty =
            System.Windows.DependencyProperty.Register("Zoom",
            typeof(double), typeof(ImGearMagnifierSettings), new System.Windows.PropertyMetadata(2.0));

        // DependencyProperty for Cursor property
        public static readonly System.Windows.DependencyProperty CursorProperty =
            System.Windows.DependencyProperty.Register("Cursor",
            typeof(System.Windows.Input.Cursor), typeof(ImGearMagnifierSettings), null);
        #endregion

        #region Interface
        /// <summary>
        /// Use Width property to specify the horizontal diameter of the magnifier in screen pixels.
        /// </summary>
        public int Width
        {
            // Defaults to 120 screen pixels. The type is int, so fractional sizes cannot be set.
            get { return (int)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Use Height property to specify the vertical diameter of the magnifier in screen pixels.
        /// </summary>
        public int Height
        {
            // Defaults to 100 screen pixels, so the default lens is wider than it is tall (120 by
            // 100).
            get { return (int)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Use Zoom property to specify the zoom factor of the magnifier.
        /// </summary>
        public double Zoom
        {
            // Defaults to 2.0, so content under the lens shows at twice the current scale.
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Use Cursor property to define the shape of the mouse cursor while using the magnifier.
        /// </summary>
        public System.Windows.Input.Cursor Cursor
        {
            get { return (System.Windows.Input.Cursor)GetValue(CursorProperty); }
            set { SetValue(CursorProperty, value); }
        }
        #endregion
    }
}
