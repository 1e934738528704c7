/*
 * Sends one form-encoded POST to the API host and keeps the outcome on the instance. Callers set
 * the auth header, service type and method type, either directly or from an APIParent. They then
 * call postResponse and read the result through GetRes or the data property. The parameter list
 * becomes a URL-encoded body, the auth values travel as request headers, and the response's custom
 * headers and body are stored in properties. Network errors and the API's 80402 failure both
 * re-send the same body by recursion, and they share one failure counter that stops retrying once
 * it reaches MaxExceptionCount.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using Elrotix.API.QH360.SDK.Enum;
using System.IO;
using Elrotix.API.QH360.SDK.Common;
using System.Threading;
using System.Web;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 360API请求类
    /// </summary>
	internal class MyHttpRequest
    {
        private ILog log = LogHelper.InternalLog;

        /// <summary>
        /// 异常计数器
        /// </summary>
        private volatile  int exceptionCount = 0;
        /// <summary>
        /// 最大异常次数
        /// </summary>
        private int maxExceptionCount = 10;

        /// <summary>
        /// The body always starts with format=JSON and then appends each parameter as
        /// &amp;name=value. Only the value is URL-encoded, using MyConfig.PostEncoding, and a null
        /// value gives an empty value. Example: [(a, "x y"), (b, null)] gives
        /// format=JSON&amp;a=x+y&amp;b=.
        /// </summary>
        private byte[] getPostData(List<MyPostParameter> parameters)
        {
            String postDataStr = "format=" + Format.JSON.ToString();

            if (null != parameters)
            {
                foreach (MyPostParameter parameter in parameters)
                {
                    string key = parameter.Name;
                    object val = parameter.Value;
                    string strVal = "";
                    if (val != null)
                    {
                        strVal = val.ToString();
                        strVal = HttpUtility.UrlEncode(strVal, MyConfig.PostEncoding);
                    }
                    postDataStr += "&" + key + "=" + strVal;
                }
            }

            // This reads serviceType and methodType, so both must be set before a body is built.
            string message = "ServiceType:" + serviceType.ToString() + "\t\nMethodType:" + methodType.ToString() + "\t\nParameters:" + postDataStr;

            this.postParStr = message;

            log.Info(message);


            return MyConfig.PostEncoding.GetBytes(postDataStr);

        }

        private string postParStr = string.Empty;
        /// <summary>
        /// Starts true and becomes false only after a response has been read without a
        /// WebException. The WebException handler checks it after a retry to learn whether that
        /// retry succeeded.
        /// </summary>
        private volatile bool isWebExceptionErr = true;
        /// <summary>
        /// 请求返回
        /// </summary>
        /// <param name="parameters"></param>
        internal void postResponse(List<MyPostParameter> parameters)
        {
            byte[] postData = getPostData(parameters);
            postResponse(postData);
        }

        internal void postResponse(List<MyPostParameter> parameters, string url)
        {
            byte[] postData = getPostData(parameters);
            postResponse(postData, url);
        }
        

        /// <summary>
        /// form表单形式提交
        /// </summary>
        /// <param name="postData"></param>
        private void postResponse(byte[] postData)
        {
            // MyConfig.APIHostUrl is a format string that receives the version, the service type
            // and the method type as arguments 0, 1 and 2.
            string url = string.Format(MyConfig.APIHostUrl, MyConfig.Version, this.serviceType.ToString(), this.methodType.ToString());
            postResponse(postData, url);
        }



        /// <summary>
        /// form表单形式提交
        /// </summary>
        /// <param name="postData"></param>
        private void postResponse(byte[] postData,string url)
        {
            // Every postResponse overload ends here, so authHeader must be set before any request
            // is sent.
            if (null == authHeader) throw new Exception("Header Can't be null");

            // Each attempt resets the status to Succeed, and later steps lower it to DataIsEmpty
            // or Fail.
            status = ResultStatus.Succeed;

            log.Info("apiUrl:" + url + "\n");
            GC.Collect(); //清理垃圾变量以便清理掉上一次的连接！

            // This setting and the certificate callback below are process-wide ServicePointManager
            // settings, so they apply to every request in the application.
            ServicePointManager.DefaultConnectionLimit = 500;

            HttpWebRequest webRequest = null;

            try
            {
                #region
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;

                webRequest = WebRequest.Create(url) as HttpWebRequest;
                // A value of zero or below keeps the default HttpWebRequest timeout.
                if (webTimeOut > 0)                    webRequest.Timeout = webTimeOut;
                
                webRequest.Proxy = webProxy;
                webRequest.CookieContainer = new CookieContainer();
                webRequest.Method = "POST";
                webRequest.Headers.Set("Accept-Encoding", "gzip");
                webRequest.AutomaticDecompression = DecompressionMethods.GZip;
                webRequest.KeepAlive = false;
                webRequest.ProtocolVersion = HttpVersion.Version10;
                webRequest.UserAgent = @"curl/7.28.1";
                webRequest.Accept = "*/*";

                webRequest.Headers.Add("apiKey", authHeader.apiKey);
                webRequest.Headers.Add("accessToken", authHeader.accessToken);
                webRequest.Headers.Add("serveToken", authHeader.serveToken);

                // appid and sessionToken are sent only when non-empty, while apiKey, accessToken
                // and serveToken are always added.
                if (!string.IsNullOrEmpty(authHeader.appId))                    webRequest.Headers.Add("appid", authHeader.appId);
                if (!string.IsNullOrEmpty(authHeader.sessionToken))                    webRequest.Headers.Add("sessionToken", authHeader.sessionToken);
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ServicePoint.Expect100Continue = false;
                webRequest.ServicePoint.ConnectionLimit = int.MaxValue;


                // A null body is sent as zero bytes with a Content-Length of 0.
                if (null == postData) postData = new byte[0];
                webRequest.ContentLength = postData.Length;

                using (Stream input = webRequest.GetRequestStream())
                {
                    input.Write(postData, 0, postData.Length);
                }
                #endregion
                using (HttpWebResponse responseWeb = (HttpWebResponse)webRequest.GetResponse())
                {
                    #region
                    //寻找头部自定义的数据
                    NameValueCollection collection = responseWeb.Headers;
                    int resultCode = 0, quotaCost = 0, quotaRemain = 0;
                    foreach (string key in collection.AllKeys)
                    {
                        // A missing or unparsable header leaves its value at 0, because TryParse
                        // writes 0 when it fails.
                        if (key.Equals("resultCode")) int.TryParse(collection[key], out resultCode);
                        if (key.Equals("quotaCost")) int.TryParse(collection[key], out quotaCost);
                        if (key.Equals("quotaRemain")) int.TryParse(collection[key], out quotaRemain);
                    }
                    this.ResultCode = resultCode; this.QuotaCost = quotaCost; this.QuotaRemain = quotaRemain;

                    using (StreamReader reader = new StreamReader(responseWeb.GetResponseStream(), MyConfig.MyEncoding))
                    {
                        data = reader.ReadToEnd();


                        log.Info("ApiResData:" + data + "\n");


                        if (!string.IsNullOrEmpty(data))
                        {

                            var res = Json.Deserialize<ApiResult>(data);
                            if (null != res && res.failures != null && res.failures.Length > 0)
                            {
                                log.Error(data);

                                var f = res.failures[0];
                                // Only the first failure's code is examined. Code 80402 waits 35
                                // seconds and then re-sends the same body to the same URL. Any
                                // other failure code is only logged, and the call returns with
                                // status still Succeed.
                                if (f.code.Equals(80402))
                                {
                                    //请求太过频繁，35秒后再重试;
                                    exceptionCount++;
                                    log.Error("第" + exceptionCount + "失败" + "发生了请求太过频繁，等待30s后重试的错误");
                                    if (exceptionCount < maxExceptionCount)
                                    {
                                        Thread.Sleep(35 * 1000);
                                        this.postResponse(postData, url);
                                    }
                                }
                            }

                        }
                        else
                            status = ResultStatus.DataIsEmpty;

                    }
                    #endregion
                }

                // Reached after a clean read, including when a nested retry returned normally.
                isWebExceptionErr = false;

            }
            catch (WebException ex)
            {
                //若有网络异常则继续重试；
                exceptionCount++;
                log.Error("第" + exceptionCount + "失败" + ex.Message + " WebExceptionStatus:" + ex.Status.ToString());
                // With the default limit of 10, failures 1 through 9 each trigger a retry and the
                // 10th does not, so at most 10 attempts are made over the instance's life.
                if (exceptionCount < maxExceptionCount)
                {
                    if (webRequest != null)
                    {
                        // Clearing the reference stops this frame's finally block from touching
                        // the aborted request.
                        webRequest.Abort(); webRequest = null;
                    }
                    this.postResponse(postData, url);
                    // If the nested call threw, its exception has already left this handler.
                    // Reaching this line with the flag false therefore means a retry succeeded,
                    // and this attempt's failure is dropped.
                    if (!isWebExceptionErr) return;
                }
                // Only the attempt that gives up gets here. It stores any error body from the
                // response in data and rethrows.
                status = ResultStatus.Fail;

                if (null != ex.Response)
                {
                    using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), MyConfig.MyEncoding))
                    {
                        data = reader.ReadToEnd(); 

                        log.Error("ApiResData:" + data + "\n");
                    }
                }

                log.Error(ex.Message, ex);
                throw ex;
            }
            finally
            {
                //释放连接，防止webRequest链接过多引发异常   
                if (webRequest != null)
                {
                    var point   = webRequest.ServicePoint;
                    string connGroupName = webRequest.ConnectionGroupName;  
                    // 我们发请求时用的ConnectionGroupName为Null  

                    if (point != null)
                    {
                        // The connection group is closed only when more than 10 connections are
                        // open on the service point, but the request is aborted in every case.
                        if (point.CurrentConnections > 10)       
                            point.CloseConnectionGroup(connGroupName);  
                        // 数值根据自己服务的情况来定  
                    }

                    webRequest.Abort();
                    webRequest = null;  
                }  
            }

        }

        internal MyHttpRequest()
        {
            int keepAliveTimeOut = 10000;
            int keepAliveInterval = 300;

            // 300 is the interval in milliseconds between keep-alive probes, and each new instance
            // applies this process-wide setting again.
            ServicePointManager.SetTcpKeepAlive(true, keepAliveTimeOut, keepAliveInterval); // 能保持10秒与我们的服务器保存TCP长连接
        }

        internal MyHttpRequest(API.APIParent apiParent) : this()
        {
            this.authHeader = apiParent.AuthHeader;
            this.webTimeOut = apiParent.WebTimeOut;
            this.webProxy = apiParent.WebProxy;
            this.serviceType = apiParent.ServiceType;
        }

        /// <summary>
        /// Call this after postResponse. It copies the last status, result code and quota values
        /// into res and also publishes res as QhApiGlobal.CurrentResult.
        /// </summary>
        internal void GetRes(ref Result res)
        {
            res.Status = status;
            res.ResultCode = ResultCode;
            res.QuotaCost = QuotaCost;
            res.QuotaRemain = QuotaRemain;

            QhApiGlobal.CurrentResult = res;
        }



        private bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Certificates are accepted only when SslPolicyErrors reports no problem at all.
            return errors == SslPolicyErrors.None;
        } 


        internal IWebProxy webProxy { get; set; }
        internal PostHeaders authHeader { get; set; }
        internal int webTimeOut { get; set; }
        internal ServiceType serviceType { get; set; }
        internal MethodType methodType { get; set; }

        internal String data { get; private set; }
        internal ResultStatus status { get; private set; }
        internal int ResultCode { get; private set; }
        internal int QuotaCost { get; private set; }
        internal int QuotaRemain { get; private set; }
        /// <summary>
        /// Upper bound for the shared failure counter. Retries happen only while the count stays
        /// below it, so raising it allows more of them.
        /// </summary>
        public int MaxExceptionCount { get => maxExceptionCount; set => maxExceptionCount = value; }
    }
}
