using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART.Windows.Controls.MarkPropertyGrid;
using ImageGear.Windows.Controls;

namespace ImageGear.ART.Windows.Controls
{
    // A custom UserControl built for presenting mark classes in the UI.
    // This class wraps around the wrapper class and is passed a reference to the
    // current mark class.
    internal partial class MarkEditor : UserControl, IMarkEditor
    {
        /// <summary>
        /// Orders property rows within a category by Name with culture-sensitive ordinal-free
        /// comparison, so rows come out alphabetical by Name rather than by DisplayName.
        /// </summary>
        internal class PropertyItemComparer : IComparer<PropertyItem>
        {
            public int Compare(PropertyItem x, PropertyItem y)
            {
                return string.Compare(x.Name, y.Name);
            }
        }

        /// <summary>
        /// Set only through the PageView property, which rebuilds the wrapper; a null view leaves
        /// the mark unwrapped and the grid untouched.
        /// </summary>
        private PageView pageView;
        private ArtMarkPropertyWrapper markWrapper;
        private ValueEditorBase selectedEditor;
        /// <summary>
        /// False until the Loaded event; selection changes before then are deferred through
        /// resetLoadedObject because the grid cannot be built yet.
        /// </summary>
        private bool loaded;
        private bool resetLoadedObject;
        /// <summary>
        /// Guards the re-assignment of Mark in MarkWrapper_PropertyChanged so the rebuild it
        /// triggers cannot start another rebuild.
        /// </summary>
        private bool markEditorRefresh;

