namespace ImageGear.Web {
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.ServiceModel.Activation;
    using System.Linq;
    using System.Text;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Configuration.Provider;
    using System.Configuration;
    using System.Net;
    using System.Web;
    using System.Xml.Serialization;
    using ImageGear.ART;
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Web.UI;
    using System.Web.Script.Serialization;
    using ImageGear.Web.DataProviders;
    using ImageGear.Web.MarkupLayers;


    #endregion Using directives

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
                    ConcurrencyMode =ConcurrencyMode.Multiple)]
    public class ImGearService : IImGearService
    {
        private const double SCALE_DENOMINATOR = 100000.0;
        /// <summary>
        /// Incremented each time a component is taken from the pool. 
        /// </summary>
        /// <remarks>
        /// This provides a unique number for each component 
        /// to make logging more readable.
        /// </remarks>
        private static long _nSig = 0;

        #region ImageGear Component Pool

        private static ImGearComponentPool _Pool = null;
        private static object _LockCreation = new object();
        private static ImGearInitAndLicenseFlags _InitAndLicenseFlags = ImGearInitAndLicenseFlags.Eval;
        internal enum LICENSE_TYPE
        {
            DEFAULT,
            ENTERPRISE,
            DEVELOPMENT
        }
        #endregion ImageGear Component Pool

        internal static double Parse_Double(string sValue, double dDefault)
        {
            double nValue;

            if (!double.TryParse(sValue, NumberStyles.Any,
                                 CultureInfo.InvariantCulture, out nValue))
            {
                // If the parse using InvariantCulture failes, the use the default locale.
                if (!double.TryParse(sValue, out nValue))
                    nValue = dDefault;
            }
            return nValue;
        }

        internal static double Parse_Double(string sValue)
        {
            return Parse_Double(sValue, 0);
        }

        internal static float Parse_Float(string sValue, float fDefault)
        {
            float fValue;

            if (!float.TryParse(sValue, NumberStyles.Any,
                                 CultureInfo.InvariantCulture, out fValue))
            {
                // If the parse using InvariantCulture failes, the use the default locale.
                if (!float.TryParse(sValue, out fValue))
                    fValue = fDefault;
            }
            return fValue;
        }

        internal static float Parse_Float(string sValue)
        {
            return Parse_Float(sValue, 0);
        }

        /// <summary>
        /// Parses an encoded identifier or URI to extract the basic file 
        /// name of the document requested and the name of the user-defined <c>ImageDataProvider</c>
        /// they belong to.
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The WCF UriTemplate token that contains the encoded identifier. It may contain a fully qualified URI and url encoding.</param>
        /// <param name="isEncoded">
        /// When set to <c>true</c> (the default) implies that the identifier or URI that is pass in is encoded per the 
        /// RFC3986 standard. Set this value to <c>false</c> in order to work with pre-decoded URIs or identifiers.</param>
        /// <returns>
        /// A two-element array of strings. The first element will contain
        /// the decoded document identifier, with the ImageDataProvider name removed. 
        /// The second element will contain the name of the ImageDataProvider. Which could be null.  
        /// </returns>
        /// <remarks>
        /// This method expects the incoming URI or Document Identifier (the file name or string indentifier) to contain an
        /// encoded data provider name as a prefix to the SVS URI (or Document Identifier) in order to allow ImageGear Web SVS 
        /// to direct from what /where the SVS needs to be accessed. This value would be defined in the alternate Data Provider
        /// ImageGear.config and referenced in the other representatives config files. The incoming content (URI and/or document identifier) will
        /// possibly have this token pre-pended to it, and need to be parsed into its separate components.
        /// <para/>
        /// A identifier could look like any of the following examples:
        /// <code>
        /// "some-encoded-data-provider-name":"uri"
        /// "pdfdocs":"MSP209080229441IC9DIA0100000B3G6H420FE7FI78"
        /// "otherDocs";""http://localhost/ImageGearOnlineSVS/Document/http%253A%252F%252Flocalhost%252FImageGear%252FPdfDocuments%252FxRefVeryLargePdf.pdf/Image/Full"
        /// </code>
        /// </remarks>
        public static string[] UnencodeIdentifier(string encodedDocumentIdentifier, bool isEncoded = true)
        {
            string[] retDocIndentifier = new string[2];
            try
            {
                string docId = string.Empty;
                if (isEncoded)
                {
                    // If it is the not_set token then check to see if it is in the QueryParameters 
                    // Otherwise any '/' or '?' will be misinterpreted as part of the URI template parsing
                    if (encodedDocumentIdentifier == Constants.QUERYSET_DOCUMENT_URI_TOKEN)
                    {
                        string parm = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters[Constants.PARAMETER_DOCID];
                        if (!string.IsNullOrEmpty(parm))
                        {
                            // Trim off any leading '/'
                            if (parm.StartsWith("/"))
                                docId = UriCoder.UnEncode(parm.Substring(1));
                            else
                                docId = parm;
                        }
                    }
                    else
                        // Only decode once 
                        // If there is an actual parameter placeholder for the document id. 
                        // then do unencoding, otherwise if all parameters are on the query string, then
                        // do not unencode. The encodedDocumentIdentifier will be the set to the non-encoding
                        // parameter place holder 
                        docId = UriCoder.UnEncode(encodedDocumentIdentifier);
                }
                else
                    // WCF URL Decode|UriTemplateMatch was previously applied to the encodedDocumentIdentifier
                    // So we do not need to decode it again.
                    docId = encodedDocumentIdentifier;

                string parseToken = ImageDataProviderManager.ParseToken;

                if (!string.IsNullOrEmpty(docId))
                {
                    if (!string.IsNullOrEmpty(parseToken))
                    {
                        // Split the string, 
                        int i = docId.IndexOf(parseToken, StringComparison.Ordinal);
                        if (i < 0)
                            retDocIndentifier[0] = docId;
                        else
                        {
                            if (i > 0)
                                retDocIndentifier[0] = docId.Substring(i + parseToken.Length);
                            retDocIndentifier[1] = docId.Remove(i);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot unencode Identifier {0}, because of {1}", encodedDocumentIdentifier, e.Message);
                CHTracer.Default.Error(-1,SErr);
            }
            return retDocIndentifier;
        }

        private static string[] UnencodeUrlOrId(string SURLOrDocID)
        {
            string[] retDocIndentifier = new string[2];
            try
            {
                string docId = SURLOrDocID;
                // If it is the not_set token then take it from the QueryParameters 
                // Otherwise any '/' or '?' will be misinterpreted as part of the URI template parsing
                if (SURLOrDocID == Constants.QUERYSET_DOCUMENT_URI_TOKEN)
                    docId = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters[Constants.PARAMETER_DOCID];

                // Trim off any leading '/'
                if (docId.StartsWith("/"))
                    docId = UriCoder.UnEncode(docId.Substring(1));
                else
                    docId = UriCoder.UnEncode(docId);

                string parseToken = ImageDataProviderManager.ParseToken;

                if (!string.IsNullOrEmpty(docId))
                {
                    if (!string.IsNullOrEmpty(parseToken))
                    {
                        // Split the string, 
                        int i = docId.IndexOf(parseToken, StringComparison.Ordinal);
                        if (i < 0)
                            retDocIndentifier[0] = docId;
                        else
                        {
                            if (i > 0)
                                retDocIndentifier[0] = docId.Substring(i + parseToken.Length);
                            retDocIndentifier[1] = docId.Remove(i);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot unencode Identifier {0}, because of {1}", SURLOrDocID, e.Message);
                CHTracer.Default.Error(-1,SErr);
            }
            return retDocIndentifier;
        }

        /// <summary>
        /// Get the Full Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <returns>A Stream containing the full page</returns>
        /// <remarks>
        /// This method is a REST based call that supports the SVS API version 1 Full page GET.
        /// </remarks>
        public Stream IgDocumentFullPage(string encodedDocumentIdentifier,
                                                  string pageNumber)
        {
            CHTracer.Default.Verbose(string.Format("REST: IG Full Page"));
            int nPage = 0;
            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);

            // Update the query string to include ImageGear default quality and scale.
            NameValueCollection query = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            if (query == null)
                query = new NameValueCollection();

            if (query[Constants.PARAMETER_SCALE] == null)
                query.Add(Constants.PARAMETER_SCALE, Constants.DEFAULTS_SCALE);
            if (query[Constants.PARAMETER_QUALITY] == null)
                query.Add(Constants.PARAMETER_QUALITY, Constants.DEFAULTS_QUALITY);

            query.Add(Constants.PARAMETER_ACTION_NAME, ImageAction.Full.ToString());

            return _getImage(encodedDocumentIdentifier, nPage, query);
        }
        /// <summary>
        /// Get the Thumbnail Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="width">The width in pixels of the destination image.</param>
        /// <param name="height">The height in pixels of the destination image.</param>
        /// <returns>A Stream containing the thumbnail</returns>
        /// <remarks>
        /// This method is a REST based call that returns the entire window of the requested page in pixel dimension. The pixel
        /// dimensions could be set by the caller through the query parameters and would default to the ImageGear external defaults.
        /// </remarks>
        public Stream IgDocumentThumbnailPage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string width,
                                                  string height)
        {
            int nPage = 0;
            int.TryParse(pageNumber, out nPage);

            // Update the query string to include ImageGear default quality and scale.
            NameValueCollection query = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            if (query == null)
                query = new NameValueCollection();

            if (query[Constants.PARAMETER_SCALE] == null)
                query.Add(Constants.PARAMETER_SCALE, Constants.DEFAULTS_SCALE);
            if (query[Constants.PARAMETER_QUALITY] == null)
                query.Add(Constants.PARAMETER_QUALITY, Constants.DEFAULTS_QUALITY);

            query.Add(Constants.PARAMETER_WIDTH, width);
            query.Add(Constants.PARAMETER_HEIGHT, height);
            query.Add(Constants.PARAMETER_ACTION_NAME, ImageAction.Thumbnail.ToString());

            return _getImage(encodedDocumentIdentifier, nPage, query);
        }
        /// <summary>
        /// Get the Scale Crop Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="x">The x offset of the crop bounding box.</param>
        /// <param name="y">The y offset of the crop bounding box.</param>
        /// <param name="width">The width of the crop bounding box.</param>
        /// <param name="height">The height of the crop bounding box.</param>
        /// <returns>A Stream containing the crop content.</returns>
        public Stream IgDocumentScaleCropPage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string x,
                                                  string y,
                                                  string width,
                                                  string height)
        {
            int nPage = 0;
            bool bParsedInt = int.TryParse(pageNumber, out nPage);

            // Update the query string to include ImageGear default quality and scale.
            NameValueCollection query = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            if (query == null)
                query = new NameValueCollection();

            if (query[Constants.PARAMETER_SCALE] == null)
                query.Add(Constants.PARAMETER_SCALE, Constants.DEFAULTS_SCALE);
            if (query[Constants.PARAMETER_QUALITY] == null)
                query.Add(Constants.PARAMETER_QUALITY, Constants.DEFAULTS_QUALITY);

            query.Add(Constants.PARAMETER_CROP_X, x);
            query.Add(Constants.PARAMETER_CROP_Y, y);
            query.Add(Constants.PARAMETER_WIDTH, width);
            query.Add(Constants.PARAMETER_HEIGHT, height);
            query.Add(Constants.PARAMETER_ACTION_NAME, ImageAction.ScaleCrop.ToString());

            return _getImage(encodedDocumentIdentifier, nPage, query);
        }

        /// <summary>
        /// Get the Full Page Windows application/octect-stream contents. 
        /// This version ensures it Windows application/octect-stream since it is a ".svc" endpoint.
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="quality">The JPEG quality to use from 1 to 100.</param>
        /// <returns>A Stream containing the full page</returns>
        /// <remarks>
        /// This method is a REST based call that supports the Legacy SVS interface version One Full page GET. Unlike the SVC version 2
        /// REST API calls, all of the parameter are passed in the URI and not as additional parameters in the bounding query string. Most 
        /// apis here in a are not .../Document/XXX?Quality="..".
        /// </remarks>
        public Stream GetDocumentFullPage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string quality)
        {
            int nPage = 0;
            int nQuality = 1;
            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);
            if (!string.IsNullOrEmpty(quality))
                int.TryParse(quality, out nQuality);

            return _getImageFullpage(encodedDocumentIdentifier,
                                  nPage,
                                  nQuality);
        }
        /// <summary>
        /// Get the Scale Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="quality">The JPEG quality to use from 1 to 100.</param>
        /// <param name="scale">The scale factor of the image being queried.</param>
        /// <returns>A Stream containing the scaled page</returns>
        public Stream GetDocumentScalePage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string scale,
                                                  string quality)
        {
            int nPage = 0;
            int nQuality = 1;
            double dScale = 0;

            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);
            if (!string.IsNullOrEmpty(quality))
                int.TryParse(quality, out nQuality);
            if (!string.IsNullOrEmpty(scale))
                dScale = Parse_Double(scale, 1);
            dScale /= SCALE_DENOMINATOR;

            return _getImageScale(encodedDocumentIdentifier,
                                  nPage,
                                  nQuality,
                                  dScale);
        }
        /// <summary>
        /// Get the Thumbnail Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="quality">The JPEG quality to use from 1 to 100.</param>
        /// <param name="width">The width in pixels of the destination image.</param>
        /// <param name="height">The height in pixels of the destination image.</param>
        /// <returns>A Stream containing the thumbnail</returns>
        /// <remarks>
        /// This method is a REST based call that supports the Legacy SVS interface version One Thumbnail GET. Unlike the SVC version 2
        /// REST API calls, all of the parameter are passed in the URI and not as additional parameters in the bounding query string. Most 
        /// apis here in a are not .../Document/XXX?Quality="..".
        /// </remarks>
        public Stream GetDocumentThumbnailPage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string width,
                                                  string height,
                                                  string quality)
        {
            int nPage = 0;
            int nQuality = 1;
            int nWidth = 0, nHeight = 0;

            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);
            if (!string.IsNullOrEmpty(quality))
                int.TryParse(quality, out nQuality);
            if (!string.IsNullOrEmpty(width))
                int.TryParse(width, out nWidth);
            if (!string.IsNullOrEmpty(height))
                int.TryParse(height, out nHeight);

            return _getImageThumb(encodedDocumentIdentifier,
                                  nPage,
                                  nQuality,
                                  nWidth,
                                  nHeight);
        }
        /// <summary>
        /// Get the Scale Crop Page Windows application/octect-stream contents. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">The zero-based page number of the desired page.</param>
        /// <param name="quality">The JPEG quality to use from 1 to 100.</param>
        /// <param name="scale">The scale factor of the image being queried.</param>
        /// <param name="x">The x offset of the crop bounding box.</param>
        /// <param name="y">The y offset of the crop bounding box.</param>
        /// <param name="width">The width of the crop bounding box.</param>
        /// <param name="height">The height of the crop bounding box.</param>
        /// <returns>A Stream containing the cropped page</returns>
        /// <remarks>
        /// This method is a REST based call that supports the Legacy SVS interface version One Crop GET. Unlike the SVC version 2
        /// REST API calls, all of the parameter are passed in the URI and not as additional parameters in the bounding query string. Most 
        /// apis here in a are not .../Document/XXX?Quality="..".
        /// </remarks>
        public Stream GetDocumentScaleCropPage(string encodedDocumentIdentifier,
                                                  string pageNumber,
                                                  string scale,
                                                  string x,
                                                  string y,
                                                  string width,
                                                  string height,
                                                  string quality)
        {
            int nPage = 0;
            int nQuality = 1;
            double dScale = 1;
            float fWidth = 0, fHeight = 0, fX = 0, fY = 0;

            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);
            if (!string.IsNullOrEmpty(quality))
                int.TryParse(quality, out nQuality);
            if (!string.IsNullOrEmpty(scale))
                dScale = Parse_Double(scale,1);
            if (!string.IsNullOrEmpty(width))
                fWidth = Parse_Float(width);
            if (!string.IsNullOrEmpty(height))
                fHeight = Parse_Float(height);
            if (!string.IsNullOrEmpty(x))
                fX = Parse_Float(x);
            if (!string.IsNullOrEmpty(y))
                fY = Parse_Float(y);
            dScale /= SCALE_DENOMINATOR;
            
            return _getImageCrop(encodedDocumentIdentifier,
                                  nPage,
                                  nQuality,
                                  dScale,
                                  fWidth, fHeight,
                                  fX, fY);
        }

        /// <summary>
        /// Get the page's attributes as determined by the ImageGear API's.
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageNumber">Page number to request page information for. Zero relative.</param>
        /// <returns>An XML rest RESPONSE with the PageAttributes XML format.</returns>
        /// <remarks>
        /// This method is a REST based call that supports the Legacy SVS interface version One which has an obvious pitfall
        /// that they do not return usable JSON or XML.
        /// </remarks>
        public ImageAttributes GetDocumentPageAttributes(string encodedDocumentIdentifier,
                                                  string pageNumber)
        {
            int nPage = 0;
            ImageAttributes oAttributes = null;
            string[] docID = UnencodeIdentifier(encodedDocumentIdentifier);

            if (!string.IsNullOrEmpty(pageNumber))
                int.TryParse(pageNumber, out nPage);

            try
            {
                List<string> sInfo = _getImageInfo(encodedDocumentIdentifier, nPage);

                if (sInfo == null || sInfo.Count < 10)
                {
                    if (WebOperationContext.Current.OutgoingResponse.StatusCode != HttpStatusCode.NotFound)
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Gone;
                    if (sInfo != null)
                        CHTracer.Default.Error(-1,
                            string.Format(CultureInfo.InvariantCulture, "Unable to find enough page info {0}\nfor {1} page {2}",
                                            sInfo.Count, docID[0], nPage));
                    return oAttributes;
                }

                if (!string.IsNullOrEmpty(sInfo[6]))
                    sInfo[6] = sInfo[6].Replace('?', ',');

                oAttributes = new ImageAttributes(sInfo[0], sInfo[1], sInfo[2], 
                                                   sInfo[3], sInfo[4], sInfo[5], 
                                                   sInfo[6], sInfo[7], sInfo[8]);
                WebOperationContext.Current.OutgoingResponse.ContentType = sInfo[9];
                _setResponseCache(300);

            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot find the image file : {0} Page {1}, because of {2}", docID, nPage, e.Message);
                CHTracer.Default.Error(-1,SErr);
                // Since Get Information is so common, pound it on a 500 eror because clients call for it
                // everytime a page or document is loaded. This reduces the effect of the loop once something
                // is wrong.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }

            return oAttributes;
        }
        /// <summary>
        /// Uploads a stream of bytes to the server and names them.
        /// </summary>
        /// <param name="dataStream">The stream of bytes to upload</param>
        /// <returns></returns>
        /// <remarks>If the server is configured to detect the format, an uploaded stream that is not a 
        /// known format is rejected.</remarks>
        /// <example>
        /// Version 1 REST api would use the .svs reference. 
        /// URI Format http://localhost/ImageGearOnlineSVS/ImageGear.svs/Upload
        /// Version 2 REST api uses the .svc reference.
        /// URI Format http://localhost/ImageGearOnlineSVS/ImageGear.svc/Upload
        /// </example>
        public Stream UploadData(Stream dataStream)
        {
            string SEncoding = DataProviderParameters.ReadConfigValue("ImageEncoding");
            LICENSE_TYPE eLicense =
                (string.IsNullOrEmpty(SEncoding) || 
                 SEncoding == "default") ? LICENSE_TYPE.ENTERPRISE :
                (SEncoding == "uuencode") ? LICENSE_TYPE.DEVELOPMENT : LICENSE_TYPE.DEFAULT;
            if (LICENSE_TYPE.DEFAULT != eLicense)
            {
                string SMarkup = DataProviderParameters.ReadConfigValue("UploadProvider");
                string SMode = DataProviderParameters.ReadConfigValue("UploadMode");
                return S(_upload(SMarkup, eLicense, SMode, dataStream));
            }
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            // This should be caught by the service level filter
            return S("Upload Not Supported.");
        }
        /// <summary>
        /// Get the scripted art that is associated with this particular document page. The 
        /// service and DataProviderParameters will be used to locate the correct document art.
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="pageNumber"></param>
        /// <returns>Art infomation stream for the specified document.</returns>
        /// <remarks>This method is a REST based call that supports the Legacy SVS interface version One 
        /// which has an obvious pitfall that they do not return usable JSON or XML.</remarks>
        public AnnotationArtPage GetDocumentPageAnnotations(string encodedDocumentIdentifier, string pageNumber)
        {
            List<AnnotationMark> rm = null;
            string[] document = {HttpUtility.UrlDecode(encodedDocumentIdentifier), null};
            int nPage = 0;
            try
            {
                if(int.TryParse(pageNumber, out nPage))
                {
                    document = UnencodeIdentifier(encodedDocumentIdentifier);
                    ArtConnection ac = new ArtConnection((string.IsNullOrEmpty(document[1]) ? DataProviderParameters.ReadConfigValue("UploadProvider") : document[1]));
                    rm = ac.ReadMarks(document[0], nPage);
                }
            }
            catch (ImGearException x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to locate art for {0} because of data error {1}, {2}", 
                                            document[0], x.ErrorCode.ToString(), x.Message);
                CHTracer.Default.Error(-1, serr);
                _ImGearHeaders(x);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
            catch (Exception x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to locate art because of {0}",
                                                x.Message);
                CHTracer.Default.Error(-1, serr);
                _headers(x);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
            _setResponseCache(0);
            AnnotationArtPage a = new AnnotationArtPage();
            a.m = rm;
            return a;
        }
        /// <summary>
        /// Create a new document page annotation (mark) and return back the identity of the new mark, -1 for error
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="pageNumber"></param>
        /// <param name="art"></param>
        /// <returns></returns>
        /// <remarks>This method is a REST based call that supports the Legacy SVS interface version One 
        /// which has an obvious pitfall that they do not return usable JSON or XML.</remarks>
        public int NewDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, AnnotationArtPage art)
        {
            int retCode = -4;
            string[] document = { HttpUtility.UrlDecode(encodedDocumentIdentifier), null };
            try
            {
                int nPage = 0;
                if (int.TryParse(pageNumber, out nPage))
                {
                    document = UnencodeIdentifier(encodedDocumentIdentifier);
                    ArtConnection ac = new ArtConnection((string.IsNullOrEmpty(document[1]) ? DataProviderParameters.ReadConfigValue("UploadProvider") : document[1]));
                    retCode = (int)ac.WriteMarks(document[0], nPage, art.m);
                }
            }
            catch (ImGearException x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save art for {0} because of data error {1}, {2}",
                                                document[0], x.ErrorCode.ToString(), x.Message);
                CHTracer.Default.Error(-1, serr);
                _ImGearHeaders(x);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save art because of {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                _headers(e);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            if (retCode < 0)
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotModified;
            return retCode;
        }
        /// <summary>
        /// Update the annotations (search scripted and create new) for the page specified and return back the Identities of
        /// the newly create annotations in order tothe annotations in the incoming payload. -1 for error
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="pageNumber"></param>
        /// <param name="art"></param>
        /// <returns></returns>
        public int SetDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, AnnotationArtEdits art)
        {
            int retCode = -4;
            string[] document = { HttpUtility.UrlDecode(encodedDocumentIdentifier), null };
            try
            {
                int nPage = 0;
                if (int.TryParse(pageNumber, out nPage))
                {
                    document = UnencodeIdentifier(encodedDocumentIdentifier);
                    ArtConnection ac = new ArtConnection((string.IsNullOrEmpty(document[1]) ? DataProviderParameters.ReadConfigValue("UploadProvider") : document[1]));
                    List<int> deletions = null;
                    if (null != art.d && 0 < art.d.Count)
                    {
                        deletions = new List<int>();
                        foreach(AnnotationMark d in art.d)
                        {
                            if (!string.IsNullOrEmpty(d.Mi))
                            {
                                int r;
                                if (!int.TryParse(d.Mi, out r))
                                {
                                    string serr = string.Format(CultureInfo.InvariantCulture, "Skipping invalid deletion identifier {0}", d.Mi.ToString());
                                    CHTracer.Default.Error(-1, serr);
                                    break;
                                }
                                deletions.Add(r);
                            }
                            else
                            {
                                string serr = string.Format(CultureInfo.InvariantCulture, "Skipping empty deletion identifier");
                                CHTracer.Default.Error(-1, serr);
                                break;
                            }
                        }
                    }
                    retCode = (int)ac.WriteMarks(document[0], nPage, art.a, art.m, deletions);
                }
            }
            catch (ImGearException x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save art for {0} because of data error {1}, {2}",
                                                document[0], x.ErrorCode.ToString(), x.Message);
                CHTracer.Default.Error(-1, serr);
                _ImGearHeaders(x);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save art because of {0}",
                                                e.Message);
                CHTracer.Default.Error(-1, serr);
                _headers(e);
            }
            if (retCode < 0)
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotModified;
            return retCode;
        }
        /// <summary>
        /// Update the indicated annotation and return the identity of the annotation, -1 if there is an Error
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="pageNumber"></param>
        /// <param name="identity"></param>
        /// <param name="art"></param>
        /// <returns></returns>
        /// <remarks>This method is a REST based call that supports the Legacy SVS interface version One 
        /// which has an obvious pitfall that they do not return usable JSON or XML.</remarks>
        public int UpdateDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, string identity, SingleAnnotationMark art)
        {
            int retCode = 0;
            string[] document = { HttpUtility.UrlDecode(encodedDocumentIdentifier), null };
            try
            {
                int nPage = 0;
                if (int.TryParse(pageNumber, out nPage))
                {
                    document = UnencodeIdentifier(encodedDocumentIdentifier);
                    ArtConnection ac = new ArtConnection((string.IsNullOrEmpty(document[1]) ? DataProviderParameters.ReadConfigValue("UploadProvider") : document[1]));
                    List<AnnotationMark> marks = new List<AnnotationMark>();
                    marks.Add(art.m);
                    retCode = (int)ac.WriteMarks(document[0], nPage, null, marks, null);
                }
            }
            catch (ImGearException x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save single art for {0} because of data error {1}, {2}",
                                                document[0], x.ErrorCode.ToString(), x.Message);
                CHTracer.Default.Error(-1, serr);
                _ImGearHeaders(x);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to save single art because of {0}",
                                                e.Message);
                CHTracer.Default.Error(-1, serr);
                _headers(e);
            }
            if (retCode < 0)
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotModified;
            return retCode;
        }
        /// <summary>
        /// Delete the specified annotation from the ImageGear ART package and return back 1 for Success 0 
        /// for nothing to delete and -1 for error;
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="pageNumber"></param>
        /// <param name="identity"></param>
        /// <returns></returns>
        /// <remarks>This method is a REST based call that supports the Legacy SVS interface version One 
        /// which has an obvious pitfall that they do not return usable JSON or XML.</remarks>
        public int DeleteDocumentPageArtJson(string encodedDocumentIdentifier, string pageNumber, string identity)
        {
            int retCode = 0;
            int nIdentity = 0;
            string[] document = { HttpUtility.UrlDecode(encodedDocumentIdentifier), null };
            try
            {
                int nPage = 0;
                if (int.TryParse(pageNumber, out nPage))
                {
                    document = UnencodeIdentifier(encodedDocumentIdentifier);
                    if (string.IsNullOrEmpty(document[1]))
                        document[1] = DataProviderParameters.ReadConfigValue("UploadProvider");
                    ArtConnection ac = new ArtConnection(document[1]);
                    List<int> deletions = new List<int>(1);
                    if(int.TryParse(identity, out nIdentity))
                    {
                        deletions.Add(nIdentity);
                        retCode = (int)ac.WriteMarks(document[0], nPage, null, null, deletions);
                    }
                    else
                        // This makes the code "fall through" the Web status will be set
                        // below and someone with a clue can decideph hwo to fix this problem.
                        retCode = -1;
                }
            }
            catch (ImGearException x)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to delete single art for {0} because of data error {1}, {2}",
                                                document[0], x.ErrorCode.ToString(), x.Message);
                CHTracer.Default.Error(-1, serr);
                _ImGearHeaders(x);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Unable to delete single art because of {0}",
                                                e.Message);
                CHTracer.Default.Error(-1, serr);
                _headers(e);
            }
            if (retCode < 0)
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotModified;
            return retCode;
        }

        /// <summary>
        /// Return the list of all MarkupLayers for this document.
        /// </summary>
        /// <param name="encodedDocumentId">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <returns>A list of the MarkupLayers available for this document.</returns>
        /// <remarks>
        /// This method only supports Markup Data Providers.
        /// 
        /// Note: This method requires an additional call to the MarkupDataProvider to determine what annotation layers 
        /// are associated with this document.
        /// </remarks>
        public List<MarkupLayerInfo> GetMarkupLayerList(string encodedDocumentId)
        {
            string[] document = UnencodeUrlOrId(encodedDocumentId);
            var provider = document[1] != null ? ImageDataProviderManager.Providers[document[1]] : ImageDataProviderManager.DefaultProvider;            
            List<MarkupLayerInfo> infos = null;
            if (provider is MarkupImageDataProvider)
            {
                using (MarkupImageDataConnection con = (provider as MarkupImageDataProvider).OpenImageData())
                using (MarkupImageDocumentDataConnection doc = con.OpenDocument(document[0]))
                using (MarkupArtDataConnection artCon = (provider as MarkupImageDataProvider).OpenArtData())
                using (Stream stm = doc.Read())
                using (System.Transactions.TransactionScope tr = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    List<string> nativeAnnotations = _nativeAnnotationNamesList(stm);
                    artCon.UpdateNativeAnnotationLists(document[0], nativeAnnotations);
                    infos = artCon.List(document[0]);
                    tr.Complete();
                }
            }
            else if (provider == null)
            {
                CHTracer.Default.Error(-1, "Document provider {0} does not exist", document[1]);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            else
            {
                CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            return infos;
        }
        /// <summary>
        /// Processes a document in memory and returns back the names of its native annotations.
        /// </summary>
        /// <param name="sourceData">The stream of data to process.</param>
        /// <returns>The list of annotation names.</returns>
        private List<string> _nativeAnnotationNamesList(Stream sourceData)
        {
            ImageComponentData queryrequest = new ImageComponentData();
            ImGearComponent picgear = null;
            queryrequest.Action = ImageAction.GetArtMarks;
            queryrequest.ImageSourceStream = sourceData;
            queryrequest.ImageDestinationStream = new MemoryStream();
            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string s = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, s);
                    throw new HttpException(500, s);
                }
                queryrequest.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = queryrequest;
                bool bReady = picgear.ExecuteRequest();
                queryrequest.ImageDestinationStream.Seek(0, SeekOrigin.Begin);
                XmlSerializer axmls = new XmlSerializer(typeof(List<string>));
                return axmls.Deserialize(queryrequest.ImageDestinationStream) as List<string>;
            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot process names because of: {0}", e.Message);
                CHTracer.Default.Error(-1, SErr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return new List<string>();
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the requested MarkupLayer of a document.
        /// </summary>
        /// <param name="encodedDocumentId">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="markupLayerId">the corresponding layer of this document to retrieve.</param>
        /// <returns>The MarkupLayer.</returns>
        /// <remarks>
        /// This method only supports Markup Data Providers.
        /// </remarks>
        public MarkupLayer GetMarkupLayer(string encodedDocumentId, string markupLayerId)
        {
            string[] document = UnencodeUrlOrId(encodedDocumentId);
            var provider = document[1] != null ? ImageDataProviderManager.Providers[document[1]] : ImageDataProviderManager.DefaultProvider;
            MarkupLayer layer = null;
            if (provider == null)
            {
                CHTracer.Default.Error(-1, "Document provider does not exist");
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                return null;
            }
            if (provider is MarkupImageDataProvider)
            {
                try
                {
                    using (MarkupArtDataConnection con = (provider as MarkupImageDataProvider).OpenArtData())
                    using (MarkupArtDocumentDataConnection doc = con.OpenDocument(document[0], markupLayerId))
                    using (System.Transactions.TransactionScope tr = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                    using (Stream stm = doc.Read())
                    {
                        layer = MarkupLayer.StreamToMarkupLayer(stm);
                        tr.Complete();
                    }
                }
                catch (Exception err)
                {
                    CHTracer.Default.Error(-1, "Error retriving document markup for document {0}, layer {1}. \n {2}", document[0], markupLayerId, err.Message);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                }
            }
            else if (provider == null)
            {
                CHTracer.Default.Error(-1, "Document provider {0} does not exist", document[1]);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            else
            {
                CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            return layer;
        }

        /// <summary>
        /// Upload and create a BRAND NEW MarkupLayer xml document on the server and return back its unique name.
        /// </summary>
        /// <param name="encodedDocumentId">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="markupLayer">MarkupLayer to create new.</param>
        /// <returns>The unique name of the MarkupLayer created, serialized as JSON.</returns>
        /// <remarks>
        /// This method only supports Markup Data Providers.
        /// </remarks>
        public Stream UploadNewMarkupLayer(string encodedDocumentId, MarkupLayer markupLayer)
        {
            string[] document = UnencodeUrlOrId(encodedDocumentId);
            var provider = document[1] != null ? ImageDataProviderManager.Providers[document[1]] : ImageDataProviderManager.DefaultProvider;
            MemoryStream memstr = null;
            if (provider is MarkupImageDataProvider)
            {
                string name = null;
                using (MarkupArtDataConnection con = (provider as MarkupImageDataProvider).OpenArtData())
                using (MarkupArtDocumentDataConnection doc = con.OpenDocument(document[0], null))
                using (System.Transactions.TransactionScope tr = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    name = doc.Create(markupLayer.GetArtXmlStream());
                    tr.Complete();
                }
                if (null != name)
                {
                    WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=\"utf-8\"";
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                    // Need to set the response body to something other than a String or HttpExeception.
                    // For the REST interface to recognize and serialize this object by default.
                    byte[] respObject = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(new { responseObject = name }));
                    memstr = new MemoryStream();
                    memstr.Write(respObject, 0, respObject.Length);
                    long ppos = memstr.Seek(0, SeekOrigin.Begin);
                }
            }
            else if (provider == null)
            {
                CHTracer.Default.Error(-1, "Document provider {0} does not exist", document[1]);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            else
            {
                CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            return memstr;
        }

        /// <summary>
        /// Update the MarkupLayer with a new ImageGear Art ART XML annotations. This method does NOT update the annotations on the document.
        /// </summary>
        /// <param name="encodedDocumentId">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="markupLayerId">MarkupLayer name (uniqueid) to locate the MarkupLayer to update.</param>
        /// <param name="markupLayer">The the complete MarkupLayer to be updated to.</param>
        /// <remarks>
        /// This method only supports Markup Data Providers.
        /// </remarks>
        public void UpdateMarkupLayer(string encodedDocumentId, string markupLayerId, MarkupLayer markupLayer)
        {
            string[] document = UnencodeUrlOrId(encodedDocumentId);
            var provider = document[1] != null ? ImageDataProviderManager.Providers[document[1]] : ImageDataProviderManager.DefaultProvider;
            if (provider is MarkupImageDataProvider)
            {
                using (MarkupArtDataConnection con = (provider as MarkupImageDataProvider).OpenArtData())
                using (MarkupArtDocumentDataConnection doc = con.OpenDocument(document[0], markupLayerId))
                using (System.Transactions.TransactionScope tr = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    try
                    {
                        using (MemoryStream memstr = new MemoryStream())
                        {
                            global::A.EFE.C.Serialize(memstr, markupLayer.CreateServerArtDocumentXml());
                            Constants.Exchange<MemoryStream>(memstr, new MemoryStream());
                        }
                        doc.Update(markupLayer.GetArtXmlStream());
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                        tr.Complete();
                    }
                    catch (Exception err)
                    {
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                        WebOperationContext.Current.OutgoingResponse.StatusDescription = err.Message;
                    }
                }
            }
            else if (provider == null)
            {
                CHTracer.Default.Error(-1, "Document provider {0} does not exist", document[1]);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
            else
            {
                CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
            }
        }

        /// <summary>
        /// Get the document's text.
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <param name="pageStart">Page number to start text extraction. 0-relative.</param>
        /// <param name="pageEnd">Page number to end text extraction. 0-relative.</param>
        /// <returns>
        /// A stream containing the document text, or empty if not supported.
        /// </returns>
        public Stream GetDocumentPageText(string encodedDocumentIdentifier,
                                                  string pageStart,
                                                  string pageEnd)
        {
            ImGearComponent picgear = null;
            Stream textOut = new MemoryStream();
            try
            {
                ImageComponentData dataobj = new ImageComponentData();
                dataobj.Action = ImageAction.PageText;
                dataobj.QueryOptions = new NameValueCollection() { { Constants.PARAMETER_PAGE_START, pageStart }, { Constants.PARAMETER_PAGE_END, pageEnd } };
                dataobj.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
                dataobj.ImageDestinationStream = textOut;
                if(dataobj.ImageSourceStream == null)
                    throw new HttpException(400, string.Format(CultureInfo.InvariantCulture, "Cannot file the file for the URI {0}", UriCoder.UnEncode(encodedDocumentIdentifier)));

                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                    throw new HttpException(500, string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString()));
                dataobj.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = dataobj;
                picgear.ExecuteRequest();
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
            }
            catch (HttpException x)
            {
                CHTracer.Default.Error(-1,"Get Document Page Text Exception httpStatusCode:{0}", x.Message);
                WebOperationContext.Current.OutgoingResponse.StatusCode = (HttpStatusCode)(Enum.IsDefined(typeof(HttpStatusCode), x.GetHttpCode()) ? x.GetHttpCode() : 400);
                textOut.Dispose();
                return null;
            }
            catch (System.Exception x)
            {
                CHTracer.Default.Error(-1, "Get Document Page Text plead for {0} between page {1} and page {2} for exception {3}", UnencodeIdentifier(encodedDocumentIdentifier),
                                                                          pageStart, pageEnd, x.Message);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                textOut.Dispose();
                return null;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }

            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=\"utf-8\"";

            return textOut;
        }
        /// <summary>
        /// Get a service description in an XHTML response stream, or a stream with a 'topic' description.
        /// </summary>
        /// <param name="serviceInformation">NULL for service, <c>topic</c> for any named (server implemented) service action.</param>
        /// <returns>XHTML firmatted response stream.</returns>
        public Stream ServiceQuery(string serviceInformation)
        {
            return _sendServiceResponse(serviceInformation);
        }

        /// <summary>
        /// Upload a byte stream to a specific ImageGearDataProvider under a newly generated name.
        /// </summary>
        /// <param name="SMarkupProvider">The system name of the data provider, or empty for the default provider.</param>
        /// <param name="eLicense">The transfer encoding of the uploaded content.</param>
        /// <param name="SMode">The option passed to the image data provider when the document is opened.</param>
        /// <param name="dataStream">The content to upload as a document.</param>
        /// <returns>The name of the new document, or an error code.</returns>
        internal static string _upload(string SMarkupProvider, LICENSE_TYPE eLicense,
                                     string SMode, Stream dataStream)
        {
            try
            {
                byte[] content = _streamToBytes(dataStream);
                //UTF-8
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/plain;charset=UTF-8";
                if (null == content)
                {
                    string SReason = "100";
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                    WebOperationContext.Current.OutgoingResponse.ContentLength = SReason.Length;
                    CHTracer.Default.Error(-1, "DATA ERROR: " + SReason);
                    return SReason;
                }
                else if (content.Length != WebOperationContext.Current.IncomingRequest.ContentLength)
                {
                    string SReason = "101";
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.LengthRequired;
                    WebOperationContext.Current.OutgoingResponse.ContentLength = SReason.Length;
                    CHTracer.Default.Error(-1, "DATA ERROR: " + SReason);
                    return SReason;
                }
                MemoryStream ms = null;
                if(LICENSE_TYPE.ENTERPRISE == eLicense)
                {
                    // This is only problem if the received stream was converted 
                    // to base64 by js.
                    ms = Constants._bytesToStream(UriCoder.Unpack(content));
                }
                else
                { 
                    ms = Constants._bytesToStream(content);
                }
                content = null;

                // Reject the upload when its format cannot be detected.
                string SEncryptionMode = System.Configuration.ConfigurationManager.AppSettings["UploadSecure"];

                if (!string.IsNullOrEmpty(SEncryptionMode))
                {
                    if (SEncryptionMode.ToLower() == "default")
                    {
                        if (ImGearFormats.UNKNOWN == _Detect(ms))
                        {
                            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                            return "200";
                        }
                    }
                }

                ProviderBase provider;
                if (!string.IsNullOrEmpty(SMarkupProvider))
                    provider = ImageDataProviderManager.Providers[SMarkupProvider];
                else
                    provider = ImageDataProviderManager.DefaultProvider;

                string SName = _postName();

                if (provider is MarkupImageDataProvider)
                {
                    using (MarkupImageDocumentDataConnection doc = (provider as MarkupImageDataProvider).OpenImageData().OpenDocument(SName))
                    using (System.Transactions.TransactionScope ats = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                    {
                        ms.Seek(0, System.IO.SeekOrigin.Begin);
                        doc.Create(ms);
                        ats.Complete();
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                        CHTracer.Default.Information("REST Service Upload document as " + SName);
                    }
                    return SName;
                }
                if (provider is ImageDataProvider)
                {
                    ImageDataProvider imgProvider = provider as ImageDataProvider;
                    using (ImageDocumentDataConnection doc = imgProvider.OpenImageData().OpenDocument(imgProvider.FindIdentifier(SName), SMode))
                    using (System.Transactions.TransactionScope ats = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                    {
                        ms.Seek(0, System.IO.SeekOrigin.Begin);
                        doc.Create(ms);
                        ats.Complete();
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.OK;
                        CHTracer.Default.Information("REST Service Upload document as " + SName);
                    }
                    return SName;
                }
                CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                return "300";
            }
            catch (System.Exception reason)
            {
                CHTracer.Default.Error(-1, string.Format(CultureInfo.InvariantCulture, "Upload REST Exception {0}", reason.Message));
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return "500";
            }
        }
        /// <summary>
        /// Get a document from the dataprovider, possibly with dataProviderName and convert the 
        /// page, quality and scale request into a data stream.
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="nPage"></param>
        /// <param name="queryOptions"></param>
        /// <returns></returns>
        internal static Stream _getImage(string encodedDocumentIdentifier, 
                                        int nPage,
                                        NameValueCollection queryOptions)
        {
            int nQuality = 85;
            double dScale = 1;
            ImageComponentData imageRequest = new ImageComponentData();
            ImGearComponent picgear = null;
            Stream imageStream = null;

            string quality = queryOptions[Constants.PARAMETER_COMPRESSION] != null ? queryOptions[Constants.PARAMETER_COMPRESSION].ToLower() : Constants.DEFAULTS_COMPRESSION;
            string action = queryOptions[Constants.PARAMETER_ACTION_NAME];

            switch(action)
            {
                case Constants.ACTION_FULL_IMAGE:
                    int.TryParse(queryOptions[Constants.PARAMETER_QUALITY], out nQuality);

                    dScale = Parse_Double(queryOptions[Constants.PARAMETER_SCALE], 1);
                    if (dScale == 1 || dScale == 0)
                        imageRequest.Action = ImageAction.Full;
                    else if (quality.StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                    {
                        // Lossless forbids scaling.
                        string serr = string.Format(CultureInfo.InvariantCulture, "Upsizing is not allow in 'lossless' mode.");
                        CHTracer.Default.Error(-1, serr);
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                        return null;
                    }
                    else
                        imageRequest.Action = ImageAction.Scale;
                break;

                case Constants.ACTION_IMAGE_THUMBNAIL:
                    if (quality.StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                    {
                        // Lossless forbids thumabnaling.
                        string serr = string.Format(CultureInfo.InvariantCulture, "Image thumbnail is not allow in 'lossless' mode.");
                        CHTracer.Default.Error(-1, serr);
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                        return null;
                    }

                    int.TryParse(queryOptions[Constants.PARAMETER_QUALITY], out nQuality);
                    dScale = Parse_Double(queryOptions[Constants.PARAMETER_SCALE], 1);
                    int width, height;
                    bool bParsedW = int.TryParse(queryOptions[Constants.PARAMETER_WIDTH], out width);
                    bool bParsedH = int.TryParse(queryOptions[Constants.PARAMETER_HEIGHT], out height);

                    imageRequest.Action = ImageAction.Thumbnail;
                    imageRequest.ImageThumbnail = new Size(width, height);
                break;

                case Constants.ACTION_IMAGE_SCALECROP:
                    if (quality.StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                    {
                        // Lossless forbids Crooping/
                        string serr = string.Format(CultureInfo.InvariantCulture, "Image scale and cropping is not allow in 'lossless' mode.");
                        CHTracer.Default.Error(-1, serr);
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                        return null;
                    }
                    int.TryParse(queryOptions[Constants.PARAMETER_QUALITY], out nQuality);
                    dScale = Parse_Double(queryOptions[Constants.PARAMETER_SCALE], 1);
                    float x = Parse_Float(queryOptions[Constants.PARAMETER_CROP_X]),
                          y = Parse_Float(queryOptions[Constants.PARAMETER_CROP_Y]),
                          cropWidth, cropHeight;
                    cropWidth = Parse_Float(queryOptions[Constants.PARAMETER_WIDTH]);
                    cropHeight = Parse_Float(queryOptions[Constants.PARAMETER_HEIGHT]);

                    imageRequest.Action = ImageAction.ScaleCrop;
                    imageRequest.ImageCropBox = new RectangleF(x, y, cropWidth, cropHeight);

                break;
            }

            imageRequest.PageIndex = nPage; // Zero Relative
            imageRequest.ImageQuality = nQuality;
            imageRequest.ImageScale = dScale;
            imageRequest.QueryOptions = queryOptions;
            imageRequest.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);

            if (imageRequest.ImageSourceStream == null)
            {
                return imageStream;
            }

            imageRequest.ImageDestinationStream = new MemoryStream();
            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                imageRequest.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = imageRequest;
                bool bReady = picgear.ExecuteRequest();
                imageStream = picgear.req.ImageDestinationStream;
                long npos = imageStream.Seek(0, SeekOrigin.Begin);
                WebOperationContext.Current.OutgoingResponse.ContentType = picgear.req.HttpContentType;
                bool a;
                if(bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["svsCompressContent"], out a) && a)
                {
                    if (quality.StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only compress VPE
                        if (picgear.req.HttpContentType == global::ImageGear.Web.Constants.RECOGNIZED_CONTENT_TYPES[0])
                        {
                            string encodings = WebOperationContext.Current.IncomingRequest.Headers[global::ImageGear.Web.Constants.HEADER_ACCEPT_ENCODING];
                            if (!string.IsNullOrEmpty(encodings))
                            {
                                if (encodings.ToLower().Contains("gzip"))
                                {
                                    using (MemoryStream compressedStream = new MemoryStream())
                                    {
                                        using (GZipStream gzip = new GZipStream(compressedStream, CompressionMode.Compress, true))
                                        {
                                            // Move to the end of the uncompresssed data stream and push two trailing spaces
                                            // they are  harmless in the context of vpe data.
                                            imageStream.Position = imageStream.Length;
                                            imageStream.WriteByte(0x20);
                                            imageStream.WriteByte(0x20);
                                            // Rewind to the begining and copy data stream to the gzip
                                            imageStream.Position = 0;
                                            imageStream.CopyTo(gzip);
                                            // Close the gzip to write its last block and trailer; the
                                            // compressed stream stays open.
                                            gzip.Close();
                                            // Copy bac the compress stream that just created to the
                                            // output stream.
                                            compressedStream.Position = 0;
                                            imageStream.Position = 0;
                                            compressedStream.CopyTo(imageStream);
                                            imageStream.Position = 0;
                                            imageStream.SetLength(compressedStream.Length);
                                        }
                                    }
                                    WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Encoding", "gzip");
                                    WebOperationContext.Current.OutgoingResponse.Headers.Add("Vary", global::ImageGear.Web.Constants.HEADER_ACCEPT_ENCODING);
                                }
                            }
                        }
                    }
                }

                _setResponseCache(300);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Cannot load because of : {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }

            CHTracer.Default.Verbose(string.Format("REST IMAGE STREAM {0} SIZE: {1} BYTES", (imageStream == null ? "Null" : imageStream.GetType().ToString()), (imageStream == null ? "Null" : imageStream.Length.ToString())));

            return imageStream;
        }
        /// <summary>
        /// Get the document type per IntermediateDocumentInformation.
        /// </summary>
        /// <param name="dataStream">The application/octect-stream of the document
        /// submitted as a part of the URL parameters list.</param>
        /// <returns>Returns API defined supported format or ImGearFormats.UNKNOWN.</returns>
        internal static ImGearFormats _Detect(Stream dataStream)
        {
            ImageComponentData imageRequest = new ImageComponentData();
            ImGearComponent picgear = null;
            imageRequest.Action = ImageAction.QueryDocumentFormat;
            imageRequest.ImageSourceStream = dataStream;
            imageRequest.ImageDestinationStream = new MemoryStream();
            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                imageRequest.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = imageRequest;
                picgear.ExecuteRequest();
                if (null == imageRequest.ImageDestinationStream)
                    return ImGearFormats.UNKNOWN;

                long npos = imageRequest.ImageDestinationStream.Seek(0, SeekOrigin.Begin);
                IntermediateDocumentInformation rm = new IntermediateDocumentInformation(imageRequest.ImageDestinationStream);
                return (ImGearFormats) rm.formatId;
            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot process names because of: {0}", e.Message);
                CHTracer.Default.Error(-1, SErr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return ImGearFormats.UNKNOWN;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the full image of the requested document page.
        /// </summary>
        internal static Stream _getImageFullpage(string encodedDocumentIdentifier, int nPage,
                                                    int nQuality)
        {
            ImageComponentData imageRequest = new ImageComponentData();
            ImGearComponent picgear = null;
            Stream imageStream = null;

            imageRequest.Action = ImageAction.Full;
            imageRequest.PageIndex = nPage; // Zero Relative
            imageRequest.ImageQuality = nQuality;
            imageRequest.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
            if (imageRequest.ImageSourceStream == null)
            {
                return imageStream;
            }
            imageRequest.ImageDestinationStream = new MemoryStream();
            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                imageRequest.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = imageRequest;
                picgear.ExecuteRequest();
                imageStream = picgear.req.ImageDestinationStream;
                imageStream.Seek(0, SeekOrigin.Begin);
                WebOperationContext.Current.OutgoingResponse.ContentType = picgear.req.HttpContentType;
                _setResponseCache(300);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Cannot load because of : {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            return imageStream;
        }

        internal static Stream _getImageScale(string encodedDocumentIdentifier, int nPage,
                                        int nQuality, double dScale)
        {
            Stream imStm = null;
            ImageComponentData comData = new ImageComponentData();
            ImGearComponent picgear = null;

            comData.Action = ImageAction.Scale;
            comData.PageIndex = nPage; // Zero Relative
            comData.ImageQuality = nQuality;
            comData.ImageScale = dScale;
            comData.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
            if (comData.ImageSourceStream == null)
            {
                return imStm;
            }
            try
            {
                if (DataProviderParameters.ReadConfigValue(Constants.PARAMETER_COMPRESSION).ToLower().StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase)
                    && dScale != 1.0 && dScale != 0.0)
                {
                    // Lossless forbids scaling
                    string serr = string.Format(CultureInfo.InvariantCulture, "Image scaling is not allow in 'lossless' mode.");
                    CHTracer.Default.Error(-1, serr);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                    return null;
                }
            }
            catch { }
            comData.ImageDestinationStream = new MemoryStream();

            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                comData.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = comData;
                bool bReady = picgear.ExecuteRequest();
                imStm = picgear.req.ImageDestinationStream;
                imStm.Seek(0, SeekOrigin.Begin);
                WebOperationContext.Current.OutgoingResponse.ContentType = picgear.req.HttpContentType;
                _setResponseCache(300);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Cannot process : {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            return imStm;
        }
        internal static Stream _getImageThumb(string encodedDocumentIdentifier, int nPage,
                                                  int nQuality, int width, int height)
        {
            Stream imStm = null;
            ImageComponentData comData = new ImageComponentData();
            ImGearComponent picgear = null;

            comData.Action = ImageAction.Thumbnail;
            comData.PageIndex = nPage; // Zero Relative
            comData.ImageQuality = nQuality;
            comData.ImageThumbnail = new Size(width, height);

            if (DataProviderParameters.ReadConfigValue(Constants.PARAMETER_COMPRESSION) != null)
            {
                if (DataProviderParameters.ReadConfigValue(Constants.PARAMETER_COMPRESSION).ToLower().StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                {
                    // Lossless forbids thumabnaling.
                    string serr = string.Format(CultureInfo.InvariantCulture, "Image thumbnail is not allow in 'lossless' mode.");
                    CHTracer.Default.Error(-1, serr);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                    return null;
                }
            }

            comData.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
            // Test for an existing file and return 404 eariler.
            if (comData.ImageSourceStream == null)
            {
                return imStm;
            }
            comData.ImageDestinationStream = new MemoryStream();
            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                comData.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = comData;
                picgear.ExecuteRequest();
                imStm = picgear.req.ImageDestinationStream;
                long npos = imStm.Seek(0, SeekOrigin.Begin);
                WebOperationContext.Current.OutgoingResponse.ContentType = picgear.req.HttpContentType;
                _setResponseCache(300);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Cannot process : {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            return imStm;
        }
        internal static Stream _getImageCrop(string encodedDocumentIdentifier, int nPage,
                                                  int nQuality, double dScale, float width, float height,
                                                  float x, float y)
        {
            Stream imStm = null;
            ImageComponentData comData = new ImageComponentData();
            ImGearComponent picgear = null;

            comData.Action = ImageAction.ScaleCrop;
            comData.PageIndex = nPage; // Zero Relative
            comData.ImageQuality = nQuality;
            comData.ImageScale = dScale;
            comData.ImageCropBox = new RectangleF(x, y, width, height);
            comData.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
            try
            {
                if (DataProviderParameters.ReadConfigValue(Constants.PARAMETER_COMPRESSION).ToLower().StartsWith(Constants.QUALITY_LOSSLESS_TOKEN, StringComparison.OrdinalIgnoreCase))
                {
                    // Lossless forbids crooping.
                    string serr = string.Format(CultureInfo.InvariantCulture, "Image cropping is not allow in 'lossless' mode.");
                    CHTracer.Default.Error(-1, serr);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Forbidden;
                    return null;
                }
            }
            catch { }

            if (comData.ImageSourceStream == null)
            {
                return imStm;
            }
            comData.ImageDestinationStream = new MemoryStream();

            try
            {
                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                comData.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = comData;
                bool bReady = picgear.ExecuteRequest();
                imStm = picgear.req.ImageDestinationStream;
                imStm.Seek(0, SeekOrigin.Begin);
                WebOperationContext.Current.OutgoingResponse.ContentType = picgear.req.HttpContentType;
                _setResponseCache(300);
            }
            catch (System.Exception e)
            {
                string serr = string.Format(CultureInfo.InvariantCulture, "Cannot process : {0}", e.Message);
                CHTracer.Default.Error(-1, serr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }

            return imStm;
        }

        /// <summary>
        /// This method is used to used return basic information about a document. Typically, 
        /// this is information akin to what would be determined by Detect(), but can be different
        /// and more elaborate, depending on the implementation.
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <returns>Returns a stream that contains the serialized <see cref="ResponseDocumentInformation" />.</returns>
        /// <remarks>Note that ResponseDocumentInformation will not "bubble up the error codes that are found in ImageGear... This should be improved.</remarks>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/ms730929.aspx"/>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/system.net.httpstatuscode.aspx"/>
        // Its route (WebGet: GET /Document/{encodedDocumentIdentifier}/Attributes, JSON) stands on the contract,
        // IImGearService: Mono's WCF takes a route from the contract only, and refuses it in both places.
        public ResponseDocumentInformation GetDocumentInformation(string encodedDocumentIdentifier)
        {
            ImGearComponent picgear = null;
            ResponseDocumentInformation oDocInformation = null;

            try
            {
                ImageComponentData obj = new ImageComponentData();
                obj.Action = ImageAction.QueryDocumentInformation;
                obj.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
                obj.ImageDestinationStream = new MemoryStream();

                if (obj.ImageSourceStream == null)
                {
                    string sErr= string.Format(CultureInfo.InvariantCulture, "Cannot find the Source Stream from the encoded URI/Document Id {0}", UriCoder.UnEncode(encodedDocumentIdentifier));
                    CHTracer.Default.Error(-1, sErr);
                    return null;
                }

                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                obj.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = obj;
                picgear.ExecuteRequest();
                CHTracer.Default.Verbose(string.Format("Succeeded Streaming But not collection {0} with  {1} bytes", obj.ImageDestinationStream.Length, obj.ImageDestinationStream.Position));
                if (null != obj.ImageDestinationStream)
                {
                    long npos = obj.ImageDestinationStream.Seek(0, SeekOrigin.Begin);
                    IntermediateDocumentInformation oDI = new IntermediateDocumentInformation(obj.ImageDestinationStream);
                    // Client does not need to know what class
                    // the native formatId reflects.
                    oDocInformation = new ResponseDocumentInformation()
                        {
                            contentType = oDI.contentType,
                            format = oDI.format,
                            formatDescription = oDI.formatDescription,
                            formatId = oDI.formatId,
                            isRaster = oDI.isRaster,
                            isSvgCompliant = oDI.isSvgCompliant,
                            isVector = oDI.isVector,
                            pageCount = oDI.pageCount 
                         };
                }
                else
                    CHTracer.Default.Error(-1, string.Format(CultureInfo.InvariantCulture, "Streaming DocumentInformation With Null "));
                obj.ImageDestinationStream.Dispose();
            }
            catch (System.Exception e)
            {
                CHTracer.Default.Error(-1, string.Format(CultureInfo.InvariantCulture, "Cannot find the image file : {0} Because of {1}", UnencodeIdentifier(encodedDocumentIdentifier), e.Message));
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            return oDocInformation;
        }

        #region ImageGear Component Pool
        
        internal static ImGearComponent _getFromPool(ImGearInitAndLicenseFlags eLicense)
        {
            if (null == _Pool)
            {
                lock (_LockCreation)
                {
                    try
                    {
                        if (null == _Pool)
                        {
                            _nSig = 0;
                            _Pool = ImGearComponentPool.CreatePool();
                            string SLicense = System.Configuration.ConfigurationManager.AppSettings["ImGearDefaultLicense"];
                            if (null != SLicense)
                            {
                                if (SLicense.Length > 0)
                                {
                                    int nInstanceMax;
                                    if (int.TryParse(SLicense, out nInstanceMax))
                                    {
                                        if (nInstanceMax < 1)
                                        {
                                            // Assertion
                                            nInstanceMax = 1;
                                        }
                                        ImGearComponentPool.MaximumPoolSize = nInstanceMax;
                                    }
                                    if (null != ImGearComponentPool.Tracer)
                                    {
                                        string SStatus = string.Format(CultureInfo.InvariantCulture, "Pooled instance: Limit is : {0}", nInstanceMax);
                                        ImGearComponentPool.Tracer.Information(SStatus);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        if (null != ImGearComponentPool.Tracer)
                        {
                            int nSig = -1;
                            string SErr = string.Format(CultureInfo.InvariantCulture, "Pooled instance:  No Component Limit or limit error: {0}", e.Message);
                            ImGearComponentPool.Tracer.Error(nSig, SErr);
                        }
                    }
                }
            }

            return ImGearComponentPool.Get(eLicense, _nSig++);
        }
        /// <summary>
        /// Determine the license mode from the configured image encoding. The result is
        /// determined once and then reused.
        /// </summary>
        /// <returns>The license flags, enterprise or development.</returns>
        internal static ImGearInitAndLicenseFlags _defaultLicenseType()
        {
            if (ImGearInitAndLicenseFlags.Eval != _InitAndLicenseFlags)
                return _InitAndLicenseFlags;

            // Transfer was AsUUEncoded OR Base64()
            string sTransfer = System.Configuration.ConfigurationManager.AppSettings["ImageEncoding"];
            if (!string.IsNullOrEmpty(sTransfer))
            {
                if (sTransfer.Contains("base64"))
                {
                    _InitAndLicenseFlags = ImGearInitAndLicenseFlags.DevelopmentOnly;
                    return _InitAndLicenseFlags;
                }

            }
            _InitAndLicenseFlags = ImGearInitAndLicenseFlags.EnterpriseOnly;
            return _InitAndLicenseFlags;
        }

        #endregion ImageGear Component Pool

        #region Support Methods

        /// <summary>
        /// Given a document identifier string, return its stream. 
        /// </summary>
        /// <param name="encodedDocumentIdentifier">The encoded name of the document to load. 
        /// This value is translated into a file to be on the servers file system. The structure
        /// and location of the file(s) requested are setup in the ImageGear.Config.</param>
        /// <returns>Document Stream if found, else: null</returns>
        internal static Stream _getSourceStreamOfImageForPage(string encodedDocumentIdentifier)
        {
            Stream sourceStream = null;

            if (string.IsNullOrEmpty(encodedDocumentIdentifier))
            {
                string s = string.Format(CultureInfo.InvariantCulture, "Document URI or Identifier is invalid.");
                CHTracer.Default.Error(-1, s);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                return sourceStream;
            }
            try
            {
                string[] document = UnencodeIdentifier(encodedDocumentIdentifier);
                string encoding = (!string.IsNullOrEmpty(document[1]) ? document[1] : DataProviderParameters.ReadConfigValue("UploadProvider"));
                var provider = !string.IsNullOrEmpty(encoding) ? ImageDataProviderManager.Providers[encoding] : ImageDataProviderManager.DefaultProvider;

                if (provider is ImageDataProvider)
                {
                    var imgProvider = provider as ImageDataProvider;
                    if (string.IsNullOrEmpty(encoding))
                    {
                        provider = ImageDataProviderManager.DefaultProvider as ImageDataProvider;
                        sourceStream = imgProvider.GetImage(imgProvider.FindIdentifier(document[0]));
                    }
                    else
                        using (ImageDataConnection con = imgProvider.OpenImageData())
                        using (ImageDocumentDataConnection doc = con.OpenDocument(imgProvider.FindIdentifier(document[0]), DataProviderParameters.ReadConfigValue("UploadMode")))
                        {
                            sourceStream = doc.Read();
                        }
                }
                else if (provider is MarkupImageDataProvider)
                {
                    using (MarkupImageDataConnection con = (provider as MarkupImageDataProvider).OpenImageData())
                    using (MarkupImageDocumentDataConnection doc = con.OpenDocument(document[0]))
                    {
                        sourceStream = doc.Read();
                    }
                }
                else
                {
                    CHTracer.Default.Error(-1, "Document provider {0} type {1} Markup Art de/serialization is not supported.", provider.Name, provider.GetType().ToString());
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    return null;
                }
            }
            catch (ImGearException cherr)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, 
                                            "Could not find the source stream for the encoded: {0} ImGearException {1} : {2}",
                                            encodedDocumentIdentifier, cherr.ErrorCode.ToString(), cherr.Message);
                CHTracer.Default.Error(-1,SErr);
                _ImGearHeaders(cherr);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Gone;
                return null;
            }
            catch (System.Exception e)
            {
                string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot find the {0} file because: {1}", encodedDocumentIdentifier, e.Message);
                CHTracer.Default.Error(-1,SErr);

            }

            // 404, Raster, but file not found for some reason.
            if (null == sourceStream || 0 == sourceStream.Length)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
                return null;
            }
            return sourceStream;
        }

        internal static void _ImGearHeaders(ImGearException x)
        {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("ImGearErrCode", x.ErrorCode.ToString());
            WebOperationContext.Current.OutgoingResponse.Headers.Add("ImGearErrMessage", "\"" + x.Message + "\"");
        }

        internal static void _headers(System.Exception x)
        {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("ImGearErrCode", "0");
            WebOperationContext.Current.OutgoingResponse.Headers.Add("ImGearErrMessage", "\"" + x.Message + "\"");
        }

        internal static void _setResponseCache(int mSec = 0)
        {
            string s;
            string s1 = DataProviderParameters.ReadConfigValue("CacheTimeoutMinutes");
            WebOperationContext.Current.OutgoingResponse.Headers.Add(HttpResponseHeader.Age, "0");
            if(!string.IsNullOrEmpty(s1))
            {
                int n = 0;
                if (s1 != "default")
                {
                    // It may not be default, but cound not be numeric either.
                    if (!int.TryParse(s1, out n))
                        n = 300;
                }
                if (n > 0)
                    s = "max-age=" + n.ToString() + ", must-revalidate";
                else
                    s = "max-age=" + mSec.ToString() + ", must-revalidate";
                WebOperationContext.Current.OutgoingResponse.Headers.Add(HttpResponseHeader.CacheControl, s);
            }
            else if (0 == mSec)
            {
                s = "max-age=" + mSec.ToString() + ", no-cache";
                WebOperationContext.Current.OutgoingResponse.Headers.Add(HttpResponseHeader.CacheControl, s);
            }
            else
            {
                s = "max-age=" + mSec.ToString() + ", must-revalidate";
                WebOperationContext.Current.OutgoingResponse.Headers.Add(HttpResponseHeader.CacheControl, s);
            }
        }

        /// <summary>
        /// Return a stream to carry the raw bytes of the string.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal static Stream S(string s)
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// generate a reasonable well distributed unique name. 
        /// Example only. 
        /// MSP10C5014229481IC99IA7B9AB60FE7FI78QU8IEUY6ALVI8L2AI7BNP19942
        /// Suggested practice is to make sure it starts with a letter.
        /// </summary>
        /// <returns></returns>
        internal static string _postName(string sPrefix = null, string sSuffix = null)
        {
            string SName = null;
            if (string.IsNullOrEmpty(sPrefix))
                SName = Guid.NewGuid().ToString();
            else
                SName = sPrefix + Guid.NewGuid().ToString();
            // If you have a suffix in the first place, then add it.
            if (!string.IsNullOrEmpty(sSuffix))
                SName += ImageDataProviderManager.ParseToken + sSuffix;
            return SName;
        }

        internal static byte[] _streamToBytes(Stream dataStream)
        {
            byte[] content = new byte[65536];
            int read;
            MemoryStream mem = null;
            try
            {
                mem = new MemoryStream();
                while ((read = dataStream.Read(content, 0, content.Length)) > 0)
                    mem.Write(content, 0, read);
                mem.Seek(0, SeekOrigin.Begin);
                content = mem.ToArray();
                mem.Close();
            }
            catch
            {
                mem.Close();
                content = null;
            }
            return content;            
        }

        private static string mapToCodeBaseAbsolutePath(string sAbsolutePath)
        {
            string location = null;
            location = System.Web.Hosting.HostingEnvironment.MapPath("/");
            System.Configuration.ConfigurationSectionCollection c = System.Configuration.ConfigurationManager.OpenExeConfiguration(location).Sections;
            location = System.Web.Hosting.HostingEnvironment.MapPath("/bin");
            if (!string.IsNullOrEmpty(sAbsolutePath))
            {
                try
                {
                    if (sAbsolutePath.Contains(';'))
                        sAbsolutePath = location + sAbsolutePath.Replace(';', '.');
                    else
                        sAbsolutePath = location + sAbsolutePath;
                    return sAbsolutePath;
                }
                catch (System.Exception e)
                {
                    CHTracer.Default.Error(-1, string.Format(CultureInfo.InvariantCulture, "Failed to locate {0} in codebase because of {1}", sAbsolutePath, e.Message));
                }
            }
            return null;
        }

        /// <summary>
        /// Query the page information of a document page.
        /// </summary>
        /// <param name="encodedDocumentIdentifier"></param>
        /// <param name="page"></param>
        /// <param name="bValidate"></param>
        /// <returns></returns>
        private static List<string> _getImageInfo(string encodedDocumentIdentifier, int page,
                                                 bool bValidate=true)
        {
            Stream sourceStream = null;
            ImageComponentData imageRequest = new ImageComponentData();
            ImGearComponent picgear = null;
            List<string> Response = null;

            try
            {
                imageRequest.Action = ImageAction.QueryPageInformation;
                imageRequest.PageIndex = page; // Zero Relative
                if (bValidate)
                    imageRequest.ImageSourceStream = _getSourceStreamOfImageForPage(encodedDocumentIdentifier);
                if (imageRequest.ImageSourceStream == null)
                {
                    string SDoc = UriCoder.UnEncode(encodedDocumentIdentifier);
                    string SErr = string.Format(CultureInfo.InvariantCulture, "Cannot find the Source Stream from the encoded URI {0} for page {1}", SDoc != null ? SDoc : "Null", page.ToString());
                    CHTracer.Default.Error(-1, SErr);
                    return Response;
                }
                imageRequest.ImageDestinationStream = new MemoryStream();

                picgear = _getFromPool(_defaultLicenseType());
                if (picgear == null)
                {
                    string serr = string.Format(CultureInfo.InvariantCulture, "Unable to get ImageGear from the component pool {0}", _defaultLicenseType().ToString());
                    CHTracer.Default.Critical(-1, serr);
                    throw new HttpException(500, serr);
                }
                imageRequest.ThreadIdentity = picgear.req.ThreadIdentity;
                picgear.req = imageRequest;
                picgear.ExecuteRequest();
                sourceStream = picgear.req.ImageDestinationStream;
                byte[] content = new byte[sourceStream.Length];
                long npos = sourceStream.Seek(0, SeekOrigin.Begin);
                sourceStream.Read(content, 0, (int)sourceStream.Length);
                sourceStream.Close();
                Response = ImageComponentData._attributesParse(System.Text.Encoding.ASCII.GetString(content));
                // The parsed list alternates names and values. Drop the names so that
                // only the values remain, in order.
                {
                    int nZap = (Response.Count / 2);
                    for (int i = 0; i < nZap; ++i)
                        Response.RemoveAt(i);
                }
                Response.Add(picgear.req.HttpContentType);
            }
            catch (System.Exception e)
            {
                CHTracer.Default.Error(-1, string.Format(CultureInfo.InvariantCulture, "Cannot process page information : {0}", e.Message));
            }
            finally
            {
                if (null != picgear)
                {
                    if (0 != picgear.RemoveThreadToken())
                    {
                        // We failed to return it to the managed pool, and want to leak it, and at SOME
                        // point other some administrators or users will see a message like this:
                        //
                        //      Could Not aquire UniqueID for request 
                        //      No Specific Thread or Apartment
                        //
                        // At that point someone needs to assesss what happeded and try to have a 
                        // customer do not do that again. (or a bug just is a bug...) 
                        //
                        WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    }
                }
            }
            return Response;
        }

        private static Stream _sendServiceResponse(string SService)
        {
            string hwebr2 = "<html><body>Service description</body></html>";
            string hwebrcd = "<html><body>Service topic description</body></html>";
            string hwebr3 = "<html><body>Service overview</body></html>";

            if (!string.IsNullOrEmpty(SService))
            {
                if (Container.IsRasterImageSupportAvailable())
                    return S(hwebrcd);
            }
            if (_nSig % 2 > 0)
            {
                return S(hwebr2);
            }
            return S(hwebr3);
        }

        #endregion Support Methods

    }
}
