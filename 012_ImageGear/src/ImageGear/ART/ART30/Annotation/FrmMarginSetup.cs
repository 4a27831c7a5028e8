using System;
using System.Windows.Forms;

namespace ImageGear.ART.ART30.Annotation
{
	/// <summary>
	/// The margin setup dialog ImGearART.CreateMarginDialog makes. Nothing in the code shows, fills or
	/// reads it beyond making it, so it is a plain form.
	/// </summary>
	internal class FrmMarginSetup : Form
	{
	}
}
