namespace CommonTypes
{
    /// <summary>
    /// Result of one checked feature of a proxy; None when it was not checked.
    /// </summary>
    public enum FeatureStatusEnum
    {
        None = 0,
        Yes = 1,
        No = 2
    }
}
