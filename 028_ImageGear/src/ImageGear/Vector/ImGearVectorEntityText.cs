using System;

namespace ImageGear.Vector
{
    /// <summary>
    /// Represents the ImGearVectorTextObject class.
    /// </summary>
    public class ImGearVectorTextObject : ImGearVectorObject
    {

        internal ImGearVectorTextObject(IntPtr pObj)
        {
            m_pObj = pObj;
        }

        /// <summary>
        /// Gets or sets a string value with text.
        /// </summary>
      public String Text 
      { 
         get 
         {
             // The native call writes UTF-8 bytes into a fixed 1024-byte buffer and receives that
             // capacity as its length limit, so the text read back is bounded by 1024 bytes of
             // UTF-8 rather than 1024 characters.
             byte[] tempString = new byte[1024];
             int r = ImGearVectorMethod.ImGearVectorTextObjectGetText(m_pObj, tempString, tempString.Length);
             // Decodes the UTF-8 bytes the native side wrote into the buffer.
             return UtilString.UTF8ToString(tempString);
         }
         set 
         {
             // The string is handed over as UTF-8 bytes, so characters outside ASCII take more
             // than one byte each.
             int r = ImGearVectorMethod.ImGearVectorTextObjectSetText(m_pObj, UtilString.FromStringToUTF8(value));
         }
      }

        /// <summary>
        /// Gets or sets an ImGearVectorFont instance for the text object holding a characters font.
        /// </summary>
      public ImGearVectorFont Font 
      { 
         get 
         {
             IntPtr pFont = IntPtr.Zero;
             ImGearVectorMethod.ImGearVectorTextObjectGetFont(m_pObj, ref pFont);
             // A zero pointer from the engine means no font is set and maps to null. Otherwise a
             // new wrapper is built around the same native font on every read.
             if (pFont == IntPtr.Zero) { return null; } else { return new ImGearVectorFont(pFont); }
         }
         set 
         {
             // The native font pointer is passed through directly, so the font is referenced
             // rather than copied on the managed side.
             int r = ImGearVectorMethod.ImGearVectorTextObjectSetFont(m_pObj, value.m_pObj);
         }
      }

        /// <summary>
        /// Gets or sets a float value for the size of a casation box symbol (in points); this value is stored in the UTL file header of the text annotation as the s_width field.
        /// </summary>
      public float FontWidth 
      { 
         get 
         {
            float o = 0;
            ImGearVectorMethod.ImGearVectorTextObjectGetFontWidth(m_pObj, ref o);
            return o;
         }
         set 
         { 
            ImGearVectorMethod.ImGearVectorTextObjectSetFontWidth(m_pObj,(float)value);
         }
      }

        /// <summary>
        /// Gets or sets a float value for the height of a casation box symbol (in points); this value is stored in the UTL file header of the text annotation as the s_height field.
        /// </summary>
      public float FontHeight 
      { 
         get 
         {
            float o = 0;
            ImGearVectorMethod.ImGearVectorTextObjectGetFontHeight(m_pObj,ref o);
            return o;
         }
         set 
         { 
            ImGearVectorMethod.ImGearVectorTextObjectSetFontHeight (m_pObj,(float)value);
         }
      }
        /// <summary>
        /// Gets or sets the rotation angle of the text object.
        /// </summary>
      public float CharBase 
      { 
         get 
         {
            float o = 0;
            int r = ImGearVectorMethod.ImGearVectorTextObjectGetCharBase(m_pObj,ref o);
            return o;
         }
         set 
         { 
            int r = ImGearVectorMethod.ImGearVectorTextObjectSetCharBase(m_pObj,(float)value);
         }
      }

        /// <summary>
        /// Gets or sets the slope of the text object. 
      ///</summary> 
      public float CharUp 
      { 
          get 
         {
            float o = 0;
            ImGearVectorMethod.ImGearVectorTextObjectGetCharUp(m_pObj,ref o);
            return o;
         }
         set 
         { 
            ImGearVectorMethod.ImGearVectorTextObjectSetCharUp(m_pObj,(float)value);
         }
      }

        /// <summary>
        /// Gets or sets the distance between two symbols of the text object.
        /// </summary>
      public float CharSpacing 
      { 
          get 
         {
            float o = 0;
            int r = ImGearVectorMethod.ImGearVectorTextObjectGetCharSpacing(m_pObj,ref o);
            return o;
         }
         set 
         { 
            ImGearVectorMethod.ImGearVectorTextObjectSetCharSpacing(m_pObj,(float)value);
         }
      }

        /// <summary>
        /// Gets the color of the text object.
        /// </summary>
        public ImGearVectorColorEx GetTextColor()
        {
            ImGearVectorColorEx col = new ImGearVectorColorEx();
            int r = ImGearVectorMethod.ImGearVectorTextObjectGetColor(m_pObj, ref col);
            return col;
        }

        /// <summary>
        /// Sets the color of the text object.
        /// </summary>
        public void SetTextColor(ImGearVectorColorEx value)
        {
            ImGearVectorMethod.ImGearVectorTextObjectSetColor(m_pObj, value);
        }

        /// <summary>
        /// Copies settings from specified text object.
        /// </summary>
        /// <param name="textObject"></param>
        public void CopySettingsFrom(ImGearVectorTextObject textObject)
        {
            int r = ImGearVectorMethod.ImGearVectorTextObjectCopyFrom(m_pObj, textObject.m_pObj);
        }


