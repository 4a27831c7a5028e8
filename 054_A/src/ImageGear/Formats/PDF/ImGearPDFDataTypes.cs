using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Security settings of a document: revision, permissions and the user and owner passwords, passed to the
    /// engine by reference. The passwords are kept as null-terminated byte buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFSecurityData
    {
        private const int PasswordBufferSize = 128;

        public ImGearPDFRevision Revision;
        public ImGearPDFSecurityInfoFlags Perms;
        [MarshalAs(UnmanagedType.Bool)]
        public bool NewUserPW;
        [MarshalAs(UnmanagedType.Bool)]
        public bool HasUserPW;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PasswordBufferSize)]
        private byte[] userPassword = new byte[PasswordBufferSize];
        [MarshalAs(UnmanagedType.Bool)]
        public bool NewOwnerPW;
        [MarshalAs(UnmanagedType.Bool)]
        public bool HasOwnerPW;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PasswordBufferSize)]
        private byte[] ownerPassword = new byte[PasswordBufferSize];

        public string UserPW
        {
            get { return FromBuffer(userPassword); }
            set { userPassword = ToBuffer(value); }
        }

        public string OwnerPW
        {
            get { return FromBuffer(ownerPassword); }
            set { ownerPassword = ToBuffer(value); }
        }

        internal byte[] UserPasswordBytes
        {
            get { return userPassword; }
        }

        internal byte[] OwnerPasswordBytes
        {
            get { return ownerPassword; }
        }

        private static string FromBuffer(byte[] buffer)
        {
            int length = Array.IndexOf(buffer, (byte)0);
            return Encoding.UTF8.GetString(buffer, 0, length < 0 ? buffer.Length : length);
        }

        /// <summary>A password longer than the buffer fills it without a terminator, which the revision checks refuse.</summary>
        private static byte[] ToBuffer(string value)
        {
            byte[] buffer = new byte[PasswordBufferSize];
            if (value != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            }
            return buffer;
        }
    }

    /// <summary>
    /// Parameters of a colour space made from data (indexed colour spaces).
    /// </summary>
    public abstract class ImGearPDEColorData
    {
        internal abstract ImageGear.Core.N_IGPDFCOLORDATA CreateN_IGPDFCOLORDATA();
    }

    /// <summary>
    /// An indexed colour space: its base colour space, the highest index and the lookup table (one entry of
    /// base colour components per index).
    /// </summary>
    public class ImGearPDEColorDataIndexed : ImGearPDEColorData
    {
        public ImGearPDEColorSpace BaseColorSpace { get; set; }

        public int HiVal { get; set; }

        public byte[] LookUp { get; set; }

        internal override ImageGear.Core.N_IGPDFCOLORDATA CreateN_IGPDFCOLORDATA()
        {
            ImageGear.Core.N_IGPDFCOLORDATA data = new ImageGear.Core.N_IGPDFCOLORDATA();
            data.BaseColorSpace = BaseColorSpace == null ? IntPtr.Zero : BaseColorSpace.NativeHandle;
            data.HiVal = HiVal;
            if (LookUp != null)
            {
                Array.Copy(LookUp, data.LookUp, Math.Min(LookUp.Length, data.LookUp.Length));
                data.LookUpLength = LookUp.Length;
            }
            return data;
        }
    }
}

namespace ImageGear.Core
{
    /// <summary>Colour space data as the engine reads it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class N_IGPDFCOLORDATA
    {
        public IntPtr BaseColorSpace;
        public int HiVal;
        public int LookUpLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256 * 4)]
        public byte[] LookUp = new byte[256 * 4];
    }
}

namespace Core
{
    /// <summary>
    /// Options of the SVG export: background colour, resolution and which annotations and form fields are drawn.
    /// </summary>
    internal class SvgExportOptions
    {
        private ImageGear.Core.ImGearRGBQuad background = new ImageGear.Core.ImGearRGBQuad { Red = 255, Green = 255, Blue = 255 };
        private int resolution = 96;
        private ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures annotationFeatures;
        private ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures acroFormFeatures;

        internal void SetBackground(ImageGear.Core.ImGearRGBQuad value) { background = value; }
        internal ImageGear.Core.ImGearRGBQuad GetBackground() { return background; }
        internal void SetResolution(int value) { resolution = value; }
        internal int GetResolution() { return resolution; }
        internal void SetAnnotationFeatures(ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures value) { annotationFeatures = value; }
        internal ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures GetAnnotationFeatures() { return annotationFeatures; }
        internal void SetAcroFormFeatures(ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures value) { acroFormFeatures = value; }
        internal ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures GetAcroFormFeatures() { return acroFormFeatures; }
    }
}
