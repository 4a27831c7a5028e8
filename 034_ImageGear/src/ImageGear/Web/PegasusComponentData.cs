using System;
using System.IO;

namespace ImageGear.Web
{
    /// <summary> 
    /// Represents the component instance data/state.
    /// </summary>    
    public class PegasusComponentData
    {
        private Uri _imageRequestUrl;
        private Uri _imageProcessedUrl;
        private Stream _imageInputStream;
        private Stream _imageOutPutStream;   
        private int _threadRef;
        private int _threadIdentity;
        /// <summary>
        /// Paths are relative fragments with leading and trailing backslashes, added to a base
        /// directory by the caller.
        /// </summary>
        private string _directoryTemp = "\\Temp\\";
        private string _directoryImage = "\\Images\\";
        private string _httpContentType;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PegasusComponentData()
        {
        }

        /// <summary> 
        /// Gets or sets the Content type to attach to the outgoing data.
        /// </summary>
        public string HttpContentType
        {
            // Set by the task code to the type of what it wrote, e.g. "image/png".
            get { return _httpContentType; }
            set { _httpContentType = value; }
        }

        /// <summary> 
        /// Gets or sets the Web Service Directory for sample images.
        /// </summary>
        public string DirectoryImage
        {
            get { return _directoryImage; }
            set { _directoryImage = value; }
        }
        
        /// <summary> 
        /// Gets or sets the Web Service Directory that is used to store any temporary files created by the Image Service.
        /// </summary>
        public string DirectoryTemp
        {
            get { return _directoryTemp; }
            set { _directoryTemp = value; }
        }

        /// <summary> 
        /// Gets or sets the Web Service Java Thread Reference for the technology component instance.
        /// </summary>   
        public int ThreadRef
        {
            get { return (_threadRef); }
            set { _threadRef = value; }
        }

        /// <summary> 
        /// Gets or sets WebService Java Thread Identity for the technology component instance.
        /// </summary>   
        public int ThreadIdentity
        {
            get { return _threadIdentity; }
            set { _threadIdentity = value; }
        }
           
        /// <summary> 
        /// Gets or sets the response stream for the requested data.
        /// </summary>   
        public Stream ImageDestinationStream
        {
            get { return (_imageOutPutStream); }
            set { _imageOutPutStream = value; }
        }

        /// <summary> 
        /// Gets or sets the request stream for the original image.
        /// </summary>   
        public Stream ImageSourceStream
        {
            get { return (_imageInputStream); }
            set { _imageInputStream = value; }
        }

        /// <summary> 
        /// Gets or sets the original request url.
        /// </summary>   
        public Uri ImageRequestUrl
        {
            get { return _imageRequestUrl; }
            set { _imageRequestUrl = value; }
        }

        /// <summary> 
        /// Gets or sets the modified or processed request url.
        /// </summary> 
        /// <remarks>
        /// The processed url represents any substitutions done to suggest how the cgi-bin module would process the request.
        /// </remarks>
        public Uri ImageProcessedUrl
        {
            get { return _imageProcessedUrl; }
            set { _imageProcessedUrl = value; }
        }

    }
}
