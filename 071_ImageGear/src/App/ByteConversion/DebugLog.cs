/*
 * Static info and debug logging calls used by the conversion matcher's tracing.
 */
namespace App.ByteConversion
{
	internal class DebugLog
	{
		public static void WriteInfo(string message)
		{
		}

		public static void WriteDebug(string message)
		{
		}
	}
}
