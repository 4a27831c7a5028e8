/*
 * Talks to the licensing service over HTTP. K and M fetch a license or send a usage count
 * synchronously, while L and N start the same requests asynchronously, and OnRequestCompleted
 * reports the results through the D and E events. Each URL carries a request number kept per
 * metering id, plus the process id. Every license reply is checked for a matching id, a valid
 * signature, remaining transactions and expiry before it is returned, and J records the outcome
 * under a lock on this instance.
 */
namespace A
{
	using ImageGear.Core;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Net;
	using System.Threading;

	internal class UCB : NBB
	{
		private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

		private MeteredLicensingErrorCode lastError;

		/// <summary>
		/// License requests and usage reports have separate counters per metering id. Each counter
		/// starts at 0, so the first URL for an id carries 1.
		/// </summary>
		private Dictionary<string, uint> licenseRequestCounters = new Dictionary<string, uint>();

		private Dictionary<string, uint> usageReportCounters = new Dictionary<string, uint>();

		private JDB rsaCryptographer;

		private RBB jsonParser;

		private OBB webClientFactory;

		private SCB connectionInfo;

		public UCB(SCB connectionInfo)
			: this(connectionInfo, new ADB())
		{
		}

		public UCB(SCB connectionInfo, OBB webClientFactory)
		{
			ConnectionInfo = connectionInfo;
			WebClientFactory = webClientFactory;
			JsonParser = new RBB();
			RSACryptographer = new SignatureVerifier();
			J = MeteredLicensingErrorCode.EC_OK;
		}

		public void O()
		{
			WebClientFactory.C();
		}

		public event EventHandler<ZCB> D;

		public event EventHandler<YCB> E;

		public JDB RSACryptographer
		{
			get
			{
				return rsaCryptographer;
			}
			set
			{
				rsaCryptographer = value;
			}
		}

		public RBB JsonParser
		{
			get
			{
				return jsonParser;
			}
			set
			{
				jsonParser = value;
			}
		}

		public OBB WebClientFactory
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

		public SCB ConnectionInfo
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

		public MeteredLicensingErrorCode J
		{
			get
			{
				UCB cB = this;
				Monitor.Enter(cB);
				try
				{
					return this.lastError;
				}
				finally
				{
					Monitor.Exit(cB);
				}
			}
			private set
			{
				UCB cB = this;
				Monitor.Enter(cB);
				try
				{
					this.lastError = value;
				}
				finally
				{
					Monitor.Exit(cB);
				}
			}
		}

		public FBB K(string meteringId)
		{
			string text = BuildLicenseUrl(meteringId);
			FCB fCB = this.WebClientFactory.B();
			Uri url = new Uri(text);
			try
			{
				EnableSecureProtocols();
				// Only WebException is handled here; any other exception from the request reaches
				// the caller.
				string resultJson = fCB.E(url);
				FBB fBB = ParseLicense(resultJson);
				// ValidateLicense returns null and sets J when the parsed license is missing or
				// fails a check.
				return ValidateLicense(fBB, meteringId);
			}
			catch (WebException ex)
			{
				HandleWebException(ex);
				return null;
			}
		}

		public void L(string meteringId)
		{
			string text = BuildLicenseUrl(meteringId);
			FCB fCB = this.WebClientFactory.B();
			// The completion handler is attached to each new client. The VCB state, with attempt
			// 1, tells OnRequestCompleted that this was a license request for this metering id.
			fCB.B += OnRequestCompleted;
			Uri url = new Uri(text);
			try
			{
				VCB eVCB = new VCB(fCB, text, 1, meteringId);
				EnableSecureProtocols();
				fCB.G(url, eVCB);
			}
			catch (WebException ex)
			{
				HandleWebException(ex);
			}
		}

		public bool M(string meteringId, int count)
		{
			string text = BuildUsageUrl(meteringId, count);
			FCB fCB = this.WebClientFactory.B();
			Uri url = new Uri(text);
			try
			{
				EnableSecureProtocols();
				// The response body is not read; any reply that does not raise a WebException
				// counts as success.
				fCB.E(url);
				return true;
			}
			catch (WebException ex)
			{
				HandleWebException(ex);
				return false;
			}
		}

