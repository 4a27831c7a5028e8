using System;
using System.Runtime.InteropServices;
using A;

namespace ImageGear.Formats.PDF.Signatures
{
	/// <summary>
	/// Base signature handler class from which handler classes inherit.
	/// Each signature handler class must override the abstract DataToSign and SignData methods.
	/// </summary>
	public abstract class SignatureHandler : ImGearPDFObject
	{
		// The signature classes name the base's handle and error checks as the engine wrapper's older version did.
		internal IntPtr S { get { return NativeHandle; } set { NativeHandle = value; } }
		internal void EvaluateAndThrow() { CheckNativeError(); }
		internal void HandleThrownException(Exception e) { ThrowNativeError(e); }

		/// <summary>
		/// DataToSign appends bytes to the native buffer and SignData finalizes that buffer into
		/// signature bytes. All data must therefore be appended before SignData.
		/// </summary>
		internal abstract void DataToSign( byte[] data );
		internal abstract byte[] SignData();

		/// <summary>
		/// Leaves S unset; subclasses create or attach their own native handler.
		/// </summary>
		internal SignatureHandler()
		{

		}

		internal SignatureHandler( IntPtr handler )
		{
			this.S = handler;
		}

		~SignatureHandler()
		{
			// Finalization disposes, which unlinks and then deletes the native handler.
			this.Dispose();
		}

		/// <summary>
		/// Does nothing by default, so handlers without a preparation step need not override it.
		/// </summary>
		internal virtual void PrepareSignature( ImGearPDFDocument document, ImGearPDFBasDict dictionary )
		{

		}

		/// <summary>
		/// Internal implementation of IDisposable
		/// </summary>
		internal override void ReleaseNative()
		{
			// Unlinked first so the parent signature no longer refers to the native handler being
			// deleted.
			this.UnlinkFromParent();
			IntPtr retVal = igPDFSignatureHandler_Delete( this.S );
		}

		internal static SignatureHandler CreateInitializedSignatureHandler( IntPtr handler )
		{
			// The type comes back pointer-sized and is narrowed to int before the enum cast.
			PdfDllEc handlerType = (PdfDllEc)(int)igPDFSignatureHandler_GetHandlerType( handler );
			if (PdfDllEc.HandlerType_PKCS7 == handlerType)
			{
				return new PKCS7SignatureHandler( handler );
			}
			// Only PKCS#7 handlers have a wrapper. Any other type throws, with the type appended
			// to the message.
			throw new Exception( A.CVC.B( 27467 ) + handlerType );
		}

		internal void UnlinkFromParent()
		{
			try
			{
				igPDFSignatureHandler_UnlinkFromParent( this.S );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
		}

		#region DLL Imports

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_Delete", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignatureHandler_Delete ( IntPtr signatureHandler );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_GetHandlerType", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignatureHandler_GetHandlerType ( IntPtr signatureHandler );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_UnlinkFromParent", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFSignatureHandler_UnlinkFromParent ( IntPtr signatureHandler );
		#endregion
	}

	/// <summary>
	/// Wrapper for CPDFPKCS7SignatureHandler.
	/// </summary>
	public sealed class PKCS7SignatureHandler : SignatureHandler
	{
		#region DLL Imports		
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_AppendData", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignatureHandler_AppendData ( IntPtr signatureHandler, [MarshalAs ( UnmanagedType.LPArray )] byte[] data, int length );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_PrepareSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignatureHandler_PrepareSignature ( IntPtr signatureHandler, IntPtr document, IntPtr dictionary );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignatureHandler_FinalizeSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFSignatureHandler_FinalizeSignature ( IntPtr signatureHandler, [MarshalAs ( UnmanagedType.LPArray )] byte[] contents, int length );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFPKCS7SignatureHandler_Create", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFPKCS7SignatureHandler_Create ();
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFPKCS7SignatureHandler_ReadPKCS12StoreFromFile", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFPKCS7SignatureHandler_ReadPKCS12StoreFromFile ( IntPtr pkcs7Handler, [MarshalAs ( UnmanagedType.LPWStr )] string p12Path, [MarshalAs ( UnmanagedType.LPWStr )] string password );
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFPKCS7SignatureHandler_ReadPKCS12StoreFromBuffer", CallingConvention = CallingConvention.Cdecl)]
		private static extern void igPDFPKCS7SignatureHandler_ReadPKCS12StoreFromBuffer ( IntPtr pkcs7Handler, [MarshalAs ( UnmanagedType.LPArray )] byte[] pkcs12Data, int length, [MarshalAs ( UnmanagedType.LPWStr )] string password );
		#endregion

