using System.Text;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.API.QH360.SDK.Common;

namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// 配置信息
    /// </summary>
    internal class MyConfig
    {
        /// <summary>
        /// OAth认证域名
        /// </summary>
        public const string OAuthHostUrl = "https://openapi.360.cn/oauth2/";
        /// <summary>
        /// SearchAD API域名
        /// </summary>
        public const string APIHost = "https://api.e.360.cn";
        /// <summary>
        /// SearchAD API完整Url格式
        /// </summary>
        public const string APIHostUrl = "https://api.e.360.cn/{0}/{1}/{2}";
        /// <summary>
        /// API接口版本号
        /// </summary>
        public const string Version = "1.0";

        /// <summary>
        /// 默认数据格式
        /// </summary>
        public const Format MyFormat = Format.JSON;

        #region Post请求
        /// <summary>
        /// Post请求时的字符编码：
        /// </summary>
        public static Encoding PostEncoding = Encoding.UTF8;
        /// <summary>
        /// 请求后返回结果的字符编码：
        /// </summary>
        public static Encoding MyEncoding = Encoding.UTF8;
        #endregion

        #region Multiple Request
        /// <summary>
        /// 单次请求获取的最大数据量：Max=1000
        /// </summary>
        public const int MaxRequestCount = 1000;
        /// <summary>
        /// 线程处理个数
        /// </summary>
        public const int MultiThreadCount = 5;
        #endregion

        #region Batch Update
        /// <summary>
        /// 每次批处理个数
        /// </summary>
        public const int MaxBatchCount = 1000;
        /// <summary>
        /// 超时设置(毫秒)
        /// </summary>
        public const int WebTimeOut = 10000;
        #endregion
    }
}
