namespace A
{
    /// <summary>
    /// A strip encoder under the short names the format parts use: P(stream, data, offset, count) encodes
    /// count bytes; P(stream, data, offset, width, bytesPerPixel) encodes a row of pixels.
    /// </summary>
    internal abstract class WZ
    {
        public abstract void P(VDB A, byte[] B, int C, int D);

        public virtual void P(VDB A, byte[] B, int C, int D, int E)
        {
            P(A, B, C, D * E);
        }
    }
}
