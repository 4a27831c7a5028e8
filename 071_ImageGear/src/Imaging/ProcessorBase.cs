/*
 * An empty base type; DefaultProcessor derives from it unchanged.
 */
namespace Imaging {
	internal class ProcessorBase {
	}
}
