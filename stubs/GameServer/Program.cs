// Stand-in for the game's web server (online.example / online.game-server.example), which can't be had.
// The game reaches it through http_proxy=http://127.0.0.1:PORT. It prints each request, answers
// hello.php with a KML reply (id, time and the name=value lines of --hello FILE), serves the files of
// --files DIR by their name and answers "OK 0 0" to everything else.
// Usage: dotnet run --project stubs/GameServer -- --port 8080 [--hello FILE] [--files DIR]
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Snippets;

namespace GameServer
{
	static class Program
	{
		const int onlineId = 1000;
		static string[] helloLines = new string[0];
		static string filesDir;

		static void Main(string[] args)
		{
			int port = 0;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--hello")
					helloLines = File.ReadAllLines(args[i + 1]);
				else if (args[i] == "--files")
					filesDir = args[i + 1];
			}

			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Listening on http://{0}/", listener.LocalEndpoint);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => handleClient(client));
			}
		}

		static void handleClient(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine();
				if (requestLine == null)
					return;

				string host = "127.0.0.1";
				string line;
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
				{
					if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
						host = line.Substring(5).Trim();
				}

				// Through a proxy setting the target is the full URL, otherwise only the path.
				string[] parts = requestLine.Split(' ');
				string url = parts[1].StartsWith("/") ? "http://" + host + parts[1] : parts[1];
				Console.WriteLine("{0} {1}", parts[0], url);

				string path = new Uri(url).AbsolutePath;
				string fileName = Path.GetFileName(Uri.UnescapeDataString(path));
				byte[] body;
				string contentType = "text/plain";
				if (path.EndsWith("hello.php"))
					body = helloReply();
				else if (filesDir != null && fileName != "" && File.Exists(Path.Combine(filesDir, fileName)))
				{
					body = File.ReadAllBytes(Path.Combine(filesDir, fileName));
					contentType = "application/octet-stream";
				}
				else
					body = Encoding.ASCII.GetBytes("OK 0 0");

				string header = string.Format("HTTP/1.1 200 OK\r\nContent-Type: {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", contentType, body.Length);
				byte[] headerBytes = Encoding.ASCII.GetBytes(header);
				stream.Write(headerBytes, 0, headerBytes.Length);
				stream.Write(body, 0, body.Length);
			}
		}

		/// <summary>
		/// What NetTools.processHello reads: the online id, the server time, then the --hello lines.
		/// </summary>
		static byte[] helloReply()
		{
			MemoryStream ms = new MemoryStream();
			KMLWriter kml = new KMLWriter(ms);
			kml.writeProperty("id", onlineId);
			kml.writeProperty("time", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			foreach (string l in helloLines)
			{
				string s = l.Trim();
				int eq = s.IndexOf('=');
				if (s == "" || s.StartsWith("#") || eq == -1)
					continue;

				string name = s.Substring(0, eq);
				string value = s.Substring(eq + 1);
				int number;
				// NumberStyles.None takes only digits, so "007" is a number and "-1" or "1.5" a string.
				if (int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out number))
					kml.writeProperty(name, number);
				else
					kml.writeProperty(name, value);
			}
			return ms.ToArray();
		}
	}
}
