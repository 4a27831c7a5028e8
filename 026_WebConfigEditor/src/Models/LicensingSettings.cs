/*
 * Reads and edits the three appSettings entries keyed Solution:Name, Solution:Key and
 * License:Runtime, and derives the license kind from the solution name. Initialize locates the
 * three entries and records the first values it sees as distribution defaults. Later calls, such
 * as the one in InitializeDefault after the base class gets the default resource name, locate the
 * entries again but keep those recorded values. Export copies the three entries into another
 * document's appSettings.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class LicensingSettings : XmlWorker
	{
		#region Constants
		private static class XmlPathConstants
		{
			public static readonly string Add = "configuration/appSettings/add";
		}
		#endregion

		#region Initialization
		public LicensingSettings(IXPathNavigable document) : base(document)
		{
			Initialize();
		}
		#endregion

		#region Properties
		public LicenseType LicenseType
		{
			get
			{
				// An ordinal, case-sensitive prefix test: any name starting with the evaluation
				// text is evaluation, and every other name is Distribution.
				if (SolutionName.StartsWith("Evaluation or Development System", StringComparison.Ordinal))
				{
					return LicenseType.EvaluationOrDevelopment;
				}
				return LicenseType.Distribution;
			}
			set
			{
				switch (value)
				{
					// Switching to evaluation blanks both keys. Switching back restores the values
					// captured by the first Initialize, not any edits made later.
					case LicenseType.EvaluationOrDevelopment:
						SolutionName = "Evaluation or Development System";
						SolutionKey = string.Empty;
						LicenseKey = string.Empty;
						break;
					case LicenseType.Distribution:
						SolutionName = _defaultSolutionName;
						SolutionKey = _defaultSolutionKey;
						LicenseKey = _defaultLicenseKey;
						break;
				}
			}
		}

		public string SolutionName
		{
			get
			{
				return GetAttributeValue(_solutionNameNode, "value");
			}
			set
			{
				SetAttributeValue(_solutionNameNode, "value", value);
			}
		}

		public string SolutionKey
		{
			get
			{
				return GetAttributeValue(_solutionKeyNode, "value");
			}
			set
			{
				SetAttributeValue(_solutionKeyNode, "value", value);
			}
		}

		public string LicenseKey
		{
			get
			{
				return GetAttributeValue(_licenseKeyNode, "value");
			}
			set
			{
				SetAttributeValue(_licenseKeyNode, "value", value);
			}
		}
		#endregion

		#region Methods
		public void InitializeDefault()
		{
			Initialize("WebConfigEditor.Models.Resources.DefaultLicensing.xml");
			Initialize();
		}

		public void Export(IXPathNavigable document)
		{
			XmlDocument motherDocument = document as XmlDocument;
			if (motherDocument == null)
			{
				return;
			}
			XmlNode xConfigurationNode = XmlWorker.SmartCreateNode(document, document, "configuration") as XmlNode;
			XmlNode xAppSettingsNode = XmlWorker.SmartCreateNode(document, xConfigurationNode, "appSettings") as XmlNode;
			// Appended in the order name, key, license, after any entries the target's appSettings
			// already holds.
			xAppSettingsNode.AppendChild(motherDocument.ImportNode(_solutionNameNode, true));
			xAppSettingsNode.AppendChild(motherDocument.ImportNode(_solutionKeyNode, true));
			XmlNode xLicenseNode = xAppSettingsNode.AppendChild(motherDocument.ImportNode(_licenseKeyNode, true));
		}
		#endregion

		#region Private methods
		private void Initialize()
		{
			_solutionNameNode = GetElement(XmlPathConstants.Add, "key", "Solution:Name") as XmlNode;
			// Captured only while still null, so values read at construction survive
			// InitializeDefault.
			if (_defaultSolutionName == null)
			{
				_defaultSolutionName = SolutionName;
			}
			_solutionKeyNode = GetElement(XmlPathConstants.Add, "key", "Solution:Key") as XmlNode;
			if (_defaultSolutionKey == null)
			{
				_defaultSolutionKey = SolutionKey;
			}
			_licenseKeyNode = GetElement(XmlPathConstants.Add, "key", "License:Runtime") as XmlNode;
			if (_defaultLicenseKey == null)
			{
				_defaultLicenseKey = LicenseKey;
			}
		}
		#endregion

		#region Fields
		private XmlNode _solutionNameNode;
		private XmlNode _solutionKeyNode;
		private XmlNode _licenseKeyNode;

		private string _defaultSolutionName;
		private string _defaultSolutionKey;
		private string _defaultLicenseKey;
		#endregion
	}
}
