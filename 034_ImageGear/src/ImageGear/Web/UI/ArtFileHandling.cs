using System;
using ImageGear.Web.DataProviders;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Transactions;
using ImageGear.ART;
using ImageGear.ART.XML;
using A;

namespace ImageGear.Web.UI
{
  /// <summary>
  /// Provides access to document annotation data.
  /// </summary>
  public class ArtConnection : IDisposable
  {
    /// <summary>
    /// Opened by the constructor and released by Close/Dispose. After disposal every call fails on
    /// the null reference.
    /// </summary>
    ArtDataConnection m_pArtDataConnection;

    /// <summary>
    /// Initializes a new instance of the ArtConnection class.
    /// </summary>
    public ArtConnection()
    {
      // Only ImageDataProvider can open annotation data. Any other default provider is logged and
      // rejected with InvalidCastException.
      if (ImageDataProviderManager.DefaultProvider is ImageDataProvider)
      {
        m_pArtDataConnection = (ImageDataProviderManager.DefaultProvider as ImageDataProvider).OpenArtData();
      }
      else
      {
        KFE.D.F(-1, GHE.B(49640));
        throw new InvalidCastException();
      }
    }

    /// <summary>
    /// Initializes a new instance of the ArtConnection class.
    /// </summary>
    public ArtConnection(string providerName)
    {
      // An empty name selects the default provider. An unknown name yields null, which fails the
      // type test and throws.
      System.Configuration.Provider.ProviderBase p = string.IsNullOrEmpty(providerName) ?
        ImageDataProviderManager.DefaultProvider : ImageDataProviderManager.Providers[providerName];

      if (p is ImageDataProvider)
      {
        m_pArtDataConnection = (p as ImageDataProvider).OpenArtData();
      }
      else
      {
        KFE.D.F(-1, GHE.B(49640));
        throw new InvalidCastException();
      }
    }

    /// <summary>
    /// Reads the stored annotation for the specified document and page.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <returns>ART page JSON.</returns>
    public string Read(string documentIdentifier, int pageNumber)
    {
      string artPageJson = string.Empty;

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        artPageJson = EFE.G(AnnotationMark.QB(artDocumentDataConnection.Read(), pageNumber));
      }

      return artPageJson;
    }

    /// <summary>
    /// Reads the stored annotations for the specified document and page.
    /// </summary>
    /// <param name="documentIdentifier">The document identifier.</param>
    /// <param name="firstPageNumber">Index of the first page to be read.</param>
    /// <param name="countOfPages">The count of pages to read.</param>
    public ReadOnlyCollection<ArtPageJsonPair> Read(string documentIdentifier, int firstPageNumber, int countOfPages)
    {
      List<ArtPageJsonPair> result = new List<ArtPageJsonPair>();

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        Stream stream = artDocumentDataConnection.Read();

        // The stored data is read once and rewound before each page, so each page parse starts
        // from the beginning.
        for (int i = 0; i < countOfPages; ++i)
        {
          int pageNumber = (i + firstPageNumber);

          stream.Seek(0, SeekOrigin.Begin);

          string artPageJson = EFE.G(AnnotationMark.QB(stream, pageNumber));

          result.Add(new ArtPageJsonPair(pageNumber, artPageJson));
        }
        stream.Close();
      }

