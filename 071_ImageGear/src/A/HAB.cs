/*
 * Wraps one GDI+ Graphics, plus an optional scrollable view, as a drawing target. Fills and image
 * draws go straight to the Graphics, and the device context can be taken out with O and given back
 * with P. Setting the page unit through K may update a per-axis scale, which starts at 1.0, and Q
 * applies that scale to the visible area. AB returns a bitmap stored through its setter, or else
 * looks one up on the Graphics by reflection.
 */
using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
internal class HAB : MBB
{
    private Graphics m_graphics = null;
    private IImGearScrollableView m_view = null;
    private double m_scaleX = 1.0;
    private double m_scaleY = 1.0;
    private Bitmap m_bitmap = null;

    public HAB(Graphics graphics, IImGearScrollableView view)
    {
        this.m_graphics = graphics;
        this.m_view = view;
    }

    public Graphics Z()
    {
        return m_graphics;
    }

    public void J(Color color, int x, int y, int width, int height)
    {
        SolidBrush brush = new SolidBrush(color);
        this.m_graphics.FillRectangle(brush, x, y, width, height);
    }

    public GraphicsUnit K
    {
        get
        {
            return m_graphics.PageUnit;
        }

        set
        {
            // The old clip and visible widths are captured before the unit changes, because the
            // ratio needs them. If the clip width stays the same, the scale is kept. If it changed
            // while the visible width did not, the scale becomes new over old; a clip width going
            // from 800 to 400 gives m_scaleX 0.5.
            float width = m_graphics.ClipBounds.Width;
            float height = m_graphics.ClipBounds.Height;
            float visibleWidth = m_graphics.VisibleClipBounds.Width;
            m_graphics.PageUnit = value;
            if (!(width != m_graphics.ClipBounds.Width))
            {
                return;
            }

            if (visibleWidth == m_graphics.VisibleClipBounds.Width)
            {
                m_scaleX = m_graphics.ClipBounds.Width / width;
                m_scaleY = m_graphics.ClipBounds.Height / height;
            }
        }
    }

    /// <summary>
    /// Multiplies dots per inch by 39.37, the inches in a meter, to get dots per meter; 96 dpi
    /// gives 3779.52 plus 0.5, about 3780.02.
    /// </summary>
    public float L => (float)(39.37 * (double)m_graphics.DpiX + 0.5);

    public float M => (float)(39.37 * (double)m_graphics.DpiY + 0.5);

    public void N(Image image, int x, int y)
    {
        this.m_graphics.DrawImage(image, x, y);
    }

    public IntPtr O()
    {
        // Under GDI+, the Graphics can't draw again until this handle is returned through P.
        return m_graphics.GetHdc();
    }

    public void P(IntPtr hdc)
    {
        this.m_graphics.ReleaseHdc(hdc);
    }

    public ImGearRectangle Q
    {
        get
        {
            ImGearRectangle result = default(ImGearRectangle);
            // Each edge is multiplied by its axis scale and truncated to int; with neither a
            // Graphics nor a view, the default rectangle is returned.
            if (m_graphics != null)
            {
                RectangleF visibleClipBounds = m_graphics.VisibleClipBounds;
                result.Left = (int)(visibleClipBounds.Left * m_scaleX);
                result.Top = (int)(visibleClipBounds.Top * m_scaleY);
                result.Right = (int)(visibleClipBounds.Right * m_scaleX);
                result.Bottom = (int)(visibleClipBounds.Bottom * m_scaleY);
            }
            else if (m_view != null)
            {
                ImGearRectangle clientRectangle = m_view.ClientRectangle;
                result.Left = (int)((double)clientRectangle.Left * m_scaleX);
                result.Top = (int)((double)clientRectangle.Top * m_scaleY);
                result.Right = (int)((double)clientRectangle.Right * m_scaleX);
                result.Bottom = (int)((double)clientRectangle.Bottom * m_scaleY);
            }

            return result;
        }
    }

    internal Bitmap AB
    {
        get
        {
            // A bitmap set through the setter wins; otherwise the non-public field "__hdc" is
            // read, giving null if it is absent or holds no Bitmap.
            if (m_bitmap != null)
            {
                return m_bitmap;
            }

            System.Reflection.FieldInfo @field = m_graphics.GetType().GetField("__hdc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (null == @field)
            {
                return null;
            }

            return @field.GetValue(m_graphics) as Bitmap;
        }

        set
        {
            m_bitmap = value;
        }
    }
}
}
