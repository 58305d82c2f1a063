/*
 * Serves the host process web socket and routes messages between the host, the client UI and the
 * notifications service. Messages read from the host socket go through HandleReceivedMessage. So
 * do messages that the client communication service raises while a host socket is open.
 * HandleReceivedMessage switches on the message type. Some types are sent back to the host, some
 * are passed to the client, and some become notifications whose result decides a reply. Session
 * import and export either run here or ask for the details they lack. Any type without a case
 * throws NotImplementedException.
 */
using System;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.AutoUpdate;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Services.WebSockets;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Middlewares
{
    internal class HostProcessCommunicatonMiddleware : BiDirectionalWebSocketMiddlerwareBase
    {
        private readonly INotificationsService notificationsService;
        private readonly IClientCommunicationService clientCommunicationService;
        private readonly ISessionsImporter sessionsImporter;
        private readonly ISessionsExporter sessionsExporter;

        public HostProcessCommunicatonMiddleware(
            RequestDelegate next,
            ISerializer serializer,
            IStringEncoder stringEncoder,
            INotificationsService notificationsService,
            ILogger<WebSocketWrapper> logger,
            IClientCommunicationService clientCommunicationService,
            ISessionsImporter sessionsImporter,
            ISessionsExporter sessionsExporter)
            : base(next, serializer, stringEncoder, logger)
        {
            this.notificationsService = notificationsService;
            this.clientCommunicationService = clientCommunicationService;
            this.sessionsImporter = sessionsImporter;
            this.sessionsExporter = sessionsExporter;
        }

        protected override void HandleReceivedData(string json)
        {
            MessageWithPayload<string> message = this.serializer.Deserialize<MessageWithPayload<string>>(json);
            this.HandleReceivedMessage(message);
        }

        protected override async Task Invoke(IWebSocket webSocket)
        {
            // Client messages reach this handler only while a host socket is open. The finally
            // block unsubscribes, so a finished socket receives no more forwarded messages.
            this.clientCommunicationService.Received += this.OnClientMessageReceived;

            try
            {
                ReceiveSocketData(webSocket);
                await SendWebSocketData(webSocket);
            }
            finally
            {
                this.clientCommunicationService.Received -= this.OnClientMessageReceived;
            }
        }

        private void HandleReceivedMessage(MessageWithPayload<string> message)
        {
            switch (message.Type)
            {
                case MessageType.CheckForUpdate:
                    // The check request is sent back over this socket as a message type with no
                    // payload.
                    this.SendMessage(MessageType.CheckForUpdate);
                    break;
                case MessageType.UpdateAvailable:
                    UpdateInfo updateInfo = this.serializer.Deserialize<UpdateInfo>(message.payload);
                    // The notification result triggers a reply only on approval. That reply has
                    // type DownloadUpdate and carries the integer result as its payload.
                    ShowNotification(NotificationType.UpdateAvailable, updateInfo, (int result) =>
                    {
                        this.HandlePermissionNotificationResult(result, MessageType.DownloadUpdate);
                    });
                    break;
                case MessageType.UpdateDownloaded:
                    DownloadedUpdateInfo downloadedUpdateInfo = this.serializer.Deserialize<DownloadedUpdateInfo>(message.payload);
                    // On refusal, the user is still told when the downloaded update is marked to
                    // install on quit.
                    ShowNotification(NotificationType.UpdateDownloaded, downloadedUpdateInfo, (int result) => this.HandleInstallUpdateResult(result, downloadedUpdateInfo));
                    break;
                case MessageType.ImportSessions:
                    SessionImportPayload payloadForImport = this.serializer.Deserialize<SessionImportPayload>(message.payload);
                    // With no storage format, the request goes to the client unchanged. With a
                    // format but no target path, the host is asked to show the import dialog. With
                    // both, the import runs here. For example, a format with targetPath "" gives
                    // ShowImportSessionDialog.
                    if (payloadForImport.sessionStorageFormat == null)
                    {
                        this.clientCommunicationService.SendMessage(MessageType.ImportSessions, payloadForImport);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(payloadForImport.targetPath))
                        {
                            this.SendMessage(MessageType.ShowImportSessionDialog, payloadForImport);
                        }
                        else
                        {
                            this.sessionsImporter.ImportSessions(payloadForImport.sessionStorageFormat.FormatName, payloadForImport.targetPath, null);
                        }
                    }

                    break;
                case MessageType.ExportSessions:
                    SessionExportPayload payloadForExport = this.serializer.Deserialize<SessionExportPayload>(message.payload);
                    // Export also goes to the client when only selected sessions are wanted but no
                    // indices came with the request, e.g. exportSelectedSessionsOnly true and
                    // selectedIndices null. Otherwise the same format and path rules as import
                    // apply.
                    if (payloadForExport.sessionStorageFormat == null ||
                        (payloadForExport.exportSelectedSessionsOnly && payloadForExport.selectedIndices == null))
                    {
                        this.clientCommunicationService.SendMessage(MessageType.ExportSessions, payloadForExport);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(payloadForExport.targetPath))
                        {
                            this.SendMessage(MessageType.ShowExportSessionDialog, payloadForExport);
                        }
                        else
                        {
                            this.ExportSessions(payloadForExport);
                        }
                    }

                    break;
                case MessageType.MinimizeApplication:
                case MessageType.ToggleApplicationWindow:
                case MessageType.CloseApplication:
                    // These window commands are sent back over this socket as the bare type, and
                    // any payload is dropped.
                    this.SendMessage(message.Type);
                    break;
                case MessageType.ApplicationWindowStatus:
                    // Window status goes to the client instead, with its payload passed on as the
                    // raw string.
                    this.clientCommunicationService.SendMessage(MessageType.ApplicationWindowStatus, message.payload);
                    break;
                case MessageType.CreateNewWindow:
                    // The whole message, payload included, goes back over this socket as received.
                    this.Send(message);
                    break;
                case MessageType.NoNewUpdates:
                    this.notificationsService.ShowNotification(NotificationType.NoNewUpdates);
                    break;
                default:
                    // Every type without a case throws, whether it came from the host or the
                    // client channel. A new message type therefore needs a case here.
                    throw new NotImplementedException("Handler for MessageType " + message.Type + " is not implemented.");
            }
        }

        private void OnClientMessageReceived(object sender, MessageWithPayload<string> e)
        {
            this.HandleReceivedMessage(e);
        }

        private void ExportSessions(SessionExportPayload payload)
        {
            // Indices are passed only for a selected-only export; otherwise null is passed even if
            // indices were sent. Both calls export from the live sessions source.
            if (payload.exportSelectedSessionsOnly)
            {
                this.sessionsExporter.ExportSessions(SessionDataService.LiveSessionsSourceId, payload.sessionStorageFormat.FormatName, payload.targetPath, payload.selectedIndices);
            }
            else
            {
                this.sessionsExporter.ExportSessions(SessionDataService.LiveSessionsSourceId, payload.sessionStorageFormat.FormatName, payload.targetPath, null);
            }
        }

        private void HandlePermissionNotificationResult(int result, MessageType responseMessageType)
        {
            if (IsPermissionGranted(result))
            {
                this.SendMessage(responseMessageType, result);
            }
        }

        private void HandleInstallUpdateResult(int result, DownloadedUpdateInfo downloadedUpdateInfo)
        {
            if (IsPermissionGranted(result))
            {
                this.SendMessage(MessageType.InstallUpdate, result);
            }
            else
            {
                if (downloadedUpdateInfo.willBeInstalledOnQuit)
                {
                    this.notificationsService.ShowNotification(NotificationType.InstallingUpdatesOnAppQuit);
                }
            }
        }

        /// <summary>
        /// Wraps resultAction in a lambda for the notifications service, which later calls it with
        /// the integer result for this notification.
        /// </summary>
        private void ShowNotification(NotificationType notificationType, object incomingMessagePayload, Action<int> resultAction)
        {
            this.notificationsService.ShowNotification(notificationType, incomingMessagePayload, (int result) =>
             {
                 resultAction(result);
             });
        }

        private bool IsPermissionGranted(int notificationResult)
        {
            // Only a result of exactly 1 counts as granted. Any other value, such as 0 or 2,
            // counts as refused.
            return notificationResult == 1;
        }
    }
}
