/*
 * Permission levels start at one, so a zero value matches no member.
 */
namespace ImageGear.Formats.PDF.Signatures
{
  public enum CertificationSignaturePermissions
  {
    NONE = 1,
    FORM_FILL = 2,
    FORM_FILL_AND_ANNOTATIONS = 3,
  }
}
