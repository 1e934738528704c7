namespace Elrotix.API.QH360.SDK.Enum
{
    /// <summary>
    /// 数据格式
    /// </summary>
    internal enum Format
    {
        /// <summary>
        /// The tests expect format=JSON to lead every posted form body.
        /// </summary>
        JSON
    }
}
