// Stand-in of the app's web server (the API under /milageapp/) and of the outside services the
// scripts call: the connectivity check (GET /), ip-api's /json, and the maps static image and
// geocoding APIs. One HTTP server on 127.0.0.1; state in memory, seeded from seed.json.
//
//   dotnet run --project stubs/Server -- --port 8080 [--seed PATH]
//
// Tests start it in-process: var s = AppServer.Start(0); ... s.BaseUrl ... s.Stop();
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            string seed = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--seed") seed = args[++i];
            }
            var server = AppServer.Start(port, seed);
            server.Log = Console.Out;
            Console.WriteLine("Server stand-in listening on " + server.BaseUrl + " (API under " + server.BaseUrl + "milageapp/). Ctrl+C stops it.");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }

    /// <summary>A request's parameters: the query string and the form (url-encoded or multipart) merged,
    /// the form winning; uploaded files by field name.</summary>
    public class Req
    {
        public string Path = "", BaseUrl = "", ClientAddress = "";
        public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public string this[string name] => Fields.TryGetValue(name, out var v) ? v ?? "" : "";
        public bool Has(string name) => Fields.ContainsKey(name) && Fields[name] != "";
        /// <summary>Whether the parameter is that value, ignoring case (what_todo=..., geocaching=ALL).</summary>
        public bool Is(string name, string value) => string.Equals(this[name], value, StringComparison.OrdinalIgnoreCase);
        public int Int(string name, int fallback = 0) => int.TryParse(this[name].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : fallback;
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();

        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static readonly JsonSerializerOptions Ascii = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Default };

        /// <summary>JSON for the app. Several scripts URL-unescape the reply before parsing it, so the text
        /// is kept pure ASCII with nothing an unescape changes: non-ASCII letters, '+' and the like are
        /// written as \uXXXX escapes (the default encoder) and '%' as \u0025; both paths read the same.</summary>
        public static Reply Json(JsonNode node, int status = 200)
        {
            string s = node.ToJsonString(Ascii).Replace("%", "\\u0025");
            return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(s) };
        }

        /// <summary>JSON as an outside service writes it (numbers stay numbers).</summary>
        public static Reply PlainJson(JsonNode node) =>
            new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(node.ToJsonString(Relaxed)) };

        public static Reply Text(string text, int status = 200) => new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        public static Reply File(byte[] data, string type) => new Reply { ContentType = type, Body = data };
    }

    /// <summary>A host lifetime that leaves the process's signals alone.</summary>
    class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken token) => Task.CompletedTask;
        public Task StopAsync(CancellationToken token) => Task.CompletedTask;
    }

    public partial class AppServer
    {
        WebApplication app;
        readonly object gate = new object();
        Store store;

        /// <summary>"http://127.0.0.1:PORT/".</summary>
        public string BaseUrl { get; private set; }
        public int Port { get; private set; }
        /// <summary>Where the mails the real server would send are written (validation code, password recovery).</summary>
        public TextWriter Mail { get; set; } = Console.Out;
        /// <summary>Where each request is logged, one line each; null logs nothing.</summary>
        public TextWriter Log { get; set; }

        /// <summary>Starts the server on 127.0.0.1:port (0 = a free port), seeded from seedPath
        /// (default: seed.json beside the program).</summary>
        public static AppServer Start(int port = 0, string seedPath = null)
        {
            var s = new AppServer();
            seedPath ??= System.IO.Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (!System.IO.File.Exists(seedPath))
            {
                // The seed beside this assembly, when the program that loads it lives elsewhere.
                var local = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(AppServer).Assembly.Location) ?? ".", "seed.json");
                if (System.IO.File.Exists(local)) seedPath = local;
            }
            s.store = Store.Load(seedPath);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            // No console lifetime: the host must not take over Ctrl+C and SIGTERM of the process that
            // starts it (a test run); Program.Main handles them itself.
            builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture));
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 200_000_000);
            s.app = builder.Build();
            s.app.Run(s.Handle);
            s.app.StartAsync().GetAwaiter().GetResult();
            var url = new Uri(s.app.Urls.First());
            s.Port = url.Port;
            s.BaseUrl = "http://127.0.0.1:" + s.Port.ToString(CultureInfo.InvariantCulture) + "/";
            return s;
        }

        public void Stop()
        {
            if (app == null) return;
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            app = null;
        }

        async Task Handle(HttpContext ctx)
        {
            var req = new Req
            {
                Path = ctx.Request.Path.Value ?? "/",
                BaseUrl = "http://" + ctx.Request.Host.Value + "/",
                ClientAddress = ctx.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? "127.0.0.1",
            };
            foreach (var q in ctx.Request.Query) req.Fields[q.Key] = q.Value.ToString();
            var type = ctx.Request.ContentType ?? "";
            if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                await ReadMultipart(ctx.Request, req);
            else if (ctx.Request.HasFormContentType)
                foreach (var f in await ctx.Request.ReadFormAsync()) req.Fields[f.Key] = f.Value.ToString();

            Reply reply;
            try
            {
                lock (gate) reply = Route(req);
            }
            catch (Exception e)
            {
                reply = Reply.Json(new JsonObject { ["status"] = "error: " + e.Message }, 500);
            }
            Log?.WriteLine($"{ctx.Request.Method} {req.Path}{ctx.Request.QueryString} -> {reply.Status} ({reply.Body.Length} bytes)");
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.ContentType;
            ctx.Response.ContentLength = reply.Body.Length;
            await ctx.Response.Body.WriteAsync(reply.Body);
        }

        /// <summary>A multipart form: a part with a file name or a content type other than text is a file
        /// (as WWWForm.AddBinaryData sends it), any other part a text field.</summary>
        static async Task ReadMultipart(HttpRequest request, Req req)
        {
            var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
            var reader = new MultipartReader(boundary, request.Body);
            for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
            {
                if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var cd)) continue;
                string name = HeaderUtilities.RemoveQuotes(cd.Name).Value ?? "";
                var ms = new MemoryStream();
                await section.Body.CopyToAsync(ms);
                bool isFile = cd.FileName.HasValue || cd.FileNameStar.HasValue
                    || (section.ContentType != null && !section.ContentType.StartsWith("text/", StringComparison.OrdinalIgnoreCase));
                if (isFile) req.Files[name] = ms.ToArray();
                else req.Fields[name] = Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        Reply Route(Req r)
        {
            string path = r.Path.TrimEnd('/');
            if (path == "") return Reply.Text("OK");
            if (path == "/json") return IpLocation(r);
            if (path == "/maps/api/staticmap") return StaticMap(r);
            if (path == "/maps/api/geocode/json") return Geocode(r);
            const string prefix = "/milageapp/";
            if (r.Path.StartsWith(prefix, StringComparison.Ordinal))
            {
                r.BaseUrl += "milageapp/";
                string name = path.Substring(prefix.Length);
                if (Api.TryGetValue(name, out var handler)) return handler(this, r);
                return Reply.Json(new JsonObject { ["status"] = "unknown endpoint: " + name }, 404);
            }
            return Reply.Text("Not found", 404);
        }

        // ---- outside services ----

        /// <summary>ip-api.com's answer for the caller: the seed's location, the caller's address.</summary>
        Reply IpLocation(Req r)
        {
            var l = store.Config.IpLocation;
            return Reply.PlainJson(new JsonObject { ["status"] = "success", ["lat"] = l.Lat, ["lon"] = l.Lon, ["query"] = r.ClientAddress });
        }

        /// <summary>A blank map image of size=WxH times scale.</summary>
        Reply StaticMap(Req r)
        {
            var size = r["size"].Split('x');
            int scale = r.Int("scale", 1);
            return Reply.File(Files.Png(int.Parse(size[0]) * scale, int.Parse(size[1]) * scale), "image/png");
        }

        /// <summary>The seed's places whose address contains the asked text (ignoring case and accents).</summary>
        Reply Geocode(Req r)
        {
            string q = Fold(r["address"]).Trim();
            var results = new JsonArray();
            if (q != "")
                foreach (var p in store.Places.Where(p => Fold(p.FormattedAddress).Contains(q)))
                    results.Add(new JsonObject
                    {
                        ["formatted_address"] = p.FormattedAddress,
                        ["geometry"] = new JsonObject { ["location"] = new JsonObject { ["lat"] = p.Lat, ["lng"] = p.Lng } },
                    });
            return Reply.PlainJson(new JsonObject { ["results"] = results, ["status"] = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
        }

        static string Fold(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in (s ?? "").Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) sb.Append(char.ToLowerInvariant(c));
            return sb.ToString();
        }

        void SendMail(string to, string subject, string body)
        {
            var m = Mail;
            if (m == null) return;
            lock (m)
            {
                m.WriteLine("----- mail -----");
                m.WriteLine("To: " + to);
                m.WriteLine("Subject: " + subject);
                m.WriteLine();
                m.WriteLine(body);
                m.WriteLine("----- end of mail -----");
                m.Flush();
            }
        }
    }
}
