using System.Collections.Generic;
using CommonTypes;

namespace DllCheckingProcessor.Checking
{
    /// <summary>
    /// What Init hands the host process: it takes the published requests (GetTasks), performs
    /// them, fills in their results and reports with UpdateResults(true); channel tests likewise
    /// through GetChannel and UpdateResults(false).
    /// </summary>
    public interface ICheckingInteraction
    {
        List<CurlWrapper> GetTasks();
        void UpdateResults(bool check);
        ChannelState GetChannel();
        ChannelState GetChannelState(string address);
        string GetParentPath();
        int GetParentId();
        bool IsReady();
        int GetThreadCount();
    }
}
