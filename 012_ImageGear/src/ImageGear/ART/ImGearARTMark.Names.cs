using System;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.ART {
	using global::ImageGear.ART.XML;

	/// <summary>
	/// The mark classes call the base members below under names of their own: each name here hands on to the
	/// base member it stands for (see ImGearARTMark.Members.cs).
	/// </summary>
	public abstract partial class ImGearARTMark {

		// CheckAccess
		internal void CheckAccessRights(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void AssertAccessRights(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void DemandAccess(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void HandleException(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void CheckState(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void DoValidate(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void EntryPoint(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void SecureCall(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void BarcodeMeta(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void HD(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void AA(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }
		internal void VerifyDenyRights(ImGearARTAccessRights accessToCheck) { CheckAccess(accessToCheck); }

		// history transactions
		internal bool AD() { return BeginMarkHistoryTransaction(); }
		internal bool BD() { return EndMarkHistoryTransaction(); }
		internal bool BeginChange() { return BeginMarkGroupedHistoryTransaction(); }
		internal bool EndChange() { return EndMarkGroupedHistoryTransaction(); }
		internal bool YC() { return BeginMarkGroupedHistoryTransaction(); }
		internal bool ZC() { return EndMarkGroupedHistoryTransaction(); }
		internal bool StartTransaction() { return BeginMarkGroupedHistoryTransaction(); }
		internal bool EndTransaction() { return EndMarkGroupedHistoryTransaction(); }
		internal bool SuspendShortcutAutoSave() { return BeginMarkGroupedHistoryTransaction(); }
		internal bool ResumeShortcutAutoSave() { return EndMarkGroupedHistoryTransaction(); }

		// user data
		internal const string SERIALIZING_USER_DATA_FAILED_TEXT = "ImGearARTMark.SERIALIZING_USER_DATA_FAILED_TEXT";
		internal const string DESERIALIZING_USER_DATA_FAILED_TEXT = "ImGearARTMark.DESERIALIZING_USER_DATA_FAILED_TEXT";
		internal String RC() { return GetUserData(); }
		internal void TC(String p_UserData) { SetUserData(p_UserData); }
		internal void VC(ImGearARTMarkXML p_xml) { SetUserDataAttributes(p_xml); }
		internal void XC(ImGearARTMarkXML p_xml) { WriteUserDataAttributes(p_xml); }

		// selection appearance
		internal Color AB { get { return m_SelectionFillColor; } }
		internal Color BB { get { return m_SelectionBorderColor; } }

		// rotation, flipping, scaling
		internal static ImGearPoint ID(ImGearPoint center, ImGearPoint point, ImGearRotationValues angle) { return RotatePointCounterClockwise(center, point, angle); }
		internal static ImGearRectangle JD(ImGearPoint center, ImGearRectangle rectangle, ImGearRotationValues angle) { return RotateRectangleCounterClockwise(center, rectangle, angle); }
		internal static ImGearPoint KD(ImGearPoint center, ImGearPoint point, ImGearFlipModes flipMode) { return FlipPoint(center, point, flipMode); }
		internal static ImGearRectangle LD(ImGearPoint center, ImGearRectangle rectangle, ImGearFlipModes flipMode) { return FlipRectangle(center, rectangle, flipMode); }
		internal static ImGearPoint MD(ImGearPoint point, double scaleX, double scaleY) { return ScalePoint(point, scaleX, scaleY); }
		internal static ImGearRectangle ND(ImGearRectangle rectangle, double scaleX, double scaleY) { return ScaleRectangle(rectangle, scaleX, scaleY); }
		internal static ImGearRectangle ApplyScaling(ImGearRectangle rectangle, double scaleX, double scaleY) { return ScaleRectangle(rectangle, scaleX, scaleY); }
		internal static ImGearRectangle ScaleRectangleForVectorMark(ImGearRectangle rectangle, double scaleX, double scaleY) { return ScaleRectangle(rectangle, scaleX, scaleY); }
		internal static int OD(float lineWidth, double scaleX, double scaleY) { return EnlargeLine(lineWidth, scaleX, scaleY); }
		internal static float PD(float lineWidth, double scaleX, double scaleY) { return EnlargeLineExactValue(lineWidth, scaleX, scaleY); }
		internal static ImGearOrientationModes QD(ImGearOrientationModes current, ImGearRotationValues rotation) { return NextOrientationClockwise(current, rotation); }
		internal static ImGearOrientationModes QD(ImGearOrientationModes current, ImGearFlipModes flip) { return NextOrientationClockwise(current, flip); }
	}
}
