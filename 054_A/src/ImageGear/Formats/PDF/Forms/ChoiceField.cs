/*
 * Wraps a native choice field handle and exposes its options, current selection and default
 * selection. Each native call is followed by CheckNativeError, and exceptions are passed to
 * ThrowNativeError. Options are held in a ChoiceOptionList built in the constructor with this
 * field as its parent. Several P/Invoke declarations use EntryPoint to bind a C# name to a native
 * function with a different name, and their behaviour follows the entry point. Setters clear the
 * native selection before applying new indices, so the value passed replaces the old selection
 * instead of adding to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using App.Pdf;
using Core;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Abstract base class for fields offering a list of choice options.
    /// </summary>
    public abstract class ChoiceField : Field
    {
        /// <summary>
        /// Created once in the constructor and never replaced. Options and the removal methods
        /// below all go through this one instance.
        /// </summary>
        internal readonly ChoiceOptionList OptionStore;

        #region P/Invokes
        /// <summary>
        /// Bound to the native option-count function. ChoiceOptionList.GetNativeCount calls it to
        /// size the option cache.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFAcroformChoiceField_GetChoiceOptionCount")]
        internal static extern int CPDFBaseGetErrorLevel(IntPtr field);

        [DllImport("igpdfnu")]
        internal static extern IntPtr CPDFAcroformChoiceField_GetChoiceOption(IntPtr field, int index);

        /// <summary>
        /// Bound to the native selected-index count. It pairs with the entry below, which reads one
        /// selected index by position.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFAcroformChoiceField_GetSelectedIndicesCount")]
        internal static extern int CPDFBaseClearError(IntPtr field);

        [DllImport("igpdfnu", EntryPoint = "CPDFAcroformChoiceField_GetSelectedIndices")]
        internal static extern int CPDFAcroformField_GetWidget(IntPtr field, int index);

        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformChoiceField_GetDefaultSelectionCount(IntPtr field);

        [DllImport("igpdfnu")]
        internal static extern int CPDFAcroformChoiceField_GetDefaultSelectionIndices(IntPtr field, int index);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformChoiceField_AddOptionToDefaultSelection(IntPtr field, int index);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformChoiceField_ClearDefaultSelection(IntPtr field);

        /// <summary>
        /// Bound to the native ClearSelection function, so calling it empties the current
        /// selection.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFAcroformChoiceField_ClearSelection")]
        internal static extern void CPDFAcroformField_GetWidgetCount(IntPtr field);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformChoiceField_SelectOption(IntPtr field, int index, bool select);

        [DllImport("igpdfnu")]
        internal static extern IntPtr CPDFAcroformTextChoiceField_AddChoiceOption(IntPtr field,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string exportValue,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string displayValue);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformChoiceField_RemoveAllChoiceOptions(IntPtr field);

        [DllImport("igpdfnu")]
        internal static extern void CPDFAcroformChoiceField_RemoveChoiceOption(IntPtr field, int index);

        /// <summary>
        /// Bound to the native IndexOfOption function. ChoiceOptionList.IndexOfHandle calls it to
        /// find an option's position from its handle.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFAcroformChoiceField_IndexOfOption")]
        internal static extern int CPDFAcroformField_AttachWidget(IntPtr field, IntPtr option);
        #endregion

        internal ChoiceField(IntPtr nativeHandle, ImGearPDFDocument document)
            : base(nativeHandle, document)
        {
            OptionStore = new ChoiceOptionList(this);
        }

        #region Properties

        /// <summary>
        /// Gets the list of choice options of this field.
        /// </summary>
        public IList<ChoiceOption> Options
        {
            // Returns the cache itself, not a copy. Through it, Add throws NotSupportedException,
            // while Remove and RemoveAt delete native options.
            get { return OptionStore; }
        }

        /// <summary>
        /// Index of the first selected option, or -1 when nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                try
                {
                    // Reads only the first selected index. For selected indices {3, 7}, the getter
                    // returns 3.
                    int count = CPDFBaseClearError(this.NativeHandle);
                    CheckNativeError(false);
                    if (count > 0)
                    {
                        int index = CPDFAcroformField_GetWidget(this.NativeHandle, 0);
                        CheckNativeError(false);
                        return index;
                    }
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
                // Reached when nothing is selected, or when ThrowNativeError returns without
                // throwing.
                return -1;
            }
            set
            {
                try
                {
                    // Clears the selection first, so assigning 4 leaves option 4 as the only
                    // selected option.
                    CPDFAcroformField_GetWidgetCount(this.NativeHandle);
                    CheckNativeError(false);
                    CPDFAcroformChoiceField_SelectOption(this.NativeHandle, value, true);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Indices of all selected options.
        /// </summary>
        public int[] SelectedIndices
        {
            get
            {
                List<int> result = new List<int>();
                try
                {
                    // Reads each selected index by position. For a count of 2, the loop makes two
                    // native calls, for positions 0 and 1.
                    int count = CPDFBaseClearError(this.NativeHandle);
                    CheckNativeError(false);
                    for (int i = 0; i < count; i++)
                    {
                        int index = CPDFAcroformField_GetWidget(this.NativeHandle, i);
                        CheckNativeError(false);
                        result.Add(index);
                    }
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
                return result.ToArray();
            }
            set
            {
                try
                {
                    // The selection is cleared before value is read. An empty array therefore
                    // leaves nothing selected, and a null array fails only after the old selection
                    // has already been cleared.
                    CPDFAcroformField_GetWidgetCount(this.NativeHandle);
                    CheckNativeError(false);
                    // A native error partway through the loop leaves the earlier indices selected,
                    // because earlier selections are not rolled back.
                    for (int i = 0; i < value.Length; i++)
                    {
                        CPDFAcroformChoiceField_SelectOption(this.NativeHandle, value[i], true);
                        CheckNativeError(false);
                    }
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }

        /// <summary>
        /// Index of the first option of the default selection, or -1 when there is none.
        /// </summary>
        public int DefaultIndex
        {
            get
            {
                try
                {
                    // Reads only the first default index. For a default selection of {2, 5}, the
                    // getter returns 2.
                    int count = CPDFAcroformChoiceField_GetDefaultSelectionCount(this.NativeHandle);
                    CheckNativeError(false);
                    if (count > 0)
                    {
                        int index = CPDFAcroformChoiceField_GetDefaultSelectionIndices(this.NativeHandle, 0);
                        CheckNativeError(false);
                        return index;
                    }
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
                return -1;
            }
            set
            {
                try
                {
                    // Clearing first keeps exactly one default index, so repeated sets replace the
                    // default rather than adding to it.
                    CPDFAcroformChoiceField_ClearDefaultSelection(this.NativeHandle);
                    CheckNativeError(false);
                    CPDFAcroformChoiceField_AddOptionToDefaultSelection(this.NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception exception)
                {
                    ThrowNativeError(exception);
                }
            }
        }
        #endregion

        #region Methods on choice options
        /// <summary>
        /// Removes the choice option at the given index.
        /// </summary>
        /// <param name="index">Index of the option to remove.</param>
        public void RemoveOption(int index)
        {
            // ChoiceOptionList implements RemoveNativeAt with the native RemoveChoiceOption call
            // by index.
            OptionStore.RemoveAt(index);
        }

        /// <summary>
        /// Removes all choice options.
        /// </summary>
        public void RemoveOptions()
        {
            // Runs through the same option cache as Options, so option removal follows the
            // ChoiceOptionList overrides.
            OptionStore.Clear();
        }
        #endregion
    }
}
