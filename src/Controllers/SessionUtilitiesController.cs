/*
 * Serves three HTTP GET endpoints that report session storage formats: the default, the import
 * choices and the export choices. Each action forwards to the injected provider and keeps no other
 * state, so calls may come in any order.
 */
using Microsoft.AspNetCore.Mvc;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Models.Sessions;

namespace Fiddler.WebUi.Controllers
{
    public class SessionUtilitiesController : ApiBaseController
    {
        private readonly ISessionStorageFormatsProvider sessionStorageFormatsProvider;

        public SessionUtilitiesController(ISessionStorageFormatsProvider sessionStorageFormatsProvider)
        {
            this.sessionStorageFormatsProvider = sessionStorageFormatsProvider;
        }

        [HttpGet("DefaultSessionStorageFormat")]
        public SessionStorageFormat GetDefaultSessionStorageFormat()
        {
            // The format object is returned as a plain value, so the framework's output formatting
            // serializes it.
            return sessionStorageFormatsProvider.GetDefaultSessionStorageFormat();
        }

        [HttpGet("SessionImportFormats")]
        public IActionResult GetSessionImportFormats()
        {
            var sessionImportFormats = sessionStorageFormatsProvider.GetSessionImportFormats();
            // Unlike the default format, this list is wrapped explicitly through Json.
            return Json(sessionImportFormats);
        }

        [HttpGet("SessionExportFormats")]
        public IActionResult GetSessionExportFormats()
        {
            var sessionExportFormats = sessionStorageFormatsProvider.GetSessionExportFormats();
            return Json(sessionExportFormats);
        }
    }
}
