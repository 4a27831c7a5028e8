namespace A
{
	using System;
	using ImageGear.Core;

	/// <summary>
	/// Parameters for drawing a page into a bitmap (PageDrawParameters holds them): P the device, Q the clip, R the clip after
	/// rotation, S the source image size, T the orientation, U a device-dependent bitmap, V, W and X the image size,
	/// physical and logical resolution flags, Y interlacing, Z with AB and BB the device-independent bitmap bytes,
	/// their offset and length.
	/// </summary>
	internal interface IPageDrawParameters
	{
		MBB P { get; set; }

		IImGearRectangle Q { get; }

		IImGearRectangle R { get; }

		IImGearRectangle S { get; }

		ImGearOrientationModes T { get; set; }

		IntPtr U { get; set; }

		byte V { get; set; }

		byte W { get; set; }

		byte X { get; set; }

		bool Y { get; set; }

		byte[] Z { get; set; }

		int AB { get; set; }

		int BB { get; set; }
	}
}
