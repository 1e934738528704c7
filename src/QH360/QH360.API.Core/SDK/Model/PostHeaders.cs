/*
 * Holds the credentials that go out as request headers; the tests expect a null field such as
 * sessionToken to send no header.
 */
namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 请求的认证头部
    /// </summary>
    internal class PostHeaders
    {
        public string apiKey { get; set; }
        public string accessToken { get; set; }
        public string serveToken { get; set; }
        public string appId { get; set; }
        public string sessionToken { get; set; }
    }
}
