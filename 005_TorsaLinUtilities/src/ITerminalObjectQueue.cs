/*
 * Registry of connected units as TerminalEntity objects, looked up by terminal code or VIN. The
 * DBC MD5 lookups, optionally narrowed by an Fn, return arrays of terminal codes rather than
 * entities. Add, OffLine and the binding updates change the registry, and OnTerminalOffline
 * reports a unit leaving. A call to Find with a single string binds to the VIN overload, so an MD5
 * search must use FindByMd5 or the two-argument Find.
 */
using System;
using System.Collections.Generic;

using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities
{
    public interface ITerminalObjectQueue
    {
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="entity"></param>
        bool Add(TerminalEntity entity);

        /// <summary>
        /// 下线设备/终端
        /// </summary>
        /// <param name="terminalcode"></param>
        void OffLine(uint terminalcode);

        /// <summary>
        /// 根据TerminalCode查找设备
        /// </summary>
        /// <param name="terminalcode"></param>
        /// <returns></returns>
        TerminalEntity Find(uint terminalcode);

        /// <summary>
        /// 根据dbc文件的md5编码去查找设备
        /// </summary>
        /// <param name="md5Code"></param>
        /// <returns></returns>
        uint[] FindByMd5(string md5Code);

        /// <summary>
        /// 根据车架号查找设备
        /// </summary>
        /// <param name="vin"></param>
        /// <returns></returns>
        TerminalEntity Find(string vin);

        /// <summary>
        /// 更新绑定状态
        /// </summary>
        /// <param name="vin"></param>
        /// <param name="terminalcode"></param>
        bool UpdateBind(string vin,uint terminalcode);
        /// <summary>
        /// 梅台下线事件
        /// </summary>
        event RoutedActionEventHandler<TerminalEntity> OnTerminalOffline;

        List<TerminalEntity> FindAll();

        /// <summary>
        /// Maps a VIN to a terminal code without passing a TerminalEntity, separately from
        /// UpdateBind and UpdateBind2.
        /// </summary>
        bool AddVinnoMap(String vinno, uint terminalCode);
        /// <summary>
        /// 根据dbc文件的md5编码去查找设备
        /// </summary>
        /// <param name="md5Code"></param>
        /// <returns></returns>
        uint[] Find(string md5Code, Fn fn);

        bool UpdateBind2(string vin, uint terminalcode);
    }
}
