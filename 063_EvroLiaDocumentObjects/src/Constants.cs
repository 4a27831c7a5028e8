namespace EvroLia.DocumentObjects
{
  /// <summary>
  /// Confidences range from ConfMin to ConfMax inclusive.
  /// </summary>
  public static class Constants
  {
    /// <summary>
    /// Marks a value that has not been set.
    /// </summary>
    public const int Unset = -1;
    public const int ConfMax = 255;

    public const int ConfMin = 0;

    //UnknownPitch used in X-Height computation
    public const int UnknownPitch = -1;
    //PitchType of a block
    public const int VariablePitch = 0; 
  }
}
