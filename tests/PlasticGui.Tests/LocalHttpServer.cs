/*
 * Supports tests that need a real HTTP endpoint. The constructor borrows a free loopback port,
 * starts an HttpListener on it and runs Serve in the background. Serve handles requests one at a
 * time until Dispose closes the listener. Every request is logged before the handler sees it, so
 * tests can assert both on what was sent and on what was answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PlasticGui.Tests
{
    // A small HTTP server on 127.0.0.1 and a free port, answering each request with the handler's status and body.
    class LocalHttpServer : IDisposable
    {
        internal readonly string BaseAddress;
        internal readonly List<string> Requests = new List<string>();
        internal readonly List<string> Authorizations = new List<string>();

        internal LocalHttpServer(Func<string, string, string, KeyValuePair<int, string>> handler)
        {
            // Port 0 makes the OS pick a free port; the probe is stopped at once so the
            // HttpListener can bind to that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseAddress = "http://127.0.0.1:" + port;
            mListener.Prefixes.Add(BaseAddress + "/");
            mListener.Start();
            mHandler = handler;
            // Serve runs detached and nothing awaits its task.
            Task.Run(Serve);
        }

        public void Dispose()
        {
            mListener.Close();
        }

        async Task Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this await throw, which ends the loop.
                    context = await mListener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.PathAndQuery;
                // Both lists are filled under one lock, so entry i of Requests and entry i of
                // Authorizations belong to the same request. A GET to /license/session-1/team with
                // no body is logged as "GET /license/session-1/team ", and Authorization is null
                // when the header is absent.
                lock (Requests)
                {
                    Requests.Add(context.Request.HttpMethod + " " + path + " " + body);
                    Authorizations.Add(context.Request.Headers["Authorization"]);
                }

                // The handler's Key becomes the status code and its Value the body, which is
                // always sent as UTF-8 labelled application/json.
                KeyValuePair<int, string> answer = mHandler(context.Request.HttpMethod, path, body);
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Value);
                context.Response.StatusCode = answer.Key;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        readonly HttpListener mListener = new HttpListener();
        readonly Func<string, string, string, KeyValuePair<int, string>> mHandler;
    }
}
