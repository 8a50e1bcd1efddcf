// Test helper: a loopback stand-in for the wireless LAN unit's JSON endpoint (plain HTTP; the
// McwWebApiUrl setting is pointed at it). It records each request and answers with Reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Tests.Part001
{
    sealed class FakeUnit : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<JObject> Requests = new List<JObject>();
        /// <summary>Reply body for each request (by default success and a new token "t1", "t2", ...); null sends an empty body.</summary>
        public Func<JObject, string> Reply;

        public FakeUnit()
        {
            Reply = r => "{\"result\":0,\"token\":\"t" + Requests.Count + "\"}";
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://{0}:" + port + "/api";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>The value for the McwWebApiUrl setting.</summary>
        public string Url { get; }

        void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); } catch (Exception) { return; }
            listener.BeginGetContext(Serve, null);
            var request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            lock (Requests) Requests.Add(request);
            var body = Encoding.UTF8.GetBytes(Reply(request) ?? "");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
