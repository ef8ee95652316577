// Stand-in for the game's settings host (the server ServerSettingsManager reads): serves a settings file (key=value
// lines) at /gamesettings/sagesolitaire.txt over HTTP on 127.0.0.1. Runs reach it by pointing http_proxy at it, so
// requests arrive in proxy form (GET http://host/path HTTP/1.1); the host name is not looked at.
// Usage: SettingsServer <port> [settings file, default sagesolitaire.txt beside the program]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    static string settingsFile;

    static async Task Main(string[] args)
    {
        settingsFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "sagesolitaire.txt");
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Serving " + settingsFile + " on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
                // headers are not needed
            }
            string target = requestLine.Length > 1 ? requestLine[1] : "";
            string path = target.StartsWith("/") ? target.Split('?')[0] : new Uri(target).AbsolutePath;
            bool found = requestLine[0] == "GET" && path == "/gamesettings/sagesolitaire.txt";
            byte[] body = Encoding.UTF8.GetBytes(found ? File.ReadAllText(settingsFile) : "Not found\n");
            string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\n"
                + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            Console.WriteLine(requestLine[0] + " " + target + " -> " + (found ? 200 : 404));
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }
}
