// Stand-in for the MailChat backend (http://x6.zalviza.cn/MCServer/), which can't be had here.
// A plain in-memory server on 127.0.0.1 that MCServer reaches through the HTTP proxy setting: it takes
// proxy-form requests, routes on the path after /MCServer/ and answers as ../shared/endpoints.md says,
// computing every answer from what the call sends and from its data file (data.json).
// Start: mono MCServerStub.exe PORT [data.json]; tests start it in-process on a free loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

using Newtonsoft.Json.Linq;

namespace MCServerStub
{
    public partial class StubServer
    {
        private readonly object mLockObject = new object();
        private readonly Dictionary<string, Func<Request, Answer>> mdicRoutes = new Dictionary<string, Func<Request, Answer>>();
        private readonly Dictionary<string, Func<Request, Answer>> mdicLoginRoutes = new Dictionary<string, Func<Request, Answer>>();
        private TcpListener mListener;
        private long mlonLastTime;
        private int minNextId;

        /// <summary>
        /// 全部数据：数据文件的内容，以及调用产生的数据
        /// </summary>
        public JObject Data { get; private set; }

        public int Port { get; private set; }

        public StubServer(string strDataFile)
        {
            Data = JObject.Parse(File.ReadAllText(strDataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            foreach (string key in new[] { "groups", "notices", "appLogs", "appReports" })
            {
                Ensure<JArray>(Data, key);
            }
            foreach (string key in new[] { "sessions", "requests", "operations", "histories", "files", "tokens" })
            {
                Ensure<JObject>(Data, key);
            }
            RegisterSignIn();
            RegisterUser();
            RegisterGroups();
            RegisterChats();
            RegisterNetDisk();
        }

        public static void Main(string[] args)
        {
            StubServer server = new StubServer(args.Length > 1 ? args[1] : null);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("MCServerStub listening on 127.0.0.1:{0}", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int inPort)
        {
            mListener = new TcpListener(IPAddress.Loopback, inPort);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = mListener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(o => Serve(client));
                    }
                }
                catch (Exception)
                {
                    // 已停止
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            mListener.Stop();
        }

        #region HTTP

        public class Request
        {
            public string Path;
            public bool IsGet;
            public Dictionary<string, string> Form = new Dictionary<string, string>();
            public byte[] File;
            public string FileName;
            public JObject User;

            public string this[string key]
            {
                get
                {
                    string value;
                    return Form.TryGetValue(key, out value) ? value : null;
                }
            }
        }

        public class Answer
        {
            public int Code = 200;
            public byte[] Body;
            public string ContentType = "application/json; charset=utf-8";
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    stream.ReadTimeout = 30000;
                    string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    Dictionary<string, string> headers = head.Skip(1).Where(l => l.Contains(":")).ToDictionary(
                        l => l.Substring(0, l.IndexOf(':')).Trim().ToLower(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                    string value;
                    if (headers.TryGetValue("expect", out value) && value.ToLower() == "100-continue")
                    {
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }

                    byte[] body = new byte[headers.TryGetValue("content-length", out value) ? int.Parse(value) : 0];
                    for (int read = 0, n; read < body.Length; read += n)
                    {
                        if ((n = stream.Read(body, read, body.Length - read)) == 0)
                        {
                            return;
                        }
                    }

                    string target = head[0].Split(' ')[1];
                    int at = target.IndexOf("/MCServer/");
                    Request request = new Request { Path = at < 0 ? "" : target.Substring(at + "/MCServer/".Length).Split('?')[0], IsGet = head[0].StartsWith("GET ") };
                    ParseForm(request.Form, target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "");
                    headers.TryGetValue("content-type", out value);
                    if (value != null && value.StartsWith("multipart/form-data"))
                    {
                        ParseMultipart(request, body, value.Substring(value.IndexOf("boundary=") + "boundary=".Length).Trim('"'));
                    }
                    else
                    {
                        ParseForm(request.Form, Encoding.UTF8.GetString(body));
                    }

                    Answer answer;
                    try
                    {
                        lock (mLockObject)
                        {
                            answer = Handle(request);
                        }
                    }
                    catch (Exception ex)
                    {
                        answer = new Answer { Code = 500, Body = Encoding.UTF8.GetBytes(ex.Message), ContentType = "text/plain; charset=utf-8" };
                    }
                    string status = answer.Code == 200 ? "OK" : answer.Code == 404 ? "Not Found" : "Error";
                    Write(stream, Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                        answer.Code, status, answer.ContentType, answer.Body.Length)));
                    Write(stream, answer.Body);
                }
                catch (Exception)
                {
                    // 客户端已断开，或服务已停止
                }
            }
        }

