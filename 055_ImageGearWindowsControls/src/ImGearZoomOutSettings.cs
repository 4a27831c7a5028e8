namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Holds the zoom-out tool's settings as dependency properties, so each can be bound or styled
    /// in XAML.
    /// </summary>
    public class ImGearZoomOutSettings : System.Windows.DependencyObject
    {
        // CLR properties

        public double ZoomFactor
        {
            // Defaults to 0.8, so each zoom-out step multiplies the scale by 0.8; for example,
            // 100% becomes 80%. This is not the inverse of zoom-in's 1.2, so one step in and one
            // out gives 96%.
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        // DependencyProperty for ZoomFactor property
        public static readonly System.Windows.DependencyProperty ZoomFactorProperty =
            System.Windows.DependencyProperty.Register("ZoomFactor", 
            typeof(double), typeof(ImGearZoomOutSettings), new System.Windows.PropertyMetadata(0.8));

        /// <summary>
        /// Loads ZoomOut.cur from this assembly through a pack URI built from the assembly's short
        /// name. Construction throws when no Application is running or the resource is absent.
        /// </summary>
        public ImGearZoomOutSettings()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// CursorProperty registers no default, so without this assignment the cursor stays
			// null.
			System.Windows.Input.Cursor cursor = new 
            System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/Cursors/ZoomOut.cur")).Stream); 
            Cursor = cursor;
        }

        // DependencyProperty for Cursor property
        public static readonly System.Windows.DependencyProperty CursorProperty =
            System.Windows.DependencyProperty.Register("Cursor",
            typeof(System.Windows.Input.Cursor), typeof(ImGearZoomOutSettings), null);

        // DependencyProperty for InteractionArea property
        public static readonly System.Windows.DependencyProperty InteractionAreaProperty =
                System.Windows.DependencyProperty.Register("InteractionArea", typeof(ImGearInteractionArea),
                typeof(ImGearZoomOutSettings), new System.Windows.PropertyMetadata(ImGearInteractionArea.Device));

        /// <summary>
        /// Use Cursor property to define the shape of the mouse cursor while zooming out.
        /// </summary>
        public System.Windows.Input.Cursor Cursor
        {
            get
            {
                return (System.Windows.Input.Cursor)GetValue(CursorProperty);
            }
            set
            {
                SetValue(CursorProperty, value);
            }
        }

        /// <summary>
        /// Use InteractionArea property to specify the interaction area for this mouse tool.
        /// </summary>
        public ImGearInteractionArea InteractionArea
        {
            get
            {
                return (ImGearInteractionArea)GetValue(InteractionAreaProperty);
            }
            set
            {
                SetValue(InteractionAreaProperty, value);
            }
        }
    }
}
