using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>ImGearPDFBasObj is a base class for all basic PDF object classes.</summary>
	/// <remarks>
	/// <para>PDF basic object is a ImGearPDFObject wrapper.
	/// All basic objects (such as ImGearPDFBasInt, ImGearPDFBasString, ImGearPDFBasArray, ...) inherit it.
	/// It has one protected constructor, which means it can't be instantiated. As a result, this object can only
	/// be created as an instance of its subclasses.</para>
	/// </remarks>
	public abstract class ImGearPDFBasObj : ImGearPDFObject
	{
		#region External methods declaration

		[DllImport("igpdfnu")]
		private static extern ImGearPDFBasicType CCosObj_GetType(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.Int32 CCosObj_GetID(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.Int32 CCosObj_GetGeneration(System.IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CCosObj_Delete(System.IntPtr param0);

		#endregion

		/// <summary>
		/// Gets the base object type classification.
		/// </summary>
		/// <returns>Return base object type classification.</returns>
		/// <remarks>Return value is on of the ImGearPDFBasicType values</remarks>
		public ImGearPDFBasicType Type
		{
			get
			{
				ImGearPDFBasicType temp = ImGearPDFBasicType.NULL;
				try
				{
					temp = CCosObj_GetType(NativeHandle);
					CheckNativeError(false);
				}
				catch (Exception e)
				{
					ThrowNativeError(e);
				}
				return temp;
			}

		}

		/// <summary>
		/// Gets an object's unique ID.
		/// </summary>
		/// <returns>Number of allocated objects which is unique ID of an object.</returns>
		/// <remarks>
		/// <para>Instead of taking the address of an object as a unique ID, the object's address is taken modulo the
		/// number of allocated objects, and that is returned. This guarantees that the UID is a relatively small integer
		/// that is also easily usable as an index into a table.</para>
		/// </remarks>
		internal int GetID()
		{
			int temp = 0;
			try
			{
				temp = CCosObj_GetID(NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return temp;
		}

		/// <summary>
		/// Gets an object's generation specifier.
		/// </summary>
		/// <returns>Object's generation number.</returns>
		/// <remarks>Generation is an integer that identifies the version of an object. All objects have a generation
		/// number, but it is usually zero unless more than one version of the object exists in a given PDF document.
		/// It is not an identity value, and is often ignored since the same type of object can have a different generation
		/// in different documents, and possibly in the same document (if some version of it is copied and inserted).
		/// Therefore, it cannot be used as a hash key; relative object IDs should be used instead.</remarks>
		internal int GetGeneration()
		{
			int temp = 0;
			try
			{
				temp = CCosObj_GetGeneration(NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
			return temp;
		}

		/// <summary>
		/// Internal, so only subclasses in this assembly create basic objects.
		/// </summary>
		internal ImGearPDFBasObj()
			: base()
		{ }

		#region Release
		internal override void ReleaseNative()
		{
			try
			{
				// A zero handle means no native object, so deletion is skipped.
				if (NativeHandle != System.IntPtr.Zero)
				{
					CCosObj_Delete(NativeHandle);
				}
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion

		#region Factory methods

		/// <summary>
		/// Picks the wrapper from the native type tag. An unknown tag gives null, so callers must
		/// check for it.
		/// </summary>
		internal static ImGearPDFBasObj FromHandle(System.IntPtr param0)
		{
			// The type is read from the handle before any wrapper exists, so no error check runs
			// here.
			switch (CCosObj_GetType(param0))
			{
				case ImGearPDFBasicType.ARRAY:
					return new ImGearPDFBasArray(param0);
				case ImGearPDFBasicType.BOOLEAN:
					return new ImGearPDFBasBool(param0);
				case ImGearPDFBasicType.DICTIONARY:
					return new ImGearPDFBasDict(param0);
				case ImGearPDFBasicType.FIXED:
					return new ImGearPDFBasFixed(param0);
				case ImGearPDFBasicType.INTEGER:
					return new ImGearPDFBasInt(param0);
				case ImGearPDFBasicType.NAME:
					return new ImGearPDFBasName(param0);
				case ImGearPDFBasicType.NULL:
					return new ImGearPDFBasNull(param0);
				case ImGearPDFBasicType.STRING:
					return new ImGearPDFBasString(param0);
				case ImGearPDFBasicType.STREAM:
					return new ImGearPDFBasStream(param0);
				default:
					return null;
			}
		}
		#endregion

	}
}
