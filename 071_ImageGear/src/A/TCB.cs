namespace A
{
	using ImageGear.Core;
	using System;
	using System.Collections.Generic;

	internal sealed class TCB
	{

		private static Dictionary<MeteredLicensingErrorCode, string> errorMessages;

		private NBB licensingServiceConnector;

		private RCB meteredFeatures;

		private SCB connectionInfo;

		private MeteredLicensingErrorCode lastError;

		private OBB webClientFactory;

		static TCB()
		{
			// H returns an empty string for any code that is missing from this table.
			errorMessages = new Dictionary<MeteredLicensingErrorCode, string>();
			errorMessages[MeteredLicensingErrorCode.EC_OK] = "";
			errorMessages[MeteredLicensingErrorCode.EC_ULF_ERROR] = TFB.B(51907);
			errorMessages[MeteredLicensingErrorCode.EC_GENERIC_HTTPS_ERROR] = TFB.B(51968);
			errorMessages[MeteredLicensingErrorCode.EC_INVALID_SERVICE_INFO] = TFB.B(52023);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_LICENSE_REQUEST_FAILED] = TFB.B(52126);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_LICENSE_REQUEST_STATUS] = TFB.B(52266);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_USAGE_REPORT_FAILED] = TFB.B(52458);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_USAGE_REPORT_STATUS] = TFB.B(52569);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_UNKNOWN_HOST] = TFB.B(52733);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_CERT_VERIFY_FAILED] = TFB.B(52806);
			errorMessages[MeteredLicensingErrorCode.EC_HTTPS_INVALID_METERING_ID] = TFB.B(52883);
			errorMessages[MeteredLicensingErrorCode.EC_INVALID_LICENSE] = TFB.B(53008);
			errorMessages[MeteredLicensingErrorCode.EC_NO_TRANSACTIONS] = TFB.B(53061);
			errorMessages[MeteredLicensingErrorCode.EC_LICENSE_EXPIRED] = TFB.B(53112);
			errorMessages[MeteredLicensingErrorCode.EC_INVALID_SIGNATURE] = TFB.B(53165);
		}

		internal TCB()
			: this(new ADB())
		{
		}

		internal TCB(OBB webClientFactory)
		{
			MeteredFeatures = new RCB();
			WebClientFactory = webClientFactory;
			AppDomain.CurrentDomain.ProcessExit += OnDomainExit;
			AppDomain.CurrentDomain.DomainUnload += OnDomainExit;
		}

		internal NBB LicensingServiceConnector
		{
			get
			{
				return licensingServiceConnector;
			}
			set
			{
				licensingServiceConnector = value;
			}
		}

		internal RCB MeteredFeatures
		{
			get
			{
				return meteredFeatures;
			}
			set
			{
				meteredFeatures = value;
			}
		}

		internal SCB ConnectionInfo
		{
			get
			{
				return connectionInfo;
			}
			set
			{
				connectionInfo = value;
			}
		}

		internal MeteredLicensingErrorCode G
		{
			get
			{
				// When the stored code is EC_OK, the connector's error is returned, so failures
				// from network calls show here without being copied.
				if (lastError == MeteredLicensingErrorCode.EC_OK)
				{
					return LicensingServiceConnector.J;
				}
				return lastError;
			}
			set
			{
				lastError = value;
			}
		}

		internal string H
		{
			get
			{
				string result = string.Empty;
				MeteredLicensingErrorCode meteredLicensingErrorCode = this.G;
				if (errorMessages.ContainsKey(meteredLicensingErrorCode))
				{
					result = errorMessages[meteredLicensingErrorCode];
				}
				return result;
			}
		}

		internal OBB WebClientFactory
		{
			get
			{
				return webClientFactory;
			}
			set
			{
				webClientFactory = value;
			}
		}

		internal void I(string serviceInfo)
		{
			// Connection info is parsed only on the first call; later calls keep it even if they
			// pass different text.
			if (ConnectionInfo == null)
			{
				ConnectionInfo = new SCB(serviceInfo);
				if (!ConnectionInfo.IsValid)
				{
					// An invalid service description stops licensing with a NOT_LICENSED error.
					ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17273));
				}
			}
			// The connector must exist before M runs, because each new feature is handed this
			// connector.
			if (LicensingServiceConnector == null)
			{
				LicensingServiceConnector = new UCB(ConnectionInfo, WebClientFactory);
			}
		}

		private void OnDomainExit(object sender, EventArgs e)
		{
			if (AppDomain.CurrentDomain == sender)
			{
				// Pending counts are flushed synchronously first; the factory is then called with
				// 10000, and the features are dropped afterwards.
				Q();
				bool flag = this.WebClientFactory.E(10000);
				MeteredFeatures.Clear();
			}
		}

		internal bool K(ImGearLicenseFeature feature)
		{
			// Returns true only when the service info is valid, at least one feature exists, and
			// the requested feature is registered, initialized and licensed. A feature that is not
			// registered returns false without recording an error.
			bool flag = O();
			if (flag)
			{
				flag = MeteredFeatures.D(feature);
				if (flag)
				{
					QCB qCB = MeteredFeatures[feature];
					flag = qCB.X() && qCB.W();
					if (!flag)
					{
						this.G = qCB.LastError;
					}
				}
			}
			else
			{
				this.G = MeteredLicensingErrorCode.EC_INVALID_SERVICE_INFO;
			}
			return flag;
		}

		internal bool L(ImGearLicenseFeature feature)
		{
			return MeteredFeatures.D(feature);
		}

		internal void M(byte[][] licenseData)
		{
			string text;
			string text2 = string.Empty;
			// A single entry is one metering id for a fixed feature code. An even count of two or
			// more is read as (metering id, feature) pairs, so 4 entries give pairs 0–1 and 2–3.
			// Zero entries or an odd count above one only records EC_INVALID_LICENSE.
			if (licenseData.Length == 1)
			{
				// new char[1] holds a single '\0', so TrimEnd strips trailing null characters from
				// the converted text.
				text = IBB.E(licenseData[0]).TrimEnd(new char[1]);
				text2 = TFB.B(51904);
				AddMeteredFeature(text, text2);
			}
			else
			{
				if (licenseData.Length > 1 && licenseData.Length % 2 == 0)
				{
					for (int i = 0; i < licenseData.Length / 2; i++)
					{
						text = IBB.E(licenseData[i * 2]).TrimEnd(new char[1]);
						text2 = IBB.E(licenseData[i * 2 + 1]).TrimEnd(new char[1]);
						AddMeteredFeature(text, text2);
					}
					return;
				}
				this.G = MeteredLicensingErrorCode.EC_INVALID_LICENSE;
			}
		}

		private void AddMeteredFeature(string meteringId, string featureText)
		{
			ImGearLicenseFeature imGearLicenseFeature = ImGearLicenseFeature.CORE;
			try
			{
				// Feature text that does not parse as an integer skips this entry, and no error is
				// recorded.
				imGearLicenseFeature = (ImGearLicenseFeature)int.Parse(featureText);
			}
			catch (Exception)
			{
				return;
			}
			if (!MeteredFeatures.D(imGearLicenseFeature))
			{
				QCB qCB = new QCB(imGearLicenseFeature, meteringId, LicensingServiceConnector);
				MeteredFeatures.Add(qCB);
				// N blocks on up to five license requests before the next entry is processed.
				qCB.N();
			}
		}

		internal bool O()
		{
			return ConnectionInfo != null && ConnectionInfo.IsValid && MeteredFeatures.Count > 0;
		}

		internal bool P(ImGearLicenseFeature feature, int count = 1)
		{
			if (MeteredFeatures.D(feature))
			{
				// Returns true whether or not the feature is registered or the transaction was
				// counted.
				bool num = MeteredFeatures[feature].T(count);
				return true;
			}
			return true;
		}

		internal void Q()
		{
			using (IEnumerator<QCB> enumerator = MeteredFeatures.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.V();
				}
			}
		}
	}
}
