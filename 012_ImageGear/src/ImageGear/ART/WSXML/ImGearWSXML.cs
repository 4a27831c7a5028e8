using System;

namespace ImageGear.ART.WSXML
{
	/// <summary>Constants of the exchange form of a mark.</summary>
	internal static class ImGearWSXMLannotation
	{
		/// <summary>Opacity a button gets when its record carries the changed-opacity flag.</summary>
		internal const int ART_BUTTON_OPACITY = A.MC.FB;
	}

	/// <summary>A named piece of data a mark record carries beside its fields (a sound, a button's text...).</summary>
	internal class ImGearWSXMLdataholder
	{
		internal string name;
		internal object data;

		internal ImGearWSXMLdataholder(string name, object data)
		{
			this.name = name;
			this.data = data;
		}
	}

	/// <summary>The sound file of an audio mark.</summary>
	internal class ImGearWSXMLsound
	{
		internal string fileName;
	}

	/// <summary>The text of a button mark.</summary>
	internal class ImGearWSXMLbutton
	{
		internal string text;
	}
}
