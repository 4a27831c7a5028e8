/*
 * Keeps the managed list of widget annotations for one form field in step with that field's native
 * widget list, building WidgetAnnotation wrappers from native handles on demand. The base
 * NativeObjectArray drives the count, lookup, attach and detach members implemented here. Each of
 * those checks the parent field's native error state right after its native call. Every change
 * notification goes through Refresh, which for check box and radio group parents also refreshes
 * the parent's option store.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.Forms.Internal;

namespace App.Pdf
{
    internal class WidgetAnnotationList : NativeObjectArray<WidgetAnnotation, Field>
    {
        public WidgetAnnotationList(Field field) : base(field)
        {
        }

        /// <summary>
        /// MarkChanged passes true here. The base is always marked changed first, and the option
        /// store is refreshed only for check box and radio group parents.
        /// </summary>
        internal void Refresh(bool removeOnly)
        {
            // Any changes on widget annotations
            // affect appearance streams for check box and 
            // radio groups.
            // These fields do evrolia of its widgets

            base.MarkChanged();

            if(removeOnly)
                if(m_parent is CheckBox || m_parent is RadioGroup)
                    ((ChoiceField)m_parent).OptionStore.Refresh(false);
        }

        internal override void MarkChanged()
        {
            Refresh(true);
        }

        /// <summary>
        /// Returns true only when the item was present, the base removal succeeded and the item is
        /// no longer found afterwards, so a removal that leaves another entry of the same item
        /// reports false.
        /// </summary>
        public override bool Remove(WidgetAnnotation item)
        {
            if(!Contains(item))
                return false;

            return(base.Remove(item) && !Contains(item));
        }

        internal override WidgetAnnotation CreateItem(IntPtr nPtr)
        {
            // The annotation's own page index selects the page from the parent document, so the
            // wrapper is tied to the page the native widget sits on.
            int nativePageIdx = ImGearPDFAnnotation.CPDFAnnotation_GetPageIndex(nPtr);
            m_parent.CheckNativeError(false);
            return WidgetAnnotation.CreateWidget(m_parent.Type, nPtr, (ImGearPDFPage)m_parent.Document.Pages[nativePageIdx]);
        }

        internal override WidgetAnnotation CreateItem(IntPtr nPtr, Field field)
        {
            int nativePageIdx = ImGearPDFAnnotation.CPDFAnnotation_GetPageIndex(nPtr);
            m_parent.CheckNativeError(false);
            return WidgetAnnotation.CreateWidget(m_parent.Type, nPtr, (ImGearPDFPage)m_parent.Document.Pages[nativePageIdx]);
        }

        internal override int GetNativeCount()
        {
            var result = Field.CPDFAcroformField_GetWidgetCount(m_parent.NativeHandle);
            m_parent.CheckNativeError(false);
            return result;
        }

        internal override IntPtr GetHandleAt(int index)
        {
            var result = Field.CPDFAcroformField_GetWidget(m_parent.NativeHandle, index);
            m_parent.CheckNativeError(false);
            return result;
        }

        internal override void AddNative(IntPtr pWidget)
        {
            Field.CPDFAcroformField_AttachWidget(m_parent.NativeHandle, pWidget);
            m_parent.CheckNativeError(false);
        }

        internal override void RemoveNative(IntPtr pWidget)
        {
            Field.CPDFAcroformField_DetachWidget(m_parent.NativeHandle, pWidget);
            m_parent.CheckNativeError(false);
        }

        internal override void RemoveNativeAt(int index)
        {
            // The handle is fetched and error-checked first, then detached by handle through
            // RemoveNative.
            IntPtr pElement = Field.CPDFAcroformField_GetWidget(m_parent.NativeHandle, index);
            m_parent.CheckNativeError(false);
            RemoveNative(pElement);
        }

        internal override int IndexOfHandle(IntPtr nPtr)
        {
            int index = Field.CPDFAcroformField_IndexOfWidget(m_parent.NativeHandle, nPtr);
            m_parent.CheckNativeError(false);
            return index;
        }        
    }
}
