/*
 * Keeps an obsolete evaluation entry point that no longer changes behaviour: the mode always reads
 * as watermark, assignments to it are discarded and initialization does nothing.
 */
using System;

namespace ImageGear.Evaluation
{
    [Obsolete("This class will be removed from the public API in a future release. The evaluation manager is no longer required to run in evaluation mode.")]
    public class ImGearEvaluationManager
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot create instances; the other members are
        /// all static.
        /// </summary>
        internal ImGearEvaluationManager()
        {
        }

        [Obsolete("This class will be removed from the public API in a future release. The evaluation manager is no longer required to run in evaluation mode.")]
        public static ImGearEvaluationMode Mode
        {
            get { return ImGearEvaluationMode.Watermark; }
            set { }
        }

        [Obsolete("This class will be removed from the public API in a future release. The evaluation manager is no longer required to run in evaluation mode.")]
        public static void Initialize()
        {
        }
    }
}
