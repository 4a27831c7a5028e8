using System.Collections.Concurrent;
using System.Configuration;
using System.Configuration.Provider;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Deserializes the "ImageDataProviders" section in the configuration file into an ImageDataProviderConfiguration instance.
	/// </summary>
	public class ImageDataProviderConfiguration : ConfigurationSection
	{
		/// <summary>
		/// Constructs an Image Data Provider Configuration.
		/// </summary>
		public ImageDataProviderConfiguration()
		{
		}
		/// <summary>
		/// Provider settings manage use of and configuration options for your providers.
		/// </summary>
		[ConfigurationProperty("providers")]
		public ProviderSettingsCollection Providers
		{
			get { return (ProviderSettingsCollection)base["providers"]; }
		}
		/// <summary>
		/// Used to specify the default provider name within the Data Access Facade Library.
		/// </summary>
		[ConfigurationProperty("default", DefaultValue = "SqlImageProvider")]
		public string Default
		{
			// Defaults to "SqlImageProvider" when the section omits "default".
			get { return (string)base["default"]; }
			set { base["default"] = value; }
		}
		/// <summary>
		/// Used to specify a parameter token delimiter within the Data Access Facade Library.
		/// </summary>
		[ConfigurationProperty("parseToken", IsRequired=false, DefaultValue= "!" )]
		public string ParseToken
		{
			// The token delimiter defaults to "!" when it is not configured.
			get { return (string)base["parseToken"]; }
			set { base["parseToken"] = value; }
		}
		/// <summary>
		/// Name of the assembly that needs to be loaded for configuration instantiation.
		/// </summary>
		[ConfigurationProperty("assembly")]
		public string Assembly
		{
			// These two entries carry a ConfigurationProperty attribute, so they are declared
			// as section properties.
			get { return (string)base["assembly"]; }
			set { base["assembly"] = value; }
		}
		/// <summary>
		/// Base Class of the Image Data Provider.
		/// </summary>
		[ConfigurationProperty("providerBaseClass")]
		public string ProviderBaseClass
		{
			get { return (string)base["providerBaseClass"]; }
			set { base["providerBaseClass"] = value; }
		}
	}
}
