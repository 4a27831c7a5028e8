/*
 * Verification outcomes where OK is zero and each problem kind is nonzero.
 */
namespace ImageGear.Formats.PDF.Signatures
{
  public enum SignatureVerificationResult
  {
    OK = 0,
    INTEGRITY_PROBLEM = 1,
    CERTIFICATE_PROBLEM = 2,
    UNALLOWED_MODIFICATION = 3,
  }
}
