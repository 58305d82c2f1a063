using System;
using System.Threading.Tasks;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Services.Composer;
using Fiddler.WebUi.Services.Core;
using Microsoft.AspNetCore.SignalR;

namespace Fiddler.WebUi.Hubs
{
    /// <summary>
    /// The hub's main part: the services its streams read, the connection of the browser client,
    /// and the method through which the client answers a question sent with SendWithResponse.
    /// </summary>
    public partial class FiddlerHub : Hub
    {
        /// <summary>
        /// The connection of the client that connected last; services send it their questions
        /// through IHubContext&lt;FiddlerHub&gt;. Null until a client connects.
        /// </summary>
        public static string angularConnectionId;

        private readonly ComposerCollectionsService composerCollectionsService;
        private readonly SnippetsForCompositionService _snippetsForCompositionService;
        private readonly AttachmentsService _attachmentsService;
        private readonly RequestMetadataStreamingService requestMetadataStreamingService;

        public FiddlerHub(ComposerCollectionsService composerCollectionsService,
            SnippetsForCompositionService snippetsForCompositionService,
            AttachmentsService attachmentsService,
            RequestMetadataStreamingService requestMetadataStreamingService)
        {
            this.composerCollectionsService = composerCollectionsService;
            this._snippetsForCompositionService = snippetsForCompositionService;
            this._attachmentsService = attachmentsService;
            this.requestMetadataStreamingService = requestMetadataStreamingService;
        }

        public override Task OnConnectedAsync()
        {
            angularConnectionId = Context.ConnectionId;
            return base.OnConnectedAsync();
        }

        /// <summary>
        /// The client's reply to a question: the id that came as the question's last argument,
        /// and the answer as JSON (e.g. "true").
        /// </summary>
        public void OnResponse(Guid id, string response)
        {
            HubExtensions.OnResponse(id, response);
        }

        public Task RemoveInvalidAttachments() => _attachmentsService.RemoveInvalidAttachmentsAsync();
    }
}
