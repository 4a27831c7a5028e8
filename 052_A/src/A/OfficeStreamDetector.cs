/*
 * Sorts an input stream into zip, XML or other and hands it to the matching check for the expected
 * kind. BB first tests the zip header, and only if that fails does it test the first text line. It
 * tells the handler through IQ whether either test matched, then runs Z, AB or
 * CompoundFileDetector.L. The stream is rewound in the constructor and again after every BB call,
 * so each call starts from the beginning. Subclasses supply Z and AB and can build AB on the
 * five-string XML test.
 */
using System;
using System.IO;
using System.Xml;


namespace A
{
  internal abstract class OfficeStreamDetector
  {
    private System.IO.Stream innerStream;
    protected System.IO.Stream Stream
    {
      get
      {
        return innerStream;
      }
      set
      {
        innerStream = value;
      }
    }
    private OfficeFormatHandler.OfficeDocumentKind expectedFormat;
    protected OfficeFormatHandler.OfficeDocumentKind ExpectedFormat
    {
      get
      {
        return expectedFormat;
      }
      set
      {
        expectedFormat = value;
      }
    }
    protected abstract bool Z();
    protected abstract bool AB();
    public OfficeStreamDetector(OfficeFormatHandler.OfficeDocumentKind A, System.IO.Stream B)
    {
      ExpectedFormat = A;
      Stream = B;
      Stream.Seek(0L, System.IO.SeekOrigin.Begin);
    }
    private static readonly byte[] ZipSignature = new byte[] { 80, 75, 3, 4 };
    public bool BB(OfficeFormatHandler A)
    {
      try
      {
        // CB reads from the current position, which is 0 after the constructor or after a previous
        // BB.
        bool isZip = CB();
        // DB is skipped for zip input, and it rewinds before reading.
        bool isXml = !isZip && DB();
        A.IQ(isZip || isXml);
        bool result = false;
        if (isZip)
        {
          result = Z();
        }
        else if (isXml)
        {
          result = AB();
        }
        else
        {
          result = CompoundFileDetector.L(ExpectedFormat, Stream);
        }
        return result;
      }
      catch (System.Exception)
      {
        // Any exception counts as no match, and finally still rewinds the stream.
        return false;
      }
      finally
      {
        Stream.Seek(0L, System.IO.SeekOrigin.Begin);
      }
    }
    protected bool CB()
    {
      byte[] header = new byte[4];
      int read = Stream.Read(header, 0, 4);
      // All four header bytes must equal ZipSignature; a short read leaves zeros, which are
      // compared as they are.
      if (ZipSignature[0] == header[0] && ZipSignature[1] == header[1] && ZipSignature[2] == header[2] && ZipSignature[3] == header[3])
      {
        return true;
      }
      return false;
    }
    protected bool DB()
    {
      long position = Stream.Seek(0L, System.IO.SeekOrigin.Begin);
      // The reader is left open and its buffering moves the stream forward, so later reads seek
      // before reading again.
      System.IO.StreamReader reader = new System.IO.StreamReader(Stream);
      string firstLine = reader.ReadLine();
      if (!string.IsNullOrEmpty(firstLine))
      {
        // TrimStart with an empty array removes leading white space, and then the lowercased line
        // must start with LOC.B(787).
        return firstLine.TrimStart(new char[0]).ToLowerInvariant().StartsWith(LOC.B(787));
      }
      return false;
    }
    /// <summary>
    /// Passes only when three things hold: a processing instruction named LOC.B(798) with value A
    /// comes before the element named B, that element has attribute C equal to D, and, when E is
    /// not empty, an element named E appears after it.
    /// </summary>
    protected bool AB(string A, string B, string C, string D, string E)
    {
      bool result = false;
      try
      {
        Stream.Position = 0L;
        using (var sr = System.Xml.XmlReader.Create(Stream))
        {
          bool foundInstruction = false;
          bool foundAttribute = false;
          bool foundChild = false;
          while (sr.Read())
          {
            if (sr.NodeType == System.Xml.XmlNodeType.ProcessingInstruction)
            {
              if (sr.Name == LOC.B(798))
              {
                if (sr.Value == A)
                {
                  foundInstruction = true;
                  continue;
                }
              }
            }

            if (sr.NodeType == System.Xml.XmlNodeType.Element)
            {
              if (sr.Name == B)
              {
                // An element B seen before the instruction ends the scan with false.
                if (!foundInstruction)
                {
                  break;
                }
                for (int i = 0; i < sr.AttributeCount; i++)
                {
                  sr.MoveToAttribute(i);
                  if (sr.Name == C)
                  {
                    if (sr.Value == D)
                    {
                      foundAttribute = true;
                    }
                  }
                }

                // With no E, the scan keeps going, so a later element B can still supply the
                // attribute.
                if (string.IsNullOrEmpty(E))
                {
                  foundChild = true;
                }
                else
                {
                  if (!foundAttribute)
                  {
                    break;
                  }
                  sr.MoveToElement();
                  // Reads on through the rest of the document, not only inside B, and stops at the
                  // first E or at the end.
                  while (sr.Read())
                  {
                    if (sr.NodeType == System.Xml.XmlNodeType.Element)
                    {
                      if (sr.Name == E)
                      {
                        foundChild = true;
                        break;
                      }
                    }
                  }
                  break;
                }
              }
            }
          }

          result = foundInstruction && foundAttribute && foundChild;
        }
      }
      catch
      {
        // Malformed XML or any other error gives false.
        result = false;
      }
      return result;
    }
  }
}
