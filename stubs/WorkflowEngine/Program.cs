// Stand-in for the workflow engine server (and the help-desk server under /helpdesk): serves a folder over HTTP + JSON on 127.0.0.1.
// Its licence ALWAYS refuses: GET /license answers "licensed": false, so the client's licence check never passes against it.
//
// Start: dotnet run --project stubs/WorkflowEngine -- <port> <folder>
//
// Folder layout:
//   <folder>/<AppName>/Forms/...   the mobile app's form sources (what GET /sources lists and GET /file serves)
//   <folder>/<AppName>/Bin/...     the mobile app's binaries (GET /binaries, GET /file?binary=true)
//   <folder>/<AppName>/app.json    optional: {"title": "...", "start_form": "relative/path.xml"} (title defaults to the folder name)
//   <folder>/users.json            optional: {"user": {"password": "...", "full_name": "...", "time_zone": "Europe/Moscow"}};
//                                  without it any user logs on (an empty user name is the anonymous logon); time_zone
//                                  (else the engine's own zone) is what the information "UserTimeZone" answers
//   <folder>/about.version         optional: a number, the engine's CurrentAboutVersion; without it the newest write time
//                                  of anything under <folder> in Unix seconds, so any change of the served files raises it
// Lists give relative paths with '/' and the lower-case hex MD5 of each file as it is on disk now.
// User form settings, logon tokens and help-desk issues are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

static class Program
{
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
    static string root;
    static readonly object sync = new object();
    static readonly Dictionary<string, (string User, string FullName, DateTime Expires)> tokens = new();
    static readonly Dictionary<string, Dictionary<string, JsonNode>> userForms = new();
    static readonly List<Issue> issues = new();

    class Issue
    {
        public string Id { get; set; }
        public string User { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string Date { get; set; }
        public string Status { get; set; }
    }

