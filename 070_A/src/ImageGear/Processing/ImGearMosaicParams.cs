using ImageGear.Core;

namespace ImageGear.Processing
{
    /// <summary>
    /// How the inside of the mosaic cells is tinted: Color blended over the pixels with Opacity
    /// (0 leaves the pixels as they are, 1 replaces them). A null Color means black.
    /// </summary>
    public class ImGearMosaicFillParams
    {
        public ImGearPixel Color { get; set; }
        public float Opacity { get; set; }
    }

    /// <summary>
    /// The mosaic cells: their Width and Height in pixels (for polar cells the spoke step in
    /// hundredths of a radian and the ring spacing), their Type, and the centre of polar cells.
    /// </summary>
    public class ImGearMosaicCellParams
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public ImGearMosaicType Type { get; set; }
        public int PolarCenterX { get; set; }
        public int PolarCenterY { get; set; }

        public ImGearMosaicCellParams()
        {
            Width = 10;
            Height = 10;
        }
    }

    /// <summary>
    /// The borders between the mosaic cells: Color blended over the pixels with Opacity, the
    /// thickness of the vertical (Width) and horizontal (Height) borders in pixels, and how far
    /// they wander (Irregularity, in pixels). A null Color means black.
    /// </summary>
    public class ImGearMosaicBorderParams
    {
        public ImGearPixel Color { get; set; }
        public float Opacity { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Irregularity { get; set; }

        public ImGearMosaicBorderParams()
        {
            Opacity = 1f;
            Width = 1;
            Height = 1;
        }
    }

    /// <summary>
    /// The shadow the borders cast on the cells, when Enabled: its Direction, its Intensity, the
    /// Threshold of difference per channel below which no shadow is drawn, and whether it is
    /// offset by one pixel (HighResolution) rather than two.
    /// </summary>
    public class ImGearMosaicShadowParams
    {
        public bool Enabled { get; set; }
        public ImGearDirection Direction { get; set; }
        public double Intensity { get; set; }
        public int Threshold { get; set; }
        public bool HighResolution { get; set; }
    }

    /// <summary>How the pixelate cells are filled.</summary>
    public class ImGearPixelateFillParams
    {
    }

    /// <summary>The pixelate cells.</summary>
    public class ImGearPixelateCellParams
    {
    }

    /// <summary>The borders between the pixelate cells.</summary>
    public class ImGearPixelateBorderParams
    {
    }
}
