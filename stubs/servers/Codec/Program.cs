// Stand-in for the videoconference codec's HTTP XML API (a device that places calls; nothing is dialled here),
// on 127.0.0.1:PORT, for the user USER with PASSWORD. Usage: Codec PORT USER PASSWORD
//   POST /xmlapi/session/begin   with their Basic authorization 200 with "Set-Cookie: SessionId=<id>; Path=/", else 401
//   POST /putxml                 with the session's cookie or their Basic authorization: a DialResult for a Dial
//                                (CallId 1, 2, ... per call), else a Result; with neither 401
//   POST /xmlapi/session/end     ends the session
// Each request is printed as "Codec: POST <path> -> <status>", for putxml and session/end with "session <id>" of
// the cookie sent (or "no session"), for putxml with the XML the player sent.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class CodecServer
{
    public static void Main(string[] args)
    {
        string session = null;
        int sessions = 0, calls = 0;
        string basic = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(args[1] + ":" + args[2]));
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("Codec: listening on port " + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string path = context.Request.Url.AbsolutePath;
            string xml = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            string body = "<Command><Result status=\"OK\"/></Command>";
            bool inSession = session != null && context.Request.Headers["Cookie"] == "SessionId=" + session;
            string sent = inSession ? " session " + session + " " : " no session ";
            if (path == "/xmlapi/session/end")
                session = null;
            else if (path != "/putxml" && path != "/xmlapi/session/begin")
                status = 404;
            else if (context.Request.Headers["Authorization"] != basic && (path != "/putxml" || context.Request.Headers["Cookie"] != "SessionId=" + session))
                status = 401;
            else if (path != "/putxml")
            {
                session = "s" + (++sessions);
                context.Response.AppendHeader("Set-Cookie", "SessionId=" + session + "; Path=/");
                body = "";
            }
            else if (xml.Contains("<Dial "))
                body = "<Command><DialResult status=\"OK\"><CallId>" + (++calls) + "</CallId></DialResult></Command>";
            Console.WriteLine("Codec: POST " + path + " -> " + status + (path == "/putxml" ? sent + xml : path == "/xmlapi/session/end" ? sent.TrimEnd() : ""));
            byte[] data = Encoding.UTF8.GetBytes(status == 200 ? body : "error");
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
