using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
  // ***********************************************************************
  // *                                                                     *
  // *                       ImGearPDEObject Class                         *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A representation of a PDF PDE object.</summary>
  public abstract class ImGearPDEObject : ImGearPDFObject
  {
    #region 'Imports'
    /// <summary>
    /// Internal so that ImGearPDEElement.FromHandle can read the type of a raw handle before
    /// choosing a wrapper.
    /// </summary>
    [DllImport("igpdfnu")]
    internal static extern ImGearPDEType CPDEObject_GetType(IntPtr pdeObj);
    #endregion

    #region 'Construction'
    internal ImGearPDEObject()
    {
    }
    #endregion

    /// <summary>
    /// Each concrete element must say how its native handle is freed.
    /// </summary>
    internal abstract override void ReleaseNative();

    /// <summary>A PDE object type.  If NO_MORE_ELEMENTS is returned, to get more elements must get the PDE's page.</summary>
    /// <value>A PDE object type.</value>
    public ImGearPDEType Type
    {
      get
      {
        // UNKNOWN is returned only if ThrowNativeError does not throw.
        ImGearPDEType retVal = ImGearPDEType.UNKNOWN;
        try
        {
          retVal = CPDEObject_GetType(NativeHandle);
          CheckNativeError(false);
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }
  }

  // ***********************************************************************
  // *                                                                     *
  // *                 ImGearPDEElement Abstract Class                     *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF generic content element.</summary>
  public abstract class ImGearPDEElement : ImGearPDEObject
  {
    #region 'Imports'
    /// <summary>
    /// The struct is filled by the native call but thrown away; HasGState returns only the flag.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern bool CPDEElement_HasGState(IntPtr pdeElement, [In, Out]global::Core.NativeGraphicState oGState);
    [DllImport("igpdfnu")]
    private static extern int CPDEElement_GetUniqueId(IntPtr pdeElement);
    [DllImport("igpdfnu")]
    private static extern int CPDEElement_GetFillOpacity(IntPtr pdeElement);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetFillOpacity(IntPtr pdeElement, IntPtr document, int opacity);
    [DllImport("igpdfnu")]
    private static extern int CPDEElement_GetStrokeOpacity(IntPtr pdeElement);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetStrokeOpacity(IntPtr pdeElement, IntPtr document, int opacity);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetSoftMask(IntPtr element, IntPtr document, IntPtr mask);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_Delete(IntPtr pdfldment);
    /// <summary>
    /// The point and rect structs are passed [In] only, so native changes to them are not copied
    /// back.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern bool CPDEElement_IsAtPoint(IntPtr pdeElement, [In]ImGearPDFFixedPoint point);
    [DllImport("igpdfnu")]
    private static extern bool CPDEElement_IsAtRect(IntPtr pdeElement, [In]ImGearPDFFixedRect rect);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_GetMatrix(IntPtr pdeElement, [In, Out]ImGearPDFFixedMatrix matrix);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetMatrix(IntPtr pdeElement, [In]ImGearPDFFixedMatrix matrix);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_GetBBox(IntPtr pdeElement, [In, Out]ImGearPDFFixedRect rc);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_GetGState(IntPtr pdeElement, [In, Out]global::Core.NativeGraphicState oGState);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetGState(IntPtr pdeElement, [In]global::Core.NativeGraphicState graphicState);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEElement_GetClip(IntPtr pdeElement);
    [DllImport("igpdfnu")]
    private static extern void CPDEElement_SetClip(IntPtr pdeElement, IntPtr clip);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEElement_GetOCMD(IntPtr element);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEElement_Copy(IntPtr element, ImGearPDEElementCopyFlags options);
    #endregion

    #region 'Construction'
    internal ImGearPDEElement()
    {
    }
    #endregion

    /// <summary>Determines if the element has a Graphic State.</summary>
    /// <value>True if the element has a graphic state, false if the element is inside another element or is not yet parsed to the level that supports graphic state. </value>
    public bool HasGState
    {
      get
      {
        bool retVal = false;
        try
        {
          // A scratch struct is needed only because the native signature requires an out buffer.
          global::Core.NativeGraphicState state = new global::Core.NativeGraphicState();
          retVal = CPDEElement_HasGState(NativeHandle, state);
          CheckNativeError(false);
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }

    /// <summary>The unique ID for this element.</summary>
    /// <value>The unique ID for this element.</value>
    public int UniqueId
    {
      get
      {
        int retVal = 0;
        try
        {
          retVal = CPDEElement_GetUniqueId(NativeHandle);
          CheckNativeError(false);
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }

    internal double GetFillOpacity()
    {
      int opacity = 0;
      try
      {
        opacity = CPDEElement_GetFillOpacity(NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      // Native opacity is fixed-point and converted to double here; SetFillOpacity converts the
      // other way, so a get followed by a set round-trips through fixed-point precision.
      return ImGearPDF.FixedToDouble(opacity);
    }

    internal void SetFillOpacity(global::App.Pdf.PdfDocument document, double value)
    {
      try
      {
        // Setting opacity needs the document handle as well as the element.
        CPDEElement_SetFillOpacity(NativeHandle, document.NativeHandle, ImGearPDF.DoubleToFixed(value));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    internal double GetStrokeOpacity()
    {
      int opacity = 0;
      try
      {
        opacity = CPDEElement_GetStrokeOpacity(NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return ImGearPDF.FixedToDouble(opacity);
    }

    internal void SetStrokeOpacity(global::App.Pdf.PdfDocument document, double value)
    {
      try
      {
        CPDEElement_SetStrokeOpacity(NativeHandle, document.NativeHandle, ImGearPDF.DoubleToFixed(value));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    /// <summary>
    /// Internal setter; the mask is passed only by its native handle.
    /// </summary>
    internal void SetSoftMask2(global::App.Pdf.PdfDocument document, ImGearPDESoftMask mask)
    {
      try
      {
        CPDEElement_SetSoftMask(NativeHandle, document.NativeHandle, mask.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    /// <summary>
    /// Maps a native handle to the managed subclass matching its reported type; any type not listed
    /// yields null, so callers must handle a null result.
    /// </summary>
    internal static ImGearPDEElement FromHandle(IntPtr pdeElement)
    {
      switch (ImGearPDEElement.CPDEObject_GetType(pdeElement))
      {
        case ImGearPDEType.CLIP: return new ImGearPDEClip(pdeElement);
        case ImGearPDEType.CONTAINER: return new ImGearPDEContainer(pdeElement);
        case ImGearPDEType.FORM: return new ImGearPDEForm(pdeElement);
        case ImGearPDEType.GROUP: return new ImGearPDEGroup(pdeElement);
        case ImGearPDEType.IMAGE: return new ImGearPDEImage(pdeElement);
        case ImGearPDEType.PATH: return new ImGearPDEPath(pdeElement);
        case ImGearPDEType.PLACE: return new ImGearPDEPlace(pdeElement);
        case ImGearPDEType.POSTSCRIPT: return new ImGearPDEPostScript(pdeElement);
        case ImGearPDEType.SOFTMASK: return new ImGearPDESoftMask(pdeElement);
        case ImGearPDEType.SHADING: return new ImGearPDEShading(pdeElement);
        case ImGearPDEType.TEXT: return new ImGearPDEText(pdeElement);
        case ImGearPDEType.TEXTITEM: return new ImGearPDETextItem(pdeElement);
        case ImGearPDEType.XGROUP: return new ImGearPDEXGroup(pdeElement);
        case ImGearPDEType.XOBJECT: return new ImGearPDEXObject(pdeElement);
        // Pattern and DeviceN color elements are wrapped by classes outside this namespace, but
        // are still returned as ImGearPDEElement.
        case ImGearPDEType.PATTERN: return new global::DigitalSignatures.Pattern(pdeElement);
        case ImGearPDEType.DEVICENCOLORS: return new global::DigitalSignatures.DeviceNColorValues(pdeElement);
        case ImGearPDEType.GRAPHICFONT: return new ImGearPDEGraphicFont(pdeElement);
      }
      return null;
    }

    internal override void ReleaseNative()
    {
      // Disposing any element wrapper deletes the native element, so two wrappers over one handle
      // must not both be disposed.
      ImGearPDEElement.CPDEElement_Delete(NativeHandle);
    }

    /// <summary>Performs a hit test that checks to see if a point is contained within an element.</summary>
    /// <param name="point">The point to check.</param>
    /// <returns>True if the point is at the element.</returns>
    public bool IsAtPoint(ImGearPDFFixedPoint point)
    {
      bool retVal = false;
      try
      {
        retVal = CPDEElement_IsAtPoint(NativeHandle, point);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Performs hit test with a rectangle, checking if a rectangle is at least partially contained within an element.</summary>
    /// <param name="rect">The rectangle to check.</param>
    /// <returns>True if the rect is at the element.</returns>
    public bool IsAtRect(ImGearPDFFixedRect rect)
    {
      bool retVal = false;
      try
      {
        retVal = CPDEElement_IsAtRect(NativeHandle, rect);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Gets the transformation matrix for an element.</summary>
    /// <returns>The transformation matrix for an element.</returns>
    public ImGearPDFFixedMatrix GetMatrix()
    {
      // The matrix is filled in place through the In/Out marshalling of this instance.
      ImGearPDFFixedMatrix retVal = new ImGearPDFFixedMatrix();
      try
      {
        CPDEElement_GetMatrix(NativeHandle, retVal);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Sets the transformation matrix for the element.</summary>
    /// <param name="matrix">The tranformation matrix.</param>
    public void SetMatrix(ImGearPDFFixedMatrix matrix)
    {
      try
      {
        CPDEElement_SetMatrix(NativeHandle, matrix);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Gets the element's bounding box in user space.</summary>
    /// <returns>The element's bounding box in user space.</returns>
    public ImGearPDFFixedRect GetBBox()
    {
      ImGearPDFFixedRect retVal = new ImGearPDFFixedRect();
      try
      {
        CPDEElement_GetBBox(NativeHandle, retVal);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Gets the graphic state associated with the element.</summary>
    /// <returns>The graphic state associated with the element.</returns>
    public ImGearPDEGraphicState GetGState()
    {
      ImGearPDEGraphicState retVal = null;
      try
      {
        // Returns a snapshot: changes to the returned ImGearPDEGraphicState take effect only when
        // passed back through SetGState.
        global::Core.NativeGraphicState graphicStateStruct = new global::Core.NativeGraphicState();
        CPDEElement_GetGState(NativeHandle, graphicStateStruct);
        CheckNativeError(false);
        retVal = new ImGearPDEGraphicState(graphicStateStruct);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }

      return retVal;
    }

    /// <summary> Sets a graphic state associated with the element.</summary>
    /// <param name="graphicState">The graphic state.</param>
    public void SetGState(ImGearPDEGraphicState graphicState)
    {
      try
      {
        CPDEElement_SetGState(NativeHandle, graphicState.GetID());
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Gets the element's clip object, if any.</summary>
    /// <returns>The element's clip object, if any.</returns>
    public ImGearPDEClip GetClip()
    {
      ImGearPDEClip retVal = null;
      try
      {
        // A wrapper is always built, even when native code returns a zero handle, so the result is
        // never null on success.
        retVal = new ImGearPDEClip(CPDEElement_GetClip(NativeHandle));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Sets an element's clip object. The clipping object is cloned, and the client should destroy the original clipping object.</summary>
    /// <param name="clip">The clip.</param>
    public void SetClip(ImGearPDEClip clip)
    {
      try
      {
        // A null clip throws NullReferenceException, which is routed through ThrowNativeError.
        CPDEElement_SetClip(NativeHandle, clip.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Gets the Optional Content Membership Dictionary (OCMD) for this element.</summary>
    /// <returns>The Optional Content Membership Dictionary (OCMD) for this element.</returns>
    public ImGearPDFDictionary GetDictionary()
    {
      // Same result as GetOCMDictionary.
      return this.GetOCMDictionary();
    }

    /// <summary>Gets the Optional Content Membership Dictionary (OCMD) for this element.</summary>
    /// <returns>The Optional Content Membership Dictionary (OCMD) for this element.</returns>
    public ImGearPDFDictionary GetOCMDictionary()
    {
      ImGearPDFDictionary retVal = null;
      try
      {
        IntPtr dictionary = CPDEElement_GetOCMD(NativeHandle);
        CheckNativeError(false);
        // A zero handle means the element has no membership dictionary, and null is returned.
        if (dictionary != System.IntPtr.Zero)
          retVal = new ImGearPDFDictionary(dictionary);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Copies the element.</summary>
    /// <param name="options">The options.</param>
    /// <returns>A copied element.</returns>
    public ImGearPDEElement Clone(ImGearPDEElementCopyFlags options)
    {
      ImGearPDEElement retVal = null;

      try
      {
        // What FromHandle returns depends on the copy's reported type, so the result can be null
        // for an unlisted type.
        IntPtr creation = CPDEElement_Copy(NativeHandle, options);
        CheckNativeError(false);
        retVal = FromHandle(creation);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }
  }

  // ***********************************************************************
  // *                                                                     *
  // *                          ImGearPDEClip Class                        *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF clip path clipping element.</summary>
  public sealed class ImGearPDEClip : ImGearPDEElement
  {
    #region 'Delegates'
    // This is the delegate passed to the native enumeration.
    private delegate ushort FlattenCallback(IntPtr clip, IntPtr userData);

    // This is the delegate for users of the framework.
    /// <summary>Implement a function of this type and call Enumerate to re-parse a clip element.</summary>
    /// <param name="clip">The clip element being worked on.</param>
    /// <param name="userData">The userData passed to the Enumerate function.</param>
    /// <returns>True to continue enumeration, false to stop enumeration.</returns>
    public delegate bool ImGearPDEClipEnumerate(ImGearPDEClip clip, Object userData);
    #endregion

    #region 'Imports'
    [DllImport("igpdfnu")]
    private static extern int CPDEClip_GetElementCount(IntPtr pdeClip);
    [DllImport("igpdfnu")]
    private static extern int CPDEClip_GetElementCountNoThrow(IntPtr pdeClip);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEClip_Create();
    [DllImport("igpdfnu")]
    private static extern void CPDEClip_FlattenedEnumElems(IntPtr pdeClip, [MarshalAs(UnmanagedType.FunctionPtr)]FlattenCallback pEnumFunc, IntPtr pEnumFuncUserData);
    [DllImport("igpdfnu")]
    private static extern void CPDEClip_AddElem(IntPtr pdeClip, int precedingIdx, IntPtr pdeElement);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEClip_GetElement(IntPtr pdeClip, int index);
    [DllImport("igpdfnu")]
    private static extern void CPDEClip_RemoveElements(IntPtr pdeClip, int index, int nCount);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEClip_Copy(IntPtr pdeClip);
    #endregion

    #region 'Variables'
    /// <summary>
    /// Held in a static field so the delegate handed to native code is not garbage collected while
    /// native code can still call it.
    /// </summary>
    static FlattenCallback m_otherCallback = new FlattenCallback(PDECallbackStub);
    /// <summary>
    /// Static state shared by all calls: Enumerate is not re-entrant and not thread-safe, since a
    /// concurrent call overwrites these fields.
    /// </summary>
    static ImGearPDEClipEnumerate m_ifPDEEnumerationCallback = null;
    static Object m_ObjectForCallback = null;
    #endregion

    #region 'Construction'
    internal ImGearPDEClip(IntPtr ptr)
    {
      NativeHandle = ptr;
    }

    /// <summary>The ImGearPDEClip constructor.</summary>
    public ImGearPDEClip()
    {
      try
      {
        NativeHandle = CPDEClip_Create();
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    #endregion

    /// <summary>Gets the number of elements in the clip.</summary>
    /// <value>The number of elements in the clip.</value>
    public int ElementCount
    {
      get
      {
        int retVal = 0;
        try
        {
          retVal = CPDEClip_GetElementCount(NativeHandle);
          CheckNativeError(false);
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }
    /// <summary>
    /// Returns the clip's element count via the no-throw native call.
    /// </summary>
    internal int GetElementCount()
    {
      int retVal = 0;
      try
      {
        retVal = CPDEClip_GetElementCountNoThrow(NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Enumerates all the objects that belong to this clip.</summary>
    /// <param name="clipEnumerationCallback">A method that will be called for each element within the clipping path.</param>
    /// <param name="userData">User data to be passed intact back to the caller. Indicates whether to continue looking for elements.</param>
    public void Enumerate(ImGearPDEClipEnumerate clipEnumerationCallback, Object userData)
    {
      try
      {
        m_ifPDEEnumerationCallback = clipEnumerationCallback;
        m_ObjectForCallback = userData;
        // Native code is given this clip's handle and zero user data; userData travels through the
        // static field instead of through native code.
        CPDEClip_FlattenedEnumElems(NativeHandle, m_otherCallback, IntPtr.Zero);
        // These resets are skipped if the call throws, and the exception is swallowed, so a stale
        // callback can remain set.
        m_ifPDEEnumerationCallback = null;
        m_ObjectForCallback = null;
      }
      catch (Exception)
      {
      }
    }

    #region 'Callbacks'
    private static ushort PDECallbackStub(IntPtr clip, IntPtr userData)
    {
      // A temporary wrapper is made per callback and disposed right after, so callers must not
      // keep the clip passed to their callback.
      ImGearPDEClip clipObj = new ImGearPDEClip(clip);
      Boolean returnVal = m_ifPDEEnumerationCallback(clipObj, m_ObjectForCallback);
      // Disposing runs the element's ReleaseNative on the handle native code passed in.
      clipObj.Dispose();
      return ImGearPDF.ToUINT16(returnVal); // convert to BOOL
    }
    #endregion

    /// <summary>Adds an element to the clip path object.</summary>
    /// <remarks>Clip path objects must be uniform, i.e. all elements added must be in device space or all must be in PDF space.</remarks>
    /// <param name="precedingIndex">The index after which this element is inserted.</param>
    /// <param name="element">The element to add.</param>
    public void AddElement(int precedingIndex, ImGearPDEElement element)
    {
      try
      {
        // The element is inserted after precedingIndex; all elements must share one coordinate
        // space, as the remarks say.
        CPDEClip_AddElem(NativeHandle, precedingIndex, element.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Gets an element from the clip path object.</summary>
    /// <remarks>Elements are maintained internally in an array.</remarks>
    /// <param name="index">The zero-based index of the element.</param>
    /// <returns>The element at the specified index.</returns>
    public ImGearPDEElement GetElement(int index)
    {
      ImGearPDEElement retVal = null;
      try
      {
        IntPtr tmp = CPDEClip_GetElement(NativeHandle, index);
        CheckNativeError(false);
        // The result is null when the element's type is not mapped in FromHandle.
        retVal = ImGearPDEElement.FromHandle(tmp);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Removes a number of elements from the clip path object.</summary>
    /// <remarks>Elements are maintained internally in an array. Removing elements will collapse this array.</remarks>
    /// <param name="index">The zero-based index from which to remove clip elements.</param>
    /// <param name="count">The number of elements to remove.</param>
    public void RemoveElements(int index, int count)
    {
      try
      {
        CPDEClip_RemoveElements(NativeHandle, index, count);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Returns a deep copy of the clipping object.</summary>
    /// <returns>A deep copy of the clipping object.</returns>
    public new ImGearPDEClip Clone()
    {
      ImGearPDEClip retVal = null;
      try
      {
        IntPtr tmp = CPDEClip_Copy(NativeHandle);
        CheckNativeError(false);
        // The copy is a new native object that the caller must dispose separately from this clip.
        retVal = new ImGearPDEClip(tmp);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }
  }

  // ***********************************************************************
  // *                                                                     *
  // *                 ImGearPDEContainer Class                            *
  // *                                                                     *
  // ***********************************************************************
  /// <summary>A PDF container element.</summary>
  public sealed class ImGearPDEContainer : ImGearPDEElement
  {
    #region 'Imports'
    /// <summary>
    /// bool parameters use default 4-byte marshalling, while CPDEContainer_Create takes its inline
    /// flag as a 16-bit value.
    /// </summary>
    [DllImport("igpdfnu")]
    private static extern bool CPDEContainer_GetDict(IntPtr pdeContainer, ref IntPtr dict, ref bool isInline);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEContainer_Create(IntPtr tag, IntPtr dict, ushort isInline);
    [DllImport("igpdfnu")]
    private static extern void CPDEContainer_SetDict(IntPtr pdeContainer, IntPtr dict, bool isInline);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEContainer_GetContent(IntPtr pdeContainer);
    [DllImport("igpdfnu")]
    private static extern void CPDEContainer_SetContent(IntPtr pdeContainer, IntPtr content);
    [DllImport("igpdfnu")]
    private static extern IntPtr CPDEContainer_GetMCTag(IntPtr pdeContainer);
    [DllImport("igpdfnu")]
    private static extern void CPDEContainer_SetMCTag(IntPtr pdeContainer, IntPtr tag);
    #endregion

    /// <summary>Gets a value indicating whether the dictionary is inline.</summary>
    /// <value>Returns true of the dictionary is inline and false if the dictionary is indirect, or if dictionary is NULL.</value>
    public bool IsDictionaryInline
    {
      get
      {
        bool retVal = false;
        try
        {
          // A zero-handle dictionary is created only to receive the native out handle, then
          // disposed; only the inline flag is kept.
          ImGearPDFBasDict dict = new ImGearPDFBasDict(System.IntPtr.Zero);
          CPDEContainer_GetDict(NativeHandle, ref dict.NativeHandle, ref retVal);
          CheckNativeError(false);
          // Disposing here releases the fetched dictionary handle, so the dictionary from this
          // call is not kept.
          dict.Dispose();
        }
        catch (Exception e)
        {
          ThrowNativeError(e);
        }
        return retVal;
      }
    }

    #region 'Construction'
    internal ImGearPDEContainer(IntPtr ptr)
    {
      NativeHandle = ptr;
    }

    /// <summary>The ImGearPDEContainer constructor.</summary>
    /// <param name="tag">The marked content tag that identifies the type of container.</param>
    /// <param name="dictionary">The property list for the container.</param>
    /// <param name="isInline">Whether the dictionary is inline or not.</param>
    public ImGearPDEContainer(ImGearPDFAtom tag, ImGearPDFBasObj dictionary, bool isInline)
    {
      try
      {
        NativeHandle = CPDEContainer_Create(tag.NativeHandle, dictionary.NativeHandle, ImGearPDF.ToUINT16(isInline));
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>The ImGearPDEContainer constructor.</summary>
    /// <param name="tag">The marked content tag that identifies the type of container.</param>
    /// <param name="dictionary">The property list for the container.</param>
    /// <param name="isInline">Whether the dictionary is inline or not.</param>
    public ImGearPDEContainer(ImGearPDFAtom tag, ImGearPDFDictionary dictionary, bool isInline)
    {
      try
      {
        // The temporary basic object is disposed once the container is created, so the native
        // container must not depend on the wrapper staying alive.
        using (ImGearPDFBasObj basObj = dictionary.GetBasObj())
        {
          NativeHandle = CPDEContainer_Create(tag.NativeHandle, basObj.NativeHandle, ImGearPDF.ToUINT16(isInline));
          CheckNativeError(false);
        }
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
    #endregion

    /// <summary>The container's property list.</summary>
    /// <value>The container's property list.</value>
    public ImGearPDFBasDict GetDictionary()
    {
      // A zero-handle wrapper is filled by reference through its NativeHandle field; if the
      // container has no dictionary it may stay zero and is not null-checked.
      ImGearPDFBasDict retVal = new ImGearPDFBasDict(System.IntPtr.Zero);
      try
      {
        bool isInline = false;
        CPDEContainer_GetDict(NativeHandle, ref retVal.NativeHandle, ref isInline);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Sets the container's property list.</summary>
    /// <param name="dictionary">The container's property list.</param>
    /// <param name="isInline">True if the property list is inline.</param>
    public void SetDictionary(ImGearPDFBasDict dictionary, bool isInline)
    {
      try
      {
        CPDEContainer_SetDict(NativeHandle, dictionary.NativeHandle, isInline);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Gets the container's content.</summary>
    /// <returns>The container's content.</returns>
    public ImGearPDEContent GetContent()
    {
      ImGearPDEContent retVal = null;
      try
      {
        retVal = new ImGearPDEContent(CPDEContainer_GetContent(NativeHandle));
        CheckNativeError(false);
        // Marks the returned content as owning its elements, which governs how they are released
        // when it is disposed.
        retVal.ownsElements = true;
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Sets the container's content.</summary>
    /// <param name="content">The container's content.</param>
    public void SetContent(ImGearPDEContent content)
    {
      try
      {
        CPDEContainer_SetContent(NativeHandle, content.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }

    /// <summary>Returns the marked content tag that identifies the type of container.</summary>
    /// <returns>The marked content tag that identifies the type of container.</returns>
    public ImGearPDFAtom GetMCTag()
    {
      ImGearPDFAtom retVal = null;
      try
      {
        IntPtr tmpPtr = CPDEContainer_GetMCTag(NativeHandle);
        CheckNativeError(false);
        // A wrapper is built even for a zero tag handle.
        retVal = new ImGearPDFAtom(tmpPtr); 
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
      return retVal;
    }

    /// <summary>Sets the marked content tag that identifies the type of container.</summary>
    /// <param name="tag">The marked content tag that identifies the type of container.</param>
    public void SetMCTag(ImGearPDFAtom tag)
    {
      try
      {
        // A null tag is replaced by a default-constructed atom, so native code never receives a
        // null wrapper's handle.
        if (tag == null)
        {
          tag = new ImGearPDFAtom();
        }
        CPDEContainer_SetMCTag(NativeHandle, tag.NativeHandle);
        CheckNativeError(false);
      }
      catch (Exception e)
      {
        ThrowNativeError(e);
      }
    }
  }
}
