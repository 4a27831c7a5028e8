using A;

namespace ImageGear.Core
{
	public sealed partial class ImGearLicense
	{
		/// <summary>The evaluation settings handed over by ImGearEvaluationManager.Initialize.</summary>
		internal static KGB EvaluationSettings { get; private set; }

		internal static void E(KGB settings)
		{
			EvaluationSettings = settings;
		}
	}
}
