namespace Drarivan.PlugInsSdk
{
	/// <summary>
	/// The other half of DataExchangeEventSource (AssemblyInfo.cs): the name of the trace source it writes to,
	/// the one a config file's system.diagnostics section names to switch it on.
	/// </summary>
	internal partial class DataExchangeEventSource
	{
		private const string SOURCE_NAME = "Drarivan.PlugInsSdk.DataExchange";
	}
}
