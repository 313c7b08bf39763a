/*
 * Synchronous HTTP helpers built on HttpWebRequest for form POSTs, multipart file uploads and
 * downloads to a file. Each public method builds a request with CreateRequest and sends any body
 * with WriteBody. ReadResponse then turns any HTTP reply, error statuses included, into a status
 * code and text. Exceptions that carry no reply go to NoResponse, which returns 600 plus the
 * WebExceptionStatus. The code and text are also copied into an optional HttpRequestOut. Progress
 * callbacks get the request as sender and a ProgressChangedEventArgs holding a percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;

namespace Tools
{
    /// <summary>
    /// HTTP 请求（HttpWebRequest，使用其默认代理）
    /// </summary>
    public static class HttpRequestTimelyTask
    {
        /// <summary>
        /// 没有得到服务器响应时的状态码：600 + WebExceptionStatus
        /// </summary>
        public const int NO_RESPONSE_CODE = 600;

        /// <summary>
        /// In milliseconds. Used for both Timeout and ReadWriteTimeout whenever a caller gives no
        /// timeout.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 30000;

        /// <summary>
        /// 64 KiB is the chunk size for writing request bodies and reading downloads. A 150 KiB
        /// upload therefore reports progress 42, 85 and 100.
        /// </summary>
        private const int BLOCK_SIZE = 64 * 1024;

        public static bool NetworkAvailable
        {
            // Reflects only whether the operating system reports a usable network connection. It
            // does not test whether any server can be reached.
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// 当前联网的网络接口：返回其类型，name 为其名称
        /// </summary>
        public static string GetActiveNetworkOperateName(out string name)
        {
            // Takes the first interface that is up and not loopback, in the order the OS lists
            // them. With several adapters up, the choice depends on that order, and with none both
            // results are empty strings.
            NetworkInterface niActive = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(
                ni => ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            name = niActive == null ? "" : niActive.Name;
            return niActive == null ? "" : niActive.NetworkInterfaceType.ToString();
        }

        public static bool CheckRequestStatusCode(int code)
        {
            // Only 2xx counts as success. 3xx, 4xx, 5xx and the 600+ no-response codes all return
            // false.
            return code >= 200 && code < 300;
        }

        /// <summary>
        /// POST 表单，返回 HTTP 状态码，content 为返回内容；没有响应时返回 600 以上，content 为错误信息
        /// </summary>
        public static int CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, Encoding encoding, out string content)
        {
            try
            {
                HttpWebRequest request = CreateRequest(url, timeout, userAgent);
                // The charset sent is the web name of the same encoding used to percent-encode the
                // fields and to decode the reply. A null encoding throws here and becomes a plain
                // 600 result.
                WriteBody(request, "application/x-www-form-urlencoded; charset=" + encoding.WebName, EncodeForm(parameters, encoding), null);
                // An HTTP error status comes back as its code with the error body as content, not
                // as an exception.
                return ReadResponse(request, encoding, out content, null);
            }
            catch (Exception ex)
            {
                // Failures with no reply give 600 plus the WebExceptionStatus, so a connect
                // failure gives 602. Content then holds the exception message.
                return NoResponse(ex, out content, null);
            }
        }

        /// <summary>
        /// 以 multipart/form-data 上传表单和文件
        /// </summary>
        /// <param name="blnCheckSize">是否限制文件大小</param>
        /// <param name="inMaxSize">文件最大字节数</param>
        /// <param name="progress">上传进度（sender 为请求，e 为 ProgressChangedEventArgs）</param>
        public static int CreatePostHttpResponseByFileUpload(string url, IDictionary<string, string> parameters, string filePath, bool blnCheckSize, int inMaxSize,
            EventHandler progress, out string content, HttpRequestOut hroOut)
        {
            try
            {
                // The whole file is read into memory before the size check. A missing file throws
                // and becomes a 600 result.
                byte[] fileData = File.ReadAllBytes(filePath);
                // The limit applies only when blnCheckSize is true. A file of exactly inMaxSize
                // bytes is accepted.
                if (blnCheckSize && fileData.Length > inMaxSize)
                {
                    // A size failure is reported the same way as a missing response: exactly 600,
                    // with content holding the message.
                    return NoResponse(new InvalidOperationException("文件超过" + inMaxSize + "字节"), out content, hroOut);
                }

                // The boundary comes from the current tick count in hex, so it changes from call
                // to call.
                string boundary = "----MailChat" + DateTime.Now.Ticks.ToString("x");
                MemoryStream body = new MemoryStream();
                byte[] head;
                // Null parameters means no text fields. Each field becomes its own part, with name
                // and value written as UTF-8.
                foreach (KeyValuePair<string, string> kv in parameters ?? new Dictionary<string, string>())
                {
                    head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, kv.Key, kv.Value));
                    body.Write(head, 0, head.Length);
                }
                // The file part is always named "file" and carries only the file name, not its
                // folder.
                head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                    boundary, Path.GetFileName(filePath)));
                body.Write(head, 0, head.Length);
                body.Write(fileData, 0, fileData.Length);
                // The closing delimiter is the boundary followed by "--", which marks the end of
                // the multipart body for the server.
                byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                body.Write(tail, 0, tail.Length);

                // Uploads take no caller timeout or user agent. DEFAULT_TIMEOUT applies both to
                // getting the stream or response and to each read or write.
                HttpWebRequest request = CreateRequest(url, null, null);
                // The body is built fully in memory first, so its exact ContentLength is known
                // before sending starts.
                WriteBody(request, "multipart/form-data; boundary=" + boundary, body.ToArray(), progress);
                // Upload replies are always decoded as UTF-8.
                return ReadResponse(request, Encoding.UTF8, out content, hroOut);
            }
            catch (Exception ex)
            {
                return NoResponse(ex, out content, hroOut);
            }
        }

        /// <summary>
        /// 下载文件：POST 表单(含 fileKey)，把返回内容保存到 savePath；remoteKey 为 http 链接时直接下载
        /// </summary>
        /// <param name="timeout">超时(毫秒)，0 为默认</param>
        public static bool CreatePostHttpResponseByFileDownload(string remoteKey, string url, IDictionary<string, string> parameters, string savePath, int timeout,
            EventHandler progress, HttpRequestOut hroOut)
        {
            // Receives the error text from ReadResponse or NoResponse. This method returns only a
            // bool, so callers see that text only through hroOut.
            string content;
            try
            {
                HttpWebRequest request;
                // If remoteKey is already an http(s) URL, it is fetched with a GET and url and
                // parameters are ignored. Otherwise url is POSTed with the form. A null remoteKey
                // throws here and ends as a 600 failure.
                if (remoteKey.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || remoteKey.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // A timeout of 0 or less falls back to DEFAULT_TIMEOUT.
                    request = CreateRequest(remoteKey, timeout > 0 ? timeout : (int?)null, null);
                }
                else
                {
                    request = CreateRequest(url, timeout > 0 ? timeout : (int?)null, null);
                    // Download form fields are always encoded as UTF-8.
                    WriteBody(request, "application/x-www-form-urlencoded; charset=utf-8", EncodeForm(parameters, Encoding.UTF8), null);
                }

                // GetResponse throws on 4xx/5xx before File.Create runs, so an HTTP error leaves
                // savePath untouched. After a successful response, an existing file is
                // overwritten.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = File.Create(savePath))
                {
                    byte[] buffer = new byte[BLOCK_SIZE];
                    long lonRead = 0;
                    int inCount;
                    while ((inCount = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, inCount);
                        lonRead += inCount;
                        if (progress != null)
                        {
                            // The percentage comes from Content-Length: 100000 of 400000 bytes
                            // gives 25. Without a length (-1), every report is 0. lonRead * 100 is
                            // computed as a long.
                            int percent = response.ContentLength > 0 ? (int)(lonRead * 100 / response.ContentLength) : 0;
                            // Reported after each block, with the request as sender and savePath
                            // as UserState.
                            progress(request, new ProgressChangedEventArgs(percent, savePath));
                        }
                    }

                    if (hroOut != null)
                    {
                        // On success only StatusCode is set, and hroOut.Content keeps its earlier
                        // value.
                        hroOut.StatusCode = (int)response.StatusCode;
                    }
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // For an HTTP error status, the error body is read into hroOut and the method
                // still returns false.
                ReadResponse((HttpWebResponse)ex.Response, Encoding.UTF8, out content, hroOut);
            }
            catch (Exception ex)
            {
                // Any other failure, file errors included, sets hroOut to 600 or more and returns
                // false.
                NoResponse(ex, out content, hroOut);
            }

            return false;
        }

        private static HttpWebRequest CreateRequest(string url, int? timeout, string userAgent)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // ReadWriteTimeout gets the same value, so a stalled stream read or write also fails
            // after that time.
            request.Timeout = timeout ?? DEFAULT_TIMEOUT;
            request.ReadWriteTimeout = request.Timeout;
            if (userAgent != null)
            {
                request.UserAgent = userAgent;
            }
            return request;
        }

        private static byte[] EncodeForm(IDictionary<string, string> parameters, Encoding encoding)
        {
            // A null dictionary gives an empty body, and null values become empty. Keys and values
            // are percent-encoded in the given encoding, so the ASCII result loses nothing: {a: "x
            // y", b: null} gives "a=x+y&b=".
            IEnumerable<string> fields = (parameters ?? new Dictionary<string, string>()).Select(
                kv => HttpUtility.UrlEncode(kv.Key, encoding) + "=" + HttpUtility.UrlEncode(kv.Value ?? "", encoding));
            return Encoding.ASCII.GetBytes(string.Join("&", fields));
        }

        /// <summary>
        /// 分块写入请求内容，每块之后报告进度
        /// </summary>
        private static void WriteBody(HttpWebRequest request, string contentType, byte[] body, EventHandler progress)
        {
            // Method, content type and length must all be set before GetRequestStream. The stream
            // must then receive exactly body.Length bytes.
            request.Method = "POST";
            request.ContentType = contentType;
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                // An empty body writes nothing and reports no progress.
                for (int offset = 0; offset < body.Length; offset += BLOCK_SIZE)
                {
                    int inCount = Math.Min(BLOCK_SIZE, body.Length - offset);
                    stream.Write(body, offset, inCount);
                    if (progress != null)
                    {
                        // Percent of bytes written so far. The 100L keeps the product in long, and
                        // UserState is null.
                        progress(request, new ProgressChangedEventArgs((int)((offset + inCount) * 100L / body.Length), null));
                    }
                }
            }
        }

        private static int ReadResponse(HttpWebRequest request, Encoding encoding, out string content, HttpRequestOut hroOut)
        {
            try
            {
                // GetResponse throws WebException on 4xx/5xx, and the catch reads that error
                // response so callers get its code and body. A WebException with no response, such
                // as a timeout, passes up to the caller's NoResponse.
                return ReadResponse((HttpWebResponse)request.GetResponse(), encoding, out content, hroOut);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                return ReadResponse((HttpWebResponse)ex.Response, encoding, out content, hroOut);
            }
        }

        private static int ReadResponse(HttpWebResponse response, Encoding encoding, out string content, HttpRequestOut hroOut)
        {
            // The status is read before the response is disposed.
            int code = (int)response.StatusCode;
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                // The body is read whole into a string, whatever the status.
                content = reader.ReadToEnd();
            }

            if (hroOut != null)
            {
                hroOut.StatusCode = code;
                hroOut.Content = content;
            }
            return code;
        }

        private static int NoResponse(Exception ex, out string content, HttpRequestOut hroOut)
        {
            WebException wex = ex as WebException;
            // Exceptions that are not WebExceptions give exactly 600. A WebException adds its
            // Status, so NameResolutionFailure (1) gives 601.
            int code = NO_RESPONSE_CODE + (wex != null ? (int)wex.Status : 0);
            content = ex.Message;
            if (hroOut != null)
            {
                hroOut.StatusCode = code;
                hroOut.Content = content;
            }
            return code;
        }
    }
}
