namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// The type of PageView's per-property default-value-changed fields; nothing is called on it.
    /// </summary>
    internal class KeyboardCommand
    {
    }
}
