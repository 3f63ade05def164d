using ProxyChecker2.ProxyResources;
using CommonTypes;

namespace ProxyChecker2.Statistics
{
    /// <summary>
    /// Этот класс отвечает за "положительность" объекта.
    /// </summary>
    public class ChangeRating
    {
        /// <summary>
        /// Функция отвечает за изменение рейтинга ресурса. Если они хорошо загружаются, то рейтинг растет,
        /// а если плохо, он понижается
        /// </summary>
        /// <param name="resource"></param>
        public static void ResourceAfterDownload(Resource resource)
        {
            // Locking on the resource serializes concurrent rating updates for the same source.
            lock(resource)
            {
                if (resource.LastState == Resource.LastDownloadResultState.Success)
                {
                    // Rating is kept in the range from -2 to 2; other download states leave it
                    // unchanged.
                    if (resource.Rating < 2)
                        resource.Rating++;
                }
                else if (resource.LastState == Resource.LastDownloadResultState.ConnectionFail)
                {
                    if (resource.Rating > -2)
                        resource.Rating--;
                }
            }
        }

        /// <summary>
        /// Функция отвечает за изменение рейтинга прокси на основании его "живости"
        /// </summary>
        /// <param name="proxyData"></param>
        public static void ProxyAfterCheck(ProxyData proxyData)
        {
            // The rating grows without limit while the proxy is alive. On failure a positive
            // rating drops to 0, then falls by 1 on each further failure, for example 5, 0, -1.
            if (proxyData.Alive)
            {
                proxyData.UsingData.Rating++;
            }
            else 
            {
                if (proxyData.UsingData.Rating > 0)
                    proxyData.UsingData.Rating = 0;
                else
                    proxyData.UsingData.Rating--;
            }
        }
    }
}
