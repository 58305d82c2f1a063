/*
 * Builds a name-to-value options dictionary for a given sessions storage format and path.
 */
using System.Collections.Generic;
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISessionTransportOptionsComposer
    {
        Dictionary<string, object> ComposeOptions(string sessionsStorageFormat, string path);
    }
}
