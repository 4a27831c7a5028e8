using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls.MarkPropertyGrid;

namespace A
{
    /// <summary>
    /// The property grid of a mark: one row per property of the mark's property wrapper (ArtMarkPropertyWrapperFactory),
    /// grouped by category, each with its name and a value editor (EditorService), and a Close button that asks the
    /// window to close (RequestClose). A changed value redraws the annotator, when there is one.
    /// </summary>
    internal class MarkPropertyGridControl : UserControl
    {
        private readonly AnnotatorView owner;
        private readonly Grid rows = new Grid();
        private ImGearARTMark mark;
        private IImGearResolution pageResolution;

        public MarkPropertyGridControl(AnnotatorView owner)
        {
            this.owner = owner;
            rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Button closeButton = new Button();
            closeButton.Content = "Close";
            closeButton.HorizontalAlignment = HorizontalAlignment.Right;
            closeButton.Click += delegate { OnRequestClose(); };

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(closeButton, Dock.Bottom);
            panel.Children.Add(closeButton);
            ScrollViewer scroller = new ScrollViewer();
            scroller.Content = rows;
            panel.Children.Add(scroller);
            Content = panel;
        }

        /// <summary>Asks the window holding the grid to close.</summary>
        public event RoutedEventHandler RequestClose;

        /// <summary>The mark edited; setting it builds the rows.</summary>
        public ImGearARTMark Mark
        {
            get { return mark; }
            set
            {
                mark = value;
                Build();
            }
        }

        /// <summary>The resolution of the page the mark is on (the measuring marks show their lengths in its units).</summary>
        public IImGearResolution PageResolution
        {
            get { return pageResolution; }
            set
            {
                pageResolution = value;
                Build();
            }
        }

        private void Build()
        {
            rows.Children.Clear();
            rows.RowDefinitions.Clear();
            if (mark == null)
            {
                return;
            }
            object wrapper = ArtMarkPropertyWrapperFactory.GetWrapper(mark, pageResolution);
            if (wrapper == null)
            {
                return;
            }
            List<PropertyItem> items = new List<PropertyItem>();
            foreach (PropertyInfo property in wrapper.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                BrowsableAttribute browsable = (BrowsableAttribute)System.Attribute.GetCustomAttribute(property, typeof(BrowsableAttribute), true);
                if (browsable != null && !browsable.Browsable)
                {
                    continue;
                }
                items.Add(new PropertyItem(wrapper, property));
            }
            // rows grouped by category, in the order the categories first appear
            List<string> categories = new List<string>();
            foreach (PropertyItem item in items)
            {
                string category = item.Category ?? string.Empty;
                if (!categories.Contains(category))
                {
                    categories.Add(category);
                }
            }
            foreach (string category in categories)
            {
                if (category.Length > 0)
                {
                    TextBlock header = new TextBlock();
                    header.Text = category;
                    header.FontWeight = FontWeights.Bold;
                    AddRow(header, null);
                }
                foreach (PropertyItem item in items)
                {
                    if ((item.Category ?? string.Empty) != category)
                    {
                        continue;
                    }
                    PropertyGridLabel label = new PropertyGridLabel();
                    ImageGear.Windows.Controls.MarkPropertyGrid.DisplayNameAttribute displayName = item.GetAttribute<ImageGear.Windows.Controls.MarkPropertyGrid.DisplayNameAttribute>();
                    label.Content = displayName != null ? displayName.DisplayName : item.Name;
                    ValueEditorBase editor = EditorService.GetEditor(item, label);
                    if (editor == null)
                    {
                        continue;
                    }
                    item.PropertyChanged += OnValueChanged;
                    AddRow(label, editor);
                }
            }
        }

        private void AddRow(UIElement label, UIElement editor)
        {
            int row = rows.RowDefinitions.Count;
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            rows.Children.Add(label);
            if (editor != null)
            {
                Grid.SetRow(editor, row);
                Grid.SetColumn(editor, 1);
                rows.Children.Add(editor);
            }
            else
            {
                Grid.SetColumnSpan(label, 2);
            }
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (owner != null)
            {
                owner.KF(true);
            }
        }

        private void OnRequestClose()
        {
            RoutedEventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }
}
