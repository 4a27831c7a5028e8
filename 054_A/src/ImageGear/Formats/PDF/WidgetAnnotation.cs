using System;
using System.Text;

using ImageGear.Formats.PDF.Forms;
using System.Runtime.InteropServices;

using ImageGear.Core;
using NativeColor = global::Core.NativeColor;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Base class for all widget annotations
    /// </summary>
    public abstract class WidgetAnnotation : ImGearPDFAnnotation
    {
        private ImGearPDFPage m_PdfPage;

        #region Constructors/Destructor

        /// <summary>
        /// Creates new widget annotation and attaches it to the page
        /// </summary>
        /// <param name="page">PDF page object</param>
        internal WidgetAnnotation(ImGearPDFPage page) : base()
        {
            // This constructor stores only the page; each subclass then sets NativeHandle from
            // Create, so the handle stays zero until the subclass body runs.
            SetPage(page);
        }

        /// <summary>
        /// Initializes a new instance of the ImGearPDFAnnotation class
        /// </summary>
        /// <remarks>
        /// Creates and attaches it to the page
        /// </remarks>
        /// <param name="annot">The handle.</param>
        /// <param name="page">PDF page object</param>
        internal WidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot)
        {
            // The base constructor already received the handle; setting it again here keeps
            // NativeHandle valid even if the base does not store it.
            this.NativeHandle = annot;
            this.SetPage(page);
        }

        #endregion

        #region native interop

        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_Create", CallingConvention = CallingConvention.Winapi)]
        internal static extern IntPtr Create(IntPtr page, ImGearPDFFixedRect rect, WidgetKind type);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_Dispose", CallingConvention = CallingConvention.Winapi)]
        internal static extern void Dispose2(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_SetBorderColor", CallingConvention = CallingConvention.Winapi)]
        private static extern void SetBorderColor(IntPtr annot, NativeColor color);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_SetFillColor", CallingConvention = CallingConvention.Winapi)]
        private static extern void SetFillColor(IntPtr annot, NativeColor color);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_SetBorderWidth", CallingConvention = CallingConvention.Winapi)]
        private static extern void SetBorderWidth(IntPtr annot, int width);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_SetBorderStyle", CallingConvention = CallingConvention.Winapi)]
        private static extern void SetBorderStyle(IntPtr annot, int border_style);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetBorderColor", CallingConvention = CallingConvention.Winapi)]
        private static extern bool GetBorderColor(IntPtr annot, [MarshalAs(UnmanagedType.LPStruct), In, Out] NativeColor rgbQuad);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetFillColor", CallingConvention = CallingConvention.Winapi)]
        private static extern bool GetFillColor(IntPtr annot, [MarshalAs(UnmanagedType.LPStruct), In, Out] NativeColor rgbQuad);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetBorderWidth", CallingConvention = CallingConvention.Winapi)]
        private static extern int GetBorderWidth(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetBorderStyle", CallingConvention = CallingConvention.Winapi)]
        private static extern int GetBorderStyle(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_RemoveFromPageAndDetach", CallingConvention = CallingConvention.Winapi)]
        private static extern int RemoveFromPageAndDetach(IntPtr widget);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetField", CallingConvention = CallingConvention.Winapi)]
        internal static extern IntPtr GetField(IntPtr annot);

        #endregion native interop

        #region interop public callbacks

        internal override void ReleaseHandle()
        {
            // The native object is freed with the widget-specific dispose entry point and not the
            // base annotation one.
            Dispose2(NativeHandle);
        }

        #endregion interop public callbacks

        #region Internal methods
        #region nested types

        /// <summary>
        /// The numbers are passed to the native Create call, so they must stay in step with the
        /// native library's widget kinds.
        /// </summary>
        internal enum WidgetKind
        {
            None = 0,
            PushButton = 1,
            RadioButton = 2,
            CheckBox = 3,
            TextBox = 4,
            ComboBox = 5,
            ListBox = 6,
            SignatureField = 7
        }

        #endregion nested types

        #region Internal properties
        internal ImGearPDFPage GetPage()
        {
            return m_PdfPage;
        }

        internal void SetPage(ImGearPDFPage v)
        {
            m_PdfPage = v;
        }
        #endregion Internal properties

        #region Internal methods
        /// <summary>
        /// Wraps an existing native widget in the managed class that matches its field type; the
        /// field type has to be known first, because the native handle alone does not choose the
        /// class.
        /// </summary>
        internal static WidgetAnnotation CreateWidget(FieldType type, IntPtr annot, ImGearPDFPage page)
        {
            WidgetAnnotation widget = null;

            switch (type)
            {
                case FieldType.PushButtonField:
                    widget = new PushButtonWidgetAnnotation(annot, page);
                    break;
                case FieldType.RadioButtonField:
                    widget = new RadioButtonWidgetAnnotation(annot, page);
                    break;
                case FieldType.CheckboxField:
                    widget = new CheckBoxWidgetAnnotation(annot, page);
                    break;
                case FieldType.TextField:
                    widget = new TextBoxWidgetAnnotation(annot, page);
                    break;
                case FieldType.ComboBoxField:
                    widget = new ComboBoxWidgetAnnotation(annot, page);
                    break;
                case FieldType.ListBoxField:
                    widget = new ListBoxWidgetAnnotation(annot, page);
                    break;
                case FieldType.SignatureField:
                    widget = new SignatureFieldWidgetAnnotation(annot, page);
                    break;
                default:
                    // Every FieldType member handled above has a widget class; any other value
                    // shows the caller passed a type that cannot own widgets.
                    throw new Exception("This should never happen: " + type.ToString());
            }

            return widget;
        }
        #endregion Internal methods
        #endregion Internal methods

        #region Public properties
        /// <summary>
        /// Gets or sets PDF form field
        /// </summary>
        public ImageGear.Formats.PDF.Forms.Field Field
        {
            get
            {
                ImageGear.Formats.PDF.Forms.Field @field = null;

                try
                {
                    IntPtr ptr = GetField(NativeHandle);

                    CheckNativeError(false);

                    if (ptr != IntPtr.Zero)
                    {
                        // The native call hands back only a raw field handle; the managed Field
                        // object comes from looking that handle up in the document's form field
                        // collection.
                        var array = GetDocument().Form.Fields;
                        int index = array.IndexOfHandle(ptr);
                        // The result of IndexOfHandle is used without a check, so a handle missing
                        // from Form.Fields shows up as an indexer error inside the catch below.
                        @field = array[index];
                    }
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }

                return @field;
            }
            set
            {
                try
                {
                    var cur = Field;
                    // Equality runs through Equals(object, object), so it is reference equality
                    // unless Field overrides Equals; assigning the field already bound does
                    // nothing, not even a detach and re-attach.
                    if (!Equals(cur, value))
                    {
                        if (cur != null)
                        {
                            // The widget leaves its current field before any type check on the new
                            // value, so for the catch block below, the old binding is gone at the
                            // moment the attach is tried.
                            ImageGear.Formats.PDF.Forms.Field.CPDFAcroformField_DetachWidget(cur.NativeHandle, this.NativeHandle);
                            CheckNativeError(false);
                        }

                        if (value != null)
                        {
                            // try to attach to a new field
                            try
                            {
                                var type = GetType();
                                // GetType() is the exact runtime type, so a class derived from one
                                // of these widget classes matches none of the lines, and any field
                                // gets through to the native attach unchecked.
                                if (type == typeof(CheckBoxWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.CheckBox) ||
                                    type == typeof(RadioButtonWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.RadioGroup) ||
                                    type == typeof(ListBoxWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.ListBox) ||
                                    type == typeof(ComboBoxWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.ComboBox) ||
                                    type == typeof(TextBoxWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.TextField) ||
                                    type == typeof(PushButtonWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.PushButton) ||
                                    type == typeof(SignatureFieldWidgetAnnotation) && !(value is ImageGear.Formats.PDF.Forms.SignatureField))
                                {
                                    throw new Exception("This annotation can't be attached to specified field");
                                }
                                else
                                {
                                    ImageGear.Formats.PDF.Forms.Field.CPDFAcroformField_AttachWidget(value.NativeHandle, this.NativeHandle);
                                    CheckNativeError(false);
                                }
                            }
                            catch (Exception e)
                            {
                                // fallback to the previous field
                                if (null != cur)
                                    ImageGear.Formats.PDF.Forms.Field.CPDFAcroformField_AttachWidget(cur.NativeHandle, this.NativeHandle);
                                else
                                    ImageGear.Formats.PDF.Forms.Field.CPDFAcroformField_DetachWidget(value.NativeHandle, this.NativeHandle);

                                CheckNativeError(false);

                                // Rethrown here and caught by the outer handler, which passes it
                                // to ThrowNativeError, so a caller sees the same error path as any
                                // other native failure.
                                throw e;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }
            }
        }

        /// <summary>
        /// Gets a reference to the PDF document object.
        /// </summary>
        /// <returns>
        /// The PDF document object.
        /// </returns>
        /// <remarks>
        /// This is a convenient way to access the Document property of the PDF page that this
        /// annotation is associated with.
        /// </remarks>
        internal ImGearPDFDocument GetDocument()
        {
            // Needs a page set through SetPage; a widget whose page is null fails here, and so do
            // Field and PageNumber, which depend on it.
            return (ImGearPDFDocument)this.GetPage().Document;
        }

        /// <summary>
        /// Gets or sets the zero-based page number of the PDF document page that this annotation
        /// is assigned to.
        /// </summary>
        /// <value>
        /// The zero-based page number  of the PDF document page that this annotation
        /// is assigned to.
        /// </value>
        public override int PageNumber
        {
            get { return base.PageNumber; }
            set
            {
                // The base page number is set first; the cached page is then read from the same
                // document's Pages collection using the new index, so an index the base setter
                // rejects never reaches the cache.
                base.PageNumber = value;
                // GetDocument goes through the old cached page, so this works only because moving
                // to another page stays within the same document.
                SetPage((ImGearPDFPage)GetDocument().Pages[value]);
            }
        }

        /// <summary>
        /// Gets or sets annotation's border color.
        /// </summary>
        /// <value>
        /// Annotation's border color.
        /// </value>
        public ImGearRGBQuad BorderColor
        {
            get
            {
                try
                {
                    NativeColor color = new NativeColor();
                    bool ret = GetBorderColor(NativeHandle, color);

                    CheckNativeError(false);

                    if (ret)
                    {
                        // The buffer filled by the native call is passed through a() before
                        // reading; the four vp entries are red, green, blue and reserved in that
                        // order, each cut down to a byte.
                        NativeColor mobj = color.a();
                        var clr = new ImGearRGBQuad();
                        clr.Red = (byte)mobj.vp[0];
                        clr.Green = (byte)mobj.vp[1];
                        clr.Blue = (byte)mobj.vp[2];
                        clr.Reserved = (byte)mobj.vp[3];
                        return clr;
                    }
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }

                // Empty stands for both "no color set", meaning the native getter returned false,
                // and an error that ThrowNativeError did not rethrow.
                return ImGearRGBQuad.Empty;
            }
            set
            {
                try
                {
                    // An empty quad goes to the native setter as a null color, which clears the
                    // color rather than writing four zero channels.
                    NativeColor color = null;

                    if (!value.IsEmpty)
                    {
                        NativeColor adapter = new NativeColor();
                        adapter.vo = global::Core.Priority.Normal;
                        // The channel order must match the getter's reading of vp[0..3], or a
                        // value written and read back will come out with its channels swapped.
                        adapter.vp = new int[] { value.Red, value.Green, value.Blue, value.Reserved };   
                        color = adapter;
                    }

                    SetBorderColor(NativeHandle, color);

                    CheckNativeError(false);
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }
            }
        }

        /// <summary>
        /// Gets or sets annotation's fill color.
        /// </summary>
        /// <value>
        /// Annotation's fill color.
        /// </value>
        public ImGearRGBQuad FillColor
        {
            get
            {
                try
                {
                    NativeColor color = new NativeColor();
                    bool ret = GetFillColor(NativeHandle, color);

                    CheckNativeError(false);

                    if (ret)
                    {
                        // Same conversion as BorderColor; false from the native getter gives
                        // Empty.
                        NativeColor mobj = color.a();
                        var clr = new ImGearRGBQuad();
                        clr.Red = (byte)mobj.vp[0];
                        clr.Green = (byte)mobj.vp[1];
                        clr.Blue = (byte)mobj.vp[2];
                        clr.Reserved = (byte)mobj.vp[3];
                        return clr;
                    }
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }

                return ImGearRGBQuad.Empty;
            }
            set
            {
                try
                {
                    // An empty quad is sent as null, clearing the fill, the same as BorderColor.
                    NativeColor color = null;

                    if (!value.IsEmpty)
                    {
                        NativeColor adapter = new NativeColor();
                        adapter.vo = global::Core.Priority.Normal;
                        adapter.vp = new int[] { value.Red, value.Green, value.Blue, value.Reserved };
                        color = adapter;
                    }

                    SetFillColor(NativeHandle, color);

                    CheckNativeError(false);
                }
                catch (Exception e)
                {
                    base.ThrowNativeError(e);
                }
            }
        }

        /// <summary>
        /// Gets or sets annotation's border width.
        /// </summary>
        /// <value>
        /// Annotation's border width or 1 if error occured.
        /// </value>
        public int BorderWidth
        {
            get
            {
                try
                {
                    int res = GetBorderWidth(NativeHandle);

                    CheckNativeError(false);

                    return res;
                }
                catch (Exception e) { base.ThrowNativeError(e); }

                // This fallback is reached only if ThrowNativeError returns without throwing; a
                // caller then cannot tell it from a real width of 1.
                return 1;
            }
            set
            {
                try
                {
                    SetBorderWidth(NativeHandle, value);

                    CheckNativeError(false);
                }
                catch (Exception e) { base.ThrowNativeError(e); }
            }
        }

        /// <summary>
        /// Gets or sets annotation's border style.
        /// </summary>
        /// <value>
        /// Annotation's border style or <see cref="AnnotationBorderStyle.SOLID"/> if error occured.
        /// </value>
        public AnnotationBorderStyle BorderStyle
        {
            get
            {
                try
                {
                    int res = GetBorderStyle(NativeHandle);

                    CheckNativeError(false);

                    // The native int is cast with no range check, so a value the enum does not
                    // define passes through unchanged.
                    return (AnnotationBorderStyle)res;
                }
                catch (Exception e) { base.ThrowNativeError(e); }

                // Reached only when ThrowNativeError does not throw; SOLID then hides the failure.
                return AnnotationBorderStyle.SOLID;
            }
            set
            {
                try
                {
                    SetBorderStyle(NativeHandle, (int)value);

                    CheckNativeError(false);
                }
                catch (Exception e) { base.ThrowNativeError(e); }
            }
        }
        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Releases all resources used by this <see cref="ImGearPDFAnnotation"/>.
        /// </summary>
        public override void Dispose()
        {
            // Remove runs first so the widget leaves its page and field while NativeHandle is
            // still valid; base.Dispose may then release the handle through ReleaseHandle.
            Remove();
            base.Dispose();
        }

        /// <summary>
        /// Removes annotation from its page and frees associated memory
        /// </summary>
        public void Remove()
        {
            try
            {
                RemoveFromPageAndDetach(NativeHandle);
                CheckNativeError(false);

                // Field is read after RemoveFromPageAndDetach, so it returns whatever binding the
                // native side still reports; if the native call has already unbound the widget,
                // RemoveWidget is skipped.
                if (Field != null)
                {
                    Field.RemoveWidget(this);
                }
            }
            catch (Exception e) { base.ThrowNativeError(e); }
        }
        #endregion Public methods
    }

    /// <summary>
    /// PushButtonWidgetAnnotation class declaration
    /// </summary>
    public class PushButtonWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the PushButtonWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public PushButtonWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            // The page constructor runs first and caches the page; CheckNativeError then turns a
            // failed Create into an exception before the object can be used.
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.PushButton);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the PushButtonWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal PushButtonWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors

        #region native interop

        /// <summary>
        /// cleanup=none tells the marshaler not to free the native copy of the caption after the
        /// call.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_SetButtonNormalCaption", CallingConvention = CallingConvention.Winapi)]
        private static unsafe extern uint SetButtonNormalCaption(IntPtr annot,[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(global::Core.StringMarshaler), MarshalCookie = "cleanup=none")] string caption);
        [DllImport("igpdfnu", EntryPoint = "CPDFWidgetAnnotation_GetButtonNormalCaption", CallingConvention = CallingConvention.Winapi)]
        private static extern int GetButtonNormalCaption(IntPtr annot, IntPtr caption_buffer, int buffer_size);

        #endregion native interop

        #region Internal methods

        #endregion Internal methods

        #region Public properties

        /// <summary>
        /// Gets or sets Caption
        /// </summary>
        /// <value>
        /// Caption
        /// </value>
        public unsafe string Caption
        {
            get
            {
                string rtn = String.Empty;
                try
                {
                    // The first call, with a null buffer and zero size, asks only for the length
                    // the caption needs.
                    int bufferSizeInBytes = GetButtonNormalCaption(NativeHandle, new IntPtr(0), 0);

                    CheckNativeError(false);

                    StringBuilder sb = new StringBuilder(bufferSizeInBytes);
                    global::Core.StringMarshaler NativeStrings = (global::Core.StringMarshaler)global::Core.StringMarshaler.GetInstance(null);
                    // The builder is padded to the measured length so the marshalled buffer covers
                    // the whole caption.
                    NativeStrings.PadBuilder(bufferSizeInBytes, ref sb);
                    // Add +1 to the buffer size to ensure null termination.
                    // The native buffer is released when read back into a string below.
                    IntPtr temp = NativeStrings.MarshalManagedToNative(sb);
                    // The length sent is capacity plus one to leave room for the terminator; a
                    // caption longer than the first call reported would be cut off.
                    GetButtonNormalCaption(NativeHandle, temp, sb.Capacity + 1);

                    CheckNativeError(false);

                    // Reads the text and frees the native buffer in one step; if a native error is
                    // thrown before this line, the buffer is not freed.
                    rtn = NativeStrings.ReadStringAndRelease(temp);
                }
                catch (Exception e) { base.ThrowNativeError(e); }
                return rtn;
            }
            set
            {
                try
                {
                    SetButtonNormalCaption(NativeHandle, value);

                    CheckNativeError(false);
                }
                catch (Exception e) { base.ThrowNativeError(e); }
            }
        }
        #endregion Public properties
    }

    /// <summary>
    /// RadioButtonWidgetAnnotation class declaration
    /// </summary>
    public class RadioButtonWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the RadioButtonWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public RadioButtonWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.RadioButton);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the RadioButtonWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal RadioButtonWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors
    }

    /// <summary>
    /// CheckBoxWidgetAnnotation class declaration
    /// </summary>
    public class CheckBoxWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the CheckBoxWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public CheckBoxWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.CheckBox);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the CheckBoxWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal CheckBoxWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors
    }

    /// <summary>
    /// TextBoxWidgetAnnotation class declaration
    /// </summary>
    public class TextBoxWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the TextBoxWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public TextBoxWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.TextBox);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the TextBoxWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal TextBoxWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors
    }

    /// <summary>
    /// ComboBoxWidgetAnnotation class declaration
    /// </summary>
    public class ComboBoxWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the ComboBoxWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public ComboBoxWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.ComboBox);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the ComboBoxWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal ComboBoxWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors
    }

    /// <summary>
    /// ListBoxWidgetAnnotation class declaration
    /// </summary>
    public class ListBoxWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        /// <summary>
        /// Initializes a new instance of the ListBoxWidgetAnnotation class
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="location">location</param>
        public ListBoxWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.ListBox);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the ListBoxWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal ListBoxWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion constructors/destructors
    }

    /// <summary>
    /// SignatureFieldWidgetAnnotation class declaration
    /// </summary>
    public class SignatureFieldWidgetAnnotation : WidgetAnnotation
    {
        #region constructors/destructors

        #endregion constructors/destructors

        #region Internal methods

        /// <summary>
        /// Internal, unlike the other widget kinds, so signature widgets cannot be created directly
        /// from outside this assembly.
        /// </summary>
        internal SignatureFieldWidgetAnnotation(ImGearPDFPage page, ImGearPDFFixedRect location) : base(page)
        {
            NativeHandle = Create(page.GetNativePage().NativeHandle, location, WidgetKind.SignatureField);

            CheckNativeError(false);
        }

        /// <summary>
        /// Initializes a new instance of the SignatureFieldWidgetAnnotation class with existing annotation &
        /// attaches it to the page
        /// </summary>
        /// <param name="annot">annotation</param>
        /// <param name="page">page</param>
        internal SignatureFieldWidgetAnnotation(IntPtr annot, ImGearPDFPage page) : base(annot, page)
        {

        }

        #endregion Internal methods      
    }
}
