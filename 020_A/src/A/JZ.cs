namespace A
{
    /// <summary>
    /// Byte-oriented run-length strip decoder under the short names the format parts override: EB resets,
    /// FB tells whether to go on at a header byte, GB gives the length of a copied run, HB the length of a
    /// repeated byte. C is the header bit that marks a copied run.
    /// </summary>
    internal abstract class JZ : TZ
    {
        protected byte C;

        public abstract void EB();

        public abstract bool FB(sbyte A, long B);

        public abstract int GB(sbyte A);

        public abstract int HB(sbyte A);

        public override void DB(VDB stream, byte[] buffer, int offset, int count)
        {
            long start = stream.GB;
            EB();
            int done = 0;
            while (done < count)
            {
                sbyte header = stream.CC();
                if (!FB(header, stream.GB - start))
                {
                    break;
                }
                int length;
                if ((header & 128) == C)
                {
                    length = GB(header);
                    if (done + length > count)
                    {
                        length = count - done;
                    }
                    stream.MB(buffer, offset + done, length);
                }
                else
                {
                    length = HB(header);
                    if (done + length > count)
                    {
                        length = count - done;
                    }
                    byte value = stream.LB();
                    for (int i = 0; i < length; i++)
                    {
                        buffer[offset + done + i] = value;
                    }
                }
                done += length;
            }
        }
    }
}
