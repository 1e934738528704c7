// A plain stand-in for the 360 Search Ads API server (api.e.360.cn), which is not rebuilt here.
// It answers POST /1.0/{service}/{method} on the prefix given, for SDKDemo and the README's example.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace Elrotix.API.QH360.Stubs
{
    /// <summary>
    /// 360搜索推广API服务器的简单替身
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// 每个apiKey的配额
        /// </summary>
        private const int Quota = 1000;

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8360/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("QH360ApiStub listening on " + prefix);

            Dictionary<string, DateTime> lastCall = new Dictionary<string, DateTime>();
            Dictionary<string, int> calls = new Dictionary<string, int>();
            JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
                string apiKey = request.Headers["apiKey"];
                object reply;
                if (request.HttpMethod != "POST" || path.Length != 3 || path[0] != "1.0")
                {
                    response.StatusCode = 404;
                    reply = Failure(404, "no such API: " + request.HttpMethod + " " + request.Url.AbsolutePath);
                }
                else if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(request.Headers["accessToken"]))
                {
                    reply = Failure(10001, (string.IsNullOrEmpty(apiKey) ? "apiKey" : "accessToken") + " header is missing");
                }
                else if (lastCall.TryGetValue(apiKey, out DateTime last) && DateTime.UtcNow - last < TimeSpan.FromSeconds(1))
                {
                    lastCall[apiKey] = DateTime.UtcNow;
                    reply = Failure(80402, "too frequent");
                }
                else
                {
                    lastCall[apiKey] = DateTime.UtcNow;
                    calls[apiKey] = calls.GetValueOrDefault(apiKey) + 1;
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    var form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
                    Dictionary<string, string> fields = new Dictionary<string, string>();
                    foreach (string key in form.AllKeys)
                        fields[key ?? ""] = form[key];

                    response.Headers["resultCode"] = "0";
                    response.Headers["quotaCost"] = "1";
                    response.Headers["quotaRemain"] = (Quota - calls[apiKey]).ToString();
                    reply = new { service = path[1], method = path[2], fields };
                }

                byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, options));
                response.ContentType = "application/json; charset=utf-8";
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + request.HttpMethod + " " + request.Url.AbsolutePath + " apiKey=" + apiKey + " -> " + Encoding.UTF8.GetString(data));
            }
        }

        private static object Failure(int code, string message)
        {
            return new { failures = new[] { new { code, message } } };
        }
    }
}
