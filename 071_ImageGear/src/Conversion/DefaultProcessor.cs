/*
 * Declares a processor type that adds no members to ProcessorBase.
 */
namespace Conversion {

	internal class DefaultProcessor : Imaging.ProcessorBase {
    }
}