      return new ReadOnlyCollection<ArtPageJsonPair>(result);
    }

    /// <summary>
    /// Writes the annotation for the specified page and document.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <param name="artPageJson">ART page JSON.</param>
    public void Write(string documentIdentifier, int pageNumber, string artPageJson)
    {
      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        // Reading, merging and writing happen in one transaction, so a failure before Complete
        // leaves the stored annotations unchanged.
        using (TransactionScope ts = new TransactionScope())
        {
          Stream documentStream = artDocumentDataConnection.Read();

          // Getting stream
          ImGearARTDocumentXML pageCollection = EFE.E(documentStream);
          // The stream is parsed once above and then rewound, because the save step reads it again
          // from the start.
          documentStream.Seek(0, SeekOrigin.Begin);
            
          // Saving
          EFE.H(AnnotationMark.TB(artPageJson), documentStream, pageNumber, pageCollection);

          artDocumentDataConnection.Write(documentStream);

          ts.Complete();
        }
      }
    }
 
    /// <summary>
    /// Writes the specified annotation to the specified document.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file (relative to the web-application or full) or database identifier.</param>
    /// <param name="pagesToWrite">Collection of ART page JSON strings.</param>
    public void Write(string documentIdentifier, IEnumerable<ArtPageJsonPair> pagesToWrite)
    {
      // The highest page number is found first and passed to each page save. Page numbers at or
      // below zero leave it at 0.
      int maxPageNumber = 0;
      foreach (ArtPageJsonPair artMarksJsonPair in pagesToWrite)
      {
        if (artMarksJsonPair.PageNumber > maxPageNumber)
          maxPageNumber = artMarksJsonPair.PageNumber;
      }

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        using (TransactionScope ts = new TransactionScope())
        {
          Stream documentStreamForWriting = artDocumentDataConnection.Read();

          // Getting stream
          ImGearARTDocumentXML pageCollection = EFE.E(documentStreamForWriting);

          // pagesToWrite is enumerated twice, so it must give the same items each time.
          foreach (ArtPageJsonPair artMarksJsonPair in pagesToWrite)
          {
            int pageNumber = artMarksJsonPair.PageNumber;

            string artPageJson = artMarksJsonPair.ArtMarks;

            documentStreamForWriting.Seek(0, SeekOrigin.Begin);

            // Saving
            EFE.H(AnnotationMark.TB(artPageJson), documentStreamForWriting, pageNumber, maxPageNumber, pageCollection);
          }

          artDocumentDataConnection.Write(documentStreamForWriting);

          ts.Complete();
        }
      }
    }

    /// <summary>
    /// Closes the current connection to the data source.
    /// </summary>
    public void Close()
    {
      Dispose();
    }

    /// <summary>
    /// Closes the current connection to the data source.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Reads the stored annotation for the specified document and page.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <returns>A list of annotation marks.</returns>
    internal List<AnnotationMark> ReadMarks(string documentIdentifier, int pageNumber)
    {
      List<AnnotationMark> artCollection = null; // List of 'ART' objects.

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        Stream documentStreamForReading = artDocumentDataConnection.Read();

        // An absent or empty store returns null rather than an empty list.
        if (documentStreamForReading == null || documentStreamForReading.Length < 1)
          return artCollection;

        artCollection = AnnotationMark.QB(documentStreamForReading, pageNumber);

        documentStreamForReading.Close();
      }

      return artCollection;
    }
    
    /// <summary>
    /// Counts the stored annotations for the specified document and page.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file 
    ///   (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <returns>The count of annotation marks for the given page.</returns>
    internal int CountMarks(string documentIdentifier, int pageNumber)
    {
      int numberOfArts = 0;

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        Stream documentStreamForReading = artDocumentDataConnection.Read();

        numberOfArts = AnnotationMark.RB(documentStreamForReading, pageNumber, documentIdentifier);
      }

      return numberOfArts;
    }

    /// <summary>
    /// Change the stored annotations for the specified document and page.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file 
    ///   (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <param name="addedAnnotationMarks">The list of annotation marks to be added.</param>
    /// <param name="editedAnnotationMarks">The list of annotation marks to be edited.</param>
    /// <param name="removedMarkIds">The list of identifiers of annotation marks to be deleted.</param>
    /// <returns>An operation result.</returns>
    internal ArtConnection.ArtWriteErrorCodes WriteMarks(string documentIdentifier, int pageNumber, List<AnnotationMark> addedAnnotationMarks, List<AnnotationMark> editedAnnotationMarks, List<int> removedMarkIds)
    {
      bool annotationsSaved = false;
      // Stays SourceFailure only when no delete, edit or add lists are given. In that case the
      // page is still rewritten but the result reports failure.
      ArtConnection.ArtWriteErrorCodes operationResult = ArtConnection.ArtWriteErrorCodes.SourceFailure;
      ImGearARTPageXML page = null;    // An 'ImGearARTPageXML' object.

      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        using (TransactionScope ts = new TransactionScope())
        {
          Stream documentStreamForWriting = artDocumentDataConnection.Read();

          // Getting stream
          ImGearARTDocumentXML docCollection = EFE.E(documentStreamForWriting);

          // Setting stream to begin.
          documentStreamForWriting.Seek(0, SeekOrigin.Begin);

          // A page index past the end leaves the page null, and processing goes on with that null
          // page.
          if (docCollection.ARTPage.Length > pageNumber)
          {
            page = docCollection.ARTPage[pageNumber];
          }

          List<ImGearARTMarkObjectXML> artCollection = EFE.L(page);
          int maxAnnotationRecordId = EFE.M(artCollection);

          // Order matters: deletes, then edits, then adds. Each step runs only if the previous one
          // succeeded, and the result code names the first step that failed.
          annotationsSaved = true;

          // Delete the annotations.
          if (removedMarkIds != null)
          {
            if (removedMarkIds.Count > 0)
            {
              annotationsSaved = EFE.P(artCollection, removedMarkIds);
              operationResult = annotationsSaved ? ArtConnection.ArtWriteErrorCodes.Success : ArtConnection.ArtWriteErrorCodes.ImproperDelete;

            }
          }

          // Edit existing when deleting is OK.
          if (annotationsSaved && editedAnnotationMarks != null)
          {
            if (editedAnnotationMarks.Count > 0)
            {
              annotationsSaved = EFE.O(artCollection, editedAnnotationMarks);
              operationResult = annotationsSaved ? ArtConnection.ArtWriteErrorCodes.Success : ArtConnection.ArtWriteErrorCodes.ImproperEdit;
            }
          }

          // Add the annotations.
          if (annotationsSaved && addedAnnotationMarks != null)
          {
            if (addedAnnotationMarks.Count > 0)
            {
              // New marks are numbered starting from the highest existing id found before the
              // deletes.
              annotationsSaved = (EFE.N(ref artCollection, addedAnnotationMarks, maxAnnotationRecordId) >= 0);
              operationResult = annotationsSaved ? ArtConnection.ArtWriteErrorCodes.Success : ArtConnection.ArtWriteErrorCodes.ImproperAdd;
            }
          }

          // Nothing is written and the transaction is not completed when any step fails, so the
          // whole change is rolled back.
          if (annotationsSaved)
          {
            EFE.H(artCollection, documentStreamForWriting, pageNumber, docCollection);
            artDocumentDataConnection.Write(documentStreamForWriting);
            ts.Complete();
          }
        }
      }
	    return operationResult;
    }

    /// <summary>
    /// Writes the specified annotation to the specified document.
    /// </summary>
    /// <param name="documentIdentifier">The path to the document file 
    ///   (relative to the web-application or full) or database identifier.</param>
    /// <param name="pageNumber">Zero-based index of the page.</param>
    /// <param name="newAnnotationsCollection">The list of annotation marks to be written.</param>
    /// <returns>An operation result.</returns>
    internal ArtConnection.ArtWriteErrorCodes WriteMarks(string documentIdentifier, int pageNumber, List<AnnotationMark> newAnnotationsCollection)
    {
      using (ArtDocumentDataConnection artDocumentDataConnection = m_pArtDataConnection.OpenDocument(documentIdentifier))
      {
        using (TransactionScope ts = new TransactionScope())
        {
          Stream documentStreamForWriting = artDocumentDataConnection.Read();

          // Getting stream
          ImGearARTDocumentXML docCollection = EFE.E(documentStreamForWriting);

          // Setting stream to begin.
          documentStreamForWriting.Seek(0, SeekOrigin.Begin);

          EFE.H(newAnnotationsCollection, documentStreamForWriting, pageNumber, docCollection);

          artDocumentDataConnection.Write(documentStreamForWriting);

          ts.Complete();

        }
      }
      // Always reports Success. Failures surface as exceptions and the transaction is then not
      // completed.
      return ArtConnection.ArtWriteErrorCodes.Success;
    }

    /// <summary>
    /// Releases all managed and unmanaged resources used by this instance
    /// </summary>
    /// <param name="all">Whether to release all managed resources (true) or only unmanaged ones (false)</param>
    internal virtual void Dispose(bool all)
    {
      // Safe to call more than once, because the connection is cleared after closing.
      if (m_pArtDataConnection != null)
      {
        m_pArtDataConnection.Close();
        m_pArtDataConnection = null;
      }
    }

    /// <summary>
    /// Holds possible error codes for ArtConnection.Write() methods.
    /// </summary>
    public enum ArtWriteErrorCodes
    {
      /// A successful operation.
      Success = 0,
      /// The annotation marks with the same IDs were not deleted.
      ImproperDelete = -1,
      /// The annotation marks with the same IDs were not edited.
      ImproperEdit = -2,
      /// Operation failed as the data for the annotation being inserted are
      /// incorrect (the inserted annotation marks has non-unique IDs within the delta payload,
      /// no IDs are assigned to annotations, etc).
      ImproperAdd = -3,
      /// Operation failed due to problems on the annotation save process.
      SourceFailure = -4,
    }
  }

  /// <summary>
  /// Contains the data for associating the page number with its' corresponding ArtMarks in JSON format.
  /// </summary>
  public class ArtPageJsonPair
  {
    int m_pageNumber;
    string m_artMarks;

    /// <summary>
    /// Initializes a new instance of the ArtPageJsonPair class.
    /// </summary>
    public ArtPageJsonPair(int pageNumber, string artMark)
    {
      m_pageNumber = pageNumber;
      m_artMarks = artMark;
    }

    /// <summary>
    ///  Gets or sets Zero-based index of the page.
    /// </summary>
    public int PageNumber
    {
      get { return m_pageNumber; }
      set { m_pageNumber = value; }
    }

    /// <summary>
    /// Gets or sets ART page JSON.
    /// </summary>
    public string ArtMarks
    {
      get { return m_artMarks; }
      set { m_artMarks = value; }
    }
  }
}
