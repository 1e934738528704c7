/*
 * Holds what a request is built from: auth headers, a timeout in milliseconds that starts at
 * MyConfig.WebTimeOut, an optional proxy and the service.
 */
using System.Net;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// API父类：认证头部、超时(毫秒)、代理与服务类型
    /// </summary>
    internal class APIParent
    {
        public PostHeaders AuthHeader { get; set; }
        public int WebTimeOut { get; set; } = MyConfig.WebTimeOut;
        public IWebProxy WebProxy { get; set; }
        public ServiceType ServiceType { get; set; }
    }
}
