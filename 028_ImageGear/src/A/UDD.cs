/*
 * Adds three animated numbers, one animated integer and two animated enumerations to the
 * filter-primitive standard attributes.
 */
namespace A;

internal interface UDD : EAD, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
{
	ISvgAnimatedNumber LM { get; }

	ISvgAnimatedNumber MM { get; }

	ISvgAnimatedInteger NM { get; }

	ISvgAnimatedNumber OM { get; }

	ISvgAnimatedEnumeration PM { get; }

	ISvgAnimatedEnumeration QK { get; }
}
