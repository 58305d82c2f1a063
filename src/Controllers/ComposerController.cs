/*
 * Turns raw request text posted by the client into a session, flags it as generated by the tool
 * and marked for inspection, executes it, and answers with the display id that the session list
 * uses for it.
 */
using Fiddler.WebUi.Models.Composer;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace Fiddler.WebUi.Controllers
{
    public class ComposerController : ApiBaseController
    {
        private readonly SessionDataService sessionDataService;
        private readonly ISessionsImporter sessionsImporter;
        private readonly ISessionsExporter sessionsExporter;

        public ComposerController(SessionDataService sessionDataService,
            ISessionsImporter sessionsImporter,
            ISessionsExporter sessionsExporter)
        {
            this.sessionDataService = sessionDataService;
            this.sessionsImporter = sessionsImporter;
            this.sessionsExporter = sessionsExporter;
        }
        
        /// <summary>
        /// Executes a session and returns its display ID
        /// </summary>
        /// <returns>Json Id object</returns>
        [HttpPost("Execute")]
        public async Task<IActionResult> Execute([FromBody]ComposerRequest request)
        {
            // Surrounding whitespace is trimmed from the header text before it is parsed.
            Session oSession = new Session(Parser.ParseRequest(request.header.Trim()), null);

            oSession.SetBitFlag(SessionFlags.RequestGeneratedByFiddler, true);
            oSession.oFlags["x-From-Builder"] = "Parsed";
            oSession.propagateProcessInfo(null);
            oSession.oFlags["x-Builder-Inspect"] = "1";

            await oSession.ExecuteAsync(null);
            // Single throws unless exactly one display entry references this same session object
            // after execution completes.
            var session = sessionDataService.DisplaySessions.Single(s => s.Session == oSession);

            // Answers with a JSON object that holds only the display id, such as {"id": 5}.
            return Json(new { id = session.DisplayId });
        }
    }
}
