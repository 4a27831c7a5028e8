namespace A
{
  /// <summary>
  /// Members hold the fixed values 1, 64 and 128.
  /// </summary>
  internal enum UQC
  {
    A = 1,
    B = 64, // 0x0040
    C = 128, // 0x0080
  }
}
