/*
 * Reads license text from the registry through an injected reader. The subkey name is a fixed
 * prefix followed by the partner name. The value name is product, product version and service
 * version joined with the separator M(). The lookup always uses the 64-bit view through
 * GetValue64. A null result raises NOT_LICENSED.
 */
using ImageGear.Core;

namespace HistoryActions
{
	internal class RegistryLicenseLocator : Palettes.ITextTransformer
	{
		private Palettes.IObjectFactory registryReader;

		public RegistryLicenseLocator(Palettes.IObjectFactory reader)
		{
			RegistryReader(reader);
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		private Palettes.IObjectFactory RegistryReader()
		{
			return registryReader;
		}

		
		[System.Runtime.CompilerServices.SpecialName]
		private void RegistryReader(Palettes.IObjectFactory value)
		{
			registryReader = value;
		}

		public string ReadLicense(string partnerName, string productName, string productVersion, string serviceVersion)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(Resources.ResourceStrings.ru());
			stringBuilder.Append(partnerName);
			string subKeyName = stringBuilder.ToString();


			string keyValue = productName + Resources.ResourceStrings.M() + productVersion + Resources.ResourceStrings.M() + serviceVersion;
			// This number is passed unchanged as the hive argument of the registry reader.
			System.UIntPtr localMachine = new System.UIntPtr(2147483650u);

			// The cast expects a string or null from the reader; NativeRegistryReader returns only
			// those.
			string text = (string)RegistryReader().GetValue64(localMachine, subKeyName, keyValue);

			if (text == null)
			{
				throw new ImageGear.Core.ImGearException(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED, Resources.ResourceStrings.rV());
			}

			return text;
		}
	}
}
