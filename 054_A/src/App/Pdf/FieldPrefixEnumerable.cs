/*
 * Copies every form field whose full name begins with the given prefix into a list once, at
 * construction, so later changes to the form do not alter what is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Formats.PDF.Forms;

namespace App.Pdf
{
	/// <summary>
	/// Enumerates the fields whose full names start with a given prefix.
	/// </summary>
	internal class FieldPrefixEnumerable : IEnumerable<Field>
	{
		readonly List<Field> _fields = new List<Field>();

		internal FieldPrefixEnumerable(Form form, string fullName)
		{
			foreach ( Field field in form.Fields )
			{
				// This comparison is culture-sensitive. An empty prefix matches every field.
				if ( field.FullName.StartsWith(fullName) )
				{
					_fields.Add(field);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _fields.GetEnumerator();
		}

		IEnumerator<Field> IEnumerable<Field>.GetEnumerator()
		{
			return _fields.GetEnumerator();
		}
	}
}
