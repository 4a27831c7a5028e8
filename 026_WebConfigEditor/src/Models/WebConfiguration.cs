/*
 * Owns one XmlDocument and the settings objects that all read and write it, so every edit made
 * through them lands in the same XML. Loading from a stream turns on change tracking for IsDirty,
 * then upgrades older content and fills in defaults section by section. Save writes the document
 * as it stands. Export builds a fresh configuration from only the parts each settings object
 * copies, and saves that instead.
 */
using System.IO;
using System.Xml;


namespace WebConfigEditor.Models
{
	public class WebConfiguration
	{
		#region Initialization
		/// <summary>
		/// Builds an empty configuration with no change tracking, so IsDirty stays false; Export
		/// uses one as its target.
		/// </summary>
		public WebConfiguration()
		{
			_document = new XmlDocument();
			XmlNode xDeclaration = _document.AppendChild(_document.CreateXmlDeclaration("1.0", "utf-8", null));
			XmlNode xConfigurationNode = _document.AppendChild(_document.CreateElement("configuration"));
			_servicesSettings = new ServiceSettings(_document);
			_licensingSettings = new LicensingSettings(_document);
			_errorLoggingSettings = new ErrorLoggingSettings(_document);
			_connectionStrings = new ConnectionStringCollection(_document);
			_dataProviders = new DataProviderCollection(_document);
		}

		public WebConfiguration(Stream stream)
		{
			_document = new XmlDocument();
			// A null stream gives the same empty skeleton as the parameterless constructor, but
			// still goes through the upgrades and defaults below.
			if (stream == null)
			{
				XmlNode xDeclaration = _document.AppendChild(_document.CreateXmlDeclaration("1.0", "utf-8", null));
				XmlNode xConfigurationNode = _document.AppendChild(_document.CreateElement("configuration"));
			}
			else
			{
				_document.Load(stream);
				// Only a FileStream supplies a name; other streams leave FileName null.
				FileStream fileStream = stream as FileStream;
				if (fileStream != null)
				{
					_fileName = fileStream.Name;
				}
			}
			// Handlers are attached before the upgrades run, so any change those make to the
			// document already sets IsDirty.
			_document.NodeChanged += new XmlNodeChangedEventHandler(OnDocumentChanged);
			_document.NodeInserted += new XmlNodeChangedEventHandler(OnDocumentChanged);
			_document.NodeRemoved += new XmlNodeChangedEventHandler(OnDocumentChanged);
			_servicesSettings = new ServiceSettings(_document);
			_servicesSettings.UpdateToFullyQualifiedName();
			_servicesSettings.AddUploadStreamAttributes();
			_servicesSettings.UpdateComponentAssemblyVersion();
			_servicesSettings.InitializeDefault();
			_servicesSettings.RemoveHttpHandlers();
			_licensingSettings = new LicensingSettings(_document);
			_licensingSettings.InitializeDefault();
			_errorLoggingSettings = new ErrorLoggingSettings(_document);
			_errorLoggingSettings.InitializeDefault();
			_connectionStrings = new ConnectionStringCollection(_document);
			_dataProviders = new DataProviderCollection(_document);
			// An empty provider list gets the file provider template. An existing list instead has
			// its types, parse token and SQL commands upgraded in place.
			if (_dataProviders.Count == 0)
			{
				_dataProviders.InitializeDefault(DataProviderType.File);
			}
			else
			{
				_dataProviders.UpdateImageProviderAssemblyName();
				_dataProviders.AddParseToken("{0}");
				_dataProviders.AddInsertCommandAttributes();
			}
		}
		#endregion

		#region Properties
		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
		}

		public string Xml
		{
			get
			{
				return _document.OuterXml;
			}
		}

		public ErrorLoggingSettings ErrorLogging
		{
			get
			{
				return _errorLoggingSettings;
			}
		}

		public LicensingSettings Licensing
		{
			get
			{
				return _licensingSettings;
			}
		}

		public ServiceSettings Services
		{
			get
			{
				return _servicesSettings;
			}
		}

		public DataProviderCollection DataProviders
		{
			get
			{
				return _dataProviders;
			}
		}

		public ConnectionStringCollection ConnectionStrings
		{
			get
			{
				return _connectionStrings;
			}
		}
		#endregion

		#region Methods
		public void Save(Stream outStream)
		{
			RemoveWhitespace();
			_document.Save(outStream);
		}

		public void Export(Stream outStream)
		{
			// The new document starts as a bare configuration root, and each section then adds
			// only what its own Export copies.
			WebConfiguration exportConfig = new WebConfiguration();
			_servicesSettings.Export(exportConfig._document);
			_licensingSettings.Export(exportConfig._document);
			_errorLoggingSettings.Export(exportConfig._document);
			_dataProviders.Export(exportConfig._document);
			_connectionStrings.Export(exportConfig._document);
			exportConfig.RemoveWhitespace();
			exportConfig.Save(outStream);
		}
		#endregion

		#region Private Methods
		private void RemoveWhitespace()
		{
			XmlNode endNode = _document.SelectSingleNode("//configuration/system.diagnostics/sources/source[position()=last()]");
			if (endNode != null)
			{
				// Reinserting a node first takes it out of its place; with a null reference node,
				// InsertAfter puts it first among its parent's children.
				endNode.ParentNode.InsertAfter(endNode, null);
			}
		}
		#endregion

		#region Event handlers
		private void OnDocumentChanged(object sender, XmlNodeChangedEventArgs e)
		{
			// An insertion has no old parent and a removal has no new one, so both count. A plain
			// change counts only when the value actually differs.
			if(e.NewParent != e.OldParent || e.NewValue != e.OldValue)
			{
				_isDirty = true;
			}
		}
		#endregion

		#region Fields
		private bool _isDirty = false;
		private string _fileName;
		private XmlDocument _document;
		private ErrorLoggingSettings _errorLoggingSettings;
		private LicensingSettings _licensingSettings;
		private ServiceSettings _servicesSettings;
		private DataProviderCollection _dataProviders;
		private ConnectionStringCollection _connectionStrings;
		#endregion
	}
}
