// Stand-in for the videoconference codec's HTTP XML API (a device that places calls; nothing is dialled here),
// over TLS on localhost:PORT with the shipped test certificate (test-cert.pfx of stubs/servers/TvBackend, CN
// localhost), for the user USER with PASSWORD. Usage: Codec PORT USER PASSWORD
//   POST /xmlapi/session/begin   with their Basic authorization 200 with "Set-Cookie: SessionId=<id>; Path=/", else 401
//   POST /putxml                 with the session's cookie or their Basic authorization: a DialResult for a Dial
//                                (CallId 1, 2, ... per call), else a Result; with neither 401
//   POST /xmlapi/session/end     ends the session
// Each request is printed as "Codec: POST <path> -> <status>", for putxml and session/end with "session <id>" of
// the cookie sent (or "no session"), for putxml with the XML the player sent. One request a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;

public static class CodecServer
{
    public static void Main(string[] args)
    {
        string session = null;
        int sessions = 0, calls = 0;
        string basic = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(args[1] + ":" + args[2]));
        var cert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-cert.pfx"), "");
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Codec: listening on port " + args[0]);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (var ssl = new SslStream(client.GetStream(), false))
            {
                try
                {
                    ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Codec: connection closed: " + e.Message);
                    continue;
                }
                string[] requestLine = ReadLine(ssl).Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(ssl); line.Length > 0; line = ReadLine(ssl))
                    headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                string value;
                if (headers.TryGetValue("Expect", out value) && value == "100-continue")
                    Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                byte[] content = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
                for (int read = 0; read < content.Length; )
                    read += ssl.Read(content, read, content.Length - read);

                string path = requestLine[1].Split('?')[0];
                string xml = Encoding.UTF8.GetString(content);
                string cookie = headers.TryGetValue("Cookie", out value) ? value : null;
                string authorization = headers.TryGetValue("Authorization", out value) ? value : null;
                int status = 200;
                string body = "<Command><Result status=\"OK\"/></Command>";
                string setCookie = "";
                bool inSession = session != null && cookie == "SessionId=" + session;
                string sent = inSession ? " session " + session + " " : " no session ";
                if (path == "/xmlapi/session/end")
                    session = null;
                else if (path != "/putxml" && path != "/xmlapi/session/begin")
                    status = 404;
                else if (authorization != basic && (path != "/putxml" || cookie != "SessionId=" + session))
                    status = 401;
                else if (path != "/putxml")
                {
                    session = "s" + (++sessions);
                    setCookie = "Set-Cookie: SessionId=" + session + "; Path=/\r\n";
                    body = "";
                }
                else if (xml.Contains("<Dial "))
                    body = "<Command><DialResult status=\"OK\"><CallId>" + (++calls) + "</CallId></DialResult></Command>";
                Console.WriteLine("Codec: POST " + path + " -> " + status + (path == "/putxml" ? sent + xml : path == "/xmlapi/session/end" ? sent.TrimEnd() : ""));
                byte[] data = Encoding.UTF8.GetBytes(status == 200 ? body : "error");
                Write(ssl, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 401 ? "Unauthorized" : "Not Found") + "\r\n" + setCookie +
                    "Content-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
                ssl.Write(data, 0, data.Length);
            }
        }
    }

    /// <summary>One header line of the request, without its line end ("" at the blank line).</summary>
    private static string ReadLine(Stream stream)
    {
        var line = new List<byte>();
        for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            line.Add((byte)b);
        return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
    }

    private static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
