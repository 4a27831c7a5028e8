namespace A
{
  /// <summary>
  /// Members carry fixed values 0, 56 and 102, not a sequence.
  /// </summary>
  internal enum QQC
  {
    A = 0,
    B = 56, // 0x0038
    C = 102, // 0x0066
  }
}
