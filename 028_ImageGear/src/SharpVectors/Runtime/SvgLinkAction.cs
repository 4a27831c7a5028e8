/*
 * Link actions numbered explicitly from 0 to 3, with LinkNone as the default.
 */
namespace SharpVectors.Runtime;

internal enum SvgLinkAction
{
	LinkNone = 0,
	LinkPage = 1,
	LinkHtml = 2,
	LinkTooltip = 3
}
