/*
 * Declares an empty ASP.NET server control whose only members are toolbox registration attributes
 * and a constructor that does nothing.
 */
using System.Drawing;
using System.Web.UI;

namespace ImageGear.Web.UI
{
	/// <summary>
	/// ImageGearBackEnd Class
	/// </summary>
	[ToolboxData("<{0}:ImageGearBackEnd runat=server></{0}:ImageGearBackEnd>")]
	[ToolboxBitmapAttribute(typeof(AccImageComponent), "ImageGear.Web.ImageGearBackEnd.ico")]
    public class ImageGearBackEnd : Control
    {
        public ImageGearBackEnd()
        {
        }
    }
}
