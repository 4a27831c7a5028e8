using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Diagnostics;
using System.Web;

// Use ComVisible attribute to specify that assembly is not visible to COM components
[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]
// The strong-name key file (..\Common\ImageGearFramework.snk) is not in the repository: built unsigned.

namespace Drarivan.PlugInsSdk
{
	internal partial class DataExchangeEventSource
	{
		private static TraceSource _Source;
		private static DataExchangeEventSource _Instance;
		private DataExchangeEventSource()
		{
			_Source = new TraceSource(SOURCE_NAME);
		}

		private static object _Padlock = new object();
		internal static DataExchangeEventSource Log
		{
			[global::System.Diagnostics.DebuggerStepThrough]
			get
			{
				if (_Instance == null)
				{
					lock (_Padlock)
					{
						if (_Instance == null)
							_Instance = new DataExchangeEventSource();
					}
				}

				return _Instance;
			}
		}

		internal void Trace(TraceEventType EventType, int EventID, string Message, params object[] args)
		{
			if (args.Length > 0)
				Message = string.Format(Message, args);
			lock (_Padlock)
			{
				try
				{
					switch (EventType)
					{
						case TraceEventType.Critical:
							_Source.TraceEvent(EventType, EventID, Message);
							_Source.Flush();
							break;
						case TraceEventType.Error:
							_Source.TraceEvent(EventType, EventID, Message);
							_Source.Flush();
							break;
						case TraceEventType.Information:
							_Source.TraceInformation(Message);
							_Source.Flush();
							break;
						case TraceEventType.Warning:
							_Source.TraceEvent(EventType, EventID, Message);
							_Source.Flush();
							break;
						case TraceEventType.Verbose:
							_Source.TraceInformation(Message);
							_Source.Flush();
							break;
						default:
							break;
					}
				}
				catch
				{
					if (_Source != null)
						throw new global::System.Configuration.ConfigurationErrorsException("Trace Source not initialized");
					else
						throw new HttpException(500, "Something has gone seriously wrong.");
				}
			}
		}
		internal void TraceFault(int EventID, string Message, params object[] args)
		{
			this.Trace(TraceEventType.Error, EventID, Message, args);
		}
		internal void TraceCritical(int EventID, string Message, params object[] args)
		{
			this.Trace(TraceEventType.Critical, EventID, Message, args);
		}
		internal void TraceWarning(int EventID, string Message, params object[] args)
		{
			this.Trace(TraceEventType.Warning, EventID, Message, args);
		}
		internal void TraceInformation(string Message, params object[] args)
		{
			this.Trace(TraceEventType.Information, 0, Message, args);
		}
		internal void TraceVerbose(string Message, params object[] args)
		{
			this.Trace(TraceEventType.Verbose, 0, Message, args);
		}
		[Conditional("DEBUG")]
		internal void TraceError(int EventID, string Message, params object[] args)
		{
			;
		}
		[Conditional("DEBUG")]
		internal void TraceStart(int EventID, string Message, params object[] args)
		{
			;
		}
		[Conditional("DEBUG")]
		internal void TraceStop(int EventID, string Message, params object[] args)
		{
			;
		}
		[Conditional("DEBUG")]
		internal void DebugTrace(string Message, params object[] args)
		{
			;
		}
		[Conditional("DEBUG")]
		internal void DebugVerbose(string Message, params object[] args)
		{
			;
		}
		internal bool IsLevelSupported(SourceLevels Level)
		{
			if (_Source.Switch.Level == SourceLevels.All || _Source.Switch.Level.CompareTo(Level) >= 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
	public class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	internal static class CrudeCrypto
	{
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal static string EncodeWideString(string plainText)
		{
			if (String.IsNullOrEmpty(plainText))
				return String.Empty;

			byte[] bytes = new byte[plainText.Length * 2];
			for (int i = 0; i < plainText.Length; ++i)
			{
				bytes[i * 2] = (byte)(plainText[i] % 256);
				bytes[i * 2 + 1] = (byte)(plainText[i] / 256);
			}

			return HttpServerUtility.UrlTokenEncode(bytes);
		}
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal static string DecodeBackString(string cipherText)
		{
			if (String.IsNullOrEmpty(cipherText))
				return String.Empty;

			string back = null;
			byte[] bytes = HttpServerUtility.UrlTokenDecode(cipherText);
			if (bytes != null)
			{
				StringBuilder sb = new StringBuilder(bytes.Length / 2);
				for (int i = 0; i < bytes.Length - 1; i += 2)
				{
					sb.Append((char)(bytes[i] + (256 * bytes[i + 1])));
				}

				back = sb.ToString();
			}

			return back;
		}
		internal static string SlashEscape(string plainText)
		{
			StringBuilder strb = new StringBuilder();
			strb.Append("\"");

			char c;

			for (int i = 0; i < plainText.Length; i += 1)
			{
				c = plainText[i];
				switch (c)
				{
					case '\\':
					case '"':
						strb.Append("\\");
						strb.Append(c);
						break;
					case '\b':
						strb.Append("\\b");
						break;
					case '\t':
						strb.Append("\\t");
						break;
					case '\n':
						strb.Append("\\n");
						break;
					case '\f':
						strb.Append("\\f");
						break;
					case '\r':
						strb.Append("\\r");
						break;
					default:
						if (c < ' ' || c > '\x007f')
						{
							strb.AppendFormat("\\u{0:x4}",
								(int)c);
						}
						else
						{
							strb.Append(c);
						}
						break;
				}
			}

			strb.Append("\"");
			return strb.ToString();
		}
		internal static byte[] DecodeSIMIMEString(byte[] cipherBytes)
		{
			// Decode and preserve one or more concatenated SI units.  Decodes all base64 strings, including strings with padding.
			string cipherString = System.Text.Encoding.ASCII.GetString(cipherBytes);
			int index = 0;
			int padIndex;
			byte[] bytes;

			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				while ((padIndex = cipherString.IndexOf('=', index)) >= 0)
				{
					if ((++padIndex - index & 3) != 0)
					{
						if (cipherString[padIndex] != '=')
							throw new FormatException("Invalid base64 string");
						padIndex++;
					}
					bytes = Convert.FromBase64String(cipherString.Substring(index, padIndex - index));
					ms.Write(bytes, 0, bytes.Length);
					index = padIndex;
				}
				bytes = Convert.FromBase64String(cipherString.Substring(index));
				ms.Write(bytes, 0, bytes.Length);
				ms.Flush();
				ms.Position = 0;
				bytes = ms.ToArray();
			}

			return bytes;
		}
		internal static byte[] ENC(string cipherB64)
		{	// Decode base64 string to bytes
			if (String.IsNullOrEmpty(cipherB64))
				return null;
			return Convert.FromBase64String(cipherB64);
		}
		internal static string DEC(byte[] plainBytes)
		{	// Encode bytes to base64 string
			return Convert.ToBase64String(plainBytes);
		}
	}
}
