/*
 * Labels a request's outcome: success, success with empty reply, or failure.
 */
namespace Elrotix.API.QH360.SDK.Enum
{
    /// <summary>
    /// 请求结果状态
    /// </summary>
    internal enum ResultStatus
    {
        Succeed,
        DataIsEmpty,
        Fail
    }
}
