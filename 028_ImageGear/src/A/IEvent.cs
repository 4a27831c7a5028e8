/*
 * Declares what an IEvent exposes: ten read-only getters, including an EventPhase and a DateTime,
 * plus five methods.
 */
namespace A;

internal interface IEvent
{
	string KB { get; }

	BLD LB { get; }

	BLD MB { get; }

	EventPhase NB { get; }

	bool OB { get; }

	bool PB { get; }

	System.DateTime QB { get; }

	string RB { get; }

	bool SB { get; }

	bool TB { get; }

	void UB();

	void VB();

	void WB(string A, bool B, bool C);

	void XB(string A, string B, bool C, bool D);

	void YB();
}
