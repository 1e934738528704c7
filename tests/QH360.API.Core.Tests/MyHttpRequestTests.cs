/*
 * Drives MyHttpRequest against TestServer instances to pin down what it posts: the form body and
 * auth headers. The tests also fix how a reply becomes data, status and a Result, gzip handling, a
 * second post after an 80402 failure, and retrying HTTP errors up to MaxExceptionCount before
 * throwing. Test parallelization is turned off for the whole assembly. That keeps tests that touch
 * process-wide state, such as QhApiGlobal.CurrentResult, Console.Out and environment variables,
 * from running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.API.QH360.SDK.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elrotix.API.QH360.Tests
{
    public class MyHttpRequestTests
    {
        private static MyHttpRequest NewRequest(PostHeaders headers)
        {
            return new MyHttpRequest(new APIParent { AuthHeader = headers, ServiceType = ServiceType.account }) { methodType = MethodType.getInfo };
        }

        private static readonly PostHeaders Headers = new PostHeaders { apiKey = "key", accessToken = "access", serveToken = "serve" };

        [Fact]
        public void PostsEncodedFormWithAuthHeaders()
        {
            using TestServer server = new TestServer((200, "{}", null));
            var parameters = new List<MyPostParameter> { new MyPostParameter("name", "中文值"), new MyPostParameter("q", "a&b") };

            NewRequest(new PostHeaders { apiKey = "key", accessToken = "access", serveToken = "serve", appId = "app" }).postResponse(parameters, server.Url);

            var (headers, body) = server.Requests[0];
            // The expected body puts format=JSON first and percent-encodes UTF-8 bytes in
            // lower-case hex, so 中 becomes %e4%b8%ad; '&' inside a value becomes %26, so it cannot
            // split a field.
            Assert.Equal("format=JSON&name=%e4%b8%ad%e6%96%87%e5%80%bc&q=a%26b", body);
            // Lookups on the received header collection ignore case, so this passes whatever case
            // appId is sent in.
            Assert.Equal(new[] { "key", "access", "serve", "app" }, new[] { headers["apiKey"], headers["accessToken"], headers["serveToken"], headers["appid"] });
            Assert.Null(headers["sessionToken"]);

            // A null AuthHeader throws a plain Exception before anything is sent, which
            // Assert.Single confirms: the server still holds only the first request.
            Exception ex = Assert.Throws<Exception>(() => NewRequest(null).postResponse(parameters, server.Url));
            Assert.Equal("Header Can't be null", ex.Message);
            Assert.Single(server.Requests);
        }

        [Fact]
        public void ReplyReachesResult()
        {
            using TestServer server = new TestServer((200, "{\"ok\":1}", "resultCode=7;quotaCost=2;quotaRemain=998"), (200, "", null));
            // The first scripted reply carries all three quota headers; the second, an empty 200
            // body, answers every later request.
            MyHttpRequest request = NewRequest(Headers);
            request.postResponse(null, server.Url);
            Result res = new Result();
            request.GetRes(ref res);

            Assert.Equal((ResultStatus.Succeed, 7, 2, 998), (res.Status, res.ResultCode, res.QuotaCost, res.QuotaRemain));
            // GetRes is expected to publish the very object it filled as
            // QhApiGlobal.CurrentResult.
            Assert.Same(res, QhApiGlobal.CurrentResult);
            Assert.Equal("{\"ok\":1}", request.data);

            request = NewRequest(Headers);
            request.postResponse(null, server.Url);
            // Reusing res shows that GetRes overwrites Status on an existing object; an empty 200
            // body gives DataIsEmpty rather than Succeed.
            request.GetRes(ref res);
            Assert.Equal(ResultStatus.DataIsEmpty, res.Status);

            using TestServer gzipped = new TestServer((200, "{\"ok\":\"中文\"}", "Content-Encoding=gzip"), (500, "{\"failures\":[]}", "Content-Encoding=gzip"));
            request = NewRequest(Headers);
            request.postResponse(null, gzipped.Url);
            // The request must ask for gzip, and data must hold the decompressed UTF-8 text, so 中文
            // comes back intact.
            Assert.Equal("gzip", gzipped.Requests[0].Headers["Accept-Encoding"]);
            Assert.Equal("{\"ok\":\"中文\"}", request.data);
            request = NewRequest(Headers);
            // A gzipped 500 reply with MaxExceptionCount 1 ends in a WebException, yet data still
            // holds the decompressed error body.
            request.MaxExceptionCount = 1;
            Assert.Throws<WebException>(() => request.postResponse(null, gzipped.Url));
            Assert.Equal("{\"failures\":[]}", request.data);
        }

        [Fact]
        public void TooFrequentIsPostedAgainAfterWaiting()
        {
            using TestServer other = new TestServer((200, "{\"failures\":[{\"code\":10001}]}", null), (200, "{}", null));
            // Failure code 10001 leads to no second post, so the second scripted reply is never
            // fetched.
            MyHttpRequest request = NewRequest(Headers);
            request.postResponse(null, other.Url);
            Assert.Single(other.Requests);

            using TestServer server = new TestServer((200, "{\"failures\":[{\"code\":\"80402\"}]}", null), (200, "{\"ok\":2}", "quotaRemain=5"));
            // A code sent as the string "80402" must still bring a second post; the test checks
            // only that the post happens, not how long the wait is.
            request = NewRequest(Headers);
            request.postResponse(null, server.Url);

            Assert.Equal(2, server.Requests.Count);
            Assert.Equal("{\"ok\":2}", request.data);
            // QuotaRemain comes from the header of the reply that succeeded, which is 5 here.
            Assert.Equal(5, request.QuotaRemain);
        }

        [Fact]
        public void HttpErrorsAreRetriedThenThrown()
        {
            using TestServer failing = new TestServer((500, "broken", null));
            MyHttpRequest request = NewRequest(Headers);
            // With MaxExceptionCount 3 the server sees three requests; the WebException then
            // escapes with status Fail and the error body kept in data.
            request.MaxExceptionCount = 3;
            Assert.Throws<WebException>(() => request.postResponse(null, failing.Url));
            Assert.Equal(3, failing.Requests.Count);
            Assert.Equal(ResultStatus.Fail, request.status);
            Assert.Equal("broken", request.data);

            using TestServer recovering = new TestServer((500, "broken", null), (200, "{\"ok\":3}", null));
            // A 500 followed by a 200 must end in Succeed, so the default MaxExceptionCount must
            // allow at least two attempts.
            request = NewRequest(Headers);
            request.postResponse(null, recovering.Url);
            Assert.Equal((ResultStatus.Succeed, "{\"ok\":3}"), (request.status, request.data));
        }
    }
}
