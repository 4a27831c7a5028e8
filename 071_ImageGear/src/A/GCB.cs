namespace A
{
	using System;

	/// <summary>
	/// Completion data of an asynchronous FCB request: the text received, or the error, and the
	/// state the request was started with.
	/// </summary>
	internal sealed class GCB : EventArgs
	{
		public GCB(string result, Exception error, bool cancelled, object userState)
		{
			Result = result;
			Error = error;
			Cancelled = cancelled;
			UserState = userState;
		}

		public string Result { get; private set; }

		public Exception Error { get; private set; }

		public bool Cancelled { get; private set; }

		public object UserState { get; private set; }
	}
}
