/*
 * Lists the ways two child lists can be combined; the last three names are aliases of existing
 * values.
 */
namespace EvroLia.DocumentObjects.Generic
{
  public enum MergeStrategy
  {
    EnforceThis = 0,
    EnforceOther = 1,
    ExtendAndUpdateSourceInfo = 2,
    ExtendAndKeepSourcesSeparately = 3,
    AverageConfidence = 4,
    // Names the text sync uses.
    Union = ExtendAndUpdateSourceInfo,
    ADD_WITH_COMBINED_META = ExtendAndUpdateSourceInfo,
    ADD_PROPOSAL = ExtendAndKeepSourcesSeparately,
  }
}
