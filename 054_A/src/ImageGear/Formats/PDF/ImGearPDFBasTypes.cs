using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.Formats.PDF
{

  // ***********************************************************************
  // *                                                                     *
  // *                         ImGearPDFBasArray Class                     *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF array.</summary>
  public sealed class ImGearPDFBasArray : ImGearPDFBasObj
  {
    #region 'Imports'
    /// <summary>
    /// Every import in this file resolves against the same native library, so a rename of the
    /// library must be made in all DllImport attributes together.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern int CCosArray_GetLength(IntPtr pArray);
    [DllImport("igpdfnu")]
    private static extern IntPtr CCosArray_Create(IntPtr document, ushort isIndirect, uint length);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_Put(IntPtr pArray, int index, IntPtr value);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_PutInt(IntPtr pArray, int index, ushort isIndirect, int value);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_PutFixed(IntPtr pArray, int index, ushort isIndirect, int value);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_PutBool(IntPtr pArray, int index, ushort isIndirect, ushort value);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_PutName(IntPtr pArray, int index, ushort isIndirect, IntPtr name);
    [DllImport("igpdfnu")]
    private static extern IntPtr CCosArray_Get(IntPtr pArray, uint index);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_Remove(IntPtr pArray, IntPtr value);
    [DllImport("igpdfnu")]
    private static extern void CCosArray_RemoveNth(IntPtr pArray, int index);
    #endregion

    #region 'Construction'
    /// <summary>
    /// Wraps an existing native array handle without any native call or error check; the handle is
    /// taken as given, including zero.
    /// </summary>
    internal ImGearPDFBasArray(IntPtr ptr)
    {
      NativeHandle = ptr;
    }

    /// <summary>
    /// Internal twin of the public constructor that takes the native document directly instead of
    /// unwrapping an ImGearPDFDocument.
    /// </summary>
    internal ImGearPDFBasArray(global::App.Pdf.PdfDocument document, bool isIndirect, uint length)
    {
      try
      {
        // The bool is passed as a 16-bit integer because the native signature takes an unsigned
        // short flag rather than a marshalled bool.
        NativeHandle = CCosArray_Create(document.NativeHandle, ImGearPDF.ToUINT16(isIndirect), length);
        // CheckNativeError turns a native failure into a managed exception, which the catch below
        // routes through ThrowNativeError like any other failure.
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        // All failures, managed or native, leave through ThrowNativeError, so callers see one kind
        // of error from every wrapper in this file.
        ThrowNativeError(e);
      }
    }

    /// <summary>The ImGearPDFBasArray constructor.</summary>
    /// <param name="document">The document in which the array is created.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="length">The number of elements the array will hold.</param>
    public ImGearPDFBasArray(ImGearPDFDocument document, bool isIndirect, uint length)
    {
      try
      {
        NativeHandle = CCosArray_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.ToUINT16(isIndirect), length);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    #endregion

    /// <summary>Returns the number of elements in this array.</summary>
    /// <value>The count of elements in the array.</value>
    public int Length
    {
      get
      {
        // Stays 0 only if ThrowNativeError returns without throwing; otherwise the catch never
        // reaches the return.
        int retVal = 0;
        try
        {
          retVal = CCosArray_GetLength(NativeHandle);
          CheckNativeError(false);
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }

    /// <summary>Inserts or replaces the value at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The value.</param>
    public void Put(int index, ImGearPDFBasObj value)
    {
      try
      {
        // Only the handle of value is passed, so a null value throws NullReferenceException before
        // the native call, and that exception is routed through ThrowNativeError.
        CCosArray_Put(NativeHandle, index, value.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates an integer value at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutInt(int index, bool isIndirect, int value)
    {
      try
      {
        CCosArray_PutInt(NativeHandle, index, ImGearPDF.ToUINT16(isIndirect), value);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a fixed point number at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutFixed(int index, bool isIndirect, int value)
    {
      try
      {
        // The int is handed over unchanged as a fixed-point number; callers must convert a double
        // first, for example with ImGearPDF.DoubleToFixed.
        CCosArray_PutFixed(NativeHandle, index, ImGearPDF.ToUINT16(isIndirect), value);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a boolean value at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutBool(int index, bool isIndirect, bool value)
    {
      try
      {
        // Both the indirect flag and the stored value go through the same bool-to-16-bit
        // conversion.
        CCosArray_PutBool(NativeHandle, index, ImGearPDF.ToUINT16(isIndirect), ImGearPDF.ToUINT16(value));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a name value at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="name">The name to insert.</param>
    public void PutName(int index, bool isIndirect, ImGearPDFAtom name)
    {
      try
      {
        CCosArray_PutName(NativeHandle, index, ImGearPDF.ToUINT16(isIndirect), name.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Returns the value at the given index.</summary>
    /// <param name="index">The index.</param>
    /// <returns>The value at the index.</returns>
    public ImGearPDFBasObj Get(uint index)
    {
      // Stays null only if ThrowNativeError returns instead of throwing.
      ImGearPDFBasObj retVal = null;
      try
      {
        // The wrapper type is picked by FromHandle from the native object, so the result may be
        // any ImGearPDFBasObj subclass.
        retVal = ImGearPDFBasObj.FromHandle(CCosArray_Get(NativeHandle, index));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Removes the given value from the array.</summary>
    /// <param name="value">The value.</param>
    public void Remove(ImGearPDFBasObj value)
    {
      try
      {
        // Removal is by value handle, unlike RemoveAt, which removes by position.
        CCosArray_Remove(NativeHandle, value.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Removes the value at the given index.</summary>
    /// <param name="index">The index.</param>
    public void RemoveAt(int index)
    {
      try
      {
        CCosArray_RemoveNth(NativeHandle, index);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
  }


  // ***********************************************************************
  // *                                                                     *
  // *                         ImGearPDFBasDict Class                      *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF dictionary.</summary>
  public sealed class ImGearPDFBasDict : ImGearPDFBasObj
  {
    #region 'Imports'
    /// <summary>
    /// Same native library as ImGearPDFBasArray; the dictionary imports mirror the array imports
    /// with an atom key in place of an index.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern IntPtr CCosDict_Create(IntPtr document, ushort isIndirect, uint length);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_Put(IntPtr pDict, IntPtr key, IntPtr value);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_PutInt(IntPtr pDict, IntPtr key, ushort isIndirect, int value);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_PutFixed(IntPtr pDict, IntPtr key, ushort isIndirect, int value);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_PutBool(IntPtr pDict, IntPtr key, ushort isIndirect, ushort value);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_PutName(IntPtr pDict, IntPtr key, ushort isIndirect, IntPtr name);
    /// <summary>
    /// The return is marshalled with the default bool marshalling, a 4-byte Win32 BOOL, so the
    /// native side must return a 4-byte integer, not a 1-byte bool.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern bool CCosDict_Known(IntPtr pDict, IntPtr key);
    [DllImport("igpdfnu")]
    private static extern IntPtr CCosDict_Get(IntPtr pDict, IntPtr key);
    [DllImport("igpdfnu")]
    private static extern void CCosDict_Remove(IntPtr pDict, IntPtr key);
    #endregion

    #region 'Construction'
    /// <summary>
    /// Wraps an existing handle with no native call; a zero handle is used later as a placeholder
    /// that native code fills in.
    /// </summary>
    internal ImGearPDFBasDict(IntPtr ptr)
    {
      NativeHandle = ptr;
    }

    internal ImGearPDFBasDict(global::App.Pdf.PdfDocument document, bool isIndirect, uint length)
    {
      try
      {
        NativeHandle = CCosDict_Create(document.NativeHandle, ImGearPDF.ToUINT16(isIndirect), length);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>The ImGearPDFBasDict constructor.</summary>
    /// <param name="document">The document in which the dictionary is created.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="length">The number of entries the dictionary will hold.</param>
    public ImGearPDFBasDict(ImGearPDFDocument document, bool isIndirect, uint length)
    {
      try
      {
        NativeHandle = CCosDict_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.ToUINT16(isIndirect), length);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    #endregion

    /// <summary>Inserts or replaces value in dictionary under given key.</summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public void Put(ImGearPDFAtom key, ImGearPDFBasObj value)
    {
      try
      {
        CCosDict_Put(NativeHandle, key.NativeHandle, value.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates an integer value in dictionary under given key.</summary>
    /// <param name="key">The key name.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutInt(ImGearPDFAtom key, bool isIndirect, int value)
    {
      try
      {
        CCosDict_PutInt(NativeHandle, key.NativeHandle, ImGearPDF.ToUINT16(isIndirect), value);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a fixed point number in dictionary under given key.</summary>
    /// <param name="key">The key name.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutFixed(ImGearPDFAtom key, bool isIndirect, int value)
    {
      try
      {
        // As with arrays, the value must already be in fixed-point form.
        CCosDict_PutFixed(NativeHandle, key.NativeHandle, ImGearPDF.ToUINT16(isIndirect), value);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a boolean value in dictionary under given key.</summary>
    /// <param name="key">The key name.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="value">The value.</param>
    public void PutBool(ImGearPDFAtom key, bool isIndirect, bool value)
    {
      try
      {
        CCosDict_PutBool(NativeHandle, key.NativeHandle, ImGearPDF.ToUINT16(isIndirect), ImGearPDF.ToUINT16(value));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Adds or updates a name value in dictionary under given key.</summary>
    /// <param name="key">The key name.</param>
    /// <param name="isIndirect">True to make as indirect object.</param>
    /// <param name="name">The name to insert.</param>
    public void PutName(ImGearPDFAtom key, bool isIndirect, ImGearPDFAtom name)
    {
      try
      {
        CCosDict_PutName(NativeHandle, key.NativeHandle, ImGearPDF.ToUINT16(isIndirect), name.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Returns true if key is a known key in dictionary.</summary>
    /// <param name="key">The key.</param>
    /// <returns>Boolean value indicating if the key is known.</returns>
    public bool Known(ImGearPDFAtom key)
    {
      bool retVal = false;
      try
      {
        // The result comes back as a bool from the native lookup; a false result is what makes
        // GetOrNull return a new null object.
        retVal = CCosDict_Known(NativeHandle, key.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Returns the value for the key in dictionary.</summary>
    /// <param name="key">The key.</param>
    /// <returns>The value for the key.</returns>
    public ImGearPDFBasObj Get(ImGearPDFAtom key)
    {
      ImGearPDFBasObj retVal = null;
      try
      {
        retVal = ImGearPDFBasObj.FromHandle(CCosDict_Get(NativeHandle, key.NativeHandle));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Removes the key/value pair from the dictionary.</summary>
    /// <param name="key">The key.</param>
    public void Remove(ImGearPDFAtom key)
    {
      try
      {
        CCosDict_Remove(NativeHandle, key.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>
    /// Never returns null for a missing key: it returns a freshly created ImGearPDFBasNull, which
    /// the caller then owns.
    /// </summary>
    internal ImGearPDFBasObj GetOrNull(ImGearPDFAtom key)
    {
      // Two native calls, Known and then Get, are made for a present key; the key is looked up
      // twice.
      if (Known(key))
      {
        return Get(key);
      }
      else
      {
        // A new native null object is created on every miss.
        return new ImGearPDFBasNull();
      }
    }
  }

  // ***********************************************************************
  // *                                                                     *
  // *                         ImGearPDFBasNull Class                      *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF null basic object.</summary>
  public sealed class ImGearPDFBasNull : ImGearPDFBasObj
  {
    #region 'Imports'
    [DllImport("igpdfnu")]
    private static extern IntPtr CCosNull_Create();
    #endregion

    /// <summary>
    /// Wraps an existing native null handle with no native call or check.
    /// </summary>
    internal ImGearPDFBasNull(IntPtr ptr)
    {
    NativeHandle = ptr;
    }

    /// <summary>ImGearPDFBasNull constructor</summary>
    /// <exception cref="Core.ImGearException"></exception>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public ImGearPDFBasNull()
    {
      try
      {
        // Creates a standalone native null object; unlike arrays and dictionaries it needs no
        // document.
        NativeHandle = CCosNull_Create();
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
  }
}
