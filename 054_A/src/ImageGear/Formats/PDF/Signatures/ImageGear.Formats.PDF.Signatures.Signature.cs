using System;
using System.Text;
using System.Runtime.InteropServices;
 
namespace ImageGear.Formats.PDF.Signatures
{
	/// <summary>
	/// Base representation of a signature of a PDF document. 
	/// Certification, approval and usage rights signatures 
	/// derive from it.
	/// </summary>
	public abstract class Signature : ImGearPDFObject
	{
		// The signature classes name the base's handle and error checks as the engine wrapper's older version did.
		internal IntPtr S { get { return NativeHandle; } set { NativeHandle = value; } }
		internal void EvaluateAndThrow() { CheckNativeError(); }
		internal void HandleThrownException(Exception e) { ThrowNativeError(e); }

		/// <summary>
		/// Retrieves signer name of the signature. 
		/// If there are other signatures for this document, it 
		/// usually picks up subject's common name from the 
		/// attached X.509 certificate. Otherwise it retrieves the 
		/// name directly from the appropriate PDF signature dictionary 
		/// entry.
		/// </summary>
		public string SignerName
		{
			get
			{
				try
				{
					// A null buffer of size 0 asks the native side for the length in UTF-16 chars.
					// A second call then fills a buffer of that capacity.
					int length;
					// The first call gives you the required length for the output name.
					length = igPDFSignature_GetSignerName(S, null, 0);
					this.EvaluateAndThrow();
					// A negative length makes this constructor throw ArgumentOutOfRangeException.
					// If HandleThrownException returns, the result is string.Empty, whereas the
					// shared reader returns null.
					StringBuilder stringBuilder = new StringBuilder(length);
					// The second call actually gets the required string.
					// We're adding 1 for the NULL string terminator
					int ret = igPDFSignature_GetSignerName(S, stringBuilder, (stringBuilder.Capacity + 1));
					this.EvaluateAndThrow();
					return stringBuilder.ToString();
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
					return string.Empty;
				}
			}
			set
			{
				try
				{
					// A null value reaches the native side as a null pointer.
					igPDFSignature_SetSignerName(this.S, value);
					this.EvaluateAndThrow();
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
				}
			}
		}
		/// <summary>
		/// Retrieves signing time of the signature, or NULL if no 
		/// signing time is available in the signature dictionary.
		/// </summary>
		/// <returns>UTC time of type DateTime in UTC or null</returns>
		public DateTime? SigningTime
		{
			get
			{
				// Stays null when the native side reports that no signing time is stored.
				DateTime? time = new DateTime?();
				// Bound to the native isNull out parameter, so true means no signing time is
				// stored.
				bool allocated;
				// The call to igPDFSignature_GetSigningTime returns Unix time, we convert it to .NET DateTime here.
				long timestamp = igPDFSignature_GetSigningTime(this.S, out allocated);
				this.EvaluateAndThrow();
				// The value is in seconds from the Unix epoch, so 86400 gives one day after it.
				// There is no catch here, so exceptions from EvaluateAndThrow or AddSeconds reach
				// the caller.
				if (!allocated)
				{
					time = (DateTime?)new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
				}
				return time;
			}
		}

		/// <summary>
		/// Retrieves location of the signature, or NULL if no 
		/// location is available in the signature dictionary.
		/// </summary>
		public string SigningLocation
		{
			get
			{
				try
				{
					// Wrapping the P/Invoke in a delegate lets reason, location and contact info
					// share one two-call reader.
					Func<IntPtr, StringBuilder, int, int> func = new Func<IntPtr, StringBuilder, int, int>( igPDFSignature_GetSigningLocation );
					this.EvaluateAndThrow();
					return IGPDFSignatureFormatAttribute( func );
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
					return string.Empty;
				}
			}
			set
			{
				try
				{
					igPDFSignature_SetSigningLocation( this.S, value );
					this.EvaluateAndThrow();
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
				}
			}
		}
		/// <summary>
		/// Retrieves whole binary contents of the signature, or NULL 
		/// if no value is available in the signature dictionary 
		/// (eg. the signature is empty).
		/// </summary>
		public byte[] Contents
		{
			get
			{
				// Stays null when the native length is negative. A zero length yields an empty
				// array. There is no catch here, so exceptions reach the caller.
				byte[] contents = null;
				// The first call gives you the required length for the output name.
				int length = igPDFSignature_GetContents(S, null, 0);
				this.EvaluateAndThrow();
				if (length >= 0)
				{
					// Binary data needs no terminator, so the exact length is passed rather than
					// the string getters' +1.
					contents = new byte[length];
					// The second call actually gets the required string.
					int ret = igPDFSignature_GetContents(S, contents, length);
					this.EvaluateAndThrow();
				}
				return contents;
			}
		}
		/// <summary>
		/// Retrieves signing reason of the signature, or NULL if 
		/// no reason is available in the signature dictionary.
		/// </summary>
		public string SigningReason
		{
			get
			{
				try
				{
					Func<IntPtr, StringBuilder, int, int> func = new Func<IntPtr, StringBuilder, int, int>( igPDFSignature_GetSigningReason );
					this.EvaluateAndThrow();
					return IGPDFSignatureFormatAttribute( func );
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
					return string.Empty;
				}
			}
			set
			{
				try
				{
					igPDFSignature_SetSigningReason( this.S, value );
					this.EvaluateAndThrow();
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
				}
			}
		}

