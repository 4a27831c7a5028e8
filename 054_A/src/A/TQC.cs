namespace A
{
  /// <summary>
  /// Rotation in degrees, in quarter turns.
  /// </summary>
  internal enum TQC
  {
    A = 0,
    B = 90, // 0x005A
    C = 180, // 0x00B4
    D = 270, // 0x010E
  }
}
