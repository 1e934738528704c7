/*
 * Runs the demo's Main in-process against TestServer. Environment variables supply the keys, and
 * Console.Out is captured so the printed lines can be checked. The finally block puts the original
 * writer back even when an assertion fails.
 */
using System;
using System.IO;
using Xunit;

namespace Elrotix.API.QH360.Tests
{
    public class SDKDemoTests
    {
        [Fact]
        public void DemoPostsArgumentsWithKeysFromEnvironment()
        {
            Environment.SetEnvironmentVariable("QH360_API_KEY", "demoKey");
            Environment.SetEnvironmentVariable("QH360_ACCESS_TOKEN", "demoAccess");
            Environment.SetEnvironmentVariable("QH360_SERVE_TOKEN", "demoServe");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using TestServer server = new TestServer((200, "{\"ok\":4}", "quotaCost=1;quotaRemain=9"));
                // "empty" has no '=', so it is posted as empty=; the leading URL argument is used
                // as the address and is not posted as a field.
                Assert.Equal(0, SDKDemo.Program.Main(new[] { server.Url, "name=值", "empty" }));
                Assert.Equal("format=JSON&name=%e5%80%bc&empty=", server.Requests[0].Body);
                Assert.Equal("demoKey", server.Requests[0].Headers["apiKey"]);
                Assert.Contains("Status:Succeed ResultCode:0 QuotaCost:1 QuotaRemain:9" + Environment.NewLine + "{\"ok\":4}", output.ToString());

                using TestServer failing = new TestServer((500, "broken", null));
                // A lone URL answered with 500 makes posting throw; Main prints the WebException
                // status, ProtocolError, and returns 1.
                Assert.Equal(1, SDKDemo.Program.Main(new[] { failing.Url }));
                Assert.Contains("Status:ProtocolError", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
