using Fiddler.WebUi.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Controllers
{
    /// <summary>
    /// Writes the browser's log lines into the log file; the file logger gives this controller's
    /// category the Angular label.
    /// </summary>
    public class AngularLoggingController : ApiBaseController
    {
        private readonly ILogger<AngularLoggingController> logger;

        public AngularLoggingController(ILogger<AngularLoggingController> logger)
        {
            this.logger = logger;
        }

        [HttpPost]
        public IActionResult Log([FromBody] AngularLogEntry entry)
        {
            this.logger.Log(entry.level, entry.message);
            return this.Ok();
        }

        public class AngularLogEntry
        {
            public LogLevel level;
            public string message;
        }
    }
}
