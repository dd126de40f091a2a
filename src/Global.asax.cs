using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Nebulosa
{
    /// <summary>
    /// The site's application class; its only route leads to the install page.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}", new { controller = "Install", action = "Index" });
        }
    }
}
