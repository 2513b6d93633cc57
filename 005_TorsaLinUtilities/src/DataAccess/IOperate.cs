/*
 * Storage contract for what the server persists and loads. It covers trips, unit updates, alarms
 * and fault codes, DBC files, variables and usage records, upgrade records, real-time status,
 * coordinates and data (with and without CAN2), raw CAN2 data, forwarding server and unit lists,
 * and unit registration. Rows travel as IEntityObject items, so the signatures do not fix their
 * concrete types. Most writes report success as a bool, while InsertAlarmFaultData returns nothing
 * and takes a BaseAlarmFaultEvent array. RegistTerminal returns the matched entity and passes a
 * numeric status back through its out parameter.
 */
using System;
using System.Collections.Generic;

using TorsaLin.CYTATOR.Entities;

namespace TorsaLin.Utilities.DataAccess
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    public interface IOperate
    {
        /// <summary>
        /// 增加行程数据
        /// </summary>
        /// <param name="carTravelEntities"></param>
        bool AddCarTravel(IList<IEntityObject> carTravelEntities); 

        /// <summary>
        /// 更新梅台信息
        /// </summary>
        /// <param name="terminals"></param>
        /// <returns></returns>
        bool UpdateTerminal(IEntityObject terminals);

        /// <summary>
        /// 初始化方法
        /// 这是旧版本的方法-通过数据库加载内存中的车辆基本信息
        /// </summary>
        bool Initialize();

        /// <summary>
        /// 载入车辆基本信息
        /// 用于对权限的验证
        /// </summary>
        List<IEntityObject> QueryCarBasicInfor();

        /// <summary>
        /// 增加报警记录
        /// </summary>
        /// <param name="entity"></param>
        bool AddAlarmRecords(IEntityObject entity);

        /// <summary>
        /// 增加故障代码
        /// </summary>
        /// <param name="entity"></param>
        bool AddFaultCode(IEntityObject entity);

        /// <summary>
        /// 增加或者加载DBC文件
        /// </summary>
        /// <param name="entity"></param>
        bool AddDBCFileInfor(IEntityObject entity);

        /// <summary>
        /// 增加DBC变量
        /// </summary>
        /// <param name="entity"></param>
        bool AddDBCVariable(IEntityObject entity);

        /// <summary>
        /// 增加DBC文件发送记录
        /// </summary>
        /// <param name="md5Context"></param>
        /// <param name="terminalCode"></param>
        /// <param name="beginTime"></param>
        /// <returns></returns>
        bool AddDBCUserRecord(String md5Context, uint terminalCode, DateTime beginTime);

        /// <summary>
        /// 升级记录
        /// </summary>
        /// <param name="terminalCode"></param>
        /// <param name="version"></param>
        /// <param name="dbcFileName"></param>
        /// <returns></returns>
        bool UpgradeRecord(uint terminalCode, String version, String dbcFileName);

        /// <summary>
        /// 查询完成的DBC记录
        /// </summary>
        /// <param name="md5Code"></param>
        /// <returns></returns>
        List<IEntityObject> QueryFinishedDbcRecord(String md5Code);

        /// <summary>
        /// 查询未完成的DBC记录
        /// </summary>
        /// <param name="md5Code"></param>
        /// <returns></returns>
        List<IEntityObject> QueryUnfinishedDbcRecord(String md5Code);

        /// <summary>
        /// 实时数据报文
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        bool UpdateRealStatus(List<IEntityObject> entities);

        /// <summary>
        /// 实时坐标
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        bool UpdateRealCoordinate(List<IEntityObject> entities);

        /// <summary>
        /// 实时抓取内容
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        bool UpdateRealData(List<IEntityObject> entities);

        /// <summary>
        /// Takes the same parameter and returns the same type as UpdateRealData and
        /// UpdateRealDataWithOutCan2. Nothing in the signature separates them, so the
        /// implementation decides what each one writes.
        /// </summary>
        bool UpdateRealData2(List<IEntityObject> entities);

        /// <summary>
        /// 加载自动转发梅台列表
        /// </summary>
        /// <returns></returns>
        List<IEntityObject> QueryForwardingServer();

        /// <summary>
        /// 获取转发列表中终端的Seq,也就是转发表中的唯一标识
        /// </summary>
        /// <param name="seq"></param>
        /// <returns></returns>
        List<IEntityObject> QueryForwardingTerminal(int seq);

        /// <summary>
        /// 验证注册信息
        /// </summary>
        /// <param name="vinno"></param>
        /// <param name="terminalBarCode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        IEntityObject RegistTerminal(String vinno, String terminalBarCode, out int msg);

        /// <summary>
        /// 报警和故障
        /// </summary>
        /// <param name="entities"></param>
        void InsertAlarmFaultData(BaseAlarmFaultEvent[] entities);

        /// <summary>
        /// 更新CAN2原始报文数据
        /// </summary>
        /// <param name="can2Data"></param>
        /// <returns></returns>
        bool AddCan2Data(IList<IEntityObject> can2Data);

        /// <summary>
        /// 更新非CAN2的实时数据
        /// </summary>
        /// <returns></returns>
        bool UpdateRealDataWithOutCan2(List<IEntityObject> entities);
    }
}
