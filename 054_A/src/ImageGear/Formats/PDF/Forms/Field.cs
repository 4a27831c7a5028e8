using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using App.Pdf;
using Core;
using ImageGear.Core;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Abstract base class for all field types
    /// <para/>
    /// The actual implementation is specific for given type.
    /// </summary>
    /// <para/>
    /// Actual implementations for these types are CheckBox, RadioGroup, PushButton, TextField, 
    /// SignatureField, ListBox and ComboBox related to given field types.
    /// <para/>
    /// <seealso cref="RadioGroup"/>
    /// <seealso cref="CheckBox"/>
    /// <seealso cref="PushButton"/>
    /// <seealso cref="TextField"/>
    /// <seealso cref="SignatureField"/>
    /// <seealso cref="ListBox"/>
    /// <seealso cref="ComboBox"/>
    public abstract class Field : ImGearPDFObject
    {
        /// <summary>
        /// Starting capacity of the buffer reused for value and font-name reads. It grows when the
        /// native side reports a longer string and never shrinks within one read.
        /// </summary>
        private const int MaxStringBufferCapacity = 1024;
        /// <summary>
        /// One marshaler per field instance. Every read below fills a native copy of a padded
        /// builder, and ReadStringAndRelease turns it back into a string and frees that copy.
        /// </summary>
        internal StringMarshaler Marshaler = new StringMarshaler();

        /// <summary>
        /// The maximum length of string.
        /// </summary>
        protected internal const int MaxStringBufferLength = 1048576; // 1024K

        /// <summary>
        /// Contains list of associated widgets in which object will be displayed.
        /// </summary>
        /// <remarks>
        /// It is possible to edit the same field on multiple pages in a PDF document. 
        /// This is why a field may be shown as WidgetAnnotation in a number of ImGearPDFPage objects.
        /// </remarks>
        internal WidgetAnnotationList WidgetStore;

        /// <summary>
        /// The document in which this field is defined.
        /// </summary>
        internal readonly ImGearPDFDocument Document;

        #region P/Invokes

        // field access
        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_Delete(IntPtr field);

        // properties
        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetFieldType(IntPtr field);

        /// <summary>
        /// Name getters use a two-call protocol. With a zero pointer and size 0 the call returns
        /// the required length, and the second call fills a buffer of that length.
        /// </summary>
        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetPartialName(IntPtr field, IntPtr strOut, int pMaxSize);

        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetFullName(IntPtr field, IntPtr strOut, int pMaxSize);

        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetAlternateName(IntPtr field, IntPtr strOut, int pMaxSize);

        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetMappingName(IntPtr field, IntPtr strOut, int pMaxSize);

        /// <summary>
        /// fDefault selects between the current values (false) and the default values used on reset
        /// (true). The same flag is used by every value call below.
        /// </summary>
        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformField_GetValueCount(IntPtr field, bool fDefault);

        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetValue(IntPtr field, bool fDefault, int nIndex, IntPtr pValueOut, int pMaxSize);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_ClearValues(IntPtr field, bool fDefault);

        /// <summary>
        /// The "cleanup=none" cookie leaves the marshaled string to the marshaler rather than
        /// freeing it after the call.
        /// </summary>
        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_AddValue(IntPtr field, bool fDefault,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string pVal);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_ResetValue(IntPtr field);

        // validation
        [DllImport("igpdfnu")]
        static extern bool CPDFAcroformField_IsValidValueCount(IntPtr field, int nCount);

        /// <summary>
        /// Validation is split into a count check and a per-value check so that SetValues can
        /// reject input before anything is cleared.
        /// </summary>
        [DllImport("igpdfnu")]
        static extern bool CPDFAcroformField_IsValidValue(IntPtr field,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string pValue);

        // flags
        [DllImport("igpdfnu")]
        static extern uint CPDFAcroformField_GetFlags(IntPtr field);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetFlags(IntPtr field, uint nFlagsField);

        // widgets

        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformField_GetWidgetCount(IntPtr field);

        [DllImport("igpdfnu")]
        internal static extern IntPtr CPDFAcroformField_GetWidget(IntPtr field, int index);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformField_AttachWidget(IntPtr field, IntPtr widget);

        /// <summary>
        /// Creates the widget natively on the given page and attaches it to the field in one step.
        /// The returned handle must still be cached in WidgetStore to appear in Widgets.
        /// </summary>
        [DllImport("igpdfnu")]
        static extern IntPtr CPDFAcroformField_AttachNewWidget(IntPtr field, IntPtr page, [In]ImGearPDFFixedRect rect);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformField_DetachWidget(IntPtr field, IntPtr widget);

        // appearance / default text style
        [DllImport("igpdfnu")]
        static extern IntPtr CPDFAcroformField_GetFont(IntPtr field);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetFont(IntPtr field, IntPtr fontName);

        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetFontName(IntPtr field, IntPtr fontName, int pMaxSize);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetFontName(IntPtr field,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string fontName);

        [DllImport("igpdfnu")]
        static extern float CPDFAcroformField_GetFontSize(IntPtr field);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetFontSize(IntPtr field, float fontSize);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_GetTextColor(IntPtr field, [In, Out]NativeColor pColor);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetTextColor(IntPtr field, [In]NativeColor pColor);

        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformField_IndexOfWidget(IntPtr field, IntPtr widget);

        //to text fields only
        [DllImport("igpdfnu")]
        static extern int CPDFAcroformField_GetJustification(IntPtr widget);

        [DllImport("igpdfnu")]
        static extern void CPDFAcroformField_SetJustification(IntPtr widget, int justification);

        /// <summary>
        /// Sets the default style string of the field.
        /// </summary>
        /// <example><code>
        /// String sDefaultStyle = "/F0 13 Tf\r\n0 g"; // page content operator for current repertoire to 13-size font, and change non-stroking color to black
        /// </code></example>
        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformField_SetDefaultStyle(IntPtr field,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string pNewDefaultStyle);

        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformField_GetDefaultStyle(IntPtr field, IntPtr rvOut, int pMaxSize);
        #endregion

        #region Properties

        /// <summary>
        /// Type of the field.
        /// </summary>
        public FieldType Type
        {
            // Maps the native integer straight onto FieldType, so the enum values must match the
            // native numbering.
            get
            {
                FieldType result = default(FieldType);

                try
                {
                    result = (FieldType)CPDFAcroformField_GetFieldType(this.NativeHandle);
                    // Every native call is followed by CheckNativeError. A failure surfaces
                    // through the catch and ThrowNativeError rather than as a bad return value.
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }

                return result;
            }
        }

        /// <summary>
        /// String containing the part of a field name that is unique within its parent.
        /// </summary>
        public unsafe string PartialName
        {
            get
            {
                int nSize;
                try
                {
                    // First call with no buffer only returns the length needed for the name.
                    nSize = CPDFAcroformField_GetPartialName(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    StringBuilder buffer = new StringBuilder(nSize);
                    // The builder is padded to nSize characters so the native copy has room for
                    // the whole name. The size passed is Capacity + 1 to leave space for the
                    // terminator; for nSize 10 that is 11.
                    Marshaler.PadBuilder(nSize, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);
                    CPDFAcroformField_GetPartialName(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    // Reads the string back and frees the native copy. Skipping this call would
                    // leak the buffer on every read.
                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    // Only reached if ThrowNativeError returns instead of throwing.
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// String containing the whole field name. It is the result is a PartialName, preceded by the FullName of its parent, 
        /// the two separated by a period (.).
        /// </summary>
        public unsafe string FullName
        {
            get
            {
                int nSize;
                try
                {
                    // Same two-call protocol as PartialName. The name is built natively from the
                    // parent chain.
                    nSize = CPDFAcroformField_GetFullName(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    StringBuilder buffer = new StringBuilder(nSize);
                    Marshaler.PadBuilder(nSize, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);
                    CPDFAcroformField_GetFullName(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// String containing a redefine name person friendly name for this field.
        /// </summary>
        public unsafe string AlternateName
        {
            get
            {
                int nSize;
                try
                {
                    nSize = CPDFAcroformField_GetAlternateName(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    // A zero length means no alternate name is stored, so no buffer is allocated
                    // or marshaled.
                    if (nSize == 0)
                        return String.Empty;

                    StringBuilder buffer = new StringBuilder(nSize);
                    Marshaler.PadBuilder(nSize, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);
                    CPDFAcroformField_GetAlternateName(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// String containing a Mapping name This property is only used when entries are merged from a fdf file.
        /// </summary>
        public unsafe string MappingName
        {
            get
            {
                int nSize;
                try
                {
                    nSize = CPDFAcroformField_GetMappingName(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    // A zero length means no mapping name is stored; an empty string is returned
                    // instead of a native read.
                    if (nSize == 0)
                        return String.Empty;

                    StringBuilder buffer = new StringBuilder(nSize);
                    Marshaler.PadBuilder(nSize, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);
                    CPDFAcroformField_GetMappingName(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return String.Empty;
                }
            }
        }
        #endregion

        #region Value access
        // values can be 
        // one string for text/text area field, 
        // one string for combo box/list box without multiselection,
        // one or more strings for list box with multiselection,
        // "yes" or "no/Off" for single checkbox field
        // index of selected button in a radio group field,

        /// <summary>
        /// Accesses value fields for given field.
        /// 
        /// <para/>
        /// Changes the values of the field.
        /// For each different type of field these values can be different.
        /// </summary>
        /// <seealso cref="DefaultValues"/>
        public virtual string[] Values
        {
            // Both properties share GetValues/SetValues and differ only in the fDefault flag.
            get { return GetValues(false); }
            set { SetValues(value, false); }
        }

        /// <summary>
        /// Accesses default value fields for given field.
        /// 
        /// <para/>
        /// Changes the default values of the field.
        /// For each different type of field these values can be different.
        /// </summary>
        /// <seealso cref="Values"/>
        public virtual string[] DefaultValues
        {
            get { return GetValues(true); }
            set { SetValues(value, true); }
        }

        /// <summary>
        /// Returns an empty array, never null, when the field has no values. Each value is fetched
        /// with its own length query.
        /// </summary>
        internal unsafe string[] GetValues(bool fDefault)
        {
            String[] result = new String[0];
            try
            {
                int count = CPDFAcroformField_GetValueCount(this.NativeHandle, fDefault);
                CheckNativeError(false);

                if (count == 0)
                    return result;

                result = new String[count];
                // One builder serves all values. Its capacity only grows, so after a
                // 2000-character value, later shorter values still use a 2000-character buffer.
                StringBuilder buffer = new StringBuilder(MaxStringBufferCapacity);
                for (int i = 0; i < count; i++)
                {
                    int nSize = CPDFAcroformField_GetValue(this.NativeHandle, fDefault, i, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    // Empty values are stored as String.Empty without a native read, keeping
                    // result aligned with the native indices.
                    if (nSize == 0)
                    {
                        result[i] = String.Empty;
                        continue;
                    }

                    if (nSize > buffer.Capacity)
                        buffer.Capacity = nSize;

                    // Padding to the full capacity rather than nSize keeps the native buffer at
                    // least as large as the size passed on the next line.
                    Marshaler.PadBuilder(buffer.Capacity, ref buffer);
                    IntPtr pValueInt = Marshaler.MarshalManagedToNative(buffer);
                    CPDFAcroformField_GetValue(this.NativeHandle, fDefault, i, pValueInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    result[i] = Marshaler.ReadStringAndRelease(pValueInt);
                }
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }

            return result;
        }

        /// <summary>
        /// All-or-nothing with respect to validation: the count and every value are checked before
        /// ClearValues, so an invalid entry leaves the old values in place. A null array fails on
        /// values.Length.
        /// </summary>
        internal void SetValues(string[] values, bool fDefault)
        {
            try
            {
                if (!CPDFAcroformField_IsValidValueCount(this.NativeHandle, values.Length))
                {
                    ImGearException.ThrowError(ImGearErrorCodes.THROW_INVALIDPARAM,
                        ResourceStrings.InvalidAnnotValues);
                }

                int nCount = values.Length;
                for (int i = 0; i < nCount; i++)
                {
                    if (!CPDFAcroformField_IsValidValue(this.NativeHandle, values[i]))
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.THROW_INVALIDPARAM,
                            ResourceStrings.InvalidAnnotValue);
                    }
                }

                // Values are replaced, not merged. Existing ones are cleared and the new ones are
                // added in array order.
                CPDFAcroformField_ClearValues(this.NativeHandle, fDefault);
                CheckNativeError(false);

                for (int i = 0; i < nCount; i++)
                {
                    CPDFAcroformField_AddValue(this.NativeHandle, fDefault, values[i]);
                    CheckNativeError(false);
                }
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
        }
        #endregion

        #region Widgets

        /// <summary>
        /// Gets the list of all widget annotations visualizing this field in the PDF document.
        /// </summary>
        public IList<WidgetAnnotation> Widgets
        {
            // Returns the live store, not a copy. Adding or removing through the list attaches or
            // detaches widgets on the field.
            get { return WidgetStore; }
        }
        #endregion

        #region Flags
        /// <summary>
        /// Raw field flag word read natively and cast to Attributes. Callers work on single bits
        /// through HasFlag and SetFlag.
        /// </summary>
        internal Attributes ReadFlags()
        {
            Attributes result = 0;
            try
            {
                result = (Attributes) CPDFAcroformField_GetFlags(this.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
            return result;
        }

        internal void WriteFlags(Attributes value)
        {
            try
            {
                CPDFAcroformField_SetFlags(this.NativeHandle, (uint) value);
                CheckNativeError(false);
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
        }

        internal bool HasFlag(Attributes flag)
        {
            return (ReadFlags() & flag) != 0;
        }

        /// <summary>
        /// Read-modify-write of the whole flag word, so other bits are kept. This takes two native
        /// calls and is not atomic.
        /// </summary>
        internal void SetFlag(Attributes flag, bool value)
        {
            if (value)
                WriteFlags(ReadFlags() | flag);
            else
                WriteFlags((Attributes)((int)ReadFlags() & (~(int)flag)));
        }

        /// <summary>
        /// If set, the field shall not be changed by the user.
        /// </summary>
        public bool ReadOnly
        {
            // ReadOnly, Required and NoExport map to Attribute1, Attribute2 and Attribute4 in the
            // native flag word.
            get { return HasFlag(Attributes.Attribute1); }
            set { SetFlag(Attributes.Attribute1, value); }
        }

        /// <summary>
        /// If set, the field shall have a valid value (not an empty value) when the form is submitted. 
        /// </summary>
        public bool Required
        {
            get { return HasFlag(Attributes.Attribute2); }
            set { SetFlag(Attributes.Attribute2, value); }
        }

        /// <summary>
        /// If set, the field shall not be exported by a submit-form action.
        /// </summary>
        public bool NoExport
        {
            get { return HasFlag(Attributes.Attribute4); }
            set { SetFlag(Attributes.Attribute4, value); }
        }
        #endregion


        /// <summary>
        /// Disposes the object properly. Must be implemented in every derived class.
        /// </summary>
        internal override void ReleaseNative()
        {
            // The handle is zeroed after deletion so later native calls on this object do not
            // reuse the freed pointer.
            CPDFAcroformField_Delete(this.NativeHandle);
            this.NativeHandle = IntPtr.Zero;
        }

        #region Justification (for text fields only)
        /// <summary>
        /// Justification for the text field. Actual only for text fields. For other field types use justification property on widget.
        /// </summary>
        public TextJustification Justification
        {
            get
            {
                // LEFT_JUSTIFIED is returned only if the native read fails and ThrowNativeError
                // does not throw.
                TextJustification result = TextJustification.LEFT_JUSTIFIED;
                try 
                {
                    result = (TextJustification) CPDFAcroformField_GetJustification(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
                return result;
            }
            set
            {
                try
                {
                    CPDFAcroformField_SetJustification(NativeHandle, (int)value);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Every constructor creates WidgetStore, since Widgets and the widget methods rely on it
		/// being non-null.
		/// </summary>
		internal Field()
        {
            WidgetStore = new WidgetAnnotationList(this);
        }

		/// <summary>
		/// Initializes new instance of the Field class.
		/// </summary>
		/// <param name="nativeHandle">Native pointer to new instance of this object.</param>
		/// <param name="document">Document in which this field is defined.</param>
		internal Field(IntPtr nativeHandle, ImGearPDFDocument document)
        {
            this.NativeHandle = nativeHandle;
            this.Document = document;
            WidgetStore = new WidgetAnnotationList(this);
        }

        /// <summary>
        /// This constructor sets no native handle or document. It only starts the widget list with
        /// the given widget.
        /// </summary>
        internal Field(WidgetAnnotation widget)
        {
            WidgetStore = new WidgetAnnotationList(this);
            AddWidget(widget);
        }
        #endregion

        #region Methods on widgets

        /// <summary>
        /// This method makes sure that only one widget is associated with this field.
        /// </summary>
        /// <param name="widget">Widget which will be associated with this field.</param>
        /// <remarks>
        /// This call erases all existing widgets associated with this field!
        /// If there are no widgets created for this field (detached or detached), this method creates new one.
        /// </remarks>
        public void SetWidget(WidgetAnnotation widget)
        {
            if (widget == null)
            {
                throw new ArgumentNullException("widget", ResourceStrings.NullNotAllowed);
            }

            // Removal comes first so the field ends with exactly the given widget. The removed
            // widgets are detached, not destroyed.
            RemoveWidgets();
            AddWidget(widget);
        }

        /// <summary>
        /// This method makes sure that only one widget is associated with this field.
        /// </summary>
        /// <param name="page">The page which will receive newly created widget.</param>
        /// <param name="rect">Widget's position in the 'page'.</param>
        /// <remarks> 
        /// This call erases all existing widgets associated with this field!
        /// If there are no widgets created for this field (detached or detached), this method creates new one.
        /// </remarks>
        /// <seealso cref="AddWidget(ImGearPDFPage, ImGearPDFFixedRect)"/>
        public void SetWidget(ImGearPDFPage page, ImGearPDFFixedRect rect)
        {
            // Unlike the other overload, this one creates the widget natively, so there is no null
            // check on a widget argument.
            RemoveWidgets();
            AddWidget(page, rect);
        }

        /// <summary>
        /// Adds a widget and associates it with this field.
        /// </summary>
        /// <param name="widget">Widget which will be associated with this field.</param>
        public void AddWidget(WidgetAnnotation widget)
        {
            WidgetStore.Add(widget);
        }

        /// <summary>
        /// This method creates a new widget and associates it with this field.
        /// </summary>
        /// <param name="page">The page which will receive newly created widget.</param>
        /// <param name="rect">Widget's position in the 'page'.</param>
        /// <returns>New added widget.</returns>
        public WidgetAnnotation AddWidget(ImGearPDFPage page, ImGearPDFFixedRect rect)
        {
            try
            {
                // The page's native page handle is passed, so the page must already be backed by a
                // native page.
                IntPtr pWidget = CPDFAcroformField_AttachNewWidget(this.NativeHandle, page.GetNativePage().NativeHandle, rect);
                CheckNativeError(false);
                // CacheItem wraps the new native handle and adds it to WidgetStore, keeping the
                // managed list in step with the native attachments.
                return this.WidgetStore.CacheItem(pWidget);
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
            // Only reached if ThrowNativeError returns instead of throwing.
            return null;
        }

        /// <summary>
        /// This method removes given widget from the list of annotations visulizing this field.
        /// Removing the widget, the widget itself is not destroyed, but is just detached 
        /// from the list and may be safely attached to another field or later destroyed to 
        /// erase the widget itself.
        /// </summary>
        public void RemoveWidget(WidgetAnnotation widget)
        {
            if (widget == null)
            {
                throw new ArgumentNullException("widget", ResourceStrings.NullNotAllowed);
            }

            WidgetStore.Remove(widget);
        }

        /// <summary>
        /// This method removes all widgets from the field.
        /// See <see cref="RemoveWidget"/>.
        /// </summary>
        public void RemoveWidgets()
        {
            WidgetStore.Clear();
        }

        /// <summary>
        /// This method destroys all widgets in the field.
        /// </summary>
        public void DisposeWidgets()
        {
            // Iterates over a copy because disposing a widget may change the live widget list
            // during enumeration.
            List<WidgetAnnotation> widgetsCopy = new List<WidgetAnnotation>(Widgets);
            foreach (var widget in widgetsCopy)
            {
                widget.Dispose();
            }

            // Detaches whatever is left in the list after disposal, so the field ends with no
            // widgets.
            RemoveWidgets();
        }
        #endregion

        #region Methods on fields
        /// <summary>
        /// Resets the field's value(s) for set of fields.
        /// </summary>
        public void Reset()
        {
            try
            {
                // Resets the current values natively; the default values are left untouched.
                CPDFAcroformField_ResetValue(this.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
        }

        /// <summary>
        /// Gets the default appearance font object for the form field's text.
        /// </summary>
        public ImGearPDEFont Font
        {
            get
            {
                try
                {
                    IntPtr pFont = CPDFAcroformField_GetFont(this.NativeHandle);
                    // A zero handle means no default appearance font is set, and null is returned
                    // without creating a wrapper.
                    if (pFont == IntPtr.Zero)
                        return null;

                    var data = new ImGearPDEFont(pFont);
                    CheckNativeError(false);
                    return data;
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return null;
                }
            }
            set
            {
                try
                {
                    // Radio groups and signature fields reject a default font. The check calls
                    // Type, which is a native query of its own.
                    if (Type == FieldType.RadioButtonField || Type == FieldType.SignatureField)
                    {
                        throw new ImGearException(ImGearErrorCodes.THROW_INVALIDPARAM, 
                            ResourceStrings.FontPropertyNotSupported);
                    }

                    // value must not be null, since its native handle is passed directly.
                    CPDFAcroformField_SetFont(this.NativeHandle, value.NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Gets the name of the default appearance font object as specified in the form field's default appearance string (DA).
        /// </summary>
        public unsafe string FontName
        {
            get
            {
                try
                {
                    // The buffer starts at MaxStringBufferCapacity and grows only when the font
                    // name is longer.
                    StringBuilder buffer = new StringBuilder(MaxStringBufferCapacity);

                    int nSize = CPDFAcroformField_GetFontName(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);
                    // A zero length means the default appearance string names no font.
                    if (nSize == 0)
                        return String.Empty;

                    if (nSize > buffer.Capacity)
                        buffer.Capacity = nSize;
                    Marshaler.PadBuilder(buffer.Capacity, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);

                    CPDFAcroformField_GetFontName(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    // Returns null on failure here, while the other string getters return
                    // String.Empty.
                    return null;
                }
            }
            set
            {
                try
                {
                    // Same type restriction as Font: radio groups and signature fields reject a
                    // default font name.
                    if (Type == FieldType.RadioButtonField || Type == FieldType.SignatureField)
                    {
                        throw new ImGearException(ImGearErrorCodes.THROW_INVALIDPARAM, 
                            ResourceStrings.FontNamePropertyNotSupported);
                    }
                    CPDFAcroformField_SetFontName(this.NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Gets the default appearance font size for this field.
        /// </summary>
        public float FontSize
        {
            get
            {
                try
                {
                    float size = CPDFAcroformField_GetFontSize(this.NativeHandle);
                    CheckNativeError(false);
                    return size;
                }

                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    // 0 is returned only if ThrowNativeError returns. A real size of 0 reads the
                    // same.
                    return 0;
                }
            }
            set
            {
                try
                {
                    CPDFAcroformField_SetFontSize(this.NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Gets the default appearance text color for given object.
        /// </summary>
        public ImGearRGBQuad TextColor
        {
            get
            {
                try
                {
                    NativeColor result = new NativeColor();
                    // The native color may be in any colour kind. ToArgb converts it so components
                    // 0 to 3 can be read as red, green, blue and reserved.
                    CPDFAcroformField_GetTextColor(this.NativeHandle, result);
                    CheckNativeError(false);
                    
                    NativeColor argb = result.ToArgb();

                    // Each component is cast to Byte and keeps only its low 8 bits; a component of
                    // 256 would read as 0.
                    return new ImGearRGBQuad
                    {
                        Red = (Byte)argb.Components[0],
                        Green = (Byte)argb.Components[1],
                        Blue = (Byte)argb.Components[2],
                        Reserved = (Byte)argb.Components[3]
                    };
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return ImGearRGBQuad.Empty;
                }
            }
            set
            {
                try
                {
                    // The setter always sends the components in the order red, green, blue,
                    // reserved, with Kind set to Priority.Normal.
                    NativeColor argb = new NativeColor()
                    {
                        Kind = Priority.Normal,
                        Components = new Int32[]
                        {
                            value.Red,
                            value.Green,
                            value.Blue,
                            value.Reserved
                        }
                    };
                    
                    CPDFAcroformField_SetTextColor(this.NativeHandle, argb);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Gets or sets the default style string for the form field.
        /// <para/>
        /// The string must be a graphic state operator containing only the text state operators Font and Tf, and text showing operators Tj and TJ.
        /// </summary>
        /// <example><code>
        /// String sDefaultStyle = "/F0 13 Tf\r\n0 g"; // page content operator for current repertoire to 13-size font, and change non-stroking color to black
        /// </code></example>
        public unsafe string DefaultStyle
        {
            get
            {
                try
                {
                    // Same two-call protocol as the name getters. A zero length means no default
                    // style string is stored.
                    int nSize = CPDFAcroformField_GetDefaultStyle(this.NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    if (nSize == 0)
                        return String.Empty;

                    StringBuilder buffer = new StringBuilder(nSize);
                    Marshaler.PadBuilder(nSize, ref buffer);
                    IntPtr pTextInt = Marshaler.MarshalManagedToNative(buffer);

                    CPDFAcroformField_GetDefaultStyle(this.NativeHandle, pTextInt, buffer.Capacity + 1);
                    CheckNativeError(false);

                    return Marshaler.ReadStringAndRelease(pTextInt);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    // The string is passed as given; its form is checked only on the native side.
                    CPDFAcroformField_SetDefaultStyle(this.NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }
        #endregion
    }
}
