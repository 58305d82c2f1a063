/*
 * Checks settings against fixed rules and collects every failure instead of stopping at the first.
 * The rules are a listen port of 1025–65535 and a non-blank proxy in manual gateway mode.
 */
using System.Collections.Generic;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Settings
{
    internal class DefaultSettingsValidator : ISettingsValidator
    {
        public ValidationResult Validate(Models.Settings.Settings settings)
        {
            var errors = new List<string>();

            if (settings.Connections.ListenPort < 1025)
            {
                errors.Add("Listen port should be greater than or equal to 1025.");
            }

            if (settings.Connections.ListenPort > 65535)
            {
                errors.Add("Listen port should be less than or equal to 65535.");
            }

            // A whitespace-only proxy counts as missing.
            if ((settings.Gateway.Mode == Models.Settings.GatewayMode.ManualConfiguration)
                && string.IsNullOrWhiteSpace(settings.Gateway.Proxy))
            {
                errors.Add("Proxy string is required in manual gateway configuration mode.");
            }

            // For example, port 80 in manual mode with a blank proxy yields two errors in one
            // Failure.
            if (errors.Count > 0)
            {
                return ValidationResult.Failure(errors.ToArray());
            }

            return ValidationResult.Success();
        }
    }
}