    static void Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port) || !Directory.Exists(args[1]))
        {
            Console.Error.WriteLine("usage: WorkflowEngine <port> <folder>");
            Environment.ExitCode = 2;
            return;
        }
        root = Path.GetFullPath(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"Workflow engine stand-in on http://127.0.0.1:{port}/ serving {root}");
        while (true)
        {
            var context = listener.GetContext();
            Task.Run(() => Handle(context));
        }
    }

    static void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        try
        {
            var (status, body) = Answer(request, response);
            response.StatusCode = status;
            if (body is byte[] bytes)
                response.ContentType = "application/octet-stream";
            else
            {
                bytes = Encoding.UTF8.GetBytes(body as string ?? JsonSerializer.Serialize(body, Json));
                response.ContentType = "application/json; charset=utf-8";
            }
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception e)
        {
            response.StatusCode = 500;
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { message = e.Message }));
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        response.Close();
    }

    static (int, object) Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        string app = request.QueryString["app"] ?? string.Empty;
        string user = request.QueryString["user"] ?? string.Empty;
        bool post = request.HttpMethod == "POST";
        JsonNode body = post ? JsonNode.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()) : null;
        switch (request.Url.AbsolutePath)
        {
            case "/license":
                return (200, new { licensed = false, message = "This stand-in engine holds no licence to grant." });
            case "/logon":
                return Logon((string)body["user_name"] ?? string.Empty, (string)body["password"] ?? string.Empty, (bool?)body["long_token"] == true);
            case "/information":
                switch (request.QueryString["name"])
                {
                    case "CurrentAboutVersion": return (200, new { result = AboutVersion() });
                    case "EngineAssemblyVersionLong": return (200, new { result = typeof(Program).Assembly.GetName().Version.ToString() });
                    case "UserTimeZone": return (200, new { result = (string)UserRecord(Session(request)?.User ?? string.Empty)?["time_zone"] ?? TimeZoneInfo.Local.Id });
                    default: return (404, new { message = "unknown information name" });
                }
            case "/apps":
                return (200, Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal)
                    .ToDictionary(d => Path.GetFileName(d), d => (string)AppJson(d)?["title"] ?? Path.GetFileName(d)));
            case "/start_form":
                string appDir = AppDirectory(app);
                if (appDir == null)
                    return (200, "{\"result_code\":1,\"start_form\":null}");
                string startForm = (string)AppJson(appDir)?["start_form"];
                return (200, new { result_code = 0, start_form = startForm == null ? null : new { path = startForm } });
            case "/sources":
            case "/binaries":
                string listDir = AppDirectory(app);
                if (listDir == null)
                    return (404, new { message = "unknown mobile app" });
                listDir = Path.Combine(listDir, request.Url.AbsolutePath == "/sources" ? "Forms" : "Bin");
                var files = !Directory.Exists(listDir) ? new Dictionary<string, string>() :
                    Directory.GetFiles(listDir, "*", SearchOption.AllDirectories).ToDictionary(f => Path.GetRelativePath(listDir, f).Replace('\\', '/'), Md5);
                return (200, new { files, about_version = AboutVersion() });
            case "/file":
                string fileDir = AppDirectory(app);
                if (fileDir == null)
                    return (404, new { message = "unknown mobile app" });
                fileDir = Path.Combine(fileDir, request.QueryString["binary"] == "true" ? "Bin" : "Forms") + Path.DirectorySeparatorChar;
                string path = Path.GetFullPath(Path.Combine(fileDir, request.QueryString["path"] ?? string.Empty));
                if (!path.StartsWith(fileDir, StringComparison.Ordinal))
                    return (403, new { message = "path outside the app's folder" });
                return File.Exists(path) ? (200, (object)File.ReadAllBytes(path)) : (404, new { message = "file not found" });
            case "/user_forms":
                var session = Session(request);
                if (session == null)
                    return (401, new { message = "not logged on" });
                lock (sync)
                {
                    if (!userForms.TryGetValue(session.Value.User, out var forms))
                        userForms[session.Value.User] = forms = new Dictionary<string, JsonNode>();
                    if (!post)
                        return (200, new { forms = forms.Values.ToList() });
                    forms[(string)body["name"] ?? string.Empty] = body;
                    return (200, new { result_code = 0 });
                }
            case "/helpdesk/issues":
                lock (sync)
                {
                    if (!post)
                        return (200, issues.Where(i => i.User == user).Select(i => new { i.Id, i.Type, i.Message, i.Date, i.Status }).ToList());
                    var issue = new Issue { Id = (issues.Count + 1).ToString(), User = (string)body["user"] ?? string.Empty, Type = (string)body["type"], Message = (string)body["message"], Date = DateTime.Now.ToString("s"), Status = "New" };
                    issues.Add(issue);
                    return (200, new { id = issue.Id });
                }
            case "/helpdesk/count":
                lock (sync)
                    return (200, new { count = issues.Count(i => i.User == user && i.Status == "New") });
            default:
                return (404, new { message = "unknown request" });
        }
    }

    static (int, object) Logon(string user, string password, bool longToken)
    {
        string fullName = user;
        // An empty user name is the anonymous logon, always taken.
        if (user.Length > 0 && File.Exists(Path.Combine(root, "users.json")))
        {
            var known = UserRecord(user);
            if (known == null || (string)known["password"] != password)
                return (401, new { message = "wrong user name or password" });
            fullName = (string)known["full_name"] ?? user;
        }
        string token = Guid.NewGuid().ToString("N");
        lock (sync)
            tokens[token] = (user, fullName, DateTime.UtcNow.AddDays(longToken ? 30 : 1));
        return (200, new { token, user_name = user, full_name = fullName });
    }

    static JsonNode UserRecord(string user)
    {
        string path = Path.Combine(root, "users.json");
        return user.Length > 0 && File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))[user] : null;
    }

    static (string User, string FullName, DateTime Expires)? Session(HttpListenerRequest request)
    {
        string header = request.Headers["Authorization"] ?? string.Empty;
        lock (sync)
            return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var session) && session.Expires > DateTime.UtcNow ? session : null;
    }

    static string AppDirectory(string app)
    {
        string dir = Path.Combine(root, app);
        return app.Length > 0 && app.IndexOfAny(new[] { '/', '\\' }) < 0 && app != ".." && Directory.Exists(dir) ? dir : null;
    }

    static JsonNode AppJson(string appDir)
    {
        string path = Path.Combine(appDir, "app.json");
        return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
    }

    static long AboutVersion()
    {
        string path = Path.Combine(root, "about.version");
        if (File.Exists(path))
            return long.Parse(File.ReadAllText(path).Trim());
        var newest = new DirectoryInfo(root).EnumerateFileSystemInfos("*", SearchOption.AllDirectories).Select(i => i.LastWriteTimeUtc).Append(Directory.GetLastWriteTimeUtc(root)).Max();
        return new DateTimeOffset(newest).ToUnixTimeSeconds();
    }

    static string Md5(string path)
    {
        using var stream = File.OpenRead(path);
        return Convert.ToHexStringLower(MD5.HashData(stream));
    }
}
