// Stand-in for the Smaato ad service (an ad server; only what the banner reads): a plain HTTP server on
// 127.0.0.1:PORT that the player reaches as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so it answers
// for any host by path. Usage: Ads PORT [noad]
//   /oapi/reqAd.jsp  an IMG ad (image /ads/ad.gif, click target /landing, one beacon), or with "noad" error 42
//   /ads/ad.gif      the ad image (two frames);  /beacon  "ok";  anything else 404
// Each request is printed as "Ads: GET <url>".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class AdsServer
{
    private const string Host = "http://soma.smaato.net";

    public static void Main(string[] args)
    {
        bool noAd = args.Length > 1 && args[1] == "noad";
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Ads: listening on " + listener.LocalEndpoint);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client, noAd));
        }
    }

    private static void Serve(TcpClient client, bool noAd)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            if (request.Length < 2) return;
            Console.WriteLine("Ads: " + request[0] + " " + request[1]);
            string path = request[1].StartsWith("http") ? new Uri(request[1]).AbsolutePath : request[1].Split('?')[0];

            int status = 200;
            string type = "text/plain";
            byte[] body;
            if (path == "/oapi/reqAd.jsp")
            {
                type = "text/xml";
                body = Encoding.UTF8.GetBytes(noAd
                    ? "<response><status>error</status><error><code>42</code><desc>Currently no ad available</desc></error></response>"
                    : "<response><status>success</status><ads><ad type=\"IMG\"><link>" + Host + "/ads/ad.gif</link>" +
                      "<action target=\"" + Host + "/landing\"/><beacons><beacon>" + Host + "/beacon</beacon></beacons></ad></ads></response>");
            }
            else if (path == "/ads/ad.gif")
            {
                type = "image/gif";
                body = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ad.gif"));
            }
            else if (path == "/beacon") body = Encoding.UTF8.GetBytes("ok");
            else { status = 404; body = Encoding.UTF8.GetBytes("not found"); }

            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") +
                "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
