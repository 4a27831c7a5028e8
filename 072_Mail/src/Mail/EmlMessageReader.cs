/*
 * Parses an EML message with the MsgReader Mime classes and copies its headers and non-inline
 * attachments into the base lists. The whole input is read into memory during construction. Clone
 * saves the parsed message and parses that copy, giving an independent reader, and TryRead renders
 * HTML from the parsed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using ImageGear.Formats.Email;
using MsgReader;
using MsgReader.Mime;
using MsgReader.Mime.Header;
using Resources;

namespace Mail
{
    internal sealed class EmlMessageReader : EmailMessageBase
    {
        private readonly Message m_Email;
        public EmlMessageReader(Stream stream)
        {
            using (var str = new MemoryStream())
            {
                stream.CopyTo(str);
                // The source stream is read from its current position to its end, and parsing
                // works on a byte array copy.
                m_Email = new Message(str.ToArray());
            }
            Sender = m_Email.Headers.From?.MailAddress;
            // A DateSent of DateTime.MinValue counts as no date and leaves SentOn null; any other
            // value is converted to UTC.
            if (m_Email.Headers.DateSent != DateTime.MinValue)
                SentOn = m_Email.Headers.DateSent.UtcDateTime;

            foreach (var to in m_Email.Headers.To)
            {
                RecipientsTo.Add(to.MailAddress);
            }
            foreach (var to in m_Email.Headers.Cc)
            {
                RecipientsCc.Add(to.MailAddress);
            }
            foreach (var to in m_Email.Headers.Bcc)
            {
                RecipientsBcc.Add(to.MailAddress);
            }
            Subject = m_Email.Headers.Subject ?? string.Empty;

            // Get attachments
            foreach (MessagePart attachment in m_Email.Attachments)
            {
                // Parts marked inline are left out, so Attachments lists only separate files.
                if (!attachment.IsInline)
                {
                    var ImGearAttachment = new ImGearEmailAttachment
                    {
                        FileName = attachment.FileName,
                        Data = attachment.Body
                    };
                    Attachments.Add(ImGearAttachment);
                }
            }
        }

        public override object Clone()
        {
            using (var str = new MemoryStream())
            {
                m_Email.Save(str);
                str.Seek(0, SeekOrigin.Begin);
                return new EmlMessageReader(str);
            }
        }

        public override void TryRead(string inputPath, out bool useUTF8, out string result)
        {
            // The package (MsgReader 6) keeps its pre-processing, header extraction and header injection
            // private; its public WriteEmlStreamEmail runs the same three steps, with hyperlinks off, and
            // gives the body with the header injected as its first stream (inline images embedded in it).
            var reader = new Reader { UseCustomHeaderStyle = true };
            var streams = reader.WriteEmlStreamEmail(m_Email, false);
            useUTF8 = true;
            // inputPath is not used. Only the first returned stream becomes the HTML, decoded as
            // UTF-8, and useUTF8 is always true.
            result = Encoding.UTF8.GetString(streams[0].ToArray());
        }
    }
}
