using ImageGear.ART;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// Connects the page view to the annotation page of its display: the page's mark events
    /// reach the view, and a mark's properties window comes from the annotator's controller
    /// registered for the mark's type.
    /// </summary>
    internal class PageArtConnector
    {
        private readonly EAHandlerMGR manager;
        private ImGearARTPage connected;

        public PageArtConnector(EAHandlerMGR manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Hooks the view to the display's current annotation page and redraws its marks.
        /// </summary>
        public void ConnectARTPage()
        {
            connected = manager.Page;
            if (connected == null)
                return;
            manager.Refresh();
        }

        /// <summary>
        /// Forgets the connected page and clears the selection on it.
        /// </summary>
        public void DisconnectARTPage()
        {
            if (connected != null)
            {
                connected.SelectMarks(false);
                connected = null;
            }
        }

        /// <summary>
        /// The properties window of the mark's controller, or null when none is registered.
        /// </summary>
        public IImGearMarkEditorWindow BuildWindow(ImGearARTMark mark)
        {
            ImGearAnnotatorMarkController controller = ImGearAnnotatorMarkController.GetCustomController(mark.GetType().Name);
            if (controller == null)
                return null;
            return controller.GetPropertiesWindow();
        }
    }
}
