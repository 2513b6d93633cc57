/*
 * Handles a key-alarm (SOS) unit. The pressed or released state is stored in a PressKeyAlarmEntity
 * and pushed to the alarm buffer. A press also fills in the IC card and position, taken from the
 * packet or from the terminal's last realtime report. A press then starts an SMS to the cached
 * contact phones, throttled per terminal through sendTimds. SendMessage starts a background task
 * that sends in pages of 50 numbers and records each accepted batch in the database.
 * FillSosAppendInfo supplies the driver and position fallbacks for both steps.
 */
#region 以下内容为程序自动创建
using System;
using System.Collections.Generic;
using System.Linq;

using TorsaLin.DataProvider;
using TorsaLin.Entities;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;
using TorsaLin.DataProvider.Cache;
using System.Threading.Tasks;
using TorsaLin.DataProvider.Buffer;
using torsaLin.Logs;
using ShortMessage;
using TorsaLin.Utilities;

namespace TorsaLin.Core.Test.UdpUnitLogic
{
    /// <summary>
    /// UDP单元逻辑接口扩展类, 主要应用于按键告警
    /// 
    /// URL: /Test/VehicleFaultF4Method.
    /// </summary>
    public class VehicleFaultLogicF4Method : IUdpUnitLogic
    {
        #region 属性集
        /// <summary>
        /// UDP协议功能码
        /// </summary>
        public byte AFN { get { return this._afn; } set { this._afn = value; } }

        /// <summary>
        /// UDP协议应用功能码
        /// </summary>
        public ushort FN { get { return this._fn; } set { this._fn = value; } }

        private byte _afn = 0x0020;
        /// <summary>
        /// FN 0x0008 is the key used to find this handler's unit in UnitsDictionary.
        /// </summary>
        private ushort _fn = 0x0008;