        /// <summary>
        /// Gets the width of the pTextObj text with the same attributes with this text object.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public float GetTextWidth(String text)
        {
            float textWidth = 0;

            if (text == null)
            {
                // Uses the same native measurement as the other branch; only the source of the
                // string differs.
                int r = ImGearVectorMethod.ImGearVectorTextObjectGetTextWidth(m_pObj, UtilString.FromStringToUTF8(Text), ref textWidth);
            }
            else
            {
                // Measures the given string with this object's attributes without changing the
                // stored text.
                int r = ImGearVectorMethod.ImGearVectorTextObjectGetTextWidth(m_pObj, UtilString.FromStringToUTF8(text), ref textWidth);
            }
            return textWidth;
        }


        /// <summary>
        /// Gets or sets integer flags of the ImGearVectorTextObject.
        /// </summary>
        public int Flags
        {
            get
            {
                int alignment = 0;
                ImGearVectorMethod.ImGearVectorTextObjectGetFlags(m_pObj, ref alignment);
                return alignment;
            }
            set
            {
                ImGearVectorMethod.ImGearVectorTextObjectSetFlags(m_pObj, value);
            }
        }
    }



    /// <summary>
    /// ImGearVectorEntityText class represents a text entity.
    /// This class contains information about text settings.
    /// </summary>
    public class ImGearVectorEntityText : ImGearVectorEntity
    {

        internal ImGearVectorEntityText(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Returns the count of the text objects in this entity.
        /// </summary>
        public int TextObjectCount
        {
            get
            {
                int count = 0;
                ImGearVectorMethod.ImGearVectorEntityTextGetTextObjCount(m_pObj, ref count);
                return count;
            }
            
        }

        /// <summary>
        /// Gets an ImGearVectorTextObject object with the specified index.
        /// </summary>
        /// <param name="index">Specifies index of text object.</param>
        public ImGearVectorTextObject GetTextObject(int index)
        {
            IntPtr obj = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityTextGetTextObj(m_pObj, index, ref obj);
            // A zero pointer, such as for an index the engine does not have, is returned as null
            // instead of a wrapper.
            if (obj == IntPtr.Zero) { return null; } else { return new ImGearVectorTextObject(obj); }
        }

        /// <summary>
        /// Creates a new ImGearVectorTextObject object with the specified index.
        /// </summary>
        /// <param name="index">Specifies index of text object.</param>
        public ImGearVectorTextObject CreateTextObject(int index)
        {
            IntPtr obj = IntPtr.Zero;
            ImGearVectorMethod.ImGearVectorEntityTextCreateTextObj(m_pObj, index, ref obj);
            // Returns null when the engine hands back no object for the given index.
            if (obj == IntPtr.Zero) { return null; } else { return new ImGearVectorTextObject(obj); }
        }

        /// <summary>
        /// Deletes ImGearVectorTextObject instance with the specified index.
        /// </summary>
        /// <param name="index">Specifies index of text object.</param>
        public void DeleteTextObject(int index)
        {
            ImGearVectorMethod.ImGearVectorEntityTextDeleteTextObject(m_pObj, index);
        }

        /// <summary>
        /// Gets or sets the text alignment type.
        /// </summary>
        public int Alignment
        {
            get
            {
                int alignment = 0;
                ImGearVectorMethod.ImGearVectorEntityTextGetAlignment(m_pObj, ref alignment);
                return alignment;
            }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityTextSetAlignment(m_pObj, value);
            }
        }

