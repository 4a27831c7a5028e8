namespace A
{
	/// <summary>
	/// Checks the RSA signature of license values: E takes the signature text and the signed values
	/// in their order.
	/// </summary>
	internal abstract class JDB
	{
		public bool E(string signatureText, params object[] values)
		{
			return Verify(signatureText, values);
		}

		public abstract bool Verify(string signatureText, object[] values);
	}
}
