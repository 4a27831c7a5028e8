using ImageGear.Core;
using A;

namespace ImageGear.Evaluation
{
	/// <summary>
	/// Provides access to the evaluation mode used by ImGear.
	/// </summary>
	public class ImGearEvaluationManager
	{
		/// <summary>
		/// Reads and writes one static settings object, so every caller shares a single mode.
		/// </summary>
		public static ImGearEvaluationMode Mode
		{
			get
			{
				return _evaluationSettings.N;
			}
			set
			{
				_evaluationSettings.N = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearEvaluationManager"/> class.
		/// </summary>
		internal ImGearEvaluationManager()
		{
		} // ImGearEvaluationManager

		/// <summary>
		/// Retrieves evaluation mode that is currently active.
		/// </summary>
		/// <returns>
		/// The evaluation mode that is currently active.
		/// </returns>
		internal static ImGearEvaluationMode ImGearGetEvaluationMode()
		{
			return Mode;
		} // ImGearGetEvaluationMode

		/// <summary>
		/// Sets the evaluation mode that will be used by ImGear evaluation
		/// application.
		/// </summary>
		/// <param name="enmEvaluationMode">Specifies mode to be set.</param>
		internal static void ImGearSetEvaluationMode(ImGearEvaluationMode enmEvaluationMode)
		{
			Mode = enmEvaluationMode;
		} // ImGearSetEvaluationMode

		/// <summary>
		/// The static constructor creates the settings object before any member runs, so Mode and
		/// Initialize never see a null field.
		/// </summary>
		static ImGearEvaluationManager()
		{
			_evaluationSettings = new KGB();
		} // ImGearEvaluationManager

		/// <summary>
		/// Hands the shared settings object to the licensing component. Later Mode changes write to
		/// that same object.
		/// </summary>
		public static void Initialize()
		{
			ImGearLicense.E(_evaluationSettings);
		}


		/// StaticFields
		private static KGB _evaluationSettings;
	} // ImGearEvaluationManager class
} // ImageGear.Evaluation
