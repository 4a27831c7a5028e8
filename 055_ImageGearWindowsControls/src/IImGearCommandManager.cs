using System;

namespace ImageGear.Windows.Controls
{
	/// <summary>
	/// Defines a way to connect to CommandManager.RequerySuggested through the implementing object.
	/// </summary>
	/// <example>
	/// The following examples show how to connect to CommandManager.RequerySuggested through the ImGearCommandManager instance.
	/// <code>
	/// static ImGearCommandManager() {
	///   ImGearCommandManager.RequerySuggested += ImGearCommandManager_RequerySuggested;
	/// }
	/// 
	/// private static void ImGearCommandManager_RequerySuggested(object sender, EventArgs e) {
	///   CommandManager.InvalidateRequerySuggested();
	/// }
	/// </code>
	/// </example>
	public interface IImGearCommandManager
	{
		/// <summary>
		/// Occurs when the element should reevaluate whether the commands can be executed.
		/// </summary>
		event EventHandler RequerySuggested;
	}
}
