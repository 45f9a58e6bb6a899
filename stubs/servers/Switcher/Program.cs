// Stand-in for the Extron video switcher (a device that switches video; nothing is switched here): a TCP
// listener on 127.0.0.1:PORT that reads the player's messages (one length byte, then the text) and prints each
// as "Switcher: <text>", control characters as \xNN. Usage: Switcher PORT
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class SwitcherServer
{
    public static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Switcher: listening on port " + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    private static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            int length;
            while ((length = stream.ReadByte()) >= 0)
            {
                byte[] message = new byte[length];
                for (int read = 0; read < length; )
                {
                    int n = stream.Read(message, read, length - read);
                    if (n == 0) return;
                    read += n;
                }
                var text = new StringBuilder();
                foreach (char c in Encoding.UTF8.GetString(message))
                    text.Append(c < ' ' ? "\\x" + ((int)c).ToString("x2") : c.ToString());
                Console.WriteLine("Switcher: " + text);
            }
        }
    }
}
