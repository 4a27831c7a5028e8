/*
 * Wraps a native file handle. Through it a file can be opened from file-system and path handles,
 * queried for its file system, path and end of file, positioned, and read into or written from VDB
 * streams. Native calls are followed by ER(false), and exceptions are passed to DR. When DR
 * returns, each method hands back its default result of null or 0.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class MOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_Create", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr CreateFile(IntPtr fileSys, IntPtr pathName, SQC mode);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_Delete", CallingConvention=CallingConvention.Cdecl)]
        private static extern void DeleteFile(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_GetFileSys", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetFileSys(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_GetPathName", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetPathName(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_GetEOF", CallingConvention=CallingConvention.Cdecl)]
        private static extern int GetEOF(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_SetPos", CallingConvention=CallingConvention.Cdecl)]
        private static extern void SetPos(IntPtr handle, int position);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_Read", CallingConvention=CallingConvention.Cdecl)]
        private static extern int ReadFile(IntPtr handle, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int count);
        [DllImport("igPDFnu.dll", EntryPoint="CASFile_Write", CallingConvention=CallingConvention.Cdecl)]
        private static extern int WriteFile(IntPtr handle, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int count);
        /// <summary>
        /// Adopts an existing handle without creating a file.
        /// </summary>
        public MOC(IntPtr handle)
        {
            this.S = handle;
        }

        /// <summary>
        /// Uses the S handles of the file-system and path wrappers. A null argument throws before
        /// the native call, and that exception goes to DR.
        /// </summary>
        public MOC(NOC fileSys, OOC pathName, SQC mode)
        {
            try
            {
                this.S = CreateFile(fileSys.S, pathName.S, mode);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        internal override void IC()
        {
            try
            {
                DeleteFile(this.S);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Returns null when the native call yields a zero handle, and otherwise a new NOC around
        /// that handle. DD below follows the same pattern for the path handle.
        /// </summary>
        internal NOC BD()
        {
            NOC noc = null;
            try
            {
                IntPtr handle = GetFileSys(this.S);
                this.ER(false);
                if (handle != IntPtr.Zero)
                {
                    noc = new NOC(handle);
                }
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return noc;
        }

        internal OOC DD()
        {
            OOC ooc = null;
            try
            {
                IntPtr handle = GetPathName(this.S);
                this.ER(false);
                if (handle != IntPtr.Zero)
                {
                    ooc = new OOC(handle);
                }
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return ooc;
        }

        public int FD()
        {
            int num = 0;
            try
            {
                num = GetEOF(this.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return num;
        }

        public void HD(int position)
        {
            try
            {
                SetPos(this.S, position);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Reads up to count bytes in chunks of at most 32768 bytes and passes each chunk to
        /// stream.IB, then calls stream.OB(0, 0). Example: a count of 70000 reads 32768, then
        /// 32768, then 4464 bytes. A short read only lowers count by the number of bytes that
        /// arrived, so the loop keeps going.
        /// </summary>
        public void JD(int count, VDB stream)
        {
            int num = 0x8000;
            byte[] destinationArray = new byte[num];
            while (count > 0)
            {
                if (count < num)
                {
                    num = count;
                }
                int length = 0;
                try
                {
                    length = ReadFile(this.S, destinationArray, num);
                    this.ER(false);
                }
                catch (Exception exception)
                {
                    this.DR(exception);
                }
                // If a read fails and DR does not throw, length stays 0. The loop then stops, since
                // no further progress can be made.
                if (length <= 0)
                {
                    break;
                }
                stream.IB(destinationArray, 0, length);
                count -= length;
            }
            stream.OB(0L, (RDB) 0);
        }

        /// <summary>
        /// Writes to the file in chunks of at most 65536 bytes and returns the total the native
        /// call reports as written. The amount to write is GB after OB(0, RDB 2) minus GB on entry.
        /// Before each MB read, OB is called with the entry value plus the bytes written so far,
        /// and the finally block calls OB with the entry value again.
        /// </summary>
        public int LD(VDB stream)
        {
            long num = 0L;
            int num2 = 0;
            int num3 = 0;
            try
            {
                num = stream.GB;
                stream.OB(0L, (RDB) 2);
                num2 = (int) (stream.GB - num);
                int num4 = 0x10000;
                byte[] buffer = new byte[num4];
                while (num2 > 0)
                {
                    if (num2 < num4)
                    {
                        num4 = num2;
                    }
                    stream.OB(num + num3, (RDB) 0);
                    stream.MB(buffer, 0, num4);
                    try
                    {
                        int written = WriteFile(this.S, buffer, num4);
                        num3 += written;
                        this.ER(false);
                        // A write that reports 0 or less ends the loop instead of repeating the
                        // same chunk.
                        num2 = (written > 0) ? (num2 - written) : 0;
                    }
                    catch (Exception exception)
                    {
                        this.DR(exception);
                        // After a failed write the loop stops, and num3 keeps the count already
                        // written.
                        num2 = 0;
                    }
                }
            }
            finally
            {
                long num5 = stream.OB(num, (RDB) 0);
            }
            return num3;
        }

        /// <summary>
        /// Writes the whole array in one native call and returns the count it reports, or 0 if an
        /// exception reached DR. A null array throws on data.Length, and that exception goes to DR.
        /// </summary>
        public int LD(byte[] data)
        {
            int num = 0;
            try
            {
                num = WriteFile(this.S, data, data.Length);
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
