/*
 * Wraps the magnifier's content control in a WPF popup that allows transparency. It applies the
 * ellipse style resource only when the magnifier is both elliptical and in pop-up mode.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.WPF {
    class MagnifierPopup : System.Windows.Controls.Primitives.Popup {
        private ImageGear.WPF.ImGearMagnifierPopUpCtl popupControl;

        private MagnifierPopup() {
        }
        public MagnifierPopup(ImageGear.WPF.ImGearMagnifierCtl magnifier) {
            this.popupControl = new ImageGear.WPF.ImGearMagnifierPopUpCtl(magnifier);

            if (magnifier.ShapeType == ImageGear.WPF.ImGearMagnifierShapeType.Ellipse) {
                if (magnifier.IsPopUp) {
                    // When no resource with this key is found, the control keeps its default
                    // style.
                    Style tmpRes = (Style)magnifier.TryFindResource("ImGearMagnifierPopUpCtl"); 
                    if (tmpRes != null) {
                        this.popupControl.Style = tmpRes;
                    }
                }
            }

            AllowsTransparency = true;
            this.Child = this.popupControl;
        }
    }
}
