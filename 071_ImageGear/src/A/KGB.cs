using ImageGear.Evaluation;

namespace A
{
	/// <summary>
	/// The evaluation settings the evaluation manager shares with the licence layer: N is the mode. It starts in
	/// Watermark, the mode the core's evaluation path answers.
	/// </summary>
	internal class KGB
	{
		public ImGearEvaluationMode N { get; set; } = ImGearEvaluationMode.Watermark;
	}
}
