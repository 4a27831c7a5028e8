/*
 * Builds and resizes text-from-file annotation marks. CreateMark turns two drag corners into a
 * rectangle, clones the annotator's text-from-file template and places the clone there.
 * UpdateBounds copies a new rectangle straight onto an existing mark.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace A {
    class TextFromFileMarkController : BoxMarkController {
        public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
            ImGearPoint[] corners = ImGearARTFormsMarkController.E(points);
            // Takes the smaller coordinates as the top-left corner, and counts the size
            // inclusively. For corners (10,20) and (4,30) this gives left 4, top 20, width 7 and
            // height 11.
            ImGearRectangle bounds = new ImGearRectangle(Math.Min(corners[0].X, corners[1].X),
                                                      Math.Min(corners[0].Y, corners[1].Y),
                                                      Math.Abs(
                                                           corners[1].X - corners[0].X) + 1,
                                                      Math.Abs(
                                                           corners[1].Y - corners[0].Y) + 1);
            // Starts from the template so its preset attributes carry over; the cast throws if the
            // template is not a text-from-file mark.
            ImGearARTTextFromFile mark = ((ImGearARTTextFromFile)((ImGearARTMark)createData.Annotator.Templates.TextFromFile).Clone());
            mark.X = bounds.Left;
            mark.Width = bounds.Width;
            mark.Y = bounds.Top;
            mark.Height = bounds.Height;
            // In legacy appearance mode, text is forced to red.
            if (ImGearART.IsLegacyAppearanceModeEnabled) {
                mark.TextColor = new ImGearRGBQuad(255, 0, 0);
            }
            return mark;
        }

        /// <summary>
        /// Takes newBounds as given, with no +1 size adjustment, and throws if the mark is not a
        /// text-from-file mark.
        /// </summary>
        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
            ImGearARTTextFromFile textMark = ((ImGearARTTextFromFile)(mark));
            textMark.X = newBounds.Left;
            textMark.Y = newBounds.Top;
            textMark.Width = newBounds.Width;
            textMark.Height = newBounds.Height;
        }
    }
}
