/*
 * Extends IEvent with two bool getters and JB, which takes a BLD and a ushort.
 */
namespace A;

internal interface XKD : IEvent
{
	bool HB { get; }

	bool IB { get; }

	void JB(BLD A, ushort B);
}
