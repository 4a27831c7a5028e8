/*
 * Process-wide map from names to Types. Register takes no lock and throws on a duplicate name
 * through Dictionary.Add; Lookup returns null for an unknown name.
 */
using System;
using System.Collections.Generic;

namespace Palettes {
  internal abstract class TypeRegistry
  {
    public static void Register(string name, Type type)
    {
      registry.Add(name, type);
    }

    public static Type Lookup(string name)
    {
      if (registry.ContainsKey(name)) {
        return registry[name];
      }
      return null;
    }

    protected TypeRegistry()
    {
    }

    private static Dictionary<string, Type> registry = new Dictionary<string, Type>();
  }
}
