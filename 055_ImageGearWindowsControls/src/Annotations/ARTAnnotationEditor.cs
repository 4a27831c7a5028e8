using ImageGear.ART;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Carries out the page view's annotation mode changes. In Edit mode the marks can be
    /// selected and moved (the mouse input handler checks the mode); leaving Edit mode (Run, View)
    /// clears the mark selection and redraws the marks.
    /// </summary>
    internal class ARTAnnotationEditor
    {
        private readonly PageView view;

        public ARTAnnotationEditor(PageView view)
        {
            this.view = view;
        }

        public void HandleAnnotationModeEdit()
        {
        }

        public void HandleAnnotationModeRun()
        {
            ClearSelection();
        }

        public void HandleAnnotationModeView()
        {
            ClearSelection();
        }

        private void ClearSelection()
        {
            if (view.Display == null)
                return;
            ImGearARTPage page = view.Display.ARTPage as ImGearARTPage;
            if (page == null)
                return;
            page.SelectMarks(false);
            view.UpdateAnnotations(true);
        }
    }
}
