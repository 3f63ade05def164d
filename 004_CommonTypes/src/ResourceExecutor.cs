/*
 * Dispatches one HTTP request to either the Chilkat or the ZenvalorLib download executor, passing
 * every argument and out value through unchanged. The request's HttpClientSetting picks the
 * engine. For CustomClient and any other value, the global ZenvalorClient setting decides, and it
 * defaults to false, which means Chilkat.
 */
using Chilkat;
using Global;
using System;
using CyneRex.InterfacesLibrary.Enums.Http;
using CyneRex.InterfacesLibrary.ProjectModel;
using ZenvalorParseData = Global.Browser.ParseData;

namespace CommonTypes
{
    public class ResourceExecutor
    {
        /// <summary>
        /// Routes a request to the Chilkat or ZenvalorLib engine according to the request's own client
        /// setting.
        /// </summary>
        public static void DownloadDirectly(ZenvalorParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired, out string cookie, out string error, bool needThread = false, bool needDoEvents = false,
            Func<bool> checkFunc = null, bool useLegacyMultipartHandler = true)
        {
            // The setting is read on every call, before the switch, even when the request's own
            // setting makes it irrelevant. A changed setting therefore applies from the next
            // request on.
            var useZenvalorClient = Global.GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Http", "ZenvalorClient", false);
            switch (data.HttpClientSetting)
            {
                case CyneRex.InterfacesLibrary.Enums.Http.HttpClientSettings.AsInReqEditor:
                    {
                        // AsInReqEditor always uses Chilkat, and ZenvalorLib always uses its own
                        // engine, whatever the global setting says.
                        ResourceExecutorChilkat.Instance.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
                        break;
                    }
                case CyneRex.InterfacesLibrary.Enums.Http.HttpClientSettings.ZenvalorLib:
                    {
                        ResourceExecutorZenvalorLib.Instance.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
                        break;
                    }
                case CyneRex.InterfacesLibrary.Enums.Http.HttpClientSettings.CustomClient:
                // Unrecognised settings fall through here. By default they use Chilkat unless the
                // ZenvalorClient setting is true.
                default:
                    {
                        // For example, CustomClient with ZenvalorClient true goes to ZenvalorLib,
                        // and with the setting false or absent it goes to Chilkat. Each branch
                        // assigns every out parameter through the engine call.
                        if (!useZenvalorClient)
                            ResourceExecutorChilkat.Instance.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
                        else
                            ResourceExecutorZenvalorLib.Instance.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
                        break;
                    }
            }
        }
    }
}
