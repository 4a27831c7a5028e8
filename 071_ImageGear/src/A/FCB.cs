namespace A
{
	using System;
	using System.Net;

	/// <summary>
	/// The web client the licensing service connector sends its requests through: E downloads a
	/// text at once, G starts a download and raises B when it ends. C is true while a download runs,
	/// D cancels it and F releases the client.
	/// </summary>
	internal class FCB
	{
		private readonly WebClient client;

		public FCB()
		{
			client = new WebClient();
			client.DownloadStringCompleted += OnDownloadStringCompleted;
		}

		public event EventHandler<GCB> B;

		public bool C
		{
			get { return client.IsBusy; }
		}

		public void D()
		{
			client.CancelAsync();
		}

		public string E(Uri url)
		{
			return client.DownloadString(url);
		}

		public void F()
		{
			client.Dispose();
		}

		public void G(Uri url, object userState)
		{
			client.DownloadStringAsync(url, userState);
		}

		private void OnDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			EventHandler<GCB> handler = B;
			if (handler != null)
			{
				string result = e.Cancelled || e.Error != null ? null : e.Result;
				handler(this, new GCB(result, e.Error, e.Cancelled, e.UserState));
			}
		}
	}
}
