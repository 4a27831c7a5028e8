namespace A
{
	using System;
	using System.Globalization;

	/// <summary>
	/// A metered license as the licensing service returns it: its expiration (kept as the text that
	/// was signed), metering id, transactions left and RSA signature.
	/// </summary>
	internal sealed class FBB
	{
		private readonly string expirationText;

		public FBB(string expiration, string meteringId, long transactions, string signature)
		{
			expirationText = expiration;
			Expiration = DateTime.Parse(expiration, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
			MeteringId = meteringId;
			Transactions = transactions;
			Signature = signature;
		}

		public DateTime Expiration { get; private set; }

		public string MeteringId { get; private set; }

		public long Transactions { get; private set; }

		public string Signature { get; private set; }

		/// <summary>The expiration as the service wrote it, which is the text the signature covers.</summary>
		public string G()
		{
			return expirationText;
		}
	}
}
