using System.Windows.Input;

using ImageGear.ART;

namespace A
{
    /// <summary>
    /// The manager of the annotation tools of an annotator (AnnotatorView): it holds the current tool (an AnnotationTool state), the
    /// modifier keys the tools read, and selects marks on a page.
    /// </summary>
    internal class AnnotationToolManager
    {
        private readonly AnnotatorView annotator;
        private AnnotationTool state;

        public AnnotationToolManager(AnnotatorView annotator)
        {
            this.annotator = annotator;
        }

        /// <summary>The annotator view.</summary>
        internal AnnotatorView J
        {
            get { return annotator; }
        }

        /// <summary>The annotator whose settings the tools read.</summary>
        internal AnnotatorView AnnotatorManager
        {
            get { return annotator; }
        }

        /// <summary>The current tool.</summary>
        internal AnnotationTool State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>Whether a click adds to the selection (Control held) instead of replacing it.</summary>
        internal bool IsModifiable { get; private set; }

        /// <summary>Whether a resize keeps the aspect ratio (Shift held).</summary>
        internal bool M { get; private set; }

        /// <summary>Whether a resize works from the centre (Control held).</summary>
        internal bool L { get; private set; }

        /// <summary>Reads the modifier keys held now.</summary>
        internal void UpdateKeys()
        {
            ModifierKeys keys = Keyboard.Modifiers;
            IsModifiable = (keys & ModifierKeys.Control) != 0;
            M = (keys & ModifierKeys.Shift) != 0;
            L = (keys & ModifierKeys.Control) != 0;
        }

        /// <summary>
        /// Selects the mark on the page; without one, unselects every mark. Unless the selection is extended, the
        /// other marks are unselected first.
        /// </summary>
        internal void P(ImGearARTPage page, ImGearARTMark mark, bool extend)
        {
            if (page == null)
                return;
            if (mark == null || !extend)
                page.SelectMarks(false);
            if (mark != null)
                page.MarkSelect(mark, true);
        }
    }
}
