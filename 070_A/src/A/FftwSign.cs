namespace A
{
    /// <summary>
    /// The sign of the exponent of a Fourier transform plan, as FFTW takes it: -1 forward, +1 backward.
    /// </summary>
    internal enum FftwSign
    {
        A = -1,
        B = 1
    }
}
