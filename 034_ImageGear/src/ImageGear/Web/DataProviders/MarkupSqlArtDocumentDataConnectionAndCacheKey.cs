/*
 * Links one document's markup layer record to the SQL art connection. Read, Create and Update
 * first run the stream through the provider's art hooks, then call GetArtStream or SetArtStream on
 * the owning MarkupSqlArtDataConnection. ImageArtTuple pairs a document identifier with a layer
 * record id. It keys that connection's stream cache, so reads and writes of one pair within a
 * transaction share one stream.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using ImageGear.Web.PageProcessors;

namespace ImageGear.Web.DataProviders
{
    #region MarkupSqlArtDataConnection

    internal class ImageArtTuple
    {
        public string ImageIdentifier;
        public string MarkupLayerID;

        public ImageArtTuple(string imageIdentifier, string markupLayerID)
        {
            this.ImageIdentifier = imageIdentifier;
            this.MarkupLayerID = markupLayerID;
        }

        public override bool Equals(object obj)
        {
            ImageArtTuple other = obj as ImageArtTuple;
            return other != null && string.Equals(this.ImageIdentifier, other.ImageIdentifier) && string.Equals(this.MarkupLayerID, other.MarkupLayerID);
        }

        public override int GetHashCode()
        {
            // Equal tuples get equal hashes, and null parts count as 0. Because of the XOR,
            // swapped pairs such as ("a","b") and ("b","a") collide, and Equals then tells them
            // apart.
            return (this.ImageIdentifier == null ? 0 : this.ImageIdentifier.GetHashCode()) ^ (this.MarkupLayerID == null ? 0 : this.MarkupLayerID.GetHashCode());
        }
    }

    internal class MarkupSqlArtDocumentDataConnection : MarkupArtDocumentDataConnection
    {
        public MarkupSqlArtDocumentDataConnection(MarkupSqlArtDataConnection artDataConnection, string documentIdentifier, string markupLayerRecordID)
            : base(artDataConnection, documentIdentifier, markupLayerRecordID, null)
        {
        }

        public override Stream Read()
        {
            Stream stream = (this.ArtDataConnection as MarkupSqlArtDataConnection).GetArtStream(this.DocumentIdentifier, this.MarkupLayerRecordID);
            // The hook may replace the stream by ref, including the null returned when no record
            // is found.
            this.Provider.InvokeArtOnRead(ref stream, this.DocumentIdentifier, this.MarkupLayerRecordID, this.DocumentContextData);
            return stream;
        }

        public override string Create(Stream artDataStream)
        {
            // With no record id, a new GUID string becomes the id and is returned to the caller.
            string recordID = this.MarkupLayerRecordID != null ? this.MarkupLayerRecordID : Guid.NewGuid().ToString();
            this.Provider.InvokeArtOnCreate(ref artDataStream, this.DocumentIdentifier, ref recordID, this.DocumentContextData);
            // The hook may change the stream or the id, and a null for either makes the create
            // throw.
            if (artDataStream != null && recordID != null)
            {
                (this.ArtDataConnection as MarkupSqlArtDataConnection).SetArtStream(this.DocumentIdentifier, recordID, RWDataSqlArtStream.ArtLifeCycleEnum.Create, artDataStream);
            }
            else
            {
                throw new InvalidOperationException(Res.GetString("E_InvalidCreatedStreamAsNull"));
            }
            return recordID;
        }

        public override void Update(Stream artDataStream)
        {
            this.Provider.InvokeArtOnUpdate(ref artDataStream, this.DocumentIdentifier, this.MarkupLayerRecordID, this.DocumentContextData);
            // When the hook sets the stream to null, the update is skipped without any error.
            if (artDataStream != null)
            {
                (this.ArtDataConnection as MarkupSqlArtDataConnection).SetArtStream(this.DocumentIdentifier, this.MarkupLayerRecordID, RWDataSqlArtStream.ArtLifeCycleEnum.Write, artDataStream);
            }
        }

        /// <summary>
        /// Nothing to release here, because the owning art connection opens and closes the
        /// SqlConnection.
        /// </summary>
        protected override void Closed()
        {
        }
    }

    #endregion
}
