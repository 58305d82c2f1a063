/*
 * Lets server code call a client method over SignalR and await a JSON reply. Each call gets a
 * fresh Guid appended as its last argument, and a pending TaskCompletionSource is kept under that
 * Guid in a static map shared by all calls. OnResponse completes it when the client answers with
 * the same Guid. The reply string is then deserialized to the requested type, and the map entry is
 * removed whether the call returns, times out or throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Extensions
{
    public static class HubExtensions
    {
        public static async Task<TResponse> SendWithResponse<TResponse>(this IClientProxy client, string method, params object[] parameters)
        {
            // A timeout of zero means waiting for the reply with no limit.
            return await SendWithResponseWithTimeout<TResponse>(client, method, 0, parameters);
        }

        static readonly ConcurrentDictionary<Guid, TaskCompletionSource<string>> clientResponses = new ConcurrentDictionary<Guid, TaskCompletionSource<string>>();
        public static async Task<TResponse> SendWithResponseWithTimeout<TResponse>(this IClientProxy client, string method, int timeoutInSeconds, params object[] parameters)
        {
            var id = Guid.NewGuid();
            var source = new TaskCompletionSource<string>();
            clientResponses.TryAdd(id, source);

            // Add the guid as an extra parameter for the invocation so we can correlate responses to requests
            Array.Resize(ref parameters, parameters.Length + 1);
            parameters[parameters.Length - 1] = id;

            try
            {
                var hasTimeout = timeoutInSeconds != 0;
                var token = hasTimeout
                    ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutInSeconds)).Token
                    : CancellationToken.None;

                // When a timeout is set, the token covers only this send; the reply wait below has
                // its own delay.
                await client.SendAsync(method, parameters, token);

                var responseTask = source.Task;
                var response = string.Empty;
                // With a timeout, the reply and a delay of the same length race and the first to
                // finish decides. For example, a 5-second timeout waits 5000 ms, then throws
                // TimeoutException if no reply has come.
                if (!hasTimeout || responseTask == await Task.WhenAny(responseTask, Task.Delay(timeoutInSeconds * 1000)))
                {
                    response = await responseTask;
                }
                else
                {
                    throw new TimeoutException();
                }

                return JsonConvert.DeserializeObject<TResponse>(response);
            }
            finally
            {
                clientResponses.TryRemove(id, out source);
            }
        }

        /// <summary>
        /// A reply whose id is unknown or already removed is dropped, and TrySetResult ignores a
        /// second reply for the same id.
        /// </summary>
        public static void OnResponse(Guid id, string response)
        {
            if (clientResponses.TryGetValue(id, out var source))
            {
                source.TrySetResult(response);
            }
        }
    }
}
