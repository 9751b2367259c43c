// Stand-in for the game's score server (a game's server is not rebuilt here): the leaderboard's web
// API on HttpListener at 127.0.0.1, with the scores kept in memory.
//   GET  .../scores   -> [{"place":1,"name":"...","score":N}, ...], best first
//   POST .../scores   {name, password, score}: a new name is stored; a known name with its password
//                     keeps the better score; a wrong password is refused
//   POST .../myscore  {name, password} -> {"score":N}, or {"error":"..."}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class LeaderboardServer
{
    record Request(string name, string password, int score);

    readonly Dictionary<string, Request> players = new Dictionary<string, Request>();
    readonly HttpListener listener = new HttpListener();

    // The address that LeaderboardUI's apiScores and apiMyScore extend.
    public string Url { get; }

    public LeaderboardServer(int port)
    {
        Url = $"http://127.0.0.1:{port}/api/leaderboard";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        var server = new LeaderboardServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Console.WriteLine("Leaderboard stand-in at " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Stop() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) when (!listener.IsListening) { return; }

            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            object answer = context.Request.HttpMethod switch
            {
                "GET" when path.EndsWith("/scores") => players.Values.OrderByDescending(p => p.score)
                    .Select((p, i) => new { place = i + 1, p.name, p.score }),
                "POST" when path.EndsWith("/scores") => Submit(JsonSerializer.Deserialize<Request>(body)),
                "POST" when path.EndsWith("/myscore") => MyScore(JsonSerializer.Deserialize<Request>(body)),
                _ => null,
            };
            context.Response.StatusCode = answer == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer ?? new { error = "Not found" }));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    object Submit(Request entry)
    {
        if (players.TryGetValue(entry.name, out Request known))
        {
            if (known.password != entry.password)
                return new { error = "Wrong password" };
            if (known.score >= entry.score)
                return new { score = known.score };
        }
        players[entry.name] = entry;
        return new { entry.score };
    }

    object MyScore(Request entry) =>
        players.TryGetValue(entry.name, out Request known) && known.password == entry.password
            ? new { known.score }
            : new { error = "Wrong name or password" };
}
