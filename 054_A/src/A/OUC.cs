/*
 * Exposes a ChoiceField's options as a NativeObjectArray of ChoiceOption. Count, per-index
 * handles, index lookup and index-based H all go through static ChoiceField native calls on the
 * parent's S handle, each followed by ER(false) on the parent. Add, F and G throw
 * NotSupportedException, and Remove finds the index before removing.
 */
using System;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.Forms.Internal;

namespace A
{
  internal class OUC : NativeObjectArray<ChoiceOption, ChoiceField>
  {
    public OUC(ChoiceField parent)
      : base(parent)
    {
    }

    internal void B(bool updateParent)
    {
      base.B();
      // The parent's WB is also called with false only when updateParent is true and the parent is
      // a CheckBox or RadioGroup; otherwise only the base B runs.
      if (!updateParent || !((object) this.m_parent is CheckBox || (object) this.m_parent is RadioGroup))
        return;
      this.m_parent.WB.B(false);
    }

    internal override void B()
    {
      this.B(true);
    }

    public override void Add(ChoiceOption option)
    {
      throw new NotSupportedException();
    }

    public override bool Remove(ChoiceOption option)
    {
      // A missing option gives index -1, so Remove returns false instead of throwing.
      int index = this.IndexOf(option);
      if (index < 0)
        return false;
      this.RemoveAt(index);
      return true;
    }

    internal override ChoiceOption C(IntPtr handle)
    {
      return new ChoiceOption(handle);
    }

    internal override ChoiceOption C(IntPtr handle, Field field)
    {
      return new ChoiceOption(handle, field);
    }

    internal override int D()
    {
      int num = ChoiceField.JMB(this.m_parent.S);
      this.m_parent.ER(false);
      return num;
    }

    internal override IntPtr E(int index)
    {
      IntPtr num = ChoiceField.KMB(this.m_parent.S, index);
      this.m_parent.ER(false);
      return num;
    }

    internal override void F(IntPtr handle)
    {
      throw new NotSupportedException();
    }

    internal override void G(IntPtr handle)
    {
      throw new NotSupportedException();
    }

    internal override void H(int index)
    {
      ChoiceField.VMB(this.m_parent.S, index);
      this.m_parent.ER(false);
    }

    internal override int I(IntPtr handle)
    {
      int num = ChoiceField.WMB(this.m_parent.S, handle);
      this.m_parent.ER(false);
      return num;
    }
  }
}
