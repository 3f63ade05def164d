namespace CommonTypes
{
    /// <summary>
    /// How a check rule's Value is matched against the page its Url returns.
    /// </summary>
    public enum CheckRuleType
    {
        /// <summary>Value is a regular expression that must match.</summary>
        AnyFirstRequest,

        FirstRequestExists,

        FirstRequestNotExists
    }
}
