/*
 * Applies pixelate and mosaic effects to an image, choosing a processor class by bits per channel
 * and running it, then returns the same image object. For mosaic, MosaicProcessor first marks cell
 * borders in a boolean mask of C*D entries. The marks are either polar (rays and rings around a
 * center) or rectangular (jittered bands). It then blends every pixel with a border or fill colour
 * chosen by that mask and, if enabled, shades pixels by comparing samples from nearby rows.
 * MosaicProcessor8, 16 and 32 supply the per-type FillRow and ApplyShadowRow, and the mask must be
 * complete before FillRow runs.
 */
using System;
using System.Resources;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    internal class PixelateAndMosaic
    {
        public PixelateAndMosaic()
        {
        }

/// <summary>
/// Depths other than 8, 16 or 32 leave processor null, so nothing runs. Otherwise the matching XYD
/// subclass is built and RH is called on it.
/// </summary>
public static ImGearDIB A (ImGearDIB image, ImGearPixelateFillParams fillParams, ImGearPixelateCellParams cellParams, ImGearPixelateBorderParams borderParams, int firstChannel, int lastChannel, IImGearRectangle rect)
{
    Annotations.Model.AlignedDib dib = (Annotations.Model.AlignedDib) image;
    XYD processor = null;
    switch (dib.BitsPerChannel)
    {
        case 8:
            // Processing 888-bit image
            processor = new  YYD (dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect );
            break;

        case 16:
            // Processing 161616-bit image
            processor = new  ZYD (dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect );
            break;

        case 32:
            // Processing 323232-bit image
            processor = new  AZD (dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect );
            break;

        }

    if (processor!=null)
        processor.RH ();
    return dib;
}

/// <summary>
/// Uses the same depth dispatch as A and passes seed on to the MosaicProcessor constructor.
/// Unsupported depths skip processing.
/// </summary>
public static ImGearDIB B (ImGearDIB image, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams, ImGearMosaicBorderParams borderParams, 
	ImGearMosaicShadowParams shadowParams, double seed, int firstChannel, int lastChannel, IImGearRectangle rect)
{
    Annotations.Model.AlignedDib dib = (Annotations.Model.AlignedDib) image;
    MosaicProcessor processor = null;
    switch (dib.BitsPerChannel)
    {
        case 8:
            // Processing 888-bit image
            processor = new MosaicProcessor8 (dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect);
            break;

        case 16:
            // Processing 161616-bit image
            processor = new MosaicProcessor16 (dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect);
            break;

        case 32:
            // Processing 323232-bit image
            processor = new MosaicProcessor32 (dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect);
            break;

        }

    if (processor!=null)
        processor.Process ();
    return dib;
}

/// <summary>
/// Builds smartMask, runs FillRow for every row, then runs the optional shadow pass. Subclasses
/// override only these two per-row steps.
/// </summary>
internal class MosaicProcessor: MosaicProcessorBase
{
    // Smart masking mask array
    protected bool[] smartMask = null;
    /// <summary>
    /// A disk-shaped stamp of brushSize by brushSize cells. PrepareBrush rebuilds it for each line
    /// width, and StampBrush ORs it into smartMask.
    /// </summary>
    protected bool[] brushMask = null;
    private int brushSize = 0;

    // Area
    protected double areaX = 0;
    protected double areaY = 0;
    protected double areaSize = 20;
    // Area scale 
    protected double areaScale = 1;
    /// <summary>
    /// Pre-multiplying lets FillRow blend with one multiply-add. Colour 200 at opacity 0.25 stores
    /// 50 here with borderKeep 0.75, so a pixel of 100 becomes 125.
    /// </summary>
    protected double[] borderColor; // Border, multiplied on alpha
    protected double borderKeep; // Border, (1-alpha) multiplier of the pixel
    protected double[] fillColor; // Fill, multiplied on alpha
    protected double fillKeep; // Fill, (1-alpha) multiplier of the pixel
    protected double shadowFactor; // Shadow intensity factor

    // Random Number
    private SmoothingFilter random;

    public MosaicProcessor (Annotations.Model.AlignedDib dib, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams, ImGearMosaicBorderParams borderParams, 
        ImGearMosaicShadowParams shadowParams, double seed, int firstChannel, int lastChannel, IImGearRectangle rect) : base( dib, fillParams, cellParams, borderParams, shadowParams, firstChannel, lastChannel, rect)
    {
        // One flag per pixel, row-major with C entries per row; true marks a border pixel.
        smartMask = new bool[C*D];
        System.Array.Clear(smartMask, 0, smartMask.Length);
        borderColor = new double[OD.Color.ChannelCount];
        borderKeep = 1-OD.Opacity;
        // Colours are read per channel with the image's signedness, so signed colour values keep
        // their sign before being scaled by opacity.
        for( int i=0; i<borderColor.Length; i++)
            borderColor[i] = GetChannelValue ( OD.Color, i, dib.Signed)*OD.Opacity;
        fillColor = new double[MD.Color.ChannelCount];
        fillKeep = 1-MD.Opacity;
        for( int i=0; i<fillColor.Length; i++)
            fillColor[i] = GetChannelValue ( MD.Color, i, dib.Signed)*MD.Opacity;
        random = new SmoothingFilter (seed, 1);
    }

    /// <summary>
    /// Returns one channel of pixel.A widened to int. For 8 and 16 bits it reads sbyte or short
    /// when signed is true; any other depth is read as int[] whatever signed says.
    /// </summary>
    public static int GetChannelValue ( ImGearPixel pixel, int channel, bool signed )
    {
        switch (pixel.BitsPerChannel)
        {
            case 8:
                if (signed) return ((sbyte[]) pixel.A)[channel];
                return ((byte[]) pixel.A)[channel];

            case 16:
                if (signed) return ((short[]) pixel.A)[channel];
                return ((ushort[]) pixel.A)[channel];

            default:
                return ((int[]) pixel.A)[channel];

        }
    }

    // Allocation and initialization of the brush matrix.
    private void PrepareBrush (int size)
    {
        // Prepearing matrix (for border drawing)
        brushMask = new bool[size*size];
        brushSize = size;
        System.Array.Clear ( brushMask, 0, brushMask.Length );

        // Seting up matrix
        int radius = size/2;
        // Fills a disk with the midpoint circle method. offset and radius trace one octant, and
        // each step fills the horizontal spans that the octant point mirrors to.
        int offset = 0;
        int decision = 3-2*radius;
        int centerX = size/2;
        int centerY = size/2;
        // For even sizes the center falls between cells, so the low side of each span reaches one
        // cell further. Size 4 has center 2, and its top row spans columns 1..2.
        int even = (size&1)==1 ? 0 : 1;

        // radius can shrink inside the loop, so the loop ends once offset passes it. For example,
        // size 3 yields a plus shape of five cells with the four corners clear.
        for (; offset<=radius; offset++)
        {
            // Horizontal lines
            for (int x=centerX-offset-even; x<=centerX+offset; x++)
            {
                // These bounds checks keep every span inside the size-by-size grid.
                if (x>=0 && x<size)
                {
                    if (centerY-radius>=0 && centerY-radius<size)  brushMask[(centerY-radius)*size+x] = true;
                    if (centerY+radius-even>=0 && centerY+radius-even<size)  brushMask[(centerY+radius-even)*size+x] = true;
                }
            }

            // Vertical lines
            for (int x=centerX-radius; x<=centerX+radius-even; x++)
            {
                if (x>=0 && x<size)
                {
                    if (centerY-offset-even>=0 && centerY-offset-even<size)  brushMask[(centerY-offset-even)*size+x] = true;
                    if (centerY+offset>=0 && centerY+offset<size)  brushMask[(centerY+offset)*size+x] = true;
                }
            }

            // The decision variable chooses whether the next point keeps the same radius or steps
            // one cell inward.
            if (decision<0) decision += 4*offset + 6;
            else
            {
                decision += 4*(offset - radius) + 10;
                radius--;
            }
        }
    }

    // Draw a line with the aid of the Bresenham algorithm (integer version).
    private void DrawLine (int x, int y, int toX, int toY)
    {
        // Takes length steps, where length is the larger of the two distances. x and y advance
        // separately whenever their own error sum exceeds length, so the longer axis moves on most
        // steps and the shorter one in proportion.
        int errorX=0; int errorY=0; // Error calculation

        int width = toX - x; // Horizontal length
        int height = toY - y; // Vertical length

        // Direction.
        int stepX = width>0 ? 1 : width==0 ? 0 : -1;
        int stepY = height>0 ? 1 : height==0 ? 0 : -1;

        if (width<0) width = -width;
        if (height<0) height = -height;

        int length = width>height ? width : height;

        // The start point is stamped without a bounds check because StampBrush clips the stamp to
        // the mask. Later points outside the mask are skipped.
        StampBrush ( x, y);
        for( int i=length; i>0; i--)
        {
            // Calculate error
            errorX += width;
            errorY += height;
            if (errorX>length) { errorX-=length; x+=stepX; }
            if (errorY>length) { errorY-=length; y+=stepY; }
            if (y>=0 && y < D) if (x>=0 && x < C) StampBrush( x, y);
        }
    }

    // Return random offset depending on the border irregularity.
    private double RandomOffset ()
    {
        double offset;

        // Doubles a PD.Next draw between -OD.Irregularity and OD.Irregularity+1 and passes it
        // through random.Filter. All jitter in both mask styles comes from here.
        offset = random.Filter (2*PD.Next ( -OD.Irregularity, OD.Irregularity+1), 0);

        return offset;
    }

    // Draw sub-cell in the smart mask.
    private void StampBrush (int x, int y)
    {
        // Area of sub-cell must not be less than zero
        int left = x - brushSize/2;
        // Centers the stamp on x,y and clips it to 0..C-1 and 0..D-1. For example, brushSize 5 at
        // x 10 covers columns 8..12.
        int right = left + brushSize - 1;
        int top = y - brushSize/2;
        int bottom = top + brushSize - 1;
        if ( left<0 ) left=0;
        if ( right>=C ) right=C-1;
        if ( top<0 ) top=0;
        if ( bottom>=D ) bottom=D-1;

        int brushRow=0;

        while( top<=bottom )
        {
            int brushIndex=brushRow*brushSize;
            int maskIndex=top*C;
            for( int column=left; column<=right; column++)
            {
                // OR keeps the marks left by earlier stamps and lines.
                smartMask[maskIndex+column] |= brushMask[brushIndex]; 
                brushIndex++;
            }
            top++;
            brushRow++;
        }
    }

    // Smart masking of circular cells.
    private void DrawPolarMask ()
    {
        // right and bottom are the last column and row counted from this.A and this.B.
        int right = this.A+C-1;
        int bottom = this.B+D-1;

        int centerX = (int) ND.PolarCenterX;
        int centerY = (int) ND.PolarCenterY;

        // The largest distance from the polar center to the corners (0,0), (0,bottom),
        // (right,bottom) and (right,0) sets how far rays and rings reach.
        int distance1 = (int) System.Math.Sqrt((double)(centerX*centerX+centerY*centerY));
        int distance2 = (int) System.Math.Sqrt((double)(centerX*centerX+(bottom-centerY)*(bottom-centerY)));
        int distance3 = (int) System.Math.Sqrt((double)((right-centerX)*(right-centerX)+(bottom-centerY)*(bottom-centerY)));
        int distance4 = (int) System.Math.Sqrt((double)((right-centerX)*(right-centerX)+centerY*centerY));
        int maxRadius = distance1<distance2 ? distance2 : distance1;
        if (maxRadius<distance3) maxRadius=distance3;
        if (maxRadius<distance4) maxRadius=distance4;

        int ringRadius = ND.Height;
        double angleStep = ND.Width/100d;
        // Rounds the step so a whole number of steps fills a full turn. ND.Width 50 gives 0.5
        // radians, 12.57 steps truncated to 12, so the step becomes 2π/12 and stepCount 12.
        angleStep = 2*System.Math.PI/((int)(2*System.Math.PI/angleStep));

        int stepCount = (int)(2*System.Math.PI/angleStep);
        if ( OD.Width > 0 )
        {
            // Прорабатываем радиальные линии
            PrepareBrush ( OD.Width );
            // distances[i] is simply i, so each ray advances one pixel per point.
            int[] distances = new int[maxRadius];
            for( int i=0; i<maxRadius; i++) distances[i] = i;
            // spread starts at 0.5 and grows by 4/maxRadius per point, so the jitter scale reaches
            // about 4.5 at the outer end. For example, maxRadius 100 adds 0.04 per point.
            double spreadStep = 1d/maxRadius*4;  // постоянная интерполяции

            for( int step=0; step<stepCount; step++)
            {
                // Ray angles are angleStep*step for stepCount steps around the full turn.
                double sin = System.Math.Sin ( angleStep*step );
                double cos = System.Math.Cos ( angleStep*step );
                double spread = 0.5;

                double prevX = 0;
                double prevY = 0;
                for( int i=0; i<maxRadius; i++)
                {
                    // Считаем на какое значение требуется изменить начальную координату
                    double shift = RandomOffset () * spread;

                    // The shift is applied perpendicular to the ray, along (-sin, cos), the ray
                    // direction turned a quarter turn.
                    double x = distances[i]*cos - shift*sin;
                    double y = distances[i]*sin + shift*cos;

                    // Each ray starts at the center, since prevX and prevY begin at 0, and is
                    // drawn as short segments between consecutive jittered points.
                    DrawLine ( (int)(prevX + ND.PolarCenterX), (int)(prevY + ND.PolarCenterY), (int)(x + ND.PolarCenterX), (int)(y + ND.PolarCenterY));
                    prevX = x;
                    prevY = y;
                    spread = spread + spreadStep;
                }
            }
        }

        if ( OD.Height > 0 )
        {
            // Прорабатываем спиральные линии
            PrepareBrush ( OD.Height );

            // Process calls this method only for Circular and Baroque, so this branch serves
            // Baroque, whose rings use 1-degree steps, 360 per turn.
            if ( ND.Type != ImGearMosaicType.Circular )
            {
                // Задаем шаг приращение угла спирали
                angleStep = System.Math.PI/180;
                stepCount = 360;
            }

            // Each ring point is the previous exact point rotated by angleStep. Jitter goes only
            // into the drawn point, so rounding and noise don't build up around the ring.
            double stepCos = System.Math.Cos (angleStep);
            double stepSin = System.Math.Sin (angleStep);

            // Rings are drawn at radius ND.Height, 2*ND.Height and so on while below maxRadius.
            while( ringRadius<maxRadius)
            {
                double x = ringRadius;
                double y = 0;
                double prevX = ringRadius;
                double prevY = 0;
                for( int step=0; step<stepCount; step++)
                {
                    double nextX = x*stepCos - y*stepSin;
                    double nextY = x*stepSin + y*stepCos;

                    double pointX = nextX + RandomOffset ();
                    double pointY = nextY + RandomOffset ();
                    DrawLine ( (int)(prevX + ND.PolarCenterX), (int)(prevY + ND.PolarCenterY), (int)(pointX + ND.PolarCenterX), (int)(pointY + ND.PolarCenterY));
                    prevX = pointX;
                    prevY = pointY;
                    x = nextX;
                    y = nextY;
                }
                ringRadius = ringRadius + ND.Height;
            }
        }
    }

    // Drawing rectangular lines of smart masking.
    private void DrawRectangularMask ()
    {
        // Рисуем горизонтальные полосы
        if (OD.Height>0)
        {
            // Horizontal bands run every ND.Height rows with brush size OD.Height. Each band is
            // stamped once per column at a separately jittered row, so the line wanders.
            PrepareBrush ( OD.Height );
            for ( int y=0; y<D; y += ND.Height)
            {
                for( int x=0; x<C; x++)
                    StampBrush ( x, y + (int) RandomOffset () );
            }
        }

        // Рисуем вертикальные полосы
        if (OD.Width>0)
        {
            // Vertical bands run every ND.Width columns with brush size OD.Width, jittered per row
            // in the same way.
            PrepareBrush ( OD.Width );
            for ( int x=0; x<C; x += ND.Width)
            {
                for( int y=0; y<D; y++)
                    StampBrush ( x + (int) RandomOffset (), y );
            }
        }
    }

    // Virtual method to fill one line of image according to the smart mask.
    protected virtual void FillRow ( int row )
    {
    }

    // Virtual method to a shadow computation for one line of image.
    protected virtual void ApplyShadowRow ( int row, Array backRow, Array frontRow, int frontOffset, int backOffset )
    {
    }

    // Main method for managing and processing mosaic effect.
    public void Process ()
    {
        // Подготавливаем матрицу smart mask
        if (ND.Type==ImGearMosaicType.Circular || ND.Type==ImGearMosaicType.Baroque) DrawPolarMask ();
        else DrawRectangularMask ( );

        // The mask must be finished before any row is filled, since FillRow reads it for every
        // pixel.
        int row;
        for ( row=0; row<D; row++) FillRow(row);

        if (YD.Enabled)
        {
            // HighResolution halves the shift from 2 to 1. dy picks which buffered row is
            // compared, and dx the column offset.
            int shift = YD.HighResolution ? 1 : 2;
            int dx = 0;
            int dy = 0;
            shadowFactor = 1;
            // create buffers from FB
            ImGearPixelArray[] rows = new ImGearPixelArray[3];
            switch ( YD.Direction )
            {
                case ImGearDirection.Right:
                    dx = 0;
                    dy = +shift;
                    break;
                case ImGearDirection.Bottom:
                    dx = +shift;
                    dy = 0;
                    break;
                case ImGearDirection.Left:
                    dx = 0;
                    dy = -shift;
                    break;
                case ImGearDirection.Top:
                    dx = -shift;
                    dy = 0;
                    break;
                case ImGearDirection.RightBottom:
                    dx = +shift;
                    dy = +shift;
                    // Diagonal directions scale shadowFactor by 0.707 before Intensity is applied.
                    shadowFactor = 0.707;
                    break;
                case ImGearDirection.RightTop:
                    dx = +shift;
                    dy = -shift;
                    shadowFactor = 0.707;
                    break;
                case ImGearDirection.LeftTop:
                    dx = -shift;
                    dy = -shift;
                    shadowFactor = 0.707;
                    break;
                case ImGearDirection.LeftBottom:
                    dx = -shift;
                    dy = +shift;
                    shadowFactor = 0.707;
                    break;
            }

            // At each row, rows[0], rows[1] and rows[2] hold copies of rows row-1, row and row+1,
            // clamped to 0 and D-1; at row 0 they are 0, 0, 1. Each copy is taken before that row
            // is shaded, so shading always compares unshaded values.
            rows[0] = FB.GetRowCopy (0, 0, C );
            rows[1] = FB.GetRowCopy (0, 0, C );

            // Back and front rows sit dy apart in that window. dy 2 compares rows[0] with rows[2],
            // dy -1 compares rows[1] with rows[0], and dy 0 uses rows[0] for both.
            int backIndex = dy<0 ? -dy : 0; 
            // backOffset takes dx/2 before dx is rounded away from zero. dx 2 gives backOffset 1
            // and front offset 1, dx -2 gives -1 and -1, and dx ±1 gives 0 and ±1.
            int backOffset = dx/2;
            if ( dx<0 ) dx = (dx-1)/2;
            else dx = (dx+1)/2;

            shadowFactor *= YD.Intensity;

            for( row=0; row<D; row++)
            {
                // The last row reuses itself as the next row.
                int nextRow = row<D-1 ? row+1 : D-1;
                rows[2] = FB.GetRowCopy ( 0, nextRow, C );
                ApplyShadowRow ( row, rows[backIndex].A,
                        rows[backIndex+dy].A, dx, backOffset );
                // Rotating the buffers means only one new row copy is made per row.
                rows[0] = rows[1];
                rows[1] = rows[2];
            }
        }
    }
}

internal class MosaicProcessor8: MosaicProcessor
{
    private byte[] pixels;

    public MosaicProcessor8 (Annotations.Model.AlignedDib dib, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams, ImGearMosaicBorderParams borderParams, 
        ImGearMosaicShadowParams shadowParams, double seed, int firstChannel, int lastChannel, IImGearRectangle rect) : base( dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect)
    {
        // Samples live in a byte[]; signed images reuse it by casting each byte to sbyte.
        pixels = (byte[]) dib.ImageData;
    }

    protected override void ApplyShadowRow ( int row, Array backRow, Array frontRow, int frontOffset, int backOffset )
    {
        int offset = FB.GetRowOffset ( row );
        byte[] back = (byte[]) backRow;
        byte[] front = (byte[]) frontRow;
        int rowLength = C*I;
        int threshold = YD.Threshold*I;
        frontOffset *= I;
        backOffset *= I;
        bool signed = FB.Signed;

        for ( int x=0; x<rowLength; x+=I, offset+=I )
        {
            int backIndex = x - backOffset;
            int frontIndex = x + frontOffset;
            if ( backIndex<0 ) backIndex = 0;
            else if ( backIndex>=rowLength ) backIndex = rowLength-I;
            if ( frontIndex<0 ) frontIndex = 0;
            else if ( frontIndex>=rowLength ) frontIndex = rowLength-I;

            int backSum = 0;
            int sum = 0;
            int frontSum = 0;
            if ( signed )
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    backSum += (sbyte) back[backIndex+channel];
                    sum += (sbyte) pixels[offset+channel];
                    frontSum += (sbyte) front[frontIndex+channel];
                }
                if ( sum>=threshold )
                {
                    int delta = (int)((frontSum-backSum)*shadowFactor);
                    for ( int channel=J; channel<=K; channel++ )
                    {
                        int value = (sbyte) pixels[offset+channel] + delta;
                        // 129 stored as a byte reads back as sbyte -127, so signed results clamp
                        // to -127..127.
                        if ( value<-127 ) pixels[offset+channel] = 129;
                        else if ( value>127 ) pixels[offset+channel] = 127;
                        else pixels[offset+channel] = (byte) value;
                    }
                }
            }
            else
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    backSum += back[backIndex+channel];
                    sum += pixels[offset+channel];
                    frontSum += front[frontIndex+channel];
                }
                if ( sum>=threshold )
                {
                    int delta = (int)((frontSum-backSum)*shadowFactor);
                    for ( int channel=J; channel<=K; channel++ )
                    {
                        int value = pixels[offset+channel] + delta;
                        // Unsigned results clamp to 0..255.
                        if ( value<0 ) pixels[offset+channel] = 0;
                        else if ( value>255 ) pixels[offset+channel] = 255;
                        else pixels[offset+channel] = (byte) value;
                    }
                }
            }
        }
    }

    protected override void FillRow ( int row )
    {
        // Blends channels J..K of each pixel as pixel*keep + colour, using the border pair where
        // smartMask is set and the fill pair elsewhere. Colours are indexed by channel number, so
        // they need more than K channels. For example, unsigned 100 with fillKeep 0.5 and
        // fillColor 100 becomes 150.
        int offset = FB.GetRowOffset ( row ) + this.A*I;
        int maskIndex = row*C;
        bool signed = FB.Signed;
        for ( int x=0; x<C; x++, offset+=I )
        {
            for ( int channel=J; channel<=K; channel++ )
            {
                if ( signed )
                {
                    // Signed bytes are read as sbyte for the arithmetic and stored back as their
                    // byte pattern.
                    if ( smartMask[maskIndex+x] )
                        pixels[offset+channel] = (byte)(sbyte)((sbyte) pixels[offset+channel]*borderKeep + borderColor[channel]);
                    else
                        pixels[offset+channel] = (byte)(sbyte)((sbyte) pixels[offset+channel]*fillKeep + fillColor[channel]);
                }
                else if ( smartMask[maskIndex+x] )
                    pixels[offset+channel] = (byte)(pixels[offset+channel]*borderKeep + borderColor[channel]);
                else
                    pixels[offset+channel] = (byte)(pixels[offset+channel]*fillKeep + fillColor[channel]);
            }
        }
    }
}

