using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace HTML5Viewer
{
    /// <summary>
    /// The site's application (site/Global.asax): registers the global filters (FilterConfig) and the routes
    /// "{controller}/{action}/{id}" (default Home/Index), so "/" runs HomeController.Index and
    /// "ViewingSession/Create" runs ViewingSessionController.Create. The image service (ImageGearService.svc)
    /// and handlers (.axd) are left to their own handlers.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.svc/{*pathInfo}");

            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }

        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
