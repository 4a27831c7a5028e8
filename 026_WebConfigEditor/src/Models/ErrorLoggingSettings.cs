/*
 * Exposes the trace switch level and the log file of the system.diagnostics section, and copies
 * that section into an export document. Initialize caches the switch named imageGearSwitch and the
 * listener named imageGearListener under the sources. It must be re-run whenever the XML is
 * replaced, as InitializeDefault does after giving the base class the default resource name.
 */
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class ErrorLoggingSettings : XmlWorker
	{
		#region Constants
		static class XmlPathConstants
		{
			public static readonly string AddSharedListener = "configuration/system.diagnostics/sharedListeners/add";
			public static readonly string AddSwitch = "configuration/system.diagnostics/switches/add";
			public static readonly string Source = "configuration/system.diagnostics/sources/source";
			public static readonly string SourceAddListener = "configuration/system.diagnostics/sources/source/listeners/add";
		}
		#endregion

		#region Initialization
		public ErrorLoggingSettings(IXPathNavigable document)
			: base(document)
		{
			Initialize();
		}
		#endregion

		#region Properties
		public ErrorLevel ErrorLevel
		{
			get
			{
				// Matching is exact and case-sensitive; any other text, including a missing value,
				// reads as Off.
				string value = GetAttributeValue(_switchNode, "value");
				switch (value)
				{
					case "Off":
						return ErrorLevel.Off;
					case "Critical":
						return ErrorLevel.Critical;
					case "Error":
						return ErrorLevel.Error;
					case "Warning":
						return ErrorLevel.Warning;
					case "Information":
						return ErrorLevel.Information;
					case "Verbose":
						return ErrorLevel.Verbose;
					default:
						return ErrorLevel.Off;
				}
			}
			set
			{
				// Writes the enum member's name, which reads back unchanged when it is one of the
				// six names above.
				string errorLevel = value.ToString();
				SetAttributeValue(_switchNode, "value", errorLevel);
			}
		}

		public string LogFile
		{
			get
			{
				// Reads the listener under the source, not the shared listener, so LogFile edits
				// only that element.
				return GetAttributeValue(_listenerNode, "initializeData");
			}
			set
			{
				SetAttributeValue(_listenerNode, "initializeData", value);
			}
		}
		#endregion

		#region Methods
		public void InitializeDefault()
		{
			Initialize("WebConfigEditor.Models.Resources.DefaultErrorLogging.xml");
			Initialize();
		}

		/// <summary>
		/// Copies the shared listener, the switch and the imageGearSource source into the target,
		/// under parents that SmartCreateNode supplies. A target that is not an XmlDocument is
		/// ignored.
		/// </summary>
		public void Export(IXPathNavigable document)
		{
			XmlDocument motherDocument = document as XmlDocument;
			if (motherDocument == null)
			{
				return;
			}
			XmlNode xConfigurationNode = XmlWorker.SmartCreateNode(document, document, "configuration") as XmlNode;
			XmlNode xSystemDiagnosticsNode = XmlWorker.SmartCreateNode(document, xConfigurationNode, "system.diagnostics") as XmlNode;
			XmlNode xSharedListeners = XmlWorker.SmartCreateNode(document, xSystemDiagnosticsNode, "sharedListeners") as XmlNode;
			XmlNode xSharedListener = xSharedListeners.AppendChild(motherDocument.ImportNode(GetElement(XmlPathConstants.AddSharedListener, "name", "imageGearListener") as XmlNode, true));
			XmlNode xSwitches = XmlWorker.SmartCreateNode(document, xSystemDiagnosticsNode, "switches") as XmlNode;
			XmlNode xSwitch = xSwitches.AppendChild(motherDocument.ImportNode(_switchNode, true));
			XmlNode xSources = XmlWorker.SmartCreateNode(document, xSystemDiagnosticsNode, "sources") as XmlNode;
			XmlNode xSource = xSources.AppendChild(motherDocument.ImportNode(GetElement(XmlPathConstants.Source, "name", "imageGearSource") as XmlNode, true));
			//note: don't import anything from xListener (due to absolute paths, this will only work on machines which created them)
		}
		#endregion

		#region Private methods
		private void Initialize()
		{
			// Each element is picked by its name attribute from the elements on the given path.
			_switchNode = GetElement(XmlPathConstants.AddSwitch, "name", "imageGearSwitch") as XmlNode;
			_listenerNode = GetElement(XmlPathConstants.SourceAddListener, "name", "imageGearListener") as XmlNode;
		}
		#endregion

		#region Fields
		private XmlNode _switchNode;
		private XmlNode _listenerNode;
		#endregion
	}
}
