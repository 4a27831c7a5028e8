/*
 * Delegate that receives a DIB, a row number and a conversion context, and returns an
 * ImGearArrayRef.
 */
using ImageGear.Core;

#nullable disable
namespace App.Core;

internal delegate ImGearArrayRef ProcessCallback(ImGearDIB dib, int row, ConversionContext context);
