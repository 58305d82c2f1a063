using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    /// <summary>
    /// Reads and writes the app settings; every change goes through Set so that validation in
    /// TrySet applies to the toggles as well.
    /// </summary>
    public class SettingsController : ApiBaseController
    {
        private readonly ISettingsService settingsService;

        public SettingsController(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        [HttpGet]
        public Settings Get() => this.settingsService.Get();

        [HttpGet("AutoUpdate")]
        public IActionResult IsAutoUpdateEnabled()
        {
            return this.Json(this.settingsService.IsAutoUpdateEnabled());
        }

        [HttpPost]
        public IActionResult Set([FromBody] Settings settings)
        {
            // On failure the validation errors are returned with 400 Bad Request and nothing is
            // applied.
            if(this.settingsService.TrySet(settings, out var errors))
            {
                return this.Ok();
            }
            return this.BadRequest(errors);
        }

        [HttpPost("ToggleDecode")]
        public IActionResult ToggleDecode()
        {
            // The toggles read, flip and write back the whole settings object, so two concurrent
            // toggles can read the same value and one flip can be lost.
            var settings = this.settingsService.Get();
            settings.Toolbar.Decode = !settings.Toolbar.Decode;

            // Reuses Set, so a settings object that fails validation makes the toggle fail with
            // 400 too.
            return this.Set(settings);
        }

        [HttpPost("ToggleStream")]
        public IActionResult ToggleStream()
        {
            var settings = this.settingsService.Get();
            settings.Toolbar.Stream = !settings.Toolbar.Stream;

            return this.Set(settings);
        }

        [HttpPost("SetCertificateWarningShown")]
        public IActionResult SetCertificateWarningShown()
        {
            var settings = this.settingsService.Get();
            settings.Notifications.CertificateWarningShown = true;

            return this.Set(settings);
        }
    }
}
