/*
 * Gives tests a throwaway HTTP server. The constructor finds a free loopback port and listens on
 * the account/getInfo path there. A background task answers each request with the scripted reply
 * due and records the request's headers and body in Requests. Tests post to Url and then inspect
 * Requests; Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Elrotix.API.QH360.Tests
{
    /// <summary>
    /// 测试用API服务器：127.0.0.1上的HttpListener，依次给出预设的回复（最后一个重复；头部有Content-Encoding=gzip时压缩回复），并记下收到的请求
    /// </summary>
    internal class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Filled from the background task while tests read it; each entry is added before its
        /// reply is written, so once a client has its reply the entry is already here.
        /// </summary>
        public List<(NameValueCollection Headers, string Body)> Requests { get; } = new List<(NameValueCollection, string)>();
        public string Url { get; }

        public TestServer(params (int Status, string Body, string Headers)[] replies)
        {
            // Binding port 0 lets the OS pick a free port; it is read and released so HttpListener
            // can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // Url carries the whole path and ends with '/', as HttpListener prefixes must, so
            // clients can post to Url directly.
            Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/1.0/account/getInfo/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    // The reply is picked by the count of earlier requests, capped at the last
                    // reply: with two replies, the first, second and third requests get replies 0,
                    // 1 and 1.
                    var reply = replies[Math.Min(Requests.Count, replies.Length - 1)];
                    Requests.Add((context.Request.Headers, new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()));
                    context.Response.StatusCode = reply.Status;
                    // Reply header text is name=value pairs split by ';', and each pair must
                    // contain '='.
                    foreach (string header in (reply.Headers ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                        context.Response.Headers[header.Split('=')[0]] = header.Split('=')[1];
                    byte[] data = Encoding.UTF8.GetBytes(reply.Body);
                    // Compression depends only on the reply's own Content-Encoding header, so the
                    // scripted headers alone decide it.
                    if (context.Response.Headers["Content-Encoding"] == "gzip")
                    {
                        MemoryStream zipped = new MemoryStream();
                        using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress)) gzip.Write(data, 0, data.Length);
                        data = zipped.ToArray();
                    }
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            // Closing stops listening, so the loop's pending GetContext call fails and the
            // background task ends.
            listener.Close();
        }
    }
}
