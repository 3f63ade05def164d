namespace Global.Statistics
{
    /// <summary>
    /// Keys of the counters kept by StatsCollector.
    /// </summary>
    public enum StatType
    {
    }
}
