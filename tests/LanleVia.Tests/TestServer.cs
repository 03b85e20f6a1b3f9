/*
 * Runs an HttpListener on a free loopback port, found by briefly binding a TcpListener to port 0.
 * Each request is logged as "METHOD path" in Requests and is then handed to the handler stored for
 * its path in Routes, or answered with 404. The callback re-arms BeginGetContext before it handles
 * the request, so requests can overlap. Dispose closes the listener, which ends the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LanleVia.Tests
{
    /// <summary>
    /// A local HTTP server: each path answers as its handler says, anything else with 404; the
    /// requests it had are kept.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <param name="anyHost">Also answer requests for other hosts, as a proxy gets them.</param>
        public TestServer(bool anyHost = false)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can
            // bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The "+" wildcard accepts any Host, so a request line naming another host, as a proxy
            // client sends, still reaches this listener.
            this.listener.Prefixes.Add($"http://{(anyHost ? "+" : "127.0.0.1")}:{this.Port}/");
            this.listener.Start();
            this.listener.BeginGetContext(this.OnContext, null);
        }

        public int Port { get; }

        /// <summary>
        /// Keys are paths without the leading slash, e.g. "download/a/b" for /download/a/b; a
        /// concurrent map because callbacks run on pool threads while tests change routes.
        /// </summary>
        public ConcurrentDictionary<string, Action<HttpListenerContext>> Routes { get; } = new ConcurrentDictionary<string, Action<HttpListenerContext>>();

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public string Url(string path) => $"http://127.0.0.1:{this.Port}/{path}";

        public void Serve(string path, byte[] content, IDictionary<string, string> headers = null)
        {
            // Replaces any handler already stored for the same path.
            this.Routes[path] = context =>
            {
                // Headers are set before the body, because the first write sends them.
                foreach (var header in headers ?? new Dictionary<string, string>())
                    context.Response.Headers[header.Key] = header.Value;
                context.Response.OutputStream.Write(content, 0, content.Length);
            };
        }

        public void Serve(string path, string content) => this.Serve(path, Encoding.UTF8.GetBytes(content));

        public void Dispose() => this.listener.Close();

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = this.listener.EndGetContext(result);
                // After Dispose, EndGetContext throws and the catch returns without re-arming,
                // which stops the loop.
                this.listener.BeginGetContext(this.OnContext, null);
            }
            catch (Exception)
            {
                return;
            }

            var path = context.Request.Url.AbsolutePath.TrimStart('/');
            this.Requests.Enqueue(context.Request.HttpMethod + " " + path);
            try
            {
                if (this.Routes.TryGetValue(path, out var handler))
                    handler(context);
                else
                    context.Response.StatusCode = 404;
                // A handler that only sets a status, such as 401, yields that status with an empty
                // body.
                context.Response.Close();
            }
            catch (Exception)
            {
                // If a handler throws, the connection is dropped.
                context.Response.Abort();
            }
        }
    }
}
