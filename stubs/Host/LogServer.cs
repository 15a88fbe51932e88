// Stand-in for the usage-log server (not the real one): a tiny HTTP server on this machine. It takes
// GET requests, also in proxy form, records each id and seconds, and answers {"Result":"OK"}; other
// methods are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AcadHost
{
    public class LogServer : IDisposable
    {
        readonly TcpListener listener;
        public readonly List<KeyValuePair<string, int>> Entries = new List<KeyValuePair<string, int>>();
        public event Action<string, int> Received;

        public LogServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    try
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine() ?? "";
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        string[] parts = requestLine.Split(' ');
                        if (parts[0] != "GET")
                        {
                            byte[] refused = Encoding.ASCII.GetBytes("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            stream.Write(refused, 0, refused.Length);
                            continue;
                        }
                        string target = parts.Length > 1 ? parts[1] : "";
                        string id = "", seconds = "";
                        int q = target.IndexOf('?');
                        foreach (string pair in (q < 0 ? "" : target.Substring(q + 1)).Split('&'))
                        {
                            string[] kv = pair.Split(new[] { '=' }, 2);
                            if (kv.Length < 2) continue;
                            if (kv[0] == "id") id = Uri.UnescapeDataString(kv[1]);
                            if (kv[0] == "seconds") seconds = kv[1];
                        }
                        int n;
                        bool ok = int.TryParse(seconds, out n);
                        if (ok)
                        {
                            lock (Entries) Entries.Add(new KeyValuePair<string, int>(id, n));
                            Received?.Invoke(id, n);
                        }
                        byte[] body = Encoding.UTF8.GetBytes(ok ? "{\"Result\":\"OK\"}" : "{\"Result\":\"NO\"}");
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                    catch (IOException) { }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
