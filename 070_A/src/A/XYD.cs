namespace A {
  using ImageGear.Core;
  using ImageGear.Processing;

  /// <summary>
  /// The pixelate processors PixelateAndMosaic.A picks by channel depth (YYD 8, ZYD 16, AZD 32 bits). The pixelate
  /// parameter types carry no members the code reads, so the cells can't be made: RH is not written
  /// and Pixelate fails here.
  /// </summary>
  internal class XYD {
    protected Annotations.Model.AlignedDib dib;

    public XYD(Annotations.Model.AlignedDib dib, ImGearPixelateFillParams fillParams, ImGearPixelateCellParams cellParams, ImGearPixelateBorderParams borderParams, int firstChannel, int lastChannel, IImGearRectangle rect) {
      this.dib = dib;
    }

    public void RH() {
      throw new System.NotImplementedException("XYD.RH");
    }
  }

  internal class YYD : XYD {
    public YYD(Annotations.Model.AlignedDib dib, ImGearPixelateFillParams fillParams, ImGearPixelateCellParams cellParams, ImGearPixelateBorderParams borderParams, int firstChannel, int lastChannel, IImGearRectangle rect)
      : base(dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect) {
    }
  }

  internal class ZYD : XYD {
    public ZYD(Annotations.Model.AlignedDib dib, ImGearPixelateFillParams fillParams, ImGearPixelateCellParams cellParams, ImGearPixelateBorderParams borderParams, int firstChannel, int lastChannel, IImGearRectangle rect)
      : base(dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect) {
    }
  }

  internal class AZD : XYD {
    public AZD(Annotations.Model.AlignedDib dib, ImGearPixelateFillParams fillParams, ImGearPixelateCellParams cellParams, ImGearPixelateBorderParams borderParams, int firstChannel, int lastChannel, IImGearRectangle rect)
      : base(dib, fillParams, cellParams, borderParams, firstChannel, lastChannel, rect) {
    }
  }
}
