namespace A
{
	using System.Collections.Generic;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>
	/// Reads the named members of a flat JSON object as text. A member the text lacks is left out of
	/// the result, so looking it up throws KeyNotFoundException; text that is not JSON throws
	/// FormatException.
	/// </summary>
	internal class RBB
	{
		public Dictionary<string, string> A(string json, string[] keys)
		{
			XElement root;
			try
			{
				using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
				{
					root = XElement.Load(reader);
				}
			}
			catch (XmlException ex)
			{
				throw new System.FormatException(ex.Message, ex);
			}
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (XElement member in root.Elements())
			{
				// Member names that are not XML names are kept in the "item" attribute.
				XAttribute item = member.Attribute("item");
				string name = item != null ? item.Value : member.Name.LocalName;
				if (System.Array.IndexOf(keys, name) >= 0)
				{
					values[name] = member.Value;
				}
			}
			return values;
		}
	}
}
