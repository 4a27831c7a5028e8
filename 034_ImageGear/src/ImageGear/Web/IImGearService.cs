namespace ImageGear.Web
{
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using ImageGear.Web.MarkupLayers;

    /// <summary>
    /// The REST contract of <see cref="ImGearService"/> (web HTTP binding). Documents are named by an encoded
    /// identifier in the route; <see cref="Constants.QUERYSET_DOCUMENT_URI_TOKEN"/> in its place reads the
    /// identifier from the <see cref="Constants.PARAMETER_DOCID"/> query parameter. Page numbers are zero based.
    /// Image options (scale, quality, compression) of the version 2 image calls come in the query string;
    /// the legacy (version 1) calls carry every value in the route.
    /// </summary>
    [ServiceContract]
    public interface IImGearService
    {
        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Image/Full")]
        Stream IgDocumentFullPage(string encodedDocumentIdentifier, string pageNumber);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Image/Thumbnail/{width}/{height}")]
        Stream IgDocumentThumbnailPage(string encodedDocumentIdentifier, string pageNumber, string width, string height);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Image/ScaleCrop/{x}/{y}/{width}/{height}")]
        Stream IgDocumentScaleCropPage(string encodedDocumentIdentifier, string pageNumber, string x, string y, string width, string height);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Full/{quality}")]
        Stream GetDocumentFullPage(string encodedDocumentIdentifier, string pageNumber, string quality);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Scale/{scale}/{quality}")]
        Stream GetDocumentScalePage(string encodedDocumentIdentifier, string pageNumber, string scale, string quality);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Thumbnail/{width}/{height}/{quality}")]
        Stream GetDocumentThumbnailPage(string encodedDocumentIdentifier, string pageNumber, string width, string height, string quality);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/ScaleCrop/{scale}/{x}/{y}/{width}/{height}/{quality}")]
        Stream GetDocumentScaleCropPage(string encodedDocumentIdentifier, string pageNumber, string scale, string x, string y, string width, string height, string quality);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Attributes",
                ResponseFormat = WebMessageFormat.Xml)]
        ImageAttributes GetDocumentPageAttributes(string encodedDocumentIdentifier, string pageNumber);

        /// <summary>The route <see cref="ImGearService.GetDocumentInformation"/> was written with.</summary>
        [OperationContract]
        [WebGet(RequestFormat = WebMessageFormat.Xml,
                   BodyStyle = WebMessageBodyStyle.Bare,
                   UriTemplate = "/Document/{encodedDocumentIdentifier}/Attributes",
                   ResponseFormat = WebMessageFormat.Json)]
        ResponseDocumentInformation GetDocumentInformation(string encodedDocumentIdentifier);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Text?pageStart={pageStart}&pageEnd={pageEnd}")]
        Stream GetDocumentPageText(string encodedDocumentIdentifier, string pageStart, string pageEnd);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Upload")]
        Stream UploadData(Stream dataStream);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Art",
                ResponseFormat = WebMessageFormat.Json)]
        AnnotationArtPage GetDocumentPageAnnotations(string encodedDocumentIdentifier, string pageNumber);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Art",
                   RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int NewDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, AnnotationArtPage art);

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Art",
                   RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int SetDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, AnnotationArtEdits art);

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Art/{identity}",
                   RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int UpdateDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, string identity, SingleAnnotationMark art);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Document/{encodedDocumentIdentifier}/Page/{pageNumber}/Art/{identity}",
                   ResponseFormat = WebMessageFormat.Json)]
        int DeleteDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, string identity);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentId}/MarkupLayers", ResponseFormat = WebMessageFormat.Json)]
        List<MarkupLayerInfo> GetMarkupLayerList(string encodedDocumentId);

        [OperationContract]
        [WebGet(UriTemplate = "/Document/{encodedDocumentId}/MarkupLayers/{markupLayerId}", ResponseFormat = WebMessageFormat.Json)]
        MarkupLayer GetMarkupLayer(string encodedDocumentId, string markupLayerId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Document/{encodedDocumentId}/MarkupLayers",
                   RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream UploadNewMarkupLayer(string encodedDocumentId, MarkupLayer markupLayer);

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "/Document/{encodedDocumentId}/MarkupLayers/{markupLayerId}",
                   RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void UpdateMarkupLayer(string encodedDocumentId, string markupLayerId, MarkupLayer markupLayer);

        /// <summary>Service description (no topic) or the description of one named service action.</summary>
        [OperationContract]
        [WebGet(UriTemplate = "/Service?topic={serviceInformation}")]
        Stream ServiceQuery(string serviceInformation);
    }
}
