/*
 * Wraps an indenting System.Xml writer and numbers the objects that are referenced elsewhere in
 * the output. Identifiers are created during the pre-write pass and read back while elements and
 * references are written. Close releases the writer and forgets all numbers, so an identifier
 * means something only within one document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvroLia.Serialization
{
	public class XmlWriter : IDisposable
	{
		Dictionary<object, int> m_ReferenceResolver = new Dictionary<object, int>();

		private System.Xml.XmlWriter m_Writer;

		public System.Xml.XmlWriter Writer
		{
			get { return m_Writer; }
		}

		public void Open(System.IO.Stream stream)
		{
			if (m_Writer != null)
				Close();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			m_Writer = System.Xml.XmlWriter.Create(stream, settings);
		}

		public void Close()
		{
			if (m_Writer != null)
			{
				m_Writer.Close();
				m_Writer = null;
				m_ReferenceResolver.Clear();
			}
		}

		public void Dispose()
		{
			Close();
		}

		#region Reference Resolver

		public void CreateIdentifier(
			object reference
		)
		{
			// Numbers start at 1 and follow the order of first registration; registering an object
			// again keeps its number. Example: A, B, A gives A=1 and B=2. Objects are matched by
			// Equals and GetHashCode, so distinct objects that compare equal share one number.
			if (!m_ReferenceResolver.ContainsKey(reference))
				m_ReferenceResolver.Add(reference, m_ReferenceResolver.Count + 1);
		}

		public int GetIdentifier(
			object reference
		)
		{
			// -1 means not registered, and callers treat any negative value as having no
			// identifier.
			if (!m_ReferenceResolver.ContainsKey(reference))
				return -1;

			return m_ReferenceResolver[reference];
		}
		#endregion
	}
}
