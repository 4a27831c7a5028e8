using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Display;
using System.Windows.Controls;
using System.Windows;
using ImageGear.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace A
{
    //This class manages the context menus.
    internal class AnnotatorContextMenu
    {
        #region Constructor / Destructor

        /// <summary>
        /// Constructor for the context menu specific to the annotator.
        /// </summary>
        /// <param name="oAnnotator">A reference to the Annotator using this context menu.</param>
        public AnnotatorContextMenu(AnnotatorView oAnnotator)
        {
            //Assign the Annotator object so other methods can get access to it.
            annotator = oAnnotator;

            // The single-argument constructor leaves the mark unset; subclasses such as the shape
            // menu override GetSelectedMark to supply their own.
            selectedMark = null;
        }

        /// <summary>
        /// Used when the menu acts on one given mark rather than one supplied by an override of
        /// GetSelectedMark.
        /// </summary>
        public AnnotatorContextMenu(AnnotatorView annotator, ImGearARTMark selectedMark)
        {
            this.annotator = annotator;
            this.selectedMark = selectedMark;
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Gets the mark this context menu works on.
        /// </summary>
        public virtual ImGearARTMark D()
        {
            // Cut checks this for null before acting; copy, delete and the reorder commands pass
            // it straight to the page.
            return selectedMark;
        }

        #endregion

        protected AnnotatorView annotator;

        // The menus of the single marks reach the annotator by this name.
        protected AnnotatorView A
        {
            get { return annotator; }
        }
        private ImGearARTMark selectedMark;
        /// <summary>
        /// The copy itself is done by the annotator; this class only routes the element to it.
        /// </summary>
        protected object CloneElement(object element)
        {
            return annotator.RF(element);
        }

        /// <summary>
        /// Passed by reference so the annotator can attach its command data to the item in place.
        /// </summary>
        protected void AddCommandInfo(ref MenuItem menuItem)
        {
            annotator.QF(ref menuItem);
        }

        /// <summary>
        /// Prepares a toggle entry: the item checks and unchecks itself when clicked.
        /// </summary>
        protected void Y(ref MenuItem menuItem)
        {
            menuItem.IsCheckable = true;
        }

        // Try our best to clone the menu using the design mode menu as template
        public object CloneMenu(object element)
        {
            // Menu items are copied recursively, separators are copied as they are, and any other
            // element becomes a placeholder item so the clone never throws.
            if (element is MenuItem)
            {
                // Cloning a menu item.
                MenuItem newMenu = (MenuItem)CloneElement(element);
                // Transform runs on the new item before its children are added, so each level is
                // adjusted by the overridable Transform as it is built.
                K(ref newMenu);
                // Items that are neither menu items nor separators are dropped from the copy.
                foreach (object subElement in ((MenuItem)element).Items)
                {
                    if (subElement is MenuItem)
                    {
                        // Another element
                        object newElement = CloneMenu(subElement);
                        newMenu.Items.Add(newElement);
                    }
                    else if (subElement is Separator)
                    {
                        object newElement = CloneElement(subElement);
                        newMenu.Items.Add(newElement);
                    }
                }
                // The returned item is a new tree; the template menu passed in is left as it was.
                return newMenu;
            }
            else if (element is Separator)
            {
                // Cloning a separator
                return CloneElement(element);
            }
            else
            {
                // This should not happen, but we do not want to throw an error.
                return new MenuItem { Header = YJE.B(297) };
            }
        }

        #region Commands

        /// <summary>
        /// Executes the cut command.
        /// </summary>
        public virtual void CutCommand()
        {
            // Without a selected mark there is nothing to cut, so the undo stack is not touched
            // either.
            if (D() == null)
            {
                return;
            }

            // The page is read from the annotator each time, so commands always act on the page
            // currently displayed.
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;

            // Set the undo stack
            annotator.PF();

            // Cut
            Page.MarkCut(D());
            // Cut, paste and delete pass false to KF, while the reorder and restyle commands pass
            // true.
            annotator.KF(false);
        }

        /// <summary>
        /// Executes the copy command.
        /// </summary>
        public virtual void CopyCommand()
        {
            // Unlike cut, copy does not check for a missing selection before calling the page.
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;

            // Set the undo stack
            annotator.PF();

            // Copy
            Page.MarkCopy(D());
        }

        /// <summary>
        /// Executes the paste command.
        /// </summary>
        public virtual void PasteCommand()
        {
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;

            // Pasting needs no selected mark; it works from whatever the page last cut or copied.
            Page.PasteMarks();
            annotator.KF(false);
        }

        /// <summary>
        /// Executes the delete command.
        /// </summary>
        public virtual void DeleteCommand()
        {
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;
            // Removal is not preceded by the undo call that cut and copy make.
            Page.MarkRemove(D());

            annotator.KF(false);
        }

        /// <summary>
        /// Method to bring the selected shape to front.
        /// </summary>
        public virtual void BringToFrontCommand()
        {
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;
            Page.MarkBringToFront(D());

            // Reordering only changes drawing order, and KF is called with true as for restyling.
            annotator.KF(true);
        }

        /// <summary>
        /// Method to send the selected shape to back.
        /// </summary>       
        public virtual void SendToBackCommand()
        {
            ImGearARTPage Page = (ImGearARTPage)annotator.NF.ARTPage;
            Page.MarkSendToBack(D());

            annotator.KF(true);
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Method used to set the context menu correctly by looking at the IsChecked property
        /// and enabling/disabling the correct menus for each type of mark.
        /// </summary>
        /// <param name="menu">The menu item to update.</param>
        protected virtual void K(ref MenuItem menu)
        {
            // Subclasses override this to tick the entries matching their mark and fall back to it
            // for everything else.
            annotator.SF(ref menu);
        }

        #region Line specific
        /// <summary>
        /// Virtual method that is called when the width menu is clicked. Overridden by the
        /// classes whose marks have a width.
        /// </summary>
        /// <param name="width">The width that was chosen from the width menu.</param>
        public virtual void L(int width)
        {
        }

        /// <summary>
        /// Virtual method that is called when start head command is called.
        /// </summary>
        /// <param name="style">The style that was chosen from the start head command.</param>
        public virtual void M(ImGearARTLineHeadType style)
        {
        }

        /// <summary>
        /// Virtual method that is called when end head command is called.
        /// </summary>
        /// <param name="style">The style that was chosen from the end head command.</param>
        public virtual void N(ImGearARTLineHeadType style)
        {
        }

        /// <summary>
        /// Virtual method that is called when the pen style command is called. Overridden by the
        /// classes whose marks have a pen style.
        /// </summary>
        /// <param name="style">The style that was chosen from the style command.</param>
        public virtual void O(ImGearARTPenStyle style)
        {
        }
        #endregion

        #region Text and Stamp specific

        /// <summary>
        /// Virtual method that is called when the Text/Stamp text command is executed.
        /// </summary>
        /// <param name="width">The value that was chosen from the text menu.</param>
        public virtual void P(int width)
        {
        }

        /// <summary>
        /// Virtual method that is called when the Text/Stamp orientation command is executed.
        /// </summary>
        /// <param name="orientation">The orientation that was chosen from the orientation menu.</param>
        public virtual void Q(ImGearOrientationModes orientation)
        {
        }

        /// <summary>
        /// Virtual method that is called when the Text/Stamp fit command is executed.
        /// </summary>
        /// <param name="fit">The fit mode that was chosen from the fit menu.</param>
        public virtual void R(ImGearFitModes fit)
        {
        }

        /// <summary>
        /// Virtual method that is called when the Text/Stamp wrap command is executed.
        /// </summary>
        /// <param name="wrap">Whether the text wraps.</param>
        public virtual void S(bool wrap)
        {
        }
        #endregion

        #region Button and Counter specific

        /// <summary>
        /// Virtual method that is called when the Button/Counter height command is executed.
        /// </summary>
        /// <param name="height">The height that was chosen from the menu.</param>
        public virtual void T(int height)
        {
        }

        /// <summary>
        /// Virtual method that is called when the Button/Counter width command is executed.
        /// </summary>
        /// <param name="width">The width that was chosen from the menu.</param>
        public virtual void U(int width)
        {
        }

        #endregion

        #region Protractor specific

        /// <summary>
        /// Virtual method that is called when the Protractor clockwise command is executed.
        /// </summary>
        /// <param name="clockwise">If the Protractor will open clockwise or counterclockwise.</param>
        public virtual void V(bool clockwise)
        {
        }

        #endregion

        #region Pin specific
        /// <summary>
        /// Virtual method that is called when the pin alignment change command is executed.
        /// </summary>
        /// <param name="alignment">The new pin alignment.</param>
        public virtual void W(ImGearARTPinAlignment alignment)
        {
        }
        #endregion

        #endregion
    }
}
