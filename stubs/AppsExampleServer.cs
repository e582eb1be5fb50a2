// Stand-in for the apps.example web server (not the real one): serves the files in
// stubs/apps.example/ on a loopback port, answering the requests that arrive through
// http_proxy=http://127.0.0.1:PORT. Start it with: dotnet run --project stubs -- PORT
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class AppsExampleServer {
    public static void Main(string[] args) {
        int port = Start(Path.Combine(AppContext.BaseDirectory, "apps.example"), args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("apps.example served on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Serves the folder on the loopback port (0: any free one) and returns the port.</summary>
    public static int Start(string root, int port = 0) {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () => {
            while (true) {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(client, root));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>Answers one GET: the request line names the whole URL, as a proxy receives it.</summary>
    static void Answer(TcpClient client, string root) {
        using (client) {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = reader.ReadLine()?.Split(' ')[1] ?? "/";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var file = Path.Combine(root, new Uri(new Uri("http://apps.example"), target).AbsolutePath.TrimStart('/'));
            bool found = File.Exists(file);
            var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }
}