        private Answer Handle(Request request)
        {
            Func<Request, Answer> handler;
            if (mdicLoginRoutes.TryGetValue(request.Path, out handler))
            {
                return handler(request);
            }
            if (!mdicRoutes.TryGetValue(request.Path, out handler))
            {
                return new Answer { Code = 404, Body = Encoding.UTF8.GetBytes("no such path: " + request.Path), ContentType = "text/plain" };
            }

            if (request.IsGet && handler == (Func<Request, Answer>)Transfer)
            {
                // 头像链接：GET 传输地址并带 ?fileKey=，没有会话字段
                return handler(request);
            }

            JObject session = Data["sessions"][request["access_token"] ?? ""] as JObject;
            if (session == null || string.IsNullOrEmpty(request["userKey"]) || (string)session["userKey"] != request["userKey"])
            {
                // 下载（fileKey）以状态码拒绝，不把错误当作文件内容
                return request["fileKey"] == null ? Fail("未登录或登录已过期")
                    : new Answer { Code = 403, Body = Encoding.UTF8.GetBytes("未登录或登录已过期"), ContentType = "text/plain; charset=utf-8" };
            }
            request.User = Account((string)session["email"]);
            return handler(request);
        }

        private static string ReadHead(NetworkStream stream)
        {
            List<byte> head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException("连接已关闭");
                }
                head.Add((byte)b);
            }
            return Encoding.ASCII.GetString(head.ToArray());
        }

        private static void Write(NetworkStream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        private static void ParseForm(Dictionary<string, string> form, string strBody)
        {
            foreach (string field in strBody.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = field.IndexOf('=');
                string key = HttpUtility.UrlDecode(eq < 0 ? field : field.Substring(0, eq), Encoding.UTF8);
                form[key] = eq < 0 ? "" : HttpUtility.UrlDecode(field.Substring(eq + 1), Encoding.UTF8);
            }
        }

        private static void ParseMultipart(Request request, byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, partStart);
                int headEnd = next < 0 ? -1 : IndexOf(body, blank, partStart);
                if (headEnd < 0 || headEnd > next)
                {
                    break;
                }

                string partHead = Encoding.UTF8.GetString(body, partStart, headEnd - partStart);
                byte[] content = body.Skip(headEnd + blank.Length).Take(next - 2 - headEnd - blank.Length).ToArray();
                string name = Attribute(partHead, "name");
                string fileName = Attribute(partHead, "filename");
                if (fileName != null)
                {
                    request.File = content;
                    request.FileName = fileName;
                }
                else if (name != null)
                {
                    request.Form[name] = Encoding.UTF8.GetString(content);
                }
                start = next;
            }
        }

        private static string Attribute(string partHead, string name)
        {
            int at = partHead.IndexOf(" " + name + "=\"");
            if (at < 0)
            {
                return null;
            }
            at += name.Length + 3;
            return partHead.Substring(at, partHead.IndexOf('"', at) - at);
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion

        #region 返回值和工具

        private static Answer Json(JObject joAnswer)
        {
            return new Answer { Body = Encoding.UTF8.GetBytes(joAnswer.ToString(Newtonsoft.Json.Formatting.None)) };
        }

        private static Answer Ok(JToken result)
        {
            return Json(new JObject { ["status"] = 0, ["d"] = "ok", ["result"] = result ?? JValue.CreateNull() });
        }

        /// <summary>
        /// 客户端从 d 读取数据的接口：数据同时放在 d 和 result 中
        /// </summary>
        private static Answer OkD(JToken data)
        {
            return Json(new JObject { ["status"] = 0, ["d"] = data, ["result"] = data.DeepClone() });
        }

        private static Answer Fail(string strReason)
        {
            return Json(new JObject { ["status"] = 1, ["d"] = strReason });
        }

        /// <summary>
        /// 毫秒时间，每次调用都比上一次大
        /// </summary>
        private long Now()
        {
            mlonLastTime = Math.Max(mlonLastTime + 1, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
            return mlonLastTime;
        }

        private string NewId(string strPrefix)
        {
            return strPrefix + (++minNextId) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private JObject Account(string strEmail)
        {
            return Data["accounts"].Children<JObject>().FirstOrDefault(a => string.Equals((string)a["email"], strEmail, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 用户自己的邮箱或绑定的邮箱
        /// </summary>
        private static JObject Mail(JObject user, string strEmail)
        {
            return new[] { user }.Concat(user["mails"].Children<JObject>())
                .FirstOrDefault(m => string.Equals((string)m["email"], strEmail, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 取得 joObject[strKey]，没有时先放入一个空的
        /// </summary>
        private static T Ensure<T>(JObject joObject, string strKey) where T : JContainer, new()
        {
            if (joObject[strKey] == null || joObject[strKey].Type == JTokenType.Null)
            {
                joObject[strKey] = new T();
            }
            return (T)joObject[strKey];
        }

        private static JArray List(string strJson)
        {
            return string.IsNullOrEmpty(strJson) ? new JArray() : JArray.Parse(strJson);
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
            }
        }

        private static long Long(string strValue)
        {
            double value;
            return double.TryParse(strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (long)value : 0;
        }

        #endregion
    }
}
