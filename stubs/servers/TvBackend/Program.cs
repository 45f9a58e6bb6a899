// Stand-in for the TV backend's management server and download server (the product's own servers,
// which cannot be had; not the real servers). Speaks their protocol as 001_PririVia reads it: TLS
// with the shipped test certificate (CN localhost), frames of an 8-byte big-endian length and an
// 8-byte type, strings as u32 byte length + UTF-16BE, byte arrays as u32 length + bytes. Answers
// from a small data file: location, user, channel packages, tariffs and options, channels, shows
// (EPG), devices; keeps what the player changes: user and payment data, the booked tariff and
// options, recordings, device commands. A password reset is sent only to the user's Emailadresse.
// Usage: mono TvBackend.exe <tvbackend.xml> [<PririVia.db>]
// With a database, its table MsServerGroup is pointed at this server (localhost:managementPort).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public static class Program
{
    static XElement data;
    static X509Certificate2 cert;
    static int mPort, dPort;
    static readonly List<string[]> recordings = new List<string[]>();
    static readonly List<string> devices = new List<string>();
    static readonly List<string[]> deviceCommands = new List<string[]>();
    static readonly Dictionary<string, string> user = new Dictionary<string, string>();
    static readonly string[] UserKeys = { "Vorname", "Nachname", "Anrede", "Strasse", "Wohnort", "Emailadresse", "Telefonnummer", "Geburtsdatum", "Loginname", "Passwort" };
    static readonly string[] PaymentKeys = { "paymentMethod", "IBAN", "BIC", "CardType", "TruncatedCardPan", "CardHolder", "CardExpireDate" };
    static string[] booked;
    static List<Dictionary<string, string>> bookedOptions = new List<Dictionary<string, string>>();
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

    public static int Main(string[] args)
    {
        data = XElement.Load(args[0]);
        mPort = (int)data.Attribute("managementPort");
        dPort = (int)data.Attribute("downloadPort");
        devices.AddRange(data.Elements("device").Select(d => (string)d.Attribute("hostId")));
        foreach (string key in new[] { "Kundennummer" }.Concat(UserKeys).Concat(PaymentKeys).Concat(new[] { "lastUpdate" }))
            user[key] = A(data.Element("user"), key);
        user["Passwort"] = Hash(user["Passwort"]);
        booked = new[] { A(data, "tariff"), Time(DateTime.Now) };
        cert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-cert.pfx"), "");
        if (args.Length > 1)
            PointDatabase(args[1]);
        TcpListener management = new TcpListener(IPAddress.Loopback, mPort), download = new TcpListener(IPAddress.Loopback, dPort);
        management.Start();
        download.Start();
        new Thread(() => Accept(download, Download)) { IsBackground = true }.Start();
        Log("listening: management " + mPort + ", download " + dPort);
        Accept(management, Management);
        return 0;
    }

    static void PointDatabase(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        using (var db = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + path + ";Version=3"))
        {
            db.Open();
            var cmd = db.CreateCommand();
            cmd.CommandText = "CREATE TABLE IF NOT EXISTS MsServerGroup (hostName VARCHAR(256), port VARCHAR(32)); DELETE FROM MsServerGroup; INSERT INTO MsServerGroup (hostName, port) VALUES (@host, @port)";
            cmd.Parameters.AddWithValue("@host", "localhost");
            cmd.Parameters.AddWithValue("@port", mPort.ToString());
            cmd.ExecuteNonQuery();
        }
    }

    static void Log(string text) { Console.WriteLine("[TvBackend] " + text); }

    static void Accept(TcpListener listener, Action<Conn> serve)
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() =>
            {
                try
                {
                    SslStream ssl = new SslStream(client.GetStream(), false);
                    ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                    serve(new Conn(ssl));
                }
                catch (Exception e) { Log("connection closed: " + e.Message); }
                client.Close();
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>One TLS connection: reads request frames, writes reply frames.</summary>
    class Conn
    {
        readonly SslStream ssl;
        BinaryReader req;
        MemoryStream reply;
        public Conn(SslStream ssl) { this.ssl = ssl; }

        public long Next()
        {
            byte[] head = ReadFull(8);
            req = new BinaryReader(new MemoryStream(ReadFull((int)BE(head, 8))));
            return BE(req.ReadBytes(8), 8);
        }
        byte[] ReadFull(int n)
        {
            byte[] b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = ssl.Read(b, got, n - got)) <= 0) throw new EndOfStreamException("peer closed");
            return b;
        }
        static long BE(byte[] b, int n) { long v = 0; for (int i = 0; i < n; i++) v = v << 8 | b[i]; return v; }
        public string Str() { return Encoding.BigEndianUnicode.GetString(req.ReadBytes((int)BE(req.ReadBytes(4), 4))); }
        public long U64() { return BE(req.ReadBytes(8), 8); }
        public long N() { return BE(req.ReadBytes(4), 4); }
        public Dictionary<string, string> Pairs() { var d = new Dictionary<string, string>(); for (long n = N(); n > 0; n--) d[Str()] = Str(); return d; }

        public Conn Begin(long type) { reply = new MemoryStream(); return Raw(type, 8); }
        Conn Raw(long v, int n) { for (int i = n - 1; i >= 0; i--) reply.WriteByte((byte)(v >> (8 * i))); return this; }
        public Conn U32(long v) { return Raw(v, 4); }
        public Conn Bool(bool v) { reply.WriteByte((byte)(v ? 1 : 0)); return this; }
        public Conn S(params string[] values) { foreach (string s in values) { byte[] b = Encoding.BigEndianUnicode.GetBytes(s ?? ""); U32(b.Length); reply.Write(b, 0, b.Length); } return this; }
        public Conn Bytes(byte[] b) { U32(b.Length); reply.Write(b, 0, b.Length); return this; }
        public Conn Pairs(params string[] kv) { U32(kv.Length / 2); return S(kv); }
        public Conn Pairs(Dictionary<string, string> d) { lock (d) return Pairs(d.SelectMany(kv => new[] { kv.Key, kv.Value }).ToArray()); }
        public Conn List(IEnumerable<Dictionary<string, string>> list) { U32(list.Count()); foreach (var d in list) Pairs(d); return this; }
        public void Send()
        {
            byte[] body = reply.ToArray();
            lock (this)
            {
                reply = new MemoryStream();
                Raw(body.Length, 8);
                reply.Write(body, 0, body.Length);
                ssl.Write(reply.ToArray());
                ssl.Flush();
            }
        }
    }

    static string Hash(string pw) { return Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(pw))); }
    static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss"); }
    static string A(XElement e, string name) { return (string)e.Attribute(name) ?? ""; }
    static Dictionary<string, string> Attributes(XElement e) { return e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value); }

    static void Management(Conn c)
    {
        while (true)
        {
            long type = c.Next();
            Log("management request " + type);
            switch (type)
            {
                case 2: c.Begin(2).S(Time(DateTime.Now), "1.0").Send(); break;
                case 0:
                    string login = c.Str(), pw = c.Str();
                    bool ok;
                    lock (user) ok = login == user["Loginname"] && pw == user["Passwort"];
                    Log("login " + login + (ok ? " accepted" : " refused"));
                    c.Begin(0).Bool(ok).S(login, pw, ok ? user["lastUpdate"] : "Login failed: wrong user name or password").Send();
                    break;
                case 4:
                case 5:
                    Dictionary<string, string> sent = c.Pairs();
                    c.Str(); c.Str();
                    string v;
                    if (sent.TryGetValue("Passwort", out v))
                        sent["Passwort"] = Hash(v);
                    if (sent.TryGetValue("CardPan", out v))
                        sent["TruncatedCardPan"] = new string('*', Math.Max(0, v.Length - 4)) + v.Substring(Math.Max(0, v.Length - 4));
                    lock (user)
                    {
                        foreach (string key in type == 4 ? UserKeys : PaymentKeys)
                            user[key] = sent.TryGetValue(key, out v) ? v : type == 5 ? "" : user[key];
                        user["lastUpdate"] = Time(DateTime.Now);
                        Log(type == 4 ? "user data saved: " + user["Vorname"] + " " + user["Nachname"] : "payment data saved: " + user["paymentMethod"]);
                    }
                    c.Begin(type).Bool(true).Pairs(user).Send();
                    break;
                case 3: c.Begin(3).S("localhost", mPort.ToString()).Send(); break;
                case 6: c.Begin(6).Bool(true).S(A(data.Element("location"), "id"), A(data.Element("location"), "name"), "1", "1").Send(); break;
                case 7:
                    string objectid = c.Str();
                    c.Begin(7).S(objectid, "1");
                    foreach (XElement ch in data.Elements("channel"))
                    {
                        c.Bool(true);
                        if (objectid == "0")
                            c.S(A(ch, "id"), A(ch, "name"), A(ch, "epg"), "1", "1").Bytes(Png).S("1", A(ch, "package"), "");
                        else
                            c.S(A(ch, "id"), A(ch, "mrl"));
                    }
                    c.Bool(false).Send();
                    if (objectid == "0")
                        Push(c);
                    break;
                case 8:
                    long max; long.TryParse(c.Str(), out max);
                    foreach (XElement s in data.Elements("show").Where(s => (long)s.Attribute("id") > max))
                    {
                        DateTime start = DateTime.Now.Date.AddHours(DateTime.Now.Hour).AddMinutes((int)s.Attribute("start"));
                        c.Begin(8).Bool(true).S(A(s, "id"), A(s, "channel"), Time(start), Time(start.AddMinutes((int)s.Attribute("minutes"))), A(s, "title"), "", "", "0").Send();
                    }
                    c.Begin(8).Bool(false).Send();
                    break;
                case 9: c.Begin(9).Pairs(user).Send(); break;
                case 11:
                    string tariff;
                    c.Pairs().TryGetValue("tarifId", out tariff);
                    c.Str(); c.Str();
                    bool known = data.Elements("tariff").Any(t => A(t, "tarifId") == tariff);
                    Log("tariff " + tariff + (known ? " booked" : " refused"));
                    if (!known)
                    {
                        c.Begin(11).Bool(false).S("Unknown tariff " + tariff).Send();
                        break;
                    }
                    booked = new[] { tariff, Time(DateTime.Now) };
                    c.Begin(11).Bool(true).Pairs("tarifId", booked[0], "buchungsdatum", booked[1]).Send();
                    Tariffs(c);
                    break;
                case 12:
                    var chosen = new List<XElement>();
                    for (long n = c.N(); n > 0; n--)
                    {
                        Dictionary<string, string> option = c.Pairs();
                        chosen.Add(data.Elements("option").FirstOrDefault(o => option.ContainsKey("optionId") && A(o, "optionId") == option["optionId"]));
                    }
                    c.Str(); c.Str();
                    known = !chosen.Contains(null);
                    Log("options " + (known ? "booked" : "refused"));
                    if (!known)
                    {
                        c.Begin(12).Bool(false).S("Unknown option").Send();
                        break;
                    }
                    bookedOptions = chosen.Select(o => new Dictionary<string, string> { { "optionKategorie", A(o, "optionKategorie") }, { "optionId", A(o, "optionId") }, { "buchungsdatum", Time(DateTime.Now) } }).ToList();
                    c.Begin(12).Bool(true).List(bookedOptions).Send();
                    Tariffs(c);
                    break;
                case 13:
                    c.Str(); c.Str();
                    string[] r = new string[12];
                    r[10] = c.Str(); r[0] = c.Str(); r[1] = c.Str(); r[2] = c.Str(); r[3] = c.Str(); r[4] = c.Str(); r[5] = c.Str(); r[8] = c.Str(); r[9] = c.Str();
                    r[6] = user["Kundennummer"]; r[7] = ""; r[11] = "rec-" + r[10];
                    lock (recordings) { recordings.RemoveAll(x => x[11] == r[11]); recordings.Add(r); }
                    Log("recording ordered " + r[11]);
                    c.Begin(13).Bool(true).S("Recording ordered", r[11], r[10]).Send();
                    break;
                case 14:
                    c.Str(); c.Str();
                    string stop = c.Str(), end = Time(DateTime.Now);
                    string[] stopping;
                    lock (recordings)
                        if ((stopping = recordings.FirstOrDefault(x => x[11] == stop)) != null)
                            stopping[2] = end;
                    bool stopped = stopping != null;
                    Log("recording stopped " + stop + " " + stopped);
                    c.Begin(14).Bool(stopped).S(stop, stopped ? end : "", stopped ? "Recording stopped" : "Unknown recording").Send();
                    break;
                case 15:
                    c.Begin(15);
                    lock (recordings) foreach (string[] rec in recordings) c.Bool(true).S(rec);
                    c.Bool(false).Send();
                    break;
                case 16:
                    c.Str(); c.Str();
                    string del = c.Str();
                    bool found; lock (recordings) found = recordings.RemoveAll(x => x[11] == del) > 0;
                    Log("recording deleted " + del + " " + found);
                    c.Begin(16).Bool(found).S(found ? "Recording deleted" : "Unknown recording", del).Send();
                    break;
                case 17:
                    c.Str(); c.Str();
                    string id = c.Str();
                    c.Begin(17).Bool(true).S("Download prepared", id).Pairs("dlServerHostName", "localhost", "dlServerPort", dPort.ToString(), "dlServerClientUsername", "dl",
                        "dlServerClientPassword", "dl", "dlServerCustomernumber", user["Kundennummer"], "dlServerShowFilename", id + ".ts", "dlServerRecshowid", id).Send();
                    break;
                case 18:
                    c.Str(); c.Str(); c.Pairs();
                    c.Begin(18).S("").U32(devices.Count);
                    foreach (XElement d in data.Elements("device").Where(d => devices.Contains(A(d, "hostId"))))
                        c.Pairs("hostId", A(d, "hostId"), "type", A(d, "type"), "os", A(d, "os"), "version", A(d, "version"));
                    c.Send();
                    break;
                case 19:
                    c.Str(); c.Str();
                    string device = c.Str();
                    string[] queued;
                    lock (deviceCommands)
                    {
                        queued = deviceCommands.Where(d => d[0] == device).Select(d => d[1]).ToArray();
                        deviceCommands.RemoveAll(d => d[0] == device);
                    }
                    c.Begin(19).U32(queued.Length).S(queued).Send();
                    break;
                case 20:
                    c.Str(); c.Str();
                    Dictionary<string, string> command = c.Pairs();
                    lock (deviceCommands) deviceCommands.Add(new[] { command["hostId"], command["recshowid"] });
                    Log("device command for " + command["hostId"] + ": " + command["recshowid"]);
                    c.Begin(20).S(command["hostId"], command["recshowid"]).Send();
                    break;
                case 21:
                    c.Str(); c.Str();
                    string host = c.Str();
                    c.Begin(21).S(host).Bool(devices.Remove(host)).Send();
                    break;
                case 22:
                    string mail = c.Str();
                    bool resetSent;
                    lock (user) resetSent = mail == user["Emailadresse"];
                    Log("password reset for " + mail + (resetSent ? " sent" : " refused"));
                    c.Begin(22).Bool(resetSent).Send();
                    break;
                case 23: c.Begin(23).S(Time(DateTime.Now)).Send(); break;
            }
        }
    }

    /// <summary>What the server pushes once the channel list is out: channel packages, then tariffs.</summary>
    static void Push(Conn c)
    {
        c.Begin(24);
        foreach (XElement p in data.Elements("package"))
            c.Bool(true).S(A(p, "id"), A(p, "name"));
        c.Bool(false).Send();
        Tariffs(c);
    }

    /// <summary>The tariffs and options of the data file, the booked tariff and the booked options.</summary>
    static void Tariffs(Conn c)
    {
        c.Begin(10).List(data.Elements("tariff").Select(Attributes)).List(data.Elements("option").Select(Attributes))
            .Pairs("tarifId", booked[0], "buchungsdatum", booked[1]).List(bookedOptions).Send();
    }

    static void Download(Conn c)
    {
        while (true)
        {
            long type = c.Next();
            Log("download request " + type);
            if (type == 2 || type == 4)
            {
                c.Str(); c.Str(); c.Str(); c.Str();
                string id = c.Str();
                c.U64();
                if (type == 4)
                {
                    c.Begin(4).Bool(true).S("Screenshot", id).Bytes(Png).Send();
                    continue;
                }
                c.Begin(2).Bool(true).S("Download started", id).Send();
                byte[] chunk = Enumerable.Repeat((byte)0x47, 4096).ToArray();
                for (int percent = 25; percent <= 100; percent += 25)
                    c.Begin(5).Bytes(chunk).S(percent.ToString()).Send();
                c.Begin(6).Send();
                Log("download sent " + id);
            }
            else if (type == 3)
                c.Begin(3).Bool(true).S("Download stopped").Send();
            else if (type == 5)
            {
                c.Str(); c.U64();
            }
        }
    }
}