		public void N(string meteringId, int count)
		{
			string text = BuildUsageUrl(meteringId, count);
			FCB fCB = this.WebClientFactory.B();
			fCB.B += OnRequestCompleted;
			Uri url = new Uri(text);
			try
			{
				// WCB marks this request as a usage report, so its completion raises E rather than
				// D.
				WCB eWCB = new WCB(fCB, text, 1, meteringId);
				EnableSecureProtocols();
				fCB.G(url, eWCB);
			}
			catch (WebException ex)
			{
				HandleWebException(ex);
			}
		}

		private void OnRequestCompleted(object sender, GCB args)
		{
			// Cancelled requests raise neither event.
			if (args.Cancelled)
			{
				return;
			}
			XCB eXCB = (XCB)args.UserState;
			FCB webClient = eXCB.WebClient;
			string requestUrl = eXCB.RequestUrl;
			_ = eXCB.Attempt;
			bool flag = CheckRequestError(args.Error);
			if (eXCB is VCB)
			{
				FBB fBB = null;
				VCB vCB = (VCB)eXCB;
				// A reply that arrives but fails parsing or validation also turns the success flag
				// false, so D reports failure with a null license.
				if (flag)
				{
					string resultJson = args.Result;
					FBB fBB2 = ParseLicense(resultJson);
					fBB = ValidateLicense(fBB2, vCB.MeteringId);
					flag &= fBB != null;
				}
				if (D != null)
				{
					ZCB e = new ZCB(flag, vCB.MeteringId, fBB);
					D(this, e);
				}
			}
			else if (E != null)
			{
				// Any state other than VCB is treated as a usage report.
				YCB e2 = new YCB(flag);
				E(this, e2);
			}
		}

		private FBB ValidateLicense(FBB license, string meteringId)
		{
			MeteredLicensingErrorCode meteredLicensingErrorCode = MeteredLicensingErrorCode.EC_OK;
			// Checks run in this order. A missing license or a mismatched id gives
			// EC_INVALID_LICENSE. A bad signature over the id, the text from G() and the
			// transaction count gives EC_INVALID_SIGNATURE. Zero or negative transactions give
			// EC_NO_TRANSACTIONS, and only after that is the expiration compared with the current
			// UTC time.
			if (license != null && license.MeteringId.Equals(meteringId))
			{
				string licenseMeteringId = license.MeteringId;
				long transactions = license.Transactions;
				string text = license.G();
				string signature = license.Signature;
				if (RSACryptographer.E(signature, licenseMeteringId, text, transactions))
				{
					if (transactions > 0)
					{
						if (DateTime.UtcNow >= license.Expiration)
						{
							meteredLicensingErrorCode = MeteredLicensingErrorCode.EC_LICENSE_EXPIRED;
						}
					}
					else
					{
						meteredLicensingErrorCode = MeteredLicensingErrorCode.EC_NO_TRANSACTIONS;
					}
				}
				else
				{
					meteredLicensingErrorCode = MeteredLicensingErrorCode.EC_INVALID_SIGNATURE;
				}
			}
			else
			{
				meteredLicensingErrorCode = MeteredLicensingErrorCode.EC_INVALID_LICENSE;
			}
			UCB cB = this;
			Monitor.Enter(cB);
			try
			{
				// J is written on every call, so a successful validation replaces any earlier
				// error code.
				J = meteredLicensingErrorCode;
			}
			finally
			{
				Monitor.Exit(cB);
			}
			// Only the enum's zero value lets the license through; every other code returns null.
			if (meteredLicensingErrorCode != 0)
			{
				return null;
			}
			return license;
		}

