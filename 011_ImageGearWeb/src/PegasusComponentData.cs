/*
 * Carries the settings and working state of one image operation: scratch and image root
 * directories, an HTTP content type, the source and destination streams, and the request and
 * processed URLs. Every member is a plain get/set property over a private field with no checks or
 * locking, so callers decide what the counters mean and keep them consistent.
 */
using System;
using ImageGear.Web.Internal;
using System.IO;

namespace ImageGear.Web
{
  public class PegasusComponentData
  {
    /// <summary>
    /// Both counters start at 0 and change only through their setters; nothing here increments or
    /// decrements them.
    /// </summary>
    private int     threadRef       = 0;  // thread ref-count, of how many operations there are currently
    private int     threadIdentity  = 0;  // thread counter, of how many operations there have been all-together
      
    #region Object User Defined Data

    /// <summary>
    /// Defaults come from StringTranslate at construction and can be replaced through DirectoryTemp
    /// and DirectoryImage.
    /// </summary>
    private string directoryTemp   = StringTranslate.Decode(15355);   // Root directory for scratch
    private string directoryImage  = StringTranslate.Decode(15378);   // Root directory for images
    /// <summary>
    /// Left null until set.
    /// </summary>
    private string httpContentType;


    public string HttpContentType
    {
      set { this.httpContentType = value; }
      get { return this.httpContentType; }
    }
    public string DirectoryImage
    {
      set { this.directoryImage = value; }
      get { return this.directoryImage; }
    }
    public string DirectoryTemp
    {
      set { this.directoryTemp = value; }
      get { return this.directoryTemp; }
    }
    
    #endregion Object User Defined Data


    #region Object Data Required for Execution

    public int ThreadRef
    {
      set { this.threadRef = value; }
      get { return this.threadRef; }
    }
    public int ThreadIdentity
    {
      set { this.threadIdentity = value; }
      get { return this.threadIdentity; }
    }
    public Stream ImageDestinationStream
    {
      set { this.imageDestinationStream = value; }
      get { return this.imageDestinationStream; }
    }
    public Stream ImageSourceStream
    {
      set { this.imageSourceStream = value; }
      get { return this.imageSourceStream; }
    }

    #endregion Object Data Required for Execution


    #region Properties

    public Uri ImageRequestUrl
    {
      get { return this.requestUrl; }
      set { this.requestUrl = value; }
    }
    public Uri ImageProcessedUrl
    {
      get { return this.processedUrl; }
      set { this.processedUrl = value; }
    }




    private Uri requestUrl = null;
    private Uri processedUrl = null;
    Stream imageSourceStream = null;
    Stream imageDestinationStream = null;

    #endregion Properties

  }
}
