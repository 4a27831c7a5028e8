/*
 * Reads five connection fields from a JSON string through the RBB parser and reports through
 * IsValid whether they can be used.
 */
namespace A
{
	using System;
	using System.Collections.Generic;

	internal class SCB
	{

		internal string Protocol { get; private set; }

		internal string Address { get; private set; }

		internal ushort Port { get; private set; }

		internal string LicensePath { get; private set; }

		internal string UsagePath { get; private set; }

		internal bool IsValid { get; private set; }

		internal SCB(string json)
			: this(json, new RBB())
		{
		}

		internal SCB(string json, RBB parser)
		{
			try
			{
				string[] keys = new string[] { TFB.B(51821), TFB.B(51838), TFB.B(51853), TFB.B(51862), TFB.B(51885) };
				Dictionary<string, string> collection = parser.A(json, keys);
				Protocol = collection[TFB.B(51821)].ToLowerInvariant();
				Address = collection[TFB.B(51838)];
				// A port that is not a number raises FormatException, and a missing key raises
				// KeyNotFoundException. Both are caught below and only mark the info invalid.
				Port = ushort.Parse(collection[TFB.B(51853)]);
				LicensePath = collection[TFB.B(51862)];
				UsagePath = collection[TFB.B(51885)];
				// The port is not part of this check; only the four string fields must be
				// non-empty.
				IsValid = Protocol != string.Empty && Address != string.Empty && LicensePath != string.Empty && UsagePath != string.Empty;
			}
			catch (FormatException)
			{
				IsValid = false;
			}
			catch (KeyNotFoundException)
			{
				IsValid = false;
			}
		}
	}

}
