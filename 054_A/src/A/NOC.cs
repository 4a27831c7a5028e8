/*
 * Wraps a native file-system handle, either created fresh or adopted from an existing handle. It
 * provides temporary path names, path release and file removal, and passes paths in and out as OOC
 * wrappers.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class NOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CASFileSys_Create", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr CreateFileSys();
        [DllImport("igPDFnu.dll", EntryPoint="CASFileSys_Delete", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr DeleteFileSys(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASFileSys_GetTempPathName", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetTempPathName(IntPtr handle, IntPtr pathName);
        [DllImport("igPDFnu.dll", EntryPoint="CASFileSys_ReleasePath", CallingConvention=CallingConvention.Cdecl)]
        private static extern void ReleasePath(IntPtr handle, IntPtr pathName);
        [DllImport("igPDFnu.dll", EntryPoint="CASFileSys_RemoveFile", CallingConvention=CallingConvention.Cdecl)]
        private static extern int RemoveFile(IntPtr handle, IntPtr pathName);
        /// <summary>
        /// The native call here has no try, so any exception from it or from ER reaches the caller.
        /// </summary>
        public NOC()
        {
            this.S = CreateFileSys();
            this.ER(false);
        }

        internal NOC(IntPtr handle)
        {
            this.S = handle;
        }

        internal override void IC()
        {
            try
            {
                DeleteFileSys(this.S);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// A null pathName is passed as a zero handle. The result is always wrapped in a new OOC,
        /// even when the native call failed and left it zero.
        /// </summary>
        public OOC PD(OOC pathName)
        {
            IntPtr result = IntPtr.Zero;
            IntPtr pathHandle = IntPtr.Zero;
            if (pathName != null)
            {
                pathHandle = pathName.S;
            }
            try
            {
                result = GetTempPathName(this.S, pathHandle);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return new OOC(result);
        }

        public void RD(OOC pathName)
        {
            try
            {
                ReleasePath(this.S, pathName.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Returns the native result, or 0 when an exception was passed to DR.
        /// </summary>
        public int TD(OOC pathName)
        {
            int num = 0;
            try
            {
                num = RemoveFile(this.S, pathName.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return num;
        }
    }
}
