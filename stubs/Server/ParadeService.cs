// Stand-in for the parade web service and news feed (cannot be had here): answers GET from the files under data/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ParadeServer
{
    /// <summary>
    /// An HTTP server on 127.0.0.1: /api/v2/event/{id}, /api/v2/event/pins/{id},
    /// /api/v2/event/calendarevents/{id} and /api/v2/event/markers/{type}/{id} (the set's markers of
    /// that MarkerType) from data/{event,pins,calendarevents,markers}/{id}.json, and any feed path
    /// from data/feed/{path}.xml. Anything else answers 404.
    /// </summary>
    public sealed class ParadeService : IDisposable
    {
        /// <summary>
        /// The constructor starts a loop that takes each request, splits its path into segments and
        /// passes only GETs whose segments are all letters, digits, underscores or hyphens to
        /// Answer, which maps api/v2/event paths to JSON files and other paths to feed XML; a
        /// missing file gives default, sent as 404 "not found". Dispose closes the listener, and
        /// the failed wait ends the loop.
        /// </summary>
        static readonly Regex Segment = new Regex("^[A-Za-z0-9_-]+$");
        readonly HttpListener mListener = new HttpListener();

        public string Url { get; }

        public string DataDir { get; }

        ParadeService(int port, string dataDir)
        {
            Url = "http://127.0.0.1:" + port;
            DataDir = dataDir;
            mListener.Prefixes.Add(Url + "/");
            mListener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Starts serving the data folder (the one beside this assembly unless given) on the port,
        /// or on a free one when it is 0.
        /// </summary>
        public static ParadeService Start(int port, string dataDir = null)
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            return new ParadeService(port, dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
        }

        public void Dispose() => mListener.Close();

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await mListener.GetContextAsync(); }
                catch (Exception) { return; }

                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                var answer = context.Request.HttpMethod == "GET" && path.All(Segment.IsMatch) ? Answer(path) : default;
                var body = Encoding.UTF8.GetBytes(answer.Body ?? "not found");
                context.Response.StatusCode = answer.Body == null ? 404 : 200;
                context.Response.ContentType = (answer.Type ?? "text/plain") + "; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        (string Type, string Body) Answer(string[] path)
        {
            if (path.Length < 4 || path[0] != "api" || path[1] != "v2" || path[2] != "event")
                return Read("application/rss+xml", Path.Combine("feed", Path.Combine(path) + ".xml"));
            if (path.Length == 4)
                return Json("event", path[3]);
            if (path.Length == 5 && (path[3] == "pins" || path[3] == "calendarevents"))
                return Json(path[3], path[4]);
            if (path.Length == 6 && path[3] == "markers" && Json("markers", path[5]).Body is string markers)
            {
                var ofType = JsonNode.Parse(markers).AsArray().Where(m => string.Equals((string)m["MarkerType"], path[4], StringComparison.OrdinalIgnoreCase));
                return ("application/json", new JsonArray(ofType.Select(m => m.DeepClone()).ToArray()).ToJsonString());
            }
            return default;
        }

        (string Type, string Body) Json(string kind, string id) => Read("application/json", Path.Combine(kind, id + ".json"));

        (string Type, string Body) Read(string type, string file)
        {
            file = Path.Combine(DataDir, file);
            return File.Exists(file) ? (type, File.ReadAllText(file)) : default;
        }
    }
}
