using Mail;
using C;
using ImageGear.Core;
using ImageGear.Formats;
using Resources;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace ImageGear.Formats.Email
{
    /// <summary>
    /// ImageGear Email document
    /// </summary>
    public sealed class ImGearEmailDocument : ImGearDocument, IMailMessage
    {
        #region Private methods
        /// <summary>
        /// Shared with the page the format loader adds, and set to null once disposed.
        /// </summary>
        private EmailMessageBase m_Adapter;

        internal EmailMessageBase GetEmailMessage()
        {
            return m_Adapter;
        }

        private void SetAdapter(EmailMessageBase value)
        {
            m_Adapter = value;
        }
        #endregion // Private methods

        #region Constructors and Destructors
        internal ImGearEmailDocument(EmailMessageBase adapter)
        {
            SetAdapter(adapter);
        }
        #endregion //Constructors and Destructors

        /// <summary>
        /// Gets header information about the sender.
        /// </summary>
        public MailAddress Sender => GetEmailMessage().Sender;
        /// <summary>
        /// Gets the Coordinated Universal Time when the message was sent.
        /// </summary>
        public DateTime? SentOn => GetEmailMessage().SentOn;
        /// <summary>
        /// Gets header information about the message recipients.
        /// </summary>
        public List<MailAddress> RecipientsTo => GetEmailMessage().RecipientsTo;
        /// <summary>
        /// Gets header information about the message recipients.
        /// </summary>
        public List<MailAddress> RecipientsCc => GetEmailMessage().RecipientsCc;
        /// <summary>
        /// Gets header information about the message recipients.
        /// </summary>
        public List<MailAddress> RecipientsBcc => GetEmailMessage().RecipientsBcc;
        /// <summary>
        /// Gets header information about the message subject.
        /// </summary>
        public string Subject => GetEmailMessage().Subject;
        /// <summary>
        /// Gets attachments of the message
        /// </summary>
        public List<ImGearEmailAttachment> Attachments => GetEmailMessage().Attachments;

        /// <summary>
        /// Saves all attachments to the specified folder
        /// </summary>
        public void SaveAllAttachments(string folderPath)
        {
            GetEmailMessage().SaveAllAttachments(folderPath);
        }

        // ImGearDocument interface

        internal override void ValidatePage(ImGearPage page)
        {
            base.ValidatePage(page);
            // An email document holds exactly one page, so a second page is refused.
            if (Pages.Count > 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_NOT_ALLOWED, StringTable.GetString40());
            }

            // Only pages that render this message are accepted.
            if (!(page is EmailPage))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_NOT_ALLOWED, StringTable.GetString41());
            }
        }

        internal override bool SaveDocumentOptimization(Palettes.BinaryStream context, int pageNumber, int modeOrImageFormat, int formatOrCompression,
                                      ImGearSaveOptions saveOptions)
        {
            // Only the low 16 bits are compared with the PDF format id. Any other format returns
            // false and nothing is written.
            if ((formatOrCompression & 0xFFFF) == (int)ImGearFormats.Pdf)
            {
                // Saves the single page, or null when the document has no pages.
                ImGearFileFormats.SavePage(Pages.Count > 0 ? Pages[0] : null, context.BaseStream(), pageNumber, (ImGearSavingModes)modeOrImageFormat,
                                      (ImGearSavingFormats)formatOrCompression, (ImGearSaveOptions)saveOptions);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create a copy of the current document
        /// </summary>
        /// <returns>Instance of a new document created as a copy of this one</returns>
        public override ImGearDocument Clone()
        {
            // The clone gets its own re-parsed message and a new page bound to it, so disposing
            // either document leaves the other usable.
            var adapterClone = (EmailMessageBase)GetEmailMessage().Clone();
            var clone = new ImGearEmailDocument(adapterClone);

            var imGearPage = new EmailPage(adapterClone);

            clone.m_Metadata = (ImGearMetadataHead)m_Metadata.Clone();
            clone.Pages.Add(imGearPage);

            return clone;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The guard keeps the adapter from being disposed twice, and base disposal still
                // runs in the finally if that throws.
                if (!Disposed)
                {
                    GetEmailMessage().Dispose();
                    SetAdapter(null);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