        /// <summary>
        /// 动态调用更新版本
        /// </summary>
        public int Ver { get { return 20150203; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 命令的简单描述信息
        /// </summary>
        public string Summary { get { return summary; } }
        #endregion
        /// <summary>
        /// Maps each terminal code to the earliest time another SOS SMS may be sent. It lives on
        /// the instance, so the throttle holds only as long as the same handler object is reused.
        /// </summary>
        Dictionary<uint, DateTime> sendTimds = new Dictionary<uint, DateTime>();
        /// <summary>
        /// The throttle interval in minutes; 1.01 minutes is 60.6 seconds.
        /// </summary>
        double invTime = 1.01;
        #region 虚方法

        /// <summary>
        /// UDP协议接收处理方法
        ///     执行UDP协议逻辑处理
        /// </summary>
        /// <param name="entity">UDP协议接口</param>
        /// <param name="terminal">终端信息</param>
        /// <param name="sourceEntity">原始协议</param>
        /// <returns>处理结果</returns>
        public bool Process(BaseUdpProtocolEntity entity, TerminalEntity terminal, WaitUdpProcessEntity sourceEntity)
        {
            IUnitEntity tempUnitEntity;

            #region 提取处理单元
            entity.UnitsDictionary.TryGetValue(this.FN, out tempUnitEntity);
            if (tempUnitEntity == null)
            {
                return false;
            }

            // The cast throws if the unit under this FN is not a VehicleFaultEntityF4.
            VehicleFaultEntityF4 subUnit = (VehicleFaultEntityF4)tempUnitEntity;
            #endregion


            // If the terminal is not in BaseTerminalCache, btEntity is null and DbSeq falls back
            // to 1.
            TerminalBaseConfigEntity btEntity = BaseTerminalCache.Create().Query(entity.TerminalCode);

            // Content says "pressed" only when KeyPress is 1; any other value, including unknown
            // ones, reads as "released".
            PressKeyAlarmEntity sendEnt = new PressKeyAlarmEntity()
            {
                BtnPress = (int)subUnit.KeyPress,
                Content = "按键报警 " + (subUnit.KeyPress == 1 ? "按下" : "松开"),
                DbSeq = btEntity != null ? btEntity.DbSeq : 1,
                TerminalCode = entity.TerminalCode
            };

            // 0x01 is a press and 0x00 a release. Any other value matches no case, so nothing is
            // pushed and no SMS is sent, but the log line below is still written.
            switch (subUnit.KeyPress)
            {
                case 0x01:
                    sendEnt.BeginTime = subUnit.KeyActionTime;



                    string driverName = null;
                    string DriverIcNumber = null;
                    double lat = 0;
                    double lon = 0;
                    // With no IC card in the packet, the card number and position come from the
                    // terminal's last realtime report. The Remark records which source was used.
                    // driverName is filled here but this branch does not use it.
                    if (string.IsNullOrEmpty(subUnit.IcCard))
                    {
                        FillSosAppendInfo(terminal, ref driverName, ref DriverIcNumber, ref lat, ref lon);
                        sendEnt.Remark = "系统补位置IC卡";
                    }
                    else
                    {
                        DriverIcNumber = subUnit.IcCard;
                        lon = subUnit.Longitude;
                        lat = subUnit.Latitude;
                        sendEnt.Remark = "终端上报位置IC卡";
                    }

                    sendEnt.JobCardNumber = DriverIcNumber;
                    // Position is set only when both values are positive; otherwise Latitude and
                    // Longitude stay unset, and SendMessage treats them as missing.
                    if (lat > 0 && lon > 0)
                    {
                        sendEnt.Latitude = lat;
                        sendEnt.Longitude = lon;
                    }
                    // The alarm is buffered before the SMS step, so throttling or an SMS failure
                    // does not stop the alarm record.
                    PressKeyAlarmBuffer.Create().Push(sendEnt);
                    SendMessage(entity.TerminalCode, terminal, sendEnt);
                    break;
                case 0x00:
                    // A release records only EndTime; it gets no card, no position and no SMS.
                    sendEnt.EndTime = subUnit.KeyActionTime;
                    PressKeyAlarmBuffer.Create().Push(sendEnt);
                    break;
            }

            // This log is written for every KeyPress value, including ones that matched no case.
            LogProvider.Create().Write(EventType.Debug, string.Format("接收到终端{0},SOS上报.{1},{2}", sendEnt.TerminalCode, 101, sendEnt.Content));
            return true;
        }

        protected void SendMessage(uint terminalcode, TerminalEntity terminal, PressKeyAlarmEntity ent)
        {
            // The throttle skips the send while the stored time is still ahead and moves it
            // forward only when a send goes ahead. Example: a press at 10:00:00 stores 10:01:00.6,
            // a press at 10:00:30 is skipped, and a press at 10:01:01 sends and stores 10:02:01.6.
            if (sendTimds.ContainsKey(terminalcode))
            {
                if (sendTimds[terminalcode] > DateTime.Now)
                    return;
                sendTimds[terminalcode] = DateTime.Now.AddMinutes(invTime);
            }
            else
                sendTimds.Add(terminalcode, DateTime.Now.AddMinutes(invTime));
            //发送短信
            int iCount = 99999;

            // These placeholders are sent in the text unless FillSosAppendInfo, or the packet's
            // coordinates, replace them.
            string driverName = "驾驶员未知";
            string DriverIcNumber = null;
            string lon = "经度未知";
            string lat = "纬度未知";


            double lt = 0;
            double ln = 0;
            FillSosAppendInfo(terminal, ref driverName, ref DriverIcNumber, ref lt, ref ln);
            // Coordinates carried on the alarm entity take precedence over those from the
            // terminal's last realtime report.
            if (ent.Longitude.HasValue)
            {
                ln = ent.Longitude.Value;
            }
            if (ent.Latitude.HasValue)
            {
                lt = ent.Latitude.Value;
            }
            // Both coordinates must be positive, or the "unknown" placeholders are sent. "f6"
            // gives six decimals, so 116.3971284 becomes "116.397128".
            if (lt > 0 && ln > 0)
            {
                lon = ln.ToString("f6");
                lat = lt.ToString("f6");
            }

            if (iCount > 0)
            {
                try
                {
                    //获取缓存联系人
                    BindCarContactsCache cache = DataCacheControler.Create().BndCarContactsCache;
                    MessageOperation client = new MessageOperation();
                    //组织电话号码串//必须要有电话号码
                    List<string> telcodes = cache.ContactsList.Where(p => !string.IsNullOrEmpty(p.CONTACTPHONE) && p.CONTACTPHONE.Length > 8).Select(p => p.CONTACTPHONE).ToList();
                    if (iCount < telcodes.Count)
                    {
                        for (int i = 0; i < telcodes.Count - iCount; i++)
                        {
                            if (telcodes.Count > 0)
                            {
                                telcodes.RemoveAt(telcodes.Count - 1);
                            }
                        }
                    }

                    // The SMS work runs on a task and is not awaited. Errors inside it are logged
                    // by the inner catch; the outer catch covers only the setup above.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            bool bGo = true;
                            int pages = 50;//分页时用到的页大小
                            int cp = 0;//current page
                            while (bGo)
                            {
                                // Sends in pages of 50. With 120 numbers the pages are 50, 50 and
                                // 20, and the loop stops after the short page. With exactly 100,
                                // the third page is empty and the task returns.
                                List<string> sendTels = telcodes.Skip(cp * pages).Take(pages).ToList();
                                if (sendTels.Count < pages)
                                    bGo = false;
                                if (sendTels.Count == 0)
                                    return;

                                // The text is rebuilt with the same values on every page. It uses
                                // the bound plate (CARNUMBERSID) when one is present and not
                                // empty; otherwise it uses the terminal code.
                                string CarNumber = "";
                                if (cache.BindinfoDictionary.ContainsKey(terminalcode))
                                {
                                    View_X_Bindinginfor inBindinginfor = cache.BindinfoDictionary[terminalcode];
                                    CarNumber = string.Format("SOS报警,{0},{1},坐标位置({2},{3})", string.IsNullOrEmpty(inBindinginfor.CARNUMBERSID) ? terminalcode.ToString() : inBindinginfor.CARNUMBERSID, driverName, lat, lon);
                                }
                                else
                                    CarNumber = string.Format("SOS报警,{0},{1},坐标位置({2},{3})", terminalcode, driverName, lat, lon);


                                // The SMS account and password come from CoreConfig on each call.
                                string result = client.SendMessage(CarNumber, sendTels, CoreConfig.Create().OptionConfig.ShortMessageID, CoreConfig.Create().OptionConfig.ShortMessagePwd);
                                if (!string.IsNullOrEmpty(result))
                                {
                                    // A non-empty result longer than 4 characters counts as an
                                    // accepted send, and the page size is written to
                                    // X_CAR_SMSSENDCOUNT. A database error there is logged and the
                                    // paging goes on.
                                    if (result.Length > 4)
                                    {
                                        try
                                        {
                                            DbProvider.Create().Update(new X_CAR_SMSSENDCOUNT() { SENDTIME = DateTime.Now, COUNT = sendTels.Count });
                                        }
                                        catch (Exception exe)
                                        {
                                            LogProvider.Create().Write(EventType.Failure, "发送SOS短信完成更新，当天发送总数出错：" + exe);
                                        }

                                    }
                                    string info = client.GetMessageInfo(result);
                                }
                                // The page counter advances whether or not the send returned a
                                // result.
                                cp++;
                            }
                        }
                        catch (Exception taskEx)
                        {
                            LogProvider.Create().Write(EventType.Failure, string.Format("短信SOS发送出现问题.{0}", taskEx));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Debug, string.Format("短信SOS发送出现问题.{0}", ex));
                }
            }

        }


        /// <summary>
        /// Fills the ref arguments only when the terminal's last realtime entity is a
        /// RealtimeUpEntity; otherwise the caller's defaults are left untouched. The driver id sets
        /// driverIcNumber, and the name is looked up in UsersDic and used only when it is not
        /// empty. The position is copied only when both coordinates are positive.
        /// </summary>
        public void FillSosAppendInfo(TerminalEntity terminal, ref string driverName, ref string driverIcNumber, ref double lat, ref double lon)
        {
            if (terminal.LastRealEntity != null)
            {
                if (terminal.LastRealEntity is RealtimeUpEntity)
                {
                    RealtimeUpEntity pEnt = terminal.LastRealEntity as RealtimeUpEntity;
                    if (!string.IsNullOrEmpty(pEnt.Driverid))
                    {
                        driverIcNumber = pEnt.Driverid;
                        //获取缓存联系人
                        if (DataCacheControler.Create().BndCarContactsCache.UsersDic.ContainsKey(pEnt.Driverid))
                        {
                            string n = DataCacheControler.Create().BndCarContactsCache.UsersDic[pEnt.Driverid].USERNAME;
                            if (!string.IsNullOrEmpty(n))
                            {
                                driverName = n;
                            }
                        }
                    }
                    if (pEnt.Latitude > 0 && pEnt.Longitude > 0)
                    {
                        lon = (double)pEnt.Longitude;
                        lat = (double)pEnt.Latitude;
                    }
                }
            }
        }
        #endregion
    }
}
#endregion
