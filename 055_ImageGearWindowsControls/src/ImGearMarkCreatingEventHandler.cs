namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Handles the page view's MarkCreating event.
    /// </summary>
    public delegate void ImGearMarkCreatingEventHandler(object sender, ImGearMarkCreatingEventArgs e);
}
