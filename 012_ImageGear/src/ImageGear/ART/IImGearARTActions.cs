using System;

namespace ImageGear.ART
{
	/// <summary>
	/// The actions a dialog made by ImGearART (CreateMarginDialog) may call back; the code calls none of
	/// them yet, so the interface has no members.
	/// </summary>
	internal interface IImGearARTActions
	{
	}
}