internal class MosaicProcessor16: MosaicProcessor
{
    private short[] pixels;

    public MosaicProcessor16 (Annotations.Model.AlignedDib dib, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams, ImGearMosaicBorderParams borderParams, 
        ImGearMosaicShadowParams shadowParams, double seed, int firstChannel, int lastChannel, IImGearRectangle rect) : base( dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect)
    {
        // Samples live in a short[]; unsigned images read them through ushort casts.
        pixels = (short[]) dib.ImageData;
    }

    protected override void ApplyShadowRow ( int row, Array backRow, Array frontRow, int frontOffset, int backOffset )
    {
        // Shades the same way as MosaicProcessor8. Signed results clamp to -32767..32767.
        int offset = FB.GetRowOffset ( row );
        short[] back = (short[]) backRow;
        short[] front = (short[]) frontRow;
        int rowLength = C*I;
        int threshold = YD.Threshold*I;
        frontOffset *= I;
        backOffset *= I;
        bool signed = FB.Signed;

        for ( int x=0; x<rowLength; x+=I, offset+=I )
        {
            int backIndex = x - backOffset;
            int frontIndex = x + frontOffset;
            if ( backIndex<0 ) backIndex = 0;
            else if ( backIndex>=rowLength ) backIndex = rowLength-I;
            if ( frontIndex<0 ) frontIndex = 0;
            else if ( frontIndex>=rowLength ) frontIndex = rowLength-I;

            int backSum = 0;
            int sum = 0;
            int frontSum = 0;
            if ( signed )
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    backSum += back[backIndex+channel];
                    sum += pixels[offset+channel];
                    frontSum += front[frontIndex+channel];
                }
                if ( sum>=threshold )
                {
                    int delta = (int)((frontSum-backSum)*shadowFactor);
                    for ( int channel=J; channel<=K; channel++ )
                    {
                        int value = pixels[offset+channel] + delta;
                        if ( value<-32767 ) pixels[offset+channel] = -32767;
                        else if ( value>32767 ) pixels[offset+channel] = 32767;
                        else pixels[offset+channel] = (short) value;
                    }
                }
            }
            else
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    // Unsigned samples are read as ushort, so bit patterns above 32767 count as
                    // positive in the sums.
                    backSum += (ushort) back[backIndex+channel];
                    sum += (ushort) pixels[offset+channel];
                    frontSum += (ushort) front[frontIndex+channel];
                }
                if ( sum>=threshold )
                {
                    int delta = (int)((frontSum-backSum)*shadowFactor);
                    for ( int channel=J; channel<=K; channel++ )
                    {
                        int value = (ushort) pixels[offset+channel] + delta;
                        // Unsigned results clamp to 0..65535, and 65535 is stored as the short bit
                        // pattern for -1.
                        if ( value<0 ) pixels[offset+channel] = 0;
                        else if ( value>65535 ) pixels[offset+channel] = unchecked((short) 65535);
                        else pixels[offset+channel] = (short) value;
                    }
                }
            }
        }
    }

    protected override void FillRow ( int row )
    {
        int offset = FB.GetRowOffset ( row ) + this.A*I;
        int maskIndex = row*C;
        bool signed = FB.Signed;
        for ( int x=0; x<C; x++, offset+=I )
        {
            if ( signed )
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    if ( smartMask[maskIndex+x] )
                        pixels[offset+channel] = (short)(pixels[offset+channel]*borderKeep + borderColor[channel]);
                    else
                        pixels[offset+channel] = (short)(pixels[offset+channel]*fillKeep + fillColor[channel]);
                }
            }
            else
            {
                for ( int channel=J; channel<=K; channel++ )
                {
                    // Routing through ushort makes unsigned values above 32767 blend as positive
                    // before they are stored back as short bits.
                    if ( smartMask[maskIndex+x] )
                        pixels[offset+channel] = (short)(ushort)((ushort) pixels[offset+channel]*borderKeep + borderColor[channel]);
                    else
                        pixels[offset+channel] = (short)(ushort)((ushort) pixels[offset+channel]*fillKeep + fillColor[channel]);
                }
            }
        }
    }
}

