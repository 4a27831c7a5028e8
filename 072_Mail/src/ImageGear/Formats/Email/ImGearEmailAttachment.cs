namespace ImageGear.Formats.Email
{
    /// <summary>
    /// Attachment of an email file
    /// </summary>
    public sealed class ImGearEmailAttachment
    {
        /// <summary>
        /// The file name of the attachment
        /// </summary>
        public string FileName { get; internal set; }
        /// <summary>
        /// The raw data of the attachment
        /// </summary>
        public byte[] Data { get; internal set; }

        /// <summary>
        /// Only this assembly creates attachments. Data returns the array itself, so changing it
        /// changes what gets saved.
        /// </summary>
        internal ImGearEmailAttachment()
        {
        }
    }
}
