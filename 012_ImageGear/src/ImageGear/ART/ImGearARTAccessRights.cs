using System;
#if !MAC_AG_BUILD
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
#endif // !MAC_AG_BUILD

namespace ImageGear.ART
{
	/// <summary>
	/// Class to simplify working with access rights.
	/// </summary>
    public class ImGearARTAccessRights
	{
        // Built-in rights.

        private static readonly ImGearARTAccessRights _View			= new ImGearARTAccessRights(0x00000001);
		private static readonly ImGearARTAccessRights _Create		= new ImGearARTAccessRights(0x00000002);
		private static readonly ImGearARTAccessRights _Delete		= new ImGearARTAccessRights(0x00000004);
		private static readonly ImGearARTAccessRights _Edit			= new ImGearARTAccessRights(0x00000008);
		private static readonly ImGearARTAccessRights _Resize		= new ImGearARTAccessRights(0x00000010);
		private static readonly ImGearARTAccessRights _Move			= new ImGearARTAccessRights(0x00000020);
		private static readonly ImGearARTAccessRights _Export		= new ImGearARTAccessRights(0x00000040);

		private long _rights;

		/// <summary>
		/// Default constructor. It creates an object with no access rights.
		/// </summary>
		public ImGearARTAccessRights()
		{
			_rights = 0x00000000;
		}

		/// <summary>
		/// Constructor whith access rights specified as a long value.
		/// </summary>
		/// <param name="rights"></param>
		public ImGearARTAccessRights(long rights)
		{
			_rights = rights;
		}

		#region operator overloading

		/// <summary>
		/// OR operator.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns>Results of applying OR.</returns>
		public static ImGearARTAccessRights operator |(ImGearARTAccessRights left, ImGearARTAccessRights right)
		{
			if(left == null || right == null)
			{
				return null;
			}
			else
			{
				return new ImGearARTAccessRights(left.Value | right.Value);
			}
		}

		/// <summary>
		/// AND operator.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns>Results of applying AND.</returns>
		public static ImGearARTAccessRights operator &(ImGearARTAccessRights left, ImGearARTAccessRights right)
		{
			if(left == null || right == null)
			{
				return null;
			}
			else
			{
				return new ImGearARTAccessRights(left.Value & right.Value);
			}
		}

		/// <summary>
		/// XOR operator.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns>Results of applying XOR.</returns>
		public static ImGearARTAccessRights operator ^(ImGearARTAccessRights left, ImGearARTAccessRights right)
		{
			if(left == null || right == null)
			{
				return null;
			}
			else
			{
				return new ImGearARTAccessRights(left.Value ^ right.Value);
			}
		}

		/// <summary>
		/// Equality operator.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns>Results of comparision.</returns>
		public static bool operator ==(ImGearARTAccessRights left, ImGearARTAccessRights right)
		{
			object l = left;
			object r = right;
			if(l == null && r == null)
			{
				return true;
			}
			else if(l == null || r == null)
			{
				return false;
			}
			else
			{
				return left.Value == right.Value;
			}
		}

		/// <summary>
		/// Non Equality operator.
		/// </summary>
		/// <param name="left">Left operand.</param>
		/// <param name="right">Right operand.</param>
		/// <returns>Results of comparision.</returns>
		public static bool operator !=(ImGearARTAccessRights left, ImGearARTAccessRights right)
		{
			return !(left == right);
		}
		#endregion operator overloading

		#region Standard rights

		/// <summary>
		/// The access right to view the secured object.
		/// </summary>
		public static ImGearARTAccessRights View
		{ 
			get 
			{
				return _View;
			}
		}

		/// <summary>
		/// The access right to create new secured objects.
		/// </summary>
		public static ImGearARTAccessRights Create
		{ 
			get 
			{
				return _Create;
			}
		}

		/// <summary>
		/// The access right to delete the secured object.
		/// </summary>
		public static ImGearARTAccessRights Delete
		{ 
			get 
			{
				return _Delete;
			}
		}

		/// <summary>
		/// The access right to edit the secured object.
		/// </summary>
		public static ImGearARTAccessRights Edit
		{ 
			get 
			{
				return _Edit;
			}
		}

		/// <summary>
		/// The access right to resize the secured object.
		/// </summary>
		public static ImGearARTAccessRights Resize
		{ 
			get 
			{
				return _Resize;
			}
		}

		/// <summary>
		/// The access right to move the secured object.
		/// </summary>
		public static ImGearARTAccessRights Move
		{ 
			get 
			{
				return _Move;
			}
		}

		/// <summary>
		/// The access right to export the secured object.
		/// </summary>
		public static ImGearARTAccessRights Export
		{ 
			get 
			{
				return _Export;
			}
		}
		#endregion Standard rights

		#region overrides

		/// <summary>
		/// Equals() method.
		/// </summary>
		/// <param name="obj">Other operand.</param>
		/// <returns>True if values are equal, otherwise false.</returns>
		public override bool Equals(object obj)
		{
			ImGearARTAccessRights rights = obj as ImGearARTAccessRights;
			if(rights != null)
			{
				return rights.Value == Value;
			}
			else
			{
				return base.Equals (obj);
			}
		}

		/// <summary>
		/// HashCode implementation.
		/// </summary>
		/// <returns>The hash code for the given object.</returns>
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
		#endregion overrides

		/// <summary>
		/// The actual access rights as a long value;
		/// </summary>
		public long Value
		{
			get
			{
				return _rights;
			}
		}
	} // end of class ImGearARTAccessRights 
	// end of namespace ImageGear.ART
}
