namespace ImageGear.Web.DataProviders
{
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using global::ImageGear.ART.XML;

    /// <summary>
    /// Override to handle markup layers as they are listed, read, created or updated.
    /// </summary>
    public class MarkupArtMiddleware
    {
        /// <summary>
        /// Every hook does nothing by default; override only the ones you need.
        /// </summary>
        public MarkupArtMiddleware()
        {

        }

        #region virtual methods - base implmentation does nothing
        /// <summary>
        /// Invoked after the markup layers are listed; the list is passed by ref so an override can
        /// filter it or replace it entirely.
        /// </summary>
        public virtual void OnList(ref List<ImageGear.Web.MarkupLayers.MarkupLayerInfo> markupLayerList, string documentIdentifier, NameValueCollection connectionContextData)
        {
        }
        /// <summary>
        /// Invoked when a markup layer has been read from source before it is sent to client.
        /// </summary>
        /// <param name="markupLayer">The markup layer read, to send back to client.</param>
        /// <param name="documentIdentifier">Used to identify the document.</param>
        /// <param name="markupLayerRecordId">The markup layer record in id its document.</param>
        /// <param name="documentContextData">(Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().</param>
        public virtual void OnRead(ref ImGearARTDocumentXML markupLayer, string documentIdentifier, string markupLayerRecordId, NameValueCollection documentContextData)
        {
        }


        /// <summary>
        /// Invoked when a new markup layer has been sent to server from client before created in source.
        /// </summary>
        /// <param name="markupLayer">The markup layer being created.</param>
        /// <param name="documentId">Used to identify the document.</param>
        /// <param name="markupLayerRecordId">The markup layer record id, that can be set by this method.</param>
        ///  <param name="documentContextData">(Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().</param>
        public virtual void OnCreate(ref ImGearARTDocumentXML markupLayer, string documentId, ref string markupLayerRecordId, NameValueCollection documentContextData)
        {
        }

        /// <summary>
        /// Invoked when a new markup layer has been sent to server from client before updated in source.
        /// </summary>
        /// <param name="markupLayer">The markup layer being updated.</param>
        /// <param name="documentIdentifier">Used to identify the document.</param>
        /// <param name="markupLayerRecordId">The record id of the markup layer.</param>
        ///  <param name="documentContextData">(Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().</param>
        public virtual void OnUpdate(ref ImGearARTDocumentXML markupLayer, string documentIdentifier, string markupLayerRecordId, NameValueCollection documentContextData)
        {
        }
        #endregion virtual methods 
    }
}
