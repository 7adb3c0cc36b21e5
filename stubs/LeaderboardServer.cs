// Stand-in for the game's leaderboard server: a small HTTP server on 127.0.0.1. GET /get answers the
// entries as a JSON array of {"name","score"}, best first; POST /submit takes the form fields name,
// score and signature, refuses a signature that is not the SHA-256 hex of key + name + score with 403,
// and keeps each name's best score.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public sealed class LeaderboardServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, int> best = new Dictionary<string, int>();
    private readonly string key;

    public string Url { get; }

    /// <summary>Starts listening on a free port of 127.0.0.1.</summary>
    public LeaderboardServer(string key)
    {
        this.key = key;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}";
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception) { return; }
            try { Answer(context); }
            finally { context.Response.Close(); }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath, method = context.Request.HttpMethod;
        if (method == "GET" && path == "/get")
        {
            lock (best) Write(context, 200, JsonSerializer.Serialize(best.OrderByDescending(e => e.Value).Select(e => new { name = e.Key, score = e.Value })));
        }
        else if (method == "POST" && path == "/submit")
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string name = form["name"], signature = form["signature"];
            if (string.IsNullOrEmpty(name) || !int.TryParse(form["score"], out int score)) Write(context, 400, "{\"error\":\"name and score are required\"}");
            else if (signature != Hash(key + name + score)) Write(context, 403, "{\"error\":\"invalid signature\"}");
            else
            {
                lock (best) best[name] = Math.Max(score, best.TryGetValue(name, out int old) ? old : score);
                Write(context, 200, "{\"status\":\"ok\"}");
            }
        }
        else Write(context, 404, "{\"error\":\"not found\"}");
    }

    private static string Hash(string data)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
    }

    private static void Write(HttpListenerContext context, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    public void Dispose() { listener.Stop(); }
}
