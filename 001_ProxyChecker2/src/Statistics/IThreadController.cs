namespace ProxyChecker2.Statistics
{
    /// <summary>
    /// The thread count of one kind of work (downloading sources, checking proxies) as the user
    /// sets it.
    /// </summary>
    public interface IThreadController
    {
        string Name { get; }

        int CurrentThreads { get; }

        int CountOfThreads { get; set; }

        void Select();
    }
}