        /// <summary>
        /// Gets the align point of this entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint2D GetAlignPoint()
        {
            ImGearVectorPoint2D point = new ImGearVectorPoint2D();
            int r = ImGearVectorMethod.ImGearVectorEntityTextGetAlignPoint(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets the align point of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetAlignPoint(ImGearVectorPoint2D value)
        {
            // The struct is passed by reference for marshalling; the caller's copy is not changed.
            ImGearVectorMethod.ImGearVectorEntityTextSetAlignPoint(m_pObj, ref value);
        }

        /// <summary>
        /// Gets the restrict point of the entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint2D GetRestrictPoint()
        {
            ImGearVectorPoint2D point = new ImGearVectorPoint2D();
            ImGearVectorMethod.ImGearVectorEntityTextGetRestrictPoint(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets the restrict point of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetRestrictPoint(ImGearVectorPoint2D value)
        {
            ImGearVectorMethod.ImGearVectorEntityTextSetRestrictPoint(m_pObj, ref value);
        }

        /// <summary>
        /// Gets or sets the text base line.
        /// </summary>
        public float BaseLine
        {
            get
            {
                float baseline = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityTextGetBaseline(m_pObj, ref baseline);
                return baseline;
            }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityTextSetBaseline(m_pObj, (float)value);
            }
        }

        /// <summary>
        /// Copies settings from the specified text entity.
        /// </summary>
        /// <param name="textEntity"></param>
        public void CopySettingsFrom(ImGearVectorEntityText textEntity)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityTextCopyFrom(m_pObj, textEntity.m_pObj);
        }

    }

    /// <summary>
    /// The ImGearVectorEntityEasysurface class represents an mn array over a spatial matrix.
    /// </summary>
    public class ImGearVectorEntityEasysurface : ImGearVectorEntity
    {
        internal ImGearVectorEntityEasysurface(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Initializes this entity with the specified dimensions.
        /// </summary>
        /// <param name="dimensionM"></param>
        /// <param name="dimensionN"></param>
        public void Init(int dimensionM, int dimensionN)
        {
            // Allocates the M by N point matrix; GetPoint and SetPoint indices must lie within
            // these dimensions.
            int r = ImGearVectorMethod.ImGearVectorEntityEasysurfaceInit(m_pObj, dimensionM, dimensionN);
        }

        /// <summary>
        /// Gets an integer value of M dimension for the entity.
        /// </summary>
        public int MDimension
        {
            get
            {
                int dimension = 0;
                ImGearVectorMethod.ImGearVectorEntityEasysurfaceGetMDimension(m_pObj, ref dimension);
                return dimension;
            }
            
        }

        /// <summary>
        /// Gets an integer value of N dimension for the entity.
        /// /// </summary>
        public int NDimension
        {
            get
            {
                int dimension = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityEasysurfaceGetNDimension(m_pObj, ref dimension);
                return dimension;
            }
        }

        /// <summary>
        /// Gets the point corresponding to [indexM ; indexN] element of point matrix.
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <returns></returns>
        public ImGearVectorPoint3D GetPoint(int indexM, int indexN)
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityEasysurfaceMGetPoint(m_pObj, indexM, indexN, ref point);
            return point;
        }

        /// <summary>
        /// Sets the point corresponding to [indexM ; indexN] element of point matrix.
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <param name="point"></param>
        public void SetPoint(int indexM, int indexN, ImGearVectorPoint3D point)
        {
            ImGearVectorMethod.ImGearVectorEntityEasysurfaceSetPoint(m_pObj, indexM, indexN, ref point);
        }

        /// <summary>
        /// Gets or sets user defined flags value of surface entity.
        /// </summary>
        public int Flags 
        { 
          get
            {
          int flags = 0;
          ImGearVectorMethod.ImGearVectorEntityEasysurfaceGetFlags(m_pObj, ref flags);
                return flags;
                }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityEasysurfaceSetFlags(m_pObj,value);
            }
        }

    }

    /// <summary>
    /// Represents bezier curve. 
    /// This entity is set of 3-dimensional points describing bezier curve.
    /// </summary>
    public class ImGearVectorEntityBeziercurve : ImGearVectorEntity
    {

        internal ImGearVectorEntityBeziercurve(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Gets the points count of this entity.
        /// </summary>
        public int PointCount
        {
            get
            {
                int count = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveGetPointsCount(m_pObj, ref count);
                return count;
            }
        }

        /// <summary>
        /// Append the new one point to the end of the points array.
        /// </summary>
        /// <param name="point"></param>
        public void AddPoint(ImGearVectorPoint3D point)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveAddPoint(m_pObj, ref point);
        }

        public ImGearVectorPoint3D GetPoint(int index)
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveGetPoint(m_pObj, index, ref point);
            return point;
        }

        /// <summary>
        /// Sets the point position corresponding to the index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public void SetPoint(int index, ImGearVectorPoint3D point)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveSetPoint(m_pObj,index, ref point);
        }

        /// <summary>
        /// Gets or sets a value defining the change of paramter. 
        /// Changing this parameter change the smoothing of the bezier spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public float Step 
        { 
            get
            {
                int step = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveGetStep(m_pObj, ref step);
                // The native side stores the step as a whole number of subdivisions, so the getter
                // returns its reciprocal; a stored count of 10 reads back as 0.1, and a stored
                // count of 0 gives positive infinity under float division.
                return 1.0f / step;
            }
            set
            {
                // Converts the step to the nearest whole count of subdivisions. For example, 0.1
                // gives 1/0.1 + 0.5 = 10.5, which truncates to 10. A value of 0.3 gives 3.83,
                // which becomes 3, so the property then reads back as 0.333 rather than 0.3.
                int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveSetStep(m_pObj, (int)(1.0 / value + 0.5));
            }
        }

