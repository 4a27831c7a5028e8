using Mail;

namespace ImageGear.Formats.Email
{
    /// <summary>
    /// Creates the email formats
    /// </summary>
    public static class ImGearEmail
    {
        /// <summary>
        /// Creates the EML format
        /// </summary>
        public static IImGearFormat CreateEMLFormat()
        {
            // Each call returns a new format, and its constructor sets the reader's static header
            // style.
            return new EmlFormat();
        }

        /// <summary>
        /// Creates the MSG format
        /// </summary>
        public static IImGearFormat CreateMSGFormat()
        {
            return new MsgFormat();
        }
    }
}
