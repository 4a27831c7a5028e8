/*
 * Accepts a posted viewing-session request, has the named provider store it, and returns the new
 * session identifier as JSON.
 */
using ImageGear.Web.DataProviders;
using System;
using System.Web;
using System.Web.Mvc;
using HTML5Viewer.Models;


namespace HTML5Viewer.Controllers
{
    public class ViewingSessionController:Controller
    {
        [HttpPost]
        public JsonResult Create(ViewingSession viewingSession)
        {
            // An entry that is missing or of another type makes the as-cast yield null.
            ViewingSessionProvider provider = ImageDataProviderManager.Providers["ViewingSessionProvider"] as ViewingSessionProvider;
            if(provider == null)
                throw new Exception("Provider called \"ViewingSessionProvider\" does not exist. Please check the Web.config.");
            string identifier= provider.CreateViewingSession(viewingSession);
            return Json(new { id = identifier });
        }
        
    }
}
