namespace ImageGear.ART
{
    /// <summary>
    /// The data an encryption mark's record carries beside its fields (ImGearARTMarkInfo.Add): the
    /// password bytes and the encryption method.
    /// </summary>
    internal class ImResEncryptionData
    {
        internal byte[] Password;

        internal int EncryptionMethod;
    }
}
