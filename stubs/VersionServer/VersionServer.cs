// A stand-in for the version server that the script asks for the latest version. It listens on
// 127.0.0.1 only and answers each GET, in the proxy form that http_proxy makes, with the text of
// latest.txt beside it, without its line end.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class VersionServer {
	public static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
		Start(port, Path.Combine(AppContext.BaseDirectory, "latest.txt"));
		Console.WriteLine("Version server on http://127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Listens on the port (0 for a free one) and answers in the background.</summary>
	public static TcpListener Start(int port, string versionFile) {
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(async () => {
			while (true) {
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Answer(client, versionFile)); // a client that goes away ends only its own task
			}
		});
		return listener;
	}

	static void Answer(TcpClient client, string versionFile) {
		using (client) {
			NetworkStream stream = client.GetStream();
			var reader = new StreamReader(stream, Encoding.ASCII);
			while (!string.IsNullOrEmpty(reader.ReadLine())) { } // the request line and headers
			byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(versionFile).TrimEnd('\r', '\n'));
			stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
			stream.Write(body);
		}
	}
}
