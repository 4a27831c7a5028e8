/*
 * A filter-primitive contract whose only member of its own is one BAD getter.
 */
namespace A;

internal interface ZCD : EAD, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
{
	BAD WK { get; }
}
