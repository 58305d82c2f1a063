/*
 * Keeps grid filter strings and advanced filters for each sessions source, keyed by the source
 * Guid as a string. Changes go to in-memory dictionaries, and each whole dictionary is rewritten
 * to its file after every change. Initialize must run before any other method, because it creates
 * the persisters and the dictionaries. It loads existing files, converts an older single-value
 * file into an entry for the live source, or writes defaults when no file exists. Load methods
 * return defaults for unknown sources and do not store them.
 */
using Fiddler.WebUi.Models.Filters;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Persistence;
using Fiddler.WebUi.Services.Sessions.SessionData;
using System;
using System.Collections.Generic;

namespace Fiddler.WebUi.Services.Filters
{
    public class FiltersService
    {
        /// <summary>
        /// Returned for a source with no stored grid filter, and saved for the live source when no
        /// grid filter file exists.
        /// </summary>
        const string EMPTY_GRID_FILTERS_VALUE = "'undefined'";
        private FilePersister<Dictionary<string, string>> uiFiltersPersister;
        private FilePersister<string> legacyUIFiltersPersister;


        private FilePersister<AdvancedFilters> legacyAdvancedFiltersPersister;
        private FilePersister<Dictionary<string, AdvancedFilters>> advancedFiltersPersister;

        private Dictionary<string, string> gridFiltersPerSource;
        private Dictionary<string, AdvancedFilters> advancedFiltersPerSource;

        private readonly ISerializer serializer;
        private readonly IFileStorage fileStorage;

        public FiltersService(ISerializer serializer, IFileStorage fileStorage)
        {
            this.serializer = serializer;
            this.fileStorage = fileStorage;
        }

        public void Initialize()
        {
            uiFiltersPersister = new FilePersister<Dictionary<string, string>>(serializer, fileStorage, FileAbout.GridFilters);
            // Uses the same file as uiFiltersPersister but reads its content as a single string,
            // for the older format.
            legacyUIFiltersPersister = new FilePersister<string>(serializer, fileStorage, FileAbout.GridFilters);
            advancedFiltersPersister = new FilePersister<Dictionary<string, AdvancedFilters>>(serializer, fileStorage, FileAbout.AdvancedFilters);
            legacyAdvancedFiltersPersister = new FilePersister<AdvancedFilters>(serializer, fileStorage, FileAbout.AdvancedFilters);

            if (uiFiltersPersister.HasFile())
            {
                gridFiltersPerSource = uiFiltersPersister.Read();
                // A null result is treated as the older format. Its single value is stored under
                // the live source id, and the file is rewritten as a dictionary so later runs take
                // the normal path.
                if (gridFiltersPerSource == null)
                {
                    gridFiltersPerSource = new Dictionary<string, string>();
                    string gridFiltersValue = legacyUIFiltersPersister.Read();
                    gridFiltersPerSource.Add(SessionDataService.LiveSessionsSourceId.ToString(), gridFiltersValue);
                    uiFiltersPersister.Write(gridFiltersPerSource);
                }
            }
            else
            {
                // The dictionary must exist before SaveUIFilters, which writes into it and then
                // persists it.
                gridFiltersPerSource = new Dictionary<string, string>();
                // No file found at the given path
                SaveUIFilters(SessionDataService.LiveSessionsSourceId, EMPTY_GRID_FILTERS_VALUE);
            }

            if (advancedFiltersPersister.HasFile())
            {
                advancedFiltersPerSource = advancedFiltersPersister.Read();
                if (advancedFiltersPerSource == null)
                {
                    // Handled the same way as the grid filters: the older single object becomes
                    // the live source's entry, and the file is rewritten in dictionary form.
                    AdvancedFilters legacyFilters = legacyAdvancedFiltersPersister.Read();
                    advancedFiltersPerSource = new Dictionary<string, AdvancedFilters>();
                    advancedFiltersPerSource.Add(SessionDataService.LiveSessionsSourceId.ToString(), legacyFilters);
                    advancedFiltersPersister.Write(advancedFiltersPerSource);
                }
            }
            else // No file found at the given path
            {
                advancedFiltersPerSource = new Dictionary<string, AdvancedFilters>();
                SaveAdvancedFilters(SessionDataService.LiveSessionsSourceId, new AdvancedFilters());
            }
        }

        /// <summary>
        /// For a known source, this returns the stored instance itself. Changes made to it alter
        /// the in-memory state, which reaches the file only on the next write.
        /// </summary>
        internal AdvancedFilters LoadAdvancedFilters(Guid sessionsSourceId)
        {
            AdvancedFilters advancedFilters = new AdvancedFilters();
            string key = sessionsSourceId.ToString();
            if (advancedFiltersPerSource.ContainsKey(key))
            {
                advancedFilters = advancedFiltersPerSource[key];
            }
            return advancedFilters;
        }

        /// <summary>
        /// This adds or replaces the entry, then rewrites the whole file with every source's
        /// filters.
        /// </summary>
        internal void SaveAdvancedFilters(Guid sessionsSourceId, AdvancedFilters advancedFilters)
        {
            advancedFiltersPerSource[sessionsSourceId.ToString()] = advancedFilters;
            advancedFiltersPersister.Write(advancedFiltersPerSource);
        }

        public string LoadUIFilters(Guid sessionsSourceId)
        {
            string gridFiltersValue = EMPTY_GRID_FILTERS_VALUE;
            string key = sessionsSourceId.ToString();
            // For an unknown source, the empty value is returned and nothing is added to the
            // dictionary.
            if (gridFiltersPerSource.ContainsKey(key))
            {
                gridFiltersValue = gridFiltersPerSource[key];
            }
            return gridFiltersValue;
        }

        public void SaveUIFilters(Guid sessionsSourceId, string filterDescriptor)
        {
            gridFiltersPerSource[sessionsSourceId.ToString()] = filterDescriptor;
            uiFiltersPersister.Write(gridFiltersPerSource);
        }

        /// <summary>
        /// The file is rewritten even when the source had no entry.
        /// </summary>
        public void RemoveUIFilters(Guid sessionsSourceId)
        {
            var key = sessionsSourceId.ToString();
            if (gridFiltersPerSource.ContainsKey(key))
            {
                gridFiltersPerSource.Remove(key);
            }
            uiFiltersPersister.Write(gridFiltersPerSource);
        }

        /// <summary>
        /// As with grid filters, the file is written whether or not an entry was removed.
        /// </summary>
        public void RemoveAdvancedFilters(Guid sessionsSourceId)
        {
            var key = sessionsSourceId.ToString();
            if (advancedFiltersPerSource.ContainsKey(key))
            {
                advancedFiltersPerSource.Remove(key);
            }
            advancedFiltersPersister.Write(advancedFiltersPerSource);
        }
    }
}
