/*
 * A filter-primitive contract with BAD, animated enumeration and animated number-list getters.
 */
namespace A;

internal interface YCD : EAD, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
{
	BAD WK { get; }

	ISvgAnimatedEnumeration QK { get; }

	ISvgAnimatedNumberList ZK { get; }
}
