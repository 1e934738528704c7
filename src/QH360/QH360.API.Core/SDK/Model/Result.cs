/*
 * Filled by GetRes from the finished request: its status plus the reply's resultCode, quotaCost
 * and quotaRemain header values, as the tests show.
 */
using Elrotix.API.QH360.SDK.Enum;

namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 请求结果：状态与配额
    /// </summary>
    internal class Result
    {
        public ResultStatus Status { get; set; }
        public int ResultCode { get; set; }
        public int QuotaCost { get; set; }
        public int QuotaRemain { get; set; }
    }
}