		/// <summary>
		/// Retrieves signer contact info of the signature, or 
		/// NULL if no contact info is available in the signature 
		/// dictionary.
		/// </summary>
		public string SignerContactInfo
		{
			get
			{
				try
				{
					Func<IntPtr, StringBuilder, int, int> func = new Func<IntPtr, StringBuilder, int, int>( igPDFSignature_GetSignerContactInfo );
					this.EvaluateAndThrow();
					return IGPDFSignatureFormatAttribute( func );
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
					return string.Empty;
				}
			}
			set
			{
				try
				{
					igPDFSignature_SetSignerContactInfo( this.S, value );
					this.EvaluateAndThrow();
				}
				catch (Exception ex)
				{
					this.HandleThrownException(ex);
				}
			}
		}

		/// <summary>
		/// Returns a boolean value, which specifies whether the signature has been applied to the whole PDF or just its part
		/// </summary>
		public bool CoversWholeDocument
		{
			get
			{
				bool ret = igPDFSignature_GetCoversWholeDocument( this.S );
				EvaluateAndThrow();

				return ret;
			}
		}

		/// <summary>
		/// Retrieves a 4-member array of longs, which describes byte ranges covered by signature
		/// </summary>
		public long[] ByteRange
		{
			get
			{
				// Stays null if the length query fails and HandleThrownException returns. If only
				// the fill fails, the allocated zeroed array is returned.
				long[] byteRange = null;
				try
				{
					int length = igPDFSignature_GetByteRange( S, null, 0 );
					EvaluateAndThrow();
					// Sized from the native count, not fixed at four entries.
					byteRange = new long[length];
					int ret = igPDFSignature_GetByteRange( this.S, byteRange, byteRange.Length );
					EvaluateAndThrow();
				}
				catch (Exception e)
				{
					HandleThrownException( e );
				}

				return byteRange;
			}
		}
		/// <summary>
		/// Gets and sets the handler for this signature. Currently this can only be a PKCS7SignatureHandler object.
		/// </summary>
		public SignatureHandler Handler
		{
			get
			{
				return this.handler;
			}
			set
			{
				try
				{
					// A null value throws on value.S before any native call. The field changes
					// only after the native link succeeds, so a failed set keeps the previous
					// handler.
					igPDFSignature_SetHandler( this.S, value.S );
					EvaluateAndThrow();
					this.handler = value;
				}
				catch (Exception ex)
				{
					this.HandleThrownException( ex );
				}
			}
		}
		private SignatureHandler handler;

		/// <summary>	
		/// Empty constructor. DO NOT REMOVE IT.
		/// </summary>
		internal Signature()
		{
		}

		/// <summary>
		/// Creates the public signature object from the private object passed to it.
		/// </summary>
		/// <param name="newSignature">A pointer to the new private signature object.</param>
		internal Signature( IntPtr newSignature )
		{
			this.S = newSignature;
		}

		/// <summary>
		/// Finalizes the object by unlinking the attached handler from this signature.
		/// </summary>
		~Signature()
		{
			// Detaches the native handler from this signature during finalization. This is skipped
			// when no handler is attached or it holds no native pointer.
			if (this.handler != null && this.handler.S != IntPtr.Zero)
			{
				this.handler.UnlinkFromParent();
			}
		}
	
		/// <summary>
		/// Used internally to dispose the object. Do not call directly. Call the public Dispose method instead.
		/// </summary>
		internal override void ReleaseNative()
		{
			// Clearing S after the delete means later calls see IntPtr.Zero instead of the freed
			// pointer.
			igPDFSignature_DeleteSignature( this.S );
			this.S = IntPtr.Zero;
		}

		/// <summary>
		/// Creates the correct subclass of Signature depending on the signature type
		/// </summary>
		/// <param name="signature">A pointer to the private signature object.</param>
		/// <returns>A Signature instance wrapping the private object passed in.</returns>
		internal static Signature CreateInitializedSignature( IntPtr signature )
		{
			// Maps the native type code to the matching wrapper. Any other code yields null, so
			// callers must check the result.
			switch( (SignatureType)igPDFSignature_GetSignatureType( signature ) )
			{
				case SignatureType.CERTIFICATION:
					return new CertificationSignature( signature );

				case SignatureType.APPROVAL:
					return new ApprovalSignature( signature );

				case SignatureType.USAGE_RIGHTS:
					return new UsageRightsSignature( signature );

				default:
					return null;
			}
		}

