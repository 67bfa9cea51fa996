// Stands in for the app's backend API and the gift-card provider: a loopback-only server answering every route the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

string url = "http://127.0.0.1:5180";
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
    else if (args[i].StartsWith("--urls=")) url = args[i].Substring("--urls=".Length);
    else if (args[i].StartsWith("http")) url = args[i];
}
StandIn.StandInServer.Start(url.Split(';')[0]).WaitForShutdown();

namespace StandIn
{
    /// <summary>The host-side entry: start the server, take it off line, clear its state, expire issued id tokens.</summary>
    public static class StandInServer
    {
        /// <summary>When false every request's connection is aborted, so clients see a network error.</summary>
        public static bool Online { get; set; } = true;

        /// <summary>While true a video reply sends half its bytes, then waits until it is false again, as a stalled connection does.</summary>
        public static bool HoldVideos { get; set; }

        /// <summary>A bundle key whose download answers 503, as a failed transfer does.</summary>
        public static string FailingBundle { get; set; }

        /// <summary>"http://127.0.0.1:&lt;port&gt;/" of the last server started.</summary>
        public static string BaseUrl { get; private set; }

        /// <summary>"METHOD /path" of every request received since the last Reset.</summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>Builds, starts and returns the server on 127.0.0.1 at the port of <paramref name="url"/> (0 picks a free one).</summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0")
        {
            int port = new Uri(url).Port;
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                Requests.Enqueue(context.Request.Method + " " + context.Request.Path);
                if (!Online) { context.Abort(); return; }
                await next(context);
            });
            MapRoutes(app);
            Accounts.Map(app);
            app.Start();
            BaseUrl = app.Urls.First().TrimEnd('/') + "/";
            return app;
        }

        /// <summary>Clears accounts (back to the seeded ones), devices, sessions, used gift cards; puts the server back on line.</summary>
        public static void Reset()
        {
            Accounts.Reset();
            GiftCards.Reset();
            Requests.Clear();
            Online = true;
            HoldVideos = false;
            FailingBundle = null;
        }

        /// <summary>Every id token issued so far answers 401 until token/refresh issues a new one.</summary>
        public static void ExpireTokens() => Accounts.ExpireTokens();

        private static void MapRoutes(WebApplication app)
        {
            app.MapMethods("/", new[] { "GET", "HEAD" }, () => Results.Text("ok"));
            app.MapGet("config", (HttpRequest request) => Http.Template("config.json", request));
            app.MapPost("content", (HttpRequest request) => Http.Reply(new { status = true, data = Catalogue.Content(Http.BaseOf(request)) }));
            app.MapPost("scenes", (HttpRequest request) => Http.Reply(new { status = true, data = Catalogue.Scenes(Http.BaseOf(request)) }));
            app.MapGet("languages/{name}", (string name) =>
            {
                string path = Path.Combine(Data.Folder, "languages", Path.GetFileName(name) + ".json");
                return File.Exists(path) ? Results.Text(File.ReadAllText(path), "application/json", Encoding.UTF8) : Results.NotFound();
            });
            app.MapGet("bundles/{key}", (string key) => key == FailingBundle ? Results.StatusCode(503) :
                Catalogue.Bundle(key) is string text ? Results.Text(text, "text/plain", Encoding.UTF8) : Results.NotFound());
            app.MapGet("images/{file}", (string file) =>
                Catalogue.Image(file) is byte[] png ? Results.Bytes(png, "image/png") : Results.NotFound());
            app.MapGet("videos/{file}", async (string file, HttpContext context) =>
            {
                var video = Catalogue.VideoFile(file);
                if (video == null) return Results.NotFound();
                if (video.Forbidden) return Results.Text("Este conteúdo não está disponível na sua região.", "text/plain", Encoding.UTF8, 403);
                if (!HoldVideos) return Results.Bytes(video.Bytes, "video/mp4");
                int half = video.Bytes.Length / 2;
                context.Response.ContentType = "video/mp4";
                context.Response.ContentLength = video.Bytes.Length;
                try
                {
                    await context.Response.Body.WriteAsync(video.Bytes, 0, half, context.RequestAborted);
                    await context.Response.Body.FlushAsync(context.RequestAborted);
                    while (HoldVideos) await Task.Delay(20, context.RequestAborted);
                    await context.Response.Body.WriteAsync(video.Bytes, half, video.Bytes.Length - half, context.RequestAborted);
                }
                catch (Exception e) when (e is OperationCanceledException || e is IOException) { }
                return Results.Empty;
            });
            app.MapGet("parameters", () => Http.Reply(new { body = new { status = true, items = Data.Load("parameters.json")["items"] } }));
            app.MapGet("news-list", (HttpRequest request) =>
                Http.Reply(new { status = true, body = new { status = true, items = JsonNode.Parse(Data.Template("news.json", Http.BaseOf(request)))["items"] } }));
            app.MapGet("v1/gift-cards/{code}", (string code, HttpRequest request) => GiftCards.Verify(code, request));
            app.MapPut("v1/gift-cards/{code}/activate", (string code, HttpRequest request) => GiftCards.Activate(code, request));
        }
    }

    /// <summary>The data folder copied next to the assembly, and "{base}" templates filled with the request's base address.</summary>
    internal static class Data
    {
        public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "data");

        public static JsonNode Load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, file)));

        public static string Template(string file, string baseUrl) => File.ReadAllText(Path.Combine(Folder, file)).Replace("{base}", baseUrl);
    }

    /// <summary>Shared reply and request helpers; JSON keys are written exactly as the app reads them.</summary>
    internal static class Http
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string BaseOf(HttpRequest request) => $"{request.Scheme}://{request.Host.Value}{request.PathBase.Value}/";

        public static IResult Reply(object value, int status = 200) =>
            Results.Text(JsonSerializer.Serialize(value, Options), "application/json", Encoding.UTF8, status);

        public static IResult Template(string file, HttpRequest request) =>
            Results.Text(Data.Template(file, BaseOf(request)), "application/json", Encoding.UTF8);

        /// <summary>The request body as a JSON object; an empty or non-JSON body gives an empty object.</summary>
        public static async Task<JsonObject> Body(HttpRequest request)
        {
            string text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            try { return JsonNode.Parse(text) as JsonObject ?? new JsonObject(); }
            catch (JsonException) { return new JsonObject(); }
        }

        /// <summary>The property of <paramref name="o"/> named <paramref name="key"/>, whatever its case.</summary>
        public static JsonNode Get(JsonObject o, string key) =>
            o?.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

        public static string Str(JsonObject o, string key) =>
            Get(o, key) is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;

        public static bool Bool(JsonObject o, string key) => Get(o, key) is JsonValue v && v.TryGetValue(out bool b) && b;

        /// <summary>Sets a property, keeping the spelling of an existing key of the same name.</summary>
        public static void Set(JsonObject o, string key, JsonNode value) =>
            o[o.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Key ?? key] = value;
    }

    /// <summary>Stands in for the gift-card provider: cards from data/giftcards.json, activations kept in memory.</summary>
    internal static class GiftCards
    {
        private static readonly object Gate = new object();
        private static readonly JsonArray Cards = Data.Load("giftcards.json").AsArray();
        private static readonly Dictionary<string, DateTime> Activated = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        public static void Reset() { lock (Gate) Activated.Clear(); }

        public static IResult Verify(string code, HttpRequest request) => Handle(code, request, false);

        public static IResult Activate(string code, HttpRequest request) => Handle(code, request, true);

        private static IResult Handle(string code, HttpRequest request, bool activate)
        {
            if (!request.Headers.Authorization.ToString().StartsWith("Bearer ")) return Http.Reply(new { message = "Unauthorized" }, 401);
            var card = Cards.Select(c => c.AsObject()).FirstOrDefault(c => string.Equals((string)c["code"], code, StringComparison.OrdinalIgnoreCase));
            if (card == null) return Http.Reply(new { message = $"Gift card {code} not found" }, 404);
            lock (Gate)
            {
                if (Activated.ContainsKey(code)) return Http.Reply(new { message = $"Gift card {code} was already activated", data = Model(card) }, 409);
                if (activate) Activated[code] = DateTime.UtcNow;
                return Http.Reply(new { data = Model(card) });
            }
        }

        private static object Model(JsonObject card)
        {
            string code = (string)card["code"], created = (string)card["created"];
            bool active = Activated.TryGetValue(code, out DateTime when);
            var histories = new List<object> { new { event_date = created, status = "CREATED" } };
            if (active) histories.Add(new { event_date = when.ToString("o"), status = "ACTIVATED" });
            return new
            {
                amount = (double)card["amount"], code, creation_date = created, establishment_number = "0001",
                expiration_date = (string)card["expires"], histories,
                last_modified_date = active ? when.ToString("o") : created, payment_type = "GIFT",
                product = new { expiration_days = (int)card["expirationDays"], label1 = (string)null, label2 = (string)null, label3 = (string)null,
                    name = (string)card["product"], uuid = (string)card["productId"] },
                proof_of_sale = "PDV-" + code, status = active ? "ACTIVATED" : "AVAILABLE", usn_host = 0,
            };
        }
    }
}
