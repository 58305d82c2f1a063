using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Composer;
using Microsoft.AspNetCore.SignalR;

namespace Fiddler.WebUi.Hubs
{
    public partial class FiddlerHub: Hub
    {
/// <summary>
/// Streams request-metadata updates to the client until the channel completes or the client
/// cancels, which also ends the wait.
/// </summary>
public async IAsyncEnumerable<DataUpdate<RequestMetadata?>> RequestMetadataUpdates(
                [EnumeratorCancellation] CancellationToken ct)
        {
            while (await requestMetadataStreamingService.RequestMetadataDataStream.WaitToReadAsync(ct))
            {
                // Drain everything already buffered before waiting again, so bursts go out without
                // extra awaits.
                while (requestMetadataStreamingService.RequestMetadataDataStream.TryRead(out DataUpdate<RequestMetadata?> update))
                {
                    yield return update;
                }
            }
        }
        public async IAsyncEnumerable<DataUpdate<ComposerRequest>> ComposerCollectionRequestsUpdates(
            [EnumeratorCancellation] CancellationToken ct)
        {
// Like the metadata stream, this loop observes ct and stops as soon as the client cancels.
await foreach (var collectionRequest in composerCollectionsService.CollectionRequestsDataStream.WithCancellation(ct))
            {
                yield return collectionRequest;
            }
        }
    }
}
