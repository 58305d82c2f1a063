/*
 * Keeps a map from each versionable item to its stored version number and persists it as a file
 * through the storage and serializer services. Initialize must run first: it loads the file or
 * creates an empty one, and until then the cache is null, so the indexer would throw. Each set
 * through the indexer rewrites the whole file.
 */
namespace Fiddler.WebUi.Services.Versions
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using WebUi.Services.Interfaces;

	internal class DefaultVersionsService : IVersionsService
	{
		private readonly IPathsService pathsService;
		private readonly ISerializer serializer;
		private readonly IFileStorage fileStorage;

		[JsonConverter(typeof(StringEnumConverter))]
		private Dictionary<Versionable, uint> cache;

		public DefaultVersionsService(
			IPathsService pathsService,
			ISerializer serializer,
			IFileStorage fileStorage)
		{
			this.pathsService = pathsService;
			this.serializer = serializer;
			this.fileStorage = fileStorage;

			// These are the versions the code targets, kept apart from the stored ones read
			// through the indexer.
			this.CurrentVersions = new Dictionary<Versionable, uint> { { Versionable.Settings, 2 } };
		}

		public IDictionary<Versionable, uint> CurrentVersions { get; }
		
		public uint this[Versionable versionable]
		{
			// An item that was never written reads as version 0.
			get => this.cache.ContainsKey(versionable) ? this.cache[versionable] : 0;
			set
			{
				this.cache[versionable] = value;
				var serialized = this.serializer.Serialize(this.cache);
				this.fileStorage.Write(Paths.FileAbout.Versions, serialized);
			}
		}

		public void Initialize()
		{
			var pathToFile = this.pathsService.GetPathTo(Paths.FileAbout.Versions);
			if(this.fileStorage.Exists(pathToFile))
			{
				var loaded = this.fileStorage.Read(Paths.FileAbout.Versions);
				this.cache = this.serializer.Deserialize<Dictionary<Versionable, uint>>(loaded);
			}
			else
			{
				var dictionary = new Dictionary<Versionable, uint>();
				var serialized = this.serializer.Serialize(dictionary);
				this.fileStorage.Write(Paths.FileAbout.Versions, serialized);

				this.cache = dictionary;
			}
		}
	}
}
