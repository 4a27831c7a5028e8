using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ServiceModel.Web;
using System.Collections.Specialized;
using System.Web;
using System.Web.Hosting;

namespace A
{
    /// <summary>
    /// General Implementation
    /// </summary>
    internal class WebServiceResponse
    {
        /// <summary>
        /// Every L overload writes here. The default constructor supplies an in-memory buffer; the
        /// other constructor writes into the caller's stream, which this class never closes.
        /// </summary>
        private Stream _stream;
        /// <summary>
        /// Default constructor
        /// </summary>
        internal WebServiceResponse() { this._stream = new MemoryStream(); }
        /// <summary>
        /// The given stream is kept as is and written to directly, so the caller still owns it and
        /// decides when to dispose it.
        /// </summary>
        internal WebServiceResponse(Stream read_source) { this._stream = read_source; }
        /// <summary>
        /// The app virtual path
        /// </summary>
        internal static string B { get { return HostingEnvironment.ApplicationVirtualPath; } }
        /// <summary>
        /// The app physical path
        /// </summary>
        internal static string C { get { return HostingEnvironment.ApplicationPhysicalPath; } }
        /// <summary>
        /// The Base Uri of the request without the query
        /// </summary>
        internal static string D { get { return GetBaseUri(); } }
        /// <summary>
        /// The entire Uri of the request
        /// </summary>
        internal static string E { get { return GetFullUri(); } }
        /// <summary>
        /// Current WebOperationContext
        /// </summary>
        internal static WebOperationContext F { get { return WebOperationContext.Current; } }
        /// <summary>
        /// Current Response
        /// </summary>
        internal static OutgoingWebResponseContext G { get { return WebOperationContext.Current.OutgoingResponse; } }
        /// <summary>
        /// The ContentType of the response
        /// </summary>
        internal string H
        {
            // This reads and writes the outgoing response of the current WCF operation, so it only
            // works on a thread that is serving a request.
            get { return WebOperationContext.Current.OutgoingResponse.ContentType; }
            set { WebOperationContext.Current.OutgoingResponse.ContentType = value; }
        }
        /// <summary>
        /// The response stream
        /// </summary>
        internal Stream I
        {
            get { return this._stream; }
            set { this._stream = value; }
        }
        /// <summary>
        /// Maps a virtual path to a physical path on the server.
        /// </summary>
        /// <param name="virtualPath">Virtual path.</param>
        /// <returns>Physical path of the specified virtualPath.</returns>
        internal static string J(string virtualPath) { return System.Web.Hosting.HostingEnvironment.MapPath(virtualPath); }
        /// <summary>
        /// Gets the value of a query parameter of the current request
        /// </summary>
        internal static string K(string parameterName)
        {
            WebOperationContext webOpContext = WebOperationContext.Current;
            string parameterValue = null;

            try
            {
                // UriTemplateMatch is null when no template matched. The dereference sits inside
                // the try, so that case yields null instead of throwing.
                NameValueCollection queryParameters = webOpContext.IncomingRequest.UriTemplateMatch.QueryParameters;
                if (queryParameters != null)
                {
                    //if we find the parameter ignoring case lets return it
                    parameterValue = queryParameters[parameterName];
                }
            }
            catch  //lets be open minded and not get spin over bad input
            {
            }

            // This is null for no match, a missing parameter or any exception. Callers must treat
            // null as "not supplied".
            return parameterValue;
        }
        /// <summary>
        /// Writes a string to the stream with the UTF8 encoding
        /// </summary>
        /// <param name="message">The message</param>
        internal void L(string message)
        {
            // No byte order mark is written, only the raw UTF-8 bytes.
            byte[] writeArray = System.Text.Encoding.UTF8.GetBytes(message);
            this._stream.Write(writeArray, 0, writeArray.Length);
        }
        /// <summary>
        /// Writes a byte array to the stream
        /// </summary>
        /// <param name="messageBytes">The bytes</param>
        internal void L(byte[] messageBytes) { this._stream.Write(messageBytes, 0, messageBytes.Length); }
        /// <summary>
        /// Writes a part of a byte array to the stream
        /// </summary>
        /// <param name="messageBytes"></param>
        /// <param name="messageOffset"></param>
        /// <param name="count"></param>
        internal void L(byte[] messageBytes, int messageOffset, int count) { this._stream.Write(messageBytes, messageOffset, count); }
        /// <summary>
        /// Copies from the source's current position to its end. The source is neither rewound nor
        /// closed.
        /// </summary>
        internal void L(Stream itemStream) { itemStream.CopyTo(this._stream); }
        
        #region private
        private static string GetBaseUri()
        {
            UriTemplateMatch uriMatch = null;
            WebOperationContext webOpContext = WebOperationContext.Current;
            string uri = null;

            // This is outside the try, so with no current WebOperationContext it throws instead of
            // returning null.
            uriMatch = webOpContext.IncomingRequest.UriTemplateMatch;
            try
            {
                if (uriMatch != null)
                {
                    // This is the address the template was matched against, without the query
                    // string.
                    uri = uriMatch.BaseUri.AbsoluteUri;
                }
            }
            catch //lets be open minded and not get spin over bad input
            {
            }

            return uri;
        }

        private static string GetFullUri()
        {
            UriTemplateMatch uriMatch = null;
            WebOperationContext webOpContext = WebOperationContext.Current;
            string uri = null;

            uriMatch = webOpContext.IncomingRequest.UriTemplateMatch;
            try
            {
                if (uriMatch != null)
                {
                    // Unlike D, this includes the query string.
                    uri = uriMatch.RequestUri.AbsoluteUri;
                }
            }
            catch //lets be open minded and not get spin over bad input
            {
            }

            return uri;
        }
        #endregion
    }
}
