using System;
using System.Linq;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Object predecessor of PushButton (wheel type is ACROFORM_FIELD_PUSHBUTTON and push-button flag is set)
    /// </summary>
    public sealed class PushButton : Field
    {
        /// <summary>
        /// Captions of all widgets associated with this push button field.
        /// </summary>
        /// <remarks>
        /// Setter assumes that widgets are added before the setter is called
        /// and do not change during the call, as it sets subsequent captions to subsequent widgets.
        /// </remarks>
        /// <seealso cref="AddWidget(ImGearPDFPage, ImGearPDFFixedRect, String)"/>
        /// <seealso cref="SetWidget(ImGearPDFPage, ImGearPDFFixedRect, String)"/>
        public string[] Captions
        {
            get
            {
                // Assumes every widget is a PushButtonWidgetAnnotation. Any other widget type
                // makes the cast yield null, and reading Caption then throws.
                return Widgets.Select(widget => (widget as PushButtonWidgetAnnotation).Caption).ToArray();
            }
            set
            {
                // Only min(widget count, captions) entries are applied. With 3 widgets and 5
                // captions, captions 4 and 5 are ignored; with 5 widgets and 3 captions, the last
                // two widgets keep their captions.
                for (int i = 0, n = Math.Min(Widgets.Count, value.Length); i < n; ++i)
                {
                    (Widgets[i] as PushButtonWidgetAnnotation).Caption = value[i];
                }
            }
        }

        internal PushButton(IntPtr nativeHandle, ImGearPDFDocument document)
            : base(nativeHandle, document)
        {
        }

        #region Method on widgets

        /// <summary>
        /// Adds a widget with the caption to this field's widgets.
        /// </summary>
        /// <param name="page">The page to which this widget is attached.</param>
        /// <param name="rect">Position of the widget on this page.</param>
        /// <param name="caption">Widget's caption.</param>
        public WidgetAnnotation AddWidget(ImGearPDFPage page, ImGearPDFFixedRect rect, string caption)
        {
            // Relies on the base AddWidget returning a PushButtonWidgetAnnotation for this field.
            PushButtonWidgetAnnotation widget = AddWidget(page, rect) as PushButtonWidgetAnnotation;
            widget.Caption = caption;
            return widget;
        }

        /// <summary>
        /// Sets the only widget with the caption in this field.
        /// </summary>
        /// <param name="page">The page to which this widget is attached.</param>
        /// <param name="rect">Position of the widget on this page.</param>
        /// <param name="caption">Widget's caption.</param>
        /// <seealso cref="SetWidget(ImGearPDFPage, ImGearPDFFixedRect)"/>
        public void SetWidget(ImGearPDFPage page, ImGearPDFFixedRect rect, string caption)
        {
            // After SetWidget the field has exactly one widget, so index 0 is the new one.
            SetWidget(page, rect);
            (Widgets[0] as PushButtonWidgetAnnotation).Caption = caption;
        }
        #endregion
    }
}
