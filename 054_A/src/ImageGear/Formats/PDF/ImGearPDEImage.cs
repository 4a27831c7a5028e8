using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents a reusable container for raw image data in PDF Editor.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>ImGearPDEImage</b> stores the image data for the image XObject of an image as well as for inline images. 
	/// It also contains the values of the image parameters (image dictionary entries) specified in <b>Table 4.33</b> 
	/// on page 248 of the PDF Reference, Third Edition.
	/// </para>
	/// <para>
	/// If an image is yet to be drawn on a page, and if you need to resample the image (for example, to downsample high resolution images), 
	/// the image data, its color space, and the drawing matrix and related image attributes need to be known. Upon loading an existing PDF 
	/// file in ImageGear PDF Editor, images are wrapped in ImGearPDEImage objects that are children of ImGearPDEImageObj objects.
	/// </para>
	/// <para>
	/// You can retrieve an ImGearPDEImage object from an ImGearPDEImageObj object by calling ImGearPDEPageObj.GetImage. 
	/// If you modify an editable property of ImGearPDEImage, you must call ImGearPDEImageObj.SetImage to apply the changes to the page.
	/// </para>
	/// <para>
	/// To create a new ImGearPDEImageObj object, you need to construct an ImGearPDEImage object. The essential setup steps are described below:
	/// </para>
	/// <para>
	/// 1. Call the ImGearPDEImage constructor with the image attributes, the matrix, the data flags, the color space, the color value, the filter array and the image data.
	/// </para>
	/// <para>
	/// 2. Modify the raw data and/or image parameters.
	/// </para>
	/// <para>
	/// 3. Call ImGearPDEImageObj.SetImage with the modified ImGearPDEImage object to set the image onto the PDF page.
	/// </para>
	/// <para>
	/// To resample an existing image, use GetData, which provides the uncompressed image data. 
	/// You can then perform operations on the image data, for example, downsample the image.
	/// </para>
	/// </remarks>
	public sealed class ImGearPDEImage : ImGearPDEElement
	{
		#region Native methods

		[DllImport( "igpdfnu" )]
		private static extern bool CPDEImage_DataIsEncoded( IntPtr imageObject , ref int encodedLength );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEImage_GetDataLen( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern bool CPDEImage_IsXObject( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern bool CPDEImage_HasSoftMask( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_Create( [In] ImGearPDEImageAttrs attrs , [In] ImGearPDFFixedMatrix fixMatrix , ImGearPDEImageDataFlags eFlags
			, IntPtr inColorSpace , [In] global::Core.ImGearPDEImageCreateInfo inColor , IntPtr inFilters , IntPtr inStream
			, byte[] npData , int nLength );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetColorSpace( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetColorSpace( IntPtr imageObject , IntPtr cosObject );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_GetAttrs( IntPtr imageObject , [In] [Out] ImGearPDEImageAttrs attrs );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEImage_GetFilterArray( IntPtr imageObject , IntPtr filters );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_GetData( IntPtr imageObject , int size ,
			[MarshalAs( UnmanagedType.LPArray )] byte[] data );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetData( IntPtr imageObject , ImGearPDEImageDataFlags eFlags ,
			[MarshalAs( UnmanagedType.LPArray )] byte[] inData , int dataLen );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEImage_GetDecodeArray( IntPtr imageObject
			, [MarshalAs( UnmanagedType.LPArray )] int[] decodeArr , int nLen );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetDecodeArray( IntPtr imageObject
			, [MarshalAs( UnmanagedType.LPArray )] int[] decodeArr , int nLen );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEImage_GetMatteArray( IntPtr imageObject 
			, [MarshalAs( UnmanagedType.LPArray )] int[] matteArr , int nLen );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetMatteArray( IntPtr imageObject
			, [MarshalAs( UnmanagedType.LPArray )] int[] matteArr , int nLen );
		
		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetSoftMask( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetSoftMask( IntPtr imageObject , IntPtr stream );
		
		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetDataStream( IntPtr imageObject , ImGearPDEImageDataFlags eFlags );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetDataStream( IntPtr imageObject , ImGearPDEImageDataFlags eFlags , IntPtr filters , IntPtr stream );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_GetColorMask( IntPtr imageObject 
			, [MarshalAs( UnmanagedType.LPArray )] int[] maskArr , ref int dwLen );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_SetColorMask( IntPtr imageObject
			, [MarshalAs( UnmanagedType.LPArray )] int[] maskArr , int dwLen );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetCosObj( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetExplicitMaskStream( IntPtr imageObject );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEImage_GetExtractionData(
			IntPtr imageObject ,   
			out IntPtr ppBuf ,
			out int pBytes ,
			out bool pExtractable );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEImage_DeleteExtractionData( IntPtr  pData );

		#endregion

		#region Private methods

		[ExcludeFromCodeCoverage]
		// Internal method used to get an ImGearPage image. As the data is already encoded, we don't process it ourselves.
		internal ImGearPage GetImagePage( ref bool extractable )
		{
			return LoadImagePage( ref extractable );
		}

		// Internal method used to get an ImGearPage image from the encoded data. As the data is already encoded, we don't process it ourselves.
		[ExcludeFromCodeCoverage]
		internal ImGearPage LoadImagePage( ref bool extractable )
		{
			ImGearPage imgearPage = null;

			IntPtr extractionData = IntPtr.Zero;

			try
			{
				IntPtr buf;
				int bufLen = 0;
				// The native call hands back an owner handle for the extraction buffer plus a
				// pointer and length into it; buf is only valid until that handle is released in
				// the finally block below.
				extractionData = CPDEImage_GetExtractionData( NativeHandle , out buf , out bufLen , out extractable );

				// Nothing is loaded when the native side reports no encoded bytes, so the method
				// then returns null while extractable still carries the native answer.
				if ( bufLen > 0 && buf != IntPtr.Zero )
					unsafe
					{
						// The stream reads the native buffer in place without copying, so the page
						// must be fully decoded before the stream is disposed and the buffer
						// freed.
						using ( UnmanagedMemoryStream ms = new UnmanagedMemoryStream( (byte*)buf.ToPointer() , bufLen ) )
						{
							imgearPage = ImGearFileFormats.LoadPageFromStream( ms );
						}
					}
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			finally
			{
				// Runs on success and on failure alike; extractionData may still be IntPtr.Zero
				// here if the native call itself threw.
				CPDEImage_DeleteExtractionData( extractionData );
			}

			return imgearPage;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether any encoded image data present.
		/// </summary>
		/// <value>
		/// <b>true</b> if any encoded image data present; otherwise, <b>false</b>. Default is <b>false</b>.
		/// </value>
		/// <remarks>
		/// <para>
		/// If <b>true</b>, you can use method GetData to get the decompressed image data in this ImGearPDEImage object.
		/// </para>
		/// </remarks>
		public bool IsDataEncoded
		{
			get
			{
				bool isEncoded = false;
				try
				{
					int encodedLength = 0;
					isEncoded = CPDEImage_DataIsEncoded( NativeHandle , ref encodedLength );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return isEncoded;
			}
		}

		/// <summary>
		/// Gets the length of any encoded image data present.
		/// </summary>
		/// <value>
		/// The length of the encoded image data. Default is 0.
		/// </value>
		public int EncodedLength
		{
			get
			{
				int encodedLength = 0;
				try
				{
					// The same native query serves IsDataEncoded; only the out length is kept here
					// and the boolean result is ignored, so an unencoded image reports whatever
					// length the native side writes, starting from 0.
					CPDEImage_DataIsEncoded( NativeHandle , ref encodedLength );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return encodedLength;
			}
		}

		/// <summary>
		/// Gets the length of uncompressed image data.
		/// </summary>
		/// <value>
		/// The length of the unencoded image data. Default is 0.
		/// </value>
		public int DataLength
		{
			get
			{
				int dataLength = 0;
				try
				{
					dataLength = CPDEImage_GetDataLen( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return dataLength;
			}
		}

		/// <summary>
		/// Tests whether the specified image is an XObject.
		/// </summary>
		/// <value>
		/// <b>true</b> if the image is an XObject; otherwise, <b>false</b>. Default is <b>false</b>.
		/// </value>
		public bool IsXObject
		{
			get
			{
				bool isXObject = false;
				try
				{
					isXObject = CPDEImage_IsXObject( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return isXObject;
			}
		}

		/// <summary>
		/// Gets whether an image has a soft mask.
		/// </summary>
		/// <value>
		/// <b>true</b> if there is a soft mask; otherwise, <b>false</b>. Default is <b>false</b>.
		/// </value>
		public bool HasSoftMask
		{
			get
			{
				bool hasSoftMask = false;
				try
				{
					hasSoftMask = CPDEImage_HasSoftMask( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return hasSoftMask;
			}
		}

		#endregion

		#region Initialization/termination

		// Intenal constructor for making an ImGearPDEImage from a native object
		internal ImGearPDEImage( IntPtr imageObject )
		{
			NativeHandle = imageObject;
		}

		/// <summary>
		/// Incetantiates an instance of the <b>ImGearPDEImage</b> class.
		/// </summary>
		/// <remarks>
		/// If data is not <b>null</b>, the data it contains is considered the final stream. 
		/// If you want an ImGearPDFStream object to encode this data according to the filters specified in the filters ImGearPDEFilterArray object, pass in a <b>null</b> for the dataStream parameter.
		/// </remarks>
		public ImGearPDEImage(
			ImGearPDEImageAttrs attributes ,
			ImGearPDFFixedMatrix matrix ,
			ImGearPDEImageDataFlags options ,
			ImGearPDEColorSpace colorSpace ,
			ImGearPDEColorValue color ,
			ImGearPDEFilterArray filters ,
			ImGearPDFStream dataStream ,
			byte[] data )
		{
			try
			{
				// Optional managed arguments map to null or IntPtr.Zero for the native side, but
				// colorSpace has no such guard and must not be null.
				NativeHandle = CPDEImage_Create(
					attributes ,
					matrix ,
					options ,
					colorSpace.NativeHandle ,
					( color == null ) ? null : color.GetValue() ,
					( filters == null ) ? IntPtr.Zero : filters.nativeObject ,
					( dataStream == null ) ? IntPtr.Zero : dataStream.NativeHandle ,
					data ,
					( data == null ) ? 0 : data.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		// Internal constructor for making an ImGearPDEImage from the managed side. 
		internal ImGearPDEImage(
			ImGearPDEImageAttrs attributes ,
			ImGearPDFFixedMatrix matrix ,
			ImGearPDEImageDataFlags options ,
			ImGearPDEColorSpace colorSpace ,
			ImGearPDEColorValue color ,
			ImGearPDEFilterArray filters ,
			ImGearPDFStream dataStream ,
			byte[] data ,
			int dataLength )
		{
			try
			{
				// Unlike the public constructor, dataLength is taken as given, so it may cover
				// only a prefix of data but must never exceed data.Length.
				NativeHandle = CPDEImage_Create(
					attributes ,
					matrix ,
					options ,
					colorSpace.NativeHandle ,
					( color == null ) ? null : color.GetValue() ,
					( filters == null ) ? IntPtr.Zero : filters.nativeObject ,
					( dataStream == null ) ? IntPtr.Zero : dataStream.NativeHandle ,
					data ,
					dataLength );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Returns the ColorSpace of the image.
		/// </summary>
		/// <returns>A new ImGearPDEColorSpace object containing the ColorSpace of the image.</returns>
		public ImGearPDEColorSpace GetColorSpace()
		{
			ImGearPDEColorSpace colorSpace = null;

			try
			{
				IntPtr nativeColorSpace = CPDEImage_GetColorSpace( NativeHandle );
				CheckNativeError( false );
				colorSpace = new ImGearPDEColorSpace( nativeColorSpace );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return colorSpace;
		}

		/// <summary>
		/// Sets the ColorSpace of the image. 
		/// </summary>
		/// <param name="colorSpace">The ColorSpace of the image.</param>
		public void SetColorSpace( ImGearPDEColorSpace colorSpace )
		{
			try
			{
				CPDEImage_SetColorSpace( NativeHandle , colorSpace.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Gets the attributes of the image.
		/// </summary>
		/// <returns>ImGearPDEImageAttrs object containing the attributes.</returns>
		public ImGearPDEImageAttrs GetAttributes()
		{
			ImGearPDEImageAttrs attributes = new ImGearPDEImageAttrs();
			try
			{
				CPDEImage_GetAttrs( NativeHandle , attributes );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return attributes;
		}

		/// <summary>
		/// Gets the image filter array.
		/// </summary>
		/// <returns>ImGearPDEFilterArray object containing the image filter array.</returns>
		public ImGearPDEFilterArray GetFilterArray()
		{
			ImGearPDEFilterArray filterArray = null;

			try
			{
				// The first call with a null target only returns the value used to size the
				// managed filter array; the second call fills that array.
				int nativePointer = CPDEImage_GetFilterArray( NativeHandle , IntPtr.Zero );
				CheckNativeError( false );
				filterArray = new ImGearPDEFilterArray( nativePointer );
				CPDEImage_GetFilterArray( NativeHandle , filterArray.nativeObject );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return filterArray;
		}

		/// <summary>
		/// Returns decoded image data.
		/// </summary>
		/// <returns>The uncompressed image data.</returns>
		public byte[] GetData()
		{
			byte[] data = null;
			try
			{
				// Two-step read: the length is queried first so the buffer is sized exactly before
				// the native side copies into it. A length of 0 yields an empty array.
				int dataLen = CPDEImage_GetDataLen( NativeHandle );
				CheckNativeError( false );
				data = new byte[dataLen];
				CPDEImage_GetData( NativeHandle , dataLen , data );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return data;
		}


		/// <summary>
		/// Sets the raw image data.
		/// </summary>
		/// <param name="options">The ImGearPDEImageDataFlags enumeration indicating whether the data is compressed according to the filters in the ImGearPDEImage object.</param>
		/// <param name="data">The raw image data to set.</param>
		public void SetData( ImGearPDEImageDataFlags options , byte[] data )
		{
			try
			{
				CPDEImage_SetData( NativeHandle , options , data , data.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Gets the image decode array.
		/// </summary>
		/// <returns>The image decode array. Defaults to <b>null</b>.</returns>
		public int[] GetDecodeArray()
		{
			int[] decodeArray = null;
			try
			{
				// A zero-length first call returns the element count; the second call fills an
				// array of that size.
				int arrayLen = CPDEImage_GetDecodeArray( NativeHandle , null , 0 );
				CheckNativeError( false );
				decodeArray = new int[arrayLen];
				CPDEImage_GetDecodeArray( NativeHandle , decodeArray , decodeArray.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return decodeArray;
		}

		/// <summary>
		/// Defines the image decode array.
		/// </summary>
		/// <param name="decodeArray">The image decode array. Defaults to <b>null</b>.</param>
		public void SetDecodeArray( int[] decodeArray )
		{
			try
			{
				// As for SetMatteArray and SetColorMask, the length passed is the element count.
				CPDEImage_SetDecodeArray( NativeHandle , decodeArray , decodeArray.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Gets the image matte array.
		/// </summary>
		/// <returns>The image matte array. Defaults to <b>null</b>.</returns>
		public int[] GetMatteArray()
		{
			int[] matteArray = null;
			try
			{
				int arrayLen = CPDEImage_GetMatteArray( NativeHandle , null , 0 );
				CheckNativeError( false );
				matteArray = new int[arrayLen];
				CPDEImage_GetMatteArray( NativeHandle , matteArray , matteArray.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return matteArray;
		}

		/// <summary>
		/// Sets the image matte array.
		/// </summary>
		/// <param name="matteArray">The image matte array. Defaults to <b>null</b>.</param>
		public void SetMatteArray( int[] matteArray )
		{
			try
			{
				// The length passed here is the element count, not a byte count.
				CPDEImage_SetMatteArray( NativeHandle , matteArray , matteArray.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Gets the soft mask of the image.
		/// </summary>
		/// <returns>The soft mask of the image, in ImGearPDEImage object. Defaults to <b>null</b>.</returns>
		public ImGearPDEImage GetSoftMask()
		{
			ImGearPDEImage softMask = null;
			try
			{
				IntPtr nativeSoftMask = CPDEImage_GetSoftMask( NativeHandle );
				CheckNativeError( false );
				// The handle is wrapped without a check, so an image with no soft mask may come
				// back as a wrapper around a zero handle rather than null.
				softMask = new ImGearPDEImage( nativeSoftMask );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return softMask;
		}

		/// <summary>
		/// Sets a soft mask for an image.
		/// </summary>
		/// <param name="softMask">The soft mask of the image to set.</param>
		public void SetSoftMask( ImGearPDEImage softMask )
		{
			try
			{
				CPDEImage_SetSoftMask( NativeHandle , softMask.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Returns the image data stream.
		/// </summary>
		/// <param name="options">ImGearPDEImageDataFlags enumeration specifying whether the image data is in encoded or compressed form.</param>
		/// <returns>The image data as a stream. Defaults to <b>null</b>.</returns>
		public ImGearPDFStream GetDataStream( ImGearPDEImageDataFlags options )
		{
			ImGearPDFStream dataStream = null;
			try
			{
				IntPtr nativeDataStream = CPDEImage_GetDataStream( NativeHandle , options );
				CheckNativeError( false );
				dataStream = new ImGearPDFStream( nativeDataStream );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return dataStream;
		}

		/// <summary>
		/// Sets the image data stream.
		/// </summary>
		/// <param name="options">ImGearPDEImageDataFlags enumeration specifying whether the image data is in encoded or compressed form.</param>
		/// <param name="filters">Filter array for the stream.</param>
		/// <param name="dataStream">The data stream.</param>
		public void SetDataStream( ImGearPDEImageDataFlags options , ImGearPDEFilterArray filters , ImGearPDFStream dataStream )
		{
			try
			{
				CPDEImage_SetDataStream( NativeHandle , options , filters.nativeObject , dataStream.NativeHandle );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Gets the mask color.
		/// </summary>
		/// <returns>The color mask. Defaults to <b>null</b>.</returns>
		public int[] GetColorMask()
		{
			int[] maskArray = null;
			try
			{
				int arrayLen = 0;
				// arrayLen is in and out: the first call with a null array writes the element
				// count, the second fills an array of that size.
				CPDEImage_GetColorMask( NativeHandle , null , ref arrayLen );
				CheckNativeError( false );
				maskArray = new int[arrayLen];
				CPDEImage_GetColorMask( NativeHandle , maskArray , ref arrayLen );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return maskArray;
		}

		/// <summary>
		/// Sets the color mask.
		/// </summary>
		/// <param name="mask">The color mask to set.</param>
		public void SetColorMask( int[] mask )
		{
			try
			{
				CPDEImage_SetColorMask( NativeHandle , mask , mask.Length );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Returns the image dictionary.
		/// </summary>
		/// <returns>ImGearPDFBasDict object with the underlying image dictionary object. This is the image Xobject, or inline image dictionary, for this image.</returns>
		public ImGearPDFBasDict GetDictionary()
		{
			ImGearPDFBasDict dictionary = null;
			try
			{
				IntPtr nativeCosObj = CPDEImage_GetCosObj( NativeHandle );
				CheckNativeError( false );
				dictionary = new ImGearPDFBasDict( nativeCosObj );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return dictionary;
		}

		/// <summary>
		/// Gets the explicit mask stream, defined in the DecodeParms dictionary of this image stream, or return NULL.
		/// </summary>
		/// <returns>ImGearPDFBasStream explicit mask stream.</returns>
		internal ImGearPDFBasStream GetFillOpacity()
		{
			try
			{
				IntPtr nativeCosObj = CPDEImage_GetExplicitMaskStream( NativeHandle );
				CheckNativeError( false );
				return new ImGearPDFBasStream( nativeCosObj );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			// Reached only when ThrowNativeError returns instead of throwing.
			return null;
		}

		/// <summary>
		/// Returns a new ImGearPage object containing the page that is referenced by this ImGearPDEImage object.
		/// </summary>
		/// <returns>A new ImGearPage object containing the page that is referenced by this ImGearPDEImage object.</returns>
		public ImGearPage ToImGearPage()
		{
			// A default ImGearRGBQuad gives mask pixels a colour with every channel at 0.
			return ToImGearPage( new ImGearRGBQuad() );
		}

		/// <summary>
		/// Returns a new ImGearPage object containing the page that is referenced by this ImGearPDEImage object.
		/// </summary>
		/// <param name="maskColor">ImGearRGBQuad object containing the information about users color.</param>
		/// <returns>A new ImGearPage object containing the page that is referenced by this ImGearPDEImage object.</returns>
		public ImGearPage ToImGearPage( ImGearRGBQuad maskColor )
		{
			ImGearPDEImageAttrs attrs = GetAttributes();
			// Image masks carry no colour space, so the colour space is fetched only for non-mask
			// images and stays null otherwise.
			bool isMask = ( attrs.Flags & ImGearPDEImageAttrFlags.MASK ) != 0;
			ImGearPDEColorSpace colorSpace = null;

			if ( !isMask )
				colorSpace = GetColorSpace();

			int[] decode = null;
			if ( ( ( int ) attrs.Flags & ( int ) ImGearPDEImageAttrFlags.HAS_DECODE ) != 0 )
				decode = attrs.Decode;

			// The result is not used; only the native error check inside GetFilterArray takes
			// effect here.
			GetFilterArray();

			byte[] paletteTable = null;

			if ( colorSpace != null && colorSpace.Name.String == ResourceStrings.Indexed() )
			{
				// for Indexed colorspace we need to convert it to the DeviceRGB colorspace
				paletteTable = colorSpace.GetCTable();
				if ( colorSpace.BaseName.String == ResourceStrings.DeviceCMYK() )
				{
					// let's do conversion with the help of IG as this
					// supposed to be MUCH more efficient then normal code
					ImGearRasterPage page0 = new ImGearRasterPage( paletteTable.Length / 4 , 1 , new ImGearColorSpace( ImGearColorSpaceIDs.CMYK ) , new int[] {
							8,
							8,
							8,
							8
					} , true );

					ImGearArrayRef raster = page0.DIB.GetRaster( 0 );
					Array.Copy( paletteTable , 0 , raster.Content , raster.Offset , paletteTable.Length );

					ImGearRasterProcessing.ConvertColorSpace( page0 , new ImGearColorSpace( ImGearColorSpaceIDs.RGB ) );

					// Sized for three bytes per entry, matching the RGB raster written by the
					// conversion.
					paletteTable = new byte[paletteTable.Length / 4 * 3];

					raster = page0.DIB.GetRaster( 0 );
					Array.Copy( raster.Content , raster.Offset , paletteTable , 0 , paletteTable.Length );
				}
			}


			byte[] data = GetData();

			int colorComponents = ( colorSpace != null ) ? colorSpace.ColorComponents : 1;
			int mappedColorComponents = colorComponents;

			// for Indexed color space we have to consider it's base color space
			// number of color components when dealing with decode array
			if ( colorSpace != null && colorSpace.Name.String == ResourceStrings.Indexed() )
				mappedColorComponents = colorSpace.BaseColorComponents;

			ImGearPage imgearPage = BuildRasterPage( attrs.Width , attrs.Height , colorComponents , mappedColorComponents
				, attrs.BitsPerComponent , data , paletteTable , decode , isMask , maskColor );

			// The colour space is released only after BuildRasterPage has finished with the
			// palette table taken from it.
			if ( colorSpace != null )
				colorSpace.Dispose();

			return imgearPage;
		}

		internal static ImGearPage BuildRasterPage( int width , int height , int colorComponents , int mappedColorComponents
			, int BitsPerComponent , byte[] data , byte[] paredPalleteTable , int[] decode , bool isMask , ImGearRGBQuad maskColor )
		{
			ImGearPage imgearPage = null;

			// Example: 3 components at 8 bits give 24 bits per pixel and an RGB page; 1 component
			// at 4 bits with a palette gives a 4-bit paletted page.
			int bitsPerPixel = colorComponents * BitsPerComponent;

			//create ImGearPage object
			ImGearRGBQuad[] palette = null;
			ImGearColorSpace colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.None );
			int[] BitsPerChannel = null;

			if ( isMask )
			{
				BitsPerChannel = new int[4];
				BitsPerChannel[3] = BitsPerChannel[2] = BitsPerChannel[1] = BitsPerChannel[0] = 8;

				// Masks always become 8-bit RGB plus alpha, whatever their source depth; the 1-bit
				// source is expanded into the alpha channel below.
				colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.RGB | ImGearColorSpaceIDs.Alpha );
			}
			else
			{
				switch ( bitsPerPixel )
				{
					case 1:
					case 2:
					case 4:
					case 8:
						BitsPerChannel = new int[1];
						BitsPerChannel[0] = bitsPerPixel;
						if ( paredPalleteTable != null )
						{
							colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.P );
							// The palette holds one entry per possible index: 1 << 4 gives 16
							// entries for 4-bit data.
							palette = new ImGearRGBQuad[1 << bitsPerPixel];
						}
						else
							colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.I );
						break;

					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
						// Bit depths from 9 to 16 are mapped by component count; any other count
						// leaves BitsPerChannel null.
						if ( colorComponents == 1 )
						{
							BitsPerChannel = new int[1];
							BitsPerChannel[0] = bitsPerPixel;
							colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.I );
						}
						else if ( colorComponents == 3 )
						{
							BitsPerChannel = new int[3];
							BitsPerChannel[2] = BitsPerChannel[1] = BitsPerChannel[0] = 4;
							colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.RGB );
						}
						else if ( colorComponents == 4 )
						{
							BitsPerChannel = new int[4];
							BitsPerChannel[3] = BitsPerChannel[2] = BitsPerChannel[1] = BitsPerChannel[0] = 4;
							colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.CMYK );
						}
						break;

					case 24:
						BitsPerChannel = new int[3];
						BitsPerChannel[2] = BitsPerChannel[1] = BitsPerChannel[0] = 8;
						colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.RGB );
						break;

					case 32:
						BitsPerChannel = new int[4];
						BitsPerChannel[3] = BitsPerChannel[2] = BitsPerChannel[1] = BitsPerChannel[0] = 8;
						colorSpace = new ImGearColorSpace( ImGearColorSpaceIDs.CMYK );
						break;
				}
			}

			imgearPage = new ImGearRasterPage( width , height , colorSpace , BitsPerChannel , true );
			imgearPage.DIB.Palette = palette;

			if ( imgearPage.DIB.Palette != null && paredPalleteTable != null )
			{
				// fill palette
				int paletteEntries = Math.Min( paredPalleteTable.Length / 3 , palette.Length );
				for ( int ii = 0; ii < paletteEntries; ii++ )
				{
					imgearPage.DIB.Palette[ii].Red = paredPalleteTable[ii * 3];
					imgearPage.DIB.Palette[ii].Green = paredPalleteTable[ii * 3 + 1];
					imgearPage.DIB.Palette[ii].Blue = paredPalleteTable[ii * 3 + 2];
				}
			}

			// copying the data by rows
			int currRowOffset = 0;

			//width of the row in (in bytes)!!!
			int scanLineLength = 0;

			if ( isMask )
			{
				// Mask rows are 1 bit per pixel and padded to whole bytes: a width of 10 gives 2
				// bytes.
				scanLineLength = ( imgearPage.DIB.Width + 7 ) / 8;
			}
			else
			{
				// Rows are rounded up to whole bytes: a width of 5 at 4 bits per pixel needs 20
				// bits, so 3 bytes.
				scanLineLength = ( imgearPage.DIB.Width * imgearPage.DIB.BitDepth + 7 ) / 8;
			}

			// image data shorter than the declared size is completed with zeros
			long requiredLength = ( long ) scanLineLength * imgearPage.DIB.Height;
			// Padding with zeros keeps the per-row indexing below inside the array when the source
			// data is short or missing.
			if ( data == null || data.Length < requiredLength )
			{
				byte[] completeData = new byte[requiredLength];
				if ( data != null )
					Array.Copy( data , completeData , data.Length );
				data = completeData;
			}

			// With no decode array a set bit maps to 1 and a clear bit to 0; a decode of [1 0]
			// swaps them.
			int Dmin = 1;
			int Dmax = 0;
			if ( decode != null )
			{
				Dmin = ImGearPDF.FixedRoundToInt( decode[1] );
				Dmax = ImGearPDF.FixedRoundToInt( decode[0] );
			}

			// Example: 8 bits per channel give 255, which is the value used to invert samples
			// under an inverted decode.
			int maxBPCValue = (int)Math.Pow(2, imgearPage.DIB.BitsPerChannel) - 1;

			int i1 = 0;
			bool isLimited = true;

			for ( int i = 0; i < imgearPage.DIB.Height; i++ )
			{
				ImGearArrayRef dstRaster = imgearPage.DIB.GetRaster( i );

				if ( isMask )
				{
					ImGearPixel currPixel = new ImGearPixel( imgearPage.DIB.ChannelCount , imgearPage.DIB.BitsPerChannel );
					currPixel[0] = maskColor.Red;
					currPixel[1] = maskColor.Green;
					currPixel[2] = maskColor.Blue;

					for ( int ii = 0; ii < imgearPage.DIB.Width; ii++ )
					{
						// i1 is a bit index that runs across rows, so it is not reset per row but
						// rounded up to the next byte boundary after each row.
						int currByte = i1 / 8;
						int currBit = ( int ) Math.Pow( 2 , 7 - i1 % 8 );

						// The PDF sample picks Dmin or Dmax; a result of 0 becomes fully opaque
						// and anything else fully transparent.
						currPixel[3] = ( ( data[currByte] & currBit ) > 0 ) ? Dmin : Dmax;

						// normalizing pixel values
						currPixel[3] = ( currPixel[3] == 0 ) ? 255 : 0;

						imgearPage.DIB.UpdatePixelFrom( ii , i , currPixel );

						i1++;
					}

					// isLimited is never cleared, so the rounding always happens; a width of 10
					// advances i1 from 10 to 16.
					if ( i1 % 8 != 0 && isLimited )
						i1 += 8 - i1 % 8;
				}
				else
					switch ( imgearPage.DIB.BitDepth )
					{
						case 1:
							ImGearPixelArray raster = new ImGearPixelArray( imgearPage.DIB.Width , imgearPage.DIB.ChannelCount , imgearPage.DIB.BitsPerChannel );
							for ( int ii = 0; ii < imgearPage.DIB.Width; ii++ )
							{
								int currByte = ii / 8;
								int currPixel = (int)Math.Pow(2, 7 - ii % 8);

								raster[ii, 0] = ( ( data[currRowOffset + currByte] & currPixel ) > 0 ) ? Dmin : Dmax;
							}
							imgearPage.DIB.UpdateRowFrom( 0 , i , raster );
							break;

						case 2:
							int[] bitMaskArray = new int[4];
							int[] sBitArray = new int[4];
							int bitMask = 0xC0;
							int sBits = 6;

							// Builds masks 192, 48, 12, 3 with shifts 6, 4, 2, 0, so pixel 0 of
							// each byte is read from the high bits.
							for ( int ii = 0; ii < 4; ii++ )
							{
								bitMaskArray[ii] = bitMask;
								sBitArray[ii] = sBits;
								bitMask = bitMask >> 2;
								sBits -= 2;
							}

							for ( int ii = 0; ii < imgearPage.DIB.Width; ii++ )
							{
								int byteIndex = ii / 4;
								int bitPos = ii % 4;

								byte currPixel = ( byte ) ( data[currRowOffset + byteIndex] & bitMaskArray[bitPos] );
								currPixel = ( byte ) ( currPixel >> sBitArray[bitPos] );
								( ( byte[] ) dstRaster.Content )[dstRaster.Offset + ii] = currPixel;
							}
							break;
						case 4:
							for ( int ii = 0; ii < imgearPage.DIB.Width; ii++ )
							{
								( ( byte[] ) dstRaster.Content )[dstRaster.Offset + ii] = ( ii % 2 == 0 ) ?
									( byte ) ( ( data[currRowOffset + ii / 2] & 0xf0 ) >> 4 )
									: ( byte ) ( data[currRowOffset + ii / 2] & 0x0f );
							}
							break;
						default:
							// The 4-bit-per-channel colour layout receives each nibble moved into
							// the high half of its own byte.
							if ( imgearPage.DIB.ChannelDepths[0] == 4 )
							{
								for ( int ii = 0; ii < imgearPage.DIB.Width * imgearPage.DIB.ChannelCount; ii++ )
								{
									( ( byte[] ) dstRaster.Content )[dstRaster.Offset + ii] = ( ii % 2 == 0 ) ?
										( byte ) ( data[currRowOffset + ii / 2] & 0xf0 )
										: ( byte ) ( ( data[currRowOffset + ii / 2] & 0x0f ) << 4 );
								}
							}
							else if ( imgearPage.DIB.ChannelDepths[0] == 16 )
							{
								dstRaster = imgearPage.DIB.GetRaster( i );

								// Each 16-bit sample is assembled with the first byte as the high
								// byte: bytes 0x12 and 0x34 give 0x1234.
								for ( int ii = 0; ii < imgearPage.DIB.Width; ii++ )
								{
									( ( short[] ) dstRaster.Content )[dstRaster.Offset + ii] = ( short ) ( ( data[currRowOffset + ii * 2] << 8 ) + data[currRowOffset + ii * 2 + 1] );
								}
							}
							else
							{
								dstRaster = imgearPage.DIB.GetRaster( i );

								// if Decode is [1, 0], invert source data 
								if ( decode != null && Dmax > Dmin )
								{
									for ( int ii = 0; ii < imgearPage.DIB.Width * imgearPage.DIB.ChannelCount; ii++ )
										( ( byte[] ) dstRaster.Content )[dstRaster.Offset + ii] = ( byte ) ( maxBPCValue - data[currRowOffset + ii] );
								}
								else
									Array.Copy( data , currRowOffset , dstRaster.Content , dstRaster.Offset , scanLineLength );
							}
							break;
					}

				// The source advances by the padded row length even when fewer bytes were read for
				// the row.
				currRowOffset += scanLineLength;
			}

			return imgearPage;
		}

		#endregion
	}

}
