// Stands in for the app's servers: the web pages, JSON APIs, images and sign-in over HTTPS on
// 127.0.0.1:443 (any host name), and the chat server on 127.0.0.1:8601, all built from one StubData.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Valdara.Server;

public sealed class StubServer : IDisposable
{
    static readonly JsonSerializerOptions jsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly StubData data;
    readonly Dictionary<string, string> tokens = new(); // user name -> the stk sign-in issued last
    readonly ChatServer chat;
    readonly WebApplication web;

    /// <summary>Starts both servers with the data file's text; Dispose stops them.</summary>
    public static StubServer Start(string jsonText) => new StubServer(StubData.Parse(jsonText));

    StubServer(StubData data)
    {
        this.data = data;
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(LoadCertificate())));
        web = builder.Build();
        Map();
        chat = new ChatServer(data, tokens);
        try
        {
            web.StartAsync().GetAwaiter().GetResult();
        }
        catch
        {
            chat.Dispose();
            throw;
        }
    }

    public void WaitForShutdown() => web.WaitForShutdown();

    public void Dispose()
    {
        web.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)web).Dispose();
        chat.Dispose();
    }

    /// <summary>stubs/Server/cert/server.pfx (made by stubs/setup.sh) in the checkout above the program.</summary>
    static X509Certificate2 LoadCertificate()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Server")))
            dir = dir.Parent ?? throw new DirectoryNotFoundException("stubs/Server not found above " + AppContext.BaseDirectory);
        return X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(dir.FullName, "stubs", "Server", "cert", "server.pfx"), "");
    }

    void Map()
    {
        web.MapGet("/directory/index/{key}", (string key) => Html(DirectoryPage(key)));
        web.MapGet("/gapi/rkc/directory/{rk}/1", (string rk) =>
        {
            var tag = data.Categories.SelectMany(c => c.Tags).FirstOrDefault(t => t.Rk == rk);
            if (tag == null) return Results.NotFound();
            return Json(new
            {
                code = 0,
                msg = "",
                data = new { rl = data.FindRooms(tag.Rooms).Select(r => new { nn = r.Host, rid = r.Id, rs1 = r.Cover, rn = r.Name, ol = r.Online, utag = Array.Empty<object>() }) },
            });
        });
        web.MapGet("/live/room/info/{id:int}", (int id) =>
        {
            var room = data.FindRoom(id);
            if (room == null) return Results.NotFound();
            return Json(new { error = 0, data = new { room_id = room.Id.ToString(), room_name = room.Name, nickname = room.Host, servers = Servers() } });
        });
        web.MapGet("/api/v1/getbigDataRoom", () => Json(new
        {
            error = 0,
            data = data.FindRooms(data.Hot).Select(r => new { room_id = r.Id.ToString(), room_name = r.Name, nickname = r.Host, online = r.Online.ToString(), room_src = r.Cover }),
        }));
        web.MapGet("/api/v1/slide/6", () => Json(new
        {
            error = 0,
            data = data.Slides.Select(s => new { id = s.Room, pic_url = s.Pic, room = new { room_name = data.FindRoom(s.Room)?.Name ?? "" } }),
        }));
        web.MapGet("/live/home/custom", () =>
        {
            var json = JsonSerializer.Serialize(new
            {
                error = data.Yanzhi.Error,
                data = data.Yanzhi.Sections.Select(ids => new
                {
                    cateInfo = new { level = data.Yanzhi.Sections.Count },
                    list = data.FindRooms(ids).Select(r => new { room_id = r.Id.ToString(), nickname = r.Host, room_name = r.Name, online_num = r.Online.ToString(), anchor_city = r.City, vertical_src = r.Cover }),
                }),
            }, jsonOut);
            var gz = new MemoryStream();
            using (var z = new GZipStream(gz, CompressionLevel.Optimal, true))
                z.Write(Encoding.UTF8.GetBytes(json));
            return Results.Bytes(gz.ToArray(), "application/json");
        });
        web.MapGet("/img/{w:int}x{h:int}.png", (int w, int h) => Results.Bytes(Png.Blank(w, h), "image/png"));
        web.MapPost("/member/login", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var a = data.Accounts.Find(x => x.Username == form["username"] && x.Password == form["password"]);
            if (a == null) return Results.StatusCode(403);
            var stk = Guid.NewGuid().ToString("N");
            lock (tokens) tokens[a.Username] = stk;
            string E(object v) => Uri.EscapeDataString(v.ToString());
            return Results.Text($"uid={E(a.Uid)}; username={E(a.Username)}; nickname={E(a.Nickname)}; devid={E(Guid.NewGuid().ToString("N"))}; biz=1; stk={E(stk)}; ltkid={E(Random.Shared.Next())}", "text/plain");
        });
        // Room pages ("/1001") and category pages (the paths the directory pages link to).
        web.MapGet("/{**path}", (string path) =>
        {
            if (int.TryParse(path, out var id) && data.FindRoom(id) is { } room)
                return Html(RoomPage(room));
            var category = data.Categories.Find(c => c.Path == "/" + path);
            return category == null ? Results.NotFound() : Html(CategoryPage(category));
        });
    }

    static IResult Html(string html) => Results.Content(html, "text/html; charset=utf-8");
    static IResult Json(object value) => Results.Content(JsonSerializer.Serialize(value, jsonOut), "application/json; charset=utf-8");

    object[] Servers() => data.ChatServers.Select(s => new { ip = s.Ip, port = s.Port.ToString() }).ToArray();

    /// <summary>One link per category of the directory: href is its page, the &lt;p&gt; its name.</summary>
    string DirectoryPage(string key)
    {
        var sb = new StringBuilder("<ul class=\"unit-list\">\n");
        foreach (var c in data.Categories.Where(c => c.Directory == key))
            sb.Append($"<li><a href=\"{c.Path}\" title=\"{c.Name}\"><p class=\"title\">{c.Name}</p></a></li>\n");
        return sb.Append("</ul>\n").ToString();
    }

    /// <summary>The tag list (data-href, data-live-list-type = name, data-rk) and the live list of the category's rooms.</summary>
    string CategoryPage(StubData.Category c)
    {
        var sb = new StringBuilder($"<html>\n<head><meta charset=\"utf-8\"><title>{c.Name}</title></head>\n<body>\n<div class=\"tag_list\">\n    <ul>");
        foreach (var t in c.Tags)
            sb.Append($"\n        <li>\n            <a class=\"tag\" data-href=\"{c.Path}\" data-live-list-type=\"{t.Name}\" data-rk=\"{t.Rk}\">{t.Name}</a>\n        </li>");
        sb.Append("\n    </ul>\n</div>\n<ul id=\"live-list-contentbox\" class=\"live-list\">\n");
        foreach (var r in data.FindRooms(c.Rooms))
            sb.Append($"<li data-rid='{r.Id}'>\n    <a href=\"/{r.Id}\"><img data-original=\"{r.Cover}\" src=\"\">\n    <h3 class=\"ellipsis\">{r.Name}</h3>\n" +
                $"    <span class=\"dy-name ellipsis fl\">{r.Host}</span>\n    <span class=\"dy-num fr\">{r.Online}</span></a>\n</li>\n");
        return sb.Append("</ul>\n</body>\n</html>\n").ToString();
    }

    /// <summary>The room page: server_config is the URL-escaped list of chat servers, unless the room says to leave it out.</summary>
    string RoomPage(StubData.Room r)
    {
        var room = $"\"room_id\":{r.Id},\"room_name\":\"{r.Name}\"";
        if (!r.NoServerConfig)
            room += ",\"server_config\":\"" + Uri.EscapeDataString(JsonSerializer.Serialize(Servers(), jsonOut)) + "\"";
        return $"<html>\n<head><meta charset=\"utf-8\"><title>{r.Name}</title></head>\n<body>\n<h1>{r.Name}</h1>\n<p>{r.Host}</p>\n<script>var $ROOM = {{{room}}};</script>\n</body>\n</html>\n";
    }
}
