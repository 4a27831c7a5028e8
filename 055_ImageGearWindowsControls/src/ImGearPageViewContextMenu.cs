using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents the context menu for the ImGearPageView.
    /// </summary>
    public class ImGearPageViewContextMenu : ContextMenu
    {
        /// <summary>
        /// Creates an instance of the ImGearPageViewContextMenu class.
        /// </summary>
        public ImGearPageViewContextMenu()
        {
            // Each menu gets its own collections here; registering defaults in metadata instead
            // would share one instance across every menu.
            PageItems = new ObservableCollection<Object>();
            // Both lists start empty rather than null, so consumers can add items without checking
            // first.
            AnnotationItems = new ImGearAnnotationItems();
        }

        /// <summary>
        /// Identifies the PageItems dependency property.
        /// </summary>
        public static readonly DependencyProperty PageItemsProperty =
            DependencyProperty.Register(Internal.EncodedStrings.Get(5511), typeof(ObservableCollection<Object>),
            typeof(ImGearPageViewContextMenu));

        /// <summary>
        /// Identifies the AnnotationItems dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationItemsProperty =
            DependencyProperty.Register(Internal.EncodedStrings.Get(5530), typeof(ImGearAnnotationItems),
            typeof(ImGearPageViewContextMenu));

        /// <summary>Gets and sets the items associated with the page menu list. </summary>
        public ObservableCollection<Object> PageItems
        {
            get { return (ObservableCollection<Object>)GetValue(PageItemsProperty); }
            set { SetValue(PageItemsProperty, value); }
        }

        /// <summary>Gets and sets the items associated with the annotation menu list. </summary>
        public ImGearAnnotationItems AnnotationItems
        {
            // A caller may assign null through the setter, so readers cannot rely on the value set
            // in the constructor staying there.
            get { return (ImGearAnnotationItems)GetValue(AnnotationItemsProperty); }
            set { SetValue(AnnotationItemsProperty, value); }
        }
    }
}
