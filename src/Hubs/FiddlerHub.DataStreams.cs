/*
 * Streaming hub methods that SignalR clients call to receive data updates. Most relay each item of
 * a service's async stream to the caller until the client's cancellation token fires. The folder
 * stream instead yields one fixed folder and then completes. The attachments stream first awaits
 * the hub's RemoveInvalidAttachments before it starts relaying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Autoresponder;
using Fiddler.WebUi.Models.Composer;
using Fiddler.WebUi.Models.Scripting;
using Fiddler.WebUi.Services.Core;
using Microsoft.AspNetCore.SignalR;

namespace Fiddler.WebUi.Hubs
{

    public partial class FiddlerHub : Hub
    {


        public async IAsyncEnumerable<DataUpdate<ComposerCollectionMetadata>> GetPatternsCollectionData(
            CancellationToken ct)
        {
            // Passing ct through WithCancellation ends the enumeration when the client cancels the
            // stream or disconnects.
            await foreach (var value in composerCollectionsService.CollectionsStream.WithCancellation(ct).ConfigureAwait(false))
            {
                yield return value;
            }
        }

        public async IAsyncEnumerable<DataUpdate<ComposerCollectionTreeMetadata>>
            GetPatternsTreeData(CancellationToken ct)
        {

            // Works like the collections stream, but reads the service's tree stream.
            await foreach (var value in composerCollectionsService.CollectionsTreeStream.WithCancellation(ct).ConfigureAwait(false))
            {
                yield return value;
            }
        }

        public async IAsyncEnumerable<DataUpdate<FolderMetadata>>
            GetPatternsFolderData(CancellationToken ct)
        {

            // Yields a single folder holding two autoresponder entries, then ends the stream. The
            // second entry matches requests whose host equals "mem-web".
            yield return new DataUpdate<FolderMetadata>(new FolderMetadata("json1", "Api2", new[]
            {
                new AutoresponderMetadata("", "1", "json", ResponseType.Inline,
                    "External", AutoresponderRuleMetadata.EMPTY, AutoresponderRuleMetadata.EMPTY),
                new AutoresponderMetadata("wem", "3", "Api2", ResponseType.File, "External",
                    new AutoresponderRuleMetadata("host00", "4", "http.request.host == \"mem-web\""),
                    AutoresponderRuleMetadata.EMPTY),
            }));

        }

        #region Snippets

        /// <summary>
        /// Turns the service's AllMetadata into an async stream; ct is not passed on.
        /// </summary>
        public IAsyncEnumerable<SnippetMetadata[]> GetSnippetsData(CancellationToken ct) =>
            _snippetsForCompositionService.AllMetadata.ToAsyncEnumerable();

        #endregion


        #region Attachments

        public async IAsyncEnumerable<DataUpdate<Attachment[]>> GetAttachmentsData(CancellationToken cancellationToken)
        {
            //Before sending the complete attachments set we need to check validity. It's necessary to send valid attachments only.
            await RemoveInvalidAttachments().ConfigureAwait(false);

            // Reading Updates starts only after the cleanup above has finished, so the first set
            // sent reflects it.
            await foreach (var value in _attachmentsService.Updates.WithCancellation(cancellationToken).ConfigureAwait(false))
            {
                yield return value;
            }
        }

        #endregion

    }
}
