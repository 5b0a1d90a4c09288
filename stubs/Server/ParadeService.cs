// Stand-in for the parade web service and news feed (cannot be had here): answers GET from files under data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ParadeServer
{
    /// <summary>
    /// A small HTTP/1.1 server on 127.0.0.1. Routes (GET only):
    /// /api/v2/event/{id}, /api/v2/event/pins/{id}, /api/v2/event/calendarevents/{id},
    /// /api/v2/event/markers/{type}/{id} (filtered by MarkerType name), and any feed path with a
    /// file under data/feed (path + ".xml"). Everything else answers 404; other methods 405.
    /// Each request is answered with Connection: close.
    /// </summary>
    public sealed class ParadeService : IDisposable
    {
        static readonly Regex IdPattern = new Regex("^[a-z0-9-]+$", RegexOptions.CultureInvariant);
        static readonly Regex TypePattern = new Regex("^[A-Za-z0-9]+$", RegexOptions.CultureInvariant);
        static readonly Regex FeedSegmentPattern = new Regex("^[A-Za-z0-9_-]+$", RegexOptions.CultureInvariant);

        readonly TcpListener _listener;
        readonly CancellationTokenSource _stop = new CancellationTokenSource();
        readonly Task _acceptLoop;
        int _disposed;

        public string Url { get; }
        public int Port { get; }
        public string DataDir { get; }

        ParadeService(TcpListener listener, string dataDir)
        {
            _listener = listener;
            DataDir = dataDir;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Url = "http://127.0.0.1:" + Port;
            _acceptLoop = Task.Run(AcceptLoop);
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port).</summary>
        public static ParadeService Start(int port, string dataDir = null)
        {
            if (dataDir == null)
            {
                var location = typeof(ParadeService).Assembly.Location;
                var baseDir = string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
                dataDir = Path.Combine(baseDir, "data");
            }
            dataDir = Path.GetFullPath(dataDir);
            if (!Directory.Exists(dataDir))
                throw new DirectoryNotFoundException("ParadeServer data folder not found: " + dataDir);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return new ParadeService(listener, dataDir);
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
            _stop.Cancel();
            _listener.Stop();
            try { _acceptLoop.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
            _stop.Dispose();
        }

        async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                catch (OperationCanceledException) { break; }
                catch (ObjectDisposedException) { break; }
                catch (SocketException) { if (_stop.IsCancellationRequested) break; continue; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = await ReadHead(stream, _stop.Token);
                    if (head == null) return;

                    var requestLine = head.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
                    if (requestLine.Length < 2) { await Write(stream, 400, "Bad Request", "text/plain", "bad request"); return; }

                    var method = requestLine[0];
                    var target = requestLine[1];
                    if (method != "GET")
                    {
                        await Write(stream, 405, "Method Not Allowed", "text/plain", "method not allowed", "Allow: GET\r\n");
                        return;
                    }

                    var answer = Answer(target);
                    if (answer == null)
                        await Write(stream, 404, "Not Found", "text/plain", "not found");
                    else
                        await Write(stream, 200, "OK", answer.Value.ContentType, answer.Value.Body);
                }
                catch (Exception)
                {
                    // A client that went away or sent garbage; nothing to do.
                }
            }
        }

        static async Task<string> ReadHead(NetworkStream stream, CancellationToken cancel)
        {
            var buffer = new byte[8192];
            var received = new List<byte>();
            while (received.Count < 65536)
            {
                int n = await stream.ReadAsync(buffer.AsMemory(), cancel);
                if (n == 0) break;
                for (int i = 0; i < n; i++) received.Add(buffer[i]);
                var text = Encoding.ASCII.GetString(received.ToArray());
                int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (end >= 0) return text.Substring(0, end);
            }
            return null;
        }

        static async Task Write(NetworkStream stream, int status, string reason, string contentType, string body, string extraHeaders = "")
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            var head = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {contentType}; charset=utf-8\r\nContent-Length: {bytes.Length}\r\n{extraHeaders}Connection: close\r\n\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(headBytes, 0, headBytes.Length);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            await stream.FlushAsync();
        }

        /// <summary>Maps a request target to a response body, or null for 404.</summary>
        (string ContentType, string Body)? Answer(string target)
        {
            int q = target.IndexOfAny(new[] { '?', '#' });
            var path = q >= 0 ? target.Substring(0, q) : target;
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // Absolute-form request target: keep the path only.
                int slash = path.IndexOf('/', path.IndexOf("://", StringComparison.Ordinal) + 3);
                path = slash >= 0 ? path.Substring(slash) : "/";
            }
            path = path.TrimEnd('/');
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length >= 3 && parts[0] == "api" && parts[1] == "v2" && parts[2] == "event")
            {
                if (parts.Length == 4)
                    return Json(File("event", parts[3]));
                if (parts.Length == 5 && parts[3] == "pins")
                    return Json(File("pins", parts[4]));
                if (parts.Length == 5 && parts[3] == "calendarevents")
                    return Json(File("calendarevents", parts[4]));
                if (parts.Length == 6 && parts[3] == "markers")
                    return Json(Markers(parts[4], parts[5]));
                return null;
            }

            return Feed(parts);
        }

        static (string, string)? Json(string body) => body == null ? null : ("application/json", body);

        string File(string kind, string id)
        {
            if (!IdPattern.IsMatch(id)) return null;
            var file = Path.Combine(DataDir, kind, id + ".json");
            return System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : null;
        }

        string Markers(string type, string id)
        {
            if (!TypePattern.IsMatch(type)) return null;
            var all = File("markers", id);
            if (all == null) return null;

            var result = new JsonArray();
            foreach (var marker in JsonNode.Parse(all).AsArray())
            {
                var value = marker?["MarkerType"];
                if (value == null) continue;
                bool match = value.GetValueKind() == JsonValueKind.String
                    ? string.Equals(value.GetValue<string>(), type, StringComparison.OrdinalIgnoreCase)
                    : value.GetValueKind() == JsonValueKind.Number && value.ToJsonString() == type;
                if (match) result.Add(marker.DeepClone());
            }
            return result.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
        }

        (string, string)? Feed(string[] parts)
        {
            if (parts.Length == 0) return null;
            foreach (var part in parts)
                if (!FeedSegmentPattern.IsMatch(part)) return null;

            var file = Path.Combine(DataDir, "feed", Path.Combine(parts) + ".xml");
            if (!System.IO.File.Exists(file)) return null;
            return ("application/rss+xml", System.IO.File.ReadAllText(file));
        }
    }
}
