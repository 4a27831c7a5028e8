/*
 * Request state for an asynchronous license request. It adds the metering id so that
 * OnRequestCompleted can match the reply to its feature.
 */
namespace A
{
	internal sealed class VCB : XCB
	{
		private string meteringId;

		public string MeteringId
		{
			get
			{
				return this.meteringId;
			}
			private set
			{
				this.meteringId = value;
			}
		}

		public VCB(FCB webClient, string requestUrl, int attempt, string meteringId)
			: base(webClient, requestUrl, attempt)
		{
			MeteringId = meteringId;
		}
	}
}
