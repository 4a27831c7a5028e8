/*
 * Builds and resizes typed-text marks. The drag's two corners become an inclusive rectangle, and a
 * clone of the annotator's typed-text template is placed there.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace A { class TypedTextMarkController : BoxMarkController {
  public override ImGearARTMark CreateMark(IEnumerable<ImGearPoint> points, ImGearARTFormsCreateMarkData createData) {
		ImGearPoint[] points1 = ImGearARTFormsMarkController.E(points);
		// For corners (5,8) and (2,3), the result is left 2, top 3, width 4 and height 6.
		ImGearRectangle bounds = new ImGearRectangle(Math.Min(points1[0].X, points1[1].X), Math.Min(points1[0].Y, points1[1].Y), Math.Abs(points1[1].X - points1[0].X) + 1, Math.Abs(points1[1].Y - points1[0].Y) + 1);
		ImGearARTTypedText mark = ((ImGearARTTypedText)((ImGearARTMark)createData.Annotator.Templates.TypedText).Clone());
		mark.X = bounds.Left;
		mark.Width = bounds.Width;
		mark.Y = bounds.Top;
		mark.Height = bounds.Height;
		// Legacy appearance mode overrides the template's text color with red.
		if(ImGearART.IsLegacyAppearanceModeEnabled) {
			mark.TextColor = new ImGearRGBQuad(255, 0, 0);
		}
		return mark;
  }
  /// <summary>
  /// Applies newBounds exactly as given, and the cast throws for marks of other types.
  /// </summary>
  public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds) {
		ImGearARTTypedText typedText = ((ImGearARTTypedText)(mark));
		typedText.X = newBounds.Left;
		typedText.Y = newBounds.Top;
		typedText.Width = newBounds.Width;
		typedText.Height = newBounds.Height;
  }
}}
