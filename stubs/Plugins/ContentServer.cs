// Stand-in for the game's content server: serves a folder's files over HTTP on 127.0.0.1, also to proxy-style requests that name a whole URL; a missing file answers 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ContentServer : IDisposable
{
	TcpListener listener;
	string folder;
	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
	public string Url { get { return "http://127.0.0.1:" + Port; } }

	public ContentServer(string folder)
	{
		this.folder = folder;
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			using (client) Answer(client.GetStream());
		}
	}

	void Answer(NetworkStream stream)
	{
		StreamReader reader = new StreamReader(stream, Encoding.ASCII);
		string[] request = (reader.ReadLine() ?? "").Split(' ');
		while (!string.IsNullOrEmpty(reader.ReadLine())) { }
		string path = request.Length > 1 ? request[1] : "/";
		if (path.StartsWith("http://") || path.StartsWith("https://")) path = new Uri(path).AbsolutePath;
		string file = Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/'));
		bool found = File.Exists(file) && Path.GetFullPath(file).StartsWith(Path.GetFullPath(folder));
		byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
		string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
		stream.Write(Encoding.ASCII.GetBytes(head));
		stream.Write(body);
	}

	public void Dispose() { listener.Stop(); }
}
