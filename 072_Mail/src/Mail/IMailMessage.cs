using System;
using System.Collections.Generic;
using System.Net.Mail;
using ImageGear.Formats.Email;

namespace Mail
{
    /// <summary>
    /// What a message offers to callers: the header fields and the attachments. The document and the
    /// readers both present it.
    /// </summary>
    internal interface IMailMessage
    {
        MailAddress Sender { get; }
        DateTime? SentOn { get; }
        List<MailAddress> RecipientsTo { get; }
        List<MailAddress> RecipientsCc { get; }
        List<MailAddress> RecipientsBcc { get; }
        string Subject { get; }
        List<ImGearEmailAttachment> Attachments { get; }
        void SaveAllAttachments(string folderPath);
    }

    /// <summary>
    /// Writes a message out as HTML (header table and body) for the page to render.
    /// </summary>
    internal interface IHeaderReader
    {
        void TryRead(string inputFilePath, out bool useUTF8, out string result);
    }

    /// <summary>
    /// Parses a stream into a message reader.
    /// </summary>
    internal interface IMailParser
    {
        EmailMessageBase CreateMessage(System.IO.Stream stream);
    }
}
