/*
 * Exposes the application settings over HTTP: reading them, asking whether auto update is enabled,
 * and replacing them after ISettingsService.TrySet accepts them. Three shortcut endpoints change a
 * single flag. Each shortcut reads the current settings, changes one value and saves through Set
 * while holding a shared static lock, so a rejected result comes back as 400 Bad Request just like
 * a direct post.
 */
using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    public class SettingsController : ApiBaseController
    {
        private readonly ISettingsService settingsService;

        /// <summary>
        /// Held while a toggle reads, flips and writes back the settings.
        /// </summary>
        private static readonly object toggleLock = new object();

        public SettingsController(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Returns the service's settings object, which ASP.NET Core serializes as the response
        /// body.
        /// </summary>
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
            // An accepted object yields 200 OK with no body; a rejected one yields 400 Bad Request
            // with the errors array from TrySet as its body.
            if(this.settingsService.TrySet(settings, out var errors))
            {
                return this.Ok();
            }
            return this.BadRequest(errors);
        }

        [HttpPost("ToggleDecode")]
        public IActionResult ToggleDecode()
        {
            // The toggles read, flip and write back the whole settings object under one lock, so
            // two concurrent toggles cannot read the same value.
            lock (toggleLock)
            {
                var settings = this.settingsService.Get();
                settings.Toolbar.Decode = !settings.Toolbar.Decode;

                return this.Set(settings);
            }
        }

        [HttpPost("ToggleStream")]
        public IActionResult ToggleStream()
        {
            lock (toggleLock)
            {
                var settings = this.settingsService.Get();
                settings.Toolbar.Stream = !settings.Toolbar.Stream;

                return this.Set(settings);
            }
        }

        [HttpPost("SetCertificateWarningShown")]
        public IActionResult SetCertificateWarningShown()
        {
            lock (toggleLock)
            {
                var settings = this.settingsService.Get();
                // Unlike the two toggles, this sets the flag to true instead of flipping it, so
                // repeated calls leave it true.
                settings.Notifications.CertificateWarningShown = true;

                return this.Set(settings);
            }
        }
    }
}
