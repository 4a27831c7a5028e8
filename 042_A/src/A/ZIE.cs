/*
 * An attribute that carries a single browsable flag; two instances compare equal, and hash alike,
 * whenever their flags match.
 */
using System;
using System.Linq;
using System.ComponentModel;
namespace A
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class ZIE : Attribute
	{
		/// <summary>
		/// Default and Yes both hold true, so Default.Equals(Yes) returns true.
		/// </summary>
		public static readonly ZIE Default = new ZIE(true);

		public static readonly ZIE No = new ZIE(false);

		public static readonly ZIE Yes = new ZIE(true);

		/// <summary>
		/// The field starts as true, but the only constructor always overwrites it.
		/// </summary>
		private bool browsable = true;

		public ZIE(bool browsable)
		{
			this.browsable = browsable;
		}

		public bool Browsable
		{
			get
			{
				return browsable;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			ZIE other = obj as ZIE;
			if (other != null)
			{
				return other.Browsable == browsable;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return browsable.GetHashCode();
		}
	}
}
