/*
 * Holds two worker library file names as string constants.
 */
namespace Drarivan.Common
{
    internal class WorkerName
    {
        public const string workerDLL = "Drarivan.BarcodeXpress12.WorkerExports.ssm";
        public const string worker64DLL = "Drarivan.BarcodeXpress12.WorkerExports64.ssm";
        /// <summary>
        /// Private so the class cannot be instantiated from outside.
        /// </summary>
        private WorkerName()
        {
        }
    }
}
