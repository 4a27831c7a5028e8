namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Holds the hand-pan tool's settings. Unlike the other tools it needs no cursor file, because
    /// its default comes from the system cursors.
    /// </summary>
    public class ImGearHandPanSettings : System.Windows.DependencyObject
    { 
        #region Constructors
        /// <summary>
        /// Nothing is set here; both properties rely on their registered defaults.
        /// </summary>
        public ImGearHandPanSettings() 
        {}
        #endregion

        #region Properties
        // DependencyProperty for Cursor property
        public static readonly System.Windows.DependencyProperty CursorProperty =
            System.Windows.DependencyProperty.Register("Cursor",
            typeof(System.Windows.Input.Cursor), typeof(ImGearHandPanSettings), new System.Windows.PropertyMetadata(System.Windows.Input.Cursors.Hand));

        // DependencyProperty for InteractionArea property
        public static readonly System.Windows.DependencyProperty InteractionAreaProperty =
                System.Windows.DependencyProperty.Register("InteractionArea", typeof(ImGearInteractionArea), 
                typeof(ImGearHandPanSettings), new System.Windows.PropertyMetadata(ImGearInteractionArea.Device));
        #endregion

        #region Interface

        /// <summary>
        /// Use Cursor property to define the shape of the mouse cursor while scrolling.
        /// </summary>
        public System.Windows.Input.Cursor Cursor
        {
            get
            {
                // Returns the system Hand cursor until a value is set.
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
                // Defaults to Device, matching the zoom tools.
                return (ImGearInteractionArea)GetValue(InteractionAreaProperty);
            }
            set
            {
                SetValue(InteractionAreaProperty, value);
            }
        }

        #endregion
    }
}
