using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    /// <summary>
    /// Holds the error path that Startup hands to the exception handler.
    /// </summary>
    public class HomeController : Controller
    {
        /// <summary>
        /// Answers 500 for any method, since the handler re-runs the failed request's method.
        /// </summary>
        public IActionResult Error()
        {
            return this.StatusCode(500);
        }
    }
}
