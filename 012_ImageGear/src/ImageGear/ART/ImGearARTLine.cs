/*
 * Wraps a line annotation's backing record (_line) as a mark object. Each public property checks
 * access rights, then reads or writes that record. A write that changes the value also sets the
 * matching flag on the record's change tracker, when one is attached, and raises a
 * property-changed notification with the old and new values. The constructors build the record
 * from explicit points and styles or from a legacy mark record, and WriteToXml goes the other way.
 * Drawing pads a display rectangle around the end points and heads, renders the shaft and heads
 * there, and composites the result with opacity or highlighter blending. Rotate, Flip and Scale
 * edit geometry through the same setters, while Move shifts the stored points directly.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
    /// <summary>
    /// The class ImGearARTLine represents ART mark Line. 
    /// </summary>
    public class ImGearARTLine : ImGearARTMark , IImGearARTLine
    {
        /// <summary>
        /// Backing record for every property of the mark. The legacy-record constructor and the
        /// point-based constructors write into the record created here, while the record-based
        /// constructor swaps in its argument instead.
        /// </summary>
        private ImGearARTLineXML _line = A.F.CreateXMLlineMark();

        /// <summary>
        /// Uses the given record in place of the one created by the field initializer. Nothing in
        /// it is checked, converted or notified here, so the mark shows whatever points, colours
        /// and head settings that record already holds.
        /// </summary>
        internal ImGearARTLine(ImGearARTLineXML lineXML) : base(ImGearARTMarkType.LINE)            
        {
            _line = lineXML;
        }

        /// <summary>
        /// Builds the line from a legacy mark record. Both end points start at the bounds' top-left
        /// corner and are replaced only when a points block is found. Every property assignment
        /// below goes through the public setters, so each one runs CheckAccess and raises a change
        /// notification on the mark being built.
        /// </summary>
        internal ImGearARTLine(ImGearARTMarkInfo artMark) : base(ImGearARTMarkType.LINE)
        {
            // The stored bounds are set first because the start point is taken from their corner
            // on the next lines.
            _line.Bounds  = A.F.CreateXMLRect(artMark.Bounds);
            // The chained assignment hands the same colour to both setters: the value of an
            // assignment expression is the assigned value, not a fresh read of HeadFillColor.
            Color = HeadFillColor = artMark.Color;
            StartPoint = new ImGearPoint(_line.Bounds.X,_line.Bounds.Y);
            // The line has zero length until a points block supplies real ends, so Bounds spans a
            // single point at this stage.
            EndPoint = StartPoint;
            Width =artMark.Q;
            // The integer is cast to the pen style enum without a range check, so an unknown
            // number is stored as it is.
            Style = (ImGearARTPenStyle)artMark.Style;

            // In legacy appearance mode, any nonzero legacy opacity is read as the highlighter
            // flag and caps are forced round. Outside that mode, a nonzero value sets Opacity to a
            // fixed value and the highlighter flag is left alone. In both modes a zero legacy
            // opacity leaves the record's opacity untouched.
            if(IsLegacyAppearanceModeEnabled)
            {
                CapStyle  = ImGearARTCapStyle.Round;
                IsHighlighter=artMark.Opacity!=0;
            }
            else
            {
                if(artMark.Opacity!=0)
                {
                    Opacity=A.MC.FB;
                }
            }
            
            // Blocks are checked by runtime type, and anything else is ignored. A later block of
            // the same type overwrites values from an earlier one, because each match simply
            // assigns again.
            foreach(A.NamedBlock property in artMark.DB)
            {
                if(property.B is A.ArrowBlock)
                {
                    // The legacy arrow block holds only the head type of the first head; the end
                    // head keeps its defaults.
                    StartHeadType = (ImGearARTLineHeadType)((A.ArrowBlock)property.B).J;
                }
                else if(property.B is A.PointsBlock)
                {
                    // Legacy points are stored relative to the bounds corner, so they are shifted
                    // back to page coordinates. Bounds here already reflects the points assigned
                    // so far.
                    A.PointsBlock artPoly = (A.PointsBlock)property.B;
                    ImGearPoint tempPoint = artPoly.F[0];
                    // Worked case: with both points at the bounds corner (10,20) and stored points
                    // (0,0) and (30,5), the start becomes (10,20), the bounds corner stays
                    // (10,20), and the end becomes (40,25).
                    tempPoint.Offset(Bounds.Left,Bounds.Top);
                    StartPoint = tempPoint;
                    tempPoint = artPoly.F[1];
                    tempPoint.Offset(Bounds.Left,Bounds.Top);
                    EndPoint = tempPoint;

                }
            }                

        }

        /// <summary>
        /// Initializes a new instance of the ImGearARTLine class. 
        /// </summary> 
        public ImGearARTLine(ImGearPoint startPoint,ImGearPoint endPoint,IImGearRGBQuad color ) : base(ImGearARTMarkType.LINE)
        {
        
           // The stored bounds come from the two end points. Only WriteToXml, Move and ResetState
           // use this field; the Bounds property rebuilds its value from the points on every read.
           _line.Bounds =  A.F.CreateXMLRect(startPoint , endPoint);
            StartPoint = new ImGearPoint(startPoint.X , startPoint.Y);
            EndPoint = new ImGearPoint(endPoint.X , endPoint.Y);
            // Without a separate head colour argument, heads are filled with the line colour.
            Color = HeadFillColor = color;
            // Only legacy appearance mode forces round caps here; otherwise the cap style stays as
            // the record was created.
            if(IsLegacyAppearanceModeEnabled)
            {
                CapStyle = ImGearARTCapStyle.Round;
            }
        }

        
        /// <summary>
        /// Initializes a new instance of the ImGearARTLine class. 
        /// </summary>
        public ImGearARTLine(ImGearPoint startPoint,ImGearPoint endPoint,
                                IImGearRGBQuad color , ImGearARTPenStyle style , int width , int opacity) : base(ImGearARTMarkType.LINE) 
        {
         _line.Bounds =  A.F.CreateXMLRect(startPoint , endPoint);
         StartPoint = new ImGearPoint(startPoint.X , startPoint.Y);
         EndPoint = new ImGearPoint(endPoint.X , endPoint.Y);
         Color = HeadFillColor = color;
         Width = width;
         Style = style;
         // Opacity is stored without clamping. Draw divides it by 255 to get the alpha factor, so
         // a value outside 0 to 255 gives a factor outside 0 to 1.
         Opacity = opacity;
         if(IsLegacyAppearanceModeEnabled)
         {
             CapStyle = ImGearARTCapStyle.Round;
         }
        }

        
        /// <summary>
        /// Initializes a new instance of the ImGearARTLine class. 
        /// </summary>
        public ImGearARTLine(ImGearPoint startPoint,ImGearPoint endPoint,
                                            IImGearRGBQuad color , ImGearARTPenStyle style , int width , int opacity  , 
                                            IImGearRGBQuad headFillColor, ImGearARTLineHeadType startHeadType, int startHeadAngle, 
                                            int startHeadLength , ImGearARTLineHeadType endHeadType, int endHeadAngle , int endHeadLength) : base(ImGearARTMarkType.LINE)
        {
            _line.Bounds =  A.F.CreateXMLRect(startPoint , endPoint);
            StartPoint = new ImGearPoint(startPoint.X , startPoint.Y);
            EndPoint = new ImGearPoint(endPoint.X , endPoint.Y);
            // Unlike the shorter constructors, this one takes the head fill colour from its own
            // argument instead of copying the line colour.
            Color = color;
            Style = style;
            Width = width;
            Opacity = opacity;
            HeadFillColor = headFillColor;
            StartHeadType = startHeadType;
            // Angles are in degrees. Drawing converts them with angle * π / 180 and places the two
            // head sides at plus and minus this angle from the shaft direction.
            StartHeadAngle = startHeadAngle;
            StartHeadLength = startHeadLength;
            EndHeadType = endHeadType;
            EndHeadAngle = endHeadAngle;
            EndHeadLength = endHeadLength;
            if(IsLegacyAppearanceModeEnabled)
            {
                CapStyle = ImGearARTCapStyle.Round;
            }
        }


        /// <summary>
        /// Reads need View rights and writes need Edit rights, as in most properties below. A write
        /// that leaves the value unchanged sets no tracker flag and raises no notification.
        /// </summary>
        public override bool Visible  
        {
            get 
            {
                CheckAccess(ImGearARTAccessRights.View);  
                return _line.Mark.Visible;
            }

            set 
            {
                
                CheckAccess(ImGearARTAccessRights.Edit);  
                if(_line.Mark.Visible!=value)
                {
                    // The old value is read through the getter, so the write path also passes that
                    // getter's View check.
                    bool oldValue = Visible;
                    _line.Mark.Visible = value;
                    // The tracker is optional. When InternalData does not implement the tracker
                    // interface, the flag is skipped, but the notification below still fires.
                    A.ILineMarkChangeTracker markData = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markData != null)
                    {
                        markData.IsVisibilityChanged = true;
                    }
                    OnPropertyChanged(PropertyName.VisibilityPropertyName , oldValue , value);
                
                }

            }
            
        }

        /// <summary>
        /// The record holds the type as an integer. VersionInitialize writes it, and WriteToXml
        /// switches on it to choose between a points block and an arrow block.
        /// </summary>
        public override ImGearARTMarkType Type 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View);  
                return (ImGearARTMarkType)_line.Mark.Type; 
            }

        }

        /// <summary>
        /// Rebuilt from the two points on every read instead of using _line.Bounds, so it follows
        /// the point setters at once. ResetState copies it back into the record.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get  {
                CheckAccess(ImGearARTAccessRights.View); 
                return new ImGearRectangle(StartPoint , EndPoint); 
            }
        }

        /// <summary>
        /// A line is selected by its two end points, which SelectionPoints returns in
        /// start-then-end order.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return ImGearARTSelectionType.PointList; 
            }
        }

        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 

                // A new list is built on each call, so callers cannot change the stored points
                // through the returned collection.
                return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(){
                    StartPoint,EndPoint
                });                
            }
        }

        /// <summary>
        /// Draw reads this flag to choose the highlighter blend and to ignore Opacity. Unlike the
        /// other properties, its setter sets no tracker flag.
        /// </summary>
        public bool IsHighlighter
        {
            get{
                CheckAccess(ImGearARTAccessRights.View); 
                return _line.IsHighlighter;
            }
            set{
                CheckAccess(ImGearARTAccessRights.Edit); 
                if(_line.IsHighlighter != value)
                {
                    bool oldValue = IsHighlighter;                        
                    _line.IsHighlighter = value;
                    OnPropertyChanged(PropertyName.IsHighlighterPropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Index 0 of the record's point list. Writes need Resize rights instead of Edit rights.
        /// </summary>
        public ImGearPoint StartPoint
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return A.F.CreatePoint (_line.Points[0]);
            }

            set {
                CheckAccess(ImGearARTAccessRights.Resize); 
                // The value is converted to the record's point type before the comparison, so the
                // comparison and the store use the same representation.
                ImGearARTXMLpoint newValue = A.F.CreateXMLpoint(value);

                if(_line.Points[0] != newValue)
                {
                    ImGearPoint oldValue = StartPoint;                        
                    _line.Points[0] =  newValue;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsPointChanged = true;
                    }
                    OnPropertyChanged(PropertyName.StartPointPropertyName , oldValue , value);
                }                        
            }
        }

        /// <summary>
        /// Index 1 of the record's point list. It shares the IsPointChanged tracker flag with
        /// StartPoint, so that flag does not say which end moved.
        /// </summary>
        public ImGearPoint EndPoint 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return A.F.CreatePoint (_line.Points[1]);
            }

            set {
                CheckAccess(ImGearARTAccessRights.Resize); 
                ImGearARTXMLpoint newValue = A.F.CreateXMLpoint(value);

                if(_line.Points[1] != newValue)
                {
                    ImGearPoint oldValue = EndPoint;                        
                    _line.Points[1] =  newValue;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsPointChanged = true;
                    }
                    OnPropertyChanged(PropertyName.EndPointPropertyName , oldValue , value);
                }      
            }
        }

        /// <summary>
        /// Colour of the shaft pen. The same pen outlines every head, while HeadFillColor only
        /// fills the solid head types.
        /// </summary>
        public IImGearRGBQuad Color 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return A.F.CreateColor (_line.Line.Color);
            }

            set {
                CheckAccess(ImGearARTAccessRights.Edit); 
                ImGearARTXMLrgb newValue = A.F.CreateXMLrgb(value);

                if(_line.Line.Color != newValue)
                {
                    IImGearRGBQuad oldValue = Color ;                        
                    _line.Line.Color = newValue;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsColorChanged = true;
                    }
                    OnPropertyChanged(PropertyName.ColorPropertyName , oldValue , value);
                }                
            }
        }

        /// <summary>
        /// Width in document units, converted to display pixels when drawing. At zero, the shaft
        /// and every head outline are skipped, but SOLID and POINTER_SOLID heads are still filled.
        /// </summary>
        public int Width 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View);
                return (int)_line.Line.Width;  
            }
            set {        
                CheckAccess(ImGearARTAccessRights.Edit);            
                if(_line.Line.Width != value)
                {   
                    int oldValue = Width;                        
                    _line.Line.Width = value;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsWidthChanged = true;
                    }
                    OnPropertyChanged(PropertyName.WidthPropertyName , oldValue , value);
                } 
            }
        }

        /// <summary>
        /// Stored as an integer in the record. Drawing passes it to ImGearARTBorder.DASHSTYLE to
        /// set the pen's dash pattern.
        /// </summary>
        public ImGearARTPenStyle Style 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (ImGearARTPenStyle)_line.Line.Style;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);  
                if(_line.Line.Style != (int)value)
                {
                    ImGearARTPenStyle oldValue = Style;                        
                    _line.Line.Style = (int)value;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsStyleChanged = true;
                    }
                    OnPropertyChanged(PropertyName.StylePropertyName , oldValue , value);
                } 
            }
        }

        /// <summary>
        /// Fill for SOLID and POINTER_SOLID heads. DrawLineOnGraphics builds a brush from it only
        /// when it is not null; with a null colour those heads are outlined only.
        /// </summary>
        public IImGearRGBQuad HeadFillColor
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return A.F.CreateColor (_line.FillColor);
            }

            set {
                CheckAccess(ImGearARTAccessRights.Edit); 
                ImGearARTXMLrgb newValue = A.F.CreateXMLrgb(value);

                if(_line.Line.Color != newValue)
                {
                    IImGearRGBQuad oldValue = HeadFillColor ;                        
                    _line.FillColor = newValue;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsHeadFillColorChanged = true;
                    }
                    OnPropertyChanged(PropertyName.HeadFillColorPropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Alpha on a 0 to 255 scale when drawing: Draw uses Opacity / 255 as the alpha factor, so
        /// 128 draws at about 50%. Highlighter marks ignore it and draw at full alpha.
        /// </summary>
        public int Opacity 
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (int)_line.Opacity;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);   
                
                if(_line.Opacity != value)
                {
                    int oldValue = Opacity;                        
                    _line.Opacity = value;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsOpacityChanged = true;
                    }
                    OnPropertyChanged(PropertyName.OpacityPropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Stored in the record as a byte, so the enum is narrowed on write and widened back on
        /// read.
        /// </summary>
        public ImGearARTLineHeadType StartHeadType
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (ImGearARTLineHeadType)_line.StartHead.Type  ;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);  
                if(_line.StartHead.Type != (byte)(ImGearARTLineHeadType)value)
                {
                    ImGearARTLineHeadType oldValue = StartHeadType ;
                    _line.StartHead.Type = (byte)(ImGearARTLineHeadType)value ;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsStartHeadTypeChanged = true;
                    }
                    OnPropertyChanged(PropertyName.StartHeadTypePropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Angle in degrees between the shaft and each side of the head drawn at StartPoint.
        /// </summary>
        public int StartHeadAngle
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (int)_line.StartHead.Angle;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);   
                if(_line.StartHead.Angle != value)
                {
                    int oldValue = StartHeadAngle;
                    _line.StartHead.Angle = value ;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsStartAngleHeadChanged = true;
                    }
                    OnPropertyChanged(PropertyName.StartHeadAnglePropertyName , oldValue , value);

                }
            }
        }

        /// <summary>
        /// Length in document units of each head side. For circle, square and diamond heads it sets
        /// the shape's size. Scale resizes it with EnlargeLine.
        /// </summary>
        public int StartHeadLength
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (int)_line.StartHead.Length;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);  
                if(_line.StartHead.Length != value)
                {
                    int oldValue = StartHeadLength;                        
                    _line.StartHead.Length = value ;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsStartHeadLengthChanged = true;
                    }
                    OnPropertyChanged(PropertyName.StartHeadLengthPropertyName , oldValue , value);
                } 
            }
        }

        /// <summary>
        /// Byte storage as for StartHeadType, for the head drawn at EndPoint with StartPoint as its
        /// direction reference.
        /// </summary>
        public ImGearARTLineHeadType EndHeadType
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (ImGearARTLineHeadType)_line.EndHead.Type ;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);  
                if(_line.EndHead.Type != (byte)(ImGearARTLineHeadType)value)
                {
                    ImGearARTLineHeadType oldValue = EndHeadType;                        
                    _line.EndHead.Type = (byte)(ImGearARTLineHeadType)value;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsEndHeadTypeChanged = true;
                    }
                    OnPropertyChanged(PropertyName.EndHeadTypePropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Applied to the head at EndPoint; the sides open from the EndPoint-to-StartPoint
        /// direction by plus and minus this angle.
        /// </summary>
        public int EndHeadAngle
        {
            get {
                CheckAccess(ImGearARTAccessRights.View); 
                return (int)_line.EndHead.Angle ;  
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);   
                if(_line.EndHead.Angle != value)
                {
                    int oldValue = EndHeadAngle;                        
                    _line.EndHead.Angle = value ;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsEndHeadAngleChanged = true;
                    }
                    OnPropertyChanged(PropertyName.EndHeadAnglePropertyName , oldValue , value);
                } 
            }
        }

        /// <summary>
        /// Scale resizes this together with the start head length, using the same factors.
        /// </summary>
        public int EndHeadLength
        {
            get {
                CheckAccess(ImGearARTAccessRights.View);
                return (int)_line.EndHead.Length ;   
            }
            set {
                CheckAccess(ImGearARTAccessRights.Edit);   
                if(_line.EndHead.Length != value)
                {
                    int oldValue = EndHeadLength;                        
                    _line.EndHead.Length = value ;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsEndHeadLengthChanged = true;
                    }
                    OnPropertyChanged(PropertyName.EndHeadLengthPropertyName , oldValue , value);
                } 

            }
        }

        /// <summary>
        /// Gets or sets the line's cap style.
        /// </summary> 
        public ImGearARTCapStyle CapStyle
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                return (ImGearARTCapStyle)_line.CapStyle;
            }

            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // The enum is compared and stored as an integer because the record keeps the cap
                // style as an int. DrawLineOnGraphics changes the pen only for Flat and Round, and
                // GetRenderBounds derives a join style from it.
                int tempValue = (int)value;
                if(_line.CapStyle != tempValue)
                {
                    ImGearARTCapStyle oldValue = CapStyle;                        
                    _line.CapStyle = tempValue;
                    A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                    if (markDataInfo != null)
                    {
                        markDataInfo.IsCapStyleChanged = true;
                    }
                    OnPropertyChanged(PropertyName.CapStylePropertyName , oldValue , value);
                }
            }
        }

        /// <summary>
        /// Writes this line into a legacy mark record, the reverse of the legacy constructor.
        /// Bounds, colour, width and style are copied, opacity becomes a 0/1 flag, and the mark
        /// type decides whether a points block or an arrow block is attached.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo artMark)
        {
            // The stored _line.Bounds is written, not the computed Bounds, so it is only as
            // current as the last write to that field (a constructor, Move or ResetState).
            artMark.Bounds = A.F.CreateRect(_line.Bounds);
            artMark.Color = new ImGearRGBQuad (Color);
            artMark.Q = Width;
            artMark.Style = (int)Style;
            // Outside legacy mode, any opacity below 255 writes 1, and full opacity leaves the
            // record's value as it was; for example, Opacity 200 writes 1. In legacy mode the flag
            // carries IsHighlighter instead.
            if (!IsLegacyAppearanceModeEnabled)
            {
                if (Opacity < 255)
                {
                    artMark.Opacity = 1;
                }
            }
            else
            {
                artMark.Opacity = IsHighlighter ? 1 : 0;
            }

            // Only LINE and ARROW are handled; any other type attaches no block.
            switch (Type)
            {
                case ImGearARTMarkType.LINE:
                    {
                        // Points are written relative to the top-left of the computed bounds,
                        // matching the offset the legacy constructor adds back. For example, ends
                        // (10,20) and (40,25) are written as (0,0) and (30,5).
                        A.PointsBlock artPoly = new A.PointsBlock(2);
                        artPoly.F[0] = StartPoint;
                        artPoly.F[1] = EndPoint;

                        artPoly.F[0].Offset(-Bounds.Left, -Bounds.Top);
                        artPoly.F[1].Offset(-Bounds.Left, -Bounds.Top);
                        artMark.GB(A.DE.B(4031), artPoly);
                    }
                    break;
                case ImGearARTMarkType.ARROW:
                    {
                        // The legacy arrow holds only one head type, so the end head's settings
                        // are not written.
                        A.ArrowBlock artArrow = new A.ArrowBlock();
                        artArrow.J = (int)StartHeadType;

                        artMark.GB(A.DE.B(4031), artArrow);
                    }
                    break;
            }
        }

        /// <summary>
        /// Hands out the backing record itself, which GetState also returns.
        /// </summary>
        internal ImGearARTLineXML GetMarkXMLConverter()
        {
            return _line;
        }

        /// <summary>
        /// The state object handed to the base class is the backing record from
        /// GetMarkXMLConverter.
        /// </summary>
        internal override object GetState()
        {
            return GetMarkXMLConverter();
        }

        /// <summary>
        /// In DrawBoundToBitmap mode the line is drawn straight onto g with no offset, opacity or
        /// highlighter handling. Otherwise it is drawn into a temporary bitmap sized to the padded
        /// display rectangle, clipped to the destination rectangle when one is given, and that
        /// bitmap is composited onto g.
        /// </summary>
        internal override void Draw(A.MB markDrawOnGraphicsArgs, Graphics g)
        {
            if (markDrawOnGraphicsArgs.DrawContentsMode == A.DrawContentsMode.DrawBoundToBitmap)
            {
                DrawLineOnGraphics(markDrawOnGraphicsArgs, g,new Point(0,0));
                return;
            }
            // The rectangle covers both heads plus three line widths of padding, and its top-left
            // corner becomes the origin of the temporary bitmap.
            Rectangle markRect = GetDisplayRectangle(markDrawOnGraphicsArgs);
            Point offsetPointDifference = new Point(markRect.Left, markRect.Top);

            // With a position and destination rectangle given, drawing is limited to their
            // overlap, and a mark outside the refresh area returns at once. Example: mark
            // (100,100,50,50) and refresh (120,90,200,200) give (120,100,30,50) with origin
            // (120,100).
            if (markDrawOnGraphicsArgs.Position != -1 &&
                markDrawOnGraphicsArgs.DestinationRectangle != null)
            {
                Rectangle refreshRect = new Rectangle(
                    markDrawOnGraphicsArgs.DestinationRectangle.Left,
                    markDrawOnGraphicsArgs.DestinationRectangle.Top,
                    markDrawOnGraphicsArgs.DestinationRectangle.Width,
                    markDrawOnGraphicsArgs.DestinationRectangle.Height);
                if (!markRect.IntersectsWith(refreshRect))
                {
                    return;
                }
                markRect.Intersect(refreshRect);
                offsetPointDifference = new Point(markRect.Left, markRect.Top);
            }
            // Sized to the display rectangle, or to its clipped part, and disposed with its
            // Graphics when drawing ends.
            using (Bitmap drawingBitmap = new Bitmap(markRect.Width, markRect.Height)) // size of the bounds rectangle
            {
                using (Graphics drawingGraph = Graphics.FromImage(drawingBitmap))
                {


                    // A new ColorMatrix starts as the identity, and only Matrix33, the alpha
                    // scale, is changed. Example: Opacity 64 gives 64 / 255 ≈ 0.25, while
                    // highlighters keep 1.
                    ColorMatrix colorMatrix = new ColorMatrix();
                    if (IsHighlighter)
                    {
                        colorMatrix.Matrix33 = 1.0f;
                    }
                    else
                    {
                        colorMatrix.Matrix33 = Opacity / 255f;
                    }


                    ImageAttributes imageAttributes = new ImageAttributes();

                    // Set the color matrix attribute
                    imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default,
                               ColorAdjustType.Bitmap);


                    // Points are shifted by the bitmap origin so they land inside the bitmap: a
                    // display point (130,110) with origin (120,100) is drawn at (10,10).
                    DrawLineOnGraphics(markDrawOnGraphicsArgs, drawingGraph, offsetPointDifference);

                    // A highlighter line is passed through HighlighterBlender, together with the
                    // display background under the mark rectangle, and the blended bitmap is drawn
                    // with alpha 1. The blender is disposed before its result is drawn, and the
                    // result is disposed afterwards.
                    if (IsHighlighter)
                    {
                        Bitmap backgroundBitmap = null;
                        using (HighlighterBlender hL = new HighlighterBlender(
                            markDrawOnGraphicsArgs.Host,
                            new Rectangle(
                            markRect.Left,
                            markRect.Top,
                            markRect.Width,
                            markRect.Height),
                            markDrawOnGraphicsArgs.DisplayBackground))
                        {
                            backgroundBitmap = hL.Blend(drawingBitmap);
                        }
                        using (backgroundBitmap)
                        {


                            // The whole bitmap is copied one-to-one into markRect, since the
                            // source and destination sizes are equal, so nothing is stretched.
                            g.DrawImage(backgroundBitmap,
                                markRect,  // if bounds.width = 20 then src.width = 0-19 
                                0,
                                0,
                                markRect.Width,
                                markRect.Height,
                                GraphicsUnit.Pixel, imageAttributes);
                        }
                    }
                    else
                    {

                        g.DrawImage(drawingBitmap,
                           markRect,  // if bounds.width = 20 then src.width = 0-19 
                            0,
                            0,
                            markRect.Width,
                            markRect.Height,
                            GraphicsUnit.Pixel, imageAttributes);
                    }
                }
            }

        }

        /// <summary>
        /// Builds the control-space rectangle that covers both heads. Each head adds its two side
        /// tips and its end point, or four box corners for circle, square and diamond heads, so
        /// both shaft ends always lie inside the rectangle.
        /// </summary>
        private Rectangle GetDisplayRectangle(A.MB args)
        {
            Point[] headPoints1 = GetHeadPoints(args.PageDisplay, StartPoint, EndPoint, StartHeadAngle, StartHeadLength, StartHeadType);
            Point[] headPoints2 = GetHeadPoints(args.PageDisplay, EndPoint, StartPoint, EndHeadAngle, EndHeadLength, EndHeadType);

            Point[] inclusiveBoundsPoints = new Point[headPoints1.Length + headPoints2.Length];
            int inclusiveIndex = 0;
            for (int i = 0; i < headPoints1.Length; i++)
                inclusiveBoundsPoints[inclusiveIndex++] = headPoints1[i];
            for (int i = 0; i < headPoints2.Length; i++)
                inclusiveBoundsPoints[inclusiveIndex++] = headPoints2[i];

            // A min/max scan: it starts from the first point and widens to take in every other
            // point.
            int left = inclusiveBoundsPoints[0].X;
            int top = inclusiveBoundsPoints[0].Y;
            int right = left;
            int bottom = top;
            for (int i = 1; i < inclusiveBoundsPoints.Length; i++)
            {
                left = Math.Min(left, inclusiveBoundsPoints[i].X);
                top = Math.Min(top, inclusiveBoundsPoints[i].Y);
                right = Math.Max(right, inclusiveBoundsPoints[i].X);
                bottom = Math.Max(bottom, inclusiveBoundsPoints[i].Y);
            }

            // Worked example for the padding below: a width that converts to 2 display pixels
            // pushes each edge out by 6 pixels, which leaves room for the pen thickness and caps
            // around the heads.
            int screenThickness = args.PageDisplay.DpiConversion.ConvertDocLengthToVisualControl(Width);
            // Use a fudge factor to make sure we include the entire line
            left -= 3 * screenThickness;
            top -= 3 * screenThickness;
            right += 3 * screenThickness;
            bottom += 3 * screenThickness;

            // The +1 makes both edges inclusive: left 10 and right 19 give a width of 10.
            Rectangle markRect = new Rectangle(
                        left,
                        top,
                        right - left + 1,
                        bottom - top + 1);
            return markRect;
        }

        /// <summary>
        /// Returns display points whose bounding box covers one head at mainPoint. The side tips
        /// are found in document space by rotating the mainPoint-to-otherPoint direction by plus
        /// and minus the angle and stepping length from mainPoint. They are then converted to
        /// control coordinates.
        /// </summary>
        internal static Point[] GetHeadPoints(A.MBPageDisplay pageDisplay, ImGearPoint mainPoint, ImGearPoint otherPoint, int angle, int length, ImGearARTLineHeadType type)
        {
            ImGearPoint[] headSidePoints = new ImGearPoint[] { mainPoint, otherPoint };
            ImGearPoint[] headDisplaySidePoints1 = GetHeadPoints(
                headSidePoints,
                angle * Math.PI / 180.0,
                0,
                length);
            ImGearPoint[] headDisplaySidePoints2 = GetHeadPoints(
                headSidePoints,
                -angle * Math.PI / 180.0,
                0,
                length);
            // A slash uses angle + 180 for its second side, so the two tips lie on opposite sides
            // of mainPoint along one straight stroke.
            if (type == ImGearARTLineHeadType.SLASH)
            {
                headDisplaySidePoints2 = GetHeadPoints(
                   headSidePoints,
                   (angle + 180) * Math.PI / 180.0,
                   0,
                   length);
            }
            else if (type == ImGearARTLineHeadType.CIRCLE ||
                    type == ImGearARTLineHeadType.SQUARE ||
                    type == ImGearARTLineHeadType.DIAMOND)
            {
                // Shape heads are boxed directly in display space around the end point: half the
                // converted length for circle and square, and length / √2 for diamond. Example: a
                // length that converts to 20 px gives a 20 by 20 box for a circle, and a 28 by 28
                // box for a diamond, since round(20 / 1.414) = 14.
                int displayDiameter = pageDisplay.DpiConversion.ConvertDocLengthToVisualControl(length);
                int displayLength = displayDiameter;
                Point displayMainPoint = pageDisplay.DpiConversion.ConvertDocPointToVisualControl(mainPoint);
                if (type == ImGearARTLineHeadType.DIAMOND)
                {
                    displayLength = (int)Math.Round(displayDiameter / Math.Sqrt(2));
                }
                else
                {
                    displayLength = displayDiameter / 2;
                }
                Rectangle displayRectangle
                    = new Rectangle()
                    {
                        X = displayMainPoint.X - displayLength,
                        Y = displayMainPoint.Y - displayLength,
                        Width = 2 * displayLength,
                        Height = 2 * displayLength,
                    };
                // The four box corners stand in for the shape, so its whole outline is covered.
                return new Point[]{
                                                         new Point(displayRectangle.X, displayRectangle.Y),
                                                         new Point(displayRectangle.X,displayRectangle.Bottom), 
                                                         new Point(displayRectangle.Right, displayRectangle.Bottom),
                                                         new Point(displayRectangle.Right, displayRectangle.Top)};
            }
            // Every other type, NONE included, returns the two side tips and the end point itself,
            // so they widen the rectangle even when no head is drawn.
            return new Point[]{
                                                     pageDisplay.DpiConversion.ConvertDocPointToVisualControl(headDisplaySidePoints1[0]),
                                                     pageDisplay.DpiConversion.ConvertDocPointToVisualControl(mainPoint),
                                                     pageDisplay.DpiConversion.ConvertDocPointToVisualControl(headDisplaySidePoints2[0])};
        }


        #region Mark drawing support

        /// <summary>
        /// Draws both heads and then the shaft onto g, with every point converted to display space
        /// and shifted by offSetPoint. Heads go first because DrawHead may move the end point it
        /// receives, and the shaft is then drawn between the moved points.
        /// </summary>
        private void DrawLineOnGraphics(A.MB markDrawOnGraphicsArgs, Graphics g, Point offSetPoint)
        {
            ImGearPoint startPoint = StartPoint;
            ImGearPoint endPoint = EndPoint;
            
            float width = (float)markDrawOnGraphicsArgs.PageDisplay.DpiConversion.ConvertDocLengthToVisualControl(Width);
            // Alpha is fixed at 255 here; Draw applies transparency later through the color
            // matrix.
            Color foregroundColor = markDrawOnGraphicsArgs.CreateColor(255,Color.Red,Color.Green,Color.Blue );
            Pen foregroundPen = new Pen(foregroundColor, width);
            ImGearARTBorder.DASHSTYLE(foregroundPen, Style);
            // Set cap and join styles
            ImGearARTCapStyle capStyle = CapStyle ;
            // Cap styles other than Flat and Round leave the pen's default caps, join and dash
            // cap.
            switch (capStyle) 
            {
                case ImGearARTCapStyle.Flat:
                    foregroundPen.StartCap = LineCap.Flat;
                    foregroundPen.EndCap = LineCap.Flat;
                    foregroundPen.LineJoin = LineJoin.Miter;
                    foregroundPen.DashCap = DashCap.Flat;
                    break;
                case ImGearARTCapStyle.Round:
                    foregroundPen.StartCap = LineCap.Round;
                    foregroundPen.EndCap = LineCap.Round;
                    foregroundPen.LineJoin = LineJoin.Round;
                    foregroundPen.DashCap = DashCap.Round;
                    break;
            }
            // Black is only a placeholder. When HeadFillColor is null the brush stays null, and
            // filled head types are drawn as outlines only.
            Color backgroundColor = System.Drawing.Color.Black;
            Brush backgroundBrush = null;
            if (HeadFillColor != null)
            {
                backgroundColor = markDrawOnGraphicsArgs.CreateColor(255,HeadFillColor.Red, HeadFillColor.Green, HeadFillColor.Blue);
                backgroundBrush = new SolidBrush(backgroundColor);
            }

            // Each head receives its end point by ref and may pull it back along the shaft. The
            // end head then takes its direction from the possibly moved start point, which still
            // lies on the same line.
            if (_line.StartHead != null)
            {
                // At zero width the pen is withheld, so heads are filled but not outlined.
                DrawHead(ref startPoint, endPoint, StartHeadAngle, StartHeadLength, StartHeadType, g, Width != 0 ? foregroundPen : null, foregroundColor, backgroundBrush,
                    markDrawOnGraphicsArgs, offSetPoint);
            }
            if (_line.EndHead != null)
            {
                DrawHead(ref endPoint, startPoint, EndHeadAngle, EndHeadLength, EndHeadType, g, Width != 0 ? foregroundPen : null, foregroundColor, backgroundBrush,
                    markDrawOnGraphicsArgs, offSetPoint);
            }

            // The shaft is drawn between the possibly shortened end points, so it stops at the
            // base of a filled head.
            if (Width != 0)
            {
                // Convert to the display space before drawing
                Point displayStartPoint = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay,
                    startPoint, offSetPoint);
                Point displayEndPoint = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay,
                    endPoint, offSetPoint);
                g.DrawLine(foregroundPen, displayStartPoint.X, displayStartPoint.Y, displayEndPoint.X, displayEndPoint.Y);
            }
        }

        
        /// <summary>
        /// Draws one head at p1, with its sides opening back toward p2, in display space with
        /// offSetPoint subtracted. SOLID, POINTER_SOLID and OPEN with an angle below 90 move p1
        /// back along the shaft, by length or by length / 2 for POINTER_SOLID. The caller then
        /// draws the shaft only to the head's base. A null pen skips outlines and a null brush
        /// skips fills.
        /// </summary>
        internal static void DrawHead(ref ImGearPoint p1, ImGearPoint p2, int angle, int length,
            ImGearARTLineHeadType headType,
            Graphics graphics, Pen foregroundPen, Color foreground, Brush background,
            A.MB markDrawOnGraphicsArgs, Point offSetPoint)
        {
            ImGearPoint[] pointsArray = new ImGearPoint[2];
            pointsArray[0] = p1; pointsArray[1] = p2;

            // Tip of the first head side. Example: p1 (0,0), p2 (100,0), angle 30 and length 20
            // give (17,10), while −30 gives (17,−9), because +0.5 followed by truncation rounds
            // negatives toward zero.
            ImGearPoint[] pointsArray1 = GetHeadPoints(pointsArray, angle * Math.PI / 180.0, 0, length);

            Point[] points = new Point[3];
            switch (headType)
            {
                // An open V drawn as a polyline through one side tip, p1 and the other side tip.
                // p1 is not moved, so the shaft runs all the way to the tip.
                case ImGearARTLineHeadType.POINTER:// pointer
                    points[0] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray1[0], offSetPoint);
                    points[1] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);
                    ImGearPoint[] tempImGearPoints1 = GetHeadPoints(pointsArray, -angle * Math.PI / 180.0, 0, length);
                    points[2] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, tempImGearPoints1[0], offSetPoint);
                    if (foregroundPen != null)
                        graphics.DrawLines(foregroundPen, points);
                    break;
                // A triangle through both side tips and the tip p1, filled first and then
                // outlined. p1 then moves back by the full length.
                case ImGearARTLineHeadType.SOLID:// solid
                    ImGearPoint[] points1 = GetHeadPoints(pointsArray, 0, 0, length);
                    points[0] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray1[0], offSetPoint);
                    ImGearPoint[] points11 = GetHeadPoints(pointsArray, -angle * Math.PI / 180.0, 0, length);
                    points[1] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, points11[0], offSetPoint);
                    points[2] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);

                    p1 = points1[0];
                    if (background != null)
                        graphics.FillPolygon(background, points);
                    if (foregroundPen != null)
                        graphics.DrawPolygon(foregroundPen, points);
                    break;
                // The same triangle as SOLID, but outlined only.
                case ImGearARTLineHeadType.OPEN: 
                    ImGearPoint[] points2 = GetHeadPoints(pointsArray, 0, 0, length);
                    points[0] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray1[0], offSetPoint);
                    ImGearPoint[] tempImGearPoints = GetHeadPoints(pointsArray, -angle * Math.PI / 180.0, 0, length);
                    points[1] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, tempImGearPoints[0], offSetPoint);
                    points[2] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);

                    // If the head angle is less than 90 degrees, the body should also be set to the origin.
                    if (angle < 90)
                        p1 = points2[0];

                    if (foregroundPen != null)
                        graphics.DrawPolygon(foregroundPen, points);
                    break;
                    
                // A four-point arrow: side tip, a notch half the head length back from the tip,
                // the other side tip, then the tip itself.
                case ImGearARTLineHeadType.POINTER_SOLID: 
                    ImGearPoint[] points3 = GetHeadPoints(pointsArray, 0, 0, length / 2);
                    points = new Point[4];
                    points[0] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray1[0], offSetPoint);
                    points[1] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, points3[0], offSetPoint);
                    ImGearPoint[] points31 = GetHeadPoints(pointsArray, -angle * Math.PI / 180.0, 0, length);
                    points[2] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, points31[0], offSetPoint);
                    points[3] = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);
                    // Body needs to be offset so the next body side point (based of the angle), aligns with the source point
                    p1 = points3[0];
                    if (background != null)
                        graphics.FillPolygon(background, points);
                    if (foregroundPen != null)
                        graphics.DrawPolygon(foregroundPen, points);
                    break;
                // Worked in display space: the points are converted first, and the side tip is
                // rebuilt with the converted length. The stroke then runs from the midpoint
                // between that tip and p1 to the mirror of that midpoint through p1, giving a
                // slash of the head length centred on p1.
                case ImGearARTLineHeadType.SLASH:
                    // Convert the points to display space first
                    int displayLength = markDrawOnGraphicsArgs.PageDisplay.DpiConversion.ConvertDocLengthToVisualControl(length);
                    Point displayP1 = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray[0], offSetPoint);
                    Point displayP2 = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, pointsArray[1], offSetPoint);
                    Point displayP1SideSlash2 = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);
                    ImGearPoint displayP1ImGearPoint = new ImGearPoint(displayP1.X, displayP1.Y);
                    ImGearPoint displayP2ImGearPoint = new ImGearPoint(displayP2.X, displayP2.Y);
                    pointsArray[0] = displayP1ImGearPoint;
                    pointsArray[1] = displayP2ImGearPoint;
                    pointsArray1 = GetHeadPoints(pointsArray, angle * Math.PI / 180.0, 0, displayLength);
                    ImGearPoint[] points311 = GetHeadPoints(pointsArray, -angle * Math.PI / 180.0, 0, displayLength);

                    // Translate the points
                    ImGearPoint  translatedSlashSide2HeadPoint= new ImGearPoint((3 * displayP1SideSlash2.X-pointsArray1[0].X)/2 , (3 * displayP1SideSlash2.Y-pointsArray1[0].Y)/2);
                    // Example: with p1 at (50,50) and the side tip at (60,50), the stroke runs
                    // from (55,50) to (45,50).
                    Point  translatedSlashSide2HeadPointPoint= new Point ((3 * displayP1SideSlash2.X-pointsArray1[0].X)/2 , (3 * displayP1SideSlash2.Y-pointsArray1[0].Y)/2);
                    Point translatedSlashSide1HeadPointPoint = new Point((pointsArray1[0].X + displayP1SideSlash2.X) / 2, (pointsArray1[0].Y + displayP1SideSlash2.Y) / 2);
                    points311[0] = translatedSlashSide2HeadPoint;
                    pointsArray1[0] = new ImGearPoint((pointsArray1[0].X + displayP1SideSlash2.X) / 2, (pointsArray1[0].Y + displayP1SideSlash2.Y) / 2);

                    points = new Point[2];
                    points[0].X = translatedSlashSide1HeadPointPoint.X;
                    points[0].Y = translatedSlashSide1HeadPointPoint.Y;
                    points[1].X = translatedSlashSide2HeadPointPoint.X;
                    points[1].Y = translatedSlashSide2HeadPointPoint.Y;
                    if (foregroundPen != null)
                        graphics.DrawLines(foregroundPen, points);
                    break;
                // Square and circle share one box of the converted length, centred on p1. They are
                // outlined only and never filled, and p1 is left in place. Example: 20 px at
                // (50,50) gives (40,40,20,20).
                case ImGearARTLineHeadType.SQUARE:
                case ImGearARTLineHeadType.CIRCLE:
                    int displayDiameter = markDrawOnGraphicsArgs.PageDisplay.DpiConversion.ConvertDocLengthToVisualControl(length);
                    Point displayMainPoint = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);
                    Rectangle displayRectangle
                        = new Rectangle()
                        {
                            X = displayMainPoint.X - displayDiameter / 2,
                            Y = displayMainPoint.Y - displayDiameter / 2,
                            Width = displayDiameter,
                            Height = displayDiameter
                        };
                    if (foregroundPen != null)
                    {
                        if (headType == ImGearARTLineHeadType.CIRCLE)
                        {
                            graphics.DrawEllipse(foregroundPen, displayRectangle);
                        }
                        else if (headType == ImGearARTLineHeadType.SQUARE)
                        {
                            graphics.DrawRectangle(foregroundPen, displayRectangle);
                        }
                    }
                    break;
                // A diamond with half-diagonal length / √2 in display pixels, so each side is
                // about the converted length. It is outlined only, and p1 is left in place.
                case ImGearARTLineHeadType.DIAMOND:
                    Point displayMainPoint1 = ConvertToDisplayPoint(markDrawOnGraphicsArgs.PageDisplay, p1, offSetPoint);
                    Point mainPoint = new Point(displayMainPoint1.X,displayMainPoint1.Y);
                    int displayLength1 = markDrawOnGraphicsArgs.PageDisplay.DpiConversion.ConvertDocLengthToVisualControl(length);
                    displayLength1 = (int)Math.Round(displayLength1 / Math.Sqrt(2));
                    Point[] tempPoints = new Point[]{
                                                     new Point(mainPoint.X-displayLength1,mainPoint.Y),
                                                     new Point(mainPoint.X, mainPoint.Y+ displayLength1), 
                                                     new Point(mainPoint.X+displayLength1, mainPoint.Y),
                                                     new Point(mainPoint.X, mainPoint.Y-displayLength1)};
                    if (foregroundPen != null)
                        graphics.DrawPolygon(foregroundPen, tempPoints);
                break;
              // Draws nothing and leaves p1 alone, so the shaft reaches the end point.
              case ImGearARTLineHeadType.NONE:
                  break;
            }
        }

        /// <summary>
        /// Converts a document point to control coordinates and subtracts the bitmap origin;
        /// callers drawing straight onto the target pass (0,0).
        /// </summary>
        private static Point ConvertToDisplayPoint(A.MBPageDisplay pageDisplay, ImGearPoint p, Point offsetPoint)
        {
            Point p1 = pageDisplay.DpiConversion.ConvertDocPointToVisualControl(p);
            p1.X = p1.X - offsetPoint.X;
            p1.Y = p1.Y - offsetPoint.Y;
            return p1;
        }

        /// <summary>
        /// Delegates to the supplied renderer; with a null renderer this does nothing.
        /// </summary>
        internal override void Draw(A.IMarkRenderer markHitTest, A.K accessRights, A.G allowedModificationMode)
        {
            if (markHitTest != null)
            {
                markHitTest.Draw(this, accessRights, allowedModificationMode);
            }
        }

        /// <summary>
        /// Geometry helper for all head shapes. It takes the direction from dPoints[0] to
        /// dPoints[1], rotates it by rotateAngle radians, and returns two points at distance length
        /// on either side of dPoints[headStyle] along that direction. Every call in this class
        /// passes 0 for headStyle and uses only the first result.
        /// </summary>
        internal static ImGearPoint[] GetHeadPoints(ImGearPoint[] dPoints, double rotateAngle, int headStyle, int length)
        {
            ImGearPoint[] pointArray = new ImGearPoint[2];
            double deltaDxD;
            double deltaDyD;
            double angleD;
            double deltaYD = (double)(dPoints[1].Y - dPoints[0].Y);
            double deltaXD = (double)(dPoints[1].X - dPoints[0].X);
            // headStyle indexes dPoints, so only 0 and 1 are valid.
            int endX = dPoints[headStyle].X;
            int endY = dPoints[headStyle].Y;

            // Coincident points have no direction, so both results collapse onto the anchor, and
            // heads that rely on a direction shrink to it.
            if ((deltaXD == 0) && (deltaYD == 0))
            {
                pointArray[0].X = pointArray[1].X = endX;
                pointArray[0].Y = pointArray[1].Y = endY;
                return pointArray;
            }

            // Atan2 covers every quadrant and handles a vertical line (deltaX of 0) without
            // dividing.
            angleD = Math.Atan2((double)deltaYD, (double)deltaXD) + rotateAngle;

            deltaDxD = Math.Cos(angleD);
            deltaDyD = Math.Sin(angleD);

            // +0.5 followed by an int cast rounds positive offsets to the nearest whole number,
            // but moves negative ones toward zero: 10.4 gives 10 and −9.6 gives −9.
            pointArray[0].X = endX + (int)((double)length * deltaDxD + 0.5);
            pointArray[0].Y = endY + (int)((double)length * deltaDyD + 0.5);

            // The second point mirrors the first through the anchor.
            pointArray[1].X = endX - (int)((double)length * deltaDxD + 0.5);
            pointArray[1].Y = endY - (int)((double)length * deltaDyD + 0.5);
            return pointArray;
        }
        #endregion

        /// <summary>
        /// Overwrites only the record's type field. WriteToXml later picks the points block or the
        /// arrow block from this value.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType markType)
        {
            _line.Mark.Type = (int)markType;
        }

        /// <summary>
        /// Hit testing goes to the page-wide renderer; without one, every point counts as outside.
        /// </summary>
        internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint hitPoint, A.K accessRights,
            A.G allowedModificationMode, bool isFirstClickForSelectMarkProcess)
        {
            if (ImGearARTPage.MarkRenderer != null )
            {
                return ImGearARTPage.MarkRenderer.HitTest(this , hitPoint, accessRights, allowedModificationMode, isFirstClickForSelectMarkProcess);
            }
            else
            {
                return ImGearARTMarkHitTest.OUTSIDE;
            }
        }

        /// <summary>
        /// The Move method moves a ARTMark by offsetX in the X direction and offsetY in the Y direction.
        /// </summary>
        /// <param name="offsetX">number of pixels by which to move mark in the X-direction. </param>
        /// <param name="offsetY">number of pixels by which to move mark in the Y-direction. </param>
        public override void Move(int offsetX, int offsetY)
        {
            // Needs Move rights only. The points are changed directly in the record, not through
            // the setters, so there is no Resize check and the notifications carry no old or new
            // values.
            CheckAccess(ImGearARTAccessRights.Move);

            _line.Bounds.X += offsetX ;
            _line.Bounds.Y += offsetY ;

            // Every stored point is shifted by the same amount, so the line keeps its shape, and
            // Bounds, derived from the points, moves with them.
            foreach (ImGearARTXMLpoint point in _line.Points)
            {
                point.X = point.X + offsetX;
                point.Y = point.Y + offsetY;
            }
            // A zero move writes the same values back and raises nothing.
            if ((offsetX != 0) || (offsetY != 0))
            {
                OnPropertyChanged(PropertyName.StartPointPropertyName);
                OnPropertyChanged(PropertyName.EndPointPropertyName);
                A.ILineMarkChangeTracker markDataInfo = _line.Mark.InternalData as A.ILineMarkChangeTracker;
                if (markDataInfo != null)
                {
                    markDataInfo.IsPointChanged = true;
                }
                OnMarkMoved(offsetX,offsetY);
            }
        }

        /// <summary>
        /// Rotate mark around the specified center with the specified angle. 
        /// </summary> 
        /// <param name="center">The coordinates about which to perform the rotation.</param>
        /// <param name="rotationAngle">The angle by which to rotate the mark. This can be one of the values from ImGearRotationValues. </param> 
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Only the two end points are transformed, through their setters between BeginChange
            // and EndChange. Head angles and lengths need no change, because heads are drawn
            // relative to the shaft.
            bool flagHighLighter = BeginChange();            
            StartPoint = RotatePointCounterClockwise(center, A.F.CreatePoint(_line.Points[0]), rotationAngle);
            EndPoint = RotatePointCounterClockwise(center, A.F.CreatePoint(_line.Points[1]), rotationAngle);
            EndChange();            
            OnMarkRotated(center , rotationAngle);
        }


        /// <summary>
        /// Flip mark around the specified center with the specified flip mode. 
        /// </summary>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            // A flip mirrors both end points. Each head is drawn from its own end toward the
            // other, so it follows without change.
            BeginChange();            
            StartPoint = FlipPoint(center, A.F.CreatePoint(_line.Points[0]), flipMode);
            EndPoint = FlipPoint(center, A.F.CreatePoint(_line.Points[1]), flipMode);
            bool headFlipped = EndChange();
            OnMarkFlipped(center , flipMode);
        }

        /// <summary>
        /// Scales the mark by the specified factors.
        /// </summary>
        /// <param name="scaleX"> double - Scaling value to be applied in the x direction.</param>
        /// <param name="scaleY"> double - Scaling value to be applied in the y direction. </param>    
        public override void Scale(double scaleX, double scaleY)
        {
            // Head lengths and width are scaled with EnlargeLine from the same factors as the
            // points. EndChange runs only when BeginChange returned true, while OnMarkScaled runs
            // in every case.
            bool pointFlag = BeginChange();
            StartPoint = ScalePoint(A.F.CreatePoint(_line.Points[0]), scaleX, scaleY);
            EndPoint = ScalePoint(A.F.CreatePoint(_line.Points[1]), scaleX, scaleY);
            if (_line.StartHead != null)
            {
                StartHeadLength = EnlargeLine(_line.StartHead.Length, scaleX, scaleY);
            }
            if (_line.EndHead != null)
            {
                EndHeadLength = EnlargeLine(_line.EndHead.Length, scaleX, scaleY);
            }
            if (_line.Line != null)
            {
                Width = EnlargeLine(_line.Line.Width, scaleX, scaleY);
            }
            if (pointFlag)
            {
                bool changedHead = EndChange();
            }
            OnMarkScaled(scaleX , scaleY);
        }

        /// <summary>
        /// Get mark bound rectangle that mark need to be refreshed if mark changed
        /// </summary>
        /// <param name="pageDisplay">the page display that mark to draw on</param>        
        /// <returns>The render bound rectangle</returns>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Feeds the helper both end points with width and cap style in each direction, each
            // head that is present with its geometry, and the selection points with Bounds. It
            // then returns the result of C.
            A.N bhelper = new A.N(pageDisplay);
            bhelper.F(this.StartPoint, this.EndPoint, this.Width, this.CapStyle);
            bhelper.F(this.EndPoint, this.StartPoint, this.Width, this.CapStyle);
            // Round caps pair with a round join; any other cap style passes a join value of 0.
            ImGearARTJoinStyle joinStyle = CapStyle == ImGearARTCapStyle.Round ?
                                             ImGearARTJoinStyle.Round : 0;
            if (_line.StartHead != null)
            {
                bhelper.E(
                                                StartPoint,
                                                EndPoint,
                                                 StartHeadType,
                                                StartHeadLength,
                                                StartHeadAngle,
                                                Width,
                                                CapStyle,
                                                joinStyle);
            }
            if (_line.EndHead != null)
            {
                bhelper.E(
                                                EndPoint,
                                                StartPoint,
                                                EndHeadType,
                                                EndHeadLength,
                                                EndHeadAngle,
                                                Width,
                                                CapStyle,
                                                joinStyle);
            }
            bhelper.H(
                                SelectionType, SelectionPoints,
                                4, Bounds, 4);

            return bhelper.C();
        }
        
        #region legacy file support

        /// <summary>
        /// get binary representation of the ART Mark
        /// </summary>        
        internal override void ResetState()
        {            
            // Rebuilds the stored bounds from the current points, which the point setters do not
            // update, so WriteToXml and saved state see fresh bounds.
            if (_line != null)
            {
                _line.Bounds = A.F.CreateXMLRect(Bounds);
            }
            if (_line != null && _line.Mark !=null)
            {
                // The result of RC becomes the mark's user data before XC is applied to the mark.
                _line.Mark.UserData = RC();
                XC(_line.Mark);
            }
        }
                
        /// <summary>
        ///  Read mark data from mark structure created from file reading
        /// </summary>
        /// <param name="pageDisplay">the page display context</param>
        [CLSCompliant(false)]
        internal override void ApplyState(A.NB pageDisplay)
        {
            // m_UserData is cleared first. TC and VC run only when the record has a mark whose
            // user data array is non-null and non-empty.
            m_UserData = null;            
            if (_line != null)
            {
                if (_line.Mark != null && _line.Mark.UserData !=null )
                {
                        if (_line.Mark.UserData.Length > 0)
                        {
                            TC(_line.Mark.UserData);
                            VC(_line.Mark);
                        }     
                }            
            }
        }

        #endregion

    }
}
