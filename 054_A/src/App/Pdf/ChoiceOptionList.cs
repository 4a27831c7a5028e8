namespace App.Pdf
{
    /// <summary>
    /// ChoiceField subrecords cached array
    /// </summary>
    class ChoiceOptionList : ImageGear.Formats.PDF.Forms.Internal.NativeObjectArray<ImageGear.Formats.PDF.Forms.ChoiceOption, ImageGear.Formats.PDF.Forms.ChoiceField>
    {
        public ChoiceOptionList(ImageGear.Formats.PDF.Forms.ChoiceField parent) : base(parent)
        {
        }

        /// <summary>
        /// Marks the cache as stale. With bUI set, it also refreshes the parent's widgets for check
        /// boxes and radio groups, whose look depends on their options.
        /// </summary>
        internal void Refresh(bool bUI)
        {
            base.MarkChanged();
            if (bUI)
            {
                if (m_parent is ImageGear.Formats.PDF.Forms.CheckBox || m_parent is ImageGear.Formats.PDF.Forms.RadioGroup)
                {
                    // checkbox and radio button do not have separate options (external and down appearance)
                    // when options are modified, the widget of parent (with first option) has also to be forced to update.
                    m_parent.WidgetStore.Refresh(false);
                }
            }
        }

        /// <summary>
        /// We only update cache, because the count of options influent the size of the widget too.
        /// </summary>
        internal override void MarkChanged()
        {
            // Any change to the option list also triggers the widget refresh for button-type
            // parents.
            Refresh(true);
        }
        #region Access methods

        /// <summary>
        /// Options cannot be added through the list. Check boxes use CheckBox.AddOption instead.
        /// </summary>
        public override void Add(ImageGear.Formats.PDF.Forms.ChoiceOption option)
        {
            // The Pro version API forbids to duplicate parents of child items.
            // Because the choice option has unfortunately no fully relative implementation for this operation,
            // we disable the Add/Insert methods.
            throw new System.NotSupportedException();
        }
        #endregion

        #region Delegates to marshal back to unmanaged
        #region User defined in array method overriding

        public override bool Remove(ImageGear.Formats.PDF.Forms.ChoiceOption option)
        {
            // Returns false without a native call when the option is not in this field.
            if (IndexOf(option) >= 0)
            {
                RemoveAt(IndexOf(option));
                return true;
            }
            return false;
        }
        #endregion

        internal override ImageGear.Formats.PDF.Forms.ChoiceOption CreateItem(System.IntPtr nativePtr)
        {
            return new ImageGear.Formats.PDF.Forms.ChoiceOption(nativePtr);
        }

        internal override ImageGear.Formats.PDF.Forms.ChoiceOption CreateItem(System.IntPtr nativePtr, ImageGear.Formats.PDF.Forms.Field parent)
        {
            return new ImageGear.Formats.PDF.Forms.ChoiceOption(nativePtr, parent);
        }

        internal override int GetNativeCount()
        {
            // The native option count is the source of truth for the cached list size.
            int result = ImageGear.Formats.PDF.Forms.ChoiceField.CPDFBaseGetErrorLevel(m_parent.NativeHandle);
            m_parent.CheckNativeError(false);
            return result;
        }

        internal override System.IntPtr GetHandleAt(int index)
        {
            System.IntPtr result = ImageGear.Formats.PDF.Forms.ChoiceField.CPDFAcroformChoiceField_GetChoiceOption(m_parent.NativeHandle, index);
            m_parent.CheckNativeError(false);
            return result;
        }

        /// <summary>
        /// Only index-based removal is supported natively. Removal by handle goes through
        /// IndexOfHandle and RemoveNativeAt instead.
        /// </summary>
        internal override void RemoveNative(System.IntPtr child)
        {
            throw new System.NotSupportedException();
        }

        internal override void AddNative(System.IntPtr child)
        {
            throw new System.NotSupportedException();
        }

        internal override void RemoveNativeAt(int index)
        {
            ImageGear.Formats.PDF.Forms.ChoiceField.CPDFAcroformChoiceField_RemoveChoiceOption(m_parent.NativeHandle, index);
            m_parent.CheckNativeError(false);
        }

        internal override int IndexOfHandle(System.IntPtr child)
        {
            int result = ImageGear.Formats.PDF.Forms.ChoiceField.CPDFAcroformField_AttachWidget(m_parent.NativeHandle, child);
            m_parent.CheckNativeError(false);
            return result;
        }
        #endregion
    }
}