        public MarkEditor()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PropertyGrid_Loaded);
        }

        // Change mark event
        public event DependencyPropertyChangedEventHandler MarkChanged;

        public static readonly DependencyProperty MarkProperty =
         DependencyProperty.Register("Mark", typeof(ImGearARTMark),
             typeof(MarkEditor), new PropertyMetadata(null, OnMarkChanged));

        // OnMarkChanged
        // 
        // Provides handler for mark assignment (i.e. updates the UI)
        private static void OnMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // cast to correct type
            MarkEditor me = d as MarkEditor;
            // Rebuilding the wrapper runs before MarkChanged is raised, so listeners already see
            // the new SelectedObject.
            me.UpdateMarkWrapper();
            // call handler
            if (me.MarkChanged != null)
            {
                me.MarkChanged(me, e);
            }
        }

        // OnSelectedObjectChanged
        //
        // Provides handler for mark wrapper assignment (i.e. resets the main
        // grid panel to correspond to the selected mark's attributes)
        internal static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object),
                typeof(MarkEditor), new PropertyMetadata(null, OnSelectedObjectChanged));

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // cast to correct type
            MarkEditor me = d as MarkEditor;
            if (me != null)
            {
                // Before Loaded the grid is not built; the request is only remembered and
                // PropertyGrid_Loaded rebuilds from the current SelectedObject.
                if (!me.loaded)
                {
                    me.resetLoadedObject = true;
                }
                else
                {
                    // Update main grid with mark wrapper data
                    if (e.NewValue != null)
                        me.ResetObject(e.NewValue);
                    else
                    {
                        // A null selection clears the grid and leaves a single header row reading
                        // "No mark", with no splitter.
                        me.ResetMainGrid();
                        // AddHeaderRow increments before use, so starting at 0 puts this header in
                        // row 1, not row 0.
                        int rowIndex = 0;
                        me.AddHeaderRow("No mark", ref rowIndex, false);
                    }
                }
            }
        }

        // ParseObject
        // 
        // Loads list with all of the properties and associated state attributes
        // for a given MarkPropertyWrapper class for later use in the Setting 
        // Grid's elements.
        private static List<PropertyItem> ParseObject(object objItem)
        {
            // A null object yields an empty list, so SetObject then adds no rows and returns -1.
            if (objItem == null)
                return new List<PropertyItem>();

            List<PropertyItem> currPropList = new List<PropertyItem>();

            foreach (PropertyInfo info in objItem.GetType().GetProperties())
            {
                // Determine if the property should be displayed (browsability)
                bool browsable = true;
                BrowsableAttribute browsableAttrib = PropertyItem.GetAttribute<BrowsableAttribute>(info);
                if (browsableAttrib != null)
                    browsable = browsableAttrib.Browsable;

                // Add property to list if it is to be displayed
                if (browsable)
                {
                    object currObj;
                    bool isBinary = false;
                    // A getter that throws drops only that property from the grid; the rest are
                    // still listed.
                    try
                    {
                        currObj = info.GetValue(objItem, null);

                        PropertyItem currItem;
                        currItem = new PropertyItem(objItem, currObj, info, isBinary);

                        // Only add properties that do not have sub-properties, i.e. only children
                        currPropList.Add(currItem);

                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            return currPropList;
        }
        #region GUI assistance methods

        // CreateLabel
        //
        // Creates and returns a generic label to use in the settings grid
        private static PropertyGridLabel CreateLabel(string name, string displayName)
        {
            TextBlock textBlock = new TextBlock()
            {
                Text = displayName,
                Margin = new Thickness(0),
            };

            PropertyGridLabel label = new PropertyGridLabel()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                Content = textBlock
            };
            return label;
        }

        // GetCategoryMargin
        //
        // Returns a generic border holding the "show" and "hide" category
        // toggles in the settings grid
        private static Border GetCategoryMargin(string tagValue, FrameworkElement hide, FrameworkElement show)
        {
            StackPanel stackPanel = new StackPanel()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Tag = tagValue
            };

            stackPanel.Children.Add(hide);
            stackPanel.Children.Add(show);

            Border border = new Border()
            {
                Background = new SolidColorBrush(MarkEditor.BackgroundColor),
                Child = stackPanel
            };

            return border;
        }

        // GetCategoryHeader
        //
        // Returns a generic border for displaying the category header in the settings grid
        private static Border GetCategoryHeader(string category)
        {
            TextBlock textBlock = new TextBlock()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                Text = category,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Foreground = new SolidColorBrush(Colors.Gray),
                Margin = new Thickness(3, 0, 0, 0),
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily("Arial Narrow")
            };

            Border categoryHeader = new Border()
            {
                Background = new SolidColorBrush(MarkEditor.BackgroundColor),
                Child = textBlock
            };

            Panel.SetZIndex(categoryHeader, 1);

            return categoryHeader;
        }
        // GetItemMargin
        //
        // Returns a generic border for displaying the setting entry in the settings grid
        private static Border GetItemMargin(string tagValue)
        {
            Border border = new Border()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                Margin = new Thickness(0),
                BorderThickness = new Thickness(0),
                Background = new SolidColorBrush(MarkEditor.BackgroundColor),
                Tag = tagValue
            };
            return border;
        }

        // GetItemLabel
        //
        // Returns a generic border for displaying the setting entry's label in the settings grid
        private static Border GetItemLabel(PropertyGridLabel label, string tagValue)
        {
            Border border = new Border()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                Margin = new Thickness(0),
                BorderBrush = new SolidColorBrush(MarkEditor.BackgroundColor),
                BorderThickness = new Thickness(0, 0, 1, 1),
                Child = label,
                Tag = tagValue
            };
            return border;
        }

        // GetItemEditor
        //
        // Returns a generic border for displaying the setting entry's value handler in the settings grid
        private static Border GetItemEditor(ValueEditorBase editor, string tagValue)
        {
            Border border = new Border()
            {
                Name = "name" + Guid.NewGuid().ToString("N"),
                Margin = new Thickness(1, 0, 0, 0),
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = new SolidColorBrush(MarkEditor.BackgroundColor),
                Child = editor,
                Tag = tagValue,
            };
            return border;
        }

        // GetImage
        //
        // Returns an image in "plus" or "minus" form based on the input type to be
        // used to toggle category visibility in the settings grid
        private static FrameworkElement GetImage(string type)
        {
            FrameworkElement border = new Border()
            {
                Background = new SolidColorBrush(Colors.White),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
                BorderBrush = new SolidColorBrush(Colors.DarkGray)
            };

            Canvas canvas = new Canvas()
            {
                Width = 9,
                Height = 9,
                IsHitTestVisible = false,
                Background = null
            };

            ((Border)border).Child = canvas;

            border.Name = "name" + Guid.NewGuid().ToString("N");
            border.VerticalAlignment = VerticalAlignment.Center;
            border.HorizontalAlignment = HorizontalAlignment.Center;

            System.Windows.Shapes.Line l1 = new System.Windows.Shapes.Line()
            {
                IsHitTestVisible = false,
                Stroke = new SolidColorBrush(Colors.Black),
                StrokeThickness = 1,
                X1 = 2,
                Y1 = 5,
                X2 = 8,
                Y2 = 5
            };

            canvas.Children.Add(l1);

            canvas.Margin = new Thickness(-1, -1, 0, 0);

            if (type == "plus")
            {
                System.Windows.Shapes.Line l2 = new System.Windows.Shapes.Line()
                {
                    IsHitTestVisible = false,
                    Stroke = new SolidColorBrush(Colors.Black),
                    StrokeThickness = 1,
                    X1 = 5,
                    Y1 = 2,
                    X2 = 5,
                    Y2 = 8
                };

                canvas.Children.Add(l2);
            }
            return border;
        }
        #endregion

        // UpdateMarkWrapper
        //
        // Wrapper class for mark prior to display in grid
        private void UpdateMarkWrapper()
        {
            // detach the event handler
            if (this.markWrapper != null)
            {
                // Unhooks the old wrapper before it is replaced, or when PageView is cleared, so
                // its later changes no longer redraw the page.
                this.markWrapper.PropertyChanged -= this.MarkWrapper_PropertyChanged;
            }
            // Without a PageView no wrapper can be built, since the factory needs PageView.Page;
            // Mark changes are then ignored until PageView is set.
            if (this.PageView != null)
            {
                if (this.Mark != null)
                {
                    ArtMarkPropertyWrapper wrapper =
                        ArtMarkPropertyWrapperFactory.GetWrapper(this.Mark, this.PageView.Page);
                    this.markWrapper = wrapper;
                    // Assigning SelectedObject triggers OnSelectedObjectChanged, which rebuilds
                    // the grid (or defers it until loaded).
                    this.SelectedObject = markWrapper;

                    // attach the event handler
                    if (this.markWrapper != null)
                    {
                        this.markWrapper.PropertyChanged += this.MarkWrapper_PropertyChanged;
                    }
                }
                else
                {
                    this.SelectedObject = null;
                }
            }// of if (this.PageView != null)
        }

        // MarkWrapper_PropertyChanged
        //
        // Triggers update of underlying mark if wrapper property changes (except as noted below)

        private void MarkWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // For an image mark a new FileName means the pixel data must be reloaded from the
            // file, so the update is called with false instead of true.
            if (this.Mark is ImGearARTImage && e.PropertyName == "FileName")
            {
                // we need to reset mark image data, which is loaded from associated file
                this.PageView.UpdateAnnotations(false);
            }
            else
            {
                this.PageView.UpdateAnnotations(true);
            }
            // some properties require UI update because their change causes changing of other properties' UI
            if (e.PropertyName == "Unit" || e.PropertyName == "TextType" || e.PropertyName == "IsClosed")
            {
                if (!this.markEditorRefresh)
                {
                    // re-create UI
                    this.markEditorRefresh = true;
                    ImGearARTMark mark = this.Mark;
                    // Setting Mark to null then back forces OnMarkChanged twice; assigning the
                    // same value once would not fire the change callback.
                    this.Mark = null;
                    this.Mark = mark;
                    this.markEditorRefresh = false;
                }
            }
        }

        internal static Color BackgroundColor
        {
            get
            {
                return Color.FromArgb(0xFF, 0xE9, 0xEC, 0xFA);
            }
        }

        // Close
        //
        // Pushes close event to parent element
        public event RoutedEventHandler RequestClose;
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (RequestClose != null)
            {
                RequestClose(this, new RoutedEventArgs());
            }
        }

        internal int DefaultLabelWidth
        {
            set { this.SetValue(DefaultLabelWidthProperty, value); }
            get { return (int)this.GetValue(DefaultLabelWidthProperty); }
        }
        internal static readonly DependencyProperty DefaultLabelWidthProperty =
         DependencyProperty.Register("DefaultLabelWidth", typeof(int),
             typeof(MarkEditor), new PropertyMetadata(75));

        #region Dependency property accessors
        /// <summary>
        /// Gets or sets a value which determines whether Close button is visible.
        /// </summary>
        public bool IsCloseButtonVisible
        {
            get { return this.btnClose.Visibility == Visibility.Visible; }
            set { this.btnClose.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ImGearARTMark Mark
        {
            get { return (ImGearARTMark)this.GetValue(MarkProperty); }
            set { this.SetValue(MarkProperty, value); }
        }

        public PageView PageView
        {
            get { return this.pageView; }
            // Setting the view always rebuilds the wrapper, even when the same view is assigned
            // again.
            set { this.pageView = value; this.UpdateMarkWrapper(); }
        }

        internal object SelectedObject
        {
            get { return this.GetValue(SelectedObjectProperty); }
            set { this.SetValue(SelectedObjectProperty, value); }
        }
        #endregion

        #region Underlying property and label management

        // GetCategoryList
        //
        // Returns an alphabetized list of all categories present for the underlying object
        private List<string> GetCategoryList(List<PropertyItem> props)
        {
            List<string> categoryList = new List<string>();

            foreach (PropertyItem item in props)
            {
                if (!categoryList.Contains(item.Category))
                    categoryList.Add(item.Category);
            }
            categoryList.Sort(StringComparer.CurrentCulture);
            return categoryList;
        }

        // SetObject
        // 
        // Update's the table's contents from internal current mark attributes
        // Returns the size to use in the total window size calculations
        private int SetObject(object obj)
        {
            List<PropertyItem> propList = new List<PropertyItem>();
            // Starts at -1 because each Add*Row increments before placing, so the first row lands
            // at index 0.
            int rowCount = -1;

            // Build up a dictionary of all properties
            propList = ParseObject(obj);

            // Split out properties by category and select category for addition
            List<string> categoryList = GetCategoryList(propList);

            // Put "General" category at top of list
            if (categoryList.Contains("General"))
            {
                // "General" is added first and stays expanded; every other category follows
                // alphabetically and may start collapsed.
                this.AddCategory(propList, "General", ref rowCount);
            }
            // Populate any other categories (in alphabetical order)
            foreach (string category in categoryList)
            {
                if (category != "General")
                {
                    if (this.AddCategory(propList, category, ref rowCount))
                    {
                        // A category whose Visibility property is false starts collapsed, shown
                        // only by its header and "plus" toggle.
                        this.ToggleCategoryVisible(false, category);
                    }
                }
            }
            // Post-increment returns the value before the increment, so this is the index of the
            // last row added, not the row count.
            return (rowCount++);
        }

        // GetProperties
        //
        // Returns a sorted list of all items in a given category
        private List<PropertyItem> GetProperties(List<PropertyItem> props, string category)
        {
            List<PropertyItem> displayed = new List<PropertyItem>();

            foreach (PropertyItem item in props)
            {
                if (item.Category == category)
                    displayed.Add(item);
            }
            displayed.Sort((IComparer<PropertyItem>)(new PropertyItemComparer()));
            return displayed;
        }

        // AddCategory
        //
        // Adds all elements associated with the input category, including a header and
        // all underlying property items. Returns true if all entries in this category
        // are hidden (i.e. visibility is hidden)
        private bool AddCategory(List<PropertyItem> props, string category, ref int rowCount)
        {
            List<PropertyItem> currProps = GetProperties(props, category);
            bool allHidden = false;

            if (category != "General")
            {
                foreach (PropertyItem item in currProps)
                {
                    // Only a property named "Visibility" decides collapsing; its Value is cast to
                    // bool and would throw if it held another type.
                    if ((item.DisplayName == "Visibility") && ((bool)(item.Value) == false))
                    {
                        allHidden = true;
                        break;
                    }
                }
            }
            this.AddHeaderRow(category, ref rowCount, allHidden);

            foreach (PropertyItem item in currProps)
            {
                this.AddPropertyRow(item, ref rowCount);
            }
            return allHidden;
        }

        // MarkName
        //
        // Return current mark name. The object has to be ArtMarkPropertyWrapper
        private string MarkName()
        {
            string name = String.Empty;
            if ((this.SelectedObject != null) && (this.SelectedObject is ArtMarkPropertyWrapper))
            {
                name = (this.SelectedObject as ArtMarkPropertyWrapper).GetName();
            }
            return name;
        }

        // ResetObject
        //
        // Resets the main grid with the current object
        private void ResetObject(object obj)
        {
            this.ResetMainGrid();
            // build list of properties
            int rowCount = this.SetObject(obj);

            // A result of 0 or less means at most one row, so no splitter is added.
            if (rowCount > 0)
            {
                this.AddGridSplitter(rowCount);
            }
        }
        private void ResetMainGrid()
        {
            this.MainGrid.Children.Clear();
            this.MainGrid.RowDefinitions.Clear();
        }
        #endregion

        // GUI management
        #region Grid construction methods
        // AddHeaderRow
        //
        // Adds a new row with visibility toggle and category name to the settings grid
        private void AddHeaderRow(string category, ref int rowIndex, bool needHideCategory)
        {
            // Callers pass the index of the previous row; it is advanced first, so -1 places the
            // first header at row 0.
            rowIndex++;

            this.MainGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(21.0)
            });

            // Create the show and hide options for the category
            Border border = GetCategoryMargin(
                category,
                GetHideImage(needHideCategory ? Visibility.Collapsed : Visibility.Visible),
                GetShowImage((needHideCategory ? Visibility.Visible : Visibility.Collapsed)));

            this.MainGrid.Children.Add(border);
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 0);

            // Add category name
            border = GetCategoryHeader(category);
            this.MainGrid.Children.Add(border);
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 1);
            Grid.SetColumnSpan(border, 2);
        }

        // AddPropertyRow
        //
        // Adds a new row for the individual property with configure for editing the property value
        private void AddPropertyRow(PropertyItem item, ref int rowIndex)
        {
            // Create the margin block, label, and value editor
            PropertyGridLabel label = CreateLabel(item.Name, item.DisplayName);
            ValueEditorBase editor = EditorService.GetEditor(item, label);

            // Tag bound for toggling visibility
            if (editor == null)
                return;
            editor.GotFocus += Editor_GotFocus;
            editor.MouseLeftButtonDown += Editor_MouseLeftButtonDown;
            rowIndex++;

            this.MainGrid.RowDefinitions.Add(new RowDefinition());

            string category = item.Category;

            // Add border to properties grid
            Border border = GetItemMargin(category);
            this.MainGrid.Children.Add(border);
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 0);

            // Add label to properties grid
            border = GetItemLabel(label, category);
            this.MainGrid.Children.Add(border);
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 1);

            // Add value editor to properties grid
            border = GetItemEditor(editor, category);
            this.MainGrid.Children.Add(border);
            Grid.SetRow(border, rowIndex);
            Grid.SetColumn(border, 2);
        }

        // AddGridSplitter
        //
        // Adds a splitter to the left of the property label column
        private void AddGridSplitter(int rowCount)
        {
            GridSplitter splitter = new GridSplitter()
            {
                IsTabStop = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = new SolidColorBrush(Colors.Transparent),
                ShowsPreview = false,
                Width = 2,
            };

            // put edit boxes column. Stretching column will work incorrect without these information
            Grid.SetColumn(splitter, 2);
            // rowCount is the last row index, so the splitter spans every row except the final
            // one.
            Grid.SetRowSpan(splitter, rowCount);
            Panel.SetZIndex(splitter, 1);
            this.MainGrid.Children.Add(splitter);
        }
        #endregion

        // GUI handlers
        #region GUI handler methods

        // ToggleCategoryVisible
        //
        // Toggles visibility of elements in category (indicated by tag value)
        private void ToggleCategoryVisible(bool show, string tagValue)
        {
            foreach (FrameworkElement element in this.MainGrid.Children)
            {
                object value = element.Tag;
                if (value != null)
                {
                    // Every tagged child of MainGrid is assumed to hold a string tag; another tag
                    // type would throw here.
                    string tag = (string)value;

                    // Alter visibility based on input
                    if (tagValue == tag)
                        element.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        // GetHideImage
        //
        // Returns an image that can be used to hide a category (associates the proper
        // event handler to it)
        private FrameworkElement GetHideImage(Visibility visibility)
        {
            FrameworkElement image = GetImage("minus");
            image.Visibility = visibility;
            image.MouseLeftButtonUp += CategoryHide_MouseLeftButtonUp;

            return image;
        }

        // GetShowImage
        //
        // Returns an image that can be used to show a category (associates the proper
        // event handler to it)
        private FrameworkElement GetShowImage(Visibility visibility)
        {
            FrameworkElement image = GetImage("plus");
            image.Visibility = visibility;
            image.MouseLeftButtonUp += CategoryShow_MouseLeftButtonUp;
            return image;
        }
        #endregion
        #region Event handlers

        // PropertyGrid_Loaded
        // 
        // Event: an component loaded event
        private void PropertyGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.loaded = true;
            // at this point we know all properties defaults so we can calculate UI
            if (this.resetLoadedObject)
            {
                this.resetLoadedObject = false;
                this.ResetObject(this.SelectedObject);
            }
            // Re-applies the button's own current visibility; the getter reads the same Visibility
            // the setter writes.
            this.btnClose.Visibility = this.IsCloseButtonVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Editor_GotFocus
        //
        // Event: an element gained focus in a label or property grid
        private void Editor_GotFocus(object sender, RoutedEventArgs e)
        {
            ValueEditorBase editor = sender as ValueEditorBase;
            // Only one editor is marked selected at a time; the previous one is cleared before the
            // new one is set.
            if (editor != this.selectedEditor)
            {
                if (this.selectedEditor != null)
                    this.selectedEditor.IsSelected = false;
                this.selectedEditor = editor;

                if (editor != null)
                    this.selectedEditor.IsSelected = true;
            }
        }

        // Editor_MouseLeftButtonDown
        // 
        // Event: an component editor gained focus in a label or property grid
        private void Editor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ValueEditorBase editor = sender as ValueEditorBase;
            if (editor != this.selectedEditor)
            {
                if (this.selectedEditor != null)
                    this.selectedEditor.IsSelected = false;
                this.selectedEditor = editor;

                if (editor != null)
                    this.selectedEditor.IsSelected = true;
            }
        }

        // Toggle category visibility handlers
        private void CategoryHide_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            StackPanel parent = element.Parent as StackPanel;

            // The header's StackPanel holds the "minus" image at index 0 and the "plus" image at
            // index 1, as built in GetCategoryMargin; swapping their visibility depends on that
            // order.
            string tagValue = (string)parent.Tag;
            ((FrameworkElement)parent.Children[0]).Visibility = Visibility.Collapsed;
            ((FrameworkElement)parent.Children[1]).Visibility = Visibility.Visible;
            this.ToggleCategoryVisible(false, tagValue);
        }

        private void CategoryShow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            StackPanel parent = element.Parent as StackPanel;

            string tagValue = (string)parent.Tag;
            ((FrameworkElement)parent.Children[0]).Visibility = Visibility.Visible;
            ((FrameworkElement)parent.Children[1]).Visibility = Visibility.Collapsed;
            this.ToggleCategoryVisible(true, tagValue);
        }
        #endregion
    }
}