		/// <summary>
		/// Verify the signature object.
		/// </summary>
		/// <returns>Returns a SignatureVerificationResult value representing the result of validation.</returns>
		public SignatureVerificationResult Verify()
		{
			// This value is returned when the native call or evaluation fails and
			// HandleThrownException returns.
			SignatureVerificationResult ret = SignatureVerificationResult.CERTIFICATE_PROBLEM;

			try
			{
				ret = (SignatureVerificationResult)igPDFSignature_Verify( this.S );
				EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}

			return ret;
		}
		/// <summary>
		/// Shared two-call reader for text attributes; lengths are in UTF-16 chars. A negative
		/// length gives null and zero gives an empty string. The second call's return value is not
		/// checked.
		/// </summary>
		private string IGPDFSignatureFormatAttribute( Func<IntPtr, StringBuilder, int, int> IGPDFSignatureFormatFunction )
		{
			string stringResult = null;

			// The first call gives you the required length for the output name.
			int length = IGPDFSignatureFormatFunction( this.S, null, 0 );
			if (length >= 0)
			{

				StringBuilder stringBuilder = new StringBuilder( length );
				// The second call actually gets the required string.
				// We're adding 1 for the NULL string terminator
				IGPDFSignatureFormatFunction( this.S, stringBuilder, (stringBuilder.Capacity + 1) );
				stringResult = stringBuilder.ToString();
			}

			return stringResult;
		}

		#region DLL Imports
		/// <summary>
		/// All imports use cdecl against igPDFnu.dll. String buffers are LPWStr (UTF-16), so
		/// lengths count chars, not bytes.
		/// </summary>
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSignerName", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignature_GetSignerName ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] StringBuilder toFill, int iLength );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSigningTime", CallingConvention = CallingConvention.Cdecl)]
		private static extern long igPDFSignature_GetSigningTime ( IntPtr signature, out bool isNull );

		/// <summary>
		/// A bool without MarshalAs marshals as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetCoversWholeDocument", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool igPDFSignature_GetCoversWholeDocument( IntPtr signature );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_DeleteSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignature_DeleteSignature ( IntPtr signature );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSigningReason", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignature_GetSigningReason ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] StringBuilder toFill, int iLength );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetContents", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignature_GetContents ( IntPtr signature, [MarshalAs ( UnmanagedType.LPArray )] byte[] toFill, int iMaxLength );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSigningLocation", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignature_GetSigningLocation ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] StringBuilder toFill, int iLength );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSignerContactInfo", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignature_GetSignerContactInfo ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] StringBuilder toFill, int iLength );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_SetSignerName", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignature_SetSignerName ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] string toCopy );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_SetSigningLocation", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignature_SetSigningLocation ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] string toCopy );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_SetSigningReason", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignature_SetSigningReason ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] string toCopy );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_SetSignerContactInfo", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignature_SetSignerContactInfo ( IntPtr signature, [MarshalAs ( UnmanagedType.LPWStr )] string toCopy );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetSignatureType", CallingConvention = CallingConvention.Cdecl )]
		private static extern int igPDFSignature_GetSignatureType( IntPtr signature );

		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_Verify", CallingConvention = CallingConvention.Cdecl )]
		private static extern int igPDFSignature_Verify( IntPtr signature );

		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_AddTrustedCertificate", CallingConvention = CallingConvention.Cdecl )]
		private static extern void igPDFSignature_AddTrustedCertificate( IntPtr signature, [MarshalAs( UnmanagedType.LPArray )] byte[] key, int length );

		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_ClearTrustedCertificates", CallingConvention = CallingConvention.Cdecl )]
		private static extern void igPDFSignature_ClearTrustedCertificates( IntPtr signature );

		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_SetHandler", CallingConvention = CallingConvention.Cdecl )]
		private static extern void igPDFSignature_SetHandler( IntPtr signature, IntPtr handler );

		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetHandler", CallingConvention = CallingConvention.Cdecl )]
		private static extern IntPtr igPDFSignature_GetHandler( IntPtr signature );

		/// <summary>
		/// Each element marshals as a 64-bit integer; count is in elements, not bytes.
		/// </summary>
		[DllImport( "igPDFnu.dll", EntryPoint = "CPDFSignature_GetByteRange", CallingConvention = CallingConvention.Cdecl )]
		private static extern int igPDFSignature_GetByteRange( IntPtr signature, [MarshalAs( UnmanagedType.LPArray )] long[] byteRange, int count );
		#endregion
	}
}
