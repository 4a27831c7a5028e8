/*
 * Delegate like ProcessCallback, with column and count parameters added before the conversion
 * context.
 */
using ImageGear.Core;

#nullable disable
namespace App.Core;

internal delegate ImGearArrayRef RenderCallback(
  ImGearDIB dib,
  int row,
  int column,
  int count,
  ConversionContext context);
