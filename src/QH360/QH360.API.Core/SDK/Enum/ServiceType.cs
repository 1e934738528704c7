/*
 * Holds the one service the demo and the tests call: account.
 */
namespace Elrotix.API.QH360.SDK.Enum
{
    /// <summary>
    /// API服务名：即Url中的{service}段
    /// </summary>
    internal enum ServiceType
    {
        account
    }
}