        /// <summary>
        /// Gets or sets the degree of bezier function.
        /// </summary>
        public int Degree 
        { 
            get
            {
                int degree = 0;
                ImGearVectorMethod.ImGearVectorEntityBeziercurveGetDegree(m_pObj, ref degree);
                return degree;
                }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveSetDegree(m_pObj,value);
                }
        }
        /// <summary>
        /// Gets or sets integer flags of entity, like as flags for viewport.
        /// </summary>
        public int Flags 
        { 
            get
            {
                int flags = 0;
                ImGearVectorMethod.ImGearVectorEntityBeziercurveGetFlags(m_pObj,ref flags);
                return flags;
                }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityBeziercurveSetFlags(m_pObj,value);
                }
        }
    }

    /// <summary>
    /// Represents the ImGearVectorEntityNURBScurve class representing a NURBScurve.
    /// This entity is NURBS (Non-uniform rational B-splines) curve, defined by its order, a set of weighted control points, and a knot vector.
    /// </summary>
    public class ImGearVectorEntityNURBScurve : ImGearVectorEntity
    {

        internal ImGearVectorEntityNURBScurve(IntPtr pEntity)
            :
            base(pEntity)
        {
        }


        /// <summary>
        /// Gets the ImGearVectorVertexCont instance holding of N-dimensional array with vertices.
        /// </summary>
        public ImGearVectorVertexCont GetVertexCont()
        {
            IntPtr pCont = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityNURBScurveGetControlPoints(m_pObj,ref pCont);
            // The control points are exposed as a container that wraps the engine's own storage,
            // and null is returned when the engine reports none.
            if (pCont == IntPtr.Zero) { return null; } else { return new ImGearVectorVertexCont(pCont); }
        }

        /// <summary>
        /// Gets the set of knots as an ImGearVectorFloatCont instance.
        /// </summary>
        public ImGearVectorFloatCont GetKnots()
        {
            IntPtr pCont = IntPtr.Zero;
            ImGearVectorMethod.ImGearVectorEntityNURBScurveGetKnots(m_pObj, ref pCont);
            // The knots come back as a float container, or null when the engine reports none.
            if (pCont == IntPtr.Zero) { return null; } else { return new ImGearVectorFloatCont(pCont); }
        }

        /// <summary>
        /// Gets or sets a value defining the change of parameter. 
        /// Smaller values mean smoother spline.
        /// </summary>
        public float Step 
        { 
            get
            {
                int step = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBScurveGetStep(m_pObj,ref step);
                // Same reciprocal mapping as the Bezier curve; a stored count of 8 reads back as
                // 0.125.
                return 1.0f /step;
                }
            set
            {
                // Rounds 1/value to the nearest whole count; 0.25 is stored as 4.
                ImGearVectorMethod.ImGearVectorEntityNURBScurveSetStep(m_pObj,(int)((1.0f / value) + 0.5));
                }
        }

        /// <summary>
        /// Gets or sets the degree of spline function. If NURBS spline interpolates order equals 4 then its degree is equal to 3.
        /// </summary>
        public int Degree 
        { 
            get
            {
                int degree = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBScurveGetOrder(m_pObj,ref degree);
                // The engine keeps the spline order, and degree is order minus one; an order of 4
                // is reported as degree 3.
                return degree - 1;
                }
            set
            {
            // Stored as order, which is degree plus one; setting degree 3 writes order 4, so a
            // read after a write returns the same value.
            ImGearVectorMethod.ImGearVectorEntityNURBScurveSetOrder(m_pObj,value+1);
                }
        }
        /// <summary>
        /// Gets or sets integer flags of entity, like as viewport flags.
        /// </summary>
        public int Flags 
        { 
            get
            {
                int flags = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityNURBScurveGetFlags(m_pObj,ref flags);
                return flags;
                }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityNURBScurveSetFlags(m_pObj,value);
                }
        }
    }

    /// <summary>
    /// Represents the ImGearVectorEntitySplinesurface class.
    /// </summary>
    public abstract class ImGearVectorEntitySplinesurface : ImGearVectorEntity
    {

        /// <summary>
        /// Creates this entity including vertex array with specified dimensions.
        /// </summary>
        public abstract void Init(int dimensionM, int dimensionN, int degreeM, int degreeN);

        /// <summary>
        /// Gets the integer value of M dimension for the entity.
        /// </summary>
        public abstract int MDimension
        {
            get;
            
        }

        /// <summary>
        /// Gets integer value of N dimension for the entity.
        /// </summary>
        public abstract int NDimension
        {
            get;
        }

        /// <summary>
        /// Gets integer value of spline function degree in M dimension.
        /// </summary>
        public abstract int MDegree
        {
            get;
        }

        /// <summary>
        /// Gets integer value of spline function degree in N dimension.
        /// </summary>
        public abstract int NDegree
        {
            get;
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by M dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public abstract float MStep
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by N dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public abstract float NStep
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets user defined integer flags of this entity.
        /// </summary>
        public abstract int Flags
        {
            get;
            set;
        }

        internal ImGearVectorEntitySplinesurface(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

    }

    /// <summary>
    /// The ImGearVectorEntityBeziersurface class represents the Bezier surface entity. 
    /// </summary>
    public class ImGearVectorEntityBeziersurface : ImGearVectorEntitySplinesurface
    {

        internal ImGearVectorEntityBeziersurface(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Creates this entity including vertex array with specified dimensions.
        /// </summary>
        public override void Init(int dimensionM, int dimensionN, int degreeM, int degreeN)
        {
            // Allocates the point matrix together with its degrees, which the engine takes
            // directly here, unlike the NURBS surface, which receives orders.
            int r = ImGearVectorMethod.ImGearVectorEntityBeziersurfaceInit(m_pObj, dimensionM, dimensionN, degreeM, degreeN);
        }

        /// <summary>
        /// Gets the integer value of M dimension for the entity.
        /// </summary>
        public override int MDimension
        {
            get
            {
                int dimension = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetMDimension(m_pObj, ref dimension);
                return dimension;
            }
        }

        /// <summary>
        /// Gets integer value of N dimension for the entity.
        /// </summary>
        public override int NDimension
        {
            get
            {
                int dimension = 0;
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetNDimension(m_pObj, ref dimension);
                return dimension;
            }
        }


        /// <summary>
        /// Gets the point corresponding to [indexM ; indexN] element of point matrix.
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <returns></returns>
        public ImGearVectorPoint3D GetPoint(int indexM, int indexN)
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityBeziersurfaceMGetPoint(m_pObj, indexM, indexN, ref point);
            return point;
        }

        /// <summary>
        /// Sets the point corresponding to [indexM ; indexN] element of point matrix.
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <param name="point"></param>
        public void SetPoint(int indexM, int indexN, ImGearVectorPoint3D point)
        {
            ImGearVectorMethod.ImGearVectorEntityBeziersurfaceSetPoint(m_pObj, indexM, indexN, ref point);
        }

        /// <summary>
        /// Gets integer value of spline function degree in M dimension.
        /// </summary>
        public override int MDegree
        {
            get
            {
                int degree = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetMDegree(m_pObj, ref degree);
                return degree;
            }
        }

        /// <summary>
        /// Gets integer value of spline function degree in N dimension.
        /// </summary>
        public override int NDegree
        {
            get
            {
                int degree = 0;
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetNDegree(m_pObj, ref degree);
                return degree;
            }
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by M dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public override float MStep
        {
            get
            {
                int step = 0;
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetMStep(m_pObj, ref step);
                // The step is held as an integer count, so the getter returns 1/count in double
                // precision before narrowing to float; a count of 20 gives 0.05.
                return (float)(1.0 / step);
            }
            set
            {
                // Rounds to the nearest count; 0.05 becomes (int)(20 + 0.5) = 20.
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceSetMStep(m_pObj, (int)((1.0 / value) + 0.5));
            }
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by N dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public override float NStep
        {
            get
            {
                int step = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetNStep(m_pObj, ref step);
                // Reciprocal of the stored N count, as for MStep.
                return (float)(1.0 / step);
            }
            set
            {
                // Rounds to the nearest N count, as for MStep.
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceSetNStep(m_pObj, (int)((1.0 / value) + 0.5));
            }
        }

        /// <summary>
        /// Gets or sets user flags of bezier surface.
        /// </summary>
        public override int Flags
        {
            get
            {
                int flags = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityBeziersurfaceGetFlags(m_pObj, ref flags);
                return flags;
            }
            set
            {
                ImGearVectorMethod.ImGearVectorEntityBeziersurfaceSetFlags(m_pObj, value);
            }
        }

    }

    /// <summary>
    /// Represents the NURBS surface entity. 
    /// </summary>
    public class ImGearVectorEntityNURBSsurface : ImGearVectorEntitySplinesurface
    {

        internal ImGearVectorEntityNURBSsurface(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Creates this entity including vertex array with specified dimensions.
        /// </summary>
        public override void Init(int dimensionM, int dimensionN, int degreeM, int degreeN)
        {
            // The engine takes orders here, so each degree is raised by one; degrees of 3 and 2
            // are passed as orders 4 and 3. MDegree and NDegree subtract the one again.
            int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceInit(m_pObj, dimensionM, dimensionN, degreeM + 1, degreeN + 1);
        }

        /// <summary>
        /// Gets the integer value of M dimension for the entity.
        /// </summary>
        public override int MDimension
        {
            get
            {
                int dimension = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetMDimension(m_pObj, ref dimension);
                return dimension;
            }
        }

        /// <summary>
        /// Gets integer value of N dimension for the entity.
        /// </summary>
        public override int NDimension
        {
            get
            {
                int dimension = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetNDimension(m_pObj, ref dimension);
                return dimension;
            }
        }


        /// <summary>
        /// Gets the control point corresponding to [indexM ; indexN] element of point matrix. 
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <returns></returns>
        public ImGearVectorPoint3DEx GetPoint(int indexM, int indexN)
        {
            ImGearVectorPoint3DEx point = new ImGearVectorPoint3DEx();
            int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceMGetControlPoint(m_pObj, indexM, indexN, ref point);
            return point;
        }

        /// <summary>
        /// Sets the control point corresponding to [indexM ; indexN] element of point matrix. 
        /// </summary>
        /// <param name="indexM"></param>
        /// <param name="indexN"></param>
        /// <param name="point"></param>
        public void SetPoint(int indexM, int indexN, ImGearVectorPoint3DEx point)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceSetControlPoint(m_pObj, indexM, indexN, ref point);
        }

        /// <summary>
        /// Gets the floating point array of knots in M dimension. 
        /// </summary>
        /// <returns></returns>
        public ImGearVectorFloatCont GetMKnots()
        {
            IntPtr pCont = IntPtr.Zero;
            ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetMKnots(m_pObj, ref pCont);
            // Returns null when the engine reports no M knot container.
            if (pCont == IntPtr.Zero) { return null; } else { return new ImGearVectorFloatCont(pCont); }
        }

        /// <summary>
        /// Gets the floating point array of knots in N dimension.
        /// </summary>
        public ImGearVectorFloatCont GetNKnots()
        {
            IntPtr pCont = IntPtr.Zero;
            ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetNKnots(m_pObj, ref pCont);
            // Returns null when the engine reports no N knot container.
            if (pCont == IntPtr.Zero) { return null; } else { return new ImGearVectorFloatCont(pCont); }
        }

        /// <summary>
        /// Gets integer value of spline function degree in M dimension.
        /// </summary>
        public override int MDegree
        {
            get
            {
                int order = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetMOrder(m_pObj, ref order);
                // The stored value is the order; an M order of 4 yields degree 3.
                return order - 1;
            }
        }

        /// <summary>
        /// Gets integer value of spline function degree in N dimension.
        /// </summary>
        public override int NDegree
        {
            get
            {
                int order = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetNOrder(m_pObj, ref order);
                // The stored value is the order; an N order of 3 yields degree 2.
                return order - 1;
            }
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by M dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public override float MStep
        {
            get
            {
                int step = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetMStep(m_pObj, ref step);
                // Reciprocal of the stored M count; a count of 16 reads back as 0.0625.
                return 1.0f / step;
            }
            set
            {
                // Rounds to the nearest M count; 0.0625 becomes 16.
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceSetMStep(m_pObj, (int)((1.0f / value) + 0.5));
            }
        }

        /// <summary>
        /// Gets or sets a value defining the change value of parameter by N dimension. 
        /// Changing of this parameter change the smoothing of the spline.
        /// Smaller values mean smoother spline.
        /// </summary>
        public override float NStep
        {
            get
            {
                int step = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetNStep(m_pObj, ref step);
                // Reciprocal of the stored N count.
                return 1.0f / step;
            }
            set
            {
                // Rounds to the nearest N count.
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceSetNStep(m_pObj, (int)((1.0f / value) + 0.5));
            }
        }

        /// <summary>
        /// Gets or sets user flags of NURBS surface.
        /// </summary>
        public override int Flags
        {
            get
            {
                int flags = 0;
                ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceGetFlags(m_pObj, ref flags);
                return flags;
            }
            set
            {
                int r = ImGearVectorMethod.ImGearVectorEntityNURBSsurfaceSetFlags(m_pObj, value);
            }
        }

    }

    /// <summary>
    /// Represents the figure entity.
    /// </summary>
    public class ImGearVectorEntityFigure : ImGearVectorEntity
    {

        internal ImGearVectorEntityFigure(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Gets region count of this entity.
        /// </summary>
        public int RegionCount
        {
            get
            {
                int region = 0;
                ImGearVectorMethod.ImGearVectorEntityFigureGetRegionCount(m_pObj, ref region);
                return region;
            }
            
        }

        /// <summary>
        /// Selects a subregion of this entity corresponding to the specified index.
        /// </summary>
        /// <param name="region"></param>
        public void SetRegion(int region)
        {
            // Selects which region the following container queries refer to; valid values run from
            // 0 up to RegionCount minus one.
            ImGearVectorMethod.ImGearVectorEntityFigureSetRegion(m_pObj, region);
        }

        public ImGearVectorEntityCont GetEntityCont()
        {
            IntPtr pCont = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityFigureGetEntityCont(m_pObj, ref pCont);
            // Returns null when the engine gives no entity container, which is the case for the
            // region last chosen with SetRegion if it has none.
            if (pCont == IntPtr.Zero) { return null; } else { return new ImGearVectorEntityCont(pCont); }
        }
    }

    /// <summary>
    /// The ImGearVectorEntityRaster class represents the raster image as part of the vector document. 
    /// </summary>
    public class ImGearVectorEntityRaster : ImGearVectorEntity
    {

        internal ImGearVectorEntityRaster(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Initializes this entity.
        /// </summary>
        public void Init(int width, int height)
        {
            // Sets the pixel dimensions that GetData uses to size its result array.
            int r = ImGearVectorMethod.ImGearVectorEntityRasterInit(m_pObj, width, height);
        }

        /// <summary>
        /// Gets width of this entity.
        /// </summary>
        public int Width
        {
            get
            {
                int width = 0;
                ImGearVectorMethod.ImGearVectorEntityRasterGetWidth(m_pObj, ref width);
                return width;
            }
        }

        /// <summary>
        /// Gets height of this entity.
        /// </summary>
        public int Height
        {
            get
            {
                int height = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityRasterGetHeight(m_pObj, ref height);
                return height;
            }
        }

        /// <summary>
        /// Gets point of left top corner of the entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetLeftTop()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityRasterGetLeftTop(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets point of left top corner of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetLeftTop(ImGearVectorPoint3D value)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityRasterSetLeftTop(m_pObj, ref value);
        }

        /// <summary>
        /// Gets point of right top corner of the entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetRightTop()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntityRasterGetRightTop(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets point of right top corner of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetRightTop(ImGearVectorPoint3D value)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityRasterSetRightTop(m_pObj, ref value);
        }

        /// <summary>
        /// Gets point of left bottom corner of the entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetLeftBottom()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntityRasterGetLeftBottom(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets point of left bottom corner of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetLeftBottom(ImGearVectorPoint3D value)
        {
            ImGearVectorMethod.ImGearVectorEntityRasterSetLeftBottom(m_pObj, ref value);
        }

        /// <summary>
        /// Gets point of right bottom corner of the entity.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetRightBottom()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntityRasterGetRightBottom(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets point of right bottom corner of the entity.
        /// </summary>
        /// <param name="value"></param>
        public void SetRightBottom(ImGearVectorPoint3D value)
        {
            ImGearVectorMethod.ImGearVectorEntityRasterSetRightBottom(m_pObj, ref value);
        }

        /// <summary>
        /// Gets an array with an raster image data.
        /// </summary>
        public ImGearVectorColor[] GetData()
        {
            // The array is sized from Width and Height read at call time, one colour per pixel; a
            // 4 by 3 raster gets 12 elements, and the native call fills it in place.
            ImGearVectorColor[] pArray = new ImGearVectorColor[Width * Height];
            int r = ImGearVectorMethod.ImGearVectorEntityRasterGetData(m_pObj, pArray);
            return pArray;
        }

        /// <summary>
        /// Sets array as an raster image data.
        /// </summary>
        /// <param name="value"></param>
        public void SetData(ImGearVectorColor[] value)
        {
            ImGearVectorMethod.ImGearVectorEntityRasterSetData(m_pObj, value);
        }
    }

    /// <summary>
    /// The ImGearVectorEntityViewport class represents viewport entity as part of vector document.
    /// </summary>
    public class ImGearVectorEntityViewport : ImGearVectorEntity
    {

        internal ImGearVectorEntityViewport(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Gets points of left bottom corner of the viewport ("view port min" point).
        /// </summary>
        public ImGearVectorPoint3D GetVPMin()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityViewportGetVPMin(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets points of left bottom corner of the viewport.
        /// </summary>
        /// <param name="minPoint"></param>
        public void SetVPMin(ImGearVectorPoint3D minPoint)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityViewportSetVPMin(m_pObj, ref minPoint);
        }

        /// <summary>
        /// Gets points of right top corner of the viewport ("view port max" point).
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetVPMax()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityViewportGetVPMax(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets points of right top corner of the viewport.
        /// </summary>
        /// <param name="maxPoint"></param>
        public void SetVPMax(ImGearVectorPoint3D maxPoint)
        {
            int r = ImGearVectorMethod.ImGearVectorEntityViewportSetVPMax(m_pObj, ref maxPoint);
        }

        /// <summary>
        /// Gets points of left bottom corner of the viewport ("view port min" point).
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetViewMin()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntityViewportGetViewMin(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets the points of left bottom corner of the viewport.
        /// </summary>
        /// <param name="minPoint"></param>
        public void SetViewMin(ImGearVectorPoint3D minPoint)
        {
            ImGearVectorMethod.ImGearVectorEntityViewportSetViewMin(m_pObj, ref minPoint);
        }

        /// <summary>
        ///  Gets points of right top corner of the viewport ("view port max" point)
        /// </summary>
        /// <returns></returns>
        public ImGearVectorPoint3D GetViewMax()
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            ImGearVectorMethod.ImGearVectorEntityViewportGetViewMax(m_pObj, ref point);
            return point;
        }

        /// <summary>
        /// Sets points of right top corner of the viewport.
        /// </summary>
        /// <param name="maxPoint"></param>
        public void SetViewMax(ImGearVectorPoint3D maxPoint)
        {
            ImGearVectorMethod.ImGearVectorEntityViewportSetViewMax(m_pObj, ref maxPoint);
        }

        /// <summary>
        /// Gets the ImGearVectorRotation object holding rotations corresponding to three axis.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorRotation GetViewportRotation()
        {
            IntPtr pRot = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityViewportGetRotation(m_pObj, ref pRot);
            // Returns null when the viewport reports no rotation object.
            if (pRot == IntPtr.Zero) { return null; } else { return new ImGearVectorRotation(pRot); }
        }

        /// <summary>
        /// Gets the content object, contained in this viewport.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorEntity GetContent()
        {
            IntPtr pEntity = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityViewportGetContent(m_pObj, ref pEntity);
            // The conversion helper picks the wrapper type that matches the native entity behind
            // the pointer.
            return UtilString.ImGearVectorEntityFromPointer(pEntity);
        }

        /// <summary>
        /// Associates a new content object with this viewport object.
        /// </summary>
        /// <param name="content"></param>
        public void SetContent(ImGearVectorEntity content)
        {
            // Passing null clears the content by sending a zero pointer.
            ImGearVectorMethod.ImGearVectorEntityViewportSetContent(m_pObj, content == null ? IntPtr.Zero : content.m_pObj);
        }

        /// <summary>
        /// Gets the ImGearVectorEntity boundary object.
        /// </summary>
        /// <returns></returns>
        public ImGearVectorEntity GetBoundary()
        {
            IntPtr pEntity = IntPtr.Zero;
            int r = ImGearVectorMethod.ImGearVectorEntityViewportGetBoundary(m_pObj, ref pEntity);
            // The boundary comes back typed through the same pointer-to-entity helper as the
            // content.
            return UtilString.ImGearVectorEntityFromPointer(pEntity);
        }

        /// <summary>
        /// Associates a new boundary entity object with this viewport object.
        /// </summary>
        /// <param name="boundary"></param>
        public void SetBoundary(ImGearVectorEntity boundary)
        {
            // Passing null clears the boundary by sending a zero pointer.
            int r = ImGearVectorMethod.ImGearVectorEntityViewportSetBoundary(m_pObj, boundary != null ? boundary.m_pObj : IntPtr.Zero);
        }
    }

    /// <summary>
    /// Represents an object of holding connection information for this document.
    /// </summary>
    public class ImGearVectorEntityConnection : ImGearVectorEntity
    {
        internal ImGearVectorEntityConnection(IntPtr pEntity)
            :
            base(pEntity)
        {
        }
    }

    /// <summary>
    /// Represents an object representing geometry entity.
    /// </summary>
    public class ImGearVectorEntityGeometry : ImGearVectorEntity
    {

        internal ImGearVectorEntityGeometry(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Inits this entity with the specified values.
        /// </summary>
        /// <param name="geometryType"></param>
        /// <param name="pointCount"></param>
        /// <param name="colorAlignment"></param>
        /// <param name="useNormals"></param>
        /// <param name="useColors"></param>
        public void Init(ImGearVectGeometryType geometryType, int pointCount, int colorAlignment, bool useNormals, bool useColors)
        {
            // Booleans cross to the engine as integers, with -1 for true and 0 for false.
            int r = ImGearVectorMethod.ImGearVectorEntityGeometryInit(m_pObj, geometryType, pointCount, colorAlignment, useNormals ? -1 : 0, useColors ? -1 : 0);
        }

        /// <summary>
        /// Gets the geometry type of this entity.
        /// </summary>
        public ImGearVectGeometryType GeometryType
        {
            get
            {
                // This is only a starting value for the by-reference call; it is returned
                // unchanged if the engine leaves the value untouched.
                ImGearVectGeometryType geometryType = ImGearVectGeometryType.TRIANGLES;
                ImGearVectorMethod.ImGearVectorEntityGeometryGetGeometryType(m_pObj,ref geometryType);
                return geometryType;
            }
        }

        /// <summary>
        /// Gets the point count of this entity.
        /// </summary>
        public int PointCount
        {
            get
            {
                int pointsCount = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityGeometryGetPointsCount(m_pObj, ref pointsCount);
                return pointsCount;
            }
        }

        /// <summary>
        /// Gets the required color alignment.
        /// </summary>
        public int ColorAlign
        {
            get
            {
                int align = 0;
                ImGearVectorMethod.ImGearVectorEntityGeometryGetColorAlign(m_pObj, ref align);
                return align;
            }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the geometry entity uses normals.
        /// </summary>
        public bool UseNormals
        {
            get
            {
                int use = 0;
                ImGearVectorMethod.ImGearVectorEntityGeometryGetUseNormals(m_pObj, ref use);
                // Any nonzero value the engine reports counts as true, which matches the -1 that
                // Init writes.
                return use != 0;
            }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the geometry entity uses color.
        /// </summary>
        public bool UseColors
        {
            get
            {
                int use = 0;
                int r = ImGearVectorMethod.ImGearVectorEntityGeometryGetUseColors(m_pObj, ref use);
                // Any nonzero value counts as true, as with UseNormals.
                return use != 0;
            }
        }

        /// <summary>
        /// Gets the list of points.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void GetPoints(float[] points, int start, int end)
        {
            // Copies points in the range from start to end into the caller's float array, which
            // must already be large enough for that range.
            int r = ImGearVectorMethod.ImGearVectorEntityGeometryGetPoints(m_pObj,points,start,end);
        }

        /// <summary>
        /// Sets the list of points.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetPoints(float[] points, int start, int end)
        {
            // Writes the points in the range from start to end from the caller's array into the
            // entity, which should have been sized by Init with a large enough point count.
            ImGearVectorMethod.ImGearVectorEntityGeometrySetPoints(m_pObj, points, start, end);
        }

        /// <summary>
        /// Gets the list of normals.
        /// </summary>
        /// <param name="normals"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void GetNormals(float[] normals, int start, int end)
        {
            // Fills the caller's array with normals for the range; the entity only carries normals
            // when Init was called with useNormals set.
            int r = ImGearVectorMethod.ImGearVectorEntityGeometryGetNormals(m_pObj,normals,start,end);
        }

        /// <summary>
        /// Sets the list of normals.
        /// </summary>
        /// <param name="normals"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetNormals(float[] normals, int start, int end)
        {
            // Writes normals for the range into the entity, which only carries normals when Init
            // enabled them.
            int r = ImGearVectorMethod.ImGearVectorEntityGeometrySetNormals(m_pObj,normals, start, end);
        }

        /// <summary>
        /// Gets the list of colors.
        /// </summary>
        /// <param name="colors"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void GetColors(byte[] colors, int start, int end)
        {
            // Colours are raw bytes laid out according to ColorAlign; the caller's buffer must
            // cover the range.
            ImGearVectorMethod.ImGearVectorEntityGeometryGetColors(m_pObj,colors,start,end);
        }

        /// <summary>
        /// Sets the list of colors.
        /// </summary>
        /// <param name="colors"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetColors(byte[] colors, int start, int end)
        {
            // Writes colour bytes for the range, using the layout set by the colorAlignment given
            // to Init.
            ImGearVectorMethod.ImGearVectorEntityGeometrySetColors(m_pObj,colors, start, end);
        }

    }

    /// <summary>
    /// Represents an object exposing solid entity.
    /// </summary>
    public class ImGearVectorEntitySolid : ImGearVectorEntity
    {
        internal ImGearVectorEntitySolid(IntPtr pEntity)
            :
            base(pEntity)
        {
        }

        /// <summary>
        /// Gets the point at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ImGearVectorPoint3D GetPoint(int index)
        {
            ImGearVectorPoint3D point = new ImGearVectorPoint3D();
            int r = ImGearVectorMethod.ImGearVectorEntitySolidGetPoint(m_pObj,index,ref point);
            return point;
        }

        /// <summary>
        /// Sets the point at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public void SetPoint(int index, ref ImGearVectorPoint3D point)
        {
            // The point is passed by reference straight through to the engine.
            int r = ImGearVectorMethod.ImGearVectorEntitySolidSetPoint(m_pObj,index, ref point);
        }
    }
}
