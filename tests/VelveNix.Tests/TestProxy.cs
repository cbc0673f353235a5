/*
 * Points WebRequest.DefaultWebProxy at a loopback TCP listener on a free port, so requests sent
 * through the default proxy arrive here instead. A background loop accepts one connection at a
 * time. It reads the request line and headers, drains any body, records the line and writes a
 * response that closes the connection. Dispose puts back the earlier proxy and stops the listener,
 * which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace VelveNix.Tests
{
    /// <summary>
    /// Stands in the proxy's place for one test: records the request lines it gets and answers each
    /// with the body the test gives for it (404 for null), then restores the proxy.
    /// </summary>
    public sealed class TestProxy : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly IWebProxy previous = WebRequest.DefaultWebProxy;
        readonly Func<string, string> answer;

        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

        public TestProxy(Func<string, string> answer)
        {
            this.answer = answer;
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            // Not awaited; Serve ends only when Stop makes the pending accept throw.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string line = await reader.ReadLineAsync();
                    int length = 0;
                    // Headers end at the blank line; a null at end of stream also stops the loop.
                    for (string header; !string.IsNullOrEmpty(header = await reader.ReadLineAsync());)
                    {
                        // 15 is the length of "Content-Length:", so the rest is the number.
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
                    }
                    // The body is read only to consume it and is discarded.
                    if (length > 0) await reader.ReadAsync(new char[length], 0, length);
                    Requests.Add(line);
                    string body = answer(line);
                    byte[] content = Encoding.UTF8.GetBytes(body ?? "");
                    // Content-Length counts UTF-8 bytes of the body, e.g. "<a/>" gives 4; null
                    // gives an empty 404.
                    byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                        + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length);
                    await stream.WriteAsync(content, 0, content.Length);
                }
            }
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previous;
            listener.Stop();
        }
    }
}
