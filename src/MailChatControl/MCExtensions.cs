/*
 * Extension helpers for Json.NET objects and numbers: reading a key as a string, testing for an
 * empty object, and formatting numbers with the invariant culture.
 */
using System.Globalization;

using Newtonsoft.Json.Linq;

namespace MailChatControl
{
    public static class MCExtensions
    {
        /// <summary>
        /// 取值（字符串），没有时为 null
        /// </summary>
        public static string CheckGetValue(this JObject joObject, string strKey)
        {
            JToken jtValue = joObject[strKey];
            // A missing key and an explicit JSON null both give null. Any other token gives its
            // ToString, so a string value comes back without quotes and a nested object comes back
            // as JSON text.
            return jtValue == null || jtValue.Type == JTokenType.Null ? null : jtValue.ToString();
        }

        public static bool IsNullOrEmpty(this JObject joObject)
        {
            // True for a null reference and for an object with no properties.
            return joObject == null || !joObject.HasValues;
        }

        /// <summary>
        /// 时间转为字符串（不用科学计数法）
        /// </summary>
        public static string DoubleToString(this double dbValue)
        {
            // Keeps at most three decimals, rounds the rest and always uses '.' as the separator,
            // so 1234567.89123 gives "1234567.891".
            return dbValue.ToString("0.###", CultureInfo.InvariantCulture);
        }

        public static string DoubleToString(this long lonValue)
        {
            return lonValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
