/*
 * Base for the email formats. A derived class supplies CreateMessage, which parses the input
 * stream into an EmailMessageBase; the load methods wrap that message in an EmailPage and, for
 * LoadDocument, in a new ImGearEmailDocument. Page saving is not offered.
 */
using System.IO;
using ImageGear.Formats;
using C;
using B;
using h;
using ImageGear.Core;
using ImageGear.Formats.Email;
using Resources;

namespace Mail
{
    internal abstract class EmailFormatBase : ImGearFormatBase, IMailParser
    {
        protected EmailFormatBase()
        {
            InitReader();
        }

        public abstract EmailMessageBase CreateMessage(Stream stream);

        #region ImGearFormatBase interface

        #region Format info

        public override int GetCapabilities(ImGearInputSource context, ImGearFormatInfo formatInfo)
        {
            return 1;
        }
        #endregion

        #region Format saving

        public override bool CanSavePage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions)
        {
            return false;
        }
        #endregion

        #region Format loading

        /// <summary>
        /// firstPage and lastPage are ignored: each message becomes a one-page document. The
        /// document and its page share one adapter, so disposing the document disposes the message
        /// the page renders.
        /// </summary>
        public override ImGearDocument LoadDocument(ImGearInputSource context, int firstPage, int lastPage, ImGearLoadParams loadParams,
                                          ImGearFormatInfo formatInfo)
        {
            var adapter = this.CreateMessage(context.DataStream);
            var document = new ImGearEmailDocument(adapter);
            var page = new EmailPage(adapter);
            document.Pages.Add(page);
            return document;
        }

        /// <summary>
        /// Parses the stream again on every call, so the returned page holds its own message, tied
        /// to no document; pageNumber is ignored.
        /// </summary>
        public override ImGearPage LoadPage(ImGearInputSource context, int pageNumber, ImGearLoadParams loadParams,
                                                      ImGearFormatInfo formatInfo)
        {
            var adapter = this.CreateMessage(context.DataStream);
            return new EmailPage(adapter);
        }
        #endregion

        #endregion //ImGearFormatBase interface

        internal void InitReader()
        {
            // This sets static reader state, so it affects every message rendered in the process. The package
            // keeps UseCustomHeaderStyle per reader: the readers' TryRead set it on the reader they make.
            MsgReader.Reader.SetCustomHeaderStyle(StringTable.GetString42());
        }
    }
}
