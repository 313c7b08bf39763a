/*
 * Result wrapper for server calls: an int Status, where 0 is SUCCEED and 1 is FAILD, plus a
 * message and data. MCServerResult<T> hides ResultData with a typed property and leaves the base
 * JObject null. MCServerResult<T1,T2> stores its T2 value in the T1 property by casting through
 * object.
 */
using Newtonsoft.Json.Linq;

namespace MailChatControl
{
    /// <summary>
    /// 服务器返回结果
    /// </summary>
    public class MCServerResult
    {
        public enum ENUM_SEVER_STATE
        {
            SUCCEED = 0,
            FAILD
        }

        public int Status { get; set; }

        public string Message { get; set; }

        public JObject ResultData { get; set; }

        public MCServerResult()
        {
        }

        public MCServerResult(ENUM_SEVER_STATE state, string strMessage, JObject joData)
        {
            Status = (int)state;
            Message = strMessage;
            ResultData = joData;
        }
    }

    public class MCServerResult<T> : MCServerResult
    {
        /// <summary>
        /// 'new' hides the base property. Code that holds the object as a plain MCServerResult
        /// reads the base JObject, which the typed constructor sets to null.
        /// </summary>
        public new T ResultData { get; set; }

        public MCServerResult()
        {
        }

        public MCServerResult(ENUM_SEVER_STATE state, string strMessage, T tData)
            : base(state, strMessage, null)
        {
            ResultData = tData;
        }
    }

    /// <summary>
    /// 以 MCServerResult&lt;T1&gt; 返回，ResultData 存于基类中
    /// </summary>
    public class MCServerResult<T1, T2> : MCServerResult<T1>
    {
        public new T2 ResultData
        {
            // Both casts go through object, so the stored value must fit both T1 and T2. A value
            // that does not fit throws InvalidCastException at run time.
            get { return (T2)(object)base.ResultData; }
            set { base.ResultData = (T1)(object)value; }
        }
    }
}
