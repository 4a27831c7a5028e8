using System.IO;

namespace ImageGear.Web.TextSearch
{
    /// <summary>
    /// The document text a page text request (ImageAction.PageText) asks for. payload says what is asked:
    /// 0, the text of every page with one rectangle per character (TextFieldPresentation); any other payload is
    /// unknown and gives null. format is the format the caller names; the text reader takes the format from the
    /// document's content, so a document named with the wrong format is still read.
    /// </summary>
    internal static class TextGetter
    {
        public static TextDocument GetDocumentText(Stream stream, int format, int payload)
        {
            if (payload != 0)
            {
                return null;
            }
            return TextFieldPresentation.GetFileTextFieldPresentation(stream);
        }
    }
}
