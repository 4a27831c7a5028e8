using System;
namespace ImageGear.ART.Windows.Controls
{
	#region Browsable Attribute Class

	/// <summary>
	/// The BrowsableAttribute class.
	/// <para>
	/// This class is used internally to aid in the use of the ImageGear example annotator.
	/// </para>
	/// </summary>
	[AttributeUsage( AttributeTargets.All )]
	sealed class BrowsableAttribute : Attribute
	{
		public BrowsableAttribute( bool browsable )
		{
			this.browsable = browsable;
		}

		public readonly static BrowsableAttribute Default =
			new BrowsableAttribute( true );

		public readonly static BrowsableAttribute No =
			new BrowsableAttribute( false );

		public readonly static BrowsableAttribute Yes =
			new BrowsableAttribute( true );

		public bool Browsable
		{
			get { return browsable; }
		}

		bool browsable = true;

		/// <summary>
		/// Two instances are equal when their Browsable flags match, so Default and Yes compare
		/// equal.
		/// </summary>
		public override bool Equals( object obj )
		{
			if ( obj == this )
			{
				return true;
			}

			BrowsableAttribute other = obj as BrowsableAttribute;

			return ( other != null ) && other.Browsable == browsable;
		}

		public override int GetHashCode( )
		{
			return browsable.GetHashCode();
		}
	}

	#endregion
}
