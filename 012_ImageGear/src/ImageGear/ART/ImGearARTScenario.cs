using System;

namespace ImageGear.ART
{
	/// <summary>
	/// Clipboard format names under which a page puts copied marks (their storage and their count); each is
	/// a stable token of its own name.
	/// </summary>
	internal static class ImGearARTScenario
	{
		internal const string S_ImageGearClipboardARTMarkStorageType = "ImGearARTScenario.S_ImageGearClipboardARTMarkStorageType";
		internal const string S_ImageGearClipboardARTMarkStorageMarkCountType = "ImGearARTScenario.S_ImageGearClipboardARTMarkStorageMarkCountType";
	}
}
