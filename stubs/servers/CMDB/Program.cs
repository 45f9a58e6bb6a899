// Stand-in for the CMDB web service (the configuration database that names each player's host): answers
// GET /getPlayer/{id} on 127.0.0.1:PORT from a file of players in the form of cmdb.xml
// (<players><player id="ID">host</player>...</players>). Usage: CMDB PORT FILE
//   known id     <root><Player><DNSname>host</DNSname></Player></root>
//   unknown id   404 Not Found
// Each request is printed as "CMDB: GET <path> -> <status> <body>".
using System;
using System.Net;
using System.Text;
using System.Xml;

public static class CmdbServer
{
    public static void Main(string[] args)
    {
        var players = new XmlDocument();
        players.Load(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("CMDB: listening on port " + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            XmlElement player = null;
            if (parts.Length == 2 && parts[0] == "getPlayer")
                foreach (XmlNode node in players.DocumentElement.ChildNodes)
                    if (node is XmlElement e && e.GetAttribute("id") == parts[1])
                        player = e;
            int status = player != null ? 200 : 404;
            string body = player != null ? "<root><Player><DNSname>" + System.Security.SecurityElement.Escape(player.InnerText.Trim()) + "</DNSname></Player></root>" : "unknown player";
            Console.WriteLine("CMDB: GET " + context.Request.Url.PathAndQuery + " -> " + status + " " + body);
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
