/*
 * Sends a text message to each phone number with an HTTP GET to a gateway, putting the number and
 * the GBK URL-encoded content in the query string. SendMessage walks the number list and, for each
 * number, first appends one line to ShortMessageLog.log in the application base directory and then
 * calls SendMessageByUrl. The id from the last send is the result, and the report lookup returns
 * an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.IO;

namespace ShortMessage
{
    #region 短信业务操作接口
    public class MessageOperation
    {
        /// <summary>
        /// 短信发送
        /// </summary>
        /// <param name="content">短信内容，拼接后会大于70字符</param>
        /// <param name="tel">要推送的手机号</param>
        /// <param name="yqmsgUrl">短信接口的地址</param>
        /// <param name="yqId">短信接口的招牌标可使用"企邮"</param>
        /// <returns>消息发送后的Id</returns>
        public string SendMessageByUrl(string content, string tel, string yqmsgUrl, string yqId)
        {
            string url = "http://{0}?Corp_id={1}&Dest={2}&Content={3}";
            // Content is URL-encoded as GBK bytes, so each Chinese character becomes two
            // percent-escaped bytes, e.g. one character of content yields six characters in the
            // query.
            string encryptContentBgb2312 = HttpUtility.UrlEncode(content, Encoding.GetEncoding("gbk"));
            url = string.Format(url, yqmsgUrl, yqId, tel, encryptContentBgb2312);
            WebClient wc = new WebClient();
            try
            {
                // The response body is taken as the message id. Any failure, including a malformed
                // URI, is swallowed and gives string.Empty.
                return wc.DownloadString(new Uri(url));                
            }
            catch { }
            finally
            {
                wc.Dispose();
            }
            return string.Empty;
        }

        public string SendMessage(string content, List<string> tels, string yqmsgUrl, string yqId)
        {
            string tmptel = string.Join(",", tels);

            //消息id
            string snum = null;
            Exception exc = null;
            // Numbers are sent one at a time and snum is overwritten on each pass, so the returned
            // id is the last number's, or null when tels is empty.
            tels.ForEach(tel =>
            {
                string info = string.Format("当前时间:'{0}',短信内容:'{1}',发送手机号:'{2}',短信平台消息号:'{3}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), content, tel, string.IsNullOrEmpty(snum) ? string.Empty : snum);
                // A logging failure is ignored so that it cannot stop the send below.
                try
                {
                    string savePath = AppDomain.CurrentDomain.BaseDirectory + "/ShortMessageLog.log";
                    if (File.Exists(savePath)) //文件如果已经存在
                    {
                        using (StreamWriter sw = File.AppendText(savePath))
                        {
                            sw.WriteLine(info);
                            sw.Close();
                        }
                    }
                    else
                    {
                        File.WriteAllText(savePath, info + "\r\n"); //否则直接写入数据
                    }
                }
                catch
                { }
                try
                {
                    snum = SendMessageByUrl(content, tel, yqmsgUrl, yqId);                    
                }
                catch (Exception ex)
                {
                    exc = ex;
                }
            });
            // Only the last captured exception is rethrown, after every number has been tried.
            if (exc != null)
            {
                throw exc;
            }
            return snum;
        }

        /// <summary>
        /// 获取短信报告
        /// </summary>
        /// <param name="snum">短信平台返回消息id</param>
        /// <returns></returns>
        public string GetMessageInfo(string snum)
        {
            return string.Empty;
        }
    }
    #endregion
}
