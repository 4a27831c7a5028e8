using System;
using ImageGear.Core;

namespace ImageGear.ART.IART
{
	/// <summary>A drawing an image mark keeps in its mark record: a data holder under its drawing name.</summary>
	internal class ARTDrawing : ImageGear.ART.WSXML.ImGearWSXMLdataholder
	{
		internal ARTDrawing(string name, object data)
			: base(name, data)
		{
		}

		internal object Object
		{
			get { return data; }
		}
	}

	/// <summary>
	/// How an image mark shows its image: ImageOrientation 1..8 (TOP_LEFT, RIGHT_TOP, BOTTOM_RIGHT,
	/// LEFT_BOTTOM, TOP_RIGHT, RIGHT_BOTTOM, BOTTOM_LEFT, LEFT_TOP); Attributes: fit mode, alignment
	/// (vertical in the low nibble, horizontal in the high one), aspect ratio times 100000.
	/// </summary>
	internal class ARTImageOrientation
	{
		internal int ImageOrientation = 1;
		internal int[] Attributes = new int[3];
	}

	/// <summary>The embedded image of an image mark.</summary>
	internal class ARTImageData
	{
		internal ImGearPage Page;
	}

	/// <summary>The file an image mark refers to.</summary>
	internal class ARTImageName
	{
		internal string Name;
	}
}
