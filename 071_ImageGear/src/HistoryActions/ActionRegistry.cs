/*
 * Process-wide map from string keys to ActionRegistry instances, separate from TypeRegistry's map.
 * Register takes a lock and throws on a duplicate key through Dictionary.Add; Lookup returns null
 * for an unknown key.
 */
using System.Collections.Generic;

namespace HistoryActions
{
	internal abstract class ActionRegistry : Palettes.TypeRegistry
	{
		public static new ActionRegistry Lookup(string key)
		{
			if (ActionRegistry.actions.ContainsKey(key))
			{
				return ActionRegistry.actions[key];
			}
			return null;
		}

		public static void Register(string key, ActionRegistry action)
		{
			lock (ActionRegistry.actions)
			{
				ActionRegistry.actions.Add(key, action);
			}
		}

		protected ActionRegistry()
		{
		}

		private static Dictionary<string, ActionRegistry> actions = new Dictionary<string, ActionRegistry>();
	}
}
