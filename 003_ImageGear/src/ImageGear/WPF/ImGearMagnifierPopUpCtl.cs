/*
 * Supplies the content control shown inside the magnifier pop-up. It sets its own DataContext, so
 * bindings read its properties. Each property is computed on every read from the owning
 * magnifier's current PopupWidth, PopupHeight and BorderWidth. Center is half the pop-up size, and
 * ImageRadius is that half minus the border on each axis.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.WPF{
    public class ImGearMagnifierPopUpCtl : System.Windows.Controls.Control {
        private ImGearMagnifierCtl parent;

        #region Constructor
        public ImGearMagnifierPopUpCtl(ImGearMagnifierCtl parent)
            : 
            base() {
            this.DataContext = this;
            this.parent = parent;
        }

        #endregion

        private ImGearMagnifierPopUpCtl() {

        }

        static ImGearMagnifierPopUpCtl() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMagnifierPopUpCtl),
                                                new FrameworkPropertyMetadata(typeof(ImGearMagnifierPopUpCtl)));
        }

        #region Properties

        public ImGearMagnifierCtl ParentCtl {
            get { return parent; }
        }

        public System.Windows.Point Center {
            get {
                // PopupWidth and PopupHeight are ints, so this is integer division: a width of 101
                // gives 50, not 50.5.
                return new System.Windows.Point(ParentCtl.PopupWidth /
                    2, ParentCtl.PopupHeight / 2);
            }
        }

        public System.Windows.Size ImageRadius {
            get {
                // With the default 100 by 100 size and border width 10, this yields a 40 by 40
                // radius.
                return new System.Windows.Size(ParentCtl.PopupWidth /
                    2 - ParentCtl.BorderWidth, ParentCtl.PopupHeight / 2 - ParentCtl.BorderWidth);

            }
        }

        #endregion
    }
}
