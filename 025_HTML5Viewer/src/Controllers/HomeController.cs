/*
 * Serves the application's start page by rendering Index's default view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace HTML5Viewer.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
