/*
 * Three signature kinds, certification, approval and usage rights, numbered zero to two.
 */
namespace ImageGear.Formats.PDF.Signatures
{
  public enum SignatureType
  {
    CERTIFICATION = 0,
    APPROVAL = 1,
    USAGE_RIGHTS = 2,
  }
}
