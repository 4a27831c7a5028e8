namespace ImageGear.Web.UI
{
    /// <summary>
    /// The view rectangle PageView keeps in decimals (PageView.VRect) and writes into the client state as
    /// x, y, width, height.
    /// </summary>
    internal class ZDE
    {
        internal decimal X { get; set; }

        internal decimal Y { get; set; }

        internal decimal Width { get; set; }

        internal decimal Height { get; set; }
    }
}
