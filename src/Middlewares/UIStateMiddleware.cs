using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.NetworkInformation;
using Fiddler.WebUi.Services.WebSockets;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fiddler.WebUi.Middlewares
{
    /// <summary>
    /// Provides the mechanism for the server to broadcast updated UI state to clients
    /// </summary>
    internal class UIStateMiddleware : WebSocketMiddlewareBase
    {
        public UIStateMiddleware(
                RequestDelegate next,
                ISerializer serializer,
                IStringEncoder stringEncoder,
                ILogger<WebSocketWrapper> logger
            )
                : base(next, serializer, stringEncoder, logger)
        {
        }

        /// <summary>
        /// Runs once for each new connection from a UI window to the server (via websocket)
        /// </summary>
        protected async override Task Invoke(IWebSocket webSocket)
        {
            // Send initial data
            SendInitialNetworkInformation(NetworkInformationService.Instance.GetNetworkInformation());

            // Listen for updates to the network info and broadcast it via the websocket
            NetworkInformationService.Instance.NetworkAvailabilityUpdate += this.OnNetworkAvailabilityUpdate;
            // These handlers are attached to a shared singleton, so they must be removed when the
            // socket ends. Otherwise events would keep calling into a closed connection.
            NetworkInformationService.Instance.HostAddressesUpdate += this.OnHostAddressesUpdate;

            try
            {
                // Start sending socket data
                await SendWebSocketData(webSocket);
            }
            finally
            {
                // Unlisten/unsubscribe to session-specific updates
                NetworkInformationService.Instance.HostAddressesUpdate -= this.OnHostAddressesUpdate;
                NetworkInformationService.Instance.NetworkAvailabilityUpdate -= this.OnNetworkAvailabilityUpdate;
            }
        }

        private void SendInitialNetworkInformation(Models.NetworkInformation networkInfo)
        {
            SendMessage(MessageType.InitialNetworkInformation, networkInfo);
        }

        /// <summary>
        /// Each change is sent on its own message type, so the client can update the availability
        /// and the addresses separately.
        /// </summary>
        private void OnNetworkAvailabilityUpdate(object sender, bool newStatus)
        {
            SendMessage(MessageType.NetworkAvailabilityUpdated, newStatus);
        }

        private void OnHostAddressesUpdate(object sender,
        IEnumerable<string> updatedHostAddresses)
        {
            SendMessage(MessageType.HostAddressesUpdate, updatedHostAddresses);
        }
    }
}
