/*
 * Keeps a ListBox's selection and a MouseTool property in step in both directions. Selecting a
 * tool entry whose value is not Custom sets MouseTool to that value minus one. Setting MouseTool
 * selects the first entry whose value is the new value plus one and copies that entry's custom
 * mark controller.
 */
namespace ImageGear.Windows.Controls
{
    public class ImGearPageViewToolbar : System.Windows.Controls.ListBox
    {
        public ImGearPageViewToolbar()
            : base()
        {}

        static ImGearPageViewToolbar()
        {
            // Makes WPF look up the default style keyed by this type instead of ListBox's style.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearPageViewToolbar), 
                new System.Windows.FrameworkPropertyMetadata(typeof(ImGearPageViewToolbar)));
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Only the first newly selected item is read. Deselection alone changes nothing.
            if (e.AddedItems.Count > 0)
            {
                ImGearPageViewTool lastItem = e.AddedItems[0] as ImGearPageViewTool;

                if (lastItem == null)
                {
                    return;
                }
                if (lastItem.MouseTool != ImGearPageViewToolbarMouseTool.Custom)
                {
                    int enumValue = (int)lastItem.MouseTool;
                    // The toolbar values are offset by one from ImGearMouseTool. For example, an
                    // entry value of 3 sets MouseTool to 2.
                    MouseTool = (ImGearMouseTool)(enumValue - 1);
                }
            }
        }

        /// <summary>
        /// Defaults to None. Every change runs OnImageGearMouseToolChanged.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MouseToolProperty = System.Windows.DependencyProperty.Register("MouseTool", typeof(ImGearMouseTool), typeof(ImGearPageViewToolbar), new System.Windows.PropertyMetadata(ImGearMouseTool.None, new System.Windows.PropertyChangedCallback(OnImageGearMouseToolChanged)));

        public ImGearMouseTool MouseTool
        {
            get
            {
                return (ImGearMouseTool)GetValue(MouseToolProperty);
            }
            set
            {
                SetValue(MouseToolProperty, value);
            }
        }

        private static void OnImageGearMouseToolChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The property is registered only on this type, so d is this toolbar.
            if (d == null || e.NewValue == null) return;

            if (e.NewValue is ImGearMouseTool)
            {
                ImGearPageViewToolbar owner = d as ImGearPageViewToolbar;

                // A selected entry that already matches the new value is kept as it is.
                ImGearPageViewTool current = owner.SelectedItem as ImGearPageViewTool;
                // For example, a new value of 2 matches a selected entry whose value is 3. In that
                // case only the controller name is refreshed, and no reselection happens.
                if (current != null && current.MouseTool == (ImGearPageViewToolbarMouseTool)((int)e.NewValue + 1))
                {
                    owner.SelectedCustomMarkController = current.CustomMarkController;
                    return;
                }

                // The foreach cast requires every item to be an ImGearPageViewTool. If no entry
                // matches, the selection and SelectedCustomMarkController stay as they were.
                foreach (ImGearPageViewTool tool in owner.Items)
                {
                    int enumValue = (int)e.NewValue;
                    // This is the reverse of the selection mapping (value + 1). The loop stops at
                    // the first matching item, so when duplicates match, the first one is selected.
                    // Setting SelectedItem raises OnSelectionChanged, which sets the same
                    // MouseTool again, so the change does not repeat.
                    if (tool.MouseTool == (ImGearPageViewToolbarMouseTool)(enumValue + 1))
                    {
                        owner.SelectedItem = tool;
                        owner.SelectedCustomMarkController = tool.CustomMarkController;
                        break;
                    }
                }
            
            }
        }

        /// <summary>
        /// Has no default, so it is null until MouseTool selects an entry. Clicking an entry does
        /// not update it.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedCustomMarkControllerProperty = System.Windows.DependencyProperty.Register("SelectedCustomMarkController", typeof(string), typeof(ImGearPageViewToolbar), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        public string SelectedCustomMarkController
        {
            get
            {
                return (string)GetValue(SelectedCustomMarkControllerProperty);
            }
            set
            {
                SetValue(SelectedCustomMarkControllerProperty, value);
            }
        }

    }
}
