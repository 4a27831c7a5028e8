using System.IO;
using Microsoft.Win32;

namespace WebConfigEditor.Helpers
{
    /// <summary>
    /// Asks for a configuration file and opens it. Each method returns null when the user cancels.
    /// </summary>
    internal static class FileDialog
    {
        private const string Filter = "Configuration files (*.config)|*.config|All files (*.*)|*.*";

        /// <summary>
        /// The stream is a FileStream, so the configuration read from it knows its file name.
        /// </summary>
        public static Stream Open()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Filter;
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            return new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public static Stream Save()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = Filter;
            dialog.FileName = "web.config";
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            return new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
        }
    }
}
