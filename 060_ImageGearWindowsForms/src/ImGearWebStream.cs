using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Read-only, seekable stream over a remote file. Over HTTP it fetches only the blocks that
	/// are read, by range requests, so loading one page of a multipage file does not download the
	/// whole file; a server (or scheme) that does not answer ranges has its file read once whole.
	/// </summary>
	public class ImGearWebStream : Stream
	{
		private const int BlockSize = 64 * 1024;

		private readonly string url;
		private readonly ICredentials credentials;
		private readonly IWebProxy proxy;
		private readonly Dictionary<long, byte[]> blocks = new Dictionary<long, byte[]>();
		private byte[] whole;
		private long length = -1;
		private long position;

		public ImGearWebStream( string url, ICredentials credentials, IWebProxy proxy )
		{
			this.url = url;
			this.credentials = credentials;
			this.proxy = proxy;
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return false; } }

		public override long Length
		{
			get
			{
				if( length < 0 )
				{
					WebRequest request = CreateRequest();
					if( request is HttpWebRequest )
					{
						request.Method = "HEAD";
						using( WebResponse response = request.GetResponse() )
							length = response.ContentLength;
					}
					if( length < 0 )
						ReadWhole();
				}
				return length;
			}
		}

		public override long Position
		{
			get { return position; }
			set
			{
				if( value < 0 )
					throw new ArgumentOutOfRangeException( "value" );
				position = value;
			}
		}

		public override long Seek( long offset, SeekOrigin origin )
		{
			switch( origin )
			{
				case SeekOrigin.Current:
					offset += position;
					break;
				case SeekOrigin.End:
					offset += Length;
					break;
			}
			Position = offset;
			return position;
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			int total = 0;
			while( count > 0 && position < Length )
			{
				long blockStart = position / BlockSize * BlockSize;
				byte[] block = GetBlock( blockStart );
				int inBlock = (int)( position - blockStart );
				int n = Math.Min( count, block.Length - inBlock );
				if( n <= 0 )
					break;
				Buffer.BlockCopy( block, inBlock, buffer, offset, n );
				position += n;
				offset += n;
				count -= n;
				total += n;
			}
			return total;
		}

		private byte[] GetBlock( long blockStart )
		{
			if( whole != null )
			{
				int n = (int)Math.Max( 0, Math.Min( BlockSize, whole.Length - blockStart ) );
				byte[] part = new byte[n];
				Buffer.BlockCopy( whole, (int)blockStart, part, 0, n );
				return part;
			}
			byte[] block;
			if( blocks.TryGetValue( blockStart, out block ) )
				return block;

			HttpWebRequest request = CreateRequest() as HttpWebRequest;
			if( request == null )
			{
				ReadWhole();
				return GetBlock( blockStart );
			}
			request.AddRange( blockStart, Math.Min( blockStart + BlockSize, Length ) - 1 );
			using( HttpWebResponse response = (HttpWebResponse)request.GetResponse() )
			{
				if( response.StatusCode != HttpStatusCode.PartialContent )
				{
					// the server sent the whole file instead of the range
					whole = ReadAll( response.GetResponseStream() );
					length = whole.Length;
					return GetBlock( blockStart );
				}
				block = ReadAll( response.GetResponseStream() );
			}
			blocks[blockStart] = block;
			return block;
		}

		private void ReadWhole()
		{
			using( WebResponse response = CreateRequest().GetResponse() )
				whole = ReadAll( response.GetResponseStream() );
			length = whole.Length;
		}

		private static byte[] ReadAll( Stream stream )
		{
			using( MemoryStream memory = new MemoryStream() )
			{
				stream.CopyTo( memory );
				return memory.ToArray();
			}
		}

		private WebRequest CreateRequest()
		{
			WebRequest request = WebRequest.Create( url );
			request.Credentials = credentials;
			if( proxy != null )
				request.Proxy = proxy;
			return request;
		}

		public override void Flush()
		{
		}

		public override void SetLength( long value )
		{
			throw new NotSupportedException();
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			throw new NotSupportedException();
		}
	}
}
