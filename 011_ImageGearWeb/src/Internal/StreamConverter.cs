namespace ImageGear.Web
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Turns a saved annotation stream into the XML text the annotation answer lists.
    /// </summary>
    internal static class StreamConverter
    {
        /// <summary>The stream's content, from its current position, read as UTF-8 XML text.</summary>
        internal static string DeSerializeStreamToXML(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
                return reader.ReadToEnd();
        }
    }
}
