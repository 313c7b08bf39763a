/*
 * Fetches a URL with a GET and returns the body decoded as UTF-8. WebClient throws WebException on
 * network failures and on error statuses.
 */
using System.Net;
using System.Text;

namespace Tools
{
    public static class DataConvert
    {
        /// <summary>
        /// GET 请求，返回内容
        /// </summary>
        public static string SendHttpClientGetRequest(string url)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }
}
