/*
 * Carries an HTTP status code and the body text back from a request.
 */
namespace Tools
{
    /// <summary>
    /// 服务器返回的状态和内容
    /// </summary>
    public class HttpRequestOut
    {
        public int StatusCode { get; set; }

        public string Content { get; set; }
    }
}
