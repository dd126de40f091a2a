using Nebulosa.Core;
using Nebulosa.Models;
using System.Globalization;
using System.Threading;
using System.Web.Mvc;

namespace Nebulosa.Controllers
{
    /// <summary>
    /// The install step: stores a database configuration and shows the one the store holds.
    /// </summary>
    public class InstallController : Controller
    {
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (Request.HttpMethod == "POST")
            {
                Session[Constants.SessionCulture] = Request.Form["Language"];
            }

            string culture = (string)Session[Constants.SessionCulture] ?? Constants.DefaultCulture;

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        public ActionResult Index()
        {
            return View(new DatabaseConfigModel());
        }

        [HttpPost]
        public ActionResult Index(DatabaseConfigModel model)
        {
            if (!ModelState.IsValid) return View(model);

            model.Insert();

            // A probe holding only the key, so the page shows the record the store kept.
            DatabaseConfigModel probe = new DatabaseConfigModel { DatabaseType = model.DatabaseType };

            ModelState.Clear();

            return View(probe.Get());
        }
    }
}
