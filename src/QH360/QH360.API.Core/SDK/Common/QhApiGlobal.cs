using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// 全局信息
    /// </summary>
    internal class QhApiGlobal
    {
        /// <summary>
        /// 最近一次请求的结果
        /// </summary>
        public static Result CurrentResult { get; set; }
    }
}
