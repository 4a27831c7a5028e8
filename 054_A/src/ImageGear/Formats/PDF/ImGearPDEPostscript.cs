using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents PDFlib Postscript Elements.
	/// </summary>
	/// <remarks>
	/// ImGearPDEPostscript elements (also called PDS elements) reference an external PostScript 
	/// file that must be executed to rasterize the image.<br/><br/>
	/// </remarks>
	public sealed class ImGearPDEPostScript : ImGearPDEElement
	{

		#region Internal Constructors

		/// <summary>
		/// Internal Constructor
		/// </summary>
		internal ImGearPDEPostScript(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates a PostScript element.
		/// </summary>
		/// <param name="attributes">The PostScript element attributes.</param>
		/// <param name="dataStream">The stream used to specify the postscript language.</param>
		/// <param name="data">A byte array used to specify the postscript language.</param>
		/// <remarks>Only one of either dataStream or data can be specified. 
		/// If data is not NULL, data will be copied - the caller still owns the data.
		/// Create an attribute dictionary that specifies attributes of a PostScript 
		/// XObject that are indicated as being of the same type for all forms of the XObject.(see PDEPSAttrs)
		/// </remarks>
		public ImGearPDEPostScript(ImGearPDEPSAttrs attributes, ImGearPDFStream dataStream, byte[] data)
		{			
			try
			{
				// A null stream becomes a zero handle and null data a length of zero, so either
				// source may be omitted; supplying both is left to the native side.
				NativeHandle = CPDEPS_Create(attributes, (dataStream==null)? IntPtr.Zero : dataStream.NativeHandle, data, (data==null)? 0 : data.Length );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the attributes of the PostScript element.
		/// </summary>
		/// <see cref="ImGearPDEPSAttrs"/>
		public ImGearPDEPSAttrs GetAttributes()
		{
			ImGearPDEPSAttrs retval = new ImGearPDEPSAttrs();
			try
			{
				CPDEPS_GetAttrs( NativeHandle, retval );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Gets the PostScript content data from a PostScript element.
		/// </summary>
		/// <param name="offset">the start position within the data.</param>
		public byte[] GetData(int offset)
		{
			byte[] data = null;
			try
			{
				// The first call passes no buffer and only returns the size from offset; the
				// second fills a buffer of exactly that size.
				int size = CPDEPS_GetData( NativeHandle, null, 0, offset );//get the size
				CheckNativeError(false);
				// A negative size from the first call would make this allocation throw.
				data = new byte[size];
				CPDEPS_GetData( NativeHandle, data, data.Length, offset );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return data;
		}

		/// <summary>
		/// Sets the PostScript data on a PostScript element.
		/// </summary>
		/// <param name="data">The PostScript data. Data is copied, user still owns it.</param>
		public void SetData(byte[] data)
		{
			try
			{
				// A null array throws on data.Length before the native call.
				CPDEPS_SetData( NativeHandle, data, data.Length );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Gets the datastream from the PDEPostScript element.
		/// </summary>
		/// <returns>A stream.</returns>
		public ImGearPDFStream GetDataStream()
		{			
			ImGearPDFStream retval = null;
			try
			{
				retval = new ImGearPDFStream( CPDEPS_GetDataStream( NativeHandle ) );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the data stream for a PostScript element.
		/// </summary>
		/// <param name="dataStream">The data stream.</param>
		public void SetDataStream(ImGearPDFStream dataStream)
		{			
			try
			{
				CPDEPS_SetDataStream( NativeHandle, dataStream.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}		

		#endregion	

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEPS_Create")]
		private static extern IntPtr CPDEPS_Create([In] ImGearPDEPSAttrs attributes, IntPtr pDataStream, byte[] data, int orgiginalDataSize);
		[DllImport("igpdfnu", EntryPoint="CPDEPS_GetAttrs")]
		private static extern void CPDEPS_GetAttrs(IntPtr pPS, [In, Out] ImGearPDEPSAttrs attributes);
		[DllImport("igpdfnu", EntryPoint="CPDEPS_GetData")]
		private static extern int CPDEPS_GetData(IntPtr pPS, [MarshalAs(UnmanagedType.LPArray)]byte[] data, int size, int offset);
		[DllImport("igpdfnu", EntryPoint="CPDEPS_SetData")]
		private static extern void CPDEPS_SetData(IntPtr pPS, [MarshalAs(UnmanagedType.LPArray)]byte[] data, int orgiginalDataSize);
		[DllImport("igpdfnu", EntryPoint="CPDEPS_GetDataStream")]
		private static extern IntPtr CPDEPS_GetDataStream(IntPtr pPS);
		[DllImport("igpdfnu", EntryPoint="CPDEPS_SetDataStream")]
		private static extern void CPDEPS_SetDataStream(IntPtr pPS, IntPtr pDataStream);
		#endregion








	}//end class
}//end namespace
