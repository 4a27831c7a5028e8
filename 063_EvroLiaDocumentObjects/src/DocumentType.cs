using System;

namespace EvroLia.DocumentObjects
{
  ///<summary>Type of a document. </summary>
  public enum DocumentType : byte
  {
    /// <summary>
    /// Zero is the default for an unset document type.
    /// </summary>
    Unknown = 0,
    Book,
    Check,
    Form,
    Invoice,
    Journal,
    Letter,
    Newspaper,
  }
}
