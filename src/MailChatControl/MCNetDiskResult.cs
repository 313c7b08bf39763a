/*
 * Server result built from a net-disk reply, with the message taken from its "d" key and the data
 * from its "result" object.
 */
using Newtonsoft.Json.Linq;

namespace MailChatControl
{
    /// <summary>
    /// 网盘请求结果
    /// </summary>
    public class MCNetDiskResult : MCServerResult
    {
        /// <summary>
        /// joResult must not be null, because CheckGetValue indexes it. A "result" that is missing
        /// or not an object leaves ResultData null.
        /// </summary>
        public MCNetDiskResult(ENUM_SEVER_STATE state, JObject joResult)
            : base(state, joResult.CheckGetValue("d"), joResult["result"] as JObject)
        {
        }

        public MCNetDiskResult(ENUM_SEVER_STATE state, string strMessage)
            : base(state, strMessage, null)
        {
        }
    }
}
