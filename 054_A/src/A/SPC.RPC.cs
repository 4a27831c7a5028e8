/*
 * Builds PDF path operators as text in one buffer, in call order; each method returns the builder
 * so calls can be chained.
 */
using System.Globalization;
using System.Text;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		internal class RPC
		{
			private StringBuilder sb = new StringBuilder();
			public RPC()
			{
			}
			public RPC MoveTo(double p_x, double p_y)
			{
				// Invariant culture keeps a dot as the decimal separator; 1.23456 is written
				// 1.2346, and 2.0 as 2.
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0.####} {1:0.####} m ", p_x, p_y);
				return this;
			}
			public RPC LineTo(double p_x, double p_y)
			{
				StringBuilder tmp = sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0.####} {1:0.####} l ", p_x, p_y);
				return this;
			}
			public RPC ClosePath()
			{
				StringBuilder tmp = sb.AppendLine("h");
				return this;
			}
			public string GetContent()
			{
				return sb.ToString();
			}
		}
	}
}
