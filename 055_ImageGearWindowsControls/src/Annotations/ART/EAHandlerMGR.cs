using ImageGear.ART;

namespace ImageGear.Windows.Controls.Annotations.ART
{
    /// <summary>
    /// Ties the mark editors and the mouse input handler to their page view: the annotation page
    /// they work on and the redraw after a change.
    /// </summary>
    internal class EAHandlerMGR
    {
        private readonly PageView view;

        public EAHandlerMGR(PageView view)
        {
            this.view = view;
        }

        public PageView View
        {
            get { return view; }
        }

        /// <summary>
        /// The annotation page of the view's display, or null when there is none.
        /// </summary>
        public ImGearARTPage Page
        {
            get
            {
                if (view.Display == null)
                    return null;
                return view.Display.ARTPage as ImGearARTPage;
            }
        }

        /// <summary>
        /// Redraws the marks after a mark was changed.
        /// </summary>
        public void Refresh()
        {
            view.UpdateAnnotations(false);
        }
    }
}
