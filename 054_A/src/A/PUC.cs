/*
 * Exposes a Field's widget annotations as a NativeObjectArray of WidgetAnnotation. Count, handles
 * and indexes come from static Field native calls on the parent's S handle, each followed by
 * ER(false). A widget is built from its handle by asking the annotation for a page index and
 * taking that page from the parent's YB.Pages.
 */
using System;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.Forms.Internal;

namespace A
{
  internal class PUC : NativeObjectArray<WidgetAnnotation, Field>
  {
    public PUC(Field parent)
      : base(parent)
    {
    }

    internal void B(bool updateParent)
    {
      base.B();
      if (!updateParent || !((object) this.m_parent is CheckBox || (object) this.m_parent is RadioGroup))
        return;
      ((ChoiceField) this.m_parent).ZB.B(false);
    }

    internal override void B()
    {
      this.B(true);
    }

    public override bool Remove(WidgetAnnotation item)
    {
      // Short-circuits: an absent item returns false without calling base.Remove, and success also
      // requires that the item is gone afterwards.
      return this.Contains(item) && base.Remove(item) && !this.Contains(item);
    }

    internal override WidgetAnnotation C(IntPtr handle)
    {
      // Both C overloads ignore the field argument and resolve the page the same way; the PHB
      // result is the index into YB.Pages.
      int num = ImGearPDFAnnotation.PHB(handle);
      this.m_parent.ER(false);
      return WidgetAnnotation.UHB(this.m_parent.Type, handle, (ImGearPDFPage) this.m_parent.YB.Pages[num]);
    }

    internal override WidgetAnnotation C(IntPtr handle, Field field)
    {
      int num = ImGearPDFAnnotation.PHB(handle);
      this.m_parent.ER(false);
      return WidgetAnnotation.UHB(this.m_parent.Type, handle, (ImGearPDFPage) this.m_parent.YB.Pages[num]);
    }

    internal override int D()
    {
      int num = Field.RLB(this.m_parent.S);
      this.m_parent.ER(false);
      return num;
    }

    internal override IntPtr E(int index)
    {
      IntPtr num = Field.SLB(this.m_parent.S, index);
      this.m_parent.ER(false);
      return num;
    }

    internal override void G(IntPtr handle)
    {
      Field.TLB(this.m_parent.S, handle);
      this.m_parent.ER(false);
    }

    internal override void F(IntPtr handle)
    {
      Field.VLB(this.m_parent.S, handle);
      this.m_parent.ER(false);
    }

    internal override void H(int index)
    {
      // H resolves the handle at the index and passes it to F, so both paths end in the same
      // native call.
      IntPtr intPtr = Field.SLB(this.m_parent.S, index);
      this.m_parent.ER(false);
      this.F(intPtr);
    }

    internal override int I(IntPtr handle)
    {
      int num = Field.EMB(this.m_parent.S, handle);
      this.m_parent.ER(false);
      return num;
    }
  }
}
