/*
 * Request state for an asynchronous usage report. Because it is not a VCB, its completion is
 * routed to the usage event.
 */
namespace A
{
	internal sealed class WCB : XCB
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

		public WCB(FCB webClient, string requestUrl, int attempt, string meteringId)
			: base(webClient, requestUrl, attempt)
		{
			MeteringId = meteringId;
		}
	}
}