internal class MosaicProcessor32: MosaicProcessor
{
    private int[] pixels;

    public MosaicProcessor32 (Annotations.Model.AlignedDib dib, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams, ImGearMosaicBorderParams borderParams, 
        ImGearMosaicShadowParams shadowParams, double seed, int firstChannel, int lastChannel, IImGearRectangle rect) : base( dib, fillParams, cellParams, borderParams, shadowParams, seed, firstChannel, lastChannel, rect)
    {
        // Samples are plain int[] values, with no signed handling at this depth.
        pixels = (int[]) dib.ImageData;
    }

    protected override void ApplyShadowRow ( int row, Array backRow, Array frontRow, int frontOffset, int backOffset )
    {
        // Shades the same way as the narrower depths but uses the stored ints directly, with no
        // signed branch.
        int offset = FB.GetRowOffset ( row );
        int[] back = (int[]) backRow;
        int[] front = (int[]) frontRow;
        int rowLength = C*I;
        int threshold = YD.Threshold*I;
        frontOffset *= I;
        backOffset *= I;

        for ( int x=0; x<rowLength; x+=I, offset+=I )
        {
            int backIndex = x - backOffset;
            int frontIndex = x + frontOffset;
            if ( backIndex<0 ) backIndex = 0;
            else if ( backIndex>=rowLength ) backIndex = rowLength-I;
            if ( frontIndex<0 ) frontIndex = 0;
            else if ( frontIndex>=rowLength ) frontIndex = rowLength-I;

            int backSum = 0;
            int sum = 0;
            int frontSum = 0;
            for ( int channel=J; channel<=K; channel++ )
            {
                backSum += back[backIndex+channel];
                sum += pixels[offset+channel];
                frontSum += front[frontIndex+channel];
            }
            if ( sum>=threshold )
            {
                int delta = (int)((frontSum-backSum)*shadowFactor);
                for ( int channel=J; channel<=K; channel++ )
                {
                    int value = pixels[offset+channel] + delta;
                    if ( value<0 ) pixels[offset+channel] = 0;
                    else if ( value>255 ) pixels[offset+channel] = 255;
                    else pixels[offset+channel] = value;
                }
            }
        }
    }

    protected override void FillRow ( int row )
    {
        int offset = FB.GetRowOffset ( row ) + this.A*I;
        int maskIndex = row*C;
        // Blends the same way as the narrower depths, truncating the double result to int.
        for ( int x=0; x<C; x++, offset+=I )
        {
            for ( int channel=J; channel<=K; channel++ )
            {
                if ( smartMask[maskIndex+x] )
                    pixels[offset+channel] = (int)(pixels[offset+channel]*borderKeep + borderColor[channel]);
                else
                    pixels[offset+channel] = (int)(pixels[offset+channel]*fillKeep + fillColor[channel]);
            }
        }
    }
}
    }
}
