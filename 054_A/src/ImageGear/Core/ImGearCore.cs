namespace ImageGear.Core
{
	/// <summary>What the PDF wrappers start the text buffers they hand to the engine with.</summary>
	internal static class ImGearCore
	{
		/// <summary>The buffers start empty; the engine fills them.</summary>
		internal static readonly string DefaultNativeCharSet = string.Empty;
	}
}
