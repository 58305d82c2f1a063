/*
 * Tracks an unsigned version number for each Versionable item, readable as a dictionary and
 * settable through the indexer.
 */
using System.Collections.Generic;
using Fiddler.WebUi.Services.Versions;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IVersionsService
    {
        IDictionary<Versionable, uint> CurrentVersions { get; }
        uint this[Versionable versionable] { get; set; }
        void Initialize();
    }
}
