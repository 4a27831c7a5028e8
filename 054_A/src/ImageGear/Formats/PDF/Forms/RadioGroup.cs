using System;
using System.Linq;
using System.Runtime.InteropServices;

using App.Pdf;
using ImageGear.Core;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
	/// Represents a collection of mutually exclusive radio buttons.
	/// </summary>
    public sealed class RadioGroup : ChoiceField
    {
        /// <summary>
		/// Indicates whether there should be no "Off" position for the radio buttons.
		/// This corresponds to bit 15 of the field flags. When set, exactly one radio button must be selected at all times.
		/// </summary>
        public bool NoToggleToOff
        {
            get
            {
                // The flag constant is named by its mask value: 16384 is 1 << 14, which is bit 15
                // when bits are counted from 1 as in the PDF field flags.
                return HasFlag(Attributes.Attribute16384);
            }
            set
            {
                SetFlag(Attributes.Attribute16384, value);
            }
        }

        /// <summary>
		/// Indicates whether radio buttons with the same value are supposed to change their state in unison.
		/// This corresponds to bit 26 of the field flags.
		/// </summary>
		public bool RadiosInUnison
        {
            get
            {
                // 33554432 is 1 << 25, bit 26 counted from 1; TextField reads the same mask as
                // RichText, since the meaning of the bit depends on the field type.
                return HasFlag(Attributes.Attribute33554432);
            }
            set
            {
                SetFlag(Attributes.Attribute33554432, value);
            }
        }

        /// <summary>
		/// Returns or sets the value of the radio group.
		/// </summary>
        public string Value
        {
            get
            {
                // An empty Values array yields String.Empty rather than throwing, so a group with
                // nothing selected reads as an empty value.
                if(Values.Count() <= 0)
                    return String.Empty;
                return Values[0];
            }
            set
            {
                // Setting wraps the single value in a one-element array; the whole selection is
                // replaced, not appended to.
                Values = new string[] {value};
            }
        }

        /// <summary>
		/// Returns or sets the default value of the radio group.
		/// </summary>
        public string DefaultValue
        {
            get
            {
                // Same empty-array rule as Value: no default reads as String.Empty.
                if(DefaultValues.Count() <= 0)
                    return String.Empty;
                return DefaultValues[0];
            }
            set
            {
                DefaultValues = new string[] {value};
            }
        }

        [DllImport("igpdfnu")]
        static extern IntPtr CPDFAcroformButtonChoiceField_AddChoiceOption(IntPtr p_this,
                                                            IntPtr widget,
                                                            [MarshalAs(UnmanagedType.CustomMarshaler,
                                                            MarshalCookie = "cleanup=none", MarshalType = "Core.StringMarshaler")]
                                                            string exportValue);

        internal RadioGroup(IntPtr pNativeObject, ImGearPDFDocument documentToAccessFrom) :
            base(pNativeObject, documentToAccessFrom)
        {}
        /// <summary>
		/// Adds an option into the radio group.
		/// </summary>
		/// <param name="widget">Points to the radio button widget annotation representing the option being added.</param>
		/// <param name="exportValue">Must not be null string, contains an optional name of the current option value.</param>
		/// <returns>A reference to the added option on success.</returns>
		/// <remarks>
        /// <para>
		/// The method does not affect the widget annotation appearance in any way.
        /// </para>
        /// <para>
		/// You are strongly encouraged to keep the association between the export value and option widget in valid state, 
		/// which is done automatically if you set a non-null export value when adding an option.
        /// </para>
        /// Note: the function DOES call UpdateAppearanceStreams() for the widget.
        /// </remarks>
        public ChoiceOption AddOption(RadioButtonWidgetAnnotation widget, string exportValue)
        {
            ChoiceOption option = null;
            try
            {
                // The native call links the widget to the group and returns the new option handle;
                // a null widget throws here when NativeHandle is read, before any native work.
                IntPtr pOption = CPDFAcroformButtonChoiceField_AddChoiceOption(NativeHandle,
                    widget.NativeHandle, exportValue);
                // Any native failure is raised before the handle is cached, so a failed add never
                // reaches OptionStore.
                CheckNativeError(false);

				// Passing this lets the cached option record its owning RadioGroup, which its
				// accessors use to check that the group is still in the form.
				option = OptionStore.CacheItem(pOption, this);
            }
            catch (Exception ex)
            {
                // The failure is rethrown through ThrowNativeError; null is returned only if that
                // call does not throw.
                ThrowNativeError(ex);
            }

            return option;
        }

        /// <summary>
        /// Adds an option into the radio group.
        /// </summary>
        /// <param name="page">ImGearPDFPage object in which a rectangle is located.</param>
        /// <param name="rect">ImGearPDFFixedRect object which represents a location.</param>
        /// <param name="exportValue">Must not be null string, contains an optional name of the current option value.</param>
        /// <returns>A reference to the added option on success.</returns>
        /// <remarks>
        /// <para>
        /// The method does not affect the widget annotation appearance in any way.
        /// </para>
        /// <para>
        /// You are strongly encouraged to keep the association between the export value and option widget in valid state, 
        /// which is done automatically if you set a non-null export value when adding an option.
        /// </para>
        /// Note: the function DOES call UpdateAppearanceStreams() for the widget.
        /// </remarks>
        public ChoiceOption AddOption(ImGearPDFPage page, ImGearPDFFixedRect rect, string exportValue)
        {
            // A new widget is built on the given page and rectangle, then the widget overload does
            // the linking and caching.
            var widget = new RadioButtonWidgetAnnotation(page, rect);
            return AddOption(widget, exportValue);
        }
    }
}
