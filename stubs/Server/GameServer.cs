// Stand-in for the game's server: a minimal HTTP/1.1 server on 127.0.0.1 (TcpListener). POST requests
// are API calls (answered by Api); GET requests are the files the client downloads: the asset bundle
// lists (data/assets/*.csv), blank bundle bytes for any path under an "AssetBundle..." folder, any
// file of data/files/ by name, and a placeholder chapter (data/files/chapter.tsv) for any other /scenario/... path
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public class GameServer
    {
        TcpListener listener;
        readonly object logLock = new object();

        public GameServer(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            Api = new Api(DataDir);
        }

        public string DataDir { get; }
        /// <summary>Answers the API calls and holds the accounts (tests may set its overrides).</summary>
        public Api Api { get; }
        /// <summary>Where the one line per request goes (stdout by default; null for none).</summary>
        public TextWriter Log { get; set; } = Console.Out;
        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the bound port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener l = listener;
            Task.Run(() => AcceptLoop(l));
            return Port;
        }

        public void Stop()
        {
            if (listener != null) listener.Stop();
            listener = null;
        }

        async Task AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try { client = await l.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (ServeOne(stream)) { }
                }
                catch (IOException) { }
                catch (SocketException) { }
            }
        }

        // Reads one request and answers it; false when the connection is done.
        bool ServeOne(NetworkStream stream)
        {
            string head = ReadHead(stream);
            if (head == null) return false;
            string[] lines = head.Split("\r\n");
            string[] first = lines[0].Split(' ');
            if (first.Length < 2) return false;
            string method = first[0].ToUpperInvariant();
            string target = first[1];
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0) headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            string v;
            if (headers.TryGetValue("Expect", out v) && v.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }
            byte[] body = ReadBody(stream, headers);

            string path = target;
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            path = Uri.UnescapeDataString(path);

            int status = 200;
            string contentType;
            byte[] answer;
            string note;
            try
            {
                if (method == "POST")
                {
                    string ids;
                    string json = Api.Handle(path, headers.TryGetValue("Content-Type", out v) ? v : "", body, out ids);
                    answer = Encoding.UTF8.GetBytes(json);
                    contentType = "application/json; charset=UTF-8";
                    note = ids;
                }
                else
                {
                    answer = GetFile(path, out contentType, out note);
                    if (answer == null) { status = 404; answer = new byte[0]; contentType = "text/plain"; }
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = Encoding.UTF8.GetBytes(e.ToString());
                contentType = "text/plain";
                note = "error: " + e.Message;
            }
            WriteLog(method + " " + path + " " + status + (string.IsNullOrEmpty(note) ? "" : " " + note));

            var sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(status).Append(status == 200 ? " OK" : status == 404 ? " Not Found" : " Internal Server Error").Append("\r\n");
            sb.Append("Content-Type: ").Append(contentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(answer.Length).Append("\r\n");
            sb.Append("Connection: close\r\n\r\n");
            byte[] h = Encoding.ASCII.GetBytes(sb.ToString());
            stream.Write(h, 0, h.Length);
            if (method != "HEAD") stream.Write(answer, 0, answer.Length);
            stream.Flush();
            return false;
        }

        static string ReadHead(Stream s)
        {
            var buf = new List<byte>();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0) return buf.Count == 0 ? null : Encoding.ASCII.GetString(buf.ToArray());
                buf.Add((byte)b);
                int n = buf.Count;
                if (n >= 4 && buf[n - 4] == '\r' && buf[n - 3] == '\n' && buf[n - 2] == '\r' && buf[n - 1] == '\n')
                    return Encoding.ASCII.GetString(buf.ToArray(), 0, n - 4);
            }
        }

        static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
        {
            string v;
            if (headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var all = new MemoryStream();
                while (true)
                {
                    string sizeLine = ReadLine(s);
                    int semi = sizeLine.IndexOf(';');
                    if (semi >= 0) sizeLine = sizeLine.Substring(0, semi);
                    int size = Convert.ToInt32(sizeLine.Trim(), 16);
                    if (size == 0)
                    {
                        while (ReadLine(s).Length > 0) { }
                        return all.ToArray();
                    }
                    byte[] chunk = ReadExact(s, size);
                    all.Write(chunk, 0, chunk.Length);
                    ReadLine(s);
                }
            }
            if (headers.TryGetValue("Content-Length", out v)) return ReadExact(s, int.Parse(v));
            return new byte[0];
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0 || b == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
        }

        static byte[] ReadExact(Stream s, int n)
        {
            byte[] data = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = s.Read(data, got, n - got);
                if (r <= 0) throw new IOException("body cut short");
                got += r;
            }
            return data;
        }

        // GET: asset lists by file name, blank bundles, other files from data/files (placeholder chapter).
        byte[] GetFile(string path, out string contentType, out string note)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            contentType = "application/octet-stream";
            note = null;
            if (name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
            {
                string csv = Path.Combine(DataDir, "assets", name);
                contentType = "text/csv; charset=UTF-8";
                return File.Exists(csv) ? File.ReadAllBytes(csv) : null;
            }
            if (path.IndexOf("/AssetBundle", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                note = "blank bundle";
                return Encoding.ASCII.GetBytes("blank bundle " + path.Substring(path.IndexOf("/AssetBundle", StringComparison.OrdinalIgnoreCase) + 1));
            }
            string file = Path.Combine(DataDir, "files", name);
            if (name.Length > 0 && File.Exists(file)) return File.ReadAllBytes(file);
            if (path.StartsWith("/scenario/", StringComparison.OrdinalIgnoreCase))
            {
                contentType = "text/plain; charset=UTF-8";
                note = "placeholder chapter";
                return File.ReadAllBytes(Path.Combine(DataDir, "files", "chapter.tsv"));
            }
            return null;
        }

        void WriteLog(string line)
        {
            TextWriter log = Log;
            if (log == null) return;
            lock (logLock)
            {
                log.WriteLine(line);
                log.Flush();
            }
        }
    }
}