		/// <summary>
		/// Constructor in which pkcs12 data without a password has to be provided.
		/// </summary>
		/// <param name="pkcs12Data">Certificate and private key stored in a pkcs12 data.</param>
		public PKCS7SignatureHandler( byte[] pkcs12Data )
			: this( pkcs12Data, (string)null )
		{
		}

		/// <summary>
		/// Constructor in which pkcs12 data has to be provided as a byte array.
		/// </summary>
		/// <param name="pkcs12Data">Certificate and private key stored in a pkcs12 data.</param>
		/// <param name="password">Password for the pkcs12 data.</param>
		public PKCS7SignatureHandler( byte[] pkcs12Data, string password )
			: this()
		{
			try
			{
				// A null buffer is rejected before the native call, and the exception goes through
				// HandleThrownException like native errors.
				if (pkcs12Data == null)
					throw new NullReferenceException( CVC.B( 27510 ) );
				// this() has already created the native handler, so S is valid here. A null
				// password is passed as a null pointer.
				igPDFPKCS7SignatureHandler_ReadPKCS12StoreFromBuffer( this.S, pkcs12Data, pkcs12Data.Length, password );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
		}

		/// <summary>
		/// Constructor in which a pkcs12 file without a password has to be provided.
		/// </summary>
		/// <param name="p12Path">Full path to the pkcs12 file.</param>
		public PKCS7SignatureHandler( string p12Path )
			: this( p12Path, (string)null )
		{
		}

		/// <summary>
		/// Constructor in which a pkcs12 file has to be provided.
		/// </summary>
		/// <param name="p12Path">Full path to the pkcs12 file.</param>
		/// <param name="password">Password for the pkcs12 file. null may be provided.</param>
		public PKCS7SignatureHandler( string p12Path, string password )
			: this()
		{
			try
			{
				// this() has already created the native handler. A null password reaches the
				// native side as a null pointer.
				igPDFPKCS7SignatureHandler_ReadPKCS12StoreFromFile( this.S, p12Path, password );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
		}
		/// <summary>
		/// Internal constructor.
		/// Overriden construcions get the data as a byte array or in a file.
		/// </summary>
		internal PKCS7SignatureHandler()
		{
			// Every public constructor chains here, so the native PKCS#7 handler exists before any
			// store is read.
			this.S = igPDFPKCS7SignatureHandler_Create();
			this.EvaluateAndThrow();
		}
		/// <summary>
		/// Internal constructor. See <see cref="SignatureHandler.CreateInitializedSignatureHandler(IntPtr)"/>.
		/// Protect the .NET object creation.
		/// </summary>
		internal PKCS7SignatureHandler( IntPtr handler )
			: base( handler )
		{
		}

		#region Basic abstract method implementations
		internal override void DataToSign( byte[] data )
		{
			try
			{
				// A null array throws on data.Length before the native call.
				IntPtr retVal = igPDFSignatureHandler_AppendData( this.S, data, data.Length );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
		}

		internal override byte[] SignData()
		{
			byte[] signedData = null;
			try
			{
				// A null buffer of size 0 returns the signature length, and the second call fills
				// an array of that size. On failure, null is returned if HandleThrownException
				// returns.
				int length = igPDFSignatureHandler_FinalizeSignature( this.S, null, 0 );
				this.EvaluateAndThrow();
				// A negative length throws OverflowException here.
				signedData = new byte[length];
				igPDFSignatureHandler_FinalizeSignature( this.S, signedData, signedData.Length );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
			return signedData;
		}
		#endregion

		internal override void PrepareSignature( ImGearPDFDocument document, ImGearPDFBasDict dictionary )
		{
			try
			{
				// Hands the document and signature dictionary handles to the native handler.
				IntPtr retVal = igPDFSignatureHandler_PrepareSignature( this.S, document.GetNativeDocument().NativeHandle, dictionary.NativeHandle );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				this.HandleThrownException( e );
			}
		}
	}
}