		private FBB ParseLicense(string json)
		{
			string[] keys = new string[]
			{
				TFB.B(53252),
				TFB.B(53257),
				TFB.B(53282),
				TFB.B(53297)
			};
			try
			{
				// Any exception, such as a missing key or a count that is not a valid long, yields
				// null, which ValidateLicense then reports as EC_INVALID_LICENSE.
				Dictionary<string, string> collection = this.JsonParser.A(json, keys);
				string expiration = collection[TFB.B(53252)];
				string meteringId = collection[TFB.B(53282)];
				string text = collection[TFB.B(53297)];
				long num = long.Parse(collection[TFB.B(53257)]);
				return new FBB(expiration, meteringId, num, text);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private void HandleWebException(WebException exception)
		{
			HttpWebResponse httpWebResponse = exception.Response as HttpWebResponse;
			UCB cB = this;
			Monitor.Enter(cB);
			try
			{
				// With no HTTP response, such as after a connection failure, the code is
				// EC_HTTPS_LICENSE_REQUEST_FAILED. 404 maps to EC_HTTPS_UNKNOWN_HOST, 403 to
				// EC_HTTPS_INVALID_METERING_ID, and any other status to
				// EC_HTTPS_LICENSE_REQUEST_STATUS; usage requests use the same mapping.
				if (httpWebResponse == null)
				{
					J = MeteredLicensingErrorCode.EC_HTTPS_LICENSE_REQUEST_FAILED;
				}
				else if (httpWebResponse.StatusCode == HttpStatusCode.NotFound)
				{
					J = MeteredLicensingErrorCode.EC_HTTPS_UNKNOWN_HOST;
				}
				else if (httpWebResponse.StatusCode == HttpStatusCode.Forbidden)
				{
					J = MeteredLicensingErrorCode.EC_HTTPS_INVALID_METERING_ID;
				}
				else
				{
					J = MeteredLicensingErrorCode.EC_HTTPS_LICENSE_REQUEST_STATUS;
				}
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private uint NextLicenseRequestNumber(string meteringId)
		{
			UCB cB = this;
			Monitor.Enter(cB);
			try
			{
				if (!licenseRequestCounters.ContainsKey(meteringId))
				{
					licenseRequestCounters.Add(meteringId, 0u);
				}
				licenseRequestCounters[meteringId]++;
				return licenseRequestCounters[meteringId];
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private uint NextUsageReportNumber(string meteringId)
		{
			UCB cB = this;
			Monitor.Enter(cB);
			try
			{
				if (!usageReportCounters.ContainsKey(meteringId))
				{
					usageReportCounters.Add(meteringId, 0u);
				}
				usageReportCounters[meteringId]++;
				return usageReportCounters[meteringId];
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private string BuildLicenseUrl(string meteringId)
		{
			uint value = NextLicenseRequestNumber(meteringId);
			// The process id is reduced to its last four digits, so process 123456 contributes
			// 3456.
			return ConnectionInfo.Protocol + TFB.B(53316) + ConnectionInfo.Address + ConnectionInfo.LicensePath + meteringId + TFB.B(53323) + Process.GetCurrentProcess().Id % 10000 + TFB.B(53342) + value;
		}

		private string BuildUsageUrl(string meteringId, int count)
		{
			uint value = NextUsageReportNumber(meteringId);
			// Same layout as the license URL, but with the usage path and the reported count; the
			// process id is again reduced modulo 10000.
			return ConnectionInfo.Protocol + TFB.B(53316) + ConnectionInfo.Address + ConnectionInfo.UsagePath + meteringId + TFB.B(53359) + count + TFB.B(53374) + Process.GetCurrentProcess().Id % 10000 + TFB.B(53342) + value;
		}

		private void EnableSecureProtocols()
		{
			try
			{
				// The flags are OR-ed into the process-wide setting, which keeps protocols already
				// enabled and affects every later request. If the runtime rejects the Tls13 value,
				// TLS 1.2 stays enabled from the first line.
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
				ServicePointManager.SecurityProtocol |= Tls13;
			}
			catch (NotSupportedException)
			{
			}
		}

		private bool CheckRequestError(Exception error)
		{
			bool result = true;
			if (error != null)
			{
				if (error is WebException)
				{
					HandleWebException((WebException)error);
				}
				else
				{
					UCB cB = this;
					Monitor.Enter(cB);
					try
					{
						J = MeteredLicensingErrorCode.EC_GENERIC_ERROR;
					}
					finally
					{
						Monitor.Exit(cB);
					}
				}
				// Any error returns false after its code is recorded in J; a null error returns
				// true.
				result = false;
			}
			return result;
		}
	}

}
