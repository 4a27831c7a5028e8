namespace ImageGear.Formats.PDF.Signatures
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Every completed change to the collection, including clear, remove, set and insert, calls
    /// YOC.ZQ after the base handler, so dependent state never misses a change.
    /// </summary>
    public sealed class ImGearX509Certificate2Collection : X509Certificate2Collection
    {
        public ImGearX509Certificate2Collection()
        {
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            A.YOC.ZQ();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            A.YOC.ZQ();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            A.YOC.ZQ();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            A.YOC.ZQ();
        }
    }
}
