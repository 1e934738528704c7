/*
 * Builds one request from an APIParent with the account service and three credentials, turns the
 * remaining arguments into form fields, posts them, then reads the outcome back through GetRes.
 * The output is one line with the status, result code and quota figures, followed by the raw reply
 * text. A WebException during posting prints its status and message and makes Main return 1; a
 * completed call returns 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDKDemo
{
    /// <summary>
    /// 示例：以环境变量中的密钥调用account/getInfo，参数为name=value；第一个参数为http(s)地址时提交到该地址
    /// </summary>
    internal class Program
    {
        internal static int Main(string[] args)
        {
            APIParent apiParent = new APIParent();
            apiParent.ServiceType = ServiceType.account;
            apiParent.AuthHeader = new PostHeaders
            {
                apiKey = Environment.GetEnvironmentVariable("QH360_API_KEY"),
                accessToken = Environment.GetEnvironmentVariable("QH360_ACCESS_TOKEN"),
                serveToken = Environment.GetEnvironmentVariable("QH360_SERVE_TOKEN")
            };

            MyHttpRequest request = new MyHttpRequest(apiParent);
            request.methodType = MethodType.getInfo;

            bool hasUrl = args.Length > 0 && (args[0].StartsWith("http://") || args[0].StartsWith("https://"));
            List<MyPostParameter> parameters = new List<MyPostParameter>();
            for (int i = hasUrl ? 1 : 0; i < args.Length; i++)
            {
                // Only the first '=' splits, so "q=a=b" gives name q and value "a=b"; an argument
                // with no '=' is sent with an empty value, as "empty" is in the demo test.
                string[] pair = args[i].Split('=', 2);
                parameters.Add(new MyPostParameter(pair[0], pair.Length > 1 ? pair[1] : ""));
            }

            try
            {
                if (hasUrl)
                    request.postResponse(parameters, args[0]);
                else
                    request.postResponse(parameters);
            }
            catch (WebException ex)
            {
                // Only WebException is caught here; any other exception from postResponse leaves
                // Main unhandled.
                Console.WriteLine("Status:" + ex.Status + " " + ex.Message);
                return 1;
            }

            // ResultCode prints 0 when the reply carried no resultCode header, as the demo test
            // expects.
            Result res = new Result();
            request.GetRes(ref res);
            Console.WriteLine("Status:" + res.Status + " ResultCode:" + res.ResultCode + " QuotaCost:" + res.QuotaCost + " QuotaRemain:" + res.QuotaRemain);
            Console.WriteLine(request.data);
            return 0;
        }
    }
}
