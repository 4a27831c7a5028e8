/*
 * Gives access to form fonts through three igPDFnu.dll exports: a count, a lookup by name and a
 * lookup by index. The exports take no handle, so results do not depend on the instance used. Each
 * getter calls its export, then ER(false), and passes any exception to DR, returning 0 or null if
 * DR returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace A
{
  internal sealed class QUC : ImGearPDFObject, IEnumerable
  {
    internal QUC()
    {
    }

    [DllImport("igPDFnu.dll", EntryPoint = "CPDFAcroformField_GetFontCount", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int UOB();

    internal override void IC()
    {
    }

    public int ROB
    {
      get
      {
        int num = 0;
        try
        {
          num = QUC.UOB();
          this.ER(false);
        }
        catch (Exception ex)
        {
          this.DR(ex);
        }
        return num;
      }
    }

    [DllImport("igPDFnu.dll", EntryPoint = "CPDFAcroformField_GetFontByName", CallingConvention = CallingConvention.Cdecl)]
    internal static extern ImGearPDEFont VOB([MarshalAs(UnmanagedType.LPWStr)] string name);

    /// <summary>
    /// Both indexers share the name SOB, which is how languages without indexer syntax see them.
    /// </summary>
    [IndexerName("SOB")]
    public ImGearPDEFont this[string name]
    {
      get
      {
        ImGearPDEFont imGearPDEFont = (ImGearPDEFont) null;
        try
        {
          imGearPDEFont = QUC.VOB(name);
          this.ER(false);
        }
        catch (Exception ex)
        {
          this.DR(ex);
        }
        return imGearPDEFont;
      }
    }

    [DllImport("igPDFnu.dll", EntryPoint = "CPDFAcroformField_GetFontByIndex", CallingConvention = CallingConvention.Cdecl)]
    internal static extern ImGearPDEFont WOB(int index);

    [IndexerName("SOB")]
    public ImGearPDEFont this[int index]
    {
      get
      {
        ImGearPDEFont imGearPDEFont = (ImGearPDEFont) null;
        try
        {
          imGearPDEFont = QUC.WOB(index);
          this.ER(false);
        }
        catch (Exception ex)
        {
          this.DR(ex);
        }
        return imGearPDEFont;
      }
    }

    public IEnumerator<ImGearPDEFont> TOB()
    {
      return (IEnumerator<ImGearPDEFont>) null;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) this.TOB();
    }
  }
}
