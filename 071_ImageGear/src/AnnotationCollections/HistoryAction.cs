/*
 * Defines the base for one undoable annotation edit. Each concrete action writes itself to a
 * stream, reads itself back, and applies or reverts its change on a PageCollection. HistoryManager
 * keeps these objects in its list. When a backing stream is set, it keeps only a blank copy made
 * by CreateRecord that holds the record's byte position and length, and fills that copy through
 * ReadFrom before calling Apply or Revert. The two conversion helpers translate property values
 * between their runtime and XML forms.
 */
using System;
using System.IO;
using Annotations;
using Annotations.Attributes;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;

namespace AnnotationCollections {
  internal abstract class HistoryAction
  {
    /// <summary>
    /// Returns a blank instance of the same concrete type, made through CreateNew, carrying only
    /// the group and byte range. HistoryManager stores this placeholder in place of the full action
    /// after writing the action to its stream, so the payload must be reloaded with ReadFrom before
    /// the placeholder is used.
    /// </summary>
    internal HistoryAction CreateRecord(string markGroup, long position, long length)
    {
      HistoryAction record = this.CreateNew();
      record.MarkGroup = markGroup;
      record.Position = position;
      record.Length = length;
      return record;
    }

    /// <summary>
    /// Each subclass returns a new empty instance of itself so CreateRecord can produce a
    /// placeholder of the same type.
    /// </summary>
    protected abstract HistoryAction CreateNew();

    internal abstract void WriteTo(System.IO.Stream p0);

    internal abstract void ReadFrom(System.IO.Stream p0);

    /// <summary>
    /// HistoryManager.Undo calls Apply while walking backward through its list, and Redo calls
    /// Revert while walking forward.
    /// </summary>
    internal abstract bool Apply(PageCollection p0);

    internal abstract bool Revert(PageCollection p0);

    /// <summary>
    /// Adjacent actions with the same non-null group are undone and redone together and counted as
    /// one step. HistoryManager passes its session id here, so a null id makes each action its own
    /// step.
    /// </summary>
    internal string MarkGroup
    {
      get { return this.markGroup; }
      set { this.markGroup = value; }
    }

    /// <summary>
    /// Maps XML value types to their runtime counterparts by checking each type in turn. The first
    /// match wins, and any other value, including null, is returned unchanged.
    /// </summary>
    protected object ConvertToXml(object value)
    {
      ImGearARTXMLpoint imgearartxmlpoint = value as ImGearARTXMLpoint;
      bool flag = imgearartxmlpoint != null;
      object result;
      if (flag)
      {
        result = ArtPageConverter.ToPoint(imgearartxmlpoint);
      }
      else
      {
        ImGearARTXMLpin imgearartxmlpin = value as ImGearARTXMLpin;
        bool flag2 = imgearartxmlpin != null;
        if (flag2)
        {
          result = ArtPageConverter.WrapPin(imgearartxmlpin);
        }
        else
        {
          ImGearARTXMLline imgearartxmlline = value as ImGearARTXMLline;
          bool flag3 = imgearartxmlline != null;
          if (flag3)
          {
            result = ArtPageConverter.WrapLine(imgearartxmlline);
          }
          else
          {
            ImGearARTXMLrect imgearartxmlrect = value as ImGearARTXMLrect;
            bool flag4 = imgearartxmlrect != null;
            if (flag4)
            {
              result = ArtPageConverter.ToRectangle(imgearartxmlrect);
            }
            else
            {
              ImGearARTXMLcallout imgearartxmlcallout = value as ImGearARTXMLcallout;
              bool flag5 = imgearartxmlcallout != null;
              if (flag5)
              {
                result = ArtPageConverter.WrapCallout(imgearartxmlcallout);
              }
              else
              {
                ImGearARTXMLrgb imgearartxmlrgb = value as ImGearARTXMLrgb;
                bool flag6 = imgearartxmlrgb != null;
                if (flag6)
                {
                  result = ArtPageConverter.ToRgbQuad(imgearartxmlrgb);
                }
                else
                {
                  ImGearARTXMLthickness imgearartxmlthickness = value as ImGearARTXMLthickness;
                  bool flag7 = imgearartxmlthickness != null;
                  if (flag7)
                  {
                    // Thickness is carried as a LayoutKey built from Left, Top, Right and Bottom
                    // in that argument order.
                    result = new LayoutKey(imgearartxmlthickness.Left, imgearartxmlthickness.Top, imgearartxmlthickness.Right, imgearartxmlthickness.Bottom);
                  }
                  else
                  {
                    ImGearARTXMLresolution imgearartxmlresolution = value as ImGearARTXMLresolution;
                    bool flag8 = imgearartxmlresolution != null;
                    if (flag8)
                    {
                      result = ArtPageConverter.ToResolution(imgearartxmlresolution);
                    }
                    else
                    {
                      result = value;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Reverse direction of ConvertToXml. Runtime types are checked in this fixed order, so a value
    /// matching several interfaces gets the first matching conversion; unmatched values and null
    /// pass through unchanged.
    /// </summary>
    protected object ConvertFromXml(object value)
    {
      IImGearPoint imgearPoint = value as IImGearPoint;
      bool flag = imgearPoint != null;
      object result;
      if (flag)
      {
        result = ArtPageConverter.ToPointXml(imgearPoint);
      }
      else
      {
        PinViewModel pin = value as PinViewModel;
        bool flag2 = pin != null;
        if (flag2)
        {
          result = ArtPageConverter.CreatePinXmlWithColor((int)pin.Alignment, pin.Color);
        }
        else
        {
          LineAnnotation line = value as LineAnnotation;
          bool flag3 = line != null;
          if (flag3)
          {
            result = ArtPageConverter.ToLineXml(line);
          }
          else
          {
            IImGearRectangle imGearRectangle = value as IImGearRectangle;
            bool flag4 = imGearRectangle != null;
            if (flag4)
            {
              result = ArtPageConverter.ToRectXml(imGearRectangle);
            }
            else
            {
              CalloutViewModel callout = value as CalloutViewModel;
              bool flag5 = callout != null;
              if (flag5)
              {
                result = ArtPageConverter.CreateCalloutXml((int)callout.Type, callout.X, callout.Y);
              }
              else
              {
                IImGearRGBQuad imGearRGBQuad = value as IImGearRGBQuad;
                bool flag6 = imGearRGBQuad != null;
                if (flag6)
                {
                  result = ArtPageConverter.ToRgbXml(imGearRGBQuad);
                }
                else
                {
                  bool flag7 = value is LayoutKey;
                  if (flag7)
                  {
                    LayoutKey key = (LayoutKey)value;
                    result = new ImGearARTXMLthickness
                    {
                      Left = key.Second,
                      Top = key.Fourth,
                      Right = key.Third,
                      Bottom = key.First
                    };
                  }
                  else
                  {
                    bool flag8 = value is ImGearResolution;
                    if (flag8)
                    {
                      result = ArtPageConverter.ToResolutionXml((ImGearResolution)value);
                    }
                    else
                    {
                      result = value;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Byte offset of this action's record in the HistoryManager stream; it has meaning only when a
    /// stream is set.
    /// </summary>
    internal long Position
    {
      get { return this.position; }
      set { this.position = value; }
    }

    /// <summary>
    /// Record size in bytes, including the trailing newline that HistoryManager writes after each
    /// record, which is why reads use Length - 1.
    /// </summary>
    internal long Length
    {
      get { return this.length; }
      set { this.length = value; }
    }

    protected HistoryAction()
    {
    }

    private long position;

    private string markGroup;

    private long length;
  }
}
