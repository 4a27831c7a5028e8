using System.Windows.Forms;
using System.IO;
using System.Net;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Represents a remote file used in loading and saving of image pages. 
	/// </summary>
	/// <remarks>
	/// This class is available in the Windows Forms edition only.
	/// </remarks>
	/// <seealso cref='ImGearLocalFile'>ImGearLocalFile</seealso> 
	/// <seealso cref='ImGearFile'>ImGearFile</seealso> 
	/// <seealso cref='ImGearVirtualFile'>ImGearVirtualFile</seealso> 
	public class ImGearRemoteFile
		: ImGearFile
	{
		/// <summary>
		/// Constructs a new instance of the file.
		/// </summary>
		public ImGearRemoteFile() : this(string.Empty)
		{
		}
		/// <summary>
		/// Specifies whether to use internal web/internet classes or .NET wrappers
		/// </summary>
		public bool UseImGearWebStream = true;

		/// <summary>
		/// Constructs a new instance of the file with the specified URL. 
		/// </summary>
		/// <param name="url">Specifies file URL of remote file.</param>
		public ImGearRemoteFile( string url ) : base( url )
		{
		}

		/// <summary>
		/// Downloads remote file to the memory stream.
		/// </summary>
		public MemoryStream Download()
		{
			WebResponse webResponse;
			// The response is disposed when this block ends, after its contents are copied, so the
			// returned stream no longer needs the connection.
			using( webResponse = CreateRequest().GetResponse() )
			{
				using( Stream responseStream = webResponse.GetResponseStream() )
				{
					int bytesRead;
					byte [] transferBlock = new byte [ transferBlockSize ];

					// This stream is not disposed here; the caller owns it. Read may return fewer
					// bytes than asked, so the loop runs until Read returns 0.
					MemoryStream downloadedContent = new MemoryStream();
					while( 0 != ( bytesRead = responseStream.Read( transferBlock, 0, transferBlockSize ) ) )
					{
						downloadedContent.Write( transferBlock, 0, bytesRead );
					}

					// Rewind so the caller reads from the first byte instead of the end.
					downloadedContent.Position = 0;

					return downloadedContent;
				}
			}
		}

		/// <summary>
		/// Limits only the size of each copy step, not the total size of a transfer.
		/// </summary>
		static readonly int transferBlockSize = 8192;

		/// <summary>
		/// Uploads the file to a server specified in the Path field
		/// </summary>
		/// <param name="localContent">Data that needs to be sent to the server.</param>
		public void Upload( Stream localContent )
		{
			WebRequest request = CreateRequest();
			request.Method = "PUT";
			// Counts only the bytes from the current position to the end, which is what the loop
			// below sends; the stream must support Length and Position. For example, length 10000
			// at position 2000 gives 8000.
			request.ContentLength = localContent.Length - localContent.Position;

			using( Stream requestStream = request.GetRequestStream() )
			{
				int bytesRead;
				byte [] transferBlock = new byte [ transferBlockSize ];

				while( 0 != ( bytesRead = localContent.Read( transferBlock, 0, transferBlockSize ) ) )
				{
					requestStream.Write( transferBlock, 0, bytesRead );
				}
			}

			using( WebResponse response = request.GetResponse() )
			{
			}
		}

		/// <summary>
		/// Creates an WebRequest object on this Url.
		/// </summary>
		/// <returns>WebRequest object</returns>
		public WebRequest CreateRequest()
		{
			WebRequest remoteRequest = WebRequest.Create( Path );
			// Credentials are built from the current fields on every call, so later field changes
			// affect only later requests.
			remoteRequest.Credentials = new NetworkCredential( UserName, Password, Domain );
			if( UseProxy )
			{
				// A port of zero or less uses the address-only constructor, so any port comes from
				// the address string.
				remoteRequest.Proxy = 
					( 0 < ProxyPort ) ? 
						new WebProxy( ProxyAddress, ProxyPort ) :
						new WebProxy( ProxyAddress );
			}
			return remoteRequest;
		}

		/// <summary>
		/// Creates an ImGearWebStream object on this Url.
		/// </summary>
		/// <returns>Stream object</returns>
		public Stream CreateWebStream()
		{
			NetworkCredential myCredentials = new NetworkCredential( UserName, Password, Domain );
			IWebProxy myProxy = null;
			if( UseProxy )
			{
				myProxy = 
					( 0 < ProxyPort ) ? 
						new WebProxy( ProxyAddress, ProxyPort ) :
						new WebProxy( ProxyAddress );
			}
			// Same credential and proxy rules as CreateRequest; the proxy stays null when UseProxy
			// is false.
			return new ImGearWebStream( Path, myCredentials, myProxy );
		}

		/// <summary>
		/// The username for the remote file.
		/// </summary>
		public string UserName;
		/// <summary>
		/// The password for the remote file.
		/// </summary>
		public string Password;
		/// <summary>
		/// The domain that owns the remote file.
		/// </summary>
		public string Domain;

		/// <summary>
		/// Specifies whether or not to use a proxy server.
		/// </summary>
		public bool UseProxy;

		/// <summary>
		/// The address of the proxy server.  Only used if '<i>useProxy</i>' is TRUE.
		/// </summary>
		public string ProxyAddress;

		/// <summary>
		/// The port of the proxy server.  Only used if '<i>useProxy</i>' is TRUE.
		/// </summary>
		public int ProxyPort;
	}
}
