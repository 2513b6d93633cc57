/*
 * Parses a raw request head into named header values. The string constructor splits the text into
 * lines on CRLF, cuts each line at its first colon, and for eight exact-case header names stores
 * the trimmed value twice: in a matching property and in a dictionary keyed by HeadEnum, which the
 * indexer reads. Lines without a colon and unknown names are skipped. The parameterless
 * constructor leaves everything empty.
 */
using System;
using System.Collections.Generic;

namespace TorsaLin.WebSockets.Sockets
{
    public class WebSocketHttpRequestHead
    {
        /// <summary>
        /// Shared separator for Split; with RemoveEmptyEntries the blank line that ends a head
        /// yields no entry.
        /// </summary>
        protected static string[] splictString = new string[] { "\r\n" };//用"\r\n"来Join与Split的相关字符串，为了统一，无论是用多少字符，统一是\r\n
        public string Origin { get; set; }
        public string Sec_WebSocket_Key { get; set; }
        public string Connection { get; set; }
        public string Upgrade { get; set; }
        public string Sec_WebSocket_Version { get; set; }
        public string User_Agent { get; set; }
        public string Host { get; set; }

        public string Cache_Control { get; set; }

        /// <summary>
        /// Filled only by the string constructor, so after the parameterless constructor every
        /// lookup finds nothing.
        /// </summary>
        private readonly IDictionary<HeadEnum, string> _headers = new Dictionary<HeadEnum, string>(20);

        /// <summary>
        /// 用HeadEnum来获得某头部的值
        /// </summary>

        public string this[HeadEnum name]
        {
            get
            {
                string result;
                // A kind that never appeared gives null instead of throwing.
                return _headers.TryGetValue(name, out result) ? result : null;
            }
        }
        public WebSocketHttpRequestHead()
        {
        }


        /// <summary>
        /// 用结构化后的字符串进行初始化
        /// </summary>
        public WebSocketHttpRequestHead(string httpRequestString)
        {
            string[] strArray = httpRequestString.Split(splictString, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in strArray)
            {
                // Only the first colon splits, so "Host: h:8080" gives name "Host" and value
                // "h:8080".
                int index = item.IndexOf(":", StringComparison.Ordinal);
                if (index != -1)
                {
                    string name = item.Substring(0, index);
                    string value = item.Substring(index + 1).Trim();
                    // Matching is ordinal and the name is not trimmed, so "host" or "Host " falls
                    // to default.
                    switch(name)
                    {
                        case "Origin":
                            Origin = value;
                            // If the same header appears twice in one request, the last value
                            // is kept.
                            _headers[HeadEnum.Origin] = value;
                        break;

                        case "Sec-WebSocket-Key":
                            Sec_WebSocket_Key = value;
                            _headers[HeadEnum.Sec_WebSocket_Key] = value;
                            break;

                        case "Connection":
                            Connection = value;
                            _headers[HeadEnum.Connection] = value;
                            break;

                        case "Upgrade":
                            Upgrade = value;
                            _headers[HeadEnum.Upgrade] = value;
                            break;

                        case "Sec-WebSocket-Version":
                            Sec_WebSocket_Version = value;
                            _headers[HeadEnum.Sec_WebSocket_Version] = value;
                            break;

                        case "User-Agent":
                            User_Agent = value;
                            _headers[HeadEnum.User_Agent] = value;
                            break;

                        case "Host":
                            Host = value;
                            _headers[HeadEnum.Host] = value;
                            break;

                        case "Cache-Control":
                            Cache_Control = value;
                            _headers[HeadEnum.Cache_Control] = value;
                            break;

                        // Any other header is dropped and cannot be read back through the indexer.
                        default:
                            break;
                    }
                }
            }
        }
    }
}
