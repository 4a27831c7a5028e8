using System.ComponentModel;

namespace ImageGear.Web.UI
{
///This enum used for ARTEnableComplete option for ImGearWebPdfViewer.
public enum ArtEnableOption
{
    /// No ToolBar will be shown by default  
    None = 0,
    /// Viewer will be read only, and has minimal options except for zoom to rect for navigating the viewer.
    ReadOnly = 1,
    ///  Displays entire ToolBar to user
    ReadWrite = 2
}


}
