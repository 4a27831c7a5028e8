/*
 * A filter-primitive contract with two BAD getters and one animated enumeration.
 */
namespace A;

internal interface XCD : EAD, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
{
	BAD WK { get; }

	BAD XK { get; }

	ISvgAnimatedEnumeration YK { get; }
}
