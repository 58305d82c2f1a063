using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    /// <summary>
    /// Base of the API controllers: each one answers under api/&lt;its name&gt;.
    /// </summary>
    [Route("api/[controller]")]
    public abstract class ApiBaseController : Controller
    {
    }
}
