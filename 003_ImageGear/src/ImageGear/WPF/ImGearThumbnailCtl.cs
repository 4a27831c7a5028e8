/*
 * Shows images as a scrollable grid of thumbnail items. The items live in one observable
 * collection that the control's template shows through a ListBox named PART_ThumbnailListBox.
 * Items arrive through PageAppend, DocumentAppend, FileAppend and file drops, or through
 * DirectoryAppend, which probes a folder on a worker thread and hands each detected file back to
 * the dispatcher. These load paths raise the ItemBeforeLoad, ItemAfterLoad and ItemAfterCreate
 * routed events and then re-apply the chosen Title sort on the collection's default view. Layout
 * properties feed a derived ImageSize and CellSize, and each item reloads its page when these
 * change. Mouse handlers map hit points back to items to raise click events, open a right-click
 * magnifier popup and drive drag-and-drop through a helper object.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Input;
using ImageGear.Core;
using ImageGear.WPF.BitmapSourceConversion;
using WindowsPoint = System.Windows.Point;
using WindowsSelectionMode = System.Windows.Controls.SelectionMode;
using WindowsSize = System.Windows.Size;
using WindowsDragEventArgs = System.Windows.DragEventArgs;
using WindowsMouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using WindowsDragDropEffects = System.Windows.DragDropEffects;
using WindowsDataFormats = System.Windows.DataFormats;
using WindowsColor = System.Windows.Media.Color;
using WindowsKnownColors = System.Windows.Media.Colors;
using System.Windows.Threading;
using System.ComponentModel;
using ImGearWindowsFormsThumbnailsImGearSortOptions = ImageGear.Windows.Forms.Thumbnails.ImGearSortOptions;
using ImGearWindowsFormsThumbnailsImGearDragDropOptions = ImageGear.Windows.Forms.Thumbnails.ImGearDragDropOptions;
using ImGearWindowsFormsThumbnailsImGearLoadingSelection = ImageGear.Windows.Forms.ImGearLoadingSelection;
using ImGearWindowsFormsThumbnailsImGearLocalFile = ImageGear.Windows.Forms.ImGearLocalFile;
using System.Windows.Media.Animation;
using ImGearLoadingSelection = ImageGear.Windows.Forms.ImGearLoadingSelection;
using System.Runtime.InteropServices;
namespace ImageGear.WPF
{
    /// <summary>
    /// Thumbnail control implements a thumbnail presentation of images. It's a Control derived class. 
    /// This class can handle uncompressed and compressed data. 
    /// User can scroll through multiple pages and view them in thumbnail format.
    /// </summary>
    [TemplatePart(Name = "PART_ThumbnailListBox", Type = typeof(ListBox))]
    public class ImGearThumbnailCtl : Control
    {
        #region Static construction

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ImGearThumbnailCtl()
        {
            // Just remember the type of the control here.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearThumbnailCtl), new FrameworkPropertyMetadata(typeof(ImGearThumbnailCtl)));

        }

        #endregion
        #region Constructor
        /// <summary>
        /// The constructor of ImGearThumbnailCtl class.
        /// </summary>
        public ImGearThumbnailCtl()
        {
            // Pointing DataContext at the control itself lets the template bind directly to
            // properties such as CellSize, ImageSize and Thumbnails without naming a source.
            this.DataContext = this;
            // The collection must exist before the size recalculation at the end of this
            // constructor, because that method iterates it; the shown code assigns it only here,
            // so the default view used for sorting stays tied to this one instance.
            _thumbnailsList = new ObservableCollection<ImGearThumbnailItem>();
            // Handlers sit on the control itself, so they receive mouse events bubbling up from
            // the template's ListBox and its items; each one finds the item under the cursor
            // through GetClickedThumbnail.
            MouseDoubleClick +=new MouseButtonEventHandler(ImGearThumbnailCtl_MouseDoubleClick);
            MouseLeftButtonUp += new MouseButtonEventHandler(ImGearThumbnailCtl_MouseLeftButtonUp);
            MouseRightButtonUp += new MouseButtonEventHandler(ImGearThumbnailCtl_MouseRightButtonUp);
            MouseRightButtonDown += new MouseButtonEventHandler(ImGearThumbnailCtl_MouseRightButtonDown);
            MouseEnter +=new MouseEventHandler(ImGearThumbnailCtl_MouseEnter);
            MouseDown +=new MouseButtonEventHandler(ImGearThumbnailCtl_MouseDown);
            // The preview stage runs before the ListBox reacts to the press, which is what lets
            // the handler stop a selection change on an already selected item.
            PreviewMouseDown +=new MouseButtonEventHandler(ImGearThumbnailCtl_PreviewMouseDown);
            

            // Every mouse move both offers the drag helper a chance to start a drag and closes any
            // open magnifier.
            MouseMove +=new MouseEventHandler(ImGearThumbnailCtl_MouseMove);
            // The preview drag handlers pick the drop effect and consume drops before the
            // template's inner elements see them.
            PreviewDragOver += new DragEventHandler(ImGearThumbnailCtl_PreviewDragOver);
            PreviewDrop +=new DragEventHandler(ImGearThumbnailCtl_PreviewDrop);

           
            // Runs once with the default values so that ImageSize and CellSize hold real sizes
            // before the template first binds; with the defaults that is an image area of 92 x 52
            // and a cell of 120 x 120.
            this.ImGearThumbnailSize_OnChanged();
        }
        #endregion

        #region DependencyPropertyRegisters
        /// <summary>
        /// Scales the magnifier popup relative to ImageSize; the default 2.5 turns a 92 x 52 image
        /// area into a 230 x 130 popup. Every new value passes through isValidZoomFactor.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register
        (
            "ZoomFactor",                                       // Sets the properties name for a base window system
            typeof(double),                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                         // The type of the class this property belongs to
            new FrameworkPropertyMetadata(2.5),                 // The default value the property
            new ValidateValueCallback(isValidZoomFactor)        // Validates the zoom factor each time the value changes.
        );

        /// <summary>
        /// A change re-applies the Title sort on the collection view at once through OnSortChanged.
        /// </summary>
        public static readonly DependencyProperty SortProperty = DependencyProperty.Register
        (
            "Sort",                                                                              // Sets the properties name for a base window system
            typeof(ImGearWindowsFormsThumbnailsImGearSortOptions),                               // The type of the property.
            typeof(ImGearThumbnailCtl),                                                          // The type of the class this property belongs to
            new FrameworkPropertyMetadata(ImGearWindowsFormsThumbnailsImGearSortOptions.None,
            new PropertyChangedCallback(OnSortChanged))                                          // The default value the property
        );

        /// <summary>
        /// Changing the comparer also goes through OnSortChanged, which re-sorts by the current
        /// Sort option.
        /// </summary>
        public static readonly DependencyProperty SortComparerProperty = DependencyProperty.Register
        (
            "SortComparer",                                                                                        // Sets the properties name for a base window system
            typeof(IComparer<ImGearThumbnailItem>),                                                                // The type of the property.
            typeof(ImGearThumbnailCtl),                                                                            // The type of the class this property belongs to
            new FrameworkPropertyMetadata(null,
            new PropertyChangedCallback(OnSortChanged))                                                            // The default value the property
        );

        /// <summary>
        /// Read by LoadItems for each file: when false, only the first page of a multi-page file
        /// gets a thumbnail. There is no callback, so items already loaded are not affected.
        /// </summary>
        public static readonly DependencyProperty AllPagesProperty = DependencyProperty.Register
        (
            "AllPages",                                                                      // Sets the properties name for a base window system
            typeof(Boolean),                                                                 // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(true)                                              // The default value the property
        );

        /// <summary>
        /// Read on MouseEnter: when true, the control takes keyboard focus every time the pointer
        /// enters it.
        /// </summary>
        public static readonly DependencyProperty AutoFocusProperty = DependencyProperty.Register
        (
            "AutoFocus",                                                                      // Sets the properties name for a base window system
            typeof(Boolean),                                                                  // The type of the property.
            typeof(ImGearThumbnailCtl),                                                       // The type of the class this property belongs to
            new FrameworkPropertyMetadata(false)                                             // The default value the property
        );

        /// <summary>
        /// Registered under this control's type with the same name as FrameworkElement.Margin, so
        /// it is a property separate from the base one; the default leaves 20 on the left and on
        /// the top.
        /// </summary>
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register
        (
            "Margin",                                                                        // Sets the properties name for a base window system
            typeof(Thickness),                                                               // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(new Thickness(20,20,0,0))                          // The default value the property
        );
        
        /// <summary>
        /// The registered name, ScrollBarVisibility, differs from the VerticalScrollBarVisibility
        /// wrapper that reads and writes it; the default is Auto.
        /// </summary>
        public static readonly DependencyProperty ScrollBarVisibilityProperty = DependencyProperty.Register
        (
            "ScrollBarVisibility",                                                                     // Sets the properties name for a base window system
            typeof(ScrollBarVisibility),                                                               // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(ScrollBarVisibility.Auto)                          // The default value the property
        );

        /// <summary>
        /// A change of selection mode goes to OnColorsChanged, so every existing item refreshes its
        /// colors.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register
        (
            "SelectionMode",                                                                  // Sets the properties name for a base window system
            typeof(WindowsSelectionMode),                                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                                                       // The type of the class this property belongs to
            new FrameworkPropertyMetadata(WindowsSelectionMode.Extended,                      // The default value the property
            new PropertyChangedCallback(OnColorsChanged))
        );

        /// <summary>
        /// The selection and highlight colors all share OnColorsChanged, which makes each item in
        /// the collection call RefreshColors.
        /// </summary>
        public static readonly DependencyProperty SelectionBackColorProperty = DependencyProperty.Register
        (
            "SelectionBackColor",                                                                      // Sets the properties name for a base window system
            typeof(WindowsColor),                                                                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(WindowsColor.FromArgb(70,0,60,20),                 // The default value the property
            new PropertyChangedCallback(OnColorsChanged))
        );

        public static readonly DependencyProperty SelectionForeColorProperty = DependencyProperty.Register
        (
            "SelectionForeColor",                                                                    // Sets the properties name for a base window system
            typeof(WindowsColor),                                                                   // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(WindowsKnownColors.Black,                          // The default value the property
            new PropertyChangedCallback(OnColorsChanged))
        );

        /// <summary>
        /// Drives AllowDrop through OnDragOptionsChanged: only Both and Load accept drops, while
        /// any value other than None and Load lets MouseMove start a drag.
        /// </summary>
        public static readonly DependencyProperty DragDropOptionsProperty = DependencyProperty.Register
        (
            "DragDropOptions",                                                              // Sets the properties name for a base window system
            typeof(ImGearWindowsFormsThumbnailsImGearDragDropOptions),                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                       // The type of the class this property belongs to
            new FrameworkPropertyMetadata(ImGearWindowsFormsThumbnailsImGearDragDropOptions.None,              // The default value the property
            new PropertyChangedCallback(OnDragOptionsChanged))
        );

        /// <summary>
        /// There is no callback: a change does not recompute sizes or touch existing items.
        /// </summary>
        public static readonly DependencyProperty ShadowsVisibilityProperty = DependencyProperty.Register
        (
            "ShadowsVisibility",                                                                // Sets the properties name for a base window system
            typeof(Visibility),                                                             // The type of the property.
            typeof(ImGearThumbnailCtl),                                                       // The type of the class this property belongs to
            new FrameworkPropertyMetadata(Visibility.Visible)                                // The default value the property
        );

        /// <summary>
        /// TitleHeight is subtracted from ImageSize only while TitlesVisibility is not Collapsed; a
        /// change recomputes the sizes through OnSizeChanged.
        /// </summary>
        public static readonly DependencyProperty TitleHeightProperty = DependencyProperty.Register
        (
           "TitleHeight",                                                                      // Sets the properties name for a base window system
            typeof(int),                                                                       // The type of the property.
            typeof(ImGearThumbnailCtl),                                                        // The type of the class this property belongs to
            new FrameworkPropertyMetadata(40, // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        /// <summary>
        /// Hidden still reserves the title band in the size calculation; only Collapsed gives that
        /// height back to the image area.
        /// </summary>
        public static readonly DependencyProperty TitlesVisibilityProperty = DependencyProperty.Register
        (
            "TitlesVisibility",                                                                // Sets the properties name for a base window system
            typeof(Visibility),                                                             // The type of the property.
            typeof(ImGearThumbnailCtl),                                                       // The type of the class this property belongs to
            new FrameworkPropertyMetadata(Visibility.Visible,                                // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        public static readonly DependencyProperty HighlightBackColorProperty = DependencyProperty.Register
        (
            "HighlightBackColor",                                                                      // Sets the properties name for a base window system
            typeof(WindowsColor),                                                                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(WindowsColor.FromArgb(100,100,100,30),                       // The default value the property
            new PropertyChangedCallback(OnColorsChanged))
        );

        public static readonly DependencyProperty HighlightForeColorProperty = DependencyProperty.Register
        (
            "HighlightForeColor",                                                                    // Sets the properties name for a base window system
            typeof(WindowsColor),                                                                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(WindowsKnownColors.Black,                                    // The default value the property
            new PropertyChangedCallback(OnColorsChanged))
        );

        /// <summary>
        /// Interior and BorderWidth are each subtracted twice, once for each side, from both item
        /// dimensions when ImageSize is derived.
        /// </summary>
        public static readonly DependencyProperty InteriorProperty = DependencyProperty.Register
        (
            "Interior",                                                                       // Sets the properties name for a base window system
            typeof(int),                                                                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(1,                                                 // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        /// <summary>
        /// ItemWidth and ItemHeight are the whole item box: CellSize adds the spacing to them, and
        /// ImageSize removes the interior, the border and the title from them.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register
        (
            "ItemWidth",                                                                      // Sets the properties name for a base window system
            typeof(int),                                                                      // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(100,                                               // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register
        (
            "ItemHeight",                                                                    // Sets the properties name for a base window system
            typeof(int),                                                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(100,                                               // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register
        (
            "BorderWidth",                                                                    // Sets the properties name for a base window system
            typeof(int),                                                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(3,                                                 // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        /// <summary>
        /// Private key, written only by ImGearThumbnailSize_OnChanged and exposed read-only through
        /// the CellSize wrapper.
        /// </summary>
        private static readonly DependencyProperty CellSizeProperty = DependencyProperty.Register
        (
            "CellSize",                                                                      // Sets the properties name for a base window system
            typeof(WindowsSize),                                                                 // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata()
        );

        /// <summary>
        /// Same scheme as CellSizeProperty; the magnifier multiplies this size by ZoomFactor.
        /// </summary>
        private static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register
        (
            "ImageSize",                                                                      // Sets the properties name for a base window system
            typeof(WindowsSize),                                                                 // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata()
        );

        /// <summary>
        /// XSpacing and YSpacing enter only CellSize; ImageSize ignores them.
        /// </summary>
        public static readonly DependencyProperty XSpacingProperty = DependencyProperty.Register
        (
            "XSpacing",                                                                    // Sets the properties name for a base window system
            typeof(int),                                                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(20,                                                // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        public static readonly DependencyProperty YSpacingProperty = DependencyProperty.Register
        (
            "YSpacing",                                                                    // Sets the properties name for a base window system
            typeof(int),                                                                     // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(20,                                                // The default value the property
            new PropertyChangedCallback(OnSizeChanged))
        );

        /// <summary>
        /// Checked when the right button is released; when false, no magnifier popup opens.
        /// </summary>
        public static readonly DependencyProperty ShowMagnifyProperty = DependencyProperty.Register
        (
            "ShowMagnify",                                                                    // Sets the properties name for a base window system
            typeof(Boolean),                                                                 // The type of the property.
            typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
            new FrameworkPropertyMetadata(true)                                              // The default value the property
        );

         /// <summary>
         /// There is no callback: a change does not alter sizes or existing items in this class.
         /// </summary>
         public static readonly DependencyProperty ShadowWidthProperty = DependencyProperty.Register
         (
             "ShadowWidth",                                                                   // Sets the properties name for a base window system
             typeof(int),                                                                     // The type of the property.
             typeof(ImGearThumbnailCtl),                                                      // The type of the class this property belongs to
             new FrameworkPropertyMetadata(3)                                                 // The default value the property
         );
        #endregion

        #region RoutedEventRegisters

        /// <summary>
        /// All six events bubble, so handlers can be attached on this control or on any ancestor;
        /// the keys are private, so subscribers go through the public event wrappers further down.
        /// </summary>
        private static readonly RoutedEvent ItemDoubleClickedRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemDoubleClicked", RoutingStrategy.Bubble, typeof(ImGearThumbnailItemEventHandler), typeof(
ImGearThumbnailCtl));


        private static readonly RoutedEvent ItemClickedRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemClicked", RoutingStrategy.Bubble, typeof(ImGearThumbnailItemEventHandler), typeof(
ImGearThumbnailCtl));

        /// <summary>
        /// Raised once for each item before DeleteItem or DeleteAllItems removes it.
        /// </summary>
        private static readonly RoutedEvent ItemBeforeDeleteRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemBeforeDelete", RoutingStrategy.Bubble, typeof(ImGearThumbnailItemEventHandler), typeof(
ImGearThumbnailCtl));

        /// <summary>
        /// Raised for each item that CreateThumbnail or LoadItems constructs, even when an
        /// ItemAfterLoad handler then sets Skip and the item is not added.
        /// </summary>
        private static readonly RoutedEvent ItemAfterCreatetRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemAfterCreate", RoutingStrategy.Bubble, typeof(ImGearThumbnailItemEventHandler), typeof(
ImGearThumbnailCtl));

        /// <summary>
        /// The args carry a Skip flag that CreateThumbnail and LoadItems read after raising the
        /// event; setting it keeps the item out of the collection.
        /// </summary>
        private static readonly RoutedEvent ItemAfterLoadRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemAfterLoad", RoutingStrategy.Bubble, typeof(ImGearThumbnailAfterLoadEventHandler), typeof(
ImGearThumbnailCtl));

        /// <summary>
        /// Raised before any item is built; a Skip set by a handler drops the single page in
        /// CreateThumbnail or the entire file in LoadItems.
        /// </summary>
        private static readonly RoutedEvent ItemBeforeLoadRoutedEvent =
           EventManager.RegisterRoutedEvent("ItemBeforeLoad", RoutingStrategy.Bubble, typeof(ImGearThumbnailBeforeLoadEventHandler), typeof(
ImGearThumbnailCtl));
        #endregion

        #region TextProperties from Control.

        /// <summary>
        /// The font properties reuse Control's existing dependency properties and only redeclare
        /// the wrappers, adding designer category and filter attributes for the title text.
        /// </summary>
        [ImGearFilter("Default")]
        [Category("Title font")]
        [Description("Determines title font family.")]
        public FontFamily FontFamily
        {
            get 
            {
                return (FontFamily) GetValue(FontFamilyProperty);
            }
            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }

        [Category("Title font")]
        [Description("Determines title font size.")]
        [ImGearFilter("Default")]
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        [Description("Determines title font stretch.")]
        [Category("Title font")]
        [ImGearFilter("Default")]
        public FontStretch FontStretch
        {
            get
            {
                return (FontStretch)GetValue(FontStretchProperty);
            }
            set
            {
                SetValue(FontStretchProperty, value);
            }
        }

        [Description("Determines title font style.")]
        [Category("Title font")]
        [ImGearFilter("Default")]
        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }
            set
            {
                SetValue(FontStyleProperty, value);
            }
        }

        [Description("Determines title font weight.")]
        [ImGearFilter("Default")]
        [Category("Title font")]
        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }
            set
            {
                SetValue(FontWeightProperty, value);
            }
        }
        #endregion

        #region DependencyProperties with callbacks.

        [Description("")]
        [Category("Behavior")]
        [ImGearFilter("Default")]
        public double ZoomFactor
        {
            get
            {
                return (double)GetValue(ZoomFactorProperty);
            }
            set
            {
                SetValue(ZoomFactorProperty, value);
            }
        }

        /// <summary>
        /// Validation callback: a value outside 1.0 to 50.0 makes SetValue throw ArgumentException
        /// and keeps the old value; NaN fails both comparisons, so it is rejected too.
        /// </summary>
        private static bool isValidZoomFactor(Object o)
        {
            double v = (double)o;
            return (v >= 1.0 && v <= 50.0);
        }


        [Category("Items")]
        [Description("")]
        [ImGearFilter("Default")]
        public ImGearWindowsFormsThumbnailsImGearSortOptions Sort
        {
            get
            {
                return  (ImGearWindowsFormsThumbnailsImGearSortOptions)GetValue(SortProperty);
            }
            set
            {
                SetValue(SortProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for Sort and SortComparer; both cases re-sort using the current
        /// Sort value.
        /// </summary>
        private static void OnSortChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ImGearThumbnailCtl thumbnail = (ImGearThumbnailCtl)obj;
            thumbnail.Sort_OnChanged(thumbnail.Sort);
        }


        [Browsable(false)]
        [Description("")]
        public IComparer<ImGearThumbnailItem> SortComparer
        {
            get
            {
                return (IComparer<ImGearThumbnailItem>)GetValue(SortComparerProperty);
            }
            set
            {
                SetValue(SortComparerProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public bool AllPages
        {
            get
            {
                return (bool)GetValue(AllPagesProperty);
            }
            set
            {
                SetValue(AllPagesProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Behavior")]
        public bool AutoFocus
        {
            get
            {
                return (bool)GetValue(AutoFocusProperty);
            }
            set
            {
                SetValue(AutoFocusProperty, value);
            }
        }

        /// <summary>
        /// Because this wrapper has the same name as FrameworkElement.Margin, code that holds the
        /// control as a FrameworkElement reaches the base property, not this one.
        /// </summary>
        [ImGearFilter("Default")]
        [Category("Appearance")]
        public Thickness Margin
        {
            get
            {
                return (Thickness)GetValue(MarginProperty);
            }
            set
            {
                SetValue(MarginProperty, value);
            }
        }
        
        [Description("")]
        [ImGearFilter("Default")]
        [Category("Appearance")]
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(ScrollBarVisibilityProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Browsable(false)]
        public int Count
        {
            get
            {
                // Reads the backing collection, which holds the same items as the sorted view.
                return _thumbnailsList.Count;
            }
        }

        [Description("Determines whether the user can select multiple Thumbnail items at the same time.")]
        [ImGearFilter("Default")]
        [Category("Behavior")]
        public WindowsSelectionMode SelectionMode
        {
            get
            {
                return (WindowsSelectionMode)GetValue(SelectionModeProperty);
            }
            set
            {
                SetValue(SelectionModeProperty, value);
            }
        }

        [Description("Background color used for the Title of selected Thumbnail item.")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public WindowsColor SelectionBackColor
        {
            get
            {
                return (WindowsColor)GetValue(SelectionBackColorProperty);
            }
            set
            {
                SetValue(SelectionBackColorProperty, value);
            }
        }
  
        /// <summary>
        /// Runs for the selection mode and for every selection or highlight color; it walks the
        /// collection so each existing item re-reads its colors.
        /// </summary>
        private static void OnColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImGearThumbnailCtl thumbnail = (ImGearThumbnailCtl)d;
            foreach(ImGearThumbnailItem li in thumbnail._thumbnailsList)
            {
               li.RefreshColors();
            }
        }

        [Description("Foreground color used for the Title of selected Thumbnail item.")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public WindowsColor SelectionForeColor
        {
            get
            {
                return (WindowsColor)GetValue(SelectionForeColorProperty);
            }
            set
            {
                SetValue(SelectionForeColorProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Behavior")]
        public ImGearWindowsFormsThumbnailsImGearDragDropOptions DragDropOptions
        {
            get
            {
                return (ImGearWindowsFormsThumbnailsImGearDragDropOptions)GetValue(DragDropOptionsProperty);
            }
            set
            {
                // Bindings, styles and animations set the value without going through this
                // wrapper, which is why OnDragOptionsChanged applies the same AllowDrop rule.
                SetValue(DragDropOptionsProperty, value);
                AllowDrop = DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Both ||
                    DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Load;
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public Visibility ShadowsVisibility
        {
            get
            {
                return (Visibility)GetValue(ShadowsVisibilityProperty);
            }
            set
            {
                SetValue(ShadowsVisibilityProperty, value);
            }
        }


        [Description("")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public Visibility TitlesVisibility
        {
            get
            {
                return (Visibility)GetValue(TitlesVisibilityProperty);
            }
            set
            {
                SetValue(TitlesVisibilityProperty, value);
            }
        }

        [ImGearFilter("Default")]
        [Category("Items")]
        [Description("")]
        public int TitleHeight
        {
            get
            {
                return (int)GetValue(TitleHeightProperty);
            }
            set
            {
                SetValue(TitleHeightProperty, value);
            }
        }

        [Description("Background color used for the Title of highlighted Thumbnail item.")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public WindowsColor HighlightBackColor
        {
            get
            {
                return (WindowsColor)GetValue(HighlightBackColorProperty);
            }
            set
            {
                SetValue(HighlightBackColorProperty, value);
            }
        }
        
        [Description("Foreground color used for the Title of highlighted Thumbnail item.")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public WindowsColor HighlightForeColor
        {
            get
            {
                return (WindowsColor)GetValue(HighlightForeColorProperty);
            }
            set
            {
                SetValue(HighlightForeColorProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Appearance")]
        public int Interior
        {
            get
            {
                return (int)GetValue(InteriorProperty);
            }
            set
            {
                SetValue(InteriorProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Items")]
        public int ItemWidth
        {
            get
            {
                return (int)GetValue(ItemWidthProperty);
            }
            set
            {
                SetValue(ItemWidthProperty, value);
            }
        }

        /// <summary>
        /// Every size-related property ends up here, so ImageSize and CellSize stay derived from
        /// the current values.
        /// </summary>
        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImGearThumbnailCtl)d).ImGearThumbnailSize_OnChanged();
        }

        /// <summary>
        /// Drops are accepted only for Both and Load; None and Save turn AllowDrop off.
        /// </summary>
        private static void OnDragOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImGearThumbnailCtl m_Thumbnail = (ImGearThumbnailCtl)d;
            m_Thumbnail.AllowDrop = m_Thumbnail.DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Both ||
                    m_Thumbnail.DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Load;
        }

        [ImGearFilter("Default")]
        [Category("Items")]
        [Description("")]
        public int ItemHeight
        {
            get
            {
                return (int)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }

        [ImGearFilter("Default")]
        [Category("Items")]
        [Description("")]
        public int BorderWidth
        {
            get
            {
                return (int)GetValue(BorderWidthProperty);
            }
            set
            {
                SetValue(BorderWidthProperty, value);
            }
        }
        #endregion

        #region DependencyProperty get only.

        /// <summary>
        /// Read-only size of one grid cell, the item plus its spacing, computed in
        /// ImGearThumbnailSize_OnChanged.
        /// </summary>
        public WindowsSize CellSize
        {
            get
            {
               return (WindowsSize)GetValue(CellSizeProperty);
            }
        }

        /// <summary>
        /// Read-only size left for the image inside an item once the interior, the border and the
        /// title are removed.
        /// </summary>
        public WindowsSize ImageSize
        {
            get
            {
                return (WindowsSize)GetValue(ImageSizeProperty);
            }
        }
        #endregion

        #region Behaviors
        /// <summary>
        /// Derives the image area and the cell size from the layout properties, then has every item
        /// reload its selected page.
        /// </summary>
        private void ImGearThumbnailSize_OnChanged()
        {
            // With the defaults: 100 - 2*1 - 2*3 = 92 before the title is taken off.
            int heigth = ItemHeight - 2 * Interior - 2 * BorderWidth;
            int titleHeught;
            // Only Collapsed removes the title band from the calculation; Visible and Hidden both
            // reserve TitleHeight.
            if (TitlesVisibility != Visibility.Collapsed)
            {
                titleHeught = TitleHeight;
            }
            else
            {
                titleHeught = 0;
            }
            // With the default title of 40 this gives 92 - 40 = 52. A small ItemHeight or a large
            // TitleHeight makes it negative, and Size throws ArgumentException when given a
            // negative width or height.
            int imgHeigth = heigth - titleHeught;
            // The width has no title band: 100 - 2 - 6 = 92 with the defaults.
            int imgWidth = ItemWidth - 2 * Interior - 2 * BorderWidth;
            
            SetValue(ImageSizeProperty, new WindowsSize(imgWidth, imgHeigth));
            // The spacing is added only here: 100 + 20 = 120 in both directions with the defaults.
            SetValue(CellSizeProperty,   new WindowsSize (ItemWidth + XSpacing, ItemHeight + YSpacing));
           
            // Items reload after both sizes are stored; during construction the collection is
            // still empty, so nothing reloads.
            foreach (ImGearThumbnailItem emp in _thumbnailsList)
            {
                emp.LoadSelectedPage();
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Appearance")]
        public int XSpacing
        {
            get
            {
                return (int)GetValue(XSpacingProperty);
            }
            set
            {
                SetValue(XSpacingProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Appearance")]
        public int YSpacing
        {
            get
            {
                return (int)GetValue(YSpacingProperty);
            }
            set
            {
                SetValue(YSpacingProperty, value);
            }
        }

        [Description("")]
        [ImGearFilter("Default")]
        [Category("Behavior")]
        public bool ShowMagnify
        {
            get
            {
                return (bool)GetValue(ShowMagnifyProperty);
            }
            set
            {
                SetValue(ShowMagnifyProperty, value);
            }
        }

        [ImGearFilter("Default")]
        [Category("Items")]
        [Description("")]
        public int ShadowWidth
        {
            get
            {
                return (int)GetValue(ShadowWidthProperty);
            }
            set
            {
                SetValue(ShadowWidthProperty, value);
            }
        }

        #endregion

        #region Thumbnails list property

        /// <summary>
        /// Represents a collection of Thumbnail items.
        /// <seealso cref="ImageGear.WPF.ImGearThumbnailItem"/>.
        /// </summary>
        /// <remarks>
        /// This collection can be used to get access to all Thumbnail items.
        /// </remarks>
        public ObservableCollection<ImGearThumbnailItem> Thumbnails  
        {
            get
            {
                // Returns the live collection; adding to it directly skips the ItemBeforeLoad,
                // ItemAfterLoad and ItemAfterCreate events that the append methods raise.
                return _thumbnailsList;
            }
        }
        #endregion

        #region Override functions

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // The ListBox part is required: selection tracking hangs off it.
            ListBox thumblist = (ListBox)GetTemplateChild("PART_ThumbnailListBox");
            if(thumblist != null )
            {
                // SelectionChanged keeps each item's Selected flag in step with the ListBox
                // selection; PreviewMouseDown relies on that flag.
                thumblist.SelectionChanged +=new SelectionChangedEventHandler(listBox_SelectionChanged);
                thumblist.MouseDown +=new MouseButtonEventHandler(ImGearThumbnailCtl_MouseDown);
            }
            else
            {
                // A template without PART_ThumbnailListBox fails here with an exception instead of
                // running without selection tracking.
                throw new Exception("Set names were not found.");
            }
           
        }

        private void ImGearThumbnailCtl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Closes the popup and drops the reference, so the next right-click creates a new Popup;
        /// with nothing open the call does nothing.
        /// </summary>
        private void ClearMagnifierForm()
        {
            if(_magnifierForm != null)
            {
                _magnifierForm.IsOpen = false;
                _magnifierForm = null;
            }
        }

        private void ImGearThumbnailCtl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press anywhere in the control first closes an open magnifier.
            ClearMagnifierForm();

            // on double click, we shouldn't do anything about dragging
            // otherwise, the effect will conflict with each other.
            if (e.ClickCount < 2)
            {
                // If we hit an item which is already selected, we do not the the chance
                // for selection to change (so that out drag and drop, if any doesn't deselect
                // other items)
                ImGearThumbnailItem item = GetClickedThumbnail(e);
                // A press that hits no item, or an item that is not selected, passes through, so
                // the ListBox selects as usual.
                if (item != null)
                {
                    if (item.Selected)
                        e.Handled = true;
                }
                // User can drag the image and data.
                if (DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Both ||
                    DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Save)
                {
                    m_dragDropHelper.PrepareDrag();
                }
                // The helper's PrepareDrag runs on every single press, whatever DragDropOptions
                // holds.
                m_dragDropHelper.PrepareDrag();
            }
        }

        private void ImGearThumbnailCtl_MouseDown(object sender, MouseButtonEventArgs e)
        { 
        }

        private void ImGearThumbnailCtl_PreviewDragOver(object sender, WindowsDragEventArgs e)
        {
            // None and Save refuse drops outright, showing no effect.
            if ((DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.None) || 
                (DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Save))
            {
                e.Effects = WindowsDragDropEffects.None;
                return;
            }
            // The two nested checks return only when the data holds neither an ArrayList nor a
            // file list; either one is enough to go on.
            if (!e.Data.GetDataPresent(typeof(ArrayList)))
            if (!e.Data.GetDataPresent(WindowsDataFormats.FileDrop))
                return;

            // Shift with Move allowed gives Move, and Ctrl with Copy allowed gives Copy. Otherwise
            // the effect is Move if the source allows it and None if not; for example, Ctrl held
            // with a source that offers only Move falls through to Move.
            if (((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey) &&
                ((e.AllowedEffects & WindowsDragDropEffects.Move) == WindowsDragDropEffects.Move))
            {
                e.Effects = WindowsDragDropEffects.Move;
            }
            else if (((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey) &&
                ((e.AllowedEffects & WindowsDragDropEffects.Copy) == WindowsDragDropEffects.Copy))
            {
                e.Effects = WindowsDragDropEffects.Copy;
            }
            else if ((e.AllowedEffects & WindowsDragDropEffects.Move) == WindowsDragDropEffects.Move)
            {
                e.Effects = WindowsDragDropEffects.Move;
            }
            else 
            { 
                e.Effects = WindowsDragDropEffects.None;
            }
            // Marking the event handled keeps the template's inner elements from overriding the
            // chosen effect.
            e.Handled = true;
        }

        private void ImGearThumbnailCtl_PreviewDrop(object sender, WindowsDragEventArgs e)
        {
            if ((DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.None) || 
                (DragDropOptions == ImGearWindowsFormsThumbnailsImGearDragDropOptions.Save))
                return;

            // While the helper's IsDragging is true, the drop is consumed without loading
            // anything.
            if (m_dragDropHelper.IsDragging)
            {
                e.Handled = true;
                return;
            }

            // Only the FileDrop format is read; data that passed the drag-over check as an
            // ArrayList alone yields null, and nothing is loaded.
            string[] droppedFiles = e.Data.GetData(WindowsDataFormats.FileDrop) as string[];
            if (droppedFiles != null)
            foreach(var fileName in droppedFiles)
            {
                // Each path is probed for a known format, and unreadable or undetected files give
                // null and are skipped; each accepted file is appended and re-sorted on its own
                // through FileAppend.
                ImGearLoadingSelection sel = CreateLoaderForFile(fileName);
                if (sel != null) 
                    FileAppend(sel);
                // don't even add if invalid type.
                if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                {
                    // The effect is set inside the loop from the Ctrl key, so the last file
                    // decides it and an empty file list leaves it unchanged.
                    e.Effects = WindowsDragDropEffects.Copy;
                }
                else
                {
                    e.Effects = WindowsDragDropEffects.Move;
                }
            }
           
            // Handled even when nothing loaded, so inner elements never receive the drop.
            e.Handled = true;
        }

        /// <summary>
        /// Copies the ListBox selection into the items' Selected flags, setting the added items
        /// before clearing the removed ones.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox thumbnailBox = (ListBox)sender;

            foreach (ImGearThumbnailItem t in e.AddedItems)
                t.Selected = true;

            foreach (ImGearThumbnailItem t in e.RemovedItems)
                t.Selected = false;

        }

        private void ImGearThumbnailCtl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Focus is taken on every entry while AutoFocus is true, not only the first.
            if (AutoFocus)
                Focus();
        }

        #endregion
        #region Magnifier Support

        private void ImGearThumbnailCtl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ShowMagnify)
            {
                // Only a right-button release over an item opens the magnifier.
                ImGearThumbnailItem item = GetClickedThumbnail(e);

                if (item != null)
                {
                    // An existing Popup is reused; ClearMagnifierForm otherwise leaves the field
                    // null, so a new one is made here.
                    if (_magnifierForm == null)
                    {
                        _magnifierForm = new Popup();
                    }
                    // Absolute placement means PlacementRectangle is read in screen coordinates.
                    _magnifierForm.Placement = PlacementMode.Absolute;
                    // Moving over the popup, pressing on it or leaving it all close it.
                    _magnifierForm.MouseMove += new MouseEventHandler(magnifierForm_MouseMove);
                    _magnifierForm.MouseDown +=new MouseButtonEventHandler(magnifierForm_MouseDown);
                    _magnifierForm.MouseLeave +=new MouseEventHandler(magnifierForm_MouseMove);
                     MouseMove +=new MouseEventHandler(ImGearThumbnailCtl_MouseMove);
                    // Capturing the mouse on the popup sends the following move and press to its
                    // handlers, which close it.
                    _magnifierForm.CaptureMouse();

                    // The popup size is ImageSize scaled by ZoomFactor and truncated: 92 x 52 at
                    // 2.5 gives 230 x 130.
                    int width = (int)(ImageSize.Width * ZoomFactor);
                    int height = (int)(ImageSize.Height * ZoomFactor);
                    // The magnifier control receives the item's page and the scaled size.
                    ImGearThumbnailMagnifierCtl magnifierCtl = new ImGearThumbnailMagnifierCtl(item.Page, width, height);
                    _magnifierForm.Child = magnifierCtl;

                    // The cursor position is converted to screen coordinates to match the Absolute
                    // placement.
                    WindowsPoint mousePosition = this.PointToScreen(e.MouseDevice.GetPosition(this));
                    // Shifting by half the scaled size centres the popup on the cursor: with 230 x
                    // 130 the corner moves 115 left and 65 up.
                    mousePosition.X -= (ImageSize.Width * ZoomFactor) / 2;
                    mousePosition.Y -= (ImageSize.Height * ZoomFactor) / 2;
                    // The opposite corner lies one full scaled size away, so the rectangle matches
                    // the popup's size exactly.
                    WindowsPoint secondPos = new WindowsPoint(mousePosition.X + ImageSize.Width * ZoomFactor, mousePosition.Y + ImageSize.Height * ZoomFactor);

                    _magnifierForm.PlacementRectangle = new Rect(mousePosition, secondPos);
                    _magnifierForm.IsOpen = true;
                      _magnifierForm.CaptureMouse();
                    // Marked handled so the release does not bubble on to ancestors.
                    e.Handled = true;


                }

            }
        }
        #endregion

        private void ImGearThumbnailCtl_MouseMove(object sender, MouseEventArgs e)
        {
           
            // Any DragDropOptions value other than None and Load lets a mouse move offer the
            // helper a drag.
            if (DragDropOptions != ImGearWindowsFormsThumbnailsImGearDragDropOptions.None &&
                DragDropOptions != ImGearWindowsFormsThumbnailsImGearDragDropOptions.Load)
            {
                // The helper receives the control, the whole item collection and the move event.
                m_dragDropHelper.StartDrag(this, _thumbnailsList, e);
            }
            // Since any movement over the control closes the popup, the magnifier stays visible
            // only while the pointer stays still after the right-click.
            ClearMagnifierForm();
        }       

        private void magnifierForm_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearMagnifierForm();
        }

        private void magnifierForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Also wired to the popup's MouseLeave, so leaving the popup closes it too.
            ClearMagnifierForm();
        }

        private void ImGearThumbnailCtl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click that lands on an item raises ItemDoubleClicked; the item is
            // found from the hit point.
            ImGearThumbnailItem item = GetClickedThumbnail(e);
            if(item != null)
            {
                if(e.ChangedButton == MouseButton.Left)
                {
                    RaiseEvent(new ImGearThumbnailItemEventArgs(ItemDoubleClickedRoutedEvent, item));
                }
            }
        }

        private void ImGearThumbnailCtl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Raised for each left-button release over an item, so a double-click also raises
            // ItemClicked twice.
            ImGearThumbnailItem item = GetClickedThumbnail(e);
            if (item != null)
            {
                RaiseEvent(new ImGearThumbnailItemEventArgs(ItemClickedRoutedEvent, item));
            }
        }

        #region detect item in ctl
        private ImGearThumbnailItem GetClickedThumbnail(WindowsMouseButtonEventArgs e)
        {
            // Finds the item under the mouse: it hit-tests the first WrapPanel found in the visual
            // tree at the cursor, then climbs the visual parents until it reaches a ListBoxItem.
            DependencyObject obj = this;
           
            // Get the wrap panel
            WrapPanel panel = GetChildObject<WrapPanel>(this);
            // Without a WrapPanel in the visual tree, no item can be found and null is returned.
            if (panel != null)
            {
                // InputHitTest returns the topmost hit-testable element at that point, or null
                // over empty space.
                obj = panel.InputHitTest(e.MouseDevice.GetPosition(panel)) as DependencyObject;
                
                while ((obj != null) && !(obj is ListBoxItem))
                {
                    // A hit on a non-Visual element, such as a text run, ends the search with
                    // null, since VisualTreeHelper.GetParent throws for those.
                    if (obj is Visual)
                        obj = VisualTreeHelper.GetParent(obj);
                    else
                        return null;
                }

                if (obj != null)
                {
                    ListBoxItem item = (ListBoxItem)obj;
                    // The ListBox wraps each collection entry in a ListBoxItem whose Content is
                    // the entry itself; any other content yields null.
                    if (item.Content is ImGearThumbnailItem)
                        return (ImGearThumbnailItem) item.Content;
                }

            }
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of the type argument.
        /// The type parameter named WrapPanel hides the panel class inside this method, so the
        /// is-test checks the caller's type argument. The cast goes through object because an
        /// unconstrained type parameter cannot be cast to directly from DependencyObject.
        /// </summary>
        private static WrapPanel GetChildObject<WrapPanel>(DependencyObject obj)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i)
            {
                DependencyObject dObj = VisualTreeHelper.GetChild(obj, i);
                if (dObj is WrapPanel)
                    return (WrapPanel)(object)dObj;

                WrapPanel wPanel = GetChildObject<WrapPanel>(dObj);
                if (wPanel != null)
                    return wPanel;

            }
            // For the reference type passed in, the default is null, which callers test for.
            return default(WrapPanel);
        }
        #endregion
        #region Public functions to be used.

        [Description("")]
        public void DeleteAllItems()
        {
            // ItemBeforeDelete is raised for every item before the collection is cleared in one
            // step; handlers must not add or remove items, or the foreach throws
            // InvalidOperationException.
            foreach (ImGearThumbnailItem item in _thumbnailsList)
            {
                RaiseEvent(new ImGearThumbnailItemEventArgs(ItemBeforeDeleteRoutedEvent, item));
            }

            _thumbnailsList.Clear();
        }

        [Description("")]
        public void DeleteItem(ImGearThumbnailItem item)
        {
            // The event is raised before removal, whether or not the item is actually in the
            // collection.
            RaiseEvent(new ImGearThumbnailItemEventArgs(ItemBeforeDeleteRoutedEvent, item));
            bool result= _thumbnailsList.Remove(item);
          
        }

        [Description("")]
        public void ReloadItem(ImGearThumbnailItem item)
        {
            item.Reload();
        }

        [Description("")]
        public void ReloadAll()
        {

            // Items reload in collection order, which is insertion order, not the sorted view
            // order.
            foreach (ImGearThumbnailItem item in Thumbnails)
            {
                item.Reload();
            }
        }

        public void DirectoryAppend(String directory, string filters)
        {
            // Packs the folder and the filter string into a two-element array;
            // FileContentProcessingProc reads index 0 as the directory and index 1 as the filters.
            string[] data = new string[2];
            data[0] = directory;
            data[1] = filters;
            FileContentHandler handler = new FileContentHandler(FileContentProcessingProc);
            // Delegate BeginInvoke runs the scan on a thread-pool thread and returns at once;
            // items appear later, as the dispatcher works through the callbacks the scan queues.
            IAsyncResult result = handler.BeginInvoke(data, null, null);
        }
      
        private void OnFinishLoadFiles(object data)
        {
            // Queued after all per-file callbacks at the same priority, so it runs after them and
            // sorts once more.
            Sort_OnChanged(Sort);
        }

        private object OnFinishLoadFile(object data)
        {   
            // Dispatcher-side half of a directory scan: appends one detected file and re-sorts
            // when the pending counter falls to zero. It runs on the UI thread, which is why the
            // collection may be changed here.
            ImGearLoadingSelection s = (ImGearLoadingSelection)data;
            
            // If the control is not loaded when this callback runs, the file is dropped without
            // being appended.
            if(!IsLoaded) return null;

            FileAppend(s);
            // m_directoryFileCount counts files queued but not yet appended; for example, with
            // three queued files the sort runs after the third decrement takes it from 1 to 0.
            if (--m_directoryFileCount == 0)
            {
                Sort_OnChanged(Sort);
            }
          
            // DispatcherOperationCallback requires an object return value.
            return null;
        }

        private void FileContentProcessingProc(object o)
        {
            string[] data = (string[])o;
            // Unpacks the array built by DirectoryAppend.
            FileContentProcessing(data[0], data[1]);
        }

        private void FileContentProcessing(string directory, string filters)
        {
            // Runs on the worker thread: each matching file is probed here, and only the
            // collection updates go to the dispatcher. Any exception ends the scan quietly through
            // the catch below.
            try
            {
                // DirectoryInfo does not check that the folder exists; a missing folder makes
                // GetFiles throw, the catch swallows it, and no final sort is queued.
                DirectoryInfo dir = new DirectoryInfo(directory);
                if ((dir != null) && (filters != null))
                {
                    // A null or empty filter string scans nothing and queues no final sort.
                    if (filters.Length > 0)
                    {
                         char[] operators = { ';', ',' };
                        // Semicolons and commas both separate patterns, so *.tif;*.png gives two
                        // GetFiles calls; a file matching two patterns is probed and queued once
                        // per match.
                        string[] files = filters.Split(operators);

                        for (int i = 0; i < files.Length; ++i)
                        {
                            FileInfo[] fi = dir.GetFiles(files[i]);
                            if (fi != null)
                            {
                                foreach (FileInfo curFile in fi)
                                {
                                    // Format detection runs on this thread, so undetected files
                                    // never reach the dispatcher or the counter.
                                    ImGearLoadingSelection s = CreateLoaderForFile(curFile.FullName);
                                    if (s != null)
                                    {
                                        // The counter is raised before the callback is queued, so
                                        // each decrement on the dispatcher follows its increment.
                                        m_directoryFileCount++;

                                        // Background priority lets input and rendering run between
                                        // the appended files.
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                    new DispatcherOperationCallback(OnFinishLoadFile), s);
                                    }
                                }
                            }
                        }

                        // Queued after the loop at the same priority, so the dispatcher runs it
                        // after every file callback from this scan.
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                              new Action<object>(OnFinishLoadFiles), null);
                    }
                }
            }
            catch
            {
            }
        }

        public void DocumentAppend(ImGearDocument documentToAppend, string name)
        {
            // Adds one thumbnail per page of an in-memory document, named from name plus the page
            // index: scan with two pages gives scan_0 and scan_1. The pages have no file or
            // format, so pageNumber and layer are -1 and the format is None.
            for (int i = 0; i < documentToAppend.Pages.Count; i++)
            {
                string fileName = name + "_" + i.ToString();
                CreateThumbnail(null, documentToAppend.Pages[i], fileName, -1, -1, ImageGear.Formats.ImGearFormats.None);
            }
            // Re-sorts once after all pages rather than once per page.
            Sort_OnChanged(Sort);
        }

        private ImGearThumbnailItem CreateThumbnail(ImGearLoadingSelection selection, ImGearPage page, string fileName, int pageNumber, int layer, ImageGear.Formats.ImGearFormats format)
        {
            // ItemBeforeLoad receives the selection, the page and the page number; a Skip set by a
            // handler returns null before the item exists.
            ImGearThumbnailBeforeLoadEventArgs availableEvent = new ImGearThumbnailBeforeLoadEventArgs(ItemBeforeLoadRoutedEvent, selection, page, pageNumber, false);
            RaiseEvent(availableEvent);
            if (availableEvent.Skip)
                return null;

            ImGearThumbnailItem item = new ImGearThumbnailItem(this, page, fileName, pageNumber, format);

            ImGearThumbnailAfterLoadEventArgs LoadEventArgs = new ImGearThumbnailAfterLoadEventArgs(ItemAfterLoadRoutedEvent, page, false);
            RaiseEvent(LoadEventArgs);

            // ItemAfterCreate fires before the Skip check, so subscribers also see items that an
            // ItemAfterLoad handler rejected.
            RaiseEvent(new ImGearThumbnailItemEventArgs(ItemAfterCreatetRoutedEvent, item));
            if (LoadEventArgs.Skip)
                return null;

            // The item joins the collection only after both checks pass; null is returned whenever
            // it was skipped.
            AddItem(item);

            return item;
        }
      
        #region ItemLoading
        private void LoadItems(ImGearLoadingSelection selection)
        {
            // Builds one thumbnail per page of a detected file: it counts the pages on an open
            // stream, asks ItemBeforeLoad once for the whole file, then creates and offers each
            // page. Any exception from opening or counting is swallowed, so a bad file adds
            // nothing.
            try
            {
                // The cast expects the selection to wrap a local file; any other kind throws
                // InvalidCastException, which the catch below absorbs.
                using (FileStream fs = ((ImGearWindowsFormsThumbnailsImGearLocalFile)selection.File).OpenToRead())
                {
                    int nPages = ImageGear.Formats.ImGearFileFormats.GetPageCount(fs, selection.Format);

                    // The file-level ItemBeforeLoad passes a null page and page 0; a Skip here
                    // drops every page of the file.
                    ImGearThumbnailBeforeLoadEventArgs availableEvent = new ImGearThumbnailBeforeLoadEventArgs(ItemBeforeLoadRoutedEvent, selection, null, 0, false);
                    RaiseEvent(availableEvent);
                    if (availableEvent.Skip)
                        return;

                    for (int page = 0; page < nPages; ++page)
                    {
                        ImGearThumbnailItem item;
                        try
                        {
                            // A page whose item fails to construct is skipped, and the loop goes
                            // on to the next page.
                            item = new ImGearThumbnailItem(this, selection, selection.File.Path, page);
                        }
                        catch
                        {
                            continue;
                        }
                        // With AllPages off, the loop stops at page 1 after that page's item is
                        // built, so only page 0 is ever added.
                        if (!AllPages && page > 0)
                            break;

                        // A single-page file keeps its title; a multi-page file gets the page
                        // index appended, giving _0, _1 and _2 for three pages.
                        if (nPages != 1)
                        {
                            item.Title += "_" + page.ToString();
                        }


                        // ItemAfterLoad here carries no page; its Skip decides whether the item is
                        // added, while ItemAfterCreate is raised either way.
                        ImGearThumbnailAfterLoadEventArgs LoadEventArgs = new ImGearThumbnailAfterLoadEventArgs(ItemAfterLoadRoutedEvent, null, false);
                        RaiseEvent(LoadEventArgs);
                        RaiseEvent(new ImGearThumbnailItemEventArgs(ItemAfterCreatetRoutedEvent, item));
                        if (!LoadEventArgs.Skip)
                            AddItem(item);
                    }
                }
            }
            catch
            {
            }
        }

        private void AddItem(ImGearThumbnailItem item)
        {
            // The load paths add items to the collection only through this method.
            _thumbnailsList.Add(item);
        }

        private ImGearLoadingSelection CreateLoaderForFile(string fileName)
        {
            // Probes a file for a supported format. It returns a selection that holds the path and
            // the format id, or null when the file cannot be opened or no format is recognised.
            // Once opened, the probe stream is disposed in the finally block before the method
            // returns.
            FileStream fs;
            try
            {
                fs = new ImGearWindowsFormsThumbnailsImGearLocalFile(fileName).OpenToRead();
            }
            catch
            {
                return null;
            }
            try
            {

                ImageGear.Formats.IImGearFormat format = null;

                try
                {
                    // A Detect failure returns null, and the finally block still disposes the
                    // stream.
                    format = ImageGear.Formats.ImGearFileFormats.Detect(fs);
                }
                catch
                {
                    format = null;
                    return null;
                }

                if (format != null)
                {
                    // A format object whose id is None counts as unrecognised.
                    if (format.FormatId != ImageGear.Formats.ImGearFormats.None)
                        return new ImGearWindowsFormsThumbnailsImGearLoadingSelection(new ImGearWindowsFormsThumbnailsImGearLocalFile(fileName), format.FormatId);
                }
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            return null;
        }
        #endregion ItemLoading

        [Description("")]
        public void FileAppend(ImGearLoadingSelection selection)
        {
            // Public entry for one file selection: loads its pages, then re-sorts. File drops and
            // the dispatcher side of DirectoryAppend also call it, once per file.
            LoadItems(selection);
            Sort_OnChanged(Sort);
        }

        [Description("")]
        /// <include file='DOCUMENTATION.xml' path='descendants::node()[attribute::name="ThumbnailAppendPage"]/*' />
        public void PageAppend(ImGearPage pageToAppend, string name)
        {
            // A null page adds nothing, but the view is still re-sorted.
            if (pageToAppend != null)
            {
                CreateThumbnail(null, pageToAppend, name, -1, -1, ImageGear.Formats.ImGearFormats.None);
            }
            Sort_OnChanged(Sort);
        }

        private void Sort_OnChanged(ImGearWindowsFormsThumbnailsImGearSortOptions sortType)
        {
            // Sorting changes the collection's default view, which bindings to the collection use,
            // while Thumbnails itself keeps insertion order.
            if (_thumbnailsList != null)
            {
                // The cast holds because the default view of an ObservableCollection is a
                // ListCollectionView.
                ListCollectionView CV = ((ListCollectionView)CollectionViewSource.GetDefaultView(_thumbnailsList));
                // Clearing first means None removes any earlier sort, while Ascending or
                // Descending replace it with a single sort on Title.
                CV.SortDescriptions.Clear();
                if (sortType == ImageGear.Windows.Forms.Thumbnails.ImGearSortOptions.Ascending)
                    CV.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
                else if (sortType == ImageGear.Windows.Forms.Thumbnails.ImGearSortOptions.Descending)
                    CV.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Descending));
            }
        }

        #endregion


       #region Implement done events 
        /// <summary>
        /// Event ItemDoubleClicked is raised when the user double clicks a Thumbnail item.
        /// <seealso cref="ImageGear.WPF.ImGearThumbnailItemEventHandler"/>.
        /// </summary>
        /// <remarks>
        /// The event is raised when the mouse double click occurs inside the area of image.It works with single and double pages.
        /// <note type="note">
        /// You should always subscribe events shortly after the control is loaded.
        /// </note>
        /// </remarks>
        public event ImGearThumbnailItemEventHandler ItemDoubleClicked
        {
            // The CLR event maps onto the routed event, so handlers added here and those added on
            // ancestors through AddHandler all run as the event bubbles.
            add { AddHandler(ItemDoubleClickedRoutedEvent, value); }
            remove { RemoveHandler(ItemDoubleClickedRoutedEvent, value); }
        }

        /// <summary>
        /// Event ItemClicked is raised when the user single clicks a Thumbnail item.
        /// <seealso cref="ImageGear.WPF.ImGearThumbnailItemEventHandler"/>.
        /// </summary>
        /// <remarks>
        /// The event is raised when the mouse single click occurs inside the area of image.It works with single and double pages.
        /// <note type="note">
        /// You should always subscribe events shortly after the control is loaded.
        /// </note>
        /// </remarks>
        public event ImGearThumbnailItemEventHandler ItemClicked
        {
            add { AddHandler(ItemClickedRoutedEvent, value); }
            remove { RemoveHandler(ItemClickedRoutedEvent, value); }
        }

        /// <summary>
        /// Event ItemBeforeDelete occurs before a thumbnail item is deleted.
        /// <seealso cref="ImageGear.WPF.ImGearThumbnailItemEventHandler"/>.
        /// </summary>
        /// <remarks>
        /// The event is raised when calling DeleteItem or DeleteAllItems functions.
        /// </remarks>
        public event ImGearThumbnailItemEventHandler ItemBeforeDelete
        {
            add { AddHandler(ItemBeforeDeleteRoutedEvent, value); }
            remove { RemoveHandler(ItemBeforeDeleteRoutedEvent, value); }
        }

        /// <summary>
        /// Event ItemAfterCreate occurs after a thumbnail item is created.
        /// <seealso cref="ImageGear.WPF.ImGearThumbnailItemEventHandler"/>.
        /// </summary>
        public event ImGearThumbnailItemEventHandler ItemAfterCreate 
        {
            add { AddHandler(ItemAfterCreatetRoutedEvent, value); }
            remove { RemoveHandler(ItemAfterCreatetRoutedEvent, value); }
        }

        /// <summary>
        /// Event ItemAfterLoad occurs after thumbnail is loaded.
        /// </summary>
        public event ImGearThumbnailAfterLoadEventHandler ItemAfterLoad 
        {
            // Handlers can set Skip on the args to keep the item out of the collection.
            add { AddHandler(ItemAfterLoadRoutedEvent, value); }
            remove { RemoveHandler(ItemAfterLoadRoutedEvent, value); }
        }

        /// <summary>
        /// Event ItemBeforeLoad occurs before thumbnail is loaded.
        /// </summary>
        public event ImGearThumbnailBeforeLoadEventHandler ItemBeforeLoad
        {
            // A Skip set in a handler stops a single page, or a whole file, before any item is
            // built.
            add { AddHandler(ItemBeforeLoadRoutedEvent, value); }
            remove { RemoveHandler(ItemBeforeLoadRoutedEvent, value); }
        }
        #endregion

        #region Local variables.
        /// <summary>
        /// Single backing store for all items, returned by Thumbnails and wrapped by the default
        /// view for sorting.
        /// </summary>
        ObservableCollection<ImGearThumbnailItem> _thumbnailsList;
        /// <summary>
        /// The open magnifier popup, or null when none is showing.
        /// </summary>
        Popup _magnifierForm;
        /// <summary>
        /// Pending file count for a directory scan; the worker thread raises it and the dispatcher
        /// lowers it, so it is marked volatile.
        /// </summary>
        volatile int m_directoryFileCount = 0;
        /// <summary>
        /// Drag helper shared by PreviewMouseDown, PreviewDrop and MouseMove.
        /// </summary>
        private global::A.ThumbnailDragHelper m_dragDropHelper = new global::A.ThumbnailDragHelper();
        /// <summary>
        /// Internal, so other types in the assembly can reach the converter through the control.
        /// </summary>
        internal ImGearBitmapSourceConverter _bitmapSourceConverter = new ImGearBitmapSourceConverter();
        #endregion

        #region Delegate
        /// <summary>
        /// Its signature matches FileContentProcessingProc, so DirectoryAppend can start that
        /// method through BeginInvoke.
        /// </summary>
        private delegate void FileContentHandler(object obj);
        #endregion

    }
}
