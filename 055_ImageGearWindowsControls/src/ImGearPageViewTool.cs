/*
 * Describes one toolbar entry: its tooltip text, an icon, a mouse-tool value that the toolbar maps
 * onto ImGearMouseTool, and a custom mark controller name that the toolbar copies when it selects
 * the entry.
 */
namespace ImageGear.Windows.Controls
{
    public class ImGearPageViewTool : System.Windows.DependencyObject
    {
        /// <summary>
        /// Assigns local values for each property. CustomMarkController ends up null, not the
        /// registered default of an empty string.
        /// </summary>
        public ImGearPageViewTool()
        {
            ToolTip = "";
            MouseTool = ImGearPageViewToolbarMouseTool.Custom;
            Image = null;
            CustomMarkController = null;
        }

        /// <summary>
        /// The registered names must match the CLR property names so that XAML and bindings find
        /// them.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ToolTipProperty = System.Windows.DependencyProperty.Register("ToolTip", typeof(string), typeof(ImGearPageViewTool), new System.Windows.PropertyMetadata(""));
        /// <summary>
        /// Custom is the default, so an entry that is given no tool leaves the toolbar's MouseTool
        /// unchanged when it is selected.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MouseToolProperty = System.Windows.DependencyProperty.Register("MouseTool", typeof(ImGearPageViewToolbarMouseTool), typeof(ImGearPageViewTool), new System.Windows.PropertyMetadata(ImGearPageViewToolbarMouseTool.Custom));
        public static readonly System.Windows.DependencyProperty CustomMarkControllerProperty = System.Windows.DependencyProperty.Register("CustomMarkController", typeof(string), typeof(ImGearPageViewTool), new System.Windows.PropertyMetadata(""));
        /// <summary>
        /// Registered with no default value, so Image reads null until it is set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageProperty = System.Windows.DependencyProperty.Register("Image", typeof(System.Windows.Media.ImageSource), typeof(ImGearPageViewTool), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        public string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }

        public ImGearPageViewToolbarMouseTool MouseTool
        {
            get
            {
                return (ImGearPageViewToolbarMouseTool)GetValue(MouseToolProperty);
            }
            set
            {
                SetValue(MouseToolProperty, value);
            }
        }

        /// <summary>
        /// A ListBox with no item template shows this text for the entry. It returns null if
        /// ToolTip has been set to null.
        /// </summary>
        public override string ToString()
        {
            return ToolTip;
        }

        /// <summary>
        /// The toolbar copies this into its SelectedCustomMarkController only when the entry is
        /// picked because MouseTool changed.
        /// </summary>
        public string CustomMarkController
        {
            get
            {
                return (string)GetValue(CustomMarkControllerProperty);
            }
            set
            {
                SetValue(CustomMarkControllerProperty, value);
            }
        }

        public System.Windows.Media.ImageSource Image
        {
            get
            {
                return (System.Windows.Media.ImageSource)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }
    }
}
