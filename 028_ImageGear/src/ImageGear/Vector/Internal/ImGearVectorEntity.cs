/*
 * Maps native vector-entity handles to typed managed wrappers and converts between strings and
 * zero-terminated 8-bit byte arrays. Also defines SliceBuffer, the block of unmanaged per-pixel
 * arrays that the isosurface code passes by ref to native detection. SliceBuffer memory is
 * allocated in its constructor and must be released once through destroy.
 */
namespace ImageGear.Vector.Internal
{
    using System;
    using System.Runtime.InteropServices;

    using ImageGear.Vector;


    internal class VectorEntityFactory
    {

        public VectorEntityFactory()
        {
        }

        /// <summary>
        /// Asks the native side for the handle's entity type and wraps the same handle in the
        /// matching class. A zero handle, or any type without a case here including UNKNOWN,
        /// returns null; the status from getType is not checked, so a failed query leaves UNKNOWN
        /// and also yields null.
        /// </summary>
        public static ImGearVectorEntity VectorEntity_createByEntityHandle(IntPtr jarg1)
        {
            IntPtr arg1 = jarg1;

            if (arg1 == IntPtr.Zero)
                return null;

            ImGearVectEntities argEntityType = ImGearVectEntities.UNKNOWN;
            int result = NativeMethods.ImGearCoreVectorEntity_getType(arg1, ref argEntityType);

            switch (argEntityType)
            {
                case ImGearVectEntities.EASYLINE:
                    return new ImGearVectorEntityEasyline(arg1);
                case ImGearVectEntities.BLOCK:
                    return new ImGearVectorEntityBlock(arg1);
                case ImGearVectEntities.ARC:
                    return new ImGearVectorEntityArc(arg1);
                case ImGearVectEntities.BEZIER_CURVE:
                    return new ImGearVectorEntityBeziercurve(arg1);
                case ImGearVectEntities.BEZIER_SURFACE:
                    return new ImGearVectorEntityBeziersurface(arg1);
                case ImGearVectEntities.CONNECTION:
                    return new ImGearVectorEntityConnection(arg1);
                case ImGearVectEntities.EASY_SURFACE:
                    return new ImGearVectorEntityEasysurface(arg1);
                case ImGearVectEntities.ELLIPSE:
                    return new ImGearVectorEntityEllipse(arg1);
                case ImGearVectEntities.FIGURE:
                    return new ImGearVectorEntityFigure(arg1);
                case ImGearVectEntities.NURBS_CURVE:
                    return new ImGearVectorEntityNURBScurve(arg1);
                case ImGearVectEntities.NURBS_SURFACE:
                    return new ImGearVectorEntityNURBSsurface(arg1);
                case ImGearVectEntities.POLYLINE:
                    return new ImGearVectorEntityPolyline(arg1);
                case ImGearVectEntities.POLYLINEEX:
                    return new ImGearVectorEntityPolylineEx(arg1);
                case ImGearVectEntities.RASTER:
                    return new ImGearVectorEntityRaster(arg1);
                case ImGearVectEntities.TEXT:
                    return new ImGearVectorEntityText(arg1);
                case ImGearVectEntities.VIEWPORT:
                    return new ImGearVectorEntityViewport(arg1);
                case ImGearVectEntities.GEOMETRY:
                    return new ImGearVectorEntityGeometry(arg1);
                case ImGearVectEntities.INSERTION:
                    return new ImGearVectorEntityInsertion(arg1);
                case ImGearVectEntities.SOLID:
                    return new ImGearVectorEntitySolid(arg1);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads up to the first zero byte and widens each byte to one char. Example: bytes 65, 66,
        /// 0, 67 give "AB"; an array with no zero is converted whole.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            int index = 0;
            for (index = 0; index < ba.Length; index++)
                if (ba[index] == 0x0)
                    break;

            char[] chars = new char[index];

            for (int i = 0; i < index; i++)
                chars[i] = (char)ba[i];

            return new string(chars);
        }

        /// <summary>
        /// Keeps a terminating zero only if the string already holds one: "AB" gives two bytes,
        /// while "AB" followed by a NUL char and "C" gives three, the last being 0. Each char is
        /// cast to its low byte, so chars above 255 lose their high byte.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            char[] chars = str.ToCharArray(0, str.Length);
            int index = 0;
            for (index = 0; index < chars.Length; index++)
                if (chars[index] == 0x0)
                {
                    index++;
                    break;
                }

            byte[] bytes = new byte[index];
            for (int i = 0; i < index; i++)
                bytes[i] = (byte)chars[i];

            return bytes;

        }
    }


    /// <summary>
    /// Passed by ref to native code, so the field order is the layout the native side reads. Copies
    /// share the same pointers; getIsosurface swaps copies around and frees each allocation only
    /// once.
    /// </summary>
    internal struct SliceBuffer
    {
        public IntPtr Width;
        public IntPtr Height;
        public IntPtr m_Z;
        public IntPtr m_IX;
        public IntPtr m_IY;
        public IntPtr m_VX;
        public IntPtr m_VY;

        public SliceBuffer(int width, int height)
        {
            this.Width = (IntPtr)width;
            this.Height = (IntPtr)height;
            // Three float arrays, one double array and one sized with Marshal.SizeOf(bool), which
            // is 4 bytes. Example: 256 × 256 gives 262144 bytes for each float array and 524288
            // for the double array.
            m_Z = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(float)) * width * height);
            m_IX = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(float)) * width * height);
            m_IY = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(float)) * width * height);
            m_VX = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(double)) * width * height);
            m_VY = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(bool)) * width * height);
        }

        /// <summary>
        /// Frees all five arrays; calling it on two copies of one buffer would free the same memory
        /// twice.
        /// </summary>
        public void destroy()
        {
            Marshal.FreeCoTaskMem(m_Z);
            Marshal.FreeCoTaskMem(m_IX);
            Marshal.FreeCoTaskMem(m_IY);
            Marshal.FreeCoTaskMem(m_VX);
            Marshal.FreeCoTaskMem(m_VY);
        }
    }
}
