/*
 * Wraps a provider element whose type matched neither the file nor the SQL prefix, reports it as
 * Custom, and describes it only by the assembly and class parts of its type attribute.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class CustomDataProvider : DataProvider, ICloneable
	{
		public CustomDataProvider(IXPathNavigable node, IXPathNavigable document) : base(node, document) { }

		public override DataProviderType ProviderType
		{
			get
			{
				return DataProviderType.Custom;
			}
		}

		public override string Description
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("Assembly: ");
				builder.Append(this.Assembly);
				builder.Append("\nClass: ");
				builder.Append(this.Class);
				return builder.ToString();
			}
		}

		public override object Clone()
		{
			// Node.Clone copies the element deeply but leaves it unattached in the same document,
			// so the copy can be appended by the collection's Add.
			return new CustomDataProvider((Node as XmlNode).Clone(), _document);
		}
	}
}
