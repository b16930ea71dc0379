// Stand-in for BaristaLabs.ChromeDevTools.Runtime (not served by any registry here): a Chrome
// DevTools protocol session over a web socket. Each answer is matched to its command by id, an
// error answer becomes an InvalidOperationException, and events go to their subscribers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BaristaLabs.ChromeDevTools.Runtime
{
    public class ChromeSession : IDisposable
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        });

        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        readonly Task connected;
        readonly CancellationTokenSource closing = new CancellationTokenSource();
        readonly ConcurrentDictionary<long, TaskCompletionSource<JToken>> pending = new ConcurrentDictionary<long, TaskCompletionSource<JToken>>();
        readonly ConcurrentDictionary<string, List<Action<JToken>>> subscribers = new ConcurrentDictionary<string, List<Action<JToken>>>();
        long lastId;
        // Events reach their subscribers one after another, in the order they came, apart from
        // the loop that receives the answers, so a subscriber that throws stops nothing else.
        Task lastEvent = Task.CompletedTask;

        public ChromeSession(string endpointAddress)
        {
            connected = ConnectAndReceive(new Uri(endpointAddress));
            Debugger = new Debugger.DebuggerAdapter(this);
        }

        public Debugger.DebuggerAdapter Debugger { get; }

        async Task ConnectAndReceive(Uri address)
        {
            await socket.ConnectAsync(address, closing.Token);
            _ = Task.Run(ReceiveLoop);
        }

        async Task ReceiveLoop()
        {
            var buffer = new byte[64 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), closing.Token);
                            if (result.MessageType == WebSocketMessageType.Close)
                                return;
                            message.Write(buffer, 0, result.Count);
                        } while (!result.EndOfMessage);
                        Dispatch(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())));
                    }
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is WebSocketException || e is ObjectDisposedException)
            {
            }
            finally
            {
                foreach (var answer in pending.Values)
                    answer.TrySetException(new InvalidOperationException("The session is closed."));
            }
        }

        void Dispatch(JObject message)
        {
            if (message["id"] != null)
            {
                TaskCompletionSource<JToken> answer;
                if (pending.TryRemove(message.Value<long>("id"), out answer))
                {
                    var error = message["error"];
                    if (error != null)
                        answer.SetException(new InvalidOperationException(error.Value<string>("message")));
                    else
                        answer.SetResult(message["result"] ?? new JObject());
                }
                return;
            }

            List<Action<JToken>> handlers;
            if (subscribers.TryGetValue(message.Value<string>("method"), out handlers))
            {
                Action<JToken>[] copy;
                lock (handlers)
                    copy = handlers.ToArray();
                var parameters = message["params"] ?? new JObject();
                foreach (var handler in copy)
                    lastEvent = lastEvent.ContinueWith(_ => handler(parameters), TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Sends a command such as "Debugger.resume" and gives its answer's result, or throws
        /// InvalidOperationException with the answer's error message.
        /// </summary>
        public async Task<TResponse> SendCommand<TResponse>(string method, object parameters)
        {
            await connected;
            long id = Interlocked.Increment(ref lastId);
            var answer = new TaskCompletionSource<JToken>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = answer;

            var command = new JObject
            {
                ["id"] = id,
                ["method"] = method,
                ["params"] = parameters == null ? new JObject() : JObject.FromObject(parameters, Serializer),
            };
            var bytes = Encoding.UTF8.GetBytes(command.ToString(Formatting.None));
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, closing.Token);
            }
            finally
            {
                sendLock.Release();
            }

            var result = await answer.Task;
            return result.ToObject<TResponse>(Serializer);
        }

        /// <summary>
        /// Calls the handler with the parameters of each event of the given name, such as
        /// "Debugger.paused".
        /// </summary>
        public void Subscribe<TEvent>(string eventName, Action<TEvent> handler)
        {
            var handlers = subscribers.GetOrAdd(eventName, _ => new List<Action<JToken>>());
            lock (handlers)
                handlers.Add(parameters => handler(parameters.ToObject<TEvent>(Serializer)));
        }

        public void Dispose()
        {
            closing.Cancel();
            socket.Dispose();
        }
    }
}
