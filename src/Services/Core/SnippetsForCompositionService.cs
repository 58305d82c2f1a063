using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fiddler.WebUi.Models.Scripting;
using Fiddler.WebUi.Services.Interfaces;
using Directory = Fiddler.WebUi.Services.Paths.Directory;

namespace Fiddler.WebUi.Services.Core
{
    /// <summary>
    /// Lists the snippet files of the user's Snippets folder, beside the composer collections.
    /// </summary>
    public class SnippetsForCompositionService
    {
        private readonly IPathsService pathsService;
        private readonly BehaviorSubject<SnippetMetadata[]> allMetadata = new BehaviorSubject<SnippetMetadata[]>(Array.Empty<SnippetMetadata>());

        public SnippetsForCompositionService(IPathsService pathsService)
        {
            this.pathsService = pathsService;
        }

        /// <summary>
        /// The current array of snippet metadata. Each subscription reads the folder again first,
        /// so every subscriber then holds the array as the folder is now; it never completes.
        /// </summary>
        public IObservable<SnippetMetadata[]> AllMetadata => Observable.Defer(() =>
        {
            allMetadata.OnNext(ReadAllMetadata());
            return allMetadata.AsObservable();
        });

        private SnippetMetadata[] ReadAllMetadata()
        {
            var folder = Path.Join(pathsService.GetPathTo(Directory.UserSpecific), "Snippets");
            if (!System.IO.Directory.Exists(folder))
                return Array.Empty<SnippetMetadata>();

            return System.IO.Directory.GetFiles(folder)
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => new SnippetMetadata
                {
                    Id = Path.GetFileName(file),
                    Name = Path.GetFileNameWithoutExtension(file)
                })
                .ToArray();
        }
    }
}
