// Stand-in for the videoconference codec's HTTP XML API (a device that places calls; nothing is dialled here),
// on 127.0.0.1:PORT. Usage: Codec PORT
//   POST /xmlapi/session/begin   200 with "Set-Cookie: SessionId=<id>; Path=/"
//   POST /putxml                 with the session's cookie or Basic authorization: a DialResult (CallId 1) for
//                                a Dial, else a Result; with neither 401
//   POST /xmlapi/session/end     ends the session
// Each request is printed as "Codec: POST <path> -> <status>", for putxml with "session <id>" (or "no session")
// and the XML the player sent.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class CodecServer
{
    public static void Main(string[] args)
    {
        string session = null;
        int sessions = 0;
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
            if (path == "/xmlapi/session/begin")
            {
                session = "s" + (++sessions);
                context.Response.AppendHeader("Set-Cookie", "SessionId=" + session + "; Path=/");
                body = "";
            }
            else if (path == "/xmlapi/session/end")
                session = null;
            else if (path != "/putxml")
                status = 404;
            else if (context.Request.Headers["Cookie"] != "SessionId=" + session && !(context.Request.Headers["Authorization"] ?? "").StartsWith("Basic "))
                status = 401;
            else if (xml.Contains("<Dial "))
                body = "<Command><DialResult status=\"OK\"><CallId>1</CallId></DialResult></Command>";
            bool inSession = session != null && context.Request.Headers["Cookie"] == "SessionId=" + session;
            Console.WriteLine("Codec: POST " + path + " -> " + status + (path == "/putxml" ? (inSession ? " session " + session + " " : " no session ") + xml : ""));
            byte[] data = Encoding.UTF8.GetBytes(status == 200 ? body : "error");
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
