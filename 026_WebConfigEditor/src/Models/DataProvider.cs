/*
 * Base wrapper over one provider element of the configuration document. Every property reads or
 * writes an attribute of that element, so edits go straight into the shared XML. The type
 * attribute holds "class,assembly". Class and Assembly split it on the comma, and each setter
 * rebuilds it from the other half. Subclasses fix the provider kind and its description, and
 * SetUniqueName renames the element so its name is not already used in another collection.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;


namespace WebConfigEditor.Models
{
	public abstract class DataProvider : XmlWorker, ICloneable
	{
		#region Initialization
		protected DataProvider(IXPathNavigable node, IXPathNavigable document)
			: base(document)
		{
			_configNode = node as XmlNode;
		}
		#endregion

		#region Properties
		public string Name
		{
			get
			{
				return GetAttributeValue(_configNode, "name");
			}
			set
			{
				SetAttributeValue(_configNode, "name", value);
			}
		}

		public string Assembly
		{
			get
			{
				// For type "A.B,Lib" the getter returns "Lib"; a null or empty type returns null.
				string fullyScopedTypeName = GetAttributeValue(_configNode, "type");
				if (!string.IsNullOrEmpty(fullyScopedTypeName))
				{
					return fullyScopedTypeName.Split(',')[1];
				}
				return null;
			}
			set
			{
				// The current class is read first, so setting "Lib2" on "A.B,Lib" writes
				// "A.B,Lib2".
				string fullyScopedTypeName = string.Format(CultureInfo.InvariantCulture, "{0},{1}", Class, value);
				SetAttributeValue(_configNode, "type", fullyScopedTypeName);
			}
		}

		public string Class
		{
			get
			{
				string fullyScopedTypeName = GetAttributeValue(_configNode, "type");
				if (!string.IsNullOrEmpty(fullyScopedTypeName))
				{
					return fullyScopedTypeName.Split(',')[0];
				}
				return null;
			}
			set
			{
				string fullyScopedTypeName = string.Format(CultureInfo.InvariantCulture, "{0},{1}", value, Assembly);
				SetAttributeValue(_configNode, "type", fullyScopedTypeName);
			}
		}

		public IXPathNavigable Node
		{
			get
			{
				return _configNode;
			}
		}

		public abstract DataProviderType ProviderType { get; }

		public abstract string Description { get; }
		#endregion

		#region Methods
		public void SetUniqueName(DataProviderCollection providers)
		{
			if (providers == null)
			{
				return;
			}
			string proposedName = Name;
			int suffix = 2;
			// Each candidate is the unchanged original name plus the next suffix. If the other
			// collection holds "Files" and "Files2", the tries are "Files2" then "Files3", and the
			// name becomes "Files3".
			while (providers[proposedName] != null)
			{
				proposedName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", Name, suffix.ToString(CultureInfo.InvariantCulture));
				suffix++;
			}
			Name = proposedName;
		}

		public abstract object Clone();
		#endregion

		#region Fields
		private XmlNode _configNode;
		#endregion
	}
}
