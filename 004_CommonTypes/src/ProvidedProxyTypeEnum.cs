namespace CommonTypes
{
    /// <summary>
    /// Kind of proxy source a predefined settings set is made for.
    /// </summary>
    public enum ProvidedProxyTypeEnum
    {
        None,
        Unknown,
        http,
        PublicProxy,
        PrivateProxy
    }
}
