/*
 * Holds the header fields and attachments that a format-specific reader fills in while parsing,
 * and writes the attachments to disk. Derived readers fill the get-only lists in their
 * constructors, implement Clone by parsing a saved copy again, and produce the HTML body through
 * TryRead. DisposeResources is the hook for freeing a parsed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using ImageGear.Formats.Email;

namespace Mail
{
    internal abstract class EmailMessageBase : IMailMessage, IHeaderReader, ICloneable, IDisposable
    {
        protected bool disposed;

        public MailAddress Sender { get; internal set; }
        public DateTime? SentOn { get; internal set; }
        readonly List<MailAddress> m_RecipientsTo = new List<MailAddress>();
        public List<MailAddress> RecipientsTo => m_RecipientsTo;
        readonly List<MailAddress> m_RecipientsCc = new List<MailAddress>();
        public List<MailAddress> RecipientsCc => m_RecipientsCc;
        readonly List<MailAddress> m_RecipientsBcc = new List<MailAddress>();
        public List<MailAddress> RecipientsBcc => m_RecipientsBcc;
        public string Subject { get; internal set; }
        readonly List<ImGearEmailAttachment> m_Attachments = new List<ImGearEmailAttachment>();
        public List<ImGearEmailAttachment> Attachments => m_Attachments;

        public void SaveAllAttachments(string folderPath)
        {
            // Files are written in list order, and File.WriteAllBytes overwrites an existing file,
            // so two attachments with the same name leave only the later one.
            foreach (var attachment in Attachments)
            {
                File.WriteAllBytes(GetAttachmentPath(folderPath, attachment.FileName), attachment.Data);
            }
        }

        private static string GetAttachmentPath(string folderPath, string fileName)
        {
            // A null or empty folder means the current directory. Path.GetFileName drops any
            // folder part of the name, and the prefix test rejects whatever still resolves outside
            // the folder: with folder C:\out, "sub/a.pdf" becomes C:\out\a.pdf, while ".."
            // resolves to C:\ and raises IOException.
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? Directory.GetCurrentDirectory() : folderPath);
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, Path.GetFileName(fileName)));
            var prefix = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
                throw new IOException("The attachment file name '" + fileName + "' is not a valid file name.");
            return fullPath;
        }

        public abstract object Clone();

        /// <summary>
        /// Only sets the flag; overrides free what they hold and must keep the flag check so that a
        /// second Dispose does nothing.
        /// </summary>
        protected virtual void DisposeResources(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public void Dispose()
        {
            DisposeResources(true);
            GC.SuppressFinalize(this);
        }

        public abstract void TryRead(string inputFilePath, out bool useUTF8, out string result);
    }
}
