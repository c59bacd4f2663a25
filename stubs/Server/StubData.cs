// Stands in for the app's servers: the data file that every answer of the stub server is built from.
using System.Text.Json;

namespace Valdara.Server;

/// <summary>
/// The data file (JSON, camelCase keys):
///   rooms:        [{id, name, host, online, cover (image URL), city, gid (chat group, default 1),
///                   noServerConfig (room page leaves out server_config), chat: [{uid, nn, level, col, txt, bnn, bl (fan badge)}]}]
///   categories:   [{directory (CategoryTagLoader key, e.g. "game"), name (word characters only), path
///                   (the category page, e.g. "/directory/game/LOL"), tags: [{name, rk, rooms: [room ids]}]
///                   (at least one), rooms: [room ids]}]
///   hot:          [room ids]                        (hot rooms, in order)
///   yanzhi:       {error, sections: [[room ids], ...]}  (home sections; error != 0 is sent as is)
///   slides:       [{room (room id), pic (image URL)}]
///   accounts:     [{uid, username, password, nickname, level}]
///   chatServers:  [{ip, port}]                      (listed on room pages and the room info API)
///   chatCooldown: seconds sent in chatres;  chatInterval: seconds between the rooms' chat lines (0: none)
/// Images: https://host/img/{w}x{h}.png is a blank PNG of that size.
/// </summary>
public class StubData
{
    public List<Room> Rooms { get; set; } = new();
    public List<Category> Categories { get; set; } = new();
    public List<int> Hot { get; set; } = new();
    public YanZhi Yanzhi { get; set; } = new();
    public List<Slide> Slides { get; set; } = new();
    public List<Account> Accounts { get; set; } = new();
    public List<ChatServer> ChatServers { get; set; } = new();
    public int ChatCooldown { get; set; }
    public double ChatInterval { get; set; }

    public class Room
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
        public int Online { get; set; }
        public string Cover { get; set; }
        public string City { get; set; }
        public int Gid { get; set; } = 1;
        public bool NoServerConfig { get; set; }
        public List<ChatLine> Chat { get; set; } = new();
    }
    public class ChatLine
    {
        public int Uid { get; set; }
        public string Nn { get; set; }
        public int Level { get; set; }
        public int Col { get; set; }
        public string Txt { get; set; }
        public string Bnn { get; set; } = "";
        public int Bl { get; set; }
    }
    public class Category
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public List<Tag> Tags { get; set; } = new();
        public List<int> Rooms { get; set; } = new();
    }
    public class Tag
    {
        public string Name { get; set; }
        public string Rk { get; set; }
        public List<int> Rooms { get; set; } = new();
    }
    public class YanZhi
    {
        public int Error { get; set; }
        public List<List<int>> Sections { get; set; } = new();
    }
    public class Slide
    {
        public int Room { get; set; }
        public string Pic { get; set; }
    }
    public class Account
    {
        public int Uid { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Nickname { get; set; }
        public int Level { get; set; }
    }
    public class ChatServer
    {
        public string Ip { get; set; }
        public int Port { get; set; }
    }

    public static StubData Parse(string json) => JsonSerializer.Deserialize<StubData>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web));

    public Room FindRoom(int id) => Rooms.Find(r => r.Id == id);
    public IEnumerable<Room> FindRooms(IEnumerable<int> ids) => ids.Select(FindRoom).Where(r => r != null);
}
