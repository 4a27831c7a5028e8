/*
 * Plain option holders for the punch-hole, dot-line and line removal calls that ImGearIC passes on
 * to ImageCleanCore. Each constructor fills in defaults with Unit set to MM, and callers change
 * the public fields before passing the object in.
 */
namespace ImageGear.Processing.ImageClean {
	public sealed class ImGearICPunchHoleOptions {
    public double MinDiameter;
    public double MaxDiameter;
    public double MinAspect;
    public double MaxAspect;
    public int Accuracy;
    public ImGearICUnits Unit;
    public ImGearICPunchHoleOptions() {
      Unit = ImGearICUnits.MM;
      Accuracy = 80;
      // The default aspect bounds 0.95 and 1.05 form a range centred on 1, allowing 5% either way.
      MinAspect = 0.95;
      MaxAspect = 1.05;
      MinDiameter = 4;
      MaxDiameter = 8;
    }
  }

	public sealed class ImGearICDotLineOptions {
    public double MinDiameter;
    public double MaxDiameter;
    public int MinNumber;
    public ImGearICUnits Unit;
    public ImGearICDirection Direction;
    public ImGearICDotLineOptions() {
      Unit = ImGearICUnits.MM;
      MinDiameter = 1;
      MaxDiameter = 3;
      Direction = ImGearICDirection.HORIZONTAL;
      MinNumber = 4;
    }
  }

	public sealed class ImGearICLineOptions {
    public double MaxWidth;
    public double MinLength;
    public double MaxBreak;
    public ImGearICUnits Unit;
    public ImGearICDirection Direction;
    public ImGearICLineOptions() {
      Unit = ImGearICUnits.MM;
      MaxBreak = 1;
      MaxWidth = 1;
      Direction = ImGearICDirection.HORIZONTAL;
      MinLength = 10;
    }
  }
}
