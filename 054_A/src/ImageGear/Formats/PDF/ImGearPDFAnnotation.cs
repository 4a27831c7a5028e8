using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// A PDF annotation: the managed side of a native annotation handle, with its subtype, rectangle, flags,
    /// dictionary and page.
    /// </summary>
    public class ImGearPDFAnnotation : ImGearPDFObject
    {
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_GetPageIndex")]
        internal static extern int CPDFAnnotation_GetPageIndex(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_SetPageIndex")]
        private static extern void CPDFAnnotation_SetPageIndex(IntPtr annot, int pageIndex);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_GetSubtype")]
        private static extern IntPtr CPDFAnnotation_GetSubtype(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_GetRect")]
        private static extern void CPDFAnnotation_GetRect(IntPtr annot, [In, Out] ImGearPDFFixedRect rect);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_SetRect")]
        private static extern void CPDFAnnotation_SetRect(IntPtr annot, [In] ImGearPDFFixedRect rect);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_GetFlags")]
        private static extern int CPDFAnnotation_GetFlags(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_SetFlags")]
        private static extern void CPDFAnnotation_SetFlags(IntPtr annot, int flags);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_GetDictionary")]
        private static extern IntPtr CPDFAnnotation_GetDictionary(IntPtr annot);
        [DllImport("igpdfnu", EntryPoint = "CPDFAnnotation_Dispose")]
        private static extern void CPDFAnnotation_Dispose(IntPtr annot);

        internal ImGearPDFAnnotation()
        {
        }

        internal ImGearPDFAnnotation(IntPtr handle)
        {
            NativeHandle = handle;
        }

        internal override void ReleaseNative()
        {
            ReleaseHandle();
        }

        /// <summary>Frees the native annotation; widgets free theirs through their own entry point.</summary>
        internal virtual void ReleaseHandle()
        {
            CPDFAnnotation_Dispose(NativeHandle);
        }

        /// <summary>The annotation's subtype (Square, Line, Widget, ...).</summary>
        public ImGearPDFAtom Type
        {
            get
            {
                IntPtr atom = IntPtr.Zero;
                try
                {
                    atom = CPDFAnnotation_GetSubtype(NativeHandle);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
                return new ImGearPDFAtom(atom);
            }
        }

        /// <summary>The annotation's rectangle on its page.</summary>
        public ImGearPDFFixedRect Rect
        {
            get
            {
                ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
                try
                {
                    CPDFAnnotation_GetRect(NativeHandle, rect);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
                return rect;
            }
            set
            {
                try
                {
                    CPDFAnnotation_SetRect(NativeHandle, value);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
            }
        }

        /// <summary>The annotation flags (/F).</summary>
        internal global::Core.Markers AnnotationFlags
        {
            get
            {
                int flags = 0;
                try
                {
                    flags = CPDFAnnotation_GetFlags(NativeHandle);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
                return (global::Core.Markers)flags;
            }
            set
            {
                try
                {
                    CPDFAnnotation_SetFlags(NativeHandle, (int)value);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
            }
        }

        internal global::Core.Markers GetMarkers()
        {
            return AnnotationFlags;
        }

        internal void SetMarkers(global::Core.Markers flags)
        {
            AnnotationFlags = flags;
        }

        /// <summary>Adds the given flags to those the annotation has.</summary>
        internal void A(global::Core.Markers flags)
        {
            AnnotationFlags = AnnotationFlags | flags;
        }

        /// <summary>The annotation's Cos dictionary.</summary>
        public ImGearPDFBasObj GetDictionary()
        {
            IntPtr dict = IntPtr.Zero;
            try
            {
                dict = CPDFAnnotation_GetDictionary(NativeHandle);
                CheckNativeError();
            }
            catch (Exception e) { ThrowNativeError(e); }
            return ImGearPDFBasObj.FromHandle(dict);
        }

        /// <summary>The zero-based index of the page the annotation is on.</summary>
        public virtual int PageNumber
        {
            get
            {
                int index = 0;
                try
                {
                    index = CPDFAnnotation_GetPageIndex(NativeHandle);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
                return index;
            }
            set
            {
                try
                {
                    CPDFAnnotation_SetPageIndex(NativeHandle, value);
                    CheckNativeError();
                }
                catch (Exception e) { ThrowNativeError(e); }
            }
        }
    }
}
