using ImageGear.Web.DataProviders;
using System.Collections.Concurrent;
using System.Configuration.Provider;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Collection of Image Data Providers 
	/// </summary>
	public class ImageDataProviderCollection : ConcurrentDictionary<string, ProviderBase>
	{
		/// <summary>
		/// Constructs an Image Data Provider Collection
		/// </summary>
		public ImageDataProviderCollection()
			: base()
		{
		}
		/// <summary>
		/// Retrieves an Image Data Provider from the Image Data Provider Collection
		/// </summary>
		/// <param name="name">Name of the Image Data Provider</param>
		/// <returns>Provider Base</returns>
		public new ProviderBase this[string name]
		{
			get
			{
				ProviderBase p;
				// Unlike the dictionary indexer this hides, a missing name throws
				// ArgumentException carrying the provider name.
				if (!this.TryGetValue(name, out p))
				{
					throw new System.ArgumentException(string.Format("Provider {0} not found in collection", name));
				}
				return p;
			}
			set
			{
				// Setting never replaces an existing entry; a duplicate name throws instead.
				if (!TryAdd(name, value))
				{
					throw new System.ArgumentException(string.Format("Provider {0} already exists", name));
				}
			}
		}
	}
}
