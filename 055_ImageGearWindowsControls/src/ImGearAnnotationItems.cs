using System.Collections.ObjectModel;
using ResourceStrings;
using System.Windows;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides a framework for annotation menu items that are supplied to the
    /// <see cref="ImGearAnnotationSettings"/> class.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearAnnotationItems</para>
    /// </summary>
    public class ImGearAnnotationItems :
        DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="Curve"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurveProperty
            = DependencyProperty.Register(StringTable.Get(668), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Ellipse"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EllipseProperty
            = DependencyProperty.Register(StringTable.Get(593), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Image"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty
            = DependencyProperty.Register(StringTable.Get(715), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Line"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineProperty
            = DependencyProperty.Register(StringTable.Get(608), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Point"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointProperty
            = DependencyProperty.Register(StringTable.Get(679), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Polygon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolygonProperty
            = DependencyProperty.Register(StringTable.Get(617), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Polyline"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolylineProperty
            = DependencyProperty.Register(StringTable.Get(632), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="PolyRuler"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PolyRulerProperty
            = DependencyProperty.Register(StringTable.Get(649), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Protractor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProtractorProperty
            = DependencyProperty.Register(StringTable.Get(737), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Rectangle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleProperty
            = DependencyProperty.Register(StringTable.Get(574), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Ruler"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RulerProperty
            = DependencyProperty.Register(StringTable.Get(726), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register(StringTable.Get(565), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="PopupText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupTextProperty
            = DependencyProperty.Register(StringTable.Get(758), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Common"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommonProperty
            = DependencyProperty.Register(StringTable.Get(777), typeof(ObservableCollection<object>), typeof(ImGearAnnotationItems), null);

        /// <summary>
        /// Identifies the <see cref="Custom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomProperty
            = DependencyProperty.Register(StringTable.Get(790), typeof(ImGearCustomMarkMenuItemDictionary), typeof(ImGearAnnotationItems), null);

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the ImGearAnnotationItems class.
        /// </summary>
        public ImGearAnnotationItems()
        {
            // Every instance gets its own empty collections. The registrations give no default
            // value, so without this these properties would be null.
            Curve = new ObservableCollection<object>();
            Ellipse = new ObservableCollection<object>();
            Image = new ObservableCollection<object>();
            Line = new ObservableCollection<object>();
            Point = new ObservableCollection<object>();
            Polygon = new ObservableCollection<object>();
            Polyline = new ObservableCollection<object>();
            PolyRuler = new ObservableCollection<object>();
            Protractor = new ObservableCollection<object>();
            Rectangle = new ObservableCollection<object>();
            Ruler = new ObservableCollection<object>();
            Text = new ObservableCollection<object>();
            PopupText = new ObservableCollection<object>();
            // Custom is not initialized here, so it stays null until it is assigned.
            Common = new ObservableCollection<object>();
        }

        #endregion

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Curve annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Curve
        {
            // The cast returns null when the value has been cleared or set to null.
            get { return (ObservableCollection<object>)GetValue(CurveProperty); }
            set { SetValue(CurveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the
        /// context menu when the Ellipse annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Ellipse
        {
            get { return (ObservableCollection<object>)GetValue(EllipseProperty); }
            set { SetValue(EllipseProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Image annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Image
        {
            get { return (ObservableCollection<object>)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Line annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Line
        {
            get { return (ObservableCollection<object>)GetValue(LineProperty); }
            set { SetValue(LineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Point annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Point
        {
            get { return (ObservableCollection<object>)GetValue(PointProperty); }
            set { SetValue(PointProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Polygon annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Polygon
        {
            get { return (ObservableCollection<object>)GetValue(PolygonProperty); }
            set { SetValue(PolygonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Polyline annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Polyline
        {
            get { return (ObservableCollection<object>)GetValue(PolylineProperty); }
            set { SetValue(PolylineProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the PolyRuler annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> PolyRuler
        {
            get { return (ObservableCollection<object>)GetValue(PolyRulerProperty); }
            set { SetValue(PolyRulerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Protractor annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Protractor
        {
            get { return (ObservableCollection<object>)GetValue(ProtractorProperty); }
            set { SetValue(ProtractorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Rectangle annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Rectangle
        {
            get { return (ObservableCollection<object>)GetValue(RectangleProperty); }
            set { SetValue(RectangleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Ruler annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Ruler
        {
            get { return (ObservableCollection<object>)GetValue(RulerProperty); }
            set { SetValue(RulerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the Text annotation tool is selected.
        /// </summary>
        public ObservableCollection<object> Text
        {
            get { return (ObservableCollection<object>)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when the PopupText annotation tool is selected.
        /// <seealso cref="ImGearPopupTextMark"/>
        /// </summary>
        public ObservableCollection<object> PopupText
        {
            get { return (ObservableCollection<object>)GetValue(PopupTextProperty); }
            set { SetValue(PopupTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the menu items displayed at the top of the context menu
        /// when any of the annotation tools are selected.
        /// </summary>
        public ObservableCollection<object> Common
        {
            get { return (ObservableCollection<object>)GetValue(CommonProperty); }
            set { SetValue(CommonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collections of custom menu items that can be displayed at
        /// the top of the context menu when custom annotations are selected.
        /// </summary>
        public ImGearCustomMarkMenuItemDictionary Custom
        {
            // Keys are the names of custom marks, and each value lists the items shown for that
            // mark.
            get { return (ImGearCustomMarkMenuItemDictionary)GetValue(CustomProperty); }
            set { SetValue(CustomProperty, value); }
        }
    }
}
