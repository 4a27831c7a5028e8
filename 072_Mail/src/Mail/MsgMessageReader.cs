/*
 * Parses an MSG message with the MsgReader Storage classes and copies the sender, date,
 * recipients, subject and attachments into the base lists. Unlike the EML reader, it holds a
 * disposable parsed message, which DisposeResources frees. Nested messages become attachments by
 * being saved to bytes. Clone saves the message and parses it again, as the EML reader does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using ImageGear.Formats.Email;
using MsgReader;
using MsgReader.Outlook;
using Resources;

namespace Mail
{
    internal sealed class MsgMessageReader : EmailMessageBase
    {
        private readonly Storage.Message m_Email;
        
        public MsgMessageReader(Stream stream)
        {
            // The input is copied from its current position into memory, and the message is parsed
            // from there.
            var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            m_Email = new Storage.Message(memoryStream, FileAccess.Read);
            // The sender is set only when it has an address. For a malformed address, here or for
            // a recipient, the MailAddress constructor throws FormatException, which aborts
            // construction.
            if(!String.IsNullOrEmpty(m_Email.Sender.Email))
                Sender = new MailAddress(m_Email.Sender.Email, m_Email.Sender.DisplayName);
            // When the message has no Headers, SentOn stays null.
            SentOn = m_Email.Headers?.DateSent.UtcDateTime;

            foreach (Storage.Recipient to in m_Email.Recipients)
            {
                // Recipients of any other type, and those without an address, are skipped; the
                // rest keep their order within each list.
                if ((to.Type != RecipientType.To) && (to.Type != RecipientType.Cc) &&
                    (to.Type != RecipientType.Bcc))
                    continue;

                if (String.IsNullOrEmpty(to.Email)) continue;

                var mailAddress = new MailAddress(to.Email, to.DisplayName);
                if (to.Type == RecipientType.To)
                    RecipientsTo.Add(mailAddress);
                else if (to.Type == RecipientType.Cc)
                    RecipientsCc.Add(mailAddress);
                else if (to.Type == RecipientType.Bcc)
                    RecipientsBcc.Add(mailAddress);
            }
            Subject = m_Email.Subject ?? String.Empty;

            // Get attachments
            foreach (object attachment in m_Email.Attachments)
            {
                // A non-inline Storage.Attachment is copied as it is. An inline one fails both
                // tests and is dropped, because it is not a Storage.Message.
                if ((attachment is Storage.Attachment aAttachment) && !aAttachment.IsInline)
                {
                    var imGearAttachment = new ImGearEmailAttachment
                    {
                        FileName = aAttachment.FileName,
                        Data = aAttachment.Data
                    };
                    Attachments.Add(imGearAttachment);
                }
                else if (attachment is Storage.Message aEmail)
                {
                    // Apparently an attachment is being treated as a nested email but this is infrequent
                    using (var ms = new MemoryStream())
                    {
                        // A nested message is serialized with Save, and its bytes are listed under
                        // its FileName.
                        aEmail.Save(ms);
                        var att = new ImGearEmailAttachment
                        {
                            FileName = aEmail.FileName,
                            Data = ms.ToArray()
                        };
                        Attachments.Add(att);
                    }
                }
            }
        }

        public override object Clone()
        {
            using (var str = new MemoryStream())
            {
                m_Email.Save(str);
                str.Seek(0, SeekOrigin.Begin);
                return new MsgMessageReader(str);
            }
        }

        protected override void DisposeResources(bool disposing)
        {
            // The flag makes a second Dispose do nothing, so the parsed message is disposed only
            // once.
            if (!disposed)
            {
                m_Email.Dispose();
                disposed = true;
            }
        }

        public override void TryRead(string inputPath, out bool useUTF8, out string result)
        {
            // The body text and header HTML are combined into result; nothing is written under inputPath.
            // The package (MsgReader 6) keeps PreProcessMsgFile, the header extraction and InjectHeader
            // private; its public ExtractMsgEmailBody runs the same three steps (hyperlinks off, no content
            // type, header table on) with inline images embedded in the body.
            const ReaderHyperLinks hyperlinks = ReaderHyperLinks.None;
            var reader = new Reader { UseCustomHeaderStyle = true };
            result = reader.ExtractMsgEmailBody(m_Email, hyperlinks, null, true);
            // useUTF8 is always reported as true.
            useUTF8 = true;
        }
    }
}
