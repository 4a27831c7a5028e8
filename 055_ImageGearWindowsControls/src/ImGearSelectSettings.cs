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
    /// Provides settings to customize the behavior of the Select tool.
    /// Exposed by the <see cref="ImGearMouseToolSettings"/> class.
    ///
    /// <para><b>Class Library:</b> ImageGear.Windows.Controls.dll</para>
    /// <para><b>Namespace:</b> ImageGear.Windows.Controls</para>
    /// <para><b>Class:</b> ImGearSelectSettings</para>
    /// </summary>
    [StyleTypedProperty(Property = "SelectionStyle", StyleTargetType = typeof(Rectangle))]
    public class ImGearSelectSettings :
        DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="MinimumArea"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumAreaProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(1048), typeof(int), typeof(ImGearSelectSettings), new PropertyMetadata((int)0));

        /// <summary>
        /// Identifies the <see cref="SelectionRectangle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionRectangleProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(1071), typeof(ImGearRectangle), typeof(ImGearSelectSettings), null);

        /// <summary>
        /// Identifies the <see cref="SelectionStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(164), typeof(Style), typeof(ImGearSelectSettings), null);

        /// <summary>
        /// Identifies the <see cref="Cursor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CursorProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(1108), typeof(Cursor), typeof(ImGearSelectSettings), null);

        /// <summary>
        /// Identifies the <see cref="InteractionArea"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InteractionAreaProperty
            = DependencyProperty.Register(ResourceStrings.StringTable.Get(55), typeof(ImGearInteractionArea), typeof(ImGearSelectSettings), new PropertyMetadata(ImGearInteractionArea.Device));

        internal Rectangle _selectionRectPresenter;

        /// <summary>
        /// The rectangle that draws the selection on the page view's canvas (the name PageView uses).
        /// </summary>
        internal Rectangle A
        {
            get { return _selectionRectPresenter; }
        }

        #region Public Constructors

        /// <summary>
        /// Creates a new <see cref="ImGearSelectSettings" /> instance.
        /// </summary>
        public ImGearSelectSettings()
        {
            // The cursor location is a format string filled in with the executing assembly, and
            // the resource must exist in that assembly when the object is constructed.
            String cursorPath = String.Format(ResourceStrings.StringTable.Get(926), Assembly.GetExecutingAssembly());
            Uri cursorUri = new Uri(cursorPath);
            var cursorStream = new Cursor(Application.GetResourceStream(cursorUri).Stream);
            Cursor = cursorStream;

            // This rectangle draws the selection. Its style is tied to SelectionStyle through the
            // binding below.
            _selectionRectPresenter = new Rectangle();

            // The default selection outline is gray and 1 unit thick.
            Style rectangleStyle = new Style(typeof(Rectangle));
            Setter strokeSetter = new Setter(Shape.StrokeProperty, new SolidColorBrush(Colors.Gray));
            rectangleStyle.Setters.Add(strokeSetter);

            Setter thicknessSetter = new Setter(Shape.StrokeThicknessProperty, 1.0);
            rectangleStyle.Setters.Add(thicknessSetter);

            _selectionRectPresenter.Style = rectangleStyle;

            // Two-way binding means that assigning SelectionStyle restyles the presenter, and the
            // presenter's style appears in SelectionStyle. Setting SelectionStyle with SetValue
            // replaces this binding.
            Binding binding = new Binding();
            binding.Source = _selectionRectPresenter;
            binding.Path = new PropertyPath(ResourceStrings.StringTable.Get(1037));
            binding.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(this, SelectionStyleProperty, binding);
        }

        #endregion

        /// <summary>
        /// Gets or sets the minimum area the user can draw. If the selected
        /// rectangle is too small, the rectangle is not drawn.
        /// </summary>
        public int MinimumArea
        {
            // 0 is the default, which allows any size of rectangle.
            get { return (int)GetValue(MinimumAreaProperty); }
            set { SetValue(MinimumAreaProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selection rectangle.
        /// </summary>
        public ImGearRectangle SelectionRectangle
        {
            get { return (ImGearRectangle)GetValue(SelectionRectangleProperty); }
            set { SetValue(SelectionRectangleProperty, value); }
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
            get { return (Cursor)GetValue(CursorProperty); }
            set { SetValue(CursorProperty, value); }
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
