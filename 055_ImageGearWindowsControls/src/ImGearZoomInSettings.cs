namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Holds the zoom-in tool's settings as dependency properties, so each can be bound or styled
    /// in XAML.
    /// </summary>
    public class ImGearZoomInSettings : System.Windows.DependencyObject
    {
        // CLR properties

        public double ZoomFactor
        {
            // Defaults to 1.2, so each zoom-in step multiplies the scale by 1.2; for example, 100%
            // becomes 120%.
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        // DependencyProperty for ZoomFactor property
        public static readonly System.Windows.DependencyProperty ZoomFactorProperty =
            System.Windows.DependencyProperty.Register("ZoomFactor", 
            typeof(double), typeof(ImGearZoomInSettings), new System.Windows.PropertyMetadata(1.2));

        /// <summary>
        /// Loads ZoomIn.cur from this assembly's resources through a pack URI built from the
        /// assembly's short name. Construction throws if the resource is absent or no Application is
        /// running.
        /// </summary>
        public ImGearZoomInSettings() 
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly(); 
			// The stream is handed straight to the Cursor. The registered default for Cursor is
			// null, so this line is what gives the tool its shape.
			System.Windows.Input.Cursor cursor = new 
            System.Windows.Input.Cursor(System.Windows.Application.GetResourceStream(new System.Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/Cursors/ZoomIn.cur")).Stream); 
            Cursor = cursor; 
        }

        // DependencyProperty for Cursor property
        public static readonly System.Windows.DependencyProperty CursorProperty =
            System.Windows.DependencyProperty.Register("Cursor",
            typeof(System.Windows.Input.Cursor), typeof(ImGearZoomInSettings), null);


        // DependencyProperty for InteractionArea property
        public static readonly System.Windows.DependencyProperty InteractionAreaProperty =
                System.Windows.DependencyProperty.Register("InteractionArea", typeof(ImGearInteractionArea), 
                typeof(ImGearZoomInSettings), new System.Windows.PropertyMetadata(ImGearInteractionArea.Device));

        /// <summary>
        /// Use Cursor property to define the shape of the mouse cursor while zooming in.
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
