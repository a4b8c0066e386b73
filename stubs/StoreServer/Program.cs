// Stand-in of the store's PHP server and its mailer: starts the minimal API and keeps its data folder (seeded from seed/).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StoreServer
{
    public static class Program
    {
        // dotnet run --project stubs/StoreServer -- --urls http://127.0.0.1:5080 [--data DIR]
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        // In process: Start("http://127.0.0.1:0", dir) takes a free port; app.Urls then holds the address bound.
        public static WebApplication Start(string url, string dataDir)
        {
            WebApplication app = Build(new[] { "--urls", url, "--data", dataDir });
            app.Start();
            return app;
        }

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            Data data = new Data(builder.Configuration["data"] ?? Path.Combine(Path.GetTempPath(), "StoreServer-data"),
                Path.Combine(AppContext.BaseDirectory, "seed"));
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();
            app.Use(async (context, next) =>
            {
                await next(context);
                Console.WriteLine($"[server] {context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
            });
            Php.Map(app, data);
            Mailer.Map(app, data);
            return app;
        }
    }

    // The data folder: db/*.json (the tables), res/ (the files served under /res/), api/ (ServerTest's uploads).
    // Gate serialises every read-change-write of the tables.
    public class Data
    {
        public readonly string Dir;
        public readonly object Gate = new object();

        public Data(string dir, string seed)
        {
            Dir = Path.GetFullPath(dir);
            if (!Directory.Exists(Dir) || !Directory.EnumerateFileSystemEntries(Dir).Any())
            {
                foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(Dir, Path.GetRelativePath(seed, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                Console.WriteLine("[server] data folder seeded from " + seed);
            }
            Console.WriteLine("[server] data folder: " + Dir);
        }

        public string PathOf(string relative)
        {
            return Path.Combine(Dir, relative);
        }

        public JsonNode Read(string relative, string empty)
        {
            string path = PathOf(relative);
            lock (Gate) return JsonNode.Parse(File.Exists(path) ? File.ReadAllText(path) : empty);
        }

        public void Write(string relative, JsonNode node)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(relative)));
            lock (Gate) File.WriteAllText(PathOf(relative), node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        // The mailer's identifier is the user's id (as Login and AddUser send it), or the name or email.
        public static JsonNode FindUser(JsonArray rows, string identifier)
        {
            return rows.FirstOrDefault(u => Text(u, "id") == identifier
                || string.Equals(Text(u, "name"), identifier, StringComparison.OrdinalIgnoreCase) || Text(u, "email") == identifier);
        }

        public static string Text(JsonNode node, string key)
        {
            return node?[key]?.ToString();
        }

        public static int NextId(JsonArray rows)
        {
            return rows.Count == 0 ? 1 : rows.Max(r => (int)r["id"]) + 1;
        }

        public static IResult Json(JsonNode node, int status = 200)
        {
            return Results.Text(node.ToJsonString(), "application/json", statusCode: status);
        }
    }
}
