/*
 * Loads a packed manifest resource once, when the type initializes, and passes it through BVC.H to
 * fill the byte table A. B reads length-prefixed UTF-16 strings out of that table by offset.
 */
namespace A
{
    using System;
    using System.Reflection;

    internal class CVC
    {
        internal static readonly byte[] A;

        static CVC()
        {
            if (A == null)
            {
                string s = "SW1hZ2VHZWFyLkZvcm1hdHMuUGRmSW1hZ2VHZWFyLkZvcm1hdHMuUGRm";
                byte[] bytes = Convert.FromBase64String(s);
                s = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
                A = BVC.H(manifestResourceStream);
            }
        }

        public CVC()
        {
        }

        /// <summary>
        /// The prefix gives a length in bytes. If the top bit is clear, one byte holds 0 to 127. If
        /// the top bits are 10, two bytes hold a 14-bit length, and if they are 11, four bytes hold
        /// a 30-bit length. Example: bytes 0x81 0x02 give (0x01 &lt;&lt; 8) | 0x02 = 258 bytes,
        /// which is 129 characters. The result is interned, so repeated lookups share one instance.
        /// </summary>
        internal static string B(int offset)
        {
            int num = 0;
            if ((CVC.A[offset] & 0x80) == 0)
            {
                num = CVC.A[offset];
                offset++;
            }
            else if ((CVC.A[offset] & 0x40) == 0)
            {
                num = ((CVC.A[offset] & -129) << 8);
                num |= CVC.A[offset + 1];
                offset += 2;
            }
            else
            {
                num = ((CVC.A[offset] & -193) << 24);
                num |= CVC.A[offset + 1] << 16;
                num |= CVC.A[offset + 2] << 8;
                num |= CVC.A[offset + 3];
                offset += 4;
            }

            if (num < 1)
            {
                return string.Empty;
            }
            string str = System.Text.Encoding.Unicode.GetString(CVC.A, offset, num);
            return String.Intern(str);
        }
    }
}
