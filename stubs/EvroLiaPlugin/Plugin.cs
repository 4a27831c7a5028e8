// Stand-in for the image plugin of the recognition host (thresholding and binarisation of the
// original page image before the document is processed). That plugin is native code of the host
// and can't be had; this stand-in reports that no plugin is installed, so the strategy skips it.
// It is compiled into 049_EvroLiaControlCenter (see its project file).
namespace EvroLia.ControlCenter
{
    using EvroLia.DocumentObjects;

    public static class Plugin
    {
        /// <summary>No plugin is installed here.</summary>
        public static bool IsAvailable()
        {
            return false;
        }

        public static void LoadConfiguration()
        {
        }

        public static void ProcessPage(Document document)
        {
        }
    }
}
