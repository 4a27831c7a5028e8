namespace ImageGear.FreqIP
{
    /// <summary>
    /// The base of the logarithm is 10.
    /// </summary>
    public enum ImGearCoObjConvType
    {
        /// <summary>
        /// Convert to a real-only ImageGear IPL. 
        /// </summary>
        REAL,
        /// <summary>
        /// Convert to an imaginary-only ImageGear IPL.
        /// </summary>
        IMAGINARY,
        /// <summary>
        /// Convert for display, where magnitude = sqrt(real^2 + imaginary^2)
        /// </summary>
        MAGNITUDE,
        /// <summary>
        /// Convert for display, where phase = atan(imaginary/real) 
        /// </summary>
        PHASE,
        /// <summary>
        /// Convert for display, where log of magnitude indicates differences in
        /// magnitudes of various frequencies
        /// </summary>
        LOGMAG,
        /// <summary>
        /// Convert for display, where log of magnitude indicates differences in
        /// magnitudes of various frequencies. This method prevents
        /// the log of zero (-infinity) by adding one to the magnitude.
        /// LOGMAGP1 = log(MAGNITUDE + 1).
        /// </summary>
        LOGMAGP1,
        /// <summary>
        /// Convert for display, where MAGSQ = real^2 + imaginary^2
        /// </summary>
        MAGSQ,
        /// <summary>
        /// Convert for display, where the log of magnitude squared indicates 
        /// differences in magnitudes of various frequencies. 
        /// </summary>
        LOGMAGSQ,
        /// <summary>
        /// Convert for display, where the log of magnitude squared 
        /// indicates differences in magnitudes of various frequencies.
        /// This method prevents the log of zero(-infinity) by adding one to
        /// the magnitude.
        /// </summary>
        LOGMAGSQP1
    }
}
