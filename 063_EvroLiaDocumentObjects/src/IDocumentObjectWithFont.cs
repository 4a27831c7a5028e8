/*
 * Font contract: a list of font properties, a font source, font-bearing children, and checks of
 * whether the font data came from PDF completely, partially or not at all.
 */
using System.Collections.Generic;

namespace EvroLia.DocumentObjects
{
  /// <summary>the interface for hacking the PoppyAttributata and MiscAbbyyDocumentHandler::MakeDocumentObjectConstruction</summary>
  public interface IDocumentObjectWithFont
  {
    List<IFontProperty> FontProperties { get; set; }
    FontSource FontSource { get; set; }
    List<IDocumentObjectWithFont> FontChildren { get; } 
    bool IsCompletelyFontProcessedFromPDF();
    bool IsPartiallyFontProcessedFromPDF();
    bool IsNotFontProcessedFromPDFAtAll();
    bool HasValidFontInfo(out bool validFamily);
  }
}
