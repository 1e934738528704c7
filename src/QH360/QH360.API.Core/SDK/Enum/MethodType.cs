namespace Elrotix.API.QH360.SDK.Enum
{
    /// <summary>
    /// API方法名：即Url中的{method}段
    /// </summary>
    internal enum MethodType
    {
        /// <summary>
        /// The name is used verbatim as a Url segment, so renaming it changes the request path.
        /// </summary>
        getInfo
    }
}
