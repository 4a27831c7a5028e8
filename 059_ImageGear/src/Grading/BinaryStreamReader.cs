using System;
using System.IO;

using A;
using Palettes;

namespace Grading
{
	/// <summary>
	/// The format's reader and writer (VDB) over the core's BinaryStream, which the core hands to the
	/// format's overrides. One per BinaryStream (kept in its Metadata), so a position remembered for
	/// a stream is found again on the next call.
	/// </summary>
	internal sealed class BinaryStreamReader : VDB
	{
		private readonly BinaryStream stream;

		private BinaryStreamReader( BinaryStream stream ) : base( J )
		{
			this.stream = stream;
		}

		internal static VDB Of( BinaryStream stream )
		{
			object reader;
			if( !stream.Metadata.TryGetValue( "Grading.BinaryStreamReader", out reader ) )
			{
				reader = new BinaryStreamReader( stream );
				stream.Metadata[ "Grading.BinaryStreamReader" ] = reader;
			}
			return ( VDB ) reader;
		}

		internal override void EB() { stream.Truncate(); }

		public override Stream FB { get { return stream.BaseStream(); } }

		public override long GB { get { return stream.Position(); } set { stream.Position( value ); } }

		public override long JB { get { return stream.Length(); } set { stream.Length( value ); } }

		public override bool KB( long length ) { return stream.HasAtLeast( length ); }

		public override long OB( long offset, RDB origin ) { return stream.Seek( offset, ( Compression ) ( int ) origin ); }

		public override void HB() { stream.Flush(); }

		public override void MB( byte[] buffer, int offset, int count ) { stream.ReadFully( buffer, offset, count ); }

		public override int NB( byte[] buffer, int offset, int count ) { return stream.Read( buffer, offset, count ); }

		public override void IB( byte[] buffer, int offset, int count ) { stream.Write( buffer, offset, count ); }
	}
}
