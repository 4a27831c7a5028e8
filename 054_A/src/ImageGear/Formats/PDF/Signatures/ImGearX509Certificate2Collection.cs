namespace ImageGear.Formats.PDF.Signatures
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Every completed change to the collection, including clear, remove, set and insert, calls
    /// PdfEngine.LoadTrustedCertificates after the base handler, so dependent state never misses a change.
    /// </summary>
    public sealed class ImGearX509Certificate2Collection : X509Certificate2Collection
    {
        public ImGearX509Certificate2Collection()
        {
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            App.Pdf.PdfEngine.LoadTrustedCertificates();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            App.Pdf.PdfEngine.LoadTrustedCertificates();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            App.Pdf.PdfEngine.LoadTrustedCertificates();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            App.Pdf.PdfEngine.LoadTrustedCertificates();
        }
    }
}
