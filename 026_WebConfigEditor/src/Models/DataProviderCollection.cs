/*
 * Keeps a list of provider wrappers in step with the add elements under the image provider section
 * of a configuration document. Initialize scans those elements and wraps each new one as a File,
 * Sql or Custom provider, chosen by how its type attribute starts. It is re-run after anything
 * that changes the XML outside the list, such as loading a template or importing. Add and Remove
 * edit the XML and the list together, and Remove moves defaultProvider off a removed provider.
 * Export and the upgrade methods copy or rewrite parts of the section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class DataProviderCollection : XmlWorker, IEnumerable<DataProvider>
	{
		#region Constants
		/// <summary>
		/// Fixed names used to find the section declaration and to rewrite provider types.
		/// </summary>
		private static class TypeNameConstants
		{
			public static readonly string ImageDataProviderConfiguration = "ImageGear.Web.DataProviders.ImageDataProviderConfiguration,ImageGear.Web.Services";
			public static readonly string ImageDataProvider = "ImageGear.Web.DataProviders.ImageProvider";
			public static readonly string WebServicesAssembly = "ImageGear.Web.Services";
		}
		private static class XmlPathConstants
		{
			public static readonly string ConfigGroup = "configuration/ImageGear.Web.DataProviders.ImageProvider";
			public static readonly string Providers = "configuration/ImageGear.Web.DataProviders.ImageProvider/providers";
			public static readonly string AddProvider = "configuration/ImageGear.Web.DataProviders.ImageProvider/providers/add";
			public static readonly string Section = "configuration/configSections/section";
		}
		#endregion

		#region Initialization
		public DataProviderCollection(IXPathNavigable document)
			: base(document)
		{
			Initialize();
		}
		#endregion

		#region Properties
		public string DefaultProvider
		{
			get
			{
				return GetAttributeValue(_configGroup, "defaultProvider");
			}
			set
			{
				SetAttributeValue(_configGroup, "defaultProvider", value);
			}
		}

		public int Count
		{
			get
			{
				return _providers.Count;
			}
		}

		public DataProvider this[int index]
		{
			get
			{
				return _providers[index];
			}
		}

		/// <summary>
		/// Linear scan with ordinal string equality. It returns the first match or null, and
		/// Initialize and SetUniqueName use null to mean the name is unused.
		/// </summary>
		public DataProvider this[string name]
		{
			get
			{
				foreach (DataProvider provider in this)
				{
					if (provider.Name == name)
					{
						return provider;
					}
				}
				return null;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Unknown kinds, Custom included, fall back to the file template. The base overload gets
		/// the resource name first, then Initialize re-scans so the template's providers are
		/// wrapped.
		/// </summary>
		public void InitializeDefault(DataProviderType dataProviderType)
		{
			string defaultConfigPath = null;
			switch (dataProviderType)
			{
				case DataProviderType.File:
					defaultConfigPath = "WebConfigEditor.Models.Resources.FileDataProvider.xml";
					break;
				case DataProviderType.Sql:
					defaultConfigPath = "WebConfigEditor.Models.Resources.SqlDataProvider.xml";
					break;
				default:
					defaultConfigPath = "WebConfigEditor.Models.Resources.FileDataProvider.xml";
					break;
			}
			Initialize(defaultConfigPath);
			Initialize();
		}

		public void Add(DataProvider item)
		{
			if (item == null)
			{
				return;
			}
			// The item's node is moved, not copied, so it must belong to this document, as a Clone
			// of an existing provider does. AppendChild rejects a node from another document.
			XmlNode providers = _document.SelectSingleNode(XmlPathConstants.Providers);
			providers.AppendChild(item.Node as XmlNode);
			_providers.Add(item);
		}

		public void Import(DataProvider item)
		{
			if (item == null)
			{
				return;
			}
			XmlNode providers = _document.SelectSingleNode(XmlPathConstants.Providers);
			//Import item since it was loaded from the wrong document
			XmlNode importItem = _document.ImportNode(item.Node as XmlNode, true);
			providers.AppendChild(importItem);
			// The passed wrapper is not listed. Re-scanning wraps the imported copy instead, and
			// leaves it unwrapped if a provider with that name is already listed.
			Initialize();
		}

		public void Import(DataProviderCollection dataProviders)
		{
			if (dataProviders == null)
			{
				return;
			}
			// Merging starts at the two document elements, and the list is rebuilt only when the
			// merge reports a change.
			if (SmartMerge(dataProviders._document.DocumentElement, _document.DocumentElement))
			{
				Initialize();
			}
		}

		/// <summary>
		/// Renames each provider of this collection until its name is absent from the given one. A
		/// null argument leaves every name unchanged.
		/// </summary>
		public void SetUniqueNames(DataProviderCollection dataProviders)
		{
			foreach (DataProvider provider in this)
			{
				provider.SetUniqueName(dataProviders);
			}
		}

		public void Clear()
		{
			_document.RemoveAll();
			_providers.Clear();
		}

		public void Remove(DataProvider item)
		{
			if (item == null)
			{
				return;
			}
			// Only a wrapper that was in the list has its element detached, so removing an unknown
			// wrapper does nothing.
			if (_providers.Remove(item))
			{
				XmlNode node = item.Node as XmlNode;
				node.ParentNode.RemoveChild(node);
				// A removed default hands over to the first remaining provider, or becomes an
				// empty string when none remain.
				if (DefaultProvider == item.Name)
				{
					if (_providers.Count > 0)
					{
						DefaultProvider = _providers[0].Name;
					}
					else
					{
						DefaultProvider = string.Empty;
					}
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _providers.GetEnumerator();
		}

		public IEnumerator<DataProvider> GetEnumerator()
		{
			return _providers.GetEnumerator();
		}

		/// <summary>
		/// Copies only two things into the target: the section declaration whose name is the image
		/// provider type, and a deep copy of the provider section. SmartCreateNode supplies the
		/// configuration and configSections parents, and a target that is not an XmlDocument is
		/// ignored.
		/// </summary>
		public void Export(IXPathNavigable document)
		{
			XmlDocument motherDocument = document as XmlDocument;
			if(motherDocument == null)
			{
				return;
			}
			XmlNode xConfigurationNode = XmlWorker.SmartCreateNode(document, document, "configuration") as XmlNode;
			XmlNode xConfigSectionNode = XmlWorker.SmartCreateNode(document, xConfigurationNode, "configSections") as XmlNode;
			XmlNode xSectionDefinition = xConfigSectionNode.AppendChild(motherDocument.ImportNode(GetElement(XmlPathConstants.Section, "name", TypeNameConstants.ImageDataProvider) as XmlNode, true));
			XmlNode xConfigNode = xConfigurationNode.AppendChild(motherDocument.ImportNode(_configGroup, true));
		}

		/// <summary>
		/// Points the section declaration at the configuration class in the web services assembly.
		/// It then moves File and Sql providers to that assembly, keeping each one's class, while
		/// Custom providers keep their type.
		/// </summary>
		public void UpdateImageProviderAssemblyName()
		{
			XmlWorker.SetAttributeValue(GetElement(XmlPathConstants.Section, "name", TypeNameConstants.ImageDataProvider) as XmlNode, "type", TypeNameConstants.ImageDataProviderConfiguration);
			foreach (DataProvider provider in _providers)
			{
				switch (provider.ProviderType)
				{
					case DataProviderType.File:
					case DataProviderType.Sql:
						provider.Assembly = TypeNameConstants.WebServicesAssembly;
						break;
				}
			}
		}

		public void AddParseToken(string token)
		{
			// Sets parseToken on the provider section; WebConfiguration passes "{0}" when loading
			// a document that already has providers.
			XmlWorker.SmartCreateAttribute(_document, _configGroup, "parseToken", token);
		}

		/// <summary>
		/// Gives each Sql provider insert, select and delete statements for the Images table; other
		/// kinds are left untouched.
		/// </summary>
		public void AddInsertCommandAttributes()
		{
			foreach (DataProvider provider in _providers)
			{
				if (provider.ProviderType == DataProviderType.Sql)
				{
					XmlWorker.SmartCreateAttribute(_document, provider.Node, "insertCommand", "INSERT INTO [dbo].[Images] ( ID, DataMd5, DataEncoding, Data, FileName, Updated, Inserted, ArtDataMd5, ArtFileName, ArtDataEncoding, ArtData, DeleteByMd5 ) VALUES ( @ID, @DataMd5, @DataEncoding, @Data, @FileName, @Updated, @Inserted, @ArtDataMd5, @ArtFileName, @ArtDataEncoding, @ArtData, @DeleteByMd5 ); SELECT @ID as ImageId;");
					XmlWorker.SmartCreateAttribute(_document, provider.Node, "selectCommand", "SELECT ID,DataMd5,DataEncoding,Data,FileName,Updated,Inserted,ArtDataMd5,ArtFileName,ArtDataEncoding,ArtData,DeleteByMd5 FROM [dbo].[Images] WHERE ( ID = @ID );");
					XmlWorker.SmartCreateAttribute(_document, provider.Node, "deleteCommand", "DELETE FROM [dbo].[Images] WHERE ( ID = @ID );");
				}
			}
		}
		#endregion

		#region Private Methods
		private void Initialize()
		{
			// Re-selected on each call so it follows the section in the current XML.
			_configGroup = _document.SelectSingleNode(XmlPathConstants.ConfigGroup);
			foreach (XmlNode node in GetElementList(XmlPathConstants.AddProvider))
			{
				string name = GetAttributeValue(node, "name");
				string type = GetAttributeValue(node, "type");
				// Elements without a name or type are ignored, and a name already listed is
				// skipped. Repeated calls therefore keep existing wrappers and add only new
				// elements.
				if (name != null && type != null && this[name] == null)
				{
					// Prefix matching with ordinal comparison, so any type starting with the file
					// or SQL provider class name gets that subclass, whatever its assembly.
					if (type.StartsWith("ImageGear.Web.DataProviders.FileImageDataProvider", StringComparison.Ordinal))
					{
						_providers.Add(new FileDataProvider(node, _document));
					}
					else if (type.StartsWith("ImageGear.Web.DataProviders.SqlImageDataProvider", StringComparison.Ordinal))
					{
						_providers.Add(new SqlDataProvider(node, _document));
					}
					else
					{
						_providers.Add(new CustomDataProvider(node, _document));
					}
				}
			}
			// A lone provider becomes the default. With none, or two or more, the existing
			// defaultProvider value is left as it is.
			if (_providers.Count == 1)
			{
				DefaultProvider = _providers[0].Name;
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Filled in document order at the first scan; later scans and Add append to the end.
		/// </summary>
		private List<DataProvider> _providers = new List<DataProvider>();
		private XmlNode _configGroup;
		#endregion
	}
}
