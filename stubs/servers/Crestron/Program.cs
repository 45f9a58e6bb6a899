// Stand-in for the room's Crestron web service (a server that commands the room's devices; nothing is driven
// here): answers the player's GET /{Class}/{id}/... on 127.0.0.1:PORT. Usage: Crestron PORT
//   .../set?...value=N   stores N (else "1") for the path before "/set", answers "1"
//   .../get[?...]        answers what is stored for the path before "/get", else "0"
//   a device id starting with "missing"   404 Not Found
//   anything else        "1"
// Each request is printed as "Crestron: GET <path> -> <status> <body>".
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

public static class CrestronServer
{
    public static void Main(string[] args)
    {
        var values = new Dictionary<string, string>();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("Crestron: listening on port " + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string path = context.Request.Url.AbsolutePath.Trim('/');
            string[] parts = path.Split('/');
            int status = 200;
            string body = "1";
            int set = path.IndexOf("/set"), get = path.IndexOf("/get");
            if (parts.Length > 1 && parts[1].StartsWith("missing"))
            {
                status = 404;
                body = "unknown device";
            }
            else if (set > 0)
                values[path.Substring(0, set)] = context.Request.QueryString["value"] ?? "1";
            else if (get > 0 && !values.TryGetValue(path.Substring(0, get), out body))
                body = "0";
            Console.WriteLine("Crestron: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status + " " + body);
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
