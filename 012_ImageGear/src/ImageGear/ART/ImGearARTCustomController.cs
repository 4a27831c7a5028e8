using System;
using System.Collections.Generic;

namespace ImageGear.ART
{
  /// <summary>
  /// Base of the custom mark controllers (the presentation controller derives from it). It keeps
  /// the custom mark classes by user type, so a page loaded from XML can build its custom marks
  /// again.
  /// </summary>
  public abstract class ImGearARTCustomController
  {
    /// <summary>
    /// Mark classes keyed by user type. Registration locks the dictionary, lookup does not.
    /// </summary>
    static Dictionary<string, Type> registeredMarks = new Dictionary<string, Type>();

    /// <summary>
    /// Registers the class of a custom mark under its user type. The class needs a constructor
    /// taking the mark's user data (<b>IDictionary&lt;string, string&gt;</b>).
    /// </summary>
    public static void RegisterCustomMark(string userType, Type markType)
    {
      // Add throws if the user type is already registered.
      lock (registeredMarks)
        registeredMarks.Add(userType, markType);
    }

    /// <summary>
    /// Returns the custom mark class registered for the user type, or null.
    /// </summary>
    internal static Type GetCustomMark(string userType)
    {
      if (userType != null && registeredMarks.ContainsKey(userType))
        return registeredMarks[userType];
      return null;
    }
  }
}
