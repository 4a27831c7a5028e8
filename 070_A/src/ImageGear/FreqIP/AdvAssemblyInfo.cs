namespace ImageGear.FreqIP {
  /// <summary>
  /// This assembly's message lookup by resource id. The resource table it reads is not part of the
  /// sources, so each id gives a stable token made from the id, not the text.
  /// </summary>
  internal static class AdvAssemblyInfo {
    internal static string GetResourceString(string id) {
      return "AdvAssemblyInfo." + id;
    }
  }
}
