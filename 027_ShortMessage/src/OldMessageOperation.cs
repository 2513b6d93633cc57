/*
 * Sends one text message to a list of numbers in a single SOAP call through a generated client
 * bound to a fixed endpoint. It then appends a log line with the time, content, joined numbers and
 * returned id to ShortMessageLog.log in the application base directory. A failed call is held
 * until that line is written and is then rethrown. Report lookups pass the id straight to the same
 * client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ShortMessage.ServiceReferenceIXLETOR;
using System.ServiceModel;

namespace ShortMessage
{
    #region 短信业务操作接口
    public class OldMessageOperation
    {
        /// <summary>
        /// 凯信接口
        /// </summary>
        public Service1SoapClient client = new Service1SoapClient(new BasicHttpBinding(), new EndpointAddress("http://service2.winic.org/Service.asmx"));

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="content">消息</param>
        /// <param name="tels">手机列表</param>
        /// <param name="uid">帐户</param>
        /// <param name="pwd">密码</param>
        /// <returns>返回消息Id</returns>
        public string SendMessage(string content, List<string> tels, string uid,string pwd)
        {
            // Numbers are joined with commas into the single tos argument, e.g. ["138","139"]
            // becomes "138,139".
            string tmptel = string.Join(",", tels);
            //消息id
            string snum = null;            

            var exc = default(Exception);
            try
            {
                snum = client.SendMessages(uid, pwd, tmptel, content, DateTime.Now.ToString());
            }
            catch (Exception ex)
            {                
                exc = ex;
            }

            // The log line is built even when the call failed, and then the id part is empty.
            string info = string.Format("当前时间:'{0}',短信内容:'{1}',发送手机号:'{2}',短信平台消息号:'{3}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), content, tmptel, string.IsNullOrEmpty(snum) ? string.Empty : snum);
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
            return client.GetMessageInfo(snum);
        }
    }
    #endregion
}
