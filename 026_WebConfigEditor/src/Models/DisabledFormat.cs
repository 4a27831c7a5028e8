/*
 * Treats one image format as a switch over a shared comma-separated list held in the value
 * attribute of a disable-formats node. A format is enabled when its key is absent from that list.
 * A format may depend on another and then reads as disabled while its dependency is. Enabling it
 * first enables the dependency. It also listens to the dependency's PropertyChanged, so disabling
 * the dependency writes this format's key into the list too.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class DisabledFormat : XmlWorker, INotifyPropertyChanged
	{
		#region Initialization
		public DisabledFormat(string name, string key, DisabledFormat dependency, IXPathNavigable disableFormats)
			: base(null)
		{
			_name = name;
			_key = key;
			_dependency = dependency;
			if (dependency != null)
			{
				dependency.PropertyChanged += new PropertyChangedEventHandler(OnDependencyPropertyChanged);
			}
			_disableFormatsNode = disableFormats as XmlNode;
		}

		public DisabledFormat(string name, string key, IXPathNavigable disableFormats)
			: base(null)
		{
			_name = name;
			_key = key;
			_disableFormatsNode = disableFormats as XmlNode;
		}
		#endregion

		#region Properties
		public event PropertyChangedEventHandler PropertyChanged;
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Key
		{
			get
			{
				return _key;
			}
		}

		public bool IsEnabled
		{
			get
			{
				if (_dependency != null && !_dependency.IsEnabled)
				{
					return false;
				}
				return !ContainsFormat(_key);
			}
			set
			{
				if (value)
				{
					// Enabling the dependency raises its PropertyChanged, which runs
					// OnDependencyPropertyChanged here before this key is removed.
					if (_dependency != null)
					{
						if (!_dependency.IsEnabled)
						{
							_dependency.IsEnabled = true;
						}
					}
					RemoveFormat(_key);
				}
				else
				{
					// AddFormat ignores a key already listed, so disabling twice leaves one entry.
					AddFormat(_key);
				}
				OnPropertyChanged("IsEnabled");
			}
		}
		#endregion

		#region Concealed Properties
		private string Formats
		{
			get
			{
				return GetAttributeValue(_disableFormatsNode, "value");
			}
			set
			{
				SetAttributeValue(_disableFormatsNode, "value", value);
			}
		}
		#endregion

		#region Methods
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Event handlers
		private void OnDependencyPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DisabledFormat dependency = sender as DisabledFormat;
			if (dependency != null)
			{
				// When the dependency turns on, only the notification is passed on; this format's
				// own key stays as it was.
				if (dependency.IsEnabled)
				{
					OnPropertyChanged("IsEnabled");
				}
				else
				{
					IsEnabled = false;
				}
			}
		}
		#endregion

		#region Private methods
		private bool ContainsFormat(string key)
		{
			// Splitting on both comma and space turns "04C, 09C" into "04C", "" and "09C", so keys
			// are compared whole.
			string[] formats = this.Formats.Split(new char[] { ',', ' ' });
			foreach(string format in formats)
			{
				if (format == key)
				{
					return true;
				}
			}
			return false;
		}

		private void AddFormat(string key)
		{
			if (string.IsNullOrEmpty(this.Formats))
			{
				this.Formats = key;
			}
			else if (!ContainsFormat(key))
			{
				this.Formats += ", " + key;
			}
		}

		private void RemoveFormat(string key)
		{
			// Empty pieces left by the ", " separator are skipped. Removing "09C" from "04C, 09C,
			// 140" rebuilds "04C, 140".
			string[] formats = this.Formats.Split(new char[] { ',', ' ' });
			string newFormats = string.Empty;
			foreach (string format in formats)
			{
				if (string.IsNullOrEmpty(format))
				{
					continue;
				}
				if (format != key)
				{
					if (string.IsNullOrEmpty(newFormats))
					{
						newFormats = format;
					}
					else
					{
						newFormats += ", " + format;
					}
				}
			}
			this.Formats = newFormats;
		}
		#endregion

		#region Fields
		private string _name;
		private string _key;
		private XmlNode _disableFormatsNode;
		private DisabledFormat _dependency;
		#endregion
	}
}
