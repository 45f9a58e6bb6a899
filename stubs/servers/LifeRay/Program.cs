// Stand-in for the LifeRay update web service that the watchdog asks for update packages: serves the zips of
// a folder on 127.0.0.1:PORT. Usage: LifeRay PORT FOLDER. The newest zip of the folder (by write time) is the
// channel's package and its name less ".zip" the channel.
//   /checkForUpdate?playerId=ID&startDate=yyyy-MM-ddTHH:mm:ss   "true" when that zip is newer than startDate, in whole seconds
//   /getAssignedChannel?playerId=ID                              the channel
//   /download/channel/full?... and /download/channel/incremental?...   the zip
// Each request is printed as "LifeRay: GET <path> -> <status> <body or length>".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

public static class LifeRayServer
{
    public static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("LifeRay: listening on port " + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            FileInfo zip = new DirectoryInfo(args[1]).GetFiles("*.zip").OrderByDescending(f => f.LastWriteTime).FirstOrDefault();
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            byte[] data;
            if (zip == null)
            {
                status = 404;
                data = Encoding.UTF8.GetBytes("no package");
            }
            else if (path == "/checkForUpdate")
            {
                DateTime since;
                bool known = DateTime.TryParseExact(context.Request.QueryString["startDate"], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out since);
                data = Encoding.UTF8.GetBytes(!known || zip.LastWriteTime.AddTicks(-zip.LastWriteTime.Ticks % TimeSpan.TicksPerSecond) > since ? "true" : "false");
            }
            else if (path == "/getAssignedChannel")
                data = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(zip.Name));
            else if (path == "/download/channel/full" || path == "/download/channel/incremental")
                data = File.ReadAllBytes(zip.FullName);
            else
            {
                status = 404;
                data = Encoding.UTF8.GetBytes("unknown request");
            }
            Console.WriteLine("LifeRay: GET " + context.Request.Url.PathAndQuery + " -> " + status + " " + (path.StartsWith("/download") ? data.Length + " bytes" : Encoding.UTF8.GetString(data)));
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
