/*
 * Collects, once at construction, the fields of a form whose FullName begins with the given
 * prefix, then enumerates that fixed list. Later changes to the form are not seen.
 */
using A;
using ImageGear.Formats.PDF.Forms;
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
  internal class RUC : IEnumerable<Field>, IEnumerable
  {
    private readonly List<Field> fields = new List<Field>();

    internal RUC(global::ImageGear.Formats.PDF.Forms.Form form, string prefix)
    {
      foreach (global::ImageGear.Formats.PDF.Forms.Field field in form.Fields)
      {
        // StartsWith(string) compares using the current culture, and an empty prefix matches every
        // field.
        if (field.FullName.StartsWith(prefix))
          this.fields.Add(field);
      }
    }

    public IEnumerator GetEnumerator()
    {
      return (IEnumerator) this.fields.GetEnumerator();
    }

    IEnumerator<Field> IEnumerable<Field>.GetEnumerator()
    {
      return (IEnumerator<Field>) this.fields.GetEnumerator();
    }
  }
}
