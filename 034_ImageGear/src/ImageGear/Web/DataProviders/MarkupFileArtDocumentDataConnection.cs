/*
 * Handles one markup layer of one document by sending Read, Create and Update through the owning
 * MarkupFileArtDataConnection. Before data is returned or stored, the provider's art hooks can
 * replace the stream, and during Create also the record id.
 */
using System;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    internal class MarkupFileArtDocumentDataConnection : MarkupArtDocumentDataConnection
    {

        public MarkupFileArtDocumentDataConnection(MarkupFileArtDataConnection connection, string documentIdentifier, string markupLayerRecordId)
            : base(connection, documentIdentifier, markupLayerRecordId)
        {

        }

        private MarkupFileImageDataProvider _typedProvider { get { return Provider as MarkupFileImageDataProvider; } }

        public override Stream Read()
        {
            // Goes through the owning connection so the read joins any active transaction and
            // reuses its tracked file connection.
            Stream stream = (ArtDataConnection as MarkupFileArtDataConnection).Read(
              DocumentIdentifier
            , MarkupLayerRecordID
            );

            // The hook may replace the stream or set it to null; a null result is turned into an
            // exception below.
            Provider.InvokeArtOnRead(
              ref stream
            , DocumentIdentifier
            , MarkupLayerRecordID
            , DocumentContextData
            );

            if (stream == null)
                throw new InvalidOperationException("Art document can't be read.");

            return stream;
        }

        public override string Create(Stream stream)
        {
            // Keeps a record id the caller gave; otherwise a new GUID string becomes the layer's
            // id.
            string documentLayerRecordId =
                MarkupLayerRecordID != null ? MarkupLayerRecordID : Guid.NewGuid().ToString()
            ;

            Provider.InvokeArtOnCreate(
              ref stream
            , DocumentIdentifier
            , ref documentLayerRecordId
            , DocumentContextData
            );

            // Both the stream and the id may have been changed by the hook; the data is written
            // only if both are still non-null, and the final id is returned.
            if (stream != null && documentLayerRecordId != null)
            {
                (ArtDataConnection as MarkupFileArtDataConnection).Write(
                  DocumentIdentifier
                , documentLayerRecordId
                , stream
                );
            }
            else
            {
                throw new InvalidOperationException("Art document can't be read.");
            }

            return documentLayerRecordId;
        }

        public override void Update(Stream stream)
        {
            Provider.InvokeArtOnUpdate(
              ref stream
            , DocumentIdentifier
            , MarkupLayerRecordID
            , DocumentContextData
            );

            // Writes under the existing record id, which also refreshes the index entry's name
            // through Write.
            if (stream != null)
            {
                (ArtDataConnection as MarkupFileArtDataConnection).Write(
                  DocumentIdentifier
                , MarkupLayerRecordID
                , stream
                );
            }
            else
            {
                throw new InvalidOperationException("Art document can't be read.");
            }
        }

        protected override void Closed()
        {
        }
    }
}
