/*
 * Recognizes RTF input for the Word handler. It reads the first bytes of a stream and matches them
 * against an RTF header pattern, leaving the stream's GB value as it was.
 */
using System;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using ImageGear.Processing;

namespace A
{
    internal class RtfFormatHandler : WordFormatHandler
    {
        internal RtfFormatHandler()
            : base(new ImageGear.Formats.Office.ImGearWordDocument())
        {
        }

        /// <summary>
        /// Reports a stream as Word input when it starts with an RTF signature, using RtfSignatureDetector's check.
        /// A null stream returns false.
        /// </summary>
        public override bool JP(VDB A)
        {
            if (A == null)
            {
                return false;
            }
            RtfSignatureDetector ex = new RtfSignatureDetector();
            return ex.C(A);
        }

        internal override void IQ(bool A)
        {
            this.A = ImGearFormats.MsWordxFile;
            this.B = LOC.B(3091);
            this.C = LOC.B(3098);
            this.D = LOC.B(3117);
            this.F = LOC.B(3128);
        }
    }

    internal class RtfSignatureDetector
    {

        /// <summary>
        /// Matches text that starts with {\rtf, then an optional 1, then a backslash, so {\rtf1\a
        /// passes while {\rtf2 and a bare {\rtf fail.
        /// </summary>
        private const string RtfSignaturePattern = "^{\\\\rtf(|1)\\\\.*";

        private byte[] header = new byte[8];

        public RtfSignatureDetector()
        {
        }

        public bool C(VDB A)
        {
            long jB = A.GB;
            A.GB = 0;

            // Reads at most 8 bytes, fewer when A.JB is smaller; only those num bytes are decoded,
            // so bytes left in the reused header by an earlier call play no part.
            int num = (int)Math.Min(A.JB, header.Length);
            A.MB(header, 0, num);
            // A.GB is restored before matching so the caller continues from where it was.
            A.GB = jB;
            string text = Encoding.UTF8.GetString(header, 0, num);

            return System.Text.RegularExpressions.Regex.Match(text, RtfSignaturePattern).Success;
        }
    }
}

#pragma warning restore 1591
#pragma warning restore 618
