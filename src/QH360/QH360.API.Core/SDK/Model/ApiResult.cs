/*
 * Maps only a reply's failures array, keeping just each code; Newtonsoft skips other fields by
 * default.
 */
namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// API返回的数据：只取失败信息
    /// </summary>
    internal class ApiResult
    {
        public ApiFailure[] failures { get; set; }
    }

    /// <summary>
    /// 失败信息：code可为数字或数字字符串
    /// </summary>
    internal class ApiFailure
    {
        public int code { get; set; }
    }
}
