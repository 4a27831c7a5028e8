using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Provides settings to customize the behavior of the Rectangle Zoom tool.
    /// Exposed by the <see cref="ImGearMouseToolSettings"/> class.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearRectangleZoomSettings</para>
    /// </summary>
    [StyleTypedProperty(Property = "SelectionStyle", StyleTargetType = typeof(Rectangle))]
    public class ImGearRectangleZoomSettings :
        DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="MinimumArea"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumAreaProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(1048), typeof(int), typeof(ImGearRectangleZoomSettings), new PropertyMetadata((int)0));

        /// <summary>
        /// Identifies the <see cref="SelectionStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(164), typeof(Style), typeof(ImGearRectangleZoomSettings), null);

        /// <summary>
        /// Identifies the <see cref="Cursor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CursorProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(1108), typeof(Cursor), typeof(ImGearRectangleZoomSettings), null);

        /// <summary>
        /// Identifies the <see cref="InteractionArea"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InteractionAreaProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(55), typeof(ImGearInteractionArea), typeof(ImGearRectangleZoomSettings), new PropertyMetadata(ImGearInteractionArea.Device));

        /// <summary>
        /// This is the rectangle drawn while zooming, and its style is bound to SelectionStyle.
        /// </summary>
        internal Rectangle _selectionRectPresenter;

        /// <summary>
        /// The rectangle that draws the selection on the page view's canvas (the name PageView uses).
        /// </summary>
        internal Rectangle A
        {
            get { return _selectionRectPresenter; }
        }
        private Cursor _cursor;

        #region Public Constructors

        /// <summary>
        /// Creates a new <see cref="ImGearRectangleZoomSettings" /> instance.
        /// </summary>
        public ImGearRectangleZoomSettings()
        {
            // The cursor resource must be present in this assembly, because the constructor loads
            // it eagerly.
            String cursorPath = String.Format(ResourceStrings.StringTable.Get(1121), Assembly.GetExecutingAssembly());
            Uri cursorUri = new Uri(cursorPath);
            var cursorStream = new Cursor(Application.GetResourceStream(cursorUri).Stream);
            Cursor = cursorStream;

            _selectionRectPresenter = new Rectangle();

            Style rectangleStyle = new Style(typeof(Rectangle));
            Setter strokeSetter = new Setter(Shape.StrokeProperty, new SolidColorBrush(Colors.Gray));
            rectangleStyle.Setters.Add(strokeSetter);

            Setter thicknessSetter = new Setter(Shape.StrokeThicknessProperty, 1.0);
            rectangleStyle.Setters.Add(thicknessSetter);

            _selectionRectPresenter.Style = rectangleStyle;

            // Two-way binding keeps SelectionStyle and the presenter's style in step until
            // SelectionStyle is set directly.
            Binding binding = new Binding();
            binding.Source = _selectionRectPresenter;
            binding.Path = new PropertyPath(ResourceStrings.StringTable.Get(1037));
            binding.Mode = BindingMode.TwoWay;
            var bindingExpression = BindingOperations.SetBinding(this, SelectionStyleProperty, binding);
        }

        #endregion

        /// <summary>
        /// Gets or sets the minimum area the user can draw. If the selected
        /// rectangle is too small, the rectangle zoom is not done.
        /// </summary>
        public int MinimumArea
        {
            get { return (int)GetValue(MinimumAreaProperty); }
            set { SetValue(MinimumAreaProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style to apply to the selection rectangle.
        /// </summary>
        public Style SelectionStyle
        {
            get { return (Style)GetValue(SelectionStyleProperty); }
            set { SetValue(SelectionStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cursor to use when the tool is selected.
        /// </summary>
        public Cursor Cursor
        {
            // The cursor is kept in a plain field, so bindings, styles and CursorProperty do not
            // reach it.
            get { return _cursor; }
            set { _cursor = value; }
        }

        /// <summary>
        /// Gets or sets the area the tool interacts with.
        /// </summary>
        public ImGearInteractionArea InteractionArea
        {
            get { return (ImGearInteractionArea)GetValue(InteractionAreaProperty); }
            set { SetValue(InteractionAreaProperty, value); }
        }
    }
}
