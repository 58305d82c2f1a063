/*
 * Adapts a raw WebSocket to IWebSocket. SendAsync sends each buffer as one complete text message,
 * and ReceiveAsync joins incoming frames back into a whole message. Failures are logged rather
 * than thrown: a failed send simply returns, and a failed or closing receive returns null, so
 * callers must treat null as the end of the connection.
 */
namespace Fiddler.WebUi.Services.WebSockets
{
	using System;
	using System.IO;
	using System.Net.WebSockets;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.Extensions.Logging;
	using WebUi.Services.Interfaces;

	internal class WebSocketWrapper: IWebSocket
	{
		private readonly WebSocket webSocket;
		private readonly ILogger<WebSocketWrapper> logger;

		public WebSocketWrapper(WebSocket webSocket, ILogger<WebSocketWrapper> logger)
		{
			this.webSocket = webSocket;
			this.logger = logger;
		}

		public ConnectionStatus Status => (ConnectionStatus)this.webSocket.State;
		
		public async Task SendAsync(byte[] buffer)
		{
			ArraySegment<byte> messageSegment = new ArraySegment<byte>(buffer);
			try
			{
				await this.webSocket.SendAsync(messageSegment, WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch(Exception e)
			{
				this.logger.LogError(e, e.Message);
			} 
		}

		public async Task<byte[]> ReceiveAsync()
		{
			const int chunkSize = 4096;
			var buffer = new byte[chunkSize];
			var inputSegment = new ArraySegment<byte>(buffer);

			WebSocketReceiveResult receiveResult = null;
			
			using(var stream = new MemoryStream())
			{
				do
				{
					try
					{
						receiveResult = await this.webSocket.ReceiveAsync(inputSegment, CancellationToken.None);
						if(receiveResult.MessageType == WebSocketMessageType.Close)
						{
							return null;
						}
						// The 4096-byte buffer is reused on each pass and only Count bytes are
						// copied, so a 10000-byte message arrives over three passes as 4096, 4096
						// and 1808 bytes.
						stream.Write(inputSegment.Array!, inputSegment.Offset, receiveResult.Count);
					}
					catch(Exception e)
					{
						this.logger.LogError(e, e.Message);
						return null;
					}
					
				} while (!receiveResult.EndOfMessage);

				return stream.ToArray();
			}
		}
	}
}
