using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// The ImGearPDEPath class provides access to the path data and attributes of ImGearPDEPathObj elements.
	/// </summary>
	public sealed class ImGearPDEPath : ImGearPDEElement
	{
		#region Native methods

		[DllImport( "igpdfnu" )]
		private static extern ImGearPDEPathOpFlags CPDEPath_GetPaintOp( IntPtr pathObj );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEPath_SetPaintOp( IntPtr pathObj , ImGearPDEPathOpFlags eOp );

		[DllImport( "igpdfnu" )]
		private static extern IntPtr CPDEPath_Create();

		[DllImport( "igpdfnu" )]
		private static extern void CPDEPath_AddSegment( IntPtr pathObj , ImGearPDEPathElementType eSeg , int nX1 , int nY1 , int nX2 , int nY2 , int nX3 , int nY3 );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEPath_GetData( IntPtr pathObj 
			, [MarshalAs( UnmanagedType.LPArray )] int[] pathData , int len );

		[DllImport( "igpdfnu" )]
		private static extern int CPDEPath_GetDataEx( IntPtr pathObj
			, [MarshalAs( UnmanagedType.LPArray )] float[] pathData , int len );

		[DllImport( "igpdfnu" )]
		private static extern void CPDEPath_SetData( IntPtr pathObj
			, [MarshalAs( UnmanagedType.LPArray )] int[] pathData , int len );

		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the path data specifying whether or not the path defined by an ImGearPDEPath object is stroked, filled, clipped, and so forth.
		/// </summary>
		/// <value>
		/// Each values within the ImGearPDEPathOpFlags enumeration is a bitwise OR of the render methods:
		/// <list type="bullet">
		/// <item>CLIP_EVENODD</item>
		/// <item>CLIP_NONZERO</item>
		/// <item>FILL_EVENODD</item>
		/// <item>FILL_NONZERO</item>
		/// <item>INVISIBLE</item>
		/// <item>STROKE</item>
		/// </list>
		/// Default is <b>ImGearPDEPathOpFlag.INVISIBLE</b>.
		/// </value>
		public ImGearPDEPathOpFlags PaintOp
		{
			get
			{
				// Returned as-is if the native call fails and ThrowNativeError returns instead of
				// throwing.
				ImGearPDEPathOpFlags paintOp = ImGearPDEPathOpFlags.INVISIBLE;
				try
				{
					paintOp = CPDEPath_GetPaintOp( NativeHandle );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
				return paintOp;
			}
			set
			{
				try
				{
					CPDEPath_SetPaintOp( NativeHandle , value );
					CheckNativeError( false );
				}
				catch ( Exception exp )
				{
					ThrowNativeError( exp );
				}
			}
		}

		#endregion

		#region Initialization/termination

		// Intenal constructor for making an ImGearPDEPath from a native object
		internal ImGearPDEPath( IntPtr pdePath )
		{
			NativeHandle = pdePath;
		}

		/// <summary>
		/// Initializes an instance of the <b>ImGearPDEPath</b> class.
		/// </summary>
		public ImGearPDEPath()
		{
			try
			{
				NativeHandle = CPDEPath_Create();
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
		/// Adds a segment to the path.
		/// </summary>
		/// <param name="segmentType">Specifies the type of segment to add.</param>
		/// <param name="point1X">X coordinate of the first segment point in PDF coordinates. Set to the current point for ImGearPdePathSegment.LINETO.</param>
		/// <param name="point1Y">Y coordinate of the first segment point in PDF coordinates. Set to the current point for ImGearPdePathSegment.LINETO.</param>
		/// <param name="point2X">X coordinate of the second point in PDF coordinates for ImGearPdePathSegment.BEZIER.</param>
		/// <param name="point2Y">Y coordinate of the second point in PDF coordinates for ImGearPdePathSegment.BEZIER.</param>
		/// <param name="point3X">X coordinate of the third point in PDF coordinates for ImGearPdePathSegment.BEZIER.</param>
		/// <param name="point3Y">Y coordinate of the third point in PDF coordinates for ImGearPdePathSegment.BEZIER.</param>
		public void AddSegment( ImGearPDEPathElementType segmentType , int point1X , int point1Y , int point2X , int point2Y , int point3X , int point3Y )
		{
			try
			{
				CPDEPath_AddSegment( NativeHandle , segmentType , point1X , point1Y , point2X , point2Y , point3X , point3Y );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		/// <summary>
		/// Returns the underlying path data (segments/each segment is defined by three points) as an array of integers.
		/// </summary>
		/// <returns>The path data (segments) as an array of integers.</returns>
		public int[] GetData()
		{
			int[] data = null;
			try
			{
				// The native side reports the path data size in bytes, so the array holds dataLen
				// divided by four integers; a size that is not a multiple of four drops its
				// remainder.
				int dataLen = CPDEPath_GetData( NativeHandle , null , 0 );
				CheckNativeError( false );
				data = new int[dataLen / sizeof( int )];
				// The byte count, not the element count, is passed back so both calls agree on
				// units.
				CPDEPath_GetData( NativeHandle , data , dataLen );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return data;
		}

		internal float[] GetPoints()
		{
			float[] data = null;
			try
			{
				// Same byte-sized two-step read as GetData, but through the float variant of the
				// native call.
				int dataLen = CPDEPath_GetDataEx( NativeHandle , null , 0 );
				CheckNativeError( false );
				data = new float[dataLen / sizeof( float )];
				CPDEPath_GetDataEx( NativeHandle , data , dataLen );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
			return data;
		}

		/// <summary>
		/// Sets the path data from an integer array.
		/// </summary>
		/// <param name="data">The path data as an array of integers.</param>
		public void SetData( int[] data )
		{
			try
			{
				// The length is passed in bytes: a 6-element array is sent as 24, matching the
				// units returned by GetData.
				CPDEPath_SetData( NativeHandle , data , data.Length * sizeof( int ) );
				CheckNativeError( false );
			}
			catch ( Exception exp )
			{
				ThrowNativeError( exp );
			}
		}

		#endregion
	}
}
