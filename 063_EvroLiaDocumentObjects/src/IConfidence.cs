namespace EvroLia.DocumentObjects
{
  /// <summary>
  /// All PhysicalUnits, which have a confidence value associated with them need to implement this 
  /// interface.
  /// </summary>
  public interface IConfidence
  {
    /// <summary>Computes the total confidence of a children subtree. This value should typically
    /// be some form of average.
    /// </summary>
    /// <returns>the total confidence as an int </returns>
    /// <remarks>
    /// used in e.g. LCattributataMig, DataString, WordV
    /// </remarks>
    int GetTotalConfidence();
  }
}
