/*
 * Relays three collection update streams from the composer collections service to SignalR clients
 * as streaming hub methods, re-yielding each update unchanged until the caller cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using FiddlerBackend.Contracts;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Composer;
using Fiddler.WebUi.Services;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;


namespace Fiddler.WebUi.Hubs
{
	public partial class FiddlerHub : Hub
	{
		/// <summary>
		/// EnumeratorCancellation routes SignalR's stream token into this iterator; SignalR cancels
		/// it when the client stops the stream or disconnects.
		/// </summary>
		public async IAsyncEnumerable<DataUpdate<FolderMetadata>> CollectionFoldersStream([EnumeratorCancellation] CancellationToken ct)
		{
			// WithCancellation passes that token to the source enumerator, so cancelling the
			// client stream also cancels the service enumeration.
			await foreach (DataUpdate<FolderMetadata> update in this.composerCollectionsService.CollectionFoldersStream.WithCancellation(ct))
			{
				yield return update;
			}
		}

		/// <summary>
		/// Same relay pattern, but for request metadata updates.
		/// </summary>
		public async IAsyncEnumerable<DataUpdate<RequestMetadata>> CollectionRequestsStream([EnumeratorCancellation] CancellationToken ct)
		{
			await foreach (DataUpdate<RequestMetadata> update in this.composerCollectionsService.CollectionRequestsStream.WithCancellation(ct))
			{
				yield return update;
			}
		}

		/// <summary>
		/// Yields the same FolderMetadata update type as CollectionFoldersStream but reads the
		/// service's tree stream.
		/// </summary>
		public async IAsyncEnumerable<DataUpdate<FolderMetadata>> CollectionFolderTreeStream([EnumeratorCancellation] CancellationToken ct)
		{
			await foreach (DataUpdate<FolderMetadata> update in this.composerCollectionsService.CollectionFolderTreeStream.WithCancellation(ct))
			{
				yield return update;
			}
		}
	}
}
