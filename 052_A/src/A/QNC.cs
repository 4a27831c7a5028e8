/*
 * Holds three embedded-resource names; A and B are identical, and C names the 64-bit variant.
 */
namespace A
{
  internal class QNC
  {
    public const string A = "ImageGear.Formats.Office.Resources.workerexport.dll";
    public const string B = "ImageGear.Formats.Office.Resources.workerexport.dll";
    public const string C = "ImageGear.Formats.Office.Resources.workerexport64.dll";

    private QNC()
    {
    }
  }
}
